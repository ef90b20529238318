/*
 * Single-operand node created with the Negate kind. Its Visit, Accept and Rewrite methods forward
 * this node to the UnaryExpression overloads of the visitor and rewriter classes.
 */
namespace Devart.Common.Entity
{
    internal class UnaryExpression : UnaryExpressionBase
    {
        public UnaryExpression(DbExpression2 operand) : base(global::Devart.Common.Entity.ExpressionKind2.Negate, operand)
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
