namespace Devart.Common.Entity
{
    /// <summary>
    /// One ORDER BY key (DbSortClause).
    /// </summary>
    internal class SortClause
    {
        public SortClause(DbExpression2 expression, bool ascending, string collation)
        {
            Expression = expression;
            Ascending = ascending;
            Collation = collation;
        }

        public DbExpression2 Expression { get; set; }

        public bool Ascending { get; private set; }

        public string Collation { get; private set; }

        public DbExpression2 GetExpression()
        {
            return Expression;
        }
    }
}
