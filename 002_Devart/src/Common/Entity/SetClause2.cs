namespace Devart.Common.Entity
{
    /// <summary>
    /// "Property = Value" of an INSERT or UPDATE (DbSetClause).
    /// </summary>
    internal class SetClause2 : AbstractClause
    {
        public SetClause2(DbExpression2 property, DbExpression2 value)
        {
            Property = property;
            Value = value;
        }

        public DbExpression2 Property { get; set; }

        public DbExpression2 Value { get; set; }
    }
}
