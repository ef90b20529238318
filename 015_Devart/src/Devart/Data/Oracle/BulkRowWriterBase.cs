/*
 * Drives row-by-row loading for writers that buffer rows and send them in batches. Every SetValue
 * overload goes through SetValueOrNull, which stores the value with the subclass's SetRowValue and
 * marks a row as in progress. FlushRows moves to the next row; once the row index reaches the
 * batch size, it flushes the buffer and resets the index to 0. SetDirectPath ends the load by
 * committing or rolling back, and it calls OnAborted afterwards in every case. Oracle errors on
 * either path go to ErrorEvent when a handler exists; setting IsHandled there swallows the error,
 * and otherwise it is rethrown.
 */
using System;
using System.ComponentModel;
using System.Text;
using Devart.Common;

namespace Devart.Data.Oracle
{
    internal abstract partial class BulkRowWriterBase : DirectPathLoaderBase
  {
    #region Constructors

    public BulkRowWriterBase(OracleLoader loader, EventHandlerList events)
      : base(loader, events)
    {
      // The index starts at -1, so the AdvanceRow in Initialize brings it to 0 before any row is
      // added.
      SetRowIndex(-1);
    }

    #endregion

    #region Overrides

    public override void Initialize()
    {
      // Initialize2 must run first because AdvanceRow's CommitRow and row creation depend on the
      // buffer it allocates. The first AdvanceRow commits nothing and moves the index from -1 to
      // 0.
      Initialize2();
      AdvanceRow();
    }
    protected override void FlushRows()
    {
      AdvanceRow();
      // Example: with batch size 100, the calls return early until the index reaches 100, and only
      // then is a batch sent.
      if (RowIndex() < BatchSize())
        return;
      try
      {
        if (HasRows())
          FlushBatch();
        return;
      }
      catch (OracleException exception)
      {
        if (ErrorEvent()!= null)
        {
          OracleLoaderErrorEventArgs args = new OracleLoaderErrorEventArgs(exception, -1, -1);
          ErrorEvent()(Owner(), args);
          if (args.IsHandled)
            return;
        }
        throw;
      }
      finally
      {
        // The index goes back to 0 even when the flush failed or the error was handled, so
        // counting for the next batch starts over.
        SetRowIndex(0);
      }
    }

    public override void SetDirectPath(bool commit)
    {
      // A row with values set since the last AdvanceRow is committed only when committing, so it
      // goes into the final flush; on rollback it is dropped.
      if (commit && IsInBatch())
        CommitRow();
      try
      {
        if (commit && HasRows())
          FlushBatch();
        if (commit)
          CommitBatch();
        else
          RollbackBatch();
        return;
      }
      catch (OracleException exception)
      {
        if (ErrorEvent() != null)
        {
          OracleLoaderErrorEventArgs args = new OracleLoaderErrorEventArgs(exception, -1, -1);
          ErrorEvent()(Owner(), args);
          if (args.IsHandled)
            return;
        }
        throw;
      }
      finally
      {
        // OnAborted runs after success as well as failure, so buffers are released and the
        // disabled features are restored in all cases.
        OnAborted();
      }
    }

    protected virtual void AdvanceRow()
    {
      // The current row is committed before the index moves on, and the cleared flag marks the new
      // row as untouched.
      CommitRow();
      int num = RowIndex();
      SetRowIndex(num + 1);
      SetInBatch(false);
    }

    #endregion

        protected int RowIndex()
    {
      return rowIndex;
    }

    private void SetRowIndex(int value)
    {
      rowIndex = value;
    }

        protected bool IsInBatch()
    {
      return inBatch;
    }

        protected void SetInBatch(bool value)
    {
      inBatch = value;
    }

    public override void SetValue(int index,
      int value,
      OracleLoaderColumnCollection columns)
    {
      SetValueOrNull(index, value, columns);
    }

    public override void SetValue(int index,
      double value,
      OracleLoaderColumnCollection columns)
    {
      SetValueOrNull(index, value, columns);
    }

    public override void SetValue(int index,
      OracleNumber value,
      OracleLoaderColumnCollection columns)
    {
      SetValueOrNull(index, value, columns);
    }

    public override void SetValue(int index,
      string value,
      OracleLoaderColumnCollection columns)
    {
      SetValueOrNull(index, value, columns);
    }

    public override void SetValue(int index,
      DateTime value,
      OracleLoaderColumnCollection columns)
    {
      SetValueOrNull(index, value, columns);
    }

    public override void SetValue(int index,
      OracleTimeStamp value,
      OracleLoaderColumnCollection columns)
    {
      SetValueOrNull(index, value, columns);
    }

    public override void SetObjectValue(int index,
      object value,
      OracleLoaderColumnCollection columns)
    {
      SetValueOrNull(index, value, columns);
    }

    public override void SetObject(int index,
      ObjectValue value,
      OracleLoaderColumnCollection columns)
    {
      SetValueOrNull(index, value, columns);
    }

    public override void SetValueOrNull(int index,
      object value,
      OracleLoaderColumnCollection columns)
    {
      if (index > columns.Count)
        throw new IndexOutOfRangeException(string.Format(ErrorMessages.GetString("ColumnWithIndexDoesNotExist"), index));
      SetRowValue(index, value);
      // Setting the flag tells SetDirectPath that a partly filled row exists and must be
      // committed.
      SetInBatch(true);
    }

    /// <summary>
    /// Does nothing; the final flush happens in SetDirectPath(true).
    /// </summary>
    public override void Finish()
    {
    }

    protected override bool IsColumnSupported(OracleLoaderColumn column)
    {
      return true;
    }
  }
}
