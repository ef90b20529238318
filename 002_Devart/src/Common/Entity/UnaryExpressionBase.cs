/*
 * Holds the single operand of one-operand expression nodes, whose kind is passed in by the
 * subclass.
 */
namespace Devart.Common.Entity
{
    internal abstract class UnaryExpressionBase : DbExpression2
    {
        private DbExpression2 operand;

        public UnaryExpressionBase(ExpressionKind2 kind, DbExpression2 operand)
          : base(kind)
        {
            this.SetOperand(operand);
        }

        public DbExpression2 GetOperand()
        {
            return this.operand;
        }

        public void SetOperand(DbExpression2 value)
        {
            this.operand = value;
        }

        /// <summary>
        /// Here this is typed as UnaryExpressionBase, so a subclass that doesn't override Visit or
        /// Accept reaches the visitor's UnaryExpressionBase overload.
        /// </summary>
        public override void Visit(VoidExpressionVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override TResultType Accept<TResultType>(ResultExpressionVisitor<TResultType> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
