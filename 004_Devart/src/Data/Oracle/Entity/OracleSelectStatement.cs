using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// An Oracle SELECT: on servers with row limiting (12c), skip and take become OFFSET/FETCH after
  /// the ORDER BY.
  /// </summary>
  internal class OracleSelectStatement : SqlSelect
  {
    public OracleSelectStatement(SqlGenerator generator)
      : base(generator)
    {
      Paging = new OffsetFetchClause(null, null);
    }

    public OffsetFetchClause Paging { get; set; }

    protected override void WriteEnd(IndentingWriter writer, SqlGenerator generator)
    {
      if (Paging != null)
        Paging.WriteTo(writer, generator);
    }
  }

  /// <summary>
  /// OFFSET n ROWS and FETCH NEXT m [PERCENT] ROWS ONLY; either part may be missing.
  /// </summary>
  internal class OffsetFetchClause : SqlFragment
  {
    public OffsetFetchClause(SqlFragment offset, SqlFragment fetch)
    {
      Offset = offset;
      Fetch = fetch;
    }

    public SqlFragment Offset { get; private set; }

    public SqlFragment Fetch { get; private set; }

    public bool IsPercent { get; set; }

    public void WriteTo(IndentingWriter writer, SqlGenerator generator)
    {
      if (Offset != null)
      {
        writer.WriteLine();
        writer.Write("OFFSET ");
        Offset.WriteTo(writer, generator);
        writer.Write(" ROWS");
      }
      if (Fetch != null)
      {
        writer.WriteLine();
        writer.Write("FETCH NEXT ");
        Fetch.WriteTo(writer, generator);
        writer.Write(IsPercent ? " PERCENT ROWS ONLY" : " ROWS ONLY");
      }
    }
  }
}
