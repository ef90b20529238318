/*
 * Buffers loader rows in memory and writes them to an Oracle table, sending one array-bound INSERT
 * per batch. Initialize2 disables constraints, logging, indexes and triggers. It then builds an
 * INSERT with one bind parameter per loader column, sizes the batch and allocates the row buffer.
 * Each row is an object array filled by SetRowValue and added to the buffer by CommitRow.
 * FlushBatch turns the buffered rows into per-column arrays and executes them in one ExecuteArray
 * call. A transaction opened on the first flush is kept until CommitBatch or RollbackBatch.
 * OnAborted drops the buffers, rolls back any open transaction and re-enables what Initialize2
 * disabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Text;
using Devart.Common;

namespace Devart.Data.Oracle
{
    internal partial class BulkInsertWriter : BulkRowWriterBase
  {
    #region Constructors

    public BulkInsertWriter(OracleLoader loader, EventHandlerList events)
      : base(loader, events)
    {
    }

    #endregion

    #region Overrides

    protected override void Initialize2()
    {
      DisableConstraints();
      DisableLogging();
      DisableIndexes();
      DisableTriggers();
      BuildInsertCommand();
      CalculateBatchSize();
      // The capacity comes from the batch size, which CalculateBatchSize reads from the parameters
      // BuildInsertCommand created, so these calls must stay in this order.
      rows = new List<object[]>(BatchSize());
    }

    private void BuildInsertCommand()
    {
      command = new OracleCommand();
      command.Connection = Connection();
      StringBuilder sb = new StringBuilder(1024);
      sb.Append("INSERT");
      // The APPEND_VALUES hint is added only for server 11.2 or later: 11.1 gets a plain INSERT,
      // while 11.2 and 12.1 get the hint.
      if (ServerVersion().Major > 11 || ServerVersion().Major == 11 && ServerVersion().Minor >= 2)
        sb.Append(" /*+ APPEND_VALUES */ ");
      sb.Append(" INTO ");
      sb.Append(TableName());
      // A non-empty Tag on the owning loader is used as a partition name right after the table
      // name.
      if (!string.IsNullOrEmpty(Owner().Tag))
      {
        sb.Append(" PARTITION (");
        sb.Append(Owner().Tag);
        sb.Append(")");
      }
      sb.Append(" (");
      bool first = true;
      foreach (OracleLoaderColumn column in Columns())
      {
        if (first)
          first = false;
        else
          sb.Append(", ");
        string name = OracleUtils.QuoteIfNeed(column.Name);
        sb.Append(name);
      }
      sb.Append(" ) VALUES (");
      int num = 0;
      foreach (OracleLoaderColumn column in Columns())
      {
        if (num > 0)
          sb.Append(", ");
        ++num;
        // Parameters are named p1, p2, … in the same order as Columns(), so FlushBatch and
        // CalculateBatchSize can match parameter i with column i.
        string pName = "p" + num.ToString(CultureInfo.InvariantCulture);
        sb.Append(":");
        sb.Append(pName);
        OracleParameter oracleParameter = new OracleParameter(pName, column.DbType);
        oracleParameter.ObjectTypeName = column.DataTypeName;
        oracleParameter.Size = column.Size;
        command.Parameters.Add(oracleParameter);
      }
      sb.Append(")");
      command.CommandText = sb.ToString();
    }

    private void CalculateBatchSize()
    {
      if (BatchSize() > 0)
      {
        // An explicit batch size is kept but capped at UInt16.MaxValue - 1, which is 65534.
        SetBatchSize(Math.Min(BatchSize(), UInt16.MaxValue - 1));
        return;
      }
      // A row count of int.MaxValue goes straight to the 65534 cap, without any per-row estimate.
      if (RowCount() == int.MaxValue)
      {
        SetBatchSize(UInt16.MaxValue - 1);
        return;
      }
      // Otherwise num adds up an estimated byte size per row, one term for each parameter and its
      // matching column.
      int i = 0;
      int num = 0;
      foreach (OracleParameter parameter in command.Parameters)
      {
        OracleLoaderColumn column = Columns()[i];
        switch (parameter.OracleDbType)
        {
          case OracleDbType.Char:
          case OracleDbType.NChar:
          case OracleDbType.NVarChar:
          case OracleDbType.Raw:
          case OracleDbType.VarChar:
            // Character and raw columns add column.Ordinal when it is positive and 4000 otherwise.
            if (column.Ordinal > 0)
              num += column.Ordinal;
            else
              num += 4000;
            break;
          case OracleDbType.Double:
            num += 8;
            break;
          case OracleDbType.Float:
            num += 4;
            break;
          case OracleDbType.Integer:
            num += 4;
            break;
          case OracleDbType.Number:
            num += 22;
            break;
          case OracleDbType.Boolean:
            num += 4;
            break;
          case OracleDbType.RowId:
            if (Connection().Settings.Unicode)
              num += 38;
            else
              num += 19;
            break;
          case OracleDbType.Blob:
          case OracleDbType.Clob:
          case OracleDbType.NClob:
            num += 32767;
            break;
          default:
            num += IntPtr.Size;
            break;
        }
        i++;
      }
      // Example: RowCount 1,000,000 with one Number column (22) and one Double column (8) gives
      // num 30, so the batch size is 33,333, which is under the cap.
      SetBatchSize(RowCount() / num);
      SetBatchSize(Math.Min(BatchSize(), UInt16.MaxValue - 1));
    }

    protected override void AdvanceRow()
    {
      base.AdvanceRow();
      // A fresh array for each row keeps rows already in the buffer from being overwritten.
      currentRow = new object[Columns().Count];
    }

    protected override void CommitRow()
    {
      // currentRow is null before the first AdvanceRow and after OnAborted, so nothing is added
      // then.
      if (currentRow != null)
        rows.Add(currentRow);
    }

    protected override bool HasRows()
    {
      return rows != null && rows.Count > 0;
    }

    protected override void FlushBatch()
    {
      // The writer opens its own transaction only when the InternalTransaction option is set, none
      // is open yet, the connection has no transaction and it is not in a distributed one. Later
      // batches reuse that transaction.
      if (transaction == null && HasOption(OracleLoaderOptions.InternalTransaction) && Connection().Transaction == null && !Connection().InDistributedTransaction)
        transaction = Connection().BeginTransaction();
      // Transposes row-major data into column arrays: rows [1,"a"] and [2,"b"] become p1 = {1,2}
      // and p2 = {"a","b"}.
      for (int i = 0; i < Columns().Count; i++)
      {
        object[] values = new object[rows.Count];
        for (int j = 0; j < rows.Count; j++)
          values[j] = rows[j][i];
        command.Parameters[i].Value = values;
      }
      int count = rows.Count;
      // The buffer is cleared before execution, so rows from a batch whose ExecuteArray throws are
      // not sent again on the next flush.
      rows.Clear();
      command.ExecuteArray(count);
    }

    protected override void CommitBatch()
    {
      if (transaction != null)
      {
        transaction.Commit();
        transaction.Dispose();
        transaction = null;
      }
    }

    protected override void RollbackBatch()
    {
      if (transaction != null)
      {
        transaction.Rollback();
        transaction.Dispose();
        transaction = null;
      }
    }

    protected override void OnAborted()
    {
      rows = null;
      currentRow = null;
      // Rolls back only a transaction that is still open; after CommitBatch the field is null and
      // nothing is undone.
      RollbackTransaction();
      EnableLogging();
      EnableConstraints();
      EnableIndexes();
      EnableTriggers();
    }

    protected override void FlushRows()
    {
      base.FlushRows();
    }

    private void RollbackTransaction()
    {
      if (transaction != null)
      {
        transaction.Rollback();
        transaction.Dispose();
        transaction = null;
      }
    }

    protected override void SetRowValue(int index,
      object value)
    {
      // Writes into the row created by the latest AdvanceRow.
      currentRow[index] = value;
    }
    #endregion
  }
}
