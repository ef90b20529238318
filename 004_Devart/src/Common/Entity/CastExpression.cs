namespace Devart.Common.Entity
{
  /// <summary>
  /// A type conversion of its operand (the SQL generator has none: Cast nodes reach it as CastExpression2).
  /// </summary>
  internal class CastExpression : UnaryExpression
  {
    public CastExpression(DbExpressionKind kind, ExpressionNode operand)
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
