namespace Devart.Common.Entity
{
    /// <summary>
    /// NOT EXISTS over a collection (DbIsEmptyExpression).
    /// </summary>
    internal class IsEmptyExpression : UnaryExpressionBase
    {
        public IsEmptyExpression(DbExpression2 operand)
          : base(ExpressionKind2.IsEmpty, operand)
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
