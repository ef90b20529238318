/*
 * Logical NOT node: the operand lives in UnaryExpressionBase, and this class fixes the kind to Not
 * and dispatches visitors and rewriters with its own type.
 */
namespace Devart.Common.Entity
{
    internal class NotExpression3 : UnaryExpressionBase
    {
        public NotExpression3(DbExpression2 operand)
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
