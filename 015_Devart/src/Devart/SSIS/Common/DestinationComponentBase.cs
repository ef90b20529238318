/*
 * Implements an SSIS pipeline destination that writes incoming buffers to one database table
 * through a provider supplied by a subclass, using bulk load, row inserts, updates or deletes. At
 * design time ProvideComponentProperties creates the TableName and Operation properties, one
 * input, an error output at index 0 and a key output at index 1. ReinitializeMetaData rebuilds the
 * external and key columns from the table schema, and Validate checks them. At run time PreExecute
 * maps columns to buffer positions and builds the command or loader, ProcessInput sends rows to
 * the database and directs them to the key output or the error output, and PostExecute releases
 * them. The columnsInfo, keysInfo, command and loader fields carry that state from PreExecute
 * through ProcessInput to PostExecute.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Devart.SSIS.Common.Design;
using Devart.SSIS.Oracle;
using System.Collections;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;


namespace Devart.SSIS.Common
{
   /// <summary>
   /// Subclasses supply ProviderFactory and initializeLoader, and may override the virtual flags to
   /// change the insert path, the bulk fallback and the quoting of column names.
   /// </summary>
   public abstract class DestinationComponentBase : PipelineComponentBase
  {
    /// <summary>
    /// HRESULT thrown by InsertOutputColumnAt and DeleteOutputColumn, so output columns cannot be
    /// added or removed by hand; the key output's columns come only from ReinitializeMetaData.
    /// </summary>
    private const int ColumnChangeNotAllowedHResult = unchecked((int)0xC020800F);

    /// <summary>
    /// Created by initializeLoader in InitializeCommands only when Operation is BulkInsert; it
    /// stays null for other operations and is disposed and cleared in PostExecute.
    /// </summary>
    protected Devart.Common.Loader loader;
    /// <summary>
    /// Starts as a TableDirect command on the table, then InitializeCommands replaces it with the
    /// insert, update or delete command generated by the command builder; ProcessInput fills its
    /// parameters for each row.
    /// </summary>
    protected DbCommand command;
    /// <summary>
    /// One entry per input column, in input-collection order, built in PreExecute; each entry holds
    /// the buffer index, table column name, parameter name and key flag used when setting
    /// parameters.
    /// </summary>
    protected ColumnInfo[] columnsInfo;
    /// <summary>
    /// Entries for the key output's columns, or null when that output is not attached or has no
    /// columns; a non-null value makes Insert read generated key values back row by row.
    /// </summary>
    protected ColumnInfo[] keysInfo;
    /// <summary>
    /// Base table name taken from the schema's first row, or the Table value when the schema has no
    /// rows or no base name; InitializeCommands sets it only while it is still empty.
    /// </summary>
    protected string tableName = string.Empty;
    /// <summary>
    /// Buffer index of the error output's ErrorDescription column; it stays -1 when that column
    /// cannot be found, and RedirectRow then writes no message.
    /// </summary>
    protected int errorDescIdx = -1;
    
    protected string Table
    {
      get
      {
        // Reads the TableName property and passes it to GetVariableValue; when that returns null,
        // the raw property text is used as the table name.
        string result = (string) ComponentUtils.GetCustomProperty(ComponentMetaData, "TableName").Value;
        return ComponentUtils.GetVariableValue<string>(result, VariableDispenser) ?? result;
      }
    }

    /// <summary>
    /// Gets the operation to be performed by destination (insert, update or delete data).
    /// </summary>
    protected virtual DestinationOperation Operation
    {
      get
      {
        // The stored value is cast straight to the enum; ProvideComponentProperties sets it to
        // BulkInsert by default.
        return (DestinationOperation)ComponentMetaData.CustomPropertyCollection["Operation"].Value;
      }
    }

    /// <summary>
    /// Indicates whether to use transaction to execute insert operation one row by one
    /// </summary>
    protected virtual bool UseTransaction
    {
      // When overridden to return true and there is no key output, Insert writes each buffer in
      // one transaction instead of row by row (see ProcessInput).
      get { return false; }
    }

    protected virtual bool UseSingleInsertsIfBulkFailed
    {
      // Lets a failed bulk load fall back to ProcessBufferUsingSingleInsert when the input
      // redirects error rows; when false, the bulk error is rethrown.
      get { return true; }
    }

    /// <summary>
    /// Suppress quotation of identifier in SourceName value of command parameters when BuildHandler is used.
    /// </summary>
    protected virtual bool SuppressDuplicateQuotingByCommandBuilder
    {
      // When true, column names go to the command builder unquoted; otherwise each name is wrapped
      // by Helper.QuoteName before it is joined into the builder's column lists.
      get { return false; }
    }

    /// <summary>
    /// Builds the design-time layout that the rest of the class depends on: custom properties, a
    /// single input, and two outputs whose creation order fixes their indexes.
    /// </summary>
    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();

      var tableProperty = ComponentMetaData.CustomPropertyCollection.New();
      tableProperty.Name = "TableName";
      tableProperty.TypeConverter = typeof (TablesListConverter).AssemblyQualifiedName;
      tableProperty.Description = "The name of the database object to copy data into.";

      var operationProperty = ComponentMetaData.CustomPropertyCollection.New();
      operationProperty.Name = "Operation";
      operationProperty.TypeConverter = typeof(DestinationOperation).AssemblyQualifiedName;
      operationProperty.Description = "Destination operation";
      // Default operation; the Operation getter reads this value back.
      operationProperty.Value = DestinationOperation.BulkInsert;

      // Add input
      IDTSInput100 input = ComponentMetaData.InputCollection.New();
      input.Name = "input";
      input.HasSideEffects = true;
      // The input starts as fail-on-error, and failed rows are redirected to the error output only
      // when this disposition is changed to RD_RedirectRow.
      input.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;
      input.ErrorOrTruncationOperation = "Insert operation";
      input.ExternalMetadataColumnCollection.IsUsed = true;

      ComponentMetaData.UsesDispositions = true;

      // Add error output
      IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection.New();
      // Created first, so it sits at OutputCollection[0]; PreExecute and ProcessInput rely on that
      // index when they look for the error output.
      errorOutput.Name = "Error Output";
      errorOutput.IsErrorOut = true;
      // Both outputs share exclusion group 1 and are synchronous with the input, so DirectRow and
      // DirectErrorRow split the buffer rows between them.
      errorOutput.ExclusionGroup = 1;
      errorOutput.SynchronousInputID = input.ID;

      // PreExecute finds this column by name to set errorDescIdx, and RedirectRow writes the
      // exception message into it; it is declared as a 1024-character Unicode string.
      IDTSOutputColumn100 errorDescColumn = errorOutput.OutputColumnCollection.New();
      errorDescColumn.Name = "ErrorDescription";
      errorDescColumn.SetDataTypeProperties(Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_WSTR, 1024, 0, 0, 0);

      // Add regular output
      IDTSOutput100 output = ComponentMetaData.OutputCollection.New();
      // Created second, so it is OutputCollection[1]: ReinitializeMetaData fills it with the
      // table's key columns, and successfully written rows are directed to it.
      output.Name = "Output";
      output.ExclusionGroup = 1;
      output.SynchronousInputID = ComponentMetaData.InputCollection[0].ID;
      output.ExternalMetadataColumnCollection.IsUsed = true;
    }

    /// <summary>
    /// Runs its checks in order and returns at the first failure: the base result, input and output
    /// counts, TableName, external and input column counts, the live schema comparison (only when
    /// connected and ValidateExternalMetadata is set), and last the input-to-external mapping.
    /// </summary>
    public override DTSValidationStatus Validate()
    {
      DTSValidationStatus baseValStatus = base.Validate();

      if (baseValStatus != DTSValidationStatus.VS_ISVALID)
        return baseValStatus;

      // There must be only one input.
      if (ComponentMetaData.InputCollection.Count != 1)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("The number of inputs is incorrect. There must be exactly {0} inputs.", "1"), "", 0, out cancel);
        return DTSValidationStatus.VS_ISCORRUPT;
      }

      //should be less or equal to 2!
      if (ComponentMetaData.OutputCollection.Count > 2)
      {
        // Two outputs, the error output and the key output, are allowed; a third is reported as
        // corrupt.
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "Should not have any ouput objects.", "", 0, out cancel);
        return DTSValidationStatus.VS_ISCORRUPT;
      }

      //validate TableName property
      IDTSCustomProperty100 tableNameProperty = ComponentMetaData.CustomPropertyCollection["TableName"];
      // Checks the raw property text, so a variable name passes here even though Table resolves it
      // later.
      if ((tableNameProperty.Value == null) || (((string)tableNameProperty.Value).Length == 0))
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "The name of the database object is not specified.", "", 0, out cancel);
        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
      }


      // Check input columns
      if (ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection.Count == 0)
      {
        // An empty external column list is reported as broken, while an empty input column list
        // below asks for new metadata instead.
        ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("The number of external metadata columns for {0} cannot be zero.", ComponentMetaData.InputCollection[0].IdentificationString), "", 0, out cancel);
        return DTSValidationStatus.VS_ISBROKEN;
      }

      if (ComponentMetaData.InputCollection[0].InputColumnCollection.Count == 0)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("The number of input columns for {0} cannot be zero.", ComponentMetaData.InputCollection[0].IdentificationString), "", 0, out cancel);
        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
      }

      //check metadata
      if (isConnected && ComponentMetaData.ValidateExternalMetadata)
        baseValStatus = ValidateExternalMetadata();

      // Skips the mapping check when the schema comparison has already failed.
      if (baseValStatus != DTSValidationStatus.VS_ISVALID)
        return baseValStatus;
      
      // Check that there are matches between input and external metadata columns.
      baseValStatus = CheckExtAndInputMatch();

      return baseValStatus;
    }
    
    /// <summary>
    /// Rebuilds the input's external columns and the key output from the current table schema,
    /// keeping the IDs of columns that still exist so input mappings to them survive. For example,
    /// with external columns A, B and C and a table now holding A, C and D, A and C are updated in
    /// place, D is created, B is removed, and any input column mapped to B is removed as well.
    /// </summary>
    public override void ReinitializeMetaData()
    {
      if (!isConnected)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.", "", 0, out this.cancel);
        // The message is both fired and thrown, so the designer shows it and the call fails.
        throw new Exception("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
      }

      IDTSExternalMetadataColumnCollection100 externalMetadataCollection = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
      IDTSInputColumnCollection100 inputCollection = ComponentMetaData.InputCollection[0].InputColumnCollection;
      Dictionary<string, IDTSExternalMetadataColumn100> metaColumns = new Dictionary<string, IDTSExternalMetadataColumn100>();
      // Keyed by name so that an existing column can be matched to the schema row of the same
      // name; Dictionary.Add throws if two external columns share a name.
      foreach (IDTSExternalMetadataColumn100 column in externalMetadataCollection)
        metaColumns.Add(column.Name, column);

      // Maps each input column ID to its external column ID, so input columns that point at
      // removed external columns can be found after the rebuild.
      Dictionary<int, int> inputColumns = new Dictionary<int, int>();
      foreach (IDTSInputColumn100 column in ComponentMetaData.InputCollection[0].InputColumnCollection)
        inputColumns.Add(column.ID, column.ExternalMetadataColumnID);

      // The key output is rebuilt from scratch on each call, unlike the input's external columns.
      var primaryKeyCol = ComponentMetaData.OutputCollection[1].ExternalMetadataColumnCollection;
      primaryKeyCol.RemoveAll();
      ComponentMetaData.OutputCollection[1].OutputColumnCollection.RemoveAll();
      DataTable metadataTable = null;
      try
      {
        metadataTable = Helper.LoadTableSchema(Table, connection, true);
        // Prefers the BaseTableName of the first schema row and falls back to Table when there are
        // no rows or the value is DBNull.
        this.tableName = (metadataTable.Rows.Count > 0 && metadataTable.Rows[0][SchemaTableColumn.BaseTableName] != DBNull.Value) ? ((string) metadataTable.Rows[0][SchemaTableColumn.BaseTableName]) : Table;
      }
      catch (Exception ex)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message), "", 0, out this.cancel);
        throw new Exception(ComponentBase.FormatMessage("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message), ex);
      }
      string columnName = string.Empty;
      Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType = new Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType();
      int length = 0;
      int scale = 0;
      int precision = 0;
      int codePage = 0;
      IDTSExternalMetadataColumn100 column1 = null;
      int i = 0;
      // Collects the ID of every external column kept or created below; the final loop uses it to
      // find input columns left pointing at nothing.
      Hashtable externalMetadataIDs = new Hashtable();
      for (int row = 0; row < metadataTable.Rows.Count; row++)
      {
        Helper.ReadColumnDefinition(out columnName, out dataType, out length, out scale, out precision,
                                        out codePage, metadataTable.Rows[row]);
        // Reuses the column of the same name and removes it from metaColumns, so afterwards only
        // columns missing from the table remain there.
        if (metaColumns.ContainsKey(columnName))
        {
          column1 = metaColumns[columnName];
          metaColumns.Remove(columnName);
        }
        else
        {
          // A new column is inserted at the schema row's position.
          column1 = externalMetadataCollection.NewAt(row);
        }
        externalMetadataIDs.Add(column1.ID, null);
        column1.Name = columnName;
        column1.DataType = dataType;
        column1.Length = length;
        column1.Scale = scale;
        column1.Precision = precision;
        column1.CodePage = codePage;
        // Only an IsKey value of true adds the column to the key output; null and DBNull both
        // count as not a key.
        if (metadataTable.Rows[row][SchemaTableColumn.IsKey] != null &&
            metadataTable.Rows[row][SchemaTableColumn.IsKey] != DBNull.Value &&
            (bool)metadataTable.Rows[row][SchemaTableColumn.IsKey])
        {
          // Key columns are placed in schema order at positions 0, 1, 2 and so on in the key
          // output's external collection, each with a matching output column.
          column1 = primaryKeyCol.NewAt(i++);
          column1.Name = columnName;
          column1.DataType = dataType;
          column1.Length = length;
          column1.Scale = scale;
          column1.Precision = precision;
          column1.CodePage = codePage;

          ComponentUtils.AddOutputColumn(ComponentMetaData.OutputCollection[1].OutputColumnCollection, column1);
        }
      }

      // The columns still left matched no schema row, so they are deleted.
      if (metaColumns.Count > 0)
        foreach (KeyValuePair<string, IDTSExternalMetadataColumn100> pair in metaColumns)
          externalMetadataCollection.RemoveObjectByID(pair.Value.ID);

      // Removes input columns whose external column was neither kept nor created above.
      foreach (KeyValuePair<int, int> pair in inputColumns)
        if (!externalMetadataIDs.ContainsKey(pair.Value))
          inputCollection.RemoveObjectByID(pair.Key);
    }
    
    /// <summary>
    /// Applies the requested type properties directly to the given output column, without further
    /// checks.
    /// </summary>
    public override void SetOutputColumnDataTypeProperties(int iOutputID, int iOutputColumnID, Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType eDataType, int iLength, int iPrecision, int iScale, int iCodePage)
    {
      ComponentMetaData.OutputCollection.GetObjectByID(iOutputID).OutputColumnCollection.GetObjectByID(iOutputColumnID).SetDataTypeProperties(eDataType, iLength, iPrecision, iScale, iCodePage);        
    }


    
    /// <summary>
    /// This method and DeleteOutputColumn both throw, so the output column sets change only through
    /// the component's own code.
    /// </summary>
    public override IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description)
    {
      throw new PipelineComponentHResultException(ColumnChangeNotAllowedHResult);
    }

    public override void DeleteOutputColumn(int outputID, int outputColumnID)
    {
      throw new PipelineComponentHResultException(ColumnChangeNotAllowedHResult);
    }
    
    /// <summary>
    /// Must run before ProcessInput. It fills columnsInfo and keysInfo with buffer indexes found by
    /// lineage ID, looks up errorDescIdx, and then calls InitializeCommands, which reads both
    /// arrays.
    /// </summary>
    public override void PreExecute()
    {
      if (!isConnected)
        throw new Exception("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");

      IDTSInput100 input = ComponentMetaData.InputCollection[0];

      IDTSInputColumnCollection100 inputCols = input.InputColumnCollection;
      IDTSVirtualInput100 virInput = input.GetVirtualInput();
      IDTSVirtualInputColumnCollection100 virInputCols = virInput.VirtualInputColumnCollection;
      IDTSExternalMetadataColumnCollection100 extCols = input.ExternalMetadataColumnCollection;
      int count = inputCols.Count;
      columnsInfo = new ColumnInfo[count];
      IDTSExternalMetadataColumn100 extCol = null;
      // Index 0 is the error output; here it is used only to find the ErrorDescription column.
      IDTSOutput100 output = ComponentMetaData.OutputCollection[0];

      for (int i = 0; i < inputCols.Count; i++)
      {
        try
        {
          columnsInfo[i] = new ColumnInfo();
          // The input columns and the columns of the synchronous outputs share input.Buffer, so
          // every lineage ID is resolved against that one buffer.
          columnsInfo[i].BufferColumnIndex = BufferManager.FindColumnByLineageID(input.Buffer, inputCols[i].LineageID);
        }
        catch (Exception ex)
        {
          throw new InvalidOperationException(ComponentBase.FormatMessage("Cannot find the column with LineageID {0} in input buffer.", inputCols[i].LineageID.ToString()), ex);
        }

        try
        {
          // Repeated for each column with the same result; a failed lookup is ignored, and
          // errorDescIdx keeps its earlier value, which is -1 after a fresh start or PostExecute.
          errorDescIdx = BufferManager.FindColumnByLineageID(input.Buffer, output.OutputColumnCollection["ErrorDescription"].LineageID);
        }
        catch (Exception)
        {
        }

        // The column name comes from the mapped external column, not from the input column, so it
        // is the table's name even when the upstream column is named differently.
        extCol = extCols.FindObjectByID(inputCols[i].ExternalMetadataColumnID);
        columnsInfo[i].ColumnName = extCol.Name;
        columnsInfo[i].ParameterName = GetParameterName(columnsInfo[i].ColumnName);

        // ToClrType is tried first; when it returns null, the type is converted to one that fits
        // managed code and then mapped to a record type.
        columnsInfo[i].RecordType = ComponentUtils.ToClrType(extCol.DataType);
        if (columnsInfo[i].RecordType == null)
        {
          bool inCompatible = false;
          columnsInfo[i].RecordType = PipelineComponent.BufferTypeToDataRecordType(PipelineComponent.ConvertBufferDataTypeToFitManaged(extCol.DataType, ref inCompatible));
        }

        IDTSCustomProperty100 iskey = null;
        // A missing iskey property throws; the exception is caught and the column stays a non-key
        // here, though InitializeCommands may still mark it from the schema.
        try
        {
          iskey = extCol.CustomPropertyCollection["iskey"];
        }
        catch
        { }
        if (iskey != null && iskey.Value != null && (bool)iskey.Value)
        {
          columnsInfo[i].PrimaryKey = true;
        }
      }

      // initialize Primary key (keyCols)
      output = ComponentMetaData.OutputCollection[1];
      // Key info is built only when the key output is attached downstream and has columns;
      // otherwise keysInfo is null.
      if (output.IsAttached && output.OutputColumnCollection.Count > 0)
      {
        extCols = output.ExternalMetadataColumnCollection;
        keysInfo = new ColumnInfo[output.OutputColumnCollection.Count];
        for (int i = 0; i < keysInfo.Length; i++)
        {
          keysInfo[i] = new ColumnInfo();
          try
          {
            keysInfo[i].BufferColumnIndex = BufferManager.FindColumnByLineageID(this.ComponentMetaData.InputCollection[0].Buffer, output.OutputColumnCollection[i].LineageID);
          }
          catch (Exception ex)
          {
            throw new InvalidOperationException(ComponentBase.FormatMessage("Cannot find the column with LineageID {0} in input buffer.", inputCols[i].LineageID.ToString()), ex);
          }

          extCol = extCols.FindObjectByID(output.OutputColumnCollection[i].ExternalMetadataColumnID);
          keysInfo[i].ColumnName = extCol.Name;
          keysInfo[i].ParameterName = GetParameterName(keysInfo[i].ColumnName);

          keysInfo[i].RecordType = ComponentUtils.ToClrType(extCol.DataType);
          if (keysInfo[i].RecordType == null)
          {
            keysInfo[i].RecordType = PipelineComponent.BufferTypeToDataRecordType(extCol.DataType);
          }

          // Every column of the key output counts as a key.
          keysInfo[i].PrimaryKey = true;
        }
      }
      else
      {
        keysInfo = null;
      }

      try
      {
        // Runs last because it reads the columnsInfo and keysInfo arrays built above.
        InitializeCommands();
      }
      catch (Exception ex)
      {
        this.ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("An exception has occurred during data processing, the message returned from the provider is:\r\n{0}", ex.Message), "", 0, out cancel);
        throw new Exception(ComponentBase.FormatMessage("An exception has occurred during data processing, the message returned from the provider is:\r\n{0}", ex.Message), ex);
      }
    }

    /// <summary>
    /// Gets the name of the output objects.
    /// </summary>
    /// <param name="columnName">Name of column.</param>
    /// <returns>The name of the output objects.</returns>
    virtual protected string GetParameterName(string columnName)
    {
      // Replaces each space with an underscore, so Order Date becomes Order_Date; FindParameter
      // then looks the parameter up by this name.
      if (columnName.IndexOf(' ') >= 0)
        return columnName.Replace(' ', '_');
      else
        return columnName;
    }
    
    /// <summary>
    /// Initializes the commands.
    /// </summary>
    virtual protected void InitializeCommands()
    {
      // Loads the schema again to set tableName when it is empty and, for Update and Delete, to
      // mark the columnsInfo entries that the schema flags as keys, even when they carry no iskey
      // property.
      DataTable metadataTable = null;
      try
      {
        metadataTable = Helper.LoadTableSchema(Table, connection, true);
        if (string.IsNullOrEmpty(tableName))
          this.tableName = (metadataTable.Rows.Count > 0 && metadataTable.Rows[0][SchemaTableColumn.BaseTableName] != DBNull.Value) ? (string)metadataTable.Rows[0][SchemaTableColumn.BaseTableName] : Table;

        if ((Operation != DestinationOperation.Insert) && (Operation != DestinationOperation.BulkInsert))
        {
          foreach (DataRow row in metadataTable.Rows)
          {
            var key = ((row[SchemaTableColumn.IsKey] != null) && (row[SchemaTableColumn.IsKey] != DBNull.Value)) ? (bool)row[SchemaTableColumn.IsKey] : false;
            if (key)
            {
              string colName = (string) row[SchemaTableColumn.ColumnName];
              // SingleOrDefault throws if two entries share a column name; a key column that no
              // input column maps to is skipped.
              var ci = columnsInfo.SingleOrDefault(c => c.ColumnName == colName);
              if (ci != null)
              {
                ci.PrimaryKey = true;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        this.ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message), "", 0, out cancel);
        throw new Exception(ComponentBase.FormatMessage("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message), ex);
      }

      // This TableDirect command on the table becomes the adapter's select command, from which the
      // builder derives the generated commands.
      command = ProviderFactory.CreateCommand();
      command.CommandType = CommandType.TableDirect;
      command.CommandText = Table;
      command.Connection = (DbConnection)connection;

      // The casts require the provider's adapter and builder to be the Devart types; any other
      // factory makes them throw InvalidCastException.
      var adapter = (Devart.Common.DbDataAdapterWithParamLiterals) ProviderFactory.CreateDataAdapter();
      adapter.SelectCommand = command;

      var builder = (Devart.Common.CommandBuilder) ProviderFactory.CreateCommandBuilder();
      builder.DataAdapter = adapter;
      builder.ConflictOption = System.Data.ConflictOption.OverwriteChanges;

      if ((keysInfo != null) && (keysInfo.Length > 0))
      {
        // Key columns are taken from server metadata only when the key output supplies key info.
        builder.SetAllPrimaryKeys(Devart.Common.MetadataLocation.Server);
      }
      builder.SetAllValues(true);

      if ((Operation == DestinationOperation.Update) || (Operation == DestinationOperation.Delete))
      {
          // We need this for datasources that may store data with extra spaces or different column's cases (like Firebird)
          // but would return a value with padSpace condition satisfied for comparison (Desktop as DataSource).
          var fi = typeof(Devart.Common.CommandBuilder).GetField("clearUniqueFieldsforSSISDestinations", BindingFlags.Instance | BindingFlags.NonPublic);
          // If the private field does not exist, this step is skipped without error.
          if (fi != null)
              fi.SetValue(builder, true);
      }

      // Column lists for the builder are semicolon-joined names; TrimEnd removes the final
      // separator.
      StringBuilder columns = new StringBuilder();
      StringBuilder keys = new StringBuilder();
      switch (Operation)
      {
        case DestinationOperation.Update:
          // Example: with input columns Id (key), Name and Qty, columns becomes Name;Qty and keys
          // becomes Id, each name quoted unless SuppressDuplicateQuotingByCommandBuilder is true.
          for (int i = 0; i < columnsInfo.Length; i++)
          {
            if (!columnsInfo[i].PrimaryKey)
                columns.Append((SuppressDuplicateQuotingByCommandBuilder ? columnsInfo[i].ColumnName : Helper.QuoteName(columnsInfo[i].ColumnName)) + ';');
            else
                keys.Append((SuppressDuplicateQuotingByCommandBuilder ? columnsInfo[i].ColumnName : Helper.QuoteName(columnsInfo[i].ColumnName)) + ';');
          }

          builder.SetSpecificWhereColumns(columns.ToString().TrimEnd(';'));
          builder.SetSpecificKeyColumns(keys.ToString().TrimEnd(';'));
          try
          {
            this.command = builder.GetUpdateCommand(true);
          }
          catch (Exception ex)
          {
            ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("An exception has occurred during initialization: {0}", ex.Message), "", 0, out cancel);
            throw new Exception(ComponentBase.FormatMessage("An exception has occurred during initialization: {0}", ex.Message), ex);
          }
          break;

        case DestinationOperation.Delete:
          columns = new StringBuilder();
          // Only key columns are passed; ProcessInput likewise fills only the key parameters for
          // deletes.
          for (int i = 0; i < columnsInfo.Length; i++)
          {
            if (columnsInfo[i].PrimaryKey)
                keys.Append((SuppressDuplicateQuotingByCommandBuilder ? columnsInfo[i].ColumnName : Helper.QuoteName(columnsInfo[i].ColumnName)) + ';');
          }

          builder.SetSpecificKeyColumns(keys.ToString().TrimEnd(';'));
          try
          {
            this.command = builder.GetDeleteCommand(true);
          }
          catch (Exception ex)
          {
            ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("An exception has occurred during initialization: {0}", ex.Message), "", 0, out cancel);
            throw new Exception(ComponentBase.FormatMessage("An exception has occurred during initialization: {0}", ex.Message), ex);
          }
          break;

        case DestinationOperation.BulkInsert:
        case DestinationOperation.Insert:
          for (int i = 0; i < columnsInfo.Length; i++)
          {
            columns.Append((SuppressDuplicateQuotingByCommandBuilder ? columnsInfo[i].ColumnName : Helper.QuoteName(columnsInfo[i].ColumnName)) + ';');
          }

          builder.SetSpecificWhereColumns(columns.ToString().TrimEnd(';'));

          // Only for row-by-row Insert are the key columns made returning columns, so that
          // ExecuteAndReadKeyValues can read generated values back into the buffer.
          if (Operation == DestinationOperation.Insert && keysInfo != null)
          {
            foreach (var key in keysInfo)
              keys.Append((SuppressDuplicateQuotingByCommandBuilder ? key.ColumnName : Helper.QuoteName(key.ColumnName)) + ';');
            builder.SetSpecificReturningColumns(keys.ToString().TrimEnd(';'));
          }

          try
          {
            // BulkInsert also gets an insert command, which ProcessBufferUsingSingleInsert uses
            // when a bulk load fails.
            this.command = builder.GetInsertCommand(true);
          }
          catch (Exception ex)
          {
            ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("An exception has occurred during initialization: {0}", ex.Message), "", 0, out cancel);
            throw new Exception(ComponentBase.FormatMessage("An exception has occurred during initialization: {0}", ex.Message), ex);
          }
          
          if (Operation == DestinationOperation.BulkInsert)
          {
            this.loader = initializeLoader();
            builder.SetAllPrimaryKeys(Devart.Common.MetadataLocation.None);
          }
          break;

        default:
          // Any value outside the four handled operations ends initialization with an exception.
          throw new InvalidOperationException(string.Format("Unsupported DestinationAction value '{0}.'", Operation));
      }
    }
    
    public override void ProcessInput(int inputID, PipelineBuffer buffer)
    {
      // This method is called once for every buffer that is passed into the component. 
      // As a rule, synchronous components get new data buffers with new data, asynchronous components 
      // mostly reuse the buffers that are passed in to the ProcessInput method.

      int columnCount = columnsInfo.Length;
      // Does nothing for a buffer marked EndOfRowset; otherwise Operation selects the write path,
      // and processed rows go to the key output (index 1) or the error output (index 0).
      IDTSInput100 input = ComponentMetaData.InputCollection[0];
      if (!buffer.EndOfRowset)
      {
        try
        {
          switch (Operation)
          {
            case DestinationOperation.BulkInsert:
              ProcessBufferUsingBulkInsert(buffer, input);
              break;

            case DestinationOperation.Insert:
              // The row-by-row path is taken when transactions are off or when key values must be
              // read back per row; for example, UseTransaction true with keysInfo null takes the
              // transaction path.
              if (!UseTransaction || ((keysInfo != null) && (keysInfo.Length > 0)))
              {
                #region Insert each row; Execute and Read key values after each row has been processed.
                while (buffer.NextRow())
                {
                  try
                  {
                    for (int i = 0; i < columnCount; i++)
                    {
                      SetParameterValue(buffer, command, columnsInfo[i]);
                    }

                    ExecuteAndReadKeyValues(buffer, command, keysInfo);

                    // Add the redirect row to the normal output
                    buffer.DirectRow(ComponentMetaData.OutputCollection[1].ID);

                  }
                  catch (Exception ex)
                  {
                    // Transient errors are rethrown; other errors are redirected to the error
                    // output only when the input's disposition is RD_RedirectRow.
                    if (!Helper.IsTransientError(ex) && (input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow))
                    {
                      // Redirect data to the error output
                      var errOutputId = ComponentMetaData.OutputCollection[0].ID;

                      this.RedirectRow(buffer, errOutputId, errorDescIdx, ex, true);
                    }
                    else
                    {
                      throw;
                    }
                  }
                }
                #endregion
              }
              else
              {
                #region Insert buffer in transaction
                // Set to the current row index as each row is sent; -1 means nothing was sent or
                // the attempt failed, and then no rows are directed to the key output below.
                int lastSuccessfullyProcessedRow = -1;
                try
                {
                    FailoverCall(() =>
                    {
                        IDbTransaction transaction = null;
                        // A retry after rows were sent starts again from row 0, because the failed
                        // attempt was rolled back.
                        bool restart = lastSuccessfullyProcessedRow != -1;
                        if (restart)
                            buffer.CurrentRow = 0;
                        try
                        {
                            transaction = connection.BeginTransaction();
                            while (restart || buffer.NextRow())
                            {
                                restart = false;
                                lastSuccessfullyProcessedRow = buffer.CurrentRow;
                
                                for (int i = 0; i < columnCount; i++)
                                {
                                    SetParameterValue(buffer, command, columnsInfo[i]);
                                }
                
                                command.ExecuteNonQuery();
                            }
                            // All rows of the buffer commit together, and rows are directed to an
                            // output only after the commit succeeds.
                            transaction.Commit();
                        }
                        finally
                        {
                            try
                            {
                                if (transaction != null)
                                    transaction.Dispose();
                            }
                            catch { }
                        }
                        return 0;
                    });
                }
                catch (Exception ex)
                {
                  // Cleared so that rows already handled by the single-insert replay are not
                  // directed a second time below.
                  lastSuccessfullyProcessedRow = -1;
                  if (!Helper.IsTransientError(ex) && (input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow))
                  {
                    // Replays the whole buffer from row 0 through the insert command, redirecting
                    // each row that fails.
                    ProcessBufferUsingSingleInsert(buffer);
                  }
                  else
                  {
                    throw;
                  }
                }
                
                if (lastSuccessfullyProcessedRow != -1)
                {
                    // Example: a committed buffer of three rows leaves
                    // lastSuccessfullyProcessedRow at 2, so rows 0 to 2 go to the key output.
                    RedirectRows(buffer, 0, lastSuccessfullyProcessedRow);
                }
                #endregion
              }
              break;

            case DestinationOperation.Update:
              while (buffer.NextRow())
              {
                try
                {
                  for (int i = 0; i < columnCount; i++)
                  {
                    SetParameterValue(buffer, command, columnsInfo[i]);
                  }

                  FailoverCall(() => command.ExecuteNonQuery());

                  // Add the redirect row to the normal output
                  buffer.DirectRow(ComponentMetaData.OutputCollection[1].ID);
                }
                catch (Exception ex)
                {
                  if (!Helper.IsTransientError(ex) && (input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow))
                  {
                    // Redirect data to the error output
                    int errOutputId = ComponentMetaData.OutputCollection[0].ID;
                    
                    RedirectRow(buffer, errOutputId, errorDescIdx, ex, true);
                  }
                  else
                  {
                    throw;
                  }
                }
              }
              break;

            case DestinationOperation.Delete:
              while (buffer.NextRow())
              {
                try
                {
                  for (int i = 0; i < columnCount; i++)
                  {
                    // Only key parameters are filled, matching the key-only delete command built
                    // in InitializeCommands.
                    if (columnsInfo[i].PrimaryKey)
                    {
                      SetParameterValue(buffer, command, columnsInfo[i]);
                    }
                  }

                  FailoverCall(() => command.ExecuteNonQuery());

                  // Add the redirect row to the normal output
                  buffer.DirectRow(ComponentMetaData.OutputCollection[1].ID);
                }
                catch (Exception ex)
                {
                  if (!Helper.IsTransientError(ex) && (input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow))
                  {
                    // Redirect data to the error output
                    int errOutputId = ComponentMetaData.OutputCollection[0].ID;

                    RedirectRow(buffer, errOutputId, errorDescIdx, ex, true);
                  }
                  else
                  {
                    throw;
                  }
                }
              }
              break;

            default:
              throw new InvalidOperationException(string.Format("Unsupported DestinationAction value '{0}'.", Operation));
          }
        }
        catch (Exception ex)
        {
          // With RD_IgnoreFailure the exception is swallowed and the rest of the buffer stays
          // unprocessed; any other disposition fires the error and rethrows it wrapped.
          if (input.ErrorRowDisposition != DTSRowDisposition.RD_IgnoreFailure)
          {
            this.ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("An exception has occurred during data processing, the message returned from the provider is:\r\n{0}", ex.Message), "", 0, out cancel);
            throw new Exception(ComponentBase.FormatMessage("An exception has occurred during data processing, the message returned from the provider is:\r\n{0}", ex.Message), ex);
          }
        }
      }
    }

    /// <summary>
    /// Sends the buffer through the loader between BeginLoad and EndLoad, and directs rows to the
    /// key output only after EndLoad succeeds. On failure the buffer is rewound to row 0, then
    /// either replayed through single inserts or the error is rethrown.
    /// </summary>
    private void ProcessBufferUsingBulkInsert(PipelineBuffer buffer, IDTSInput100 input)
    {
      int lastSuccessfullyProcessedRow = -1;
      // First row to direct to the key output on success; it stays 0 unless an override of
      // AllowBulkInsertException moves it forward.
      int nextRowForRedirection = 0;

      try
      {
          FailoverCall(() =>
          {
              // A retry after rows were loaded starts again from row 0, where the catch below left
              // the buffer.
              bool restart = lastSuccessfullyProcessedRow != -1;
              this.loader.BeginLoad();
              try
              {
                  while (restart || buffer.NextRow())
                  {
                      restart = false;
                      lastSuccessfullyProcessedRow = buffer.CurrentRow;

                      for (int i = 0; i < columnsInfo.Length; i++)
                      {
                          // Values are passed by table column name, so the loader needs no command
                          // parameters.
                          loader.SetValue(columnsInfo[i].ColumnName, ComponentUtils.GetColumnValue(buffer, columnsInfo[i].BufferColumnIndex));
                      }

                      try
                      {
                          loader.Add();
                      }
                      catch (Exception loaderException)
                      {
                          // The base AllowBulkInsertException returns true, so without an override
                          // any loader error ends the load.
                          if (AllowBulkInsertException(buffer, loaderException, ref nextRowForRedirection))
                              throw;
                      }
                  }

                  try
                  {
                      loader.EndLoad();
                  }
                  catch (Exception loaderException)
                  {
                      if (AllowBulkInsertException(buffer, loaderException, ref nextRowForRedirection))
                          throw;
                  }
              }
              catch
              {
                  // Rewinds the buffer both for a second run of this lambda and for the
                  // single-insert replay.
                  buffer.CurrentRow = 0;
                  try
                  {
                      // Closes the load before rethrowing. When the single-insert pass is to replay
                      // the buffer from row 0, the rows still pending are dropped (BeginLoad starts
                      // the load afresh) rather than written, so none goes in twice. An error here
                      // is dropped so the original exception is kept.
                      if (UseSingleInsertsIfBulkFailed && (input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow))
                          loader.BeginLoad();
                      else
                          loader.EndLoad();
                  }
                  catch
                  {
                      // Do not overwrite original exception
                  }
                  throw;
              }
              return 0;
          });
      }
      catch (Exception ex)
      {
          // Cleared so the final redirection below is skipped after a failure.
          lastSuccessfullyProcessedRow = -1;

          if (UseSingleInsertsIfBulkFailed && !Helper.IsTransientError(ex) && (input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow))
          {
              ProcessBufferUsingSingleInsert(buffer);
          }
          else
          {
              throw;
          }
      }

      // Example: with no override, nextRowForRedirection stays 0, and a loaded buffer of five rows
      // leaves lastSuccessfullyProcessedRow at 4, so rows 0 to 4 go to the key output.
      if ((lastSuccessfullyProcessedRow != -1) && (nextRowForRedirection <= lastSuccessfullyProcessedRow))
      {
          RedirectRows(buffer, nextRowForRedirection, lastSuccessfullyProcessedRow);
      }
    }

    /// <summary>
    /// Checks the state of buffer and loader after a load exception in bulk ProcessBuffer
    /// </summary>
    /// <param name="buffer">The buffer to process</param>
    /// <param name="loaderException">The exception that has been thrown by loader</param>
    /// <returns>True if we should throw the exception thrown by loader, false if we can continue processing the buffer</returns>
    /// <remarks>In the case the method returns false, nextRowForRedirection will contain the next row to be redirected  </remarks>
    protected virtual bool AllowBulkInsertException(PipelineBuffer buffer, Exception loaderException, ref int nextRowForRedirection)
    {
        // Returning true for every exception leaves nextRowForRedirection unchanged here.
        return true;
    }

    /// <summary>
    /// Runs the insert as a reader and copies the returning columns of its first row into the
    /// buffer, field i going to keysInfo[i] and read by that key's column name; nothing is copied
    /// when no row comes back or keysInfo is null.
    /// </summary>
    protected virtual void ExecuteAndReadKeyValues(PipelineBuffer buffer, DbCommand command, ColumnInfo[] keysInfo)
    {
      using (var reader = FailoverCall(() => command.ExecuteReader()))
      {
        // read DB-generated primary keys
        if (reader.Read() && keysInfo != null)
        {
          for (int i = 0; i < reader.FieldCount; i++)
            buffer[keysInfo[i].BufferColumnIndex] = reader[keysInfo[i].ColumnName];
        }
      }
    }

    /// <summary>
    /// Releases the loader and the command, ignoring disposal errors, and clears per-run state;
    /// tableName is not cleared, so InitializeCommands keeps its earlier value on a later run.
    /// </summary>
    public override void PostExecute()
    {
      try
      {
        if (loader != null)
        {
          this.loader.Dispose();
          this.loader = null;
        }

        if (command != null)
            {
                command.Dispose();
                command = null;
            }
      }
      catch
      {
        // Ignore exceptions
      }

      this.errorDescIdx = -1;
      this.columnsInfo = null;
      this.keysInfo = null;
    }
    
    /// <summary>
    /// Replays the buffer from row 0 with the insert command and redirects each non-transient
    /// failure without checking the disposition; both callers invoke it only when the input's
    /// disposition is RD_RedirectRow.
    /// </summary>
    protected void ProcessBufferUsingSingleInsert(PipelineBuffer buffer)
    {
      var columnCount = columnsInfo.Length;
      // We don't add primary keys back to the buffers, so no need to user ExecuteAndReadKeyValues method
      var oledbDestinationOutput = ComponentMetaData.OutputCollection[1];
      var errOutput = ComponentMetaData.OutputCollection[0];

      // The do-while loop handles row 0 before NextRow moves on.
      buffer.CurrentRow = 0;
      // row by row insert using the command
      do
      {
        try
        {
          for (int i = 0; i < columnCount; i++)
            SetParameterValue(buffer, command, columnsInfo[i]);

          // Generated key values are not read back here, unlike on the row-by-row Insert path.
          FailoverCall(() => command.ExecuteNonQuery());

          // Add the redirect row to the normal output
          buffer.DirectRow(oledbDestinationOutput.ID);

        }
        catch (Exception ex)
        {
          if (!Helper.IsTransientError(ex))
          {
            // Redirect data to the error output
            RedirectRow(buffer, errOutput.ID, errorDescIdx, ex, true);
          }
          else
          {
            throw;
          }
        }
      } while (buffer.NextRow());
    }

    /// <summary>
    /// Directs rows firstRow to lastRow inclusive to the key output; for example, 2 and 4 directs
    /// rows 2, 3 and 4, and the loop stops when NextRow reaches row 5 or the buffer ends.
    /// </summary>
    private void RedirectRows(PipelineBuffer buffer, int firstRow, int lastRow)
    {
      IDTSOutput100 output = ComponentMetaData.OutputCollection[1];
      buffer.CurrentRow = firstRow;
      do
      {
        buffer.DirectRow(output.ID);
      } while (buffer.NextRow() && buffer.CurrentRow <= lastRow);
    }

    /// <summary>
    /// Supplies the command, data adapter and command builder that InitializeCommands uses.
    /// </summary>
    protected abstract DbProviderFactory ProviderFactory
    {
      get;
    }

    /// <summary>
    /// Called only for BulkInsert; the returned loader is held in the loader field and disposed in
    /// PostExecute.
    /// </summary>
    protected abstract Devart.Common.Loader initializeLoader();
    
    /// <summary>
    /// Lists the table names visible through the component's connection.
    /// </summary>
    internal string[] GetTableNames()
    {
      return Helper.GetTableNames(connection);
    }
    
    protected void SetParameterValue(PipelineBuffer buffer, DbCommand cmd, ColumnInfo colInfo)
    {
      // The buffer value is passed to the parameter unchanged, null included; only the
      // null-mapping parameters receive 1 or 0.
      var value = buffer[colInfo.BufferColumnIndex];
        
      // The builder's null-mapping parameters for this column are set to 1 for a null value and to
      // 0 otherwise, so the generated WHERE compares with IS NULL only for null values.
      bool isNull = (value == null) || (value == DBNull.Value);
      foreach (DbParameter p in cmd.Parameters)
      {
          if (p.SourceColumn == colInfo.ColumnName && p.SourceVersion == DataRowVersion.Original && p.SourceColumnNullMapping)
              p.Value = isNull ? 1 : 0;
      }

      // The base FindParameter indexes cmd.Parameters by the name built by GetParameterName.
      FindParameter(cmd, colInfo).Value = value;
    }

    protected virtual DbParameter FindParameter(DbCommand cmd, ColumnInfo colInfo)
        {
      return cmd.Parameters[colInfo.ParameterName];
    }

    protected virtual void RedirectRow(PipelineBuffer buffer, int outputId, int errorIndex, Exception ex, bool singleRow = true, int lastRow = -1)
    {
      // Writes the exception message only when the ErrorDescription index is known, then sends the
      // current row to the given output with -1 as error code and column.
      if (errorIndex != -1)
        buffer[errorIndex] = ex.Message;

      buffer.DirectErrorRow(outputId, -1, -1);
    }

    /// <summary>
    /// Compares each external column with the live schema row of the same name. A differing or
    /// missing column is an error returning VS_ISBROKEN when an input column is mapped to it, and
    /// only a warning otherwise; each schema column that no external column matched gets its own
    /// warning.
    /// </summary>
    private DTSValidationStatus ValidateExternalMetadata()
    {
      DataTable metadataTable = null;

      try
      {
        metadataTable = Helper.LoadTableSchema(Table, connection, true);
        this.tableName = (metadataTable.Rows.Count > 0 && metadataTable.Rows[0][SchemaTableColumn.BaseTableName] != DBNull.Value) ? ((string)metadataTable.Rows[0][SchemaTableColumn.BaseTableName]) : Table;
      }
      catch (Exception ex)
      {
        ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message), "", 0, out this.cancel);
        return DTSValidationStatus.VS_NEEDSNEWMETADATA;
      }

      int rowSchemaOffset = -1;
      string columnName = string.Empty;
      var dataType = new Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType();
      int length = 0;
      int scale = 0;
      int precision = 0;
      int codePage = 0;
      string mappingSting = string.Empty;
      bool columnMapped = false;

      // indicates which rows of database schema have already been checked. should analyze all database columns and show warning if there are unchecked columns
      bool[] dbCols = new bool[metadataTable.Rows.Count]; //initialized as false by default 

      IDTSExternalMetadataColumnCollection100 externalMetadataCollection = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
      // Set of external column IDs that input columns are mapped to; only the keys are used.
      Hashtable inputColColection = new Hashtable(ComponentMetaData.InputCollection[0].InputColumnCollection.Count);

      for (int i = 0; i < ComponentMetaData.InputCollection[0].InputColumnCollection.Count; i++)
      {
        inputColColection[ComponentMetaData.InputCollection[0].InputColumnCollection[i].ExternalMetadataColumnID] = null;
      }

      for (int i = 0; i < externalMetadataCollection.Count; i++)
      {
        // A result of -1 means no schema row has this name.
        rowSchemaOffset = ComponentUtils.FindColumnRowIndex(externalMetadataCollection[i].Name, metadataTable);// find row in db schema table that corresponds to the ext column (i) //warn if not found;
        columnMapped = inputColColection.ContainsKey(externalMetadataCollection[i].ID);

        if (rowSchemaOffset > -1)
        {
          // matching row found in db schema
          Helper.ReadColumnDefinition(out columnName, out dataType, out length, out scale, out precision,
                                          out codePage, metadataTable.Rows[rowSchemaOffset]);

          // A false result means the definitions differ, with mappingSting describing the database
          // column.
          if (!ComponentUtils.GetExternalColumnDifferences(externalMetadataCollection[i], dataType, length, scale, precision, codePage, out mappingSting, false))
          {
            if (columnMapped)
            {
              // show error if this external column is mapped to some input column
              ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.", externalMetadataCollection[i].IdentificationString, mappingSting), "", 0, out cancel);
              return DTSValidationStatus.VS_ISBROKEN;
            }
            else
            {
              // show warning otherwise
              ComponentMetaData.FireWarning(0, ComponentMetaData.Name, ComponentBase.FormatMessage("The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.", externalMetadataCollection[i].IdentificationString, mappingSting), "", 0);
            }
          }
          // Marks the schema row as matched so the loop below does not report it as new.
          dbCols[rowSchemaOffset] = true;
        }
        else
        {
          if (columnMapped)
          {
            // show error if this external column is mapped to some input column
            ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.", externalMetadataCollection[i].IdentificationString), "", 0, out cancel);
            return DTSValidationStatus.VS_ISBROKEN;
          }
          else
          {
            // show warning otherwise
            ComponentMetaData.FireWarning(0, ComponentMetaData.Name, ComponentBase.FormatMessage("The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.", externalMetadataCollection[i].IdentificationString), "", 0);
          }
        }
      }

      // Example: a table with columns A, B and C checked against external columns A and B gives
      // one warning, for C.
      for (int i = 0; i < dbCols.Length; i++)
      {
        if (!dbCols[i])
        { // there were some database columns that were not checked against the available destination columns. total database column count is greater than destination columns count
          ComponentMetaData.FireWarning(0, ComponentMetaData.Name, ComponentBase.FormatMessage("A new column with name {0} has been added to the external database table. Use advanced editor to refresh available destination columns if needed.", (string)metadataTable.Rows[i][SchemaTableColumn.ColumnName]), "", 0);
        }
    }
      
      return DTSValidationStatus.VS_ISVALID;
    }

    /// <summary>
    /// Returns VS_NEEDSNEWMETADATA at the first input column whose external column ID cannot be
    /// found, which FindObjectByID signals with a COMException.
    /// </summary>
    private DTSValidationStatus CheckExtAndInputMatch()
{
      IDTSInputColumnCollection100 inputCollection = ComponentMetaData.InputCollection[0].InputColumnCollection;
      IDTSExternalMetadataColumnCollection100 externalMetadataCollection = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
      for (int i = 0; i < inputCollection.Count; i++)
      {
        try
        {
          externalMetadataCollection.FindObjectByID(inputCollection[i].ExternalMetadataColumnID);
        }
        catch (COMException)
        {
          ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("The {0} is mapped to an external metadata column that does not exist.", inputCollection[i].IdentificationString), "", 0, out this.cancel);
          return DTSValidationStatus.VS_NEEDSNEWMETADATA;
        }
      }
      return DTSValidationStatus.VS_ISVALID;
    }
  }
}
