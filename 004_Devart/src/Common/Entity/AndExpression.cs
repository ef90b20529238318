namespace Devart.Common.Entity
{
  /// <summary>
  /// Logical AND of two operands, dispatched to Visit(AndExpression) on each visitor kind.
  /// </summary>
  internal class AndExpression : BinaryExpression
  {
    public AndExpression(ExpressionNode left, ExpressionNode right)
      : base(DbExpressionKind.And, left, right)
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

    /// <summary>
    /// The rewriting visitor returns a node, which may replace this one in the tree.
    /// </summary>
    public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
    {
      return visitor.Visit(this);
    }
  }
}
