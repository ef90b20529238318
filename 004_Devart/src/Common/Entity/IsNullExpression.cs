/*
 * Unary node of kind IsNull holding the tested operand. All three visitor kinds reach their
 * IsNullExpression overload through the matching Accept.
 */
namespace Devart.Common.Entity
{
  internal class IsNullExpression : UnaryExpression
  {
    public IsNullExpression(ExpressionNode operand)
      : base(DbExpressionKind.IsNull, operand)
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
