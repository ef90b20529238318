namespace Devart.Common.Entity
{
    using System.Collections.Generic;

    /// <summary>
    /// ORDER BY over an input (DbSortExpression).
    /// </summary>
    internal class SortExpression : DbExpression2
    {
        public SortExpression(VariableBinding input, List<SortClause> sortClauses)
            : this(ExpressionKind2.Sort, input, sortClauses)
        {
        }

        protected SortExpression(ExpressionKind2 kind, VariableBinding input, List<SortClause> sortClauses)
            : base(kind)
        {
            Input = input;
            SortClauses = sortClauses;
        }

        public VariableBinding Input { get; set; }

        public List<SortClause> SortClauses { get; private set; }

        public VariableBinding GetInput()
        {
            return Input;
        }

        public List<SortClause> GetSortOrder()
        {
            return SortClauses;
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
