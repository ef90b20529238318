/*
 * Unary node of kind Deref wrapping one operand. Every Accept overload hands the node to the
 * visitor's DerefExpression overload, so each visitor kind handles it separately.
 */
namespace Devart.Common.Entity
{
  internal class DerefExpression : UnaryExpression
  {
    public DerefExpression(ExpressionNode operand)
      : base(DbExpressionKind.Deref, operand)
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
