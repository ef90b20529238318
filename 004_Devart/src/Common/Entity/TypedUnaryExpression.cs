/*
 * Unary node whose DbExpressionKind is chosen by the caller. All three Accept overloads hand it to
 * the TypedUnaryExpression overload, so one visitor method serves every kind built this way.
 */
namespace Devart.Common.Entity
{
  /// <summary>
  /// Unary node with a caller-given kind, dispatched to Visit(TypedUnaryExpression).
  /// </summary>
  internal class TypedUnaryExpression : UnaryExpression
  {
    public TypedUnaryExpression(DbExpressionKind kind, ExpressionNode operand)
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
