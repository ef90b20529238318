namespace Devart.Common.Entity
{
  /// <summary>
  /// A second dereference form over one operand; visitors walk its operand, the SQL generator has none.
  /// </summary>
  internal class DerefExpression2 : UnaryExpression
  {
    public DerefExpression2(DbExpressionKind kind, ExpressionNode operand)
      : base(kind, operand)
    {
    }

    public override void Accept(VoidExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }

    public override T Accept<T>(ExpressionVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
    {
      return visitor.Visit(this);
    }
  }
}
