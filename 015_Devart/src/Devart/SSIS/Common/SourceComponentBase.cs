/*
 * Implements a data-flow source that runs a SQL statement over a provider connection and pushes
 * the result rows into its single output. At design time it adds the output and the
 * SelectStatement and CommandTimeout properties. Validate checks the component layout and compares
 * the output columns with the schema the statement returns, and ReinitializeMetaData rebuilds the
 * columns from that schema along with matching external metadata columns. At run time PreExecute
 * maps each output column to its buffer index and source name and prepares the command,
 * PrimeOutput copies every row into the buffer, and PostExecute drops the per-run state.
 * Subclasses supply Helper and may override how columns are located and values read.
 */
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline;
using System.Data.Common;
using System.Data;

namespace Devart.SSIS.Common
{
  public abstract class SourceComponentBase : PipelineComponentBase
  {
    /// <summary>
    /// Built in PreExecute and executed in PrimeOutput; PostExecute sets it back to null.
    /// </summary>
    private DbCommand command;
    /// <summary>
    /// Per-run column mappings, one per output column in output order, filled by PreExecute and
    /// read by PrimeOutput.
    /// </summary>
    private List<ColumnInfo> columns;

    protected string SelectStatement
    {
      get
      {
        // The stored text is offered to GetVariableValue; when that yields null, the stored text
        // itself is used as the statement, so the property can hold either SQL or something the
        // variable lookup resolves.
        string selectStatement =  (string) ComponentUtils.GetCustomProperty(ComponentMetaData, "SelectStatement").Value;

        string selectStatementFromVariable = ComponentUtils.GetVariableValue<string>(selectStatement, VariableDispenser);

        return selectStatementFromVariable ?? selectStatement;
      }
    }

    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();

      IDTSOutput100 output = ComponentMetaData.OutputCollection.New();
      output.Name = "Source Output";
      // External metadata columns are kept so that IsValidOutputs and PreExecute can link each
      // output column to its source column through ExternalMetadataColumnID.
      output.ExternalMetadataColumnCollection.IsUsed = true;

      IDTSCustomProperty100 prop = ComponentMetaData.CustomPropertyCollection.New();
      prop.Name = "SelectStatement";
      prop.Description = ComponentBase.FormatMessage("Specifies the SQL statement used by the component to extract data from {0}.", Helper.EditorCaption);
      // Registers SourceSelectStmtEditor so the designer opens the modal statement editor for this
      // property.
      prop.UITypeEditor = typeof(Design.SourceSelectStmtEditor).AssemblyQualifiedName;

      IDTSCustomProperty100 cmdTimeoutProp = ComponentMetaData.CustomPropertyCollection.New();
      cmdTimeoutProp.Name = "CommandTimeout";
      cmdTimeoutProp.Description = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";
      cmdTimeoutProp.Value = Helper.ExpectedInputCount;
    }

