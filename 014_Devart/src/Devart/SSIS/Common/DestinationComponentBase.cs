/*
 * Writes each SSIS pipeline buffer into one database table by bulk load, insert, update or delete,
 * and the Operation custom property picks which. ProvideComponentProperties sets up one input and
 * two synchronous outputs. Validate and ReinitializeMetaData keep the input's external columns in
 * step with the table schema that Helper loads. At run time PreExecute maps input columns to
 * buffer indexes and finds key columns, then InitializeCommands builds the command through the
 * provider's command builder; ProcessInput uses that shared state for each buffer and PostExecute
 * releases it. Rows that are written go to output index 1, and when the input's disposition is
 * redirect, failed rows go to error output index 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Devart.SSIS.Common.Design;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.SSIS.Common;

namespace Devart.SSIS.Common
{
	/// <summary>
	/// Provider-specific subclasses supply the factory and the bulk loader. The fields below are
	/// filled in PreExecute and InitializeCommands and cleared in PostExecute, so they only hold
	/// values during one execution.
	/// </summary>
	public abstract class DestinationComponentBase: PipelineComponentBase
	{
		/// <summary>
		/// Created only for the BulkInsert operation, by initializeLoader inside
		/// InitializeCommands.
		/// </summary>
		protected BulkLoader loader = null;
		/// <summary>
		/// Base table name taken from the schema's BaseTableName column, or Table when the schema
		/// gives none. Validation, metadata refresh and InitializeCommands all set it, and
		/// InitializeCommands fills it only if it is still empty.
		/// </summary>
		protected string tableName = string.Empty;
		/// <summary>
		/// Starts as a TableDirect command on Table and is then replaced by the insert, update or
		/// delete command that the builder generates.
		/// </summary>
		protected DbCommand command = null;
		/// <summary>
		/// Buffer index of the error output's ErrorDescription column. It stays -1 when the lookup
		/// fails, and RedirectRow then skips writing the message.
		/// </summary>
		protected int errorDescIdx = -1;
		/// <summary>
		/// One entry per input column, in input-collection order, giving the buffer index, the
		/// target column name, the parameter name and the CLR type.
		/// </summary>
		protected ColumnInfo[] columnsInfo = null;
		/// <summary>
		/// Key columns of output index 1, which receive values read back after an insert. It is
		/// null when that output is not attached or has no columns.
		/// </summary>
		protected ColumnInfo[] keysInfo = null;

		/// <summary>
		/// The TableName property may hold the name of a package variable; if the variable lookup
		/// yields null, the literal property text is used as the table name.
		/// </summary>
		protected string Table {
			get {
				string name = (string)SsisHelper.GetCustomProperty( ComponentMetaData, "TableName" ).Value;
				return SsisHelper.GetVariableValue<string>( name, VariableDispenser ) ?? name;
			}
		}
		protected virtual DestinationOperation Operation
		{
			get { return (DestinationOperation)ComponentMetaData.CustomPropertyCollection["Operation"].Value; }
		}
		protected virtual bool UseTransaction { get { return false; } }
		protected virtual bool UseSingleInsertsIfBulkFailed { get { return true; } }
		protected virtual bool SuppressDuplicateQuotingByCommandBuilder { get { return false; } }

    /// <summary>
    /// Builds the component layout that the rest of the class indexes by position: input 0, error
    /// output at index 0, regular output at index 1.
    /// </summary>
    public override void ProvideComponentProperties()
    {
      // Reset the component.
      base.ProvideComponentProperties();

      // Add component properties.
      var tableName = this.ComponentMetaData.CustomPropertyCollection.New();
      tableName.Name = "TableName";
      tableName.TypeConverter = typeof(TablesListConverter).AssemblyQualifiedName;
      tableName.Description = "The name of the database object to copy data into.";

      IDTSCustomProperty100 operation = this.ComponentMetaData.CustomPropertyCollection.New();
      operation.Name = "Operation";
      operation.TypeConverter = typeof(DestinationOperation).AssemblyQualifiedName;
      operation.Description = "Destination operation";
      // Bulk insert is the default operation for a newly added component.
      operation.Value = DestinationOperation.BulkInsert;

      // Add input and output.
      IDTSInput100 input = this.ComponentMetaData.InputCollection.New();
      input.Name = "input";
      input.HasSideEffects = true;
			// Failing the component is the default; the per-row redirect paths in ProcessInput
			// only run once a user switches this to RD_RedirectRow.
			input.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;
			input.ErrorOrTruncationOperation = "Insert operation";

			// The ExternalMetadataColumns collection of the input must
			// be repopulated each time the 
			// ReinitializeMetaData is called.
			input.ExternalMetadataColumnCollection.IsUsed = true;
      ComponentMetaData.UsesDispositions = true;
      
			// Add the error output, which is synchronous to the input.
      IDTSOutput100 errorOutput = this.ComponentMetaData.OutputCollection.New();
      errorOutput.Name = "Error Output";
			errorOutput.IsErrorOut = true;
			// Both outputs share exclusion group 1 and are synchronous to the input, so each row
			// in the shared buffer is sent to exactly one of them by DirectRow or DirectErrorRow.
			errorOutput.ExclusionGroup = 1;
			errorOutput.SynchronousInputID = input.ID;
			IDTSOutputColumn100 col = errorOutput.OutputColumnCollection.New();
			col.Name = "ErrorDescription";
			// Holds the exception message that RedirectRow writes for a failed row.
			col.SetDataTypeProperties(DataType.DT_WSTR, 1024, 0, 0, 0);

      // Add the success output, which is synchronous to the input. 
      IDTSOutput100 successOutput = this.ComponentMetaData.OutputCollection.New();
      successOutput.Name = "Output";
      successOutput.ExclusionGroup = 1;
			successOutput.SynchronousInputID = this.ComponentMetaData.InputCollection[0].ID;
			// ReinitializeMetaData fills this output's external and output columns with the
			// table's key columns.
			successOutput.ExternalMetadataColumnCollection.IsUsed = true;
		}

		/// <summary>
		/// Runs its checks in a fixed order and returns at the first failure. Layout problems are
		/// reported as corrupt, a missing table name or missing input columns as needing new
		/// metadata, and no external columns as broken.
		/// </summary>
		public override DTSValidationStatus Validate()
		{
			var baseValidateStatus = base.Validate();

			if (baseValidateStatus != DTSValidationStatus.VS_ISVALID) {
				return baseValidateStatus;
			}

			if (ComponentMetaData.InputCollection.Count != 1) {
				ComponentMetaData.FireError( 0,
					ComponentMetaData.Name,
					SsisComponentBase.FormatMessage( "The number of inputs is incorrect. There must be exactly {0} inputs.", "1" ),
					"", 0, out cancel );
				return DTSValidationStatus.VS_ISCORRUPT;
			}

			// Up to two outputs are accepted, the error output and the regular output that
			// ProvideComponentProperties creates.
			if (ComponentMetaData.OutputCollection.Count > 2) {
				ComponentMetaData.FireError( 0, ComponentMetaData.Name, "Should not have any ouput objects.", "", 0, out cancel );
				return DTSValidationStatus.VS_ISCORRUPT;
			}

			IDTSCustomProperty100 prop = this.ComponentMetaData.CustomPropertyCollection["TableName"];
			if (prop.Value == null || ((string)prop.Value).Length == 0) {
				ComponentMetaData.FireError( 0,
					ComponentMetaData.Name,
					"The name of the database object is not specified.",
					"", 0, out cancel );
				return DTSValidationStatus.VS_NEEDSNEWMETADATA;
			}

			if (ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection.Count == 0) {
				ComponentMetaData.FireError( 0,
					ComponentMetaData.Name,
					SsisComponentBase.FormatMessage( "The number of external metadata columns for {0} cannot be zero.", ComponentMetaData.InputCollection[0].IdentificationString ),
					"", 0, out cancel );
				return DTSValidationStatus.VS_ISBROKEN;
			}

			if (ComponentMetaData.InputCollection[0].InputColumnCollection.Count == 0)
			{
				ComponentMetaData.FireError(0,
					ComponentMetaData.Name,
					SsisComponentBase.FormatMessage("The number of input columns for {0} cannot be zero.", ComponentMetaData.InputCollection[0].IdentificationString),
					"", 0, out cancel);
				return DTSValidationStatus.VS_NEEDSNEWMETADATA;
			}

			// The schema is compared only when a connection exists and metadata validation is on,
			// so offline validation checks the layout alone.
			if (this.isConnected && ComponentMetaData.ValidateExternalMetadata)
			{
				baseValidateStatus = ValidateExternalMetadataColumns();
			}

			if( baseValidateStatus != DTSValidationStatus.VS_ISVALID )
				return baseValidateStatus;

			baseValidateStatus = ValidateInputColumns();

			return baseValidateStatus;
		}

		/// <summary>
		/// Rebuilds the input's external columns from the live table schema. Columns that already
		/// exist are matched by name, so their IDs and the input mappings to them survive; the key
		/// columns are copied to output index 1. For example, with external columns {A, B} and
		/// table columns {A, C}, A is reused, C is added, B is removed, and any input column mapped
		/// to B is removed.
		/// </summary>
		public override void ReinitializeMetaData()
		{
			if( !this.isConnected )
			{
				ComponentMetaData.FireError( 0, ComponentMetaData.Name, "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.", "", 0, out cancel );
				// The exception is thrown as well as reported, so the designer sees the refresh
				// fail.
				throw new Exception( "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection." );
			}

			IDTSExternalMetadataColumnCollection100 extCols = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
			IDTSInputColumnCollection100 inCols = ComponentMetaData.InputCollection[0].InputColumnCollection;

			// Dictionary.Add throws if two external columns share a name.
			var extcolsList = new Dictionary<string, IDTSExternalMetadataColumn100>();
			foreach (IDTSExternalMetadataColumn100 extc in extCols)
				extcolsList.Add(extc.Name, extc);

			var inputColsList = new Dictionary<int, int>();
			foreach (IDTSInputColumn100 inc in ComponentMetaData.InputCollection[0].InputColumnCollection)
				inputColsList.Add(inc.ID, inc.ExternalMetadataColumnID);

			// The key output's columns are cleared before the schema is loaded, so a failed load
			// leaves that output empty.
			IDTSExternalMetadataColumnCollection100 outExtCols = ComponentMetaData.OutputCollection[1].ExternalMetadataColumnCollection;
			outExtCols.RemoveAll();
			ComponentMetaData.OutputCollection[1].OutputColumnCollection.RemoveAll();

			DataTable tableSchema = null;
			try {
				tableSchema = Helper.LoadSchemaTable( Table, connection, true );
				tableName = tableSchema.Rows.Count > 0 && tableSchema.Rows[0][SchemaTableColumn.BaseTableName] != DBNull.Value
					? (string)tableSchema.Rows[0][SchemaTableColumn.BaseTableName]
					: Table;
			} catch (Exception ex) {
				ComponentMetaData.FireError( 0, ComponentMetaData.Name, SsisComponentBase.FormatMessage( "Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message ), "", 0, out cancel );
				throw new Exception( SsisComponentBase.FormatMessage( "Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message ), ex );
			}

			string name = string.Empty;
			DataType dataType = DataType.DT_EMPTY;
			int length = 0;
			int scale = 0;
			int precision = 0;
			int codePage = 0;
			IDTSExternalMetadataColumn100 extMetadataCol = null;

			int i = 0;
			var mappedIds = new Hashtable();
			{
				// A new external column is inserted at the schema row's position j, so new columns
				// follow table order.
				for (int j = 0; j < tableSchema.Rows.Count; j++) {
					Helper.FillColumnDefinition( out name, out dataType, out length, out scale, out precision, out codePage, tableSchema.Rows[j] );
					if (extcolsList.ContainsKey( name )) {
						extMetadataCol = extcolsList[name];
						extcolsList.Remove( name );
					} else {
						extMetadataCol = extCols.NewAt( j );
					}

					// Records every external column ID that matches a table column; input columns
					// whose mapping is not in this set are dropped below.
					mappedIds.Add( extMetadataCol.ID, null );

					extMetadataCol.Name = name;
					extMetadataCol.DataType = dataType;
					extMetadataCol.Length = length;
					extMetadataCol.Scale = scale;
					extMetadataCol.Precision = precision;
					extMetadataCol.CodePage = codePage;

					// Key columns get a second external column and a matching output column on
					// output index 1, numbered by i in the order keys appear in the schema.
					if (tableSchema.Rows[j][SchemaTableColumn.IsKey] != null && tableSchema.Rows[j][SchemaTableColumn.IsKey] != DBNull.Value && (bool)tableSchema.Rows[j][SchemaTableColumn.IsKey]) {
						extMetadataCol = outExtCols.NewAt( i++ );
						extMetadataCol.Name = name;
						extMetadataCol.DataType = dataType;
						extMetadataCol.Length = length;
						extMetadataCol.Scale = scale;
						extMetadataCol.Precision = precision;
						extMetadataCol.CodePage = codePage;
						SsisHelper.AddOutputColumn( ComponentMetaData.OutputCollection[1].OutputColumnCollection, extMetadataCol );
					}
				}

				// Whatever is still in the dictionary matched no table column by name.
				if (extcolsList.Count > 0) { // columns are invalid or missing
					foreach (KeyValuePair<string, IDTSExternalMetadataColumn100> p in extcolsList) // remove extra columns
						extCols.RemoveObjectByID( p.Value.ID );
				}

				// This also removes input columns with no external mapping, because their
				// ExternalMetadataColumnID is never in mappedIds.
				foreach (KeyValuePair<int, int> p in inputColsList) // remove extra columns
					if (!mappedIds.ContainsKey( p.Value ))
						inCols.RemoveObjectByID( p.Key );
			}
		}

		/// <summary>
		/// Applies the requested type to the output column without any check.
		/// </summary>
		public override void SetOutputColumnDataTypeProperties( int iOutputID, int iOutputColumnID, DataType eDataType, int iLength, int iPrecision, int iScale, int iCodePage )
		{
			IDTSOutput100 output = this.ComponentMetaData.OutputCollection.GetObjectByID( iOutputID );
			IDTSOutputColumn100 outputColumn = output.OutputColumnCollection.GetObjectByID( iOutputColumnID );
			outputColumn.SetDataTypeProperties( eDataType, iLength, iPrecision, iScale, iCodePage );
		}

		public override IDTSOutputColumn100 InsertOutputColumnAt( int outputID, int outputColumnIndex, string name, string description )
		{
			// This is a synchronous component that should not allow users to add output columns. Users can only remove output columns.
			throw new PipelineComponentHResultException( -1071611889 );
		}

		public override void DeleteOutputColumn( int outputID, int outputColumnID )
		{
			// This is a synchronous component that should not allow users to delete output columns. Users can only remove output columns.
			throw new PipelineComponentHResultException( -1071611889 );
		}

		/// <summary>
		/// Builds columnsInfo and keysInfo from the current metadata and buffer layout, then calls
		/// InitializeCommands, which depends on both. It must run before ProcessInput.
		/// </summary>
		public override void PreExecute()
		{
			if (!isConnected)
				throw new Exception( "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection." );

			var input = ComponentMetaData.InputCollection[0];
			var inCol = input.InputColumnCollection;
			var virCol = input.GetVirtualInput().VirtualInputColumnCollection;
			var extCol = input.ExternalMetadataColumnCollection;

			int colCount = inCol.Count;
			columnsInfo = new ColumnInfo[colCount];
			IDTSExternalMetadataColumn100 extcol = null;

			var output = ComponentMetaData.OutputCollection[0];

			for (int i = 0; i < inCol.Count; i++) {
				try {
					columnsInfo[i] = new ColumnInfo();
					// Synchronous outputs share the input buffer, so every column index, including
					// output columns, is looked up in input.Buffer.
					columnsInfo[i].BufferColumnIndex = base.BufferManager.FindColumnByLineageID( input.Buffer, inCol[i].LineageID );
				} catch (Exception ex) {
					throw new System.InvalidOperationException( SsisComponentBase.FormatMessage( "Cannot find the column with LineageID {0} in input buffer.", inCol[i].LineageID.ToString() ), ex );
				}
				try {
					// The same index is looked up on every pass. A failed lookup is ignored, which
					// leaves errorDescIdx unchanged.
					errorDescIdx = base.BufferManager.FindColumnByLineageID( input.Buffer, output.OutputColumnCollection["ErrorDescription"].LineageID );
				} catch (Exception) {
				}

				extcol = extCol.FindObjectByID( inCol[i].ExternalMetadataColumnID );
				columnsInfo[i].ColumnName = extcol.Name;
				columnsInfo[i].ParameterName = GetParameterName( columnsInfo[i].ColumnName );
				columnsInfo[i].RecordType = SsisHelper.ToClrType( extcol.DataType );
				// If SsisHelper cannot map the SSIS type, the buffer type is first widened to a
				// managed-friendly type and then converted to a record type.
				if (columnsInfo[i].RecordType == null) {
					bool bUsedCodePage = false;
					columnsInfo[i].RecordType = BufferTypeToDataRecordType( ConvertBufferDataTypeToFitManaged( extcol.DataType, ref bUsedCodePage ) );
				}

				IDTSCustomProperty100 iskeyProp = null;
				// Reading a custom property that does not exist throws; the empty catch treats
				// that as "not a key".
				try {
					iskeyProp = extcol.CustomPropertyCollection["iskey"];
				} catch { }
				if (iskeyProp != null && iskeyProp.Value != null && (bool)iskeyProp.Value) {
					columnsInfo[i].PrimaryKey = true;
				}
			}

			output = this.ComponentMetaData.OutputCollection[1];
			// keysInfo is built only when the key output is attached and has columns; otherwise it
			// is null, and both the WithKeys flag and the returning-columns step in
			// InitializeCommands are skipped.
			if (output.IsAttached && output.OutputColumnCollection.Count > 0) {
				extCol = output.ExternalMetadataColumnCollection;
				keysInfo = new ColumnInfo[output.OutputColumnCollection.Count];
				for (int i = 0; i < keysInfo.Length; i++) {
					keysInfo[i] = new ColumnInfo();
					try {
						keysInfo[i].BufferColumnIndex = base.BufferManager.FindColumnByLineageID( input.Buffer, output.OutputColumnCollection[i].LineageID );
					} catch (Exception ex) {
						throw new System.InvalidOperationException( SsisComponentBase.FormatMessage( "Cannot find the column with LineageID {0} in input buffer.", inCol[i].LineageID.ToString() ), ex );
					}

					extcol = extCol.FindObjectByID( output.OutputColumnCollection[i].ExternalMetadataColumnID );
					keysInfo[i].ColumnName = extcol.Name;
					keysInfo[i].ParameterName = GetParameterName( keysInfo[i].ColumnName );
					keysInfo[i].RecordType = SsisHelper.ToClrType( extcol.DataType );
					if (keysInfo[i].RecordType == null)
						keysInfo[i].RecordType = BufferTypeToDataRecordType( extcol.DataType );
					keysInfo[i].PrimaryKey = true;
				}
			} else {
				keysInfo = null;
			}

			try {
				InitializeCommands();
			} catch (Exception ex) {
				ComponentMetaData.FireError( 0, ComponentMetaData.Name, SsisComponentBase.FormatMessage( "An exception has occurred during data processing, the message returned from the provider is:\r\n{0}", ex.Message ), "", 0, out cancel );
				throw new Exception( SsisComponentBase.FormatMessage( "An exception has occurred during data processing, the message returned from the provider is:\r\n{0}", ex.Message ), ex );
			}
		}

		/// <summary>
		/// Spaces become underscores, so "Order Date" gives "Order_Date", which is the name
		/// FindParameter looks up in the command's parameters.
		/// </summary>
		protected virtual string GetParameterName( string columnName )
		{
			if (columnName.IndexOf( ' ' ) >= 0)
				return columnName.Replace( ' ', '_' );
			return columnName;
		}

		/// <summary>
		/// Loads the schema again and marks key columns, then has the provider's command builder
		/// generate the command for Operation. Column lists are passed as semicolon-joined names
		/// with the trailing separator trimmed, so columns A and B give "A;B".
		/// </summary>
		protected virtual void InitializeCommands()
		{
			DataTable tableSchema = null;

			try {
				tableSchema = Helper.LoadSchemaTable( Table, this.connection, true );
				if (String.IsNullOrEmpty( tableName ))
					tableName = tableSchema.Rows.Count > 0 && tableSchema.Rows[0][SchemaTableColumn.BaseTableName] != DBNull.Value
						? (string)tableSchema.Rows[0][SchemaTableColumn.BaseTableName]
						: Table;

				// For update and delete the schema's key flags are added to columnsInfo, and these
				// flags decide the SET and WHERE split. SingleOrDefault throws if two entries
				// share a name, and that is reported as a schema failure.
				if (Operation != DestinationOperation.Insert && Operation != DestinationOperation.BulkInsert) {
					bool isKey;
					foreach (DataRow colRow in tableSchema.Rows) {
						isKey = colRow[SchemaTableColumn.IsKey] != null && colRow[SchemaTableColumn.IsKey] != DBNull.Value ? (bool)colRow[SchemaTableColumn.IsKey] : false;
						if (isKey) {
							var name = (string)colRow[SchemaTableColumn.ColumnName];
							ColumnInfo columnInfo = columnsInfo.SingleOrDefault(ci => ci.ColumnName == name);
							if (columnInfo != null)
								columnInfo.PrimaryKey = true;
						}
					}
				}
			} catch (Exception ex) {
				ComponentMetaData.FireError( 0, ComponentMetaData.Name, SsisComponentBase.FormatMessage( "Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message ), "", 0, out cancel );
				throw new Exception( SsisComponentBase.FormatMessage( "Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message ), ex );
			}

			command = ProviderFactory.CreateCommand();
			command.CommandType = CommandType.TableDirect;
			command.CommandText = Table;
			command.Connection = (DbConnection)connection;

			// These casts require ProviderFactory to return the provider's CommandDataAdapter and
			// SsisCommandBuilder types; any other type throws InvalidCastException.
			var adapter = (CommandDataAdapter)ProviderFactory.CreateDataAdapter();
			adapter.SelectCommand = command;

			var cmdBuilder = (SsisCommandBuilder)ProviderFactory.CreateCommandBuilder();
			cmdBuilder.DataAdapter = adapter;
			cmdBuilder.ConflictOption = ConflictOption.OverwriteChanges;
			// WithKeys is set only when key values are to be read back into the key output.
			if (keysInfo != null && keysInfo.Length > 0)
				cmdBuilder.SetFlags( CommandBuilderFlags.WithKeys );
			cmdBuilder.SetQuoted( true );

			if (Operation == DestinationOperation.Update || Operation == DestinationOperation.Delete) {
				// Set by reflection only if the private field exists on SsisCommandBuilder; if it
				// does not, this step is skipped silently.
				FieldInfo fieldInfo = typeof( SsisCommandBuilder ).GetField( "clearUniqueFieldsforSSISDestinations", BindingFlags.NonPublic | BindingFlags.Instance );
				if (fieldInfo != null) {
					fieldInfo.SetValue( cmdBuilder, true );
				}
			}

			var includedColumns = new StringBuilder();
			var whereColumns = new StringBuilder();

			switch (Operation) {
				case DestinationOperation.Update:
					foreach (ColumnInfo colInfo in columnsInfo) {
						if (!colInfo.PrimaryKey)
							includedColumns.Append( (SuppressDuplicateQuotingByCommandBuilder ? colInfo.ColumnName : Helper.QuoteIdentifier( colInfo.ColumnName )) + ";" );
						else
							whereColumns.Append( (SuppressDuplicateQuotingByCommandBuilder ? colInfo.ColumnName : Helper.QuoteIdentifier( colInfo.ColumnName )) + ";" );
					}

					// Non-key columns go into SET and key columns into WHERE. A table with no key
					// columns in the input gives an empty WHERE list.
					cmdBuilder.SetUpdatableColumns( includedColumns.ToString().TrimEnd( ';' ) );
					cmdBuilder.SetWhereColumns( whereColumns.ToString().TrimEnd( ';' ) );

					try { command = cmdBuilder.GetUpdateCommand( true ); } catch (Exception ex) {
						ComponentMetaData.FireError( 0, ComponentMetaData.Name, SsisComponentBase.FormatMessage( "An exception has occurred during initialization: {0}", ex.Message ), "", 0, out cancel );
						throw new Exception( SsisComponentBase.FormatMessage( "An exception has occurred during initialization: {0}", ex.Message ), ex );
					}
					break;
				case DestinationOperation.Delete:
					// Only key columns take part in a delete; ProcessInput binds just those
					// parameters.
					includedColumns = new StringBuilder();
					foreach (ColumnInfo colInfo in columnsInfo) {
						if (colInfo.PrimaryKey)
							whereColumns.Append( (SuppressDuplicateQuotingByCommandBuilder ? colInfo.ColumnName : Helper.QuoteIdentifier( colInfo.ColumnName )) + ";" );
					}

					cmdBuilder.SetWhereColumns( whereColumns.ToString().TrimEnd( ';' ) );
					try { command = cmdBuilder.GetDeleteCommand( true ); } catch (Exception ex) {
						ComponentMetaData.FireError( 0, ComponentMetaData.Name, SsisComponentBase.FormatMessage( "An exception has occurred during initialization: {0}", ex.Message ), "", 0, out cancel );
						throw new Exception( SsisComponentBase.FormatMessage( "An exception has occurred during initialization: {0}", ex.Message ), ex );
					}
					break;
				case DestinationOperation.BulkInsert:
				case DestinationOperation.Insert:
					foreach (ColumnInfo colInfo in columnsInfo) {
						includedColumns.Append( (SuppressDuplicateQuotingByCommandBuilder ? colInfo.ColumnName : Helper.QuoteIdentifier( colInfo.ColumnName )) + ";" );
					}

					cmdBuilder.SetUpdatableColumns( includedColumns.ToString().TrimEnd( ';' ) );

					// A plain insert with key output columns asks the builder to return those
					// columns, and ExecuteAndReadKeyValues copies them into the buffer.
					if (Operation == DestinationOperation.Insert && keysInfo != null) {
						foreach (ColumnInfo colInfo in keysInfo) {
							whereColumns.Append( (SuppressDuplicateQuotingByCommandBuilder ? colInfo.ColumnName : Helper.QuoteIdentifier( colInfo.ColumnName )) + ";" );
						}
						cmdBuilder.SetReturningColumns( whereColumns.ToString().TrimEnd( ';' ) );
					}

					try { command = cmdBuilder.GetInsertCommand( true ); } catch (Exception ex) {
						ComponentMetaData.FireError( 0, ComponentMetaData.Name, SsisComponentBase.FormatMessage( "An exception has occurred during initialization: {0}", ex.Message ), "", 0, out cancel );
						throw new Exception( SsisComponentBase.FormatMessage( "An exception has occurred during initialization: {0}", ex.Message ), ex );
					}

					if (Operation == DestinationOperation.BulkInsert) {
						// The insert command is still generated for bulk insert, because the
						// single-insert fallback in ProcessBufferUsingSingleInsert uses it.
						loader = initializeLoader();
						cmdBuilder.SetFlags( CommandBuilderFlags.Reset );
					}
					break;
				default:
					throw new InvalidOperationException( string.Format( "Unsupported DestinationAction value '{0}.'", Operation ) );
			}
		}

		/// <summary>
		/// Runs the chosen operation over the rows of one buffer. Written rows are directed to
		/// output index 1. A failed row goes through RedirectRow to output index 0 only if the
		/// error is not transient and the disposition is redirect; otherwise the error is rethrown.
		/// A buffer flagged EndOfRowset is not processed at all.
		/// </summary>
		public override void ProcessInput( int inputID, PipelineBuffer buffer )
		{
			int count = columnsInfo.Length;
			int curRowError = -1;
			IDTSInput100 input = ComponentMetaData.InputCollection[0];
			IDTSOutput100 successOutput = ComponentMetaData.OutputCollection[0];
			IDTSOutput100 errorOutput = ComponentMetaData.OutputCollection[1];

			if (!buffer.EndOfRowset) {
				try {
					switch (Operation) {
						case DestinationOperation.BulkInsert:
							BulkLoad( buffer, input );
							break;
						case DestinationOperation.Insert:
							// The transactional batch path applies only when the subclass enables
							// it and no key values need reading back; otherwise each row is
							// inserted on its own below.
							if (UseTransaction && (keysInfo == null || keysInfo.Length == 0)) {
								try {
									FailoverCall( () => {
										IDbTransaction trans = null;
										// curRowError is -1 on the first call. If the lambda runs
										// again after a failure, the buffer is rewound to row 0
										// and restart lets the loop handle that row before calling
										// NextRow.
										bool restart = curRowError != -1;
										if (restart)
											buffer.CurrentRow = 0;
										try {
											trans = connection.BeginTransaction();
											while (restart || buffer.NextRow()) {
												restart = false;
												curRowError = buffer.CurrentRow;
												for (int i = 0; i < count; i++)
													SetParameterValue( buffer, command, columnsInfo[i] );
												command.ExecuteNonQuery();
											}
											trans.Commit();
										} finally {
											if (trans != null) {
												try {
													trans.Dispose();
												} catch { }
											}
										}
										return 0;
									} );
								} catch (Exception ex) {
									// The batch is abandoned. With redirect on, every row is
									// inserted again one by one from row 0, so the redirect that
									// follows is skipped.
									curRowError = -1;
									if (!Helper.IsTransientError( ex ) && input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow) {
										ProcessBufferUsingSingleInsert( buffer );
									} else {
										throw;
									}
								}

								// After a committed batch, rows 0 through the last row processed
								// are sent to output index 1 in one pass.
								if (curRowError != -1) {
									RedirectRows( buffer, 0, curRowError );
								}
								break;
							}

							while (buffer.NextRow()) {
								try {
									for (int i = 0; i < count; i++)
										SetParameterValue( buffer, command, columnsInfo[i] );

									ExecuteAndReadKeyValues( buffer, command, keysInfo );

									// errorOutput here is output index 1, the regular output that
									// ProvideComponentProperties named "Output".
									buffer.DirectRow( errorOutput.ID );
								} catch (Exception ex) {
									if (!Helper.IsTransientError( ex ) && input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow) {
										RedirectRow( buffer, successOutput.ID, errorDescIdx, ex );
									} else {
										throw;
									}
								}
							}
							break;
						case DestinationOperation.Update:
							while (buffer.NextRow()) {
								try {
									for (int i = 0; i < count; i++)
										SetParameterValue( buffer, command, columnsInfo[i] );

									FailoverCall( () => command.ExecuteNonQuery() );

									buffer.DirectRow( errorOutput.ID );
								} catch (Exception ex) {
									if (!Helper.IsTransientError( ex ) && input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow) {
										RedirectRow( buffer, successOutput.ID, errorDescIdx, ex );
									} else {
										throw;
									}
								}
							}
							break;
						case DestinationOperation.Delete:
							while (buffer.NextRow()) {
								try {
									for (int i = 0; i < count; i++)
										if (columnsInfo[i].PrimaryKey)
											SetParameterValue( buffer, command, columnsInfo[i] );

									FailoverCall( () => command.ExecuteNonQuery() );

									buffer.DirectRow( errorOutput.ID );
								} catch (Exception ex) {
									if (!Helper.IsTransientError( ex ) && input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow) {
										RedirectRow( buffer, successOutput.ID, errorDescIdx, ex );
									} else {
										throw;
									}
								}
							}
							break;
						default:
							throw new InvalidOperationException( string.Format( "Unsupported DestinationAction value '{0}'.", Operation ) );
					}
				} catch (Exception ex) {
					// With RD_IgnoreFailure the exception is swallowed, and the remaining rows of
					// this buffer are neither written nor directed.
					if (input.ErrorRowDisposition != DTSRowDisposition.RD_IgnoreFailure) {
						ComponentMetaData.FireError( 0, ComponentMetaData.Name, SsisComponentBase.FormatMessage( "An exception has occurred during data processing, the message returned from the provider is:\r\n{0}", ex.Message ), "", 0, out cancel );
						throw new Exception( SsisComponentBase.FormatMessage( "An exception has occurred during data processing, the message returned from the provider is:\r\n{0}", ex.Message ), ex );
					}
				}
			}
		}

		/// <summary>
		/// Streams the buffer into the bulk loader inside FailoverCall, then sends the loaded rows
		/// lastRow through curRowError to output index 1. For example, a five-row buffer loaded in
		/// full gives curRowError 4 and redirects rows 0 to 4. A failure can instead fall back to
		/// single inserts.
		/// </summary>
		private void BulkLoad( PipelineBuffer buffer, IDTSInput100 input )
		{
			int curRowError = -1, lastRow = 0;

			try {
				FailoverCall( () => {
					// On a repeated invocation curRowError is no longer -1, so the loop starts at
					// the rewound row 0 without advancing past it.
					bool restart = curRowError != -1;
					loader.Start();
					try {
						while (restart || buffer.NextRow()) {
							restart = false;
							curRowError = buffer.CurrentRow;
							for (int i = 0; i < columnsInfo.Length; i++)
								loader.SetParameterValue( columnsInfo[i].ColumnName, SsisHelper.GetBufferValue( buffer, columnsInfo[i].BufferColumnIndex ) );
							try {
								loader.AddValues();
							} catch (Exception ex) {
								// The base override always rethrows. A subclass can return false
								// to absorb a loader error and move lastRow forward, and then only
								// rows from lastRow on are redirected at the end.
								if (AllowBulkInsertException( buffer, ex, ref lastRow ))
									throw;
							}
						}
						try {
							loader.Flush();
						} catch (Exception ex) {
							if (AllowBulkInsertException( buffer, ex, ref lastRow ))
								throw;
						}
					} catch {
						// The buffer is rewound and the loader drained before rethrowing, so that
						// a retry by FailoverCall, or the single-insert fallback, starts again
						// from row 0. Before that fallback the pending rows are dropped (Start
						// begins afresh) rather than flushed, so none goes in twice.
						buffer.CurrentRow = 0;
						try {
							if (UseSingleInsertsIfBulkFailed && input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow)
								loader.Start();
							else
								loader.Flush();
						} catch { }
						throw;
					}
					return 0;
				} );
			} catch (Exception ex) {
				curRowError = -1;
				// Falls back to single inserts only for non-transient errors with redirect
				// disposition and when the subclass allows it; any other failure goes up to
				// ProcessInput.
				if (UseSingleInsertsIfBulkFailed && !Helper.IsTransientError( ex ) && input.ErrorRowDisposition == DTSRowDisposition.RD_RedirectRow) {
					ProcessBufferUsingSingleInsert( buffer );
				} else {
					throw;
				}
			}

			// curRowError is reset to -1 after a fallback, and ProcessBufferUsingSingleInsert has
			// already directed those rows.
			if (curRowError != -1 && lastRow <= curRowError) {
				RedirectRows( buffer, lastRow, curRowError );
			}
		}

		/// <summary>
		/// Hook for subclasses to absorb loader errors and set the first row to redirect; the base
		/// version treats every loader exception as fatal.
		/// </summary>
		protected virtual bool AllowBulkInsertException( PipelineBuffer buffer, Exception loaderException, ref int nextRowForRedirection )
		{
			return true;
		}

		/// <summary>
		/// Only the first result row is read. Field i is written to the buffer column of
		/// keysInfo[i] by that key's column name, so the returned fields are expected to follow
		/// keysInfo order.
		/// </summary>
		protected virtual void ExecuteAndReadKeyValues( PipelineBuffer buffer, DbCommand command, ColumnInfo[] keysInfo )
		{
			using (IDataReader reader = FailoverCall( () => command.ExecuteReader() ))
				if (reader.Read() && keysInfo != null) {
					for (int i = 0; i < reader.FieldCount; i++)
						buffer[keysInfo[i].BufferColumnIndex] = reader[keysInfo[i].ColumnName];
				}
		}

		/// <summary>
		/// Releases the loader and command and clears the per-run state, so the next PreExecute
		/// rebuilds it; tableName is kept. Dispose errors are swallowed.
		/// </summary>
		public override void PostExecute()
		{
			try {
				if (loader != null) {
					loader.Dispose();
					loader = null;
				}
				if (command != null) {
					command.Dispose();
					command = null;
				}
			} catch { }
		  
			errorDescIdx = -1;
			columnsInfo = null;
			keysInfo = null;
		}

		/// <summary>
		/// Inserts every row of the buffer one at a time from row 0, sending each to output index 1
		/// or, on a non-transient error, to error output index 0. Callers check the redirect
		/// disposition before calling it; transient errors are rethrown.
		/// </summary>
		protected void ProcessBufferUsingSingleInsert( PipelineBuffer buffer )
		{
			int count = columnsInfo.Length, outputid = ComponentMetaData.OutputCollection[1].ID,
				outputidErr = ComponentMetaData.OutputCollection[0].ID;
			buffer.CurrentRow = 0;
			// do-while is used because CurrentRow is set directly to 0, so row 0 is handled before
			// the first NextRow.
			do {
				try {
					for (int i = 0; i < count; i++)
						SetParameterValue( buffer, command, columnsInfo[i] );
					FailoverCall( () => command.ExecuteNonQuery() );
					buffer.DirectRow( outputid );
				} catch (Exception ex) {
					if (!Helper.IsTransientError( ex )) {
						RedirectRow( buffer, outputidErr, errorDescIdx, ex );
					} else {
						throw;
					}
				}
			} while (buffer.NextRow());
		}

		/// <summary>
		/// Sends rows firstRow through lastRow inclusive to output index 1. For example, firstRow 0
		/// and lastRow 2 direct rows 0, 1 and 2, and the loop stops when NextRow reaches row 3.
		/// </summary>
		private void RedirectRows( PipelineBuffer buffer, int firstRow, int lastRow )
		{
			IDTSOutput100 successOutput = ComponentMetaData.OutputCollection[1];
			buffer.CurrentRow = firstRow;
			do {
				buffer.DirectRow( successOutput.ID );
			} while (buffer.NextRow() && buffer.CurrentRow <= lastRow);
		}

		/// <summary>
		/// Supplies the command, the data adapter and the command builder used in
		/// InitializeCommands.
		/// </summary>
		protected abstract DbProviderFactory ProviderFactory { get; }
		/// <summary>
		/// Called only for BulkInsert, once per PreExecute.
		/// </summary>
		protected abstract BulkLoader initializeLoader();

		/// <summary>
		/// Lists tables on the current connection through Helper.
		/// </summary>
		internal string[] GetTableNames()
		{
			return Helper.GetTableNames( connection );
		}

		/// <summary>
		/// Reads the buffer value once and binds it both to the column's value parameter and to any
		/// null-mapping flags the builder generated for it. It is called once per column for each
		/// row, before the command runs.
		/// </summary>
		protected void SetParameterValue( PipelineBuffer buffer, DbCommand cmd, ColumnInfo colInfo )
		{
			object value = SsisHelper.GetBufferValue( buffer, colInfo.BufferColumnIndex );
			// When the builder's WHERE clause uses a null-mapping flag for this column, the flag
			// is set to 1 for a null value, so that the comparison matches NULL, and to 0 otherwise.
			bool isNull = value == null || value == DBNull.Value;
			// Looks up for a parameter corresponding to original value of updated row
			foreach (DbParameter p in cmd.Parameters) {
				if (p.SourceColumn == colInfo.ColumnName && p.SourceVersion == DataRowVersion.Original && p.SourceColumnNullMapping) {
					p.Value = isNull ? 1 : 0;
				}
			}
			FindParameter( cmd, colInfo ).Value = value;
		}

		/// <summary>
		/// Looks the parameter up by the name that GetParameterName produced; subclasses can
		/// override this when their parameters are named another way.
		/// </summary>
		protected virtual DbParameter FindParameter( DbCommand cmd, ColumnInfo colInfo )
		{
			return cmd.Parameters[colInfo.ParameterName];
		}

		/// <summary>
		/// Writes the exception message into ErrorDescription when that column was found, then
		/// sends the row to the given output as an error row with no error code or column.
		/// </summary>
		protected virtual void RedirectRow( PipelineBuffer buffer, int outputId, int errorIndex, Exception ex, bool singleRow = true, int lastRow = -1 )
		{
			if (errorIndex != -1)
				buffer[errorIndex] = ex.Message;
			buffer.DirectErrorRow( outputId, -1, -1 );
		}

		/// <summary>
		/// Compares each external column with the live table schema. A difference or a missing
		/// column is an error that breaks validation if an input column is mapped to it, and only a
		/// warning if none is. Table columns with no external column produce warnings. It returns
		/// valid whenever no mapped column fails.
		/// </summary>
		private DTSValidationStatus ValidateExternalMetadataColumns()
		{
			DataTable tableSchema = null;
			try {
				tableSchema = Helper.LoadSchemaTable( Table, connection, true );
				tableName = tableSchema.Rows.Count > 0 && tableSchema.Rows[0][SchemaTableColumn.BaseTableName] != DBNull.Value
					? (string)tableSchema.Rows[0][SchemaTableColumn.BaseTableName]
					: Table;
			} catch (Exception ex) {
				ComponentMetaData.FireError( 0, ComponentMetaData.Name, SsisComponentBase.FormatMessage( "Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message ), "", 0, out cancel );
				// A schema load failure asks for new metadata rather than marking the component
				// broken.
				return DTSValidationStatus.VS_NEEDSNEWMETADATA;
			}

			int rowIndex = -1;
			string name = string.Empty;
			int codePage = 0;
			int length = 0;
			int precision = 0;
			int scale = 0;
			DataType dataType = DataType.DT_EMPTY;
			string differences = string.Empty;
			bool isMapped = false;
			// One flag per schema row, set when some external column matches that row, so the loop
			// below can report columns added to the table.
			bool[] matchedRows = new bool[tableSchema.Rows.Count];
			IDTSExternalMetadataColumnCollection100 extCols = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
			IDTSInputColumnCollection100 inCols = ComponentMetaData.InputCollection[0].InputColumnCollection;

			var mappedIds = new Hashtable( inCols.Count );
			for (int i = 0; i < inCols.Count; i++)
				mappedIds[inCols[i].ExternalMetadataColumnID] = null;

			for (int i = 0; i < extCols.Count; i++) {
				rowIndex = SsisHelper.FindColumnRowIndex( extCols[i].Name, tableSchema );
				isMapped = mappedIds.ContainsKey( extCols[i].ID );
				if (rowIndex > -1) {
					Helper.FillColumnDefinition( out name, out dataType, out length, out scale, out precision, out codePage, tableSchema.Rows[rowIndex] );
					// GetExternalColumnDifferences returns false on a mismatch and puts the
					// description in differences for the message.
					if (!SsisHelper.GetExternalColumnDifferences( extCols[i], dataType, length, scale, precision, codePage, out differences, false )) {
						string message = SsisComponentBase.FormatMessage( "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.", extCols[i].IdentificationString, differences );
						if (isMapped) {
							ComponentMetaData.FireError( 0, ComponentMetaData.Name, message, "", 0, out cancel );
							return DTSValidationStatus.VS_ISBROKEN;
						}
						ComponentMetaData.FireWarning( 0, ComponentMetaData.Name, message, "", 0 );
					}
					matchedRows[rowIndex] = true;
				} else {
					string message = SsisComponentBase.FormatMessage( "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.", extCols[i].IdentificationString );
					if (isMapped) {
						ComponentMetaData.FireError( 0, ComponentMetaData.Name, message, "", 0, out cancel );
						return DTSValidationStatus.VS_ISBROKEN;
					}
					ComponentMetaData.FireWarning( 0, ComponentMetaData.Name, message, "", 0 );
				}
			}

			for (int i = 0; i < matchedRows.Length; i++) {
				if (!matchedRows[i])
					ComponentMetaData.FireWarning( 0, ComponentMetaData.Name, SsisComponentBase.FormatMessage( "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available destination columns if needed.", (string)tableSchema.Rows[i][SchemaTableColumn.ColumnName] ), "", 0 );
			}

			return DTSValidationStatus.VS_ISVALID;
		}

		/// <summary>
		/// Checks that every input column still maps to an existing external column. FindObjectByID
		/// signals a missing ID with a COMException, and that is reported as needing new metadata.
		/// </summary>
		private DTSValidationStatus ValidateInputColumns()
		{
			IDTSInputColumnCollection100 inCols = ComponentMetaData.InputCollection[0].InputColumnCollection;
			IDTSExternalMetadataColumnCollection100 extCols = ComponentMetaData.InputCollection[0].ExternalMetadataColumnCollection;
			for (int i = 0; i < inCols.Count; i++) {
				try {
					extCols.FindObjectByID( inCols[i].ExternalMetadataColumnID );
				} catch (COMException) {
					ComponentMetaData.FireError( 0, ComponentMetaData.Name, SsisComponentBase.FormatMessage( "The {0} is mapped to an external metadata column that does not exist.", inCols[i].IdentificationString ), "", 0, out cancel );
					return DTSValidationStatus.VS_NEEDSNEWMETADATA;
				}
			}
			return DTSValidationStatus.VS_ISVALID;
		}
	}
}
