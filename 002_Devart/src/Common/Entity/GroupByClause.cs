/*
 * Wraps the variable bindings of a GROUP BY as an expression node of kind GroupBy that dispatches
 * to visitors and rewriters.
 */
namespace Devart.Common.Entity
{
    using System.Collections.Generic;

    internal class GroupByClause : DbExpression2
    {
        private List<VariableBinding> items;

        /// <summary>
        /// The list is kept by reference and its setter is private, so the node can only change
        /// through the list's contents.
        /// </summary>
        public GroupByClause(List<VariableBinding> items)
          : base(ExpressionKind2.GroupBy)
        {
            this.SetItems(items);
        }

        public List<VariableBinding> GetItems()
        {
            return this.items;
        }

        private void SetItems(List<VariableBinding> value)
        {
            this.items = value;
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
