/*
 * Writes Oracle row limiting after a statement, on a new line, and writes nothing when both Offset
 * and Fetch are null. For example, Offset 10 and Fetch 5 give "OFFSET 10 ROWS FETCH NEXT 5 ROWS
 * ONLY", and Fetch 5 alone gives "FETCH FIRST 5 ROWS ONLY". WithTies changes ONLY to WITH TIES and
 * has no effect without Fetch.
 */
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleLimitClause : ExpressionDefinition
  {
    public OracleLimitClause()
    {
    }

    public OracleLimitClause(ISqlNode offset, ISqlNode fetch)
    {
      this.Offset = offset;
      this.Fetch = fetch;
    }

    /// <summary>
    /// Oracle adds nothing between SELECT and the select list.
    /// </summary>
    public override void WritePrologue(IndentedSqlWriter writer, IMetadataContext context)
    {
    }

    public override void WriteLimit(IndentedSqlWriter writer, IMetadataContext context)
    {
      if (this.Offset != null || this.Fetch != null)
      {
        OracleServerVersionBase manifest = (OracleServerVersionBase)context.GetServerInfo;
        writer.WriteLine();
        WriteOffsetFetch(writer, context, manifest);
      }
    }

    private void WriteOffsetFetch(IndentedSqlWriter writer, IMetadataContext context, OracleServerVersionBase manifest)
    {
      if (this.Offset != null)
      {
        writer.Write("OFFSET ");
        this.Offset.WriteTo(writer, context);
        writer.Write(" ROWS");
      }
      if (this.Fetch != null)
      {
        if (this.Offset == null)
          writer.Write("FETCH FIRST ");
        else
          writer.Write(" FETCH NEXT ");
        this.Fetch.WriteTo(writer, context);
        if (this.WithTies)
          writer.Write(" ROWS WITH TIES");
        else
          writer.Write(" ROWS ONLY");
      }
    }
  }
}
