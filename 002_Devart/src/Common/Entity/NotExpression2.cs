namespace Devart.Common.Entity
{
    /// <summary>
    /// Logical NOT of a predicate (DbNotExpression).
    /// </summary>
    internal class NotExpression2 : UnaryExpressionBase
    {
        public NotExpression2(DbExpression2 operand)
          : base(ExpressionKind2.Not, operand)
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
