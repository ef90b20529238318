// Stand-in for the Oracle server (part of stubs/OracleServer): CURSOR(subquery) columns of a
// select list. The outer query runs with a marker in the cursor's place; each row's cursor is the
// subquery run with the outer row's values for its references to the outer tables.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace OracleServer
{
  internal sealed partial class SqlSession
  {
    private const string CursorMarker = "\u0001CURSOR";

    /// <summary>Replaces each CURSOR(subquery) outside string literals by a marker literal; the subqueries in order.</summary>
    private static string ExtractCursors(string sql, List<string> subqueries)
    {
      StringBuilder sb = new StringBuilder();
      bool quoted = false;
      for (int i = 0; i < sql.Length; i++)
      {
        if (sql[i] == '\'') quoted = !quoted;
        Match m = quoted ? Match.Empty : Regex.Match(sql.Substring(i), @"^\bCURSOR\s*\(", RegexOptions.IgnoreCase);
        if (m.Success && (i == 0 || !char.IsLetterOrDigit(sql[i - 1]) && sql[i - 1] != '_'))
        {
          int open = i + m.Length - 1, close = Closing(sql, open);
          subqueries.Add(sql.Substring(open + 1, close - open - 1));
          sb.Append("'" + CursorMarker + (subqueries.Count - 1) + "'");
          i = close;
          continue;
        }
        sb.Append(sql[i]);
      }
      return sb.ToString();
    }

    /// <summary>The outer query's result with each marker column turned into a REF CURSOR column of per-row results.</summary>
    private Result RunWithCursors(string sql, List<object[]> bindRows)
    {
      List<string> subqueries = new List<string>();
      string outer = ExtractCursors(sql, subqueries);
      Result result = RunCore(outer, bindRows);
      // Names (tables and aliases) of the outer FROM list that a subquery may refer to.
      List<string> names = new List<string>();
      Match from = Regex.Match(outer, @"\bFROM\s+(.*?)(?:\bWHERE\b|\bGROUP\b|\bORDER\b|\bCONNECT\b|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      foreach (string item in from.Groups[1].Value.Split(','))
      {
        Match t = Regex.Match(item.Trim(), @"^(?:""?\w+""?\.)?""?(\w+)""?(?:\s+(?:AS\s+)?""?(\w+)""?)?", RegexOptions.IgnoreCase);
        if (t.Success) { names.Add(t.Groups[1].Value); if (t.Groups[2].Success) names.Add(t.Groups[2].Value); }
      }
      for (int c = 0; c < result.Columns.Length; c++)
      {
        int index = -1;
        for (int k = 0; k < subqueries.Count && index < 0; k++)
          if (result.Rows.Exists(r => (r[c] as string) == CursorMarker + k) || result.Columns[c].Name.Contains(CursorMarker.ToUpperInvariant() + k)) index = k;
        if (index < 0) continue;
        result.Columns[c] = new Column { Name = result.Columns[c].Name.Contains(CursorMarker.ToUpperInvariant()) ? "CURSOR(" + subqueries[index].Trim().ToUpperInvariant() + ")" : result.Columns[c].Name, Type = 102 };
        foreach (object[] row in result.Rows)
        {
          List<object> values = new List<object>();
          string inner = Regex.Replace(subqueries[index], @"(?<![\w.""])""?(\w+)""?\s*\.\s*""?(\w+)""?", m =>
          {
            if (!names.Exists(n => string.Equals(n, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase))) return m.Value;
            int column = Array.FindIndex(result.Columns, col => string.Equals(col.Name, m.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
            if (column < 0) return m.Value;
            values.Add(row[column]);
            return ":outer" + (values.Count - 1);
          });
          row[c] = RunCore(inner, new List<object[]> { values.ToArray() });
        }
      }
      return result;
    }
  }
}
