namespace Devart.Common.Entity
{
    /// <summary>
    /// A grouped input used as an operand.
    /// </summary>
    internal class GroupByExpression : UnaryExpressionBase
    {
        public GroupByExpression(DbExpression2 operand)
          : base(ExpressionKind2.GroupBy, operand)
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
