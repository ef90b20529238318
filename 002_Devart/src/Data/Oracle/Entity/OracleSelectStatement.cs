/*
 * The Oracle form of a SELECT statement. It writes a collected ORDER BY even when the statement
 * does not require one. Its OracleLimitClause is called before the select list and after ORDER BY,
 * and it starts empty, so no limit is written until Offset or Fetch is set.
 */
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleSelectStatement : SqlStatement
  {
    private OracleLimitClause limit;

    public OracleSelectStatement(IMetadataContext context) : base(context)
    {
      this.forceOrderBy = true;
      this.Limit = new OracleLimitClause();
    }

    protected override void WriteSelectHead(IndentedSqlWriter writer, IMetadataContext context)
    {
      this.Limit.WritePrologue(writer, context);
    }

    protected override void WriteSelectTail(IndentedSqlWriter writer, IMetadataContext context)
    {
      this.Limit.WriteLimit(writer, context);
    }

    internal OracleLimitClause Limit
    {
      get { return this.limit; }
      set { this.limit = value; }
    }
  }
}
