namespace Devart.Common.Entity
{
    /// <summary>
    /// The single element of a collection (DbElementExpression).
    /// </summary>
    internal class ElementExpression : UnaryExpressionBase
    {
        public ElementExpression(DbExpression2 operand)
          : base(ExpressionKind2.Element, operand)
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
