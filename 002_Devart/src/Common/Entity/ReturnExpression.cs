namespace Devart.Common.Entity
{
    /// <summary>
    /// The value a modification statement returns.
    /// </summary>
    internal class ReturnExpression : UnaryExpressionBase
    {
        public ReturnExpression(DbExpression2 operand)
          : base(ExpressionKind2.Project, operand)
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
