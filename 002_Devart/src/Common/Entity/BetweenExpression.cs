/*
 * Represents a BETWEEN test of a value against a lower and an upper bound as a DbExpression2 node
 * of kind Between. Nodes are built through Create and then adjusted through the setters. Visit,
 * Accept and Rewrite each pass the node to the visitor or rewriter overload for BetweenExpression,
 * so tree walkers receive the concrete type.
 */
namespace Devart.Common.Entity
{
    internal class BetweenExpression : DbExpression2
    {
        private DbExpression2 value;
        private DbExpression2 lower;
        private DbExpression2 upper;
        private bool negated;
        private LikeOperatorKind mode;

        /// <summary>
        /// Private, so outside code builds nodes through Create; the constructor routes every field
        /// through its setter.
        /// </summary>
        private BetweenExpression(DbExpression2 value, DbExpression2 lower, DbExpression2 upper, LikeOperatorKind mode, bool negated)
          : base(ExpressionKind2.Between)
        {
            this.SetValue(value);
            this.SetLower(lower);
            this.SetUpper(upper);
            this.SetNegated(negated);
            this.SetMode(mode);
        }

        /// <summary>
        /// Every node starts non-negated with LikeOperatorKind.Default; callers that need NOT
        /// BETWEEN or another mode call SetNegated or SetMode on the result.
        /// </summary>
        public static BetweenExpression Create(DbExpression2 value, DbExpression2 lower, DbExpression2 upper)
        {
            return new BetweenExpression(value, lower, upper, LikeOperatorKind.Default, false);
        }

        public DbExpression2 GetValue()
        {
            return this.value;
        }

        public void SetValue(DbExpression2 value)
        {
            this.value = value;
        }

        public DbExpression2 GetLower()
        {
            return this.lower;
        }

        public void SetLower(DbExpression2 value)
        {
            this.lower = value;
        }

        public DbExpression2 GetUpper()
        {
            return this.upper;
        }

        public void SetUpper(DbExpression2 value)
        {
            this.upper = value;
        }

        public bool IsNegated()
        {
            return this.negated;
        }

        public void SetNegated(bool value)
        {
            this.negated = value;
        }

        public LikeOperatorKind GetMode()
        {
            return this.mode;
        }

        public void SetMode(LikeOperatorKind value)
        {
            this.mode = value;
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