    public override DTSValidationStatus Validate()
    {
      // The checks run in this order and stop at the first failure: no inputs, exactly one output,
      // a connection manager, a non-empty statement, at least one output column, then the
      // comparison against the external schema.
      if (ComponentMetaData.InputCollection.Count > 0)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "Has an input when no input should exist.", "", 0, out cancel);
        return DTSValidationStatus.VS_ISCORRUPT;
      }

      if (ComponentMetaData.OutputCollection.Count != 1)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, string.Format("The component has {0} output but should be one.", ComponentMetaData.OutputCollection.Count), "", 0, out cancel);
        return DTSValidationStatus.VS_ISCORRUPT;
      }
      else if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager == null)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "No ConnectionManager specified.", "", 0, out cancel);
        // We are going to return a result code of VS_NEEDSNEWMETADATA so the UI will know to call ReinitializeMetaData before
        // allowing the package to execute.
        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
      }
      else if (ComponentMetaData.CustomPropertyCollection["SelectStatement"].Value == null || 
               ((string)ComponentMetaData.CustomPropertyCollection["SelectStatement"].Value).Length == 0)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "The SQL statement is not specified.", "", 0, out cancel);
        // We are going to return a result code of VS_NEEDSNEWMETADATA so the UI will know to call ReinitializeMetaData before
        // allowing the package to execute.
        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
      }
      else if (ComponentMetaData.OutputCollection[0].OutputColumnCollection.Count == 0)
      {
        // No output columns means the metadata has not been built yet; VS_ISBROKEN is returned
        // without firing an error.
        return DTSValidationStatus.VS_ISBROKEN;
      }
      //Validate the content of the output
      IDTSOutput100 output = ComponentMetaData.OutputCollection[0];

      // The comparison queries the source, so it runs only when connected and when
      // ValidateExternalMetadata is set.
      if (isConnected && ComponentMetaData.ValidateExternalMetadata && !IsValidOutputs())
      {
        ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The output columns do not match the external data source.", "", 0);
        return DTSValidationStatus.VS_ISBROKEN;
      }

      return base.Validate();
    }

    bool IsValidOutputs()
    {
      IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
      // The schema is loaded for the statement after its variable tokens are replaced, so the
      // comparison reflects the current variable values.
      DataTable metaData = Helper.LoadTableSchema(Helper.ReplaceVariableTokens(VariableDispenser, SelectStatement), connection, false);

      // A count mismatch fails at once: a statement returning 5 columns against 4 output columns
      // returns false without comparing any names.
      if (metaData.Rows.Count != output.OutputColumnCollection.Count)
      {
        ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);
        return false;
      }

      for (int x = 0; x < output.OutputColumnCollection.Count; x++)
      {
        IDTSOutputColumn100 column = output.OutputColumnCollection[x];
        IDTSExternalMetadataColumn100 columnEx = null;

        // When there is no metadata. 
        if (column.ExternalMetadataColumnID == 0)
        {
          ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The number of output columns  does not match the data source.", "", 0);
        }

        try
        {
          // If this lookup throws a COMException, columnEx stays null, the index below becomes -1
          // and the method returns false for this column.
          columnEx = output.ExternalMetadataColumnCollection.GetObjectByID(column.ExternalMetadataColumnID);
        }
        catch (System.Runtime.InteropServices.COMException)
        {
        if (column.ExternalMetadataColumnID == 0)
        {
          ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "1The number of output columns  does not match the data source.", "", 0);
        }
        else
        {
            ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "2The number of output columns  does not match the data source.", "", 0);
        }
        }

        // Got to use a different column cuz the order of the meta data columns might differ from that of the output columns.
        int metaDataColumnIndex = columnEx == null ? -1 : ComponentUtils.FindColumnRowIndexByTable(metaData, columnEx.Name);

        // Then validate that column now.
        if (metaDataColumnIndex == -1 || !ComponentUtils.MatchesSchemaRow(Helper, column, metaData.Rows[metaDataColumnIndex]))
        {
          // A column fails when its external name is not found in the schema or MatchesSchemaRow
          // rejects it against that row; the first failing column ends the check.
          ComponentMetaData.FireWarning(0, ComponentMetaData.Name, "The output column " + column.IdentificationString + " does not match the data source.", "", 0);
          return false;
        }
      }

      // Every output column matched a schema row by name and definition.
      return true;
    }

    public override void ReinitializeMetaData()
    {
      // When offline, the existing columns are left as they are, since the schema can only be read
      // through the connection.
      if (isConnected) // can't reinitialize when not connected
        RebuildOutputColumns();
    }

    void RebuildOutputColumns()
    {
      IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
      // Both collections are cleared so that no old external metadata IDs survive, and every
      // column is recreated from the current schema.
      output.OutputColumnCollection.RemoveAll();
      output.ExternalMetadataColumnCollection.RemoveAll();

      DataTable metaData = Helper.LoadTableSchema(Helper.ReplaceVariableTokens(VariableDispenser, SelectStatement), connection, false);

      // One output column is added per schema row, in the order the schema lists them.
      foreach (DataRow row in metaData.Rows)
      {
        this.AddColumn(row);
      }
    }

    void AddColumn(DataRow row)
    {
      // Create a new output column and set its properties.
      IDTSOutputColumn100 outputColumn = ComponentMetaData.OutputCollection[0].OutputColumnCollection.New();

      string typeName = string.Empty;
      Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dtsType = 0;
      int length = 0;
      int precision = 0;
      int scale = 0;
      int codepage = 0;

      // ReadColumnDefinition maps the schema row to an SSIS data type with its length, scale,
      // precision and code page, which SetDataTypeProperties then applies together.
      Helper.ReadColumnDefinition(out typeName, out dtsType, out length, out scale, out precision, out codepage, row);

      outputColumn.Name = (string)row["ColumnName"];
      outputColumn.SetDataTypeProperties(dtsType, length, precision, scale, codepage);
      // The matching external metadata column is what later links this output column back to its
      // source name.
      ComponentUtils.AddExternalMetadataColumn(ComponentMetaData.OutputCollection[0].ExternalMetadataColumnCollection, outputColumn);
    }
    #region PreExecute/PostExecute

    public override void PreExecute()
    {
      // Unlike ReinitializeMetaData, being offline is an error here because rows must actually be
      // fetched.
      if (!isConnected)
        throw new Exception("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");

      IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
      columns = new List<ColumnInfo>(output.OutputColumnCollection.Count);
      IDTSExternalMetadataColumnCollection100 metaColumnsEx = output.ExternalMetadataColumnCollection;
      IDTSExternalMetadataColumn100 columnEx = null;
      // One flag variable is passed by ref to the conversion for every column in the loop.
      bool bExpectExceptionOnGettingBufferType = false;
      foreach (IDTSOutputColumn100 column in output.OutputColumnCollection)
      {
        ColumnInfo info = new ColumnInfo();

        // The buffer index is found by lineage ID because the buffer's column order need not match
        // the output's column order.
        info.BufferColumnIndex = BufferManager.FindColumnByLineageID(output.Buffer, column.LineageID);
        columnEx = metaColumnsEx.FindObjectByID(column.ExternalMetadataColumnID);
        // The external metadata column's name is stored, so the reader field is found by the
        // source column's name even if the output column's name differs.
        info.ColumnName = columnEx.Name;
        info.DtsDataType = column.DataType;
        // The DTS type is first fitted to a managed buffer type, then turned into a record type
        // kept on the column info.
        info.RecordType = PipelineComponent.BufferTypeToDataRecordType(
            PipelineComponent.ConvertBufferDataTypeToFitManaged(column.DataType, ref bExpectExceptionOnGettingBufferType));

        columns.Add(info);
      }

      command = Helper.CreateProviderCommand((DbConnection)connection);
      // Variable tokens are replaced again here, so the values current at execution time go into
      // the command text.
      command.CommandText = Helper.ReplaceVariableTokens(VariableDispenser, SelectStatement);

      int commandTimeout = (int) ComponentMetaData.CustomPropertyCollection["CommandTimeout"].Value;

      // The timeout is assigned only when the property differs from Helper.ExpectedInputCount, the
      // value the property receives in ProvideComponentProperties; otherwise the command keeps the
      // provider's default.
      if (commandTimeout != Helper.ExpectedInputCount)
        command.CommandTimeout = commandTimeout;
    }

    public override void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers)
    {
      IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
      PipelineBuffer buffer = buffers[0];

      DbDataReader reader = null;

      try
      {
        // The reader is obtained through FailoverCall, with Execute as the operation.
        reader = FailoverCall(Execute);

        // Ordinals are resolved once per run, before any row, so each row then reads fields by
        // position.
        foreach (ColumnInfo column in columns)
        {
          InitializeColumnInfo(reader, column);
        }

        while (reader.Read())
        {
          buffer.AddRow();

          foreach (ColumnInfo column in columns)
          {
            int ordinal = column.Ordinal;
            
            // Database nulls become buffer nulls, as do null results from ReadValue, so an
            // override may return null to mean no value.
            if (reader.IsDBNull(ordinal))
            {
              buffer.SetNull(column.BufferColumnIndex);
            }
            else
            {
              object value = ReadValue(reader, column);

              if (value == null)
                buffer.SetNull(column.BufferColumnIndex);
              else
                buffer[column.BufferColumnIndex] = value;
            }
          }
        }
      }
      catch (Exception ex)
      {
        // The error is reported to SSIS and then rethrown, so the data flow still fails.
        ComponentMetaData.FireError(0, ComponentMetaData.Name, ex.Message, "", 0, out cancel);
        throw;
      }
      finally
      {
        // The end of the rowset is signalled in every case, including after an exception, and the
        // reader is closed if still open.
        buffer.SetEndOfRowset();

        if (reader != null && !reader.IsClosed)
          reader.Close();
      }
    }

    DbDataReader Execute()
    {
      return command.ExecuteReader();
    }
    protected virtual void InitializeColumnInfo(DbDataReader reader, ColumnInfo column)
    {
      // The field is matched by the external column name, so a result that lacks that name makes
      // GetOrdinal throw inside PrimeOutput's try block.
      column.Ordinal = reader.GetOrdinal(column.ColumnName);
    }

    protected virtual object ReadValue(DbDataReader reader, ColumnInfo column)
    {
      // The default read returns the provider's boxed value; subclasses override this for types
      // that need a typed getter.
      return reader.GetValue(column.Ordinal);
    }

    public override void PostExecute()
    {
      base.PostExecute();

      // Clears the per-run state, so PreExecute must run again before another PrimeOutput.
      command = null;
      columns = null;
    }

    #endregion

    #region Trap unsupported methods

    public override IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description)
    {
      // Output columns cannot be inserted or deleted by hand; they come only from
      // RebuildOutputColumns, and both methods throw the same HRESULT exception.
      throw new PipelineComponentHResultException(-1071611889);
    }

    public override void DeleteOutputColumn(int outputID, int outputColumnID)
    {
      throw new PipelineComponentHResultException(-1071611889);
    }

    #endregion
  }
}
