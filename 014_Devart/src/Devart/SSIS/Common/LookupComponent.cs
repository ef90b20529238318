/*
 * Looks up each input row's key columns in a database table or view and sends the row to a match,
 * no-match or error output, copying columns from the matched table row.
 * ProvideComponentProperties, SetUsageType and InsertOutputColumnAt attach the custom properties
 * that Validate and the designer dropdown read back later. At run time PreExecute resolves buffer
 * positions and builds the SELECT text. ProcessInput then gathers rows into batches of distinct
 * uncached keys, runs one parameterized query per batch, fills an LRU cache with the results and
 * routes the batch's rows from that cache. PostExecute releases the per-run state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Design;
using Devart.SSIS.Common.Design;
using System.Linq;

namespace Devart.SSIS.Common {
  /// <summary>
  /// Derived classes supply DefaultBatchSize and may override the query hooks AddFilter,
  /// AddParameter, GetNewParameterName, UseInOperatorIfPossible and ReadValueFromQueryReader;
  /// connection, schema and AcquireSchemaTable are inherited from PipelineComponentBase.
  /// </summary>
  public abstract class LookupComponent : PipelineComponentBase {

    #region Private fields
    /// <summary>
    /// Built in PreExecute in collection order and cleared in PostExecute; index i of
    /// inputColumnInfo lines up with index i of every key array passed around during a run.
    /// </summary>
    private List<ColumnInfo> outputColumnInfo = null;
    private List<ColumnInfo> inputColumnInfo = null;

    /// <summary>
    /// One command reused for every batch; its CommandText and Parameters are rebuilt for each
    /// batch.
    /// </summary>
    private IDbCommand selectCommand = null;
    /// <summary>
    /// Maps lookup keys to output values across all batches of one run; rows are routed only from
    /// what it holds.
    /// </summary>
    private LruCache queryCache = null;
    /// <summary>
    /// SELECT text without a WHERE clause, built once in PreExecute; each batch appends its own
    /// WHERE.
    /// </summary>
    private string selectCommandSQL = null;
    
    /// <summary>
    /// Lazily filled table column names for the designer dropdown; ReinitializeMetaData resets it
    /// so the next GetSourceColumns call reloads the schema.
    /// </summary>
    private string[] sourceColumns;

    /// <summary>
    /// Buffer position of the error output's ErrorDescription column, or -1 when the error output
    /// is not attached and no message is written.
    /// </summary>
    private int errorDescriptionIndex = -1;
    #endregion

    #region Abstract members
    
    /// <summary>
    /// Used only as the initial BatchSize value when ProvideComponentProperties creates that
    /// property.
    /// </summary>
    protected abstract int DefaultBatchSize { get; }
    
    #endregion
    
    #region Properties

    /// <summary>
    /// These getters read custom properties by name on every call; the bool and int casts throw if
    /// a property holds no value or a value of another type.
    /// </summary>
    private string LookupObjectName
    {
      get { return ComponentMetaData.CustomPropertyCollection[LookupStrings.LookupObjectProperty].Value as string; }
    }
    private bool NoMatchAsError
    {
      get { return (bool)ComponentMetaData.CustomPropertyCollection[LookupStrings.NoMatchAsErrorProperty].Value; }
    }
    private bool UseNullsIfNoMatchFound
    {
      get { return (bool)ComponentMetaData.CustomPropertyCollection[LookupStrings.UseNullsProperty].Value; }
    }
    private bool UseFirstMatchInMultipleResults
    {
      get { return (bool)ComponentMetaData.CustomPropertyCollection[LookupStrings.UseFirstMatchProperty].Value; }
    }
    private bool CaseInsensitiveLookup
    {
      get { return (bool)ComponentMetaData.CustomPropertyCollection[LookupStrings.CaseInsensitiveProperty].Value; }
    }
    private int BatchSize
    {
      get { return (int)ComponentMetaData.CustomPropertyCollection[LookupStrings.BatchSizeProperty].Value; }
    }
    private int CacheSize
    {
      get { return (int)ComponentMetaData.CustomPropertyCollection[LookupStrings.CacheSizeProperty].Value; }
    }
    
		/// <summary>
		/// Reads every column of the lookup object; used to get its schema for validation, output
		/// type mapping and the designer column list.
		/// </summary>
		private string SchemaQuery
		{
			get { return string.Format("SELECT * FROM {0}", this.LookupObjectName); }
		}
		
    #endregion

    #region Component Methods

    /// <summary>
    /// Seven lookup properties are added after the base ones, then one input and three synchronous
    /// outputs. Output order matters because Validate and ProcessInput address outputs by index: 0
    /// is match, 1 is no match, 2 is error.
    /// </summary>
    public override void ProvideComponentProperties()
    {
      base.ProvideComponentProperties();

      IDTSCustomProperty100 property;
      
      property = ComponentMetaData.CustomPropertyCollection.New();
      property.Name = LookupStrings.LookupObjectProperty;
      property.Description = LookupStrings.LookupObjectDescription;
      // No Value is set, so LookupObjectName returns null until an object is chosen, and Validate
      // reports that state.
      property.TypeConverter = typeof(Design.TablesListConverter).AssemblyQualifiedName;
      
      property = ComponentMetaData.CustomPropertyCollection.New();
      property.Name = LookupStrings.BatchSizeProperty;
      property.Description = LookupStrings.BatchSizeDescription;
      property.Value = DefaultBatchSize;
      
      property = ComponentMetaData.CustomPropertyCollection.New();
      property.Name = LookupStrings.CacheSizeProperty;
      property.Description = LookupStrings.CacheSizeDescription;
      // CacheSize must stay within 2..10000, otherwise the LruCache constructor throws in
      // PreExecute.
      property.Value = 2000;
      
      property = ComponentMetaData.CustomPropertyCollection.New();
      property.Name = LookupStrings.NoMatchAsErrorProperty;
      property.Description = LookupStrings.NoMatchAsErrorDescription;
      property.Value = false;

      property = ComponentMetaData.CustomPropertyCollection.New();
      property.Name = LookupStrings.UseFirstMatchProperty;
      property.Description = LookupStrings.UseFirstMatchDescription;
      property.Value = true;

      property = ComponentMetaData.CustomPropertyCollection.New();
      property.Name = LookupStrings.UseNullsProperty;
      property.Description = LookupStrings.UseNullsDescription;
      property.Value = false;

      property = ComponentMetaData.CustomPropertyCollection.New();
      property.Name = LookupStrings.CaseInsensitiveProperty;
      property.Description = LookupStrings.CaseInsensitiveDescription;
      property.Value = false;

      IDTSInput100 input = ComponentMetaData.InputCollection.New();
      input.Name = LookupStrings.LookupInputName;
      input.HasSideEffects = true;
      // Failing rows stop the component by default; AddErrorRow redirects them only when this
      // disposition is changed to RD_RedirectRow.
      input.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;

      IDTSOutput100 output;
      output = ComponentMetaData.OutputCollection.New();
      output.Name = LookupStrings.MatchOutputName;
      output.SynchronousInputID = input.ID;
      // All three outputs share exclusion group 1, so ProcessInput directs each row explicitly to
      // one of them with DirectRow or DirectErrorRow.
      output.ExclusionGroup = 1;

      output = ComponentMetaData.OutputCollection.New();
      output.Name = LookupStrings.NoMatchOutputName;
      output.SynchronousInputID = input.ID;
      output.ExclusionGroup = 1;
      
      // make sure, that we have error disposition on the component.
      ComponentMetaData.UsesDispositions = true;

      output = ComponentMetaData.OutputCollection.New();
      output.Name = LookupStrings.ErrorOutputName;
      output.IsErrorOut = true;
      output.ExclusionGroup = 1;
      output.SynchronousInputID = input.ID;

      // PreExecute finds this column by LookupStrings.ErrorDescriptionColumn, so the literal name
      // here must stay equal to that constant.
      IDTSOutputColumn100 column = output.OutputColumnCollection.New();
      column.Name = "ErrorDescription";
      column.SetDataTypeProperties(DataType.DT_WSTR, 1024, 0, 0, 0);
    }
    
    /// <summary>
    /// Checks run in order and stop at the first failure; the column checks that read the lookup
    /// table's schema run only when external metadata validation is enabled.
    /// </summary>
    public override DTSValidationStatus Validate()
    {
      DTSValidationStatus result = base.Validate();
      
      // Invalid result received from derived class
      if (result != DTSValidationStatus.VS_ISVALID)
        return result;
      
      // Only the first runtime connection is checked.
      if (base.ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager == null) {
        OnError("No ConnectionManager specified.");
        return DTSValidationStatus.VS_ISBROKEN;
      }
      
      if (ComponentMetaData.InputCollection.Count != 1) {
        OnError("The number of inputs is incorrect. There must be exactly {0} inputs.", "1");
        return DTSValidationStatus.VS_ISCORRUPT;
      }
      
      // ProcessInput reads the match, no-match and error outputs by indexes 0, 1 and 2, so all
      // three must be present.
      if (ComponentMetaData.OutputCollection.Count != 3) {
        OnError("The number of inputs is incorrect. There must be exactly {0} inputs.", "1 or 3");
        return DTSValidationStatus.VS_ISCORRUPT;
      }
      
      IDTSCustomProperty100 prop = ComponentMetaData.CustomPropertyCollection[LookupStrings.LookupObjectProperty];
      if (prop.Value == null || ((string)prop.Value).Length == 0) {
        OnError(LookupStrings.LookupObjectMissingMessage);
        return DTSValidationStatus.VS_ISBROKEN;
      }
      
      if (ComponentMetaData.InputCollection[0].InputColumnCollection.Count == 0) {
        OnError("The number of input columns for {0} cannot be zero.", ComponentMetaData.InputCollection[0].IdentificationString);
        return DTSValidationStatus.VS_ISBROKEN;
      }
        
      // Only the match output must carry columns, since those are the values copied from the
      // lookup table.
      if (ComponentMetaData.OutputCollection[0].OutputColumnCollection.Count == 0) {
        OnError("The number of output columns for {0} cannot be zero.", ComponentMetaData.OutputCollection[0].IdentificationString);
        return DTSValidationStatus.VS_ISBROKEN;
      }
      
      if (ComponentMetaData.ValidateExternalMetadata) {
        if (!ValidateInputColumns())
          return DTSValidationStatus.VS_ISBROKEN;
        
        if (!ValidateOutputColumns())
          return DTSValidationStatus.VS_ISBROKEN;
      }
      
      return result;
    }

    /// <summary>
    /// Drops the cached designer column list, then reloads the lookup object's schema.
    /// </summary>
    public override void ReinitializeMetaData()
    {
      this.sourceColumns = null;

      this.AcquireSchemaTable(SchemaQuery, false);
    }

    /// <summary>
    /// Every used input column becomes a key column and gets an empty ReferenceColumn property;
    /// ValidateInputColumns requires it to be set and PreExecute reads it as the table column to
    /// match.
    /// </summary>
    public override IDTSInputColumn100 SetUsageType(int inputID, IDTSVirtualInput100 virtualInput, int lineageID, DTSUsageType usageType)
    {
      IDTSInputColumn100 inputColumn = base.SetUsageType(inputID, virtualInput, lineageID, usageType);

      if (usageType != DTSUsageType.UT_IGNORED) {
        IDTSCustomProperty100 property = inputColumn.CustomPropertyCollection.New();
        property.Name = LookupStrings.ReferenceColumnProperty;
        property.Description = LookupStrings.ReferenceColumnDescription;
        property.TypeConverter = typeof(SourceColumnList).AssemblyQualifiedName;
        property.Value = string.Empty;
      }

      return inputColumn;
    }

    /// <summary>
    /// Each new output column gets an empty SourceColumn property naming the table column to copy;
    /// setting it later goes through SetOutputColumnProperty, which also sets the column's data
    /// type.
    /// </summary>
    public override IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description)
    {
      IDTSOutputColumn100 outputColumn = base.InsertOutputColumnAt(outputID, outputColumnIndex, name, description);

      if (outputColumn != null) {
        IDTSCustomProperty100 property = outputColumn.CustomPropertyCollection.New();
        property.Name = LookupStrings.SourceColumnProperty;
        property.Description = LookupStrings.SourceColumnDescription;
        property.TypeConverter = typeof(SourceColumnList).AssemblyQualifiedName;
        property.Value = string.Empty;
      }

      return outputColumn;
    }

    public override IDTSCustomProperty100 SetOutputColumnProperty(int outputID, int outputColumnID, string propertyName, object propertyValue)
    {
      // When SourceColumn changes, the output column's type, length, precision, scale and code
      // page are taken from the table's schema row before the value is stored; a name not found in
      // the schema throws and the property is left unchanged.
      if (propertyName == LookupStrings.SourceColumnProperty) {
        string lookupColumnName = (string)propertyValue;
        
        IDTSOutputColumn100 opColumn = ComponentMetaData.OutputCollection.GetObjectByID(outputID).OutputColumnCollection.GetObjectByID(outputColumnID);
       
        this.AcquireSchemaTable(SchemaQuery, true);
        
        int lookupColumnIndex = SsisHelper.FindColumnRowIndex(lookupColumnName, schema);
        
        if (lookupColumnIndex > -1) {
          string dataTypeName = string.Empty;
          DataType dataType = DataType.DT_STR;
          int length = 0;
          int precision = 0;
          int scale = 0;
          int lcid = 0;

          // The helper returns scale before precision while SetDataTypeProperties takes precision
          // before scale; the variables are matched by name in each call.
          Helper.GetColumnInfoComponents(out dataTypeName, out dataType, out length,
            out scale, out precision, out lcid, schema.Rows[lookupColumnIndex]);

          opColumn.SetDataTypeProperties(dataType, length, precision, scale, lcid);
        }
        else {
          throw new InvalidOperationException(string.Format(LookupStrings.MissingLookupColumnMessage, lookupColumnName));
        }
      }

      return base.SetOutputColumnProperty(outputID, outputColumnID, propertyName, propertyValue);
    }

    /// <summary>
    /// Runs once before rows arrive and requires the connection to be acquired already. Each
    /// ColumnInfo's InputColumnIndex is the buffer position found by lineage ID; the match output's
    /// columns are found in the input buffer because the outputs are synchronous.
    /// </summary>
    public override void PreExecute()
    {
      if (connection == null) {
        throw new Exception("Connection must be open.");
      }

      IDTSInput100 input = ComponentMetaData.InputCollection[0];
      IDTSOutput100 matchOutput = ComponentMetaData.OutputCollection[0];
      IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection[2];
      
      outputColumnInfo = new List<ColumnInfo>(matchOutput.OutputColumnCollection.Count);
      inputColumnInfo = new List<ColumnInfo>(input.InputColumnCollection.Count);

      bool incurs = false;
      
      // The description column is located only when the error output is attached; AddErrorRow
      // checks for -1 before writing it.
      if (errorOutput.IsAttached) {
        errorDescriptionIndex = BufferManager.FindColumnByLineageID(input.Buffer, errorOutput.OutputColumnCollection[LookupStrings.ErrorDescriptionColumn].LineageID);
      }
      else {
        errorDescriptionIndex = -1;
      }
      
      ColumnInfo columnInfo = null;
      
      // Output Columns
      foreach (IDTSOutputColumn100 outputColumn in matchOutput.OutputColumnCollection) {
        columnInfo = new ColumnInfo();
        columnInfo.InputColumnIndex = BufferManager.FindColumnByLineageID(input.Buffer, outputColumn.LineageID);
        columnInfo.ColumnName = (string)outputColumn.CustomPropertyCollection[LookupStrings.SourceColumnProperty].Value;
        // RecordType is the managed type later used to decide whether a key gets case-insensitive
        // string handling; the conversion's ref flag is not used afterwards.
        columnInfo.RecordType = PipelineComponent.BufferTypeToDataRecordType(PipelineComponent.ConvertBufferDataTypeToFitManaged(outputColumn.DataType, ref incurs));
        
        columnInfo.DtsDataType = outputColumn.DataType;
        outputColumnInfo.Add(columnInfo);
      }

      // Input Columns
      foreach (IDTSInputColumn100 inputColumn in input.InputColumnCollection) {
        columnInfo = new ColumnInfo();
        columnInfo.InputColumnIndex = BufferManager.FindColumnByLineageID(input.Buffer, inputColumn.LineageID);
        // For key columns ColumnName holds the reference column in the lookup table, not the
        // pipeline column's name.
        columnInfo.ColumnName = (string) inputColumn.CustomPropertyCollection[LookupStrings.ReferenceColumnProperty].Value;
        columnInfo.RecordType = PipelineComponent.BufferTypeToDataRecordType(PipelineComponent.ConvertBufferDataTypeToFitManaged(inputColumn.DataType, ref incurs));
        columnInfo.DtsDataType = inputColumn.DataType;
        inputColumnInfo.Add(columnInfo);
      }
      
      selectCommand = connection.CreateCommand();
      selectCommandSQL = BuildSQLQuery();
      // A CacheSize outside 2..10000 throws here, before any row is processed.
      queryCache = new LruCache(CacheSize);
    }

    /// <summary>
    /// Rows are read forward until BatchSize distinct uncached keys are gathered or the buffer
    /// ends. The buffer is then rewound to the batch's first row, one query fetches all gathered
    /// keys, and every row of the batch is routed from the cache. Rows whose key is already cached
    /// or repeated in the batch still belong to the batch but add no condition.
    /// </summary>
    public override void ProcessInput(int inputID, PipelineBuffer buffer)
    {
      Func<IDataReader> dataReader = null;
      IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
      IDTSOutput100 outputNM = ComponentMetaData.OutputCollection[1];
      IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection[2];

      bool noMatchesFound = true;
      
      int batchSize = BatchSize;
      bool eof = false;
      bool isBatchNotEmpty = false;
      int batchItems = 0;
      int firstRow = 0;
      int batchLastRow = 0;
      // Values is reused for every row: CompositeKey copies it, and the message builders read it
      // right after ReadLookupKey fills it.
      object[] Values = new object[inputColumnInfo.Count];
      StringBuilder where = new StringBuilder();
      List<object> keyList = new List<object>();
      // Keys already added to this batch's WHERE clause, so a key repeated in the batch is queried
      // once.
      HashSet<object> batchCache = new HashSet<object>();
      // The IN form requires the derived class to opt in, exactly one key column and
      // case-sensitive matching.
      bool useInOperator = UseInOperatorIfPossible && inputColumnInfo.Count == 1 && !CaseInsensitiveLookup;
      object key = null;

      try {
        while (!eof) {
          eof = !buffer.NextRow();
          if (eof && !isBatchNotEmpty)
            break;
                    
          // A row joins the batch while fewer than batchSize new keys are gathered. When the batch
          // is full, the row just reached is left out and read again after routing. Example with
          // batchSize 2 and keys A, A, B, C: rows 0..2 form the first batch (A once, then B), and
          // row 3 triggers the query and then starts the next batch.
          if (!eof && batchItems < batchSize) {
            key = ReadLookupKey(buffer, Values);
            // A null key, meaning every key column is null, never reaches the query or the cache
            // and is later routed as no match.
            if (key != null && !queryCache.ContainsKey(key) && !batchCache.Contains(key)) {
              if (useInOperator)
                keyList.Add(Values[0]);
              AddLookupCondition(where, Values);
              batchCache.Add(key);
              batchItems++;
            }
            isBatchNotEmpty = true;
            batchLastRow = buffer.CurrentRow;
          }
          else {
            // Reached when the batch is full or the buffer ended with rows pending; routing starts
            // again at the batch's first row.
            buffer.CurrentRow = firstRow;
            HashSet<object> ambigiouslyRows = new HashSet<object>();

            // If every row in the batch had a cached, repeated or null key, no query runs and
            // routing uses the cache alone.
            if (where.Length > 0) {
              // AddLookupCondition already added one parameter per key, named from index 0 upward,
              // so the IN list rebuilt from indexes 0..n-1 names the same parameters. A null or
              // DBNull key produced IS NULL with no parameter, which would shift the names, so in
              // that case the OR form is kept.
              if (useInOperator && keyList.Exists(delegate(object k) { return k == null || k is DBNull; }) == false) {
                int parameterIndex = 0;
                where = new StringBuilder(string.Format("{0} IN ({1})", Helper.QuotedIdentifier(inputColumnInfo[0].ColumnName), string.Join(",", keyList.Select(k => GetNewParameterName(parameterIndex++)).ToArray())));
              }

              // Example with two key columns K1, K2 and two new keys: the base SELECT is followed
              // by WHERE (K1=@param0 AND K2=@param1) OR (K1=@param2 AND K2=@param3), with each
              // name passed through Helper.QuotedIdentifier.
              selectCommand.CommandText = selectCommandSQL + string.Format(" WHERE {0}", where.ToString());

              if(dataReader == null) dataReader = ExecuteReader;
              using (IDataReader reader = FailoverCall(dataReader)) {
                while (reader.Read()) {
                  // ReadLookupValue keys each returned row the same way ReadLookupKey keys buffer
                  // rows, so both sides meet in the cache.
                  key = ReadLookupValue(reader);
                  if (key != null) {
                    // A further row for a key already stored marks that key ambiguous unless the
                    // first match is allowed; in both cases the first row's values remain cached.
                    if (queryCache.ContainsKey(key) && !UseFirstMatchInMultipleResults) {
                      ambigiouslyRows.Add(key);
                    }
                    if (!queryCache.ContainsKey(key)) {
                      queryCache.AddEntry(key, ReadOutputValue(reader));
                    }
                  }
                }
              }
            }


            // eof is reused for the routing pass and reset here so the outer batch loop continues
            // after it.
            eof =  false;
            // Each row of the batch is sent to one place: an ambiguous key goes to AddErrorRow and
            // a cached key to the match output with its values. A miss goes to the match output
            // with nulls if UseNullsIfNoMatchFound is set, otherwise to AddErrorRow if
            // NoMatchAsError is set, otherwise to the no-match output.
            while (!eof && buffer.CurrentRow <= batchLastRow) {
              key = ReadLookupKey(buffer, Values);
              if (key != null && ambigiouslyRows.Contains(key)) {
                AddErrorRow(buffer, errorOutput.ID, ComponentMetaData.InputCollection[0].ErrorRowDisposition, BuildAmbigiouslyMessage(LookupObjectName, inputColumnInfo, Values), -1);
              }
              else { 
                if (key != null && queryCache.ContainsKey(key)) {
                  SetOutputColumns(buffer, queryCache.GetValue(key));
                  noMatchesFound = false;
                }
                else {
                  noMatchesFound = true;
                }
                if (noMatchesFound) {
                  if (UseNullsIfNoMatchFound) {
                    for (int i = 0; i < outputColumnInfo.Count; i++) {
                      buffer.SetNull(outputColumnInfo[i].InputColumnIndex);
                    }
                    buffer.DirectRow(output.ID);
                  }
                  else {
                    if (NoMatchAsError) {
                      AddErrorRow(buffer, errorOutput.ID, ComponentMetaData.InputCollection[0].ErrorRowDisposition, BuildNotFoundMessage(LookupObjectName, inputColumnInfo, Values), -1);
                    }
                    else {
                      buffer.DirectRow(outputNM.ID);
                    }
                  }
                }
                else {
                  buffer.DirectRow(output.ID);
                }
              }
              eof = !buffer.NextRow();
            }
            // The next batch starts after the last routed row; CurrentRow goes back to
            // batchLastRow because the outer loop calls NextRow before reading.
            firstRow = batchLastRow + 1;
            buffer.CurrentRow = batchLastRow;
            batchItems = 0;
            isBatchNotEmpty = false;
            // Eviction happens only here, after routing, so every key fetched for the batch is
            // still cached while its rows are routed; during a batch the cache can hold more than
            // CacheSize entries.
            queryCache.EvictExcess();
            batchCache.Clear();
            where = new StringBuilder();
            keyList = new List<object>();
            // Clearing the parameters makes the next batch's names start again at @param0.
            selectCommand.Parameters.Clear();
          }
        }
      }
      catch (DbException exc) {
        // A database error caused by the query text is rethrown. Any other database error goes
        // through the input's error disposition for the current row and every row after it.
        if (!Helper.IncorrectSqlQuery(exc)) {
          do {
            AddErrorRow(buffer, errorOutput.ID, ComponentMetaData.InputCollection[0].ErrorRowDisposition, exc.Message, -1, exc);
          } while (buffer.NextRow());
        }
        else {
          throw;
        }
      }
      catch (Exception exc) {
        // Any other exception from the loop, including the one AddErrorRow throws for a failing
        // disposition, is reported through OnError and rethrown.
        OnError(exc.Message);
        throw;
      }
    }

    /// <summary>
    /// Releases the state built in PreExecute; an exception while disposing the command is ignored.
    /// </summary>
    public override void PostExecute()
    {
      base.PostExecute();

      outputColumnInfo = null;
      inputColumnInfo = null;
      selectCommandSQL = null;
      queryCache = null;
      try {
        if (selectCommand != null) {
          selectCommand.Dispose();
          selectCommand = null;
        }
      }
      catch {
      }
    }

    #endregion

    #region CreateQuery
    
    /// <summary>
    /// Adds one parenthesized AND group per key, joined to earlier groups by OR, and adds one
    /// parameter to selectCommand per non-null value in key-column order. keyValues must have
    /// exactly one entry per key column.
    /// </summary>
    protected virtual void AddLookupCondition(StringBuilder where, object[] keyValues)
    {
      if (keyValues.Length != inputColumnInfo.Count) {
        throw new ArgumentException("Invalid number of key values.");
      }
      
      string condition = AddFilter(selectCommand, inputColumnInfo[0], keyValues[0], CaseInsensitiveLookup);
      
      for (int i = 1; i < inputColumnInfo.Count; i++) {
        condition += string.Format(" AND {0}", AddFilter(selectCommand, inputColumnInfo[i], keyValues[i], CaseInsensitiveLookup));
      }
      
      if (where.Length == 0) {
        where.Append("(" + condition + ")");
      }
      else {
        where.Append(" OR (" + condition + ")");
      }
    }

    /// <summary>
    /// Creates the text (WHERE ...) to retrieve a specific item from the database.
    /// </summary>
    /// <param name="command">Command that receives the parameters</param>
    /// <param name="cInfo">ColumnInfo wether to lookup</param>
    /// <param name="value">Value to search for</param>
    /// <returns>WHERE with parameter strings</returns>
    protected virtual string AddFilter(IDbCommand command, ColumnInfo cInfo, object value, bool caseInsensitiveLookup)
    {
      // A null key is matched with IS NULL and adds no parameter, which is why ProcessInput falls
      // back from the IN form when one is present.
      if (value == null || value is DBNull) {
        return string.Format("{0} IS NULL", Helper.QuotedIdentifier(cInfo.ColumnName));
      }

      // For case-insensitive string keys the value is the lowercased text from ReadLookupKey,
      // compared with LIKE instead of =.
      if (caseInsensitiveLookup && Type.GetTypeCode(cInfo.RecordType) == TypeCode.String) {
        return string.Format("{0} LIKE {1}", Helper.QuotedIdentifier(cInfo.ColumnName), AddParameter(command, cInfo.DtsDataType, value));
      }

      return string.Format("{0}={1}", Helper.QuotedIdentifier(cInfo.ColumnName), AddParameter(command, cInfo.DtsDataType, value));
    }

    /// <summary>
    /// Derived classes return true to let single-column batches use col IN (...) instead of OR
    /// groups.
    /// </summary>
    protected virtual bool UseInOperatorIfPossible
    {
      get { return false; }
    }

    protected virtual string AddParameter(IDbCommand cmd,  DataType type, object value)
    {
      IDbDataParameter p = cmd.CreateParameter();
      p.ParameterName = GetNewParameterName(cmd);
      p.DbType = SsisHelper.ToDbType(type);
      p.Value = value;
      cmd.Parameters.Add(p);
      return p.ParameterName;
    }

    protected virtual string GetNewParameterName(IDbCommand cmd)
    {
      return GetNewParameterName(cmd.Parameters.Count);
    }

    /// <summary>
    /// Both AddParameter and the IN list in ProcessInput name parameters through this method, so an
    /// override changes both in step.
    /// </summary>
    protected virtual string GetNewParameterName(int index)
    {
      return string.Format("@param{0}", index);
    }
    
    /// <summary>
    /// Opens a connection if none is held, reads the schema and caches the ColumnName of each
    /// schema row; later calls return the same array until ReinitializeMetaData clears it.
    /// </summary>
    protected string[] GetSourceColumns()
    {
      if (sourceColumns == null) {
        if (connection == null) {
          AcquireConnections(null);
        }

        this.AcquireSchemaTable(SchemaQuery, true);
        
        sourceColumns = new string[schema.Rows.Count];
        
        for (int i = 0; i < schema.Rows.Count; i++) {
          sourceColumns[i] = (string)schema.Rows[i][SchemaTableColumn.ColumnName];
        }
      }

      return sourceColumns;
    }
    #endregion
    #region Validation

    /// <summary>
    /// Checks specified ColumnInfo toward. 
    /// </summary>
    /// <returns>True if result is OK; false if result is inconsistent.</returns>
    private bool ValidateInputColumns()
    {
      // Each key column must name a reference column that exists in the lookup table's schema with
      // a type AreCompatibleTypes accepts; the first failure is reported and ends the check.
      int columnInfoIndex = -1;
      string dataTypeName = string.Empty;
      int columnInfoLength = 0;
      int columnInfoPrecision = 0;
      int columnInfoScale = 0;
      int columnInfoLcid = 0;
      DataType columnInfoType = DataType.DT_STR;

      IDTSInput100 input = ComponentMetaData.InputCollection[0];

      foreach (IDTSInputColumn100 inCol in input.InputColumnCollection) {
        string lookCol = inCol.CustomPropertyCollection[LookupStrings.ReferenceColumnProperty].Value as string;
        
        if (string.IsNullOrEmpty(lookCol)) {
          OnError(LookupStrings.UnsetReferenceColumnMessage, inCol.IdentificationString);
          return false;
        }

        this.AcquireSchemaTable(SchemaQuery, true);
        
        columnInfoIndex = SsisHelper.FindColumnRowIndex(lookCol, schema);
        
        if (columnInfoIndex > -1) {
          Helper.GetColumnInfoComponents(out dataTypeName, out columnInfoType, out columnInfoLength,
                                       out columnInfoScale, out columnInfoPrecision, out columnInfoLcid,
                                       schema.Rows[columnInfoIndex]);
          
          if(!AreCompatibleTypes(columnInfoType, inCol.DataType)) {
            OnError(LookupStrings.IncompatibleTypesMessage, inCol.IdentificationString, lookCol, inCol.DataType, columnInfoType);
            return false;
          }
        }
        else {
          OnError(LookupStrings.MissingReferenceColumnMessage, inCol.IdentificationString, lookCol);
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Checks specified ColumnInfo collection toward. 
    /// </summary>
    /// <returns>True if result is OK; false if result is inconsistent.</returns>
    private bool ValidateOutputColumns()
    {
      // Output columns are checked only for a mapped source column that exists in the schema;
      // their data types are not compared here, as SetOutputColumnProperty copied them when the
      // mapping was set.
      int columnInfoIndex = -1;

      IDTSOutput100 output = ComponentMetaData.OutputCollection[0];

      foreach (IDTSOutputColumn100 outCol in output.OutputColumnCollection) {
        string lookCol = outCol.CustomPropertyCollection[LookupStrings.SourceColumnProperty].Value as string;
        
        if (string.IsNullOrEmpty(lookCol)) {
          OnError(LookupStrings.UnmappedOutputColumnMessage, outCol.IdentificationString);
          return false;
        }

        this.AcquireSchemaTable(SchemaQuery, true);
        
        columnInfoIndex = SsisHelper.FindColumnRowIndex(lookCol, schema);
        
        if (columnInfoIndex == -1) {
          OnError(LookupStrings.MissingSourceColumnMessage, outCol.IdentificationString, lookCol);
          return false;
        }
      }

      return true;
    }
    #endregion

    #region Private implementation
    /// <summary>
    /// Key columns come first, then output columns; for example key K with outputs A and B gives
    /// SELECT K,A,B FROM the lookup object. The key columns let ReadLookupValue build a cache key
    /// for each returned row.
    /// </summary>
    private string BuildSQLQuery()
    {
      string columns = Helper.QuotedIdentifier(inputColumnInfo[0].ColumnName);
      
      for (int i = 1; i < inputColumnInfo.Count; i++) {
        columns += "," + Helper.QuotedIdentifier(inputColumnInfo[i].ColumnName);
      }
      
      for (int i = 0; i < outputColumnInfo.Count; i++) {
        columns += "," + Helper.QuotedIdentifier(outputColumnInfo[i].ColumnName);
      }
      
      return string.Format("SELECT {0} FROM {1}", columns, LookupObjectName);
    }

    /// <summary>
    /// Fills keyValues from the buffer, lowercasing string keys when lookup is case-insensitive.
    /// One key column returns its value as it is, null when the column is null. Several columns
    /// return a CompositeKey copy, or null only when every part is null: (5, null) still makes a
    /// key, (null, null) does not.
    /// </summary>
    private object ReadLookupKey(PipelineBuffer currentRecord, object[] keyValues)
    {
      bool IsEveryKeyNULL = true;
      
      for (int i = 0; i < inputColumnInfo.Count; i++) {
        if (CaseInsensitiveLookup && Type.GetTypeCode(inputColumnInfo[i].RecordType) == TypeCode.String) {
          object value = SsisHelper.GetBufferValue(currentRecord, inputColumnInfo[i].InputColumnIndex);
          if (value != null) {
            value = value.ToString().ToLower();
          }
          keyValues[i] = value;
        }
        else {
          keyValues[i] = SsisHelper.GetBufferValue(currentRecord, inputColumnInfo[i].InputColumnIndex);
        }
        if (keyValues[i] != null) {
          IsEveryKeyNULL = false;
        }
      }
      
      if (keyValues.Length > 1) {
        if (!IsEveryKeyNULL) {
          return new CompositeKey(keyValues);
        }
        else {
          return null;
        }
      }
      else {
        return keyValues[0];
      }
    }

    /// <summary>
    /// Must give keys equal to ReadLookupKey's for the same data: the same column order, the same
    /// lowercasing, the same single value versus CompositeKey shape and the same all-null rule. A
    /// returned row whose key is null is not cached.
    /// </summary>
    private object ReadLookupValue(IDataReader reader)
    {
      bool IsEveryColumnNUll;

      if (inputColumnInfo.Count > 1) {
        IsEveryColumnNUll = true;
        object[] keyValues = new object[inputColumnInfo.Count];
        for (int i = 0; i < inputColumnInfo.Count; i++) {
          if (CaseInsensitiveLookup && Type.GetTypeCode(inputColumnInfo[i].RecordType) == TypeCode.String) {
            // ReadValueFromQueryReader picks the getter from the pipeline column's SSIS type, so
            // the key's type follows the pipeline column rather than the provider's own type.
            object value = ReadValueFromQueryReader(reader, inputColumnInfo[i]);
            if (value != null) {
              value = value.ToString().ToLower();
            }
            keyValues[i] = value;
          }
          else {
            keyValues[i] = ReadValueFromQueryReader(reader, inputColumnInfo[i]);
          }
          if (keyValues[i] != null) {
            IsEveryColumnNUll = false;
          }
        }
        if (IsEveryColumnNUll) {
          return null;
        }
        else {
          return new CompositeKey(keyValues);
        }
      }
      else {
        object key = ReadValueFromQueryReader(reader, inputColumnInfo[0]);
        if (key != null)  {
          if (CaseInsensitiveLookup && Type.GetTypeCode(inputColumnInfo[0].RecordType) == TypeCode.String) {
            return key.ToString().ToLower();
          }
          return key;
        }
        return null;
      }
    }

    /// <summary>
    /// Cached values are a single object for one output column and an object array for several;
    /// SetOutputColumns unpacks the same shape.
    /// </summary>
    private object ReadOutputValue(IDataReader reader)
    {
      if (outputColumnInfo.Count > 1) {
        object[] outputValues = new object[outputColumnInfo.Count];
        for (int i = 0; i < outputColumnInfo.Count; i++) {
          outputValues[i] = ReadValueFromQueryReader(reader, outputColumnInfo[i]);
        }
        return outputValues;
      }
      else {
        return ReadValueFromQueryReader(reader, outputColumnInfo[0]);
      }
    }

    /// <summary>
    /// Null entries become buffer nulls; other values are assigned to each output column's buffer
    /// position.
    /// </summary>
    private void SetOutputColumns(PipelineBuffer buffer, object outputValue)
    {
      if (outputColumnInfo.Count > 1) {
        object[] outputValues = outputValue as object[];
        for (int i = 0; i < outputColumnInfo.Count; i++) {
          if (outputValues[i] == null) {
            buffer.SetNull(outputColumnInfo[i].InputColumnIndex);
          }
          else {
            buffer[outputColumnInfo[i].InputColumnIndex] = outputValues[i];
          }
        }
      }
      else {
        if (outputValue == null) {
          buffer.SetNull(outputColumnInfo[0].InputColumnIndex);
        }
        else {
          buffer[outputColumnInfo[0].InputColumnIndex] = outputValue;
        }
      }
    }
    /// <summary>
    /// Returns null for a database NULL, otherwise the value from the typed getter that matches the
    /// column's SSIS type. DT_DBTIME yields the TimeOfDay of a DateTime, DT_IMAGE decodes Base64
    /// text into bytes, and any type not listed falls back to GetValue.
    /// </summary>
    protected virtual object ReadValueFromQueryReader(IDataReader reader, ColumnInfo ci)
    {
      if (reader.IsDBNull(reader.GetOrdinal(ci.ColumnName))) {
        return null;
      }

      switch (ci.DtsDataType) {
        case DataType.DT_BOOL          : return reader.GetBoolean (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_UI1           : return reader.GetByte    (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_I2            : return reader.GetInt16   (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_I4            : return reader.GetInt32   (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_I8            : return reader.GetInt64   (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_R4            : return reader.GetFloat   (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_R8            : return reader.GetDouble  (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_CY            : return reader.GetDecimal (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_NUMERIC       : return reader.GetDecimal (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_DECIMAL       : return reader.GetDecimal (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_DBDATE        : return reader.GetDateTime(reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_DBTIME        : return reader.GetDateTime(reader.GetOrdinal(ci.ColumnName)).TimeOfDay;
        case DataType.DT_DBTIMESTAMP   : return reader.GetDateTime(reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_WSTR          :
        case DataType.DT_NTEXT         : return reader.GetString  (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_GUID          : return reader.GetGuid    (reader.GetOrdinal(ci.ColumnName));
        case DataType.DT_IMAGE         : return Convert.FromBase64String(reader.GetString(reader.GetOrdinal(ci.ColumnName)));
        default                        : return reader.GetValue(reader.GetOrdinal(ci.ColumnName));
      }
    }

    /// <summary>
    /// RD_FailComponent and RD_NotUsed report the message and throw, rethrowing innerException when
    /// one is given. RD_RedirectRow writes the message to ErrorDescription if that column was found
    /// and sends the row to the error output, passing inputID as the error code; every caller
    /// passes -1. Other dispositions match no case, so the row is not directed here.
    /// </summary>
    private void AddErrorRow(PipelineBuffer buffer, int errorOutputID, DTSRowDisposition disposition, string errorMessage, int inputID, Exception innerException = null)
    {
      switch (disposition) {
        case DTSRowDisposition.RD_FailComponent:
        case DTSRowDisposition.RD_NotUsed:
          OnError(errorMessage);
          if(innerException != null) {
            throw innerException;
          }
          throw new Exception(errorMessage);
        case DTSRowDisposition.RD_RedirectRow:
          if (errorDescriptionIndex != -1) {
            buffer[errorDescriptionIndex] = errorMessage;
          }
          buffer.DirectErrorRow(errorOutputID, inputID, -1);
          break;
      }
    }

    /// <summary>
    /// Passed as a delegate to FailoverCall in ProcessInput.
    /// </summary>
    private IDataReader ExecuteReader()
    {
      return selectCommand.ExecuteReader();
    }
    #endregion
    #region Messages
    
    /// <summary>
    /// Values come from the row's key array, so case-insensitive keys appear lowercased. Example:
    /// column Code with value 7 gives The specified lookup by column 'Code' = '7' is ambiguous.,
    /// followed by the sentence naming the table.
    /// </summary>
    private static string BuildAmbigiouslyMessage(string lookupObject, List<ColumnInfo> columnInfo, object[] values)
    {
      string message = null;
      
      if (columnInfo.Count == 1) {
        message = string.Format("The specified lookup by column '{0}' = {1} is ambiguous.", columnInfo[0].ColumnName, values[0] == null ? "NULL" : "'" + values[0].ToString() + "'");
      }
      else {
        string fields = string.Empty;
        
        for (int i = 0; i < columnInfo.Count; i++) {
          ColumnInfo ci = columnInfo[i];
          fields += ci.ColumnName + " = " + (values[i] == null ? "NULL" : "'" + values[i].ToString() + "'");
          if (i < columnInfo.Count - 1) {
            fields += ",";
          }
        }

        message = string.Format("The specified lookup by columns ({0}) is ambiguous.", fields);
      }

      return message + string.Format("The '{0}' table must return at most one row for the specified lookup condition.", lookupObject);
    }
    
    /// <summary>
    /// Several columns are listed as Name = 'value' pairs separated by commas; a null value is
    /// printed as NULL without quotes.
    /// </summary>
    private static string BuildNotFoundMessage(string lookupObject, List<ColumnInfo> columnInfo, object[] values)
    {
      string message = null;
      
      if (columnInfo.Count == 1) {
        message = string.Format("No record found in table '{0}' for lookup by column '{1}' = {2}.", lookupObject, columnInfo[0].ColumnName, values[0] == null ? "NULL" : "'" + values[0].ToString() + "'");
      }
      else {
        string fields = string.Empty;
        
        for (int i = 0; i < columnInfo.Count; i++) {
          ColumnInfo ci = columnInfo[i];
          fields += ci.ColumnName + " = " + (values[i] == null ? "NULL" : "'" + values[i].ToString() + "'");
          if (i < columnInfo.Count - 1) {
            fields += ",";
          }
        }

        message = string.Format("No record found in table '{0}' for lookup by columns ({1}).", lookupObject, fields);
      }
      
      return message;
    }
    #endregion

    #region instance methods
    /// <summary>
    /// Two types count as compatible when both convert to the same buffer type through
    /// ConvertBufferDataTypeToFitManaged; the flag that conversion sets is discarded.
    /// </summary>
    internal static bool AreCompatibleTypes(DataType type1, DataType type2)
    {
      bool dummy = false;

      type1 = PipelineComponent.ConvertBufferDataTypeToFitManaged(type1, ref dummy);
      type2 = PipelineComponent.ConvertBufferDataTypeToFitManaged(type2, ref dummy);
      
      if(type1 != type2) {
        return false;
      }
      
      return true;
    }
    #endregion

    #region Design support
    
    /// <summary>
    /// Returns the names that Helper.GetObjectsNames yields for the current connection.
    /// </summary>
    internal string[] GetLookupTableColumns()
    {
      return Helper.GetObjectsNames(connection);
    }
    
    /// <summary>
    /// Supplies the dropdown values for the ReferenceColumn and SourceColumn properties. It reaches
    /// the live component through the DesignObject custom property and binds connection managers so
    /// the schema can be read, then lists GetSourceColumns; any exception yields an empty list
    /// instead of an error.
    /// </summary>
    private class SourceColumnList : ValueListConverterBase {
      public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
        //Get the underlying IDTSComponentMetaData100 from the context parameter.
        IDTSComponentMetaData100 metaData = DesignerHelpers.GetComponentMetadata(context);

        //Get the design-time interface that is hosting the Data Flow task.
        IDesignerHost designerHost = DesignerHelpers.GetDesignerHost(context);
        string[] sourceColumns = new string[0];

        if (metaData != null) {
          try {
            IDTSCustomProperty100 prop = metaData.CustomPropertyCollection["DesignObject"];
            LookupComponent lookupComponent = (LookupComponent)prop.Value;

            //Get the connections collection
            Microsoft.SqlServer.Dts.Runtime.Connections connections = ((IDtsConnectionService)designerHost.GetService(typeof(IDtsConnectionService))).GetConnections();
            DesignerHelpers.BindConnectionManagers(metaData, connections);

            //Load DataTable with schema
            sourceColumns = lookupComponent.GetSourceColumns();
          }
          catch (Exception) {
          }
        }

        return new StandardValuesCollection(sourceColumns);
      }
    }
    
    #endregion

    #region Nested types

    /// <summary>
    /// These names are the keys under which properties, outputs and the error column are created
    /// and later read, so each one must match at both ends.
    /// </summary>
    internal class LookupStrings {
      public const string LookupObjectProperty = "Lookup Object";
      public const string LookupObjectDescription = "The name of the reference Object.";
      public const string LookupInputName = "Lookup Input";
      public const string MatchOutputName = "Lookup Match Output";
      public const string NoMatchOutputName = "Lookup No Match Output";
      public const string ErrorOutputName = "Lookup Error Output";
      public const string LookupObjectMissingMessage = "Lookup object is not specified.";
      public const string BatchSizeProperty = "BatchSize";
      public const string BatchSizeDescription = "The number of objects in the batch query.";
      public const string CacheSizeProperty = "CacheSize";
      public const string CacheSizeDescription = "The number of cached objects.";
      public const string NoMatchAsErrorProperty = "NoMatchAsError";
      public const string NoMatchAsErrorDescription = "Redirect no matching rows to error output.";
      public const string UseNullsProperty = "UseNullsIfNoMatchFound";
      public const string UseNullsDescription = "Determines whether to set null values or create no lookup relationship between the objects if no matches are found.";
      public const string UseFirstMatchProperty = "UseFirstMatchInMultipleResults";
      public const string UseFirstMatchDescription = "Determines whether to pick the first row if more than one match is found or redirect the input row to the error output with an error message.";
      public const string CaseInsensitiveProperty = "CaseInsensitiveLookup";
      public const string CaseInsensitiveDescription = "Determines whether to use case insensitive comparison in Lookup";
      public const string ErrorDescriptionColumn = "ErrorDescription";
      public const string LookupColumnName = "Lookup Column";
      public const string ReferenceColumnProperty = "ReferenceColumn";
      public const string ReferenceColumnDescription = "Specifies the column in the reference table for lookup condition";
      public const string SourceColumnProperty = "SourceColumn";
      public const string SourceColumnDescription = "Specifies the column in the reference table to copy data from.";
      public const string MissingLookupColumnMessage = "Unable to lacate lookup column '{0}'";
      public const string OutputColumnMismatchMessage = "The output column {0} does not match the source lookup column.\r\nThe latest column has {1}.\r\nUse advanced editor to update output column.";
      public const string MissingReferenceColumnMessage = "The input column {0} references to the column '{1}' that does not exist in the lookup table. It may have been removed or renamed.";
      public const string UnsetReferenceColumnMessage = "For input column {0}, a reference column of the lookup table is not set.";
      public const string IncompatibleTypesMessage = "The input column named {0} and reference key column named '{1}' have incompatible data types: '{2}' and '{3}' respectively.";
      public const string UnmappedOutputColumnMessage = "The output column {0} is not mapped to a source column of the lookup table.";
      public const string MissingSourceColumnMessage = "The output column {0} is mapped to the column '{1}' that does not exist in the lookup table. It may have been removed or renamed.";
    }

    /// <summary>
    /// The Hashtable maps each key to a node in a doubly linked list ordered from most recently
    /// used at head to least recently used at tail. AddEntry and GetValue place the node at head,
    /// and EvictExcess trims from tail.
    /// </summary>
    private class LruCache {
      private Hashtable entries;
      private CacheNode head;
      private CacheNode tail;
      private int capacity;

      public LruCache(int capacity)
      {
        // Capacity must lie within 2..10000.
        if (capacity < 2 || capacity > 10000) {
          throw new ArgumentOutOfRangeException("The 'length' must be > 2 <= 10000");
        }
        this.capacity = capacity;
        entries = new Hashtable(capacity);
      }

      public object GetValue(object key)
      {
        if (key == null) {
          throw new ArgumentNullException("key");
        }
        if (entries.ContainsKey(key)) {
          CacheNode node = (CacheNode)entries[key];
          // A node with no Previous is already the head and stays where it is; otherwise it is
          // unlinked, with tail moved back if it was last, and relinked at head.
          if (node.Previous != null) {
            if (node.Next != null) {
              node.Previous.SetNext(node.Next);
              node.Next.SetPrevious(node.Previous);
            }
            else {
              node.Previous.SetNext(null);
              tail = node.Previous;
            }
            node.SetPrevious(null);
            node.SetNext(head);
            head.SetPrevious(node);
            head = node;
          }
          return node.Value;
        }
        return null;
      }

      public void AddEntry(object key, object value)
      {
        if (key == null) {
          throw new ArgumentNullException("key");
        }
        // Duplicate keys throw, so ProcessInput calls ContainsKey before adding.
        if (entries.ContainsKey(key)) {
          throw new InvalidOperationException("key already exists.");
        }
        CacheNode node = new CacheNode(key, value);
        entries.Add(key, node);
        // The first entry becomes head while tail stays null; the second sets tail to that first
        // node, after which only GetValue and EvictExcess move tail. Example: adding A and then B
        // gives head B and tail A.
        if (head == null) {
          head = node;
          return;
        }
        if (tail == null) {
          tail = head;
        }
        node.SetNext(head);
        head.SetPrevious(node);
        head = node;
      }

      public bool ContainsKey(object key)
      {
        if (key == null) {
          throw new ArgumentNullException("key");
        }
        return entries.ContainsKey(key);
      }

      public void EvictExcess()
      {
        // Removes least recently used entries until Count is at most capacity; because capacity is
        // at least 2, any excess means three or more entries, so tail is already set.
        while (entries.Count > capacity) {
          entries.Remove(tail.Key);
          if (tail.Previous != null) {
            tail.Previous.SetNext(null);
            tail = tail.Previous;
          }
        }
      }

      private class CacheNode {
        private CacheNode previous;
        private CacheNode next;
        private object key;
        private object value;

        public CacheNode(object key, object value)
        {
          if (key == null) {
            throw new ArgumentNullException("key");
          }
          SetKey(key);
          SetValue(value);
        }

        public CacheNode Previous
        {
          get { return previous; }
        }

        public void SetPrevious(CacheNode node)
        {
          previous = node;
        }

        public CacheNode Next
        {
          get { return next; }
        }

        public void SetNext(CacheNode node)
        {
          next = node;
        }

        public object Key
        {
          get { return key; }
        }

        public void SetKey(object newKey)
        {
          key = newKey;
        }

        public object Value
        {
          get { return value; }
        }

        public void SetValue(object newValue)
        {
          value = newValue;
        }
      }
    }

    /// <summary>
    /// Key for several key columns. The array is copied because ProcessInput reuses its Values
    /// array for every row. Equals compares elements pairwise with Equals and treats two nulls as
    /// equal.
    /// </summary>
    private class CompositeKey {

      public CompositeKey(object[] list)
      {
        if (list == null) {
          throw new ArgumentNullException("list");
        }
        Values = new object[list.Length];
        Array.Copy(list, 0, Values, 0, Values.Length);
      }

      public object[] Values { get; private set; }

      public override int GetHashCode()
      {
        return ComputeHash(Values);
      }

      public override bool Equals(object obj)
      {
        CompositeKey other = obj as CompositeKey;
        if (other == null) {
          return false;
        }
        if (other.Values.Length != Values.Length) {
          return false;
        }
        for (int i = 0; i < Values.Length; i++) {
          if (Values[i] == null) {
            if (other.Values[i] != null) {
              return false;
            }
          }
          else if (!Values[i].Equals(other.Values[i])) {
            return false;
          }
        }
        return true;
      }

      private int ComputeHash(object[] items)
      {
        int hash = 17;
        foreach (object item in items) {
          // Example for (1, null), where an Int32 hashes to its own value: 17*23+1 = 392, then
          // 392*23+0 = 9016.
          hash = hash * 23 + (item == null ? 0 : item.GetHashCode());
        }
        return hash;
      }
    }

    #endregion
  }
}
