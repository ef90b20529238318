/*
 * Unary node of kind Not negating its operand. Each visitor kind handles it in its NotExpression
 * overload, reached through the matching Accept.
 */
namespace Devart.Common.Entity
{
  internal class NotExpression : UnaryExpression
  {
    public NotExpression(ExpressionNode operand)
      : base(DbExpressionKind.Not, operand)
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
