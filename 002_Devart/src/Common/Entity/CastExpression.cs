/*
 * Unary node created with the Convert kind. Its three dispatch methods pass this node to the
 * CastExpression overloads on the visitor and rewriter classes, so all handling happens there.
 */
namespace Devart.Common.Entity
{
    internal class CastExpression : UnaryExpressionBase
    {
        public CastExpression(DbExpression2 operand) : base(global::Devart.Common.Entity.ExpressionKind2.Convert, operand)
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
