namespace Devart.Common.Entity
{
    /// <summary>
    /// Reference to an entity (DbEntityRefExpression).
    /// </summary>
    internal class EntityRefExpression : UnaryExpressionBase
    {
        public EntityRefExpression(DbExpression2 operand)
          : base(ExpressionKind2.EntityRef, operand)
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
