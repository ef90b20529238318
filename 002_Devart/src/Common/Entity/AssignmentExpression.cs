/*
 * Expression node, tagged with the Assignment kind, that pairs a variable binding (the target)
 * with a value expression. Visit, Accept and Rewrite each call back into the visitor or rewriter
 * with this node, so the overload chosen is the one for AssignmentExpression.
 * ExpressionRewriterBase uses that path to rewrite Target and then Value in place.
 */
namespace Devart.Common.Entity
{
    internal class AssignmentExpression : DbExpression2
    {
        private VariableBinding target;
        private DbExpression2 value;
        /// <summary>
        /// The constructor does not set this, so it stays false until a caller sets IsDeferred.
        /// </summary>
        private bool isDeferred;

        public AssignmentExpression(VariableBinding target, DbExpression2 value) : base(ExpressionKind2.Assignment)
        {
            this.Target = target;
            this.Value = value;
        }

        public VariableBinding Target
        {
            get
            {
                return target;
            }

            set
            {
                target = value;
            }
        }

        public DbExpression2 Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
            }
        }

        public bool IsDeferred
        {
            get
            {
                return isDeferred;
            }

            set
            {
                isDeferred = value;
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

        /// <summary>
        /// Returns whatever the rewriter returns; ExpressionRewriterBase returns this same node
        /// after replacing Target and Value.
        /// </summary>
        public override DbExpression2 Rewrite(ExpressionRewriter rewriter)
        {
            return rewriter.Rewrite(this);
        }
    }
}
