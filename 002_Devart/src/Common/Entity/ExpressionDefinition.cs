/*
 * Abstract base for a row-limiting clause that holds Offset, Fetch and WithTies. The owning
 * statement calls WritePrologue after SELECT and WriteLimit after the whole statement, and a
 * subclass supplies both.
 */
namespace Devart.Common.Entity
{
  internal abstract class ExpressionDefinition
  {
    private ISqlNode fetch;
    private ISqlNode offset;
    private bool withTies;

    public abstract void WritePrologue(IndentedSqlWriter writer, IMetadataContext context);

    public abstract void WriteLimit(IndentedSqlWriter writer, IMetadataContext context);

    public ISqlNode Fetch
    {
      get { return this.fetch; }
      set { this.fetch = value; }
    }

    public ISqlNode Offset
    {
      get { return this.offset; }
      set { this.offset = value; }
    }

    public bool WithTies
    {
      get { return this.withTies; }
      set { this.withTies = value; }
    }
  }
}
