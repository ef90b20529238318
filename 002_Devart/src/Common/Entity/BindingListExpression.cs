/*
 * Expression node, tagged BindingList, that holds an ordered, mutable list of variable bindings.
 * The list reference cannot be replaced after construction, but its entries can be:
 * ExpressionRewriterBase rewrites each binding and stores the result back at the same index.
 */
namespace Devart.Common.Entity
{
    internal class BindingListExpression : DbExpression2
    {
        private System.Collections.Generic.List<VariableBinding> bindings;

        /// <summary>
        /// With no arguments the node starts with its own empty list, so Bindings is not null.
        /// </summary>
        public BindingListExpression() : this(new System.Collections.Generic.List<VariableBinding>())
        {
        }

        /// <summary>
        /// The caller's list is kept by reference, so later changes made through either reference
        /// are seen by both.
        /// </summary>
        public BindingListExpression(System.Collections.Generic.List<VariableBinding> bindings) : base(ExpressionKind2.BindingList)
        {
            this.Bindings = bindings;
        }

        public System.Collections.Generic.List<VariableBinding> Bindings
        {
            get
            {
                return bindings;
            }

            private set
            {
                bindings = value;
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
