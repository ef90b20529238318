/*
 * Loads SSIS pipeline rows into an Oracle object, either through OracleBulkCopy or through
 * commands, and routes failed rows to the error output. ProvideComponentProperties adds a
 * BufferSize property, which initializeLoader reads back when it builds and starts the bulk
 * loader. When the connection supports buffer grouping, AllowBulkInsertException matches each
 * reported error to its row by array bind index and splits a batch between the success and error
 * outputs. FindParameter and ExecuteAndReadKeyValues link command parameters to buffer columns by
 * source column name.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Devart.Common;
using Devart.Data.Oracle;
using Devart.SSIS.Common;

namespace Devart.SSIS.Oracle
{
  /// <summary>
  /// The Oracle destination component. It loads or modifies data of an object of the Oracle database.
  /// </summary>
  [Microsoft.SqlServer.Dts.Pipeline.DtsPipelineComponent(
    DisplayName = "Devart Oracle Destination",
    ComponentType = ComponentType.DestinationAdapter,
    Description = "Loads or modifies data into an object of the Oracle database.",
    IconResource = "Devart.SSIS.Oracle.Images.oracledest.ico",
    CurrentVersion = 0)]
  public class OracleDestination : DestinationComponentBase
  {
    #region Properties

    internal override ComponentBase Helper
    {
      get { return ConnectionManagerOptions.ConnectionHelper; }
    }

    #endregion

    #region Methods of executup

    /// <summary>
    /// Provides the component custom properties.
    /// </summary>
    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();

      OracleBulkCopy bulkCopy = new OracleBulkCopy();
      IDTSCustomProperty100 property = ComponentMetaData.CustomPropertyCollection.New();
      property.Name = "BufferSize";
      // The default comes from a new OracleBulkCopy, so it starts at that class's own buffer size.
      property.Value = bulkCopy.BufferSize;
      property.Description = "The size of data packet loaded to the server.";
    }

    /// <summary>
    /// Gets the .Net Framework data provider for Oracle.
    /// </summary>
    protected override DbProviderFactory ProviderFactory
    {
      get { return OracleProviderFactory.Instance; }
    }

    /// <summary>
    /// Creates and initializes a new bulk copy object.
    /// </summary>
    protected override Loader initializeLoader()
    {
      OracleConnection destConn = (OracleConnection)connection;
      OracleBulkCopy bulkCopy = new OracleBulkCopy(Table, destConn);

      // The cast requires the stored value to still be an int.
      bulkCopy.BufferSize = (int)ComponentMetaData.CustomPropertyCollection["BufferSize"].Value;

      // Without buffer grouping, no options or error handler are set and the loader keeps its
      // defaults.
      if (destConn.SupportsBufferGrouping)
      {
        bulkCopy.Options = OracleBulkCopyOptions.AllowMultipleErrors |
                            OracleBulkCopyOptions.EliminateDuplicates;
        bulkCopy.Error += new OracleErrorEventHandler(OnLoaderError);
      }

      bulkCopy.BeginLoad();

      return bulkCopy;
    }

    private void OnLoaderError(object sender, OracleLoaderErrorEventArgs e)
    {
      // Only error code 2298 is marked handled. For any other code, IsHandled is left unchanged.
      if (e.Error.ErrorCode == 2298)
        e.IsHandled = true;
    }

    protected override DbParameter FindParameter(DbCommand cmd, ColumnInfo colInfo)
    {
      // Search parameter for currentRow
      foreach (DbParameter param in cmd.Parameters)
      {
        if (param.SourceColumn == colInfo.ColumnName)
        {
          // A primary key column may have several parameters with the same source column, and only
          // the one bound to the Original row version is accepted. Other columns take the first
          // match.
          if (colInfo.PrimaryKey && param.SourceVersion == System.Data.DataRowVersion.Original)
            return param;
          else if (!colInfo.PrimaryKey)
            return param;
        }
      }
      // Reached when nothing matches, including a key column whose parameters all use other row
      // versions.
      throw new KeyNotFoundException(string.Concat("Parameter for column '", colInfo.ColumnName, "'."));
    }

    protected override void RedirectRow(PipelineBuffer buffer, int outputId, int errorIndex, Exception ex, bool singleRow = true, int lastRow = -1)
    {
      // Batch mode handles only an OracleException with a known last row, and anything else is
      // rethrown.
      if (!singleRow)
      {
        if (lastRow > -1 && ex is OracleException)
        {
          OracleException exception = ex as OracleException;
          if (exception.Errors != null && exception.Errors.Count > 0)
          {
            // The last limit errors are paired with the limit rows that end at lastRow. For
            // example, lastRow 9 with 3 errors and 100 rows gives limit 3 and firstRow 0, so rows
            // 7, 8 and 9 get errors 0, 1 and 2.
            int limit = Math.Min(exception.Errors.Count, buffer.RowCount);
            int firstRow = exception.Errors.Count - limit;
            buffer.CurrentRow = lastRow + 1 - limit;
            for (int i = 0; i < limit; i++)
            {
              string errorMessage = exception.Errors[firstRow + i].Message;
              int errorCode = exception.Errors[firstRow + i].Code;
              // An index of -1 means there is no description column, so the message is dropped but
              // the row is still redirected.
              if (errorDescIdx != -1)
                buffer[errorDescIdx] = errorMessage;
              buffer.DirectErrorRow(outputId, errorCode, -1);
              buffer.NextRow();
            }
          }
          else
          {
            // Without individual errors, only the last row is redirected, with code -1.
            buffer.CurrentRow = lastRow;
            buffer.DirectErrorRow(outputId, -1, -1);
          }
          return;
        }
        throw ex;
      }

      if (errorIndex != -1)
        buffer[errorIndex] = ex.Message;
      int exceptionErrorCode = (ex is OracleException) ? ((OracleException)ex).ErrorCode : -1;
      buffer.DirectErrorRow(outputId, exceptionErrorCode, -1);
    }

    protected override bool AllowBulkInsertException(PipelineBuffer buffer, Exception loaderException, ref int nextRowForRedirection)
    {
      OracleException oraException = loaderException as OracleException;
      // Rows are redirected here only for grouped loads of OracleException failures. Otherwise the
      // method returns true without touching the buffer.
      if (oraException == null)
        return true;

      OracleConnection conn = (OracleConnection)connection;
      if (!conn.SupportsBufferGrouping)
        return true;

      // A null batch count becomes 0, which skips the checks below.
      int currentBatch = ((OracleBulkCopy)loader).BatchCount.GetValueOrDefault();
      bool entireBatchFailed = false;
      if (currentBatch > 1)
      {
        // For an error code other than 24381, the batch counts as entirely failed only if the
        // redirection point is the buffer's last row. Otherwise the method returns true.
        if (oraException.ErrorCode != 24381)
        {
          if (nextRowForRedirection + 1 == buffer.RowCount)
            entireBatchFailed = true;
          else
            return true;
        }

        if (!entireBatchFailed)
        {
          // An error with a negative bind index cannot be tied to a row, so the method returns
          // true.
          foreach (OracleError err in oraException.Errors)
          {
            if (err.ArrayBindIndex < 0)
              return true;
          }
        }
      }

      Dictionary<int, OracleError> exceptionErrors = new Dictionary<int, OracleError>(oraException.Errors.Count);
      foreach (OracleError err in oraException.Errors)
      {
        // Dictionary.Add throws if two errors share an ArrayBindIndex.
        exceptionErrors.Add(err.ArrayBindIndex, err);
      }

      int successOutputId = ComponentMetaData.OutputCollection[1].ID; // Success output
      int errorOutputID = ComponentMetaData.OutputCollection[0].ID; // Error output

      int nextRow = 0;         // Number of next row available in a batch
      OracleError oraError;    // Oracle error for processing row

      int rowsProcessed = 0;   // Number of rows already processed
      int batchStart = 0;      // Offset to the beginning of a batch

      try
      {
        rowsProcessed = buffer.CurrentRow;
        // The batch is taken to end at the current row. For example, current row 19 with a batch
        // of 10 gives batchStart 10, so rows 10–19 form the batch.
        batchStart = rowsProcessed - currentBatch + 1;
      }
      catch (RowIndexOutOfRangeException)
      {
        // If the buffer is past its end, all rows count as processed and batchStart stays 0. Every
        // row from the redirection point is then matched against the errors.
        rowsProcessed = buffer.RowCount;
      }

      buffer.CurrentRow = nextRowForRedirection;
      // The stop test runs after routing, so the row at rowsProcessed is also routed before the
      // loop ends.
      do
      {
        // Rows before batchStart were loaded in an earlier batch.
        if (buffer.CurrentRow < batchStart) // Previous batch
        {
          buffer.DirectRow(successOutputId);
        }
        else
        {
          // Bind indexes are one-based, so the first batch row looks up 1. In an entirely failed
          // batch every row looks up -1 and goes to the error output only if an error with that
          // index exists.
          int oraErrorRow = entireBatchFailed ? -1 : nextRow + 1;
          if (exceptionErrors.TryGetValue(oraErrorRow, out oraError))
          {
            if (errorDescIdx != -1)
              buffer[errorDescIdx] = oraError.Message;
            int errorCode = oraError.Code > 0 ? oraError.Code : -1;
            buffer.DirectErrorRow(errorOutputID, errorCode, -1);
          }
          else
            buffer.DirectRow(successOutputId);
          nextRow++;
        }

        // On return, the ref counter is one past the last routed row.
        nextRowForRedirection++;
      }
      while (buffer.CurrentRow < rowsProcessed && buffer.NextRow());

      return false;
    }

    protected override void ExecuteAndReadKeyValues(PipelineBuffer buffer, DbCommand command, ColumnInfo[] keysInfo)
    {
      // Parameters are read after execution, so they hold the values the command left in them.
      FailoverCall<int>(() => command.ExecuteNonQuery());
      // Read new key fields
      if (keysInfo != null)
      {
        foreach (ColumnInfo info in keysInfo)
        {
          DbParameter param = null;
          // The first parameter with a matching source column is used, whatever its row version. A
          // key with no match leaves its buffer column unchanged.
          foreach (DbParameter parameter in command.Parameters)
          {
            if (parameter.SourceColumn == info.ColumnName)
            {
              param = parameter;
              break;
            }
          }
          if (param != null)
            buffer[info.BufferColumnIndex] = param.Value;
        }
      }
    }

    #endregion
  }
}
