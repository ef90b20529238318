namespace Devart.Common.Entity
{
  /// <summary>
  /// Input parameter reference expression.
  /// </summary>
  internal class ParameterReferenceExpression : TypedValueExpression
  {
    /// <summary>
    /// Name of the parameter this node refers to; it can be changed after construction through
    /// ParameterName.
    /// </summary>
    private string _parameter;
    private System.Data.Entity.Core.Metadata.Edm.ParameterMode _mode;
    /// <summary>
    /// These flags start false and are set only through their properties.
    /// </summary>
    private bool _isReplaceable;
    private bool _isQuoted;

    /// <summary>
    /// Creates parameter reference expression that does not feeds output type.
    /// </summary>
    public ParameterReferenceExpression(string pname) : this(pname, PrimitiveTypeKind.Default) { }
    /// <summary>
    /// Creates input parameter reference expression that feeds out <paramref name="type"/> value.
    /// </summary>
    /// <param name="pname">Value of the <see cref="ParameterName"/> property.</param>
    /// <param name="type">Inner primitive type of the resulting expression.</param>
    public ParameterReferenceExpression(string pname, PrimitiveTypeKind type) : this(pname, type, TypedValueExpression.DefaultSize) { }
    /// <summary>
    /// Creates input parameter reference expression that feeds out <paramref name="type"/> value with <paramref name="maxlength"/> size.
    /// </summary>
    /// <param name="pname">Value of the <see cref="ParameterName"/> property.</param>
    /// <param name="type">Inner primitive type of the resulting expression.</param>
    /// <param name="maxlength">Maximum size of the resulting expression.</param>
    public ParameterReferenceExpression(string pname, PrimitiveTypeKind type, int maxlength) : base(DbExpressionKind.ParameterReference, type, maxlength) { _parameter = pname; }

    public string ParameterName { get { return _parameter; } set { _parameter = value; } }

    public System.Data.Entity.Core.Metadata.Edm.ParameterMode Mode { get { return _mode; } set { _mode = value; } }

    public bool IsReplaceable { get { return _isReplaceable; } set { _isReplaceable = value; } }

    public bool IsQuoted { get { return _isQuoted; } set { _isQuoted = value; } }

    /// <summary>
    /// Each visitor entry point dispatches to the overload taking this node type.
    /// </summary>
    public override void Accept(VoidExpressionVisitor visitor) { visitor.Visit(this); }

    public override T Accept<T>(ExpressionVisitor<T> visitor) { return visitor.Visit(this); }

    public override ExpressionNode Accept(DbExpressionVisitor2 visitor) { return visitor.Visit(this); }
  }
}
