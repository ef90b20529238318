namespace Devart.Common.Entity
{
    /// <summary>
    /// DEREF of a reference (DbDerefExpression).
    /// </summary>
    internal class DerefExpression : UnaryExpressionBase
    {
        public DerefExpression(DbExpression2 operand)
          : base(ExpressionKind2.Deref, operand)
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
