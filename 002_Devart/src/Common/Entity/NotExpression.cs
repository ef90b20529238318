/*
 * Unary node created with the Not kind around a single operand. Its visitor and rewriter methods
 * hand this node to the NotExpression overloads, which are distinct from the ones for
 * NotExpression2 and NotExpression3.
 */
namespace Devart.Common.Entity
{
    internal class NotExpression : UnaryExpressionBase
    {
        public NotExpression(DbExpression2 operand) : base(global::Devart.Common.Entity.ExpressionKind2.Not, operand)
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
