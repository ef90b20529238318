/*
 * Unary node of kind Element over a single operand. All three Accept overloads route it to the
 * visitor method declared for ElementExpression.
 */
namespace Devart.Common.Entity
{
  internal class ElementExpression : UnaryExpression
  {
    public ElementExpression(ExpressionNode operand)
      : base(DbExpressionKind.Element, operand)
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
