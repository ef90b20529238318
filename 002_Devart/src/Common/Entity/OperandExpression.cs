/*
 * Expression node of the Operand kind that holds one child expression in a settable property. Its
 * three dispatch methods route to the OperandExpression overloads on the visitors and the
 * rewriter.
 */
namespace Devart.Common.Entity
{
    internal class OperandExpression : DbExpression2
    {
        private DbExpression2 operand;

        public OperandExpression(DbExpression2 operand) : base(global::Devart.Common.Entity.ExpressionKind2.Operand)
        {
            this.Operand = operand;
        }

        /// <summary>
        /// The child is stored as given, null included, and may be reassigned after construction.
        /// </summary>
        public DbExpression2 Operand
        {
            get
            {
                return this.operand;
            }
            set
            {
                this.operand = value;
            }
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
