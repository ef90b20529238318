/*
 * Holds the left and right operands shared by two-operand expression nodes, whose kind is passed
 * in by the subclass.
 */
namespace Devart.Common.Entity
{
    internal abstract class BinaryExpression2 : DbExpression2
    {
        private DbExpression2 left;
        private DbExpression2 right;

        public BinaryExpression2(ExpressionKind2 kind, DbExpression2 left, DbExpression2 right)
          : base(kind)
        {
            this.SetLeft(left);
            this.SetRight(right);
        }

        public DbExpression2 GetLeft()
        {
            return this.left;
        }

        public void SetLeft(DbExpression2 value)
        {
            this.left = value;
        }

        public DbExpression2 GetRight()
        {
            return this.right;
        }

        public void SetRight(DbExpression2 value)
        {
            this.right = value;
        }

        /// <summary>
        /// Here this is typed as BinaryExpression2, so a subclass that doesn't override Visit or
        /// Accept reaches the visitor's BinaryExpression2 overload rather than one for its own
        /// type.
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
