/*
 * Represents a comparison between two expressions whose kind can be changed after construction,
 * and sends itself to the matching overload of each visitor or rewriter.
 */
namespace Devart.Common.Entity
{
  internal class ComparisonExpression2 : BinaryExpression2
  {
    public ComparisonExpression2(ExpressionKind2 kind, DbExpression2 left, DbExpression2 right) : base(kind, left, right)
    {
    }

    /// <summary>
    /// Overwrites the kind passed to the constructor, changing the same node in place.
    /// </summary>
    public void SetNone()
    {
      SetExpressionKind(ExpressionKind2.n);
    }

    public void SetAll()
    {
      SetExpressionKind(ExpressionKind2.al);
    }

    public override void Visit(VoidExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }

    public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
    {
      return visitor.Visit(this);
    }

    /// <summary>
    /// Returns whatever node the rewriter's overload produces.
    /// </summary>
    public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
    {
      return rewriter.Rewrite(this);
    }
  }
}
