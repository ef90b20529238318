using System;
using System.Collections.Generic;
using System.Text;
using Devart.Common;

namespace Devart.Data.Oracle
{
  [Flags]
  internal enum OracleBulkCopyOptions
  {
    Default = 0,
    /// <summary>A failing row raises Error and the load goes on; errors left unhandled are thrown at the batch end.</summary>
    AllowMultipleErrors = 1,
    /// <summary>A row equal to one already queued in the batch is dropped.</summary>
    EliminateDuplicates = 2
  }

  internal delegate void OracleErrorEventHandler(object sender, OracleLoaderErrorEventArgs e);

  /// <summary>
  /// Loads rows into one table: values are set per column, Add queues the row, and every
  /// BufferSize rows (and at EndLoad) the queued batch is inserted with one INSERT per row whose
  /// values are parameters.
  /// </summary>
  internal class OracleBulkCopy : Loader
  {
    private readonly string tableName;
    private readonly OracleConnection connection;
    private readonly List<string> columns = new List<string>();
    private readonly List<object[]> batch = new List<object[]>();
    private Dictionary<string, object> current = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    private int? batchCount;

    public OracleBulkCopy()
      : this(null, null)
    {
    }

    public OracleBulkCopy(string tableName, OracleConnection connection)
    {
      this.tableName = tableName;
      this.connection = connection;
      BufferSize = 1000;
    }

    public int BufferSize { get; set; }

    public OracleBulkCopyOptions Options { get; set; }

    /// <summary>The number of rows in the batch last sent to the server.</summary>
    public int? BatchCount
    {
      get { return batchCount; }
    }

    public event OracleErrorEventHandler Error;

    public override void BeginLoad()
    {
      columns.Clear();
      batch.Clear();
      current.Clear();
      batchCount = null;
    }

    public override void SetValue(string columnName, object value)
    {
      if (!columns.Contains(columnName))
        columns.Add(columnName);
      current[columnName] = value ?? DBNull.Value;
    }

    public override void Add()
    {
      object[] row = new object[columns.Count];
      for (int i = 0; i < row.Length; i++)
        row[i] = current.ContainsKey(columns[i]) ? current[columns[i]] : DBNull.Value;
      current = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
      if ((Options & OracleBulkCopyOptions.EliminateDuplicates) != 0 && batch.Exists(r => SameRow(r, row)))
        return;
      batch.Add(row);
      if (batch.Count >= BufferSize)
        Flush();
    }

    public override void EndLoad()
    {
      Flush();
    }

    private static bool SameRow(object[] a, object[] b)
    {
      if (a.Length != b.Length)
        return false;
      for (int i = 0; i < a.Length; i++)
        if (!Equals(a[i], b[i]))
          return false;
      return true;
    }

    private void Flush()
    {
      if (batch.Count == 0)
        return;
      batchCount = batch.Count;
      StringBuilder sql = new StringBuilder("INSERT INTO ").Append(tableName).Append(" (");
      StringBuilder values = new StringBuilder(") VALUES (");
      for (int i = 0; i < columns.Count; i++)
      {
        string separator = i > 0 ? ", " : string.Empty;
        sql.Append(separator).Append(OracleUtils.QuoteIfNeed(columns[i]));
        values.Append(separator).Append(":p").Append(i);
      }
      sql.Append(values).Append(')');

      OracleException unhandled = null;
      try
      {
        foreach (object[] row in batch)
        {
          OracleCommand command = new OracleCommand(sql.ToString(), connection);
          for (int i = 0; i < row.Length; i++)
            command.Parameters.Add("p" + i, row[i]);
          try
          {
            command.ExecuteNonQuery();
          }
          catch (OracleException ex)
          {
            if ((Options & OracleBulkCopyOptions.AllowMultipleErrors) == 0)
              throw;
            OracleLoaderErrorEventArgs args = new OracleLoaderErrorEventArgs(ex, 0, 0);
            if (Error != null)
              Error(this, args);
            if (!args.IsHandled && unhandled == null)
              unhandled = ex;
          }
        }
      }
      finally
      {
        batch.Clear();
      }
      if (unhandled != null)
        throw unhandled;
    }
  }
}
