/*
 * Binary set-operation nodes. ExceptExpression is built with kind Except and IntersectExpression
 * with kind Intersect, and both keep their left and right operands in BinaryExpression. Each
 * routes every visitor kind to the overload for its own class, so EXCEPT and INTERSECT are handled
 * separately despite sharing a base.
 */
namespace Devart.Common.Entity
{
  internal class ExceptExpression : BinaryExpression
  {
    public ExceptExpression(ExpressionNode left, ExpressionNode right)
      : base(DbExpressionKind.Except, left, right)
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

  internal class IntersectExpression : BinaryExpression
  {
    public IntersectExpression(ExpressionNode left, ExpressionNode right)
      : base(DbExpressionKind.Intersect, left, right)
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
