namespace Devart.Common.Entity
{
    using System.Collections.Generic;

    /// <summary>
    /// Skips the first Count rows of an ordered input (DbSkipExpression).
    /// </summary>
    internal class NestedSelectExpression : DbExpression2
    {
        public NestedSelectExpression(VariableBinding input, List<SortClause> sortClauses, DbExpression2 count)
            : base(ExpressionKind2.Skip)
        {
            Input = input;
            SortClauses = sortClauses;
            Count = count;
        }

        public VariableBinding Input { get; set; }

        public List<SortClause> SortClauses { get; private set; }

        public DbExpression2 Count { get; set; }

        public VariableBinding GetInput()
        {
            return Input;
        }

        public List<SortClause> GetSortOrder()
        {
            return SortClauses;
        }

        public DbExpression2 GetCount()
        {
            return Count;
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
