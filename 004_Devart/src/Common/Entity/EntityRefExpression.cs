/*
 * Unary node of kind EntityRef with one operand. The void, generic and DbExpressionVisitor2
 * visitors each reach their EntityRefExpression overload through Accept.
 */
namespace Devart.Common.Entity
{
  internal class EntityRefExpression : UnaryExpression
  {
    public EntityRefExpression(ExpressionNode operand)
      : base(DbExpressionKind.EntityRef, operand)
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
