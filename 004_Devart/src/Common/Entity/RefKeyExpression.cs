/*
 * Unary node of kind RefKey wrapping one operand. Each visitor kind handles it in its own
 * RefKeyExpression overload, reached through Accept.
 */
namespace Devart.Common.Entity
{
  internal class RefKeyExpression : UnaryExpression
  {
    public RefKeyExpression(ExpressionNode operand)
      : base(DbExpressionKind.RefKey, operand)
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
