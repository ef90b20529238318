/*
 * Represents a call to a stored database function and carries the function's schema, alias,
 * nullability and result-set parameter name alongside the base function's arguments. Metadata
 * writers fill it through the explicit IMetadataWriter members, which forward to the same fields
 * as the public setters. Visitors see it as an ordinary FunctionExpression.
 */
using System.Collections.Generic;
using System.Linq;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Stored function call expression.
  /// </summary>
  internal sealed class DbFunctionExpression : FunctionExpression, IMetadataWriter, INamed, TypedExpression
  {
    /// <summary>
    /// Holds the function's schema.
    /// </summary>
    private string _schema;
    private string _alias;
    private bool _nullable;
    /// <summary>
    /// Holds the name of the result-set (cursor) parameter.
    /// </summary>
    private string _resultSetParameterName;

    /// <summary>
    /// Private, so instances are created only through Create.
    /// </summary>
    private DbFunctionExpression()
    {
    }

    public static DbFunctionExpression Create()
    {
      return new DbFunctionExpression();
    }

    public string GetSchema()
    {
      return _schema;
    }

    public void SetSchema(string value)
    {
      _schema = value;
    }

    /// <summary>
    /// Forwards to the public setter, so a write through the interface and a direct call store into
    /// the same field.
    /// </summary>
    void IMetadataWriter.SetSchema(string value)
    {
      SetSchema(value);
    }

    public string GetAlias()
    {
      return _alias;
    }

    public void SetAlias(string value)
    {
      _alias = value;
    }

    void IMetadataWriter.SetAlias(string value)
    {
      SetAlias(value);
    }

    public bool IsNullable()
    {
      return _nullable;
    }

    public void SetNullable(bool value)
    {
      _nullable = value;
    }

    public string GetResultSetParameterName()
    {
      return _resultSetParameterName;
    }

    public void SetResultSetParameterName(string value)
    {
      _resultSetParameterName = value;
    }

    /// <summary>
    /// Returns the base Arguments list itself, so a metadata writer adds arguments straight into
    /// this expression.
    /// </summary>
    List<ExpressionNode> IMetadataWriter.Arguments
    {
      get { return Arguments; }
    }

    void IMetadataWriter.SetResultSetParameterName(string value)
    {
      SetResultSetParameterName(value);
    }

    public IEnumerable<ParameterReferenceExpression> GetArguments()
    {
      // The cast runs lazily: an argument that is not a ParameterReferenceExpression throws
      // InvalidCastException only when enumeration reaches it.
      return Arguments.Select(argument => (ParameterReferenceExpression)argument);
    }

    /// <summary>
    /// Casting to FunctionExpression selects the visitor's FunctionExpression overload, so all
    /// three Accept methods treat a stored function like any other function call.
    /// </summary>
    public override void Accept(VoidExpressionVisitor visitor) { visitor.Visit((FunctionExpression)this); }

    public override T Accept<T>(ExpressionVisitor<T> visitor) { return visitor.Visit((FunctionExpression)this); }

    public override ExpressionNode Accept(DbExpressionVisitor2 visitor) { return visitor.Visit((FunctionExpression)this); }
  }
}
