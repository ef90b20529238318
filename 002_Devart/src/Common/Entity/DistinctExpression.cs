namespace Devart.Common.Entity
{
    /// <summary>
    /// DISTINCT over a collection (DbDistinctExpression).
    /// </summary>
    internal class DistinctExpression : UnaryExpressionBase
    {
        public DistinctExpression(DbExpression2 operand)
          : base(ExpressionKind2.Distinct, operand)
        {
        }

        public override void Visit(VoidExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
        {
            return visitor.Visit(this);
        }

        public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
        {
            return rewriter.Rewrite(this);
        }
    }
}
