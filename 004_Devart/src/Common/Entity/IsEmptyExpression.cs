/*
 * Unary node of kind IsEmpty over one operand. Each Accept overload passes it to the visitor
 * method declared for IsEmptyExpression.
 */
namespace Devart.Common.Entity
{
  internal class IsEmptyExpression : UnaryExpression
  {
    public IsEmptyExpression(ExpressionNode operand)
      : base(DbExpressionKind.IsEmpty, operand)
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
