using System;
using System.Collections.Generic;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The row cycle of a writer that sends rows in batches (BulkRowWriterBase.cs): the row being set, and the
  /// steps a subclass gives (prepare, queue a row, send, commit, roll back).
  /// </summary>
  internal abstract partial class BulkRowWriterBase
  {
    private int rowIndex;
    private bool inBatch;

    /// <summary>Prepares the table and the statement before the first row.</summary>
    protected abstract void Initialize2();

    /// <summary>Queues the row whose values were set.</summary>
    protected abstract void CommitRow();

    protected abstract bool HasRows();

    /// <summary>Sends the queued rows.</summary>
    protected abstract void FlushBatch();

    protected abstract void CommitBatch();

    protected abstract void RollbackBatch();

    protected abstract void SetRowValue(int index, object value);
  }

  /// <summary>The statement, queued rows and load transaction of BulkInsertWriter.cs.</summary>
  internal partial class BulkInsertWriter
  {
    private OracleCommand command;
    private List<object[]> rows;
    private object[] currentRow;
    private OracleTransaction transaction;

    /// <summary>Major and minor of the server's release number, as "11.2" in its version banner.</summary>
    private Version ServerVersion()
    {
      string[] parts = (OracleUtils.NormalizeServerVersion(Connection().ServerVersion) ?? "").Split('.');
      int major, minor;
      int.TryParse(parts[0], out major);
      int.TryParse(parts.Length > 1 ? parts[1] : "0", out minor);
      return new Version(major, minor);
    }
  }
}
