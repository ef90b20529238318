/*
 * Unary node whose kind comes from the constructor argument. Every visitor kind receives it
 * through the KindedUnaryExpression overload, whatever kind it carries.
 */
namespace Devart.Common.Entity
{
  internal class KindedUnaryExpression : UnaryExpression
  {
    public KindedUnaryExpression(DbExpressionKind kind, ExpressionNode operand)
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
