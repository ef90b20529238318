/*
 * Unary node of kind Distinct over one operand. Each visitor kind reaches its DistinctExpression
 * overload through the matching Accept, so no kind check is needed there.
 */
namespace Devart.Common.Entity
{
  internal class DistinctExpression : UnaryExpression
  {
    public DistinctExpression(ExpressionNode operand)
      : base(DbExpressionKind.Distinct, operand)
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
