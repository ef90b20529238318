using System.Collections.Generic;

namespace Devart.Common.Entity
{
  /// <summary>
  /// A SELECT statement under construction: its clauses fill while the query tree is translated,
  /// and the keywords are written around the non-empty ones when the SQL is written.
  /// </summary>
  internal class SqlSelect : SqlFragment
  {
    public SqlSelect(SqlGenerator generator)
    {
      Select = new SqlBuilder(generator);
      From = new SqlBuilder(generator);
      Where = new SqlBuilder(generator);
      GroupBy = new SqlBuilder(generator);
      Having = new SqlBuilder(generator);
      OrderBy = new SqlBuilder(generator);
      FromExtents = new List<SymbolRef>();
      OuterExtents = new Dictionary<SymbolRef, bool>();
      ColumnTypes = new List<TypedExpression>();
    }

    public SqlBuilder Select { get; private set; }

    public SqlBuilder From { get; private set; }

    public SqlBuilder Where { get; private set; }

    public SqlBuilder GroupBy { get; private set; }

    public SqlBuilder Having { get; private set; }

    public SqlBuilder OrderBy { get; private set; }

    public bool IsDistinct { get; set; }

    /// <summary>
    /// The outermost statement of the query.
    /// </summary>
    public bool IsTopMost { get; set; }

    /// <summary>
    /// The symbols of the FROM clause, in order.
    /// </summary>
    public List<SymbolRef> FromExtents { get; private set; }

    /// <summary>
    /// Symbols of enclosing queries that this statement references (correlated extents).
    /// </summary>
    public Dictionary<SymbolRef, bool> OuterExtents { get; private set; }

    /// <summary>
    /// Every extent of the joins flattened into this FROM clause; null until a join is.
    /// </summary>
    public List<SymbolRef> AllJoinExtents { get; set; }

    /// <summary>
    /// The column symbols of the select list when some were renamed.
    /// </summary>
    public Dictionary<string, SymbolRef> OutputColumns { get; set; }

    public bool OutputColumnsRenamed { get; set; }

    /// <summary>
    /// The types of the select-list columns, in order.
    /// </summary>
    public List<TypedExpression> ColumnTypes { get; private set; }

    public void WriteTo(IndentingWriter writer, SqlGenerator generator)
    {
      int level = writer.IndentLevel();
      if (!IsTopMost)
        writer.SetIndentLevel(level + 1);
      writer.Write("SELECT ");
      if (IsDistinct)
        writer.Write("DISTINCT ");
      if (Select.IsEmpty)
        writer.Write("*");
      else
        Select.WriteTo(writer, generator);
      WriteClause(writer, generator, "FROM ", From);
      WriteClause(writer, generator, "WHERE ", Where);
      WriteClause(writer, generator, "GROUP BY ", GroupBy);
      WriteClause(writer, generator, "HAVING ", Having);
      WriteClause(writer, generator, "ORDER BY ", OrderBy);
      WriteEnd(writer, generator);
      writer.SetIndentLevel(level);
    }

    /// <summary>
    /// What a server's dialect writes after ORDER BY (row limiting).
    /// </summary>
    protected virtual void WriteEnd(IndentingWriter writer, SqlGenerator generator)
    {
    }

    protected static void WriteClause(IndentingWriter writer, SqlGenerator generator, string keyword, SqlFragment clause)
    {
      SqlBuilder builder = clause as SqlBuilder;
      if (clause == null || (builder != null && builder.IsEmpty))
        return;
      writer.WriteLine();
      writer.Write(keyword);
      clause.WriteTo(writer, generator);
    }
  }
}
