/*
 * Implements an abstract lookup transformation for a data flow pipeline. Each input row's key
 * columns are matched against a reference table or view over a database connection, and the
 * matched values are written into the row's output columns. Design-time members create the custom
 * properties, one input and three outputs (match, no match, error), and per-column ReferenceColumn
 * and SourceColumn properties, then check them against a schema read with SELECT * on the lookup
 * object. PreExecute builds column maps, a base SELECT and an LRU cache. ProcessInput then runs
 * one parameterized query per batch of uncached keys, fills the cache, and routes every row of the
 * batch, and PostExecute drops that per-run state.
 */
using Devart.SSIS.Common.Design;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Devart.SSIS.Common
{
	public abstract class LookupComponent : PipelineComponentBase
	{
		/// <summary>
		/// One entry per column of the match output (output 0): the buffer index the looked-up
		/// value is written to and the reference-table column named in its SourceColumn property.
		/// Built in PreExecute, read by BuildLookupQuery, ReadLookupValues and SetLookupValues,
		/// cleared in PostExecute.
		/// </summary>
		private List<ColumnInfo> inputColumnInfo;

		/// <summary>
		/// One entry per used input column: the buffer index holding a key part and the
		/// reference-table column named in its ReferenceColumn property. The list order fixes the
		/// order of key parts in every key array, CompositeKey and WHERE condition.
		/// </summary>
		private List<ColumnInfo> referenceColumnInfo;

		private IDbCommand lookupCommand;

		/// <summary>
		/// Maps a key (a single value or a CompositeKey) to its looked-up values. It lives for one
		/// execution and carries hits across batches and ProcessInput calls.
		/// </summary>
		private LookupComponent.LruCache globalCache;

		/// <summary>
		/// SELECT of key columns followed by value columns; ProcessInput appends a new WHERE clause
		/// to it for each batch.
		/// </summary>
		private string cachedLookupQuery;

		/// <summary>
		/// Column names of the lookup object, kept for the design-time drop-down until
		/// ReinitializeMetaData resets them.
		/// </summary>
		private string[] sourceColumns;

		/// <summary>
		/// Buffer index of the ErrorDescription column, or -1 when the error output is not
		/// attached, in which case AddErrorRow redirects without writing a message.
		/// </summary>
		private int errorOutputColumnIndex = -1;

		/// <summary>
		/// Supplies the initial value of the BatchSize property in ProvideComponentProperties.
		/// </summary>
		protected abstract int DefaultBatchSize
		{
			get;
		}

		/// <summary>
		/// The value goes unchanged into the FROM clause of both SchemaQuery and BuildLookupQuery,
		/// so it must already be written as the target database expects an object name.
		/// </summary>
		private string LookupObjectName
		{
			get
			{
				return Conversions.ToString(this.ComponentMetaData.CustomPropertyCollection["Lookup Object"].Value);
			}
		}

		private bool NoMatchAsError
		{
			get
			{
				return Conversions.ToBoolean(this.ComponentMetaData.CustomPropertyCollection["NoMatchAsError"].Value);
			}
		}

		private bool UseNullsIfNoMatchFound
		{
			get
			{
				return Conversions.ToBoolean(this.ComponentMetaData.CustomPropertyCollection["UseNullsIfNoMatchFound"].Value);
			}
		}

		private bool UseFirstMatchInMultipleResults
		{
			get
			{
				return Conversions.ToBoolean(this.ComponentMetaData.CustomPropertyCollection["UseFirstMatchInMultipleResults"].Value);
			}
		}

		private bool CaseInsensitiveLookup
		{
			get
			{
				return Conversions.ToBoolean(this.ComponentMetaData.CustomPropertyCollection["CaseInsensitiveLookup"].Value);
			}
		}

		/// <summary>
		/// Upper limit on distinct, uncached, non-null keys gathered into one lookup query in
		/// ProcessInput.
		/// </summary>
		private int BatchSize
		{
			get
			{
				return Conversions.ToInteger(this.ComponentMetaData.CustomPropertyCollection["BatchSize"].Value);
			}
		}

		/// <summary>
		/// Passed to the LruCache constructor in PreExecute, which throws unless the value is
		/// between 2 and 10000; the default set below is 2000.
		/// </summary>
		private int CacheSize
		{
			get
			{
				return Conversions.ToInteger(this.ComponentMetaData.CustomPropertyCollection["CacheSize"].Value);
			}
		}

		/// <summary>
		/// Used only to obtain column metadata through AcquireSchemaTable, never to read rows.
		/// </summary>
		private string SchemaQuery
		{
			get
			{
				return string.Format("SELECT * FROM {0}", this.LookupObjectName);
			}
		}

		public override void ProvideComponentProperties()
		{
			// Each property name below must equal the literal read by the matching private getter,
			// since the getters look properties up by name.
			base.ProvideComponentProperties();
			IDTSCustomProperty100 idtscustomProperty = this.ComponentMetaData.CustomPropertyCollection.New();
			idtscustomProperty.Name = "Lookup Object";
			idtscustomProperty.Description = "The name of the reference Object.";
			idtscustomProperty.TypeConverter = typeof(TablesListConverter).AssemblyQualifiedName;
			IDTSCustomProperty100 idtscustomProperty2 = this.ComponentMetaData.CustomPropertyCollection.New();
			idtscustomProperty2.Name = "BatchSize";
			idtscustomProperty2.Description = "The number of objects in the batch query.";
			idtscustomProperty2.Value = this.DefaultBatchSize;
			IDTSCustomProperty100 idtscustomProperty3 = this.ComponentMetaData.CustomPropertyCollection.New();
			idtscustomProperty3.Name = "CacheSize";
			idtscustomProperty3.Description = "The number of cached objects.";
			idtscustomProperty3.Value = 2000;
			IDTSCustomProperty100 idtscustomProperty4 = this.ComponentMetaData.CustomPropertyCollection.New();
			idtscustomProperty4.Name = "NoMatchAsError";
			idtscustomProperty4.Description = "Redirect no matching rows to error output.";
			idtscustomProperty4.Value = false;
			IDTSCustomProperty100 idtscustomProperty5 = this.ComponentMetaData.CustomPropertyCollection.New();
			idtscustomProperty5.Name = "UseFirstMatchInMultipleResults";
			idtscustomProperty5.Description = "Determines whether to pick the first row if more than one match is found or redirect the input row to the error output with an error message.";
			idtscustomProperty5.Value = true;
			IDTSCustomProperty100 idtscustomProperty6 = this.ComponentMetaData.CustomPropertyCollection.New();
			idtscustomProperty6.Name = "UseNullsIfNoMatchFound";
			idtscustomProperty6.Description = "Determines whether to set null values or create no lookup relationship between the objects if no matches are found.";
			idtscustomProperty6.Value = false;

			IDTSCustomProperty100 idtscustomProperty9 = ComponentMetaData.CustomPropertyCollection.New();
			idtscustomProperty9.Name = "CaseInsensitiveLookup";
			idtscustomProperty9.Description = "Determines whether to use case insensitive comparison in Lookup";
			idtscustomProperty9.Value = false;

			// The input starts with RD_FailComponent, so by default an ambiguous match, a no-match
			// reported as error, or a database error stops the component through AddErrorRow until
			// the disposition is changed to redirect.
			IDTSInput100 inputCollection = ComponentMetaData.InputCollection.New();
			inputCollection.Name = "Lookup Input";
			inputCollection.HasSideEffects = true;
			inputCollection.ErrorRowDisposition = DTSRowDisposition.RD_FailComponent;

			// The three outputs are synchronous with the input and share exclusion group 1, so
			// each row goes to one of them via DirectRow or DirectErrorRow. PreExecute and
			// ProcessInput address them by position: 0 match, 1 no match, 2 error.
			IDTSOutput100 lookupMatchOutput = ComponentMetaData.OutputCollection.New();
			lookupMatchOutput.Name = "Lookup Match Output";
			lookupMatchOutput.SynchronousInputID = inputCollection.ID;
			lookupMatchOutput.ExclusionGroup = 1;

			IDTSOutput100 lookupNoMatchOutput = ComponentMetaData.OutputCollection.New();
			lookupNoMatchOutput.Name = "Lookup No Match Output";
			lookupNoMatchOutput.SynchronousInputID = inputCollection.ID;
			lookupNoMatchOutput.ExclusionGroup = 1;

			ComponentMetaData.UsesDispositions = true;

			IDTSOutput100 lookupErrorOutput = ComponentMetaData.OutputCollection.New();
			lookupErrorOutput.Name = "Lookup Error Output";
			lookupErrorOutput.IsErrorOut = true;
			lookupErrorOutput.ExclusionGroup = 1;
			lookupErrorOutput.SynchronousInputID = inputCollection.ID;
			// PreExecute finds this column by name to learn where AddErrorRow writes the message;
			// it holds up to 1024 Unicode characters.
			IDTSOutputColumn100 descriptionColumn = lookupErrorOutput.OutputColumnCollection.New();
			descriptionColumn.Name = "ErrorDescription";
			descriptionColumn.SetDataTypeProperties(DataType.DT_WSTR, 1024, 0, 0, 0);
		}

		public override DTSValidationStatus Validate()
		{
			// Checks run in a fixed order and the first failure decides the result. Wrong input or
			// output counts are reported as corrupt, while missing settings are reported as
			// broken.
			DTSValidationStatus dtsvalidationStatus = base.Validate();
			DTSValidationStatus result;
			if (dtsvalidationStatus != DTSValidationStatus.VS_ISVALID)
			{
				result = dtsvalidationStatus;
			}
			else
			{
				// The first runtime connection must have a connection manager before any other
				// check runs.
				if (this.ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager == null)
				{
					this.OnError("No ConnectionManager specified.");
					result = DTSValidationStatus.VS_ISBROKEN;
				}
				else if (this.ComponentMetaData.InputCollection.Count != 1)
				{
					this.OnError("The number of inputs is incorrect. There must be exactly {0} inputs.", new object[]
					{
						"1"
					});
					result = DTSValidationStatus.VS_ISCORRUPT;
				}
				else if (this.ComponentMetaData.OutputCollection.Count != 3)
				{
					this.OnError("The number of inputs is incorrect. There must be exactly {0} inputs.", new object[]
					{
						"1 or 3"
					});
					result = DTSValidationStatus.VS_ISCORRUPT;
				}
				else
				{
					IDTSCustomProperty100 idtscustomProperty = this.ComponentMetaData.CustomPropertyCollection["Lookup Object"];
					// A null value and an empty string both count as an unset lookup object.
					if (idtscustomProperty.Value == null || Operators.CompareString(Conversions.ToString(idtscustomProperty.Value), "", false) == 0)
					{
						this.OnError("Lookup object is not specified.");
						result = DTSValidationStatus.VS_ISBROKEN;
					}
					else if (this.ComponentMetaData.InputCollection[0].InputColumnCollection.Count == 0)
					{
						this.OnError("The number of input columns for {0} cannot be zero.", new object[]
						{
							this.ComponentMetaData.InputCollection[0].IdentificationString
						});
						result = DTSValidationStatus.VS_ISBROKEN;
					}
					else if (this.ComponentMetaData.OutputCollection[0].OutputColumnCollection.Count == 0)
					{
						this.OnError("The number of output columns for {0} cannot be zero.", new object[]
						{
							this.ComponentMetaData.OutputCollection[0].IdentificationString
						});
						result = DTSValidationStatus.VS_ISBROKEN;
					}
					else
					{
						// The checks that open the lookup object's schema run only when external
						// metadata validation is on; otherwise the base status is returned as is.
						if (this.ComponentMetaData.ValidateExternalMetadata)
						{
							if (!this.ValidateReferenceColumns() || !this.ValidateSourceColumns())
							{
								result = DTSValidationStatus.VS_ISBROKEN;
								return result;
							}
						}
						result = dtsvalidationStatus;
					}
				}
			}
			return result;
		}

		public override void ReinitializeMetaData()
		{
			// Clearing the cached names makes the next GetSourceColumns call read the schema
			// again.
			this.sourceColumns = null;
			this.AcquireSchemaTable(this.SchemaQuery, false);
		}

		public override IDTSInputColumn100 SetUsageType(int inputID, IDTSVirtualInput100 virtualInput, int lineageID, DTSUsageType usageType)
		{
			// Every column whose usage becomes other than ignored gets an empty ReferenceColumn
			// property, which ValidateReferenceColumns reports as an error until a reference
			// column is chosen.
			IDTSInputColumn100 idtsinputColumn = base.SetUsageType(inputID, virtualInput, lineageID, usageType);
			if (usageType != DTSUsageType.UT_IGNORED)
			{
				IDTSCustomProperty100 idtscustomProperty = idtsinputColumn.CustomPropertyCollection.New();
				idtscustomProperty.Name = "ReferenceColumn";
				idtscustomProperty.Description = "Specifies the column in the reference table for lookup condition";
				idtscustomProperty.TypeConverter = typeof(LookupComponent.SourceColumnList).AssemblyQualifiedName;
				idtscustomProperty.Value = "";
			}
			return idtsinputColumn;
		}

		public override IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description)
		{
			// Each new output column gets an empty SourceColumn property; choosing a value goes
			// through SetOutputColumnProperty, which also sets the column's data type.
			IDTSOutputColumn100 idtsoutputColumn = base.InsertOutputColumnAt(outputID, outputColumnIndex, name, description);
			if (idtsoutputColumn != null)
			{
				IDTSCustomProperty100 idtscustomProperty = idtsoutputColumn.CustomPropertyCollection.New();
				idtscustomProperty.Name = "SourceColumn";
				idtscustomProperty.Description = "Specifies the column in the reference table to copy data from.";
				idtscustomProperty.TypeConverter = typeof(LookupComponent.SourceColumnList).AssemblyQualifiedName;
				idtscustomProperty.Value = string.Empty;
			}
			return idtsoutputColumn;
		}

		public override IDTSCustomProperty100 SetOutputColumnProperty(int outputID, int outputColumnID, string propertyName, object propertyValue)
		{
			// When SourceColumn is set, the output column's type, length, precision, scale and
			// code page are copied from that column's schema row, so the output matches what
			// ReadValueFromQueryReader will read. An unknown name throws before the base call
			// stores the value.
			if (Operators.CompareString(propertyName, "SourceColumn", false) == 0)
			{
				string sourceColumnName = Conversions.ToString(propertyValue);
				IDTSOutputColumn100 objectByID = this.ComponentMetaData.OutputCollection.GetObjectByID(outputID).OutputColumnCollection.GetObjectByID(outputColumnID);
				this.AcquireSchemaTable(this.SchemaQuery, true);
				int num = ComponentUtils.FindColumnRowIndex(sourceColumnName, this.schema);
				if (num > -1)
				{
					string text = string.Empty;
					DataType type = DataType.DT_EMPTY;
					int codePage = 0;
					int length = 0;
					int precision = 0;
					int scale = 0;
					Helper.ReadColumnDefinition(out text, out type, out length, out scale, out precision, out codePage, this.schema.Rows[num]);
					objectByID.SetDataTypeProperties(type, length, precision, scale, codePage);
				}
				else
				{
					throw new InvalidOperationException(string.Format("Unable to lacate lookup column '{0}'", sourceColumnName));
				}
			}
			return base.SetOutputColumnProperty(outputID, outputColumnID, propertyName, propertyValue);
		}

		public override void PreExecute()
		{
			// The connection must already be acquired; every later step of the run issues commands
			// on it.
			if (this.connection == null)
			{
				throw new Exception("Connection must be open.");
			}
			IDTSInput100 idtsinput = this.ComponentMetaData.InputCollection[0];
			IDTSOutput100 idtsoutput = this.ComponentMetaData.OutputCollection[0];
			IDTSOutput100 idtsoutput2 = this.ComponentMetaData.OutputCollection[2];
			this.inputColumnInfo = new List<ColumnInfo>(idtsoutput.OutputColumnCollection.Count);
			this.referenceColumnInfo = new List<ColumnInfo>(idtsinput.InputColumnCollection.Count);
			bool flag = false;
			// Synchronous outputs share the input's buffer, so the ErrorDescription column of the
			// error output is located in the input buffer.
			if (idtsoutput2.IsAttached)
			{
				this.errorOutputColumnIndex = this.BufferManager.FindColumnByLineageID(idtsinput.Buffer, idtsoutput2.OutputColumnCollection["ErrorDescription"].LineageID);
			}
			else
			{
				this.errorOutputColumnIndex = -1;
			}
			foreach (IDTSOutputColumn100 idtsoutputColumn in idtsoutput.OutputColumnCollection)
			{
				ColumnInfo columnInfo = new ColumnInfo();
				// Match-output columns are also found in the input buffer; the flag passed to the
				// type conversion is not read afterwards, and RecordType is the managed type used
				// to spot string keys for case-insensitive lookup.
				columnInfo.InputColumnIndex = this.BufferManager.FindColumnByLineageID(idtsinput.Buffer, idtsoutputColumn.LineageID);
				columnInfo.ColumnName = Conversions.ToString(idtsoutputColumn.CustomPropertyCollection["SourceColumn"].Value);
				columnInfo.RecordType = PipelineComponent.BufferTypeToDataRecordType(PipelineComponent.ConvertBufferDataTypeToFitManaged(idtsoutputColumn.DataType, ref flag));
				columnInfo.DtsDataType = idtsoutputColumn.DataType;
				this.inputColumnInfo.Add(columnInfo);
			}
			foreach (IDTSInputColumn100 idtsinputColumn in idtsinput.InputColumnCollection)
			{
				ColumnInfo columnInfo2 = new ColumnInfo();
				columnInfo2.InputColumnIndex = this.BufferManager.FindColumnByLineageID(idtsinput.Buffer, idtsinputColumn.LineageID);
				columnInfo2.ColumnName = Conversions.ToString(idtsinputColumn.CustomPropertyCollection["ReferenceColumn"].Value);
				columnInfo2.RecordType = PipelineComponent.BufferTypeToDataRecordType(PipelineComponent.ConvertBufferDataTypeToFitManaged(idtsinputColumn.DataType, ref flag));
				columnInfo2.DtsDataType = idtsinputColumn.DataType;
				this.referenceColumnInfo.Add(columnInfo2);
			}
			// Both column lists must be filled first, since BuildLookupQuery reads them; the cache
			// constructor throws if CacheSize is out of range.
			this.lookupCommand = this.connection.CreateCommand();
			this.cachedLookupQuery = this.BuildLookupQuery();
			this.globalCache = new LookupComponent.LruCache(this.CacheSize);
		}

		public override void ProcessInput(int inputID, PipelineBuffer buffer)
		{
			// Outputs are addressed by position, relying on the order created in
			// ProvideComponentProperties.
			IDTSOutput100 matchOuput = this.ComponentMetaData.OutputCollection[0];
			IDTSOutput100 noMatchOuput = this.ComponentMetaData.OutputCollection[1];
			IDTSOutput100 errorOutput = this.ComponentMetaData.OutputCollection[2];
			// num is the batch limit, flag2 marks the end of a pass over rows, flag3 marks rows
			// waiting in the current batch, num2 counts keys queued, num3 is the batch's first row
			// and num4 its last row read so far.
			int num = this.BatchSize;
			bool flag2 = false;
			bool flag3 = false;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			// The key array is reused for every row; GetKeyFromBuffer overwrites it, and
			// AddLookupCondition and the error messages read it right after.
			object[] array = new object[this.referenceColumnInfo.Count];
			StringBuilder stringBuilder = new StringBuilder();
			List<object> list = new List<object>();
			// Holds the keys already queued in this batch, so a key repeated within the batch adds
			// one condition only.
			HashSet<object> hashSet = new HashSet<object>();
			// The IN form is used only when a derived class turns it on, there is a single key
			// column and the lookup is case-sensitive.
			bool useInOperatorIfPossible = this.UseInOperatorIfPossible && this.referenceColumnInfo.Count == 1 && !this.CaseInsensitiveLookup;
			try
			{
				object currentKey = null;
				while (!flag2)
				{
					flag2 = !buffer.NextRow();
					// End of buffer with nothing pending ends the call; end of buffer with pending
					// rows falls through to the batch flush below.
					if (flag2 && !flag3)
					{
						break;
					}
					if (!flag2 && num2 < num)
					{
						// A null key (for composite keys, every part null) is never queried or
						// cached, so its row later takes the no-match path.
						currentKey = GetKeyFromBuffer(buffer, array);
						if (currentKey != null && !globalCache.ContainsKey(currentKey) && !hashSet.Contains(currentKey))
						{
							if (useInOperatorIfPossible)
							{
								list.Add(array[0]);
							}
							this.AddLookupCondition(stringBuilder, array);
							hashSet.Add(currentKey);
							num2++;
						}
						flag3 = true;
						// Every row read becomes part of the batch, queried or not, so the routing
						// pass covers rows whose keys were already cached.
						num4 = buffer.CurrentRow;
					}
					else
					{
						// The flush is reached either at end of buffer or when the batch is full;
						// in the full case the row just fetched is not yet queued, and it is read
						// again after the reset below. Example with BatchSize 2 and keys A, A, B,
						// C: rows 0 to 2 form the first batch (A OR B), the fetch of row 3
						// triggers the flush, and row 3 is then queued as a batch of its own.
						buffer.CurrentRow = num3;
						// Keys with more than one returned row in this batch's result, filled only
						// when UseFirstMatchInMultipleResults is false.
						HashSet<object> notUniqueKeys = new HashSet<object>();
						if (stringBuilder.Length > 0)
						{
							// The IN clause replaces the OR text but reuses the parameters
							// AddLookupCondition already added. With one key column and no nulls,
							// each condition added exactly one parameter in list order, so names
							// generated from 0 upward line up with them.
							if (useInOperatorIfPossible && !list.Exists((object key) => key == null || key is DBNull))
							{
								int num5 = 0;
								stringBuilder = new StringBuilder(string.Format("{0} IN ({1})", 
									Helper.QuoteName(this.referenceColumnInfo[0].ColumnName), 
									string.Join(",", 
									list.Select<object, string>((object value) => this.GetNewParameterName(num5++)).ToArray<string>())));
							}
							lookupCommand.CommandText = this.cachedLookupQuery + string.Format(" WHERE {0}", stringBuilder.ToString());
							using (IDataReader dataReader = this.FailoverCall<IDataReader>(new Func<IDataReader>(this.ExecuteLookupReader)))
							{
								while (dataReader.Read())
								{
									// Keys are rebuilt from the result in the same shape and case
									// as GetKeyFromBuffer produces, so that the cache lookups of
									// the routing pass find them.
									currentKey = GetKeyFromReader(dataReader);
									if (currentKey != null)
									{
										// A key already cached when its row arrives has more than
										// one match; it is marked ambiguous unless the first row
										// read is to be kept, and only that first row's values
										// enter the cache.
										if (globalCache.ContainsKey(currentKey) && !this.UseFirstMatchInMultipleResults)
										{
											notUniqueKeys.Add(currentKey);
										}
										if (!globalCache.ContainsKey(currentKey))
										{
											globalCache.Add(currentKey, ReadLookupValues(dataReader));
										}
									}
								}
							}
						}

						// flag2 is reused as the end-of-buffer flag of the routing pass over rows
						// num3 through num4.
						flag2 = false;
						while (!flag2 && buffer.CurrentRow <= num4)
						{
							currentKey = GetKeyFromBuffer(buffer, array);
							if (currentKey != null && notUniqueKeys.Contains(currentKey))
							{
								AddErrorRow(buffer, errorOutput.ID, ComponentMetaData.InputCollection[0].ErrorRowDisposition, LookupObjectDuplicatedKeyErrorMessage(LookupObjectName, this.referenceColumnInfo, array), -1, null);
							}
							else
							{
								bool flag4;
								if (currentKey != null && globalCache.ContainsKey(currentKey))
								{
									SetLookupValues(buffer, globalCache.Get(currentKey));
									flag4 = false;
								}
								else
								{
									flag4 = true;
								}
								// A row without a match is handled in this priority:
								// UseNullsIfNoMatchFound writes nulls to every value column and
								// sends the row to the match output, NoMatchAsError goes through
								// AddErrorRow, and otherwise the row goes to the no-match output.
								if (flag4)
								{
									if (this.UseNullsIfNoMatchFound)
									{
										for (int num6 = 0; num6 < this.inputColumnInfo.Count; num6++)
										{
											buffer.SetNull(this.inputColumnInfo[num6].InputColumnIndex);
										}
										buffer.DirectRow(matchOuput.ID);
									}
									else if (this.NoMatchAsError)
									{
										AddErrorRow(buffer, errorOutput.ID, this.ComponentMetaData.InputCollection[0].ErrorRowDisposition, LookupObjectNoMatchesErrorMessage(LookupObjectName, this.referenceColumnInfo, array), -1, null);
									}
									else
									{
										buffer.DirectRow(noMatchOuput.ID);
									}
								}
								else
								{
									buffer.DirectRow(matchOuput.ID);
								}
							}
							flag2 = !buffer.NextRow();
						}
						// The next batch starts after num4; setting CurrentRow to num4 makes the
						// outer loop's NextRow fetch num4 + 1 again.
						num3 = num4 + 1;
						buffer.CurrentRow = num4;
						num2 = 0;
						flag3 = false;
						// Eviction waits until routing is done, so every key of the batch is still
						// cached while its rows are routed; the cache may exceed its capacity
						// during a batch.
						globalCache.TrimToCapacity();
						hashSet.Clear();
						stringBuilder = new StringBuilder();
						list = new List<object>();
						// Clearing the parameters restarts their numbering, matching the fresh
						// WHERE text and IN value list created above.
						this.lookupCommand.Parameters.Clear();
					}
				}
			}
			catch (DbException ex)
			{
				// Errors for which Helper.IsTransientError(ex) returns true are rethrown. Other database errors
				// are handled as error rows for the current row and every row after it, following the
				// input's error disposition.
				if (!Helper.IsTransientError(ex))
				{
					do
					{
						AddErrorRow(buffer, errorOutput.ID, this.ComponentMetaData.InputCollection[0].ErrorRowDisposition, ex.Message, -1, ex);
					}
					while (buffer.NextRow());
				}
				else
				{
					throw;
				}
			}
			catch (Exception ex2)
			{
				// Any other failure is reported through OnError and then rethrown to the pipeline.
				this.OnError(ex2.Message);
				throw;
			}
		}

		public override void PostExecute()
		{
			// Per-run state is released so that a later PreExecute builds it again; errors while
			// disposing the command are ignored.
			base.PostExecute();
			this.inputColumnInfo = null;
			this.referenceColumnInfo = null;
			this.cachedLookupQuery = null;
			this.globalCache = null;
			try
			{
				if (this.lookupCommand != null)
				{
					this.lookupCommand.Dispose();
					this.lookupCommand = null;
				}
			}
			catch
			{
			}
		}

		protected virtual void AddLookupCondition(StringBuilder where, object[] keyValues)
		{
			// keyValues must hold one value per key column in referenceColumnInfo order.
			if (keyValues.Length != this.referenceColumnInfo.Count)
			{
				throw new ArgumentException("Invalid number of key values.");
			}
			// Parts of one key are joined by AND and keys are joined by OR. With key columns a and
			// b and two keys the text becomes (a=@param0 AND b=@param1) OR (a=@param2 AND
			// b=@param3), with column names quoted by Helper.QuoteName.
			string text = this.AddFilter(this.lookupCommand, this.referenceColumnInfo[0], keyValues[0], this.CaseInsensitiveLookup);
			int num = 1;
			while (num < this.referenceColumnInfo.Count)
			{
				text += string.Format(" AND {0}", this.AddFilter(this.lookupCommand, this.referenceColumnInfo[num], keyValues[num], this.CaseInsensitiveLookup));
				num++;
			}
			if (where.Length == 0)
			{
				where.Append("(" + text + ")");
			}
			else
			{
				where.Append(" OR (" + text + ")");
			}
		}

		protected virtual string AddFilter(IDbCommand command, ColumnInfo cInfo, object value, bool caseInsensitiveLookup)
		{
			// A null part becomes IS NULL and adds no parameter, so parameter numbering skips it.
			if (value == null || value is DBNull)
			{
				return string.Format("{0} IS NULL", Helper.QuoteName(cInfo.ColumnName));
			}
			// For case-insensitive string keys the lowercased value from GetKeyFromBuffer is
			// compared with LIKE instead of equality.
			if (caseInsensitiveLookup && Type.GetTypeCode(cInfo.RecordType) == TypeCode.String)
			{
				return string.Format("{0} LIKE {1}", Helper.QuoteName(cInfo.ColumnName), this.AddParameter(command, cInfo.DtsDataType, value));
			}
			return string.Format("{0}={1}", Helper.QuoteName(cInfo.ColumnName), this.AddParameter(command, cInfo.DtsDataType, value));
		}

		/// <summary>
		/// Off by default; a derived class returning true lets ProcessInput switch single-column
		/// batches to an IN list.
		/// </summary>
		protected virtual bool UseInOperatorIfPossible
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Adds a parameter named from the command's current parameter count, with its DbType
		/// derived from the DTS type, and returns that name for use in the SQL text.
		/// </summary>
		protected virtual string AddParameter(IDbCommand cmd, DataType type, object value)
		{
			IDbDataParameter dbDataParameter = cmd.CreateParameter();
			dbDataParameter.ParameterName = this.GetNewParameterName(cmd);
			dbDataParameter.DbType = ComponentUtils.ToDbType(type);
			dbDataParameter.Value = value;
			cmd.Parameters.Add(dbDataParameter);
			return dbDataParameter.ParameterName;
		}

		protected virtual string GetNewParameterName(IDbCommand cmd)
		{
			// Names depend on the current parameter count, so they are unique within a batch and
			// restart after Parameters.Clear.
			return this.GetNewParameterName(cmd.Parameters.Count);
		}

		/// <summary>
		/// The IN list in ProcessInput builds names through this overload as well, so a derived
		/// class that overrides it changes both paths together.
		/// </summary>
		protected virtual string GetNewParameterName(int index)
		{
			return string.Format("@param{0}", index);
		}

		protected string[] GetSourceColumns()
		{
			// Computed once and then reused; the connection is acquired on demand, which allows
			// calls from design time before any execution.
			if (this.sourceColumns == null)
			{
				if (this.connection == null)
				{
					this.AcquireConnections(null);
				}
				this.AcquireSchemaTable(this.SchemaQuery, true);
				this.sourceColumns = new string[this.schema.Rows.Count];
				for (int num2 = 0; num2 < this.schema.Rows.Count; num2++)
				{
					this.sourceColumns[num2] = (string)this.schema.Rows[num2][SchemaTableColumn.ColumnName];
				}
			}
			return this.sourceColumns;
		}

		private bool ValidateReferenceColumns()
		{
			// For every used input column the reference column must be set, must exist in the
			// lookup object, and must have a type compatible with the input column; the first
			// failure is reported and ends the check.
			int num = -1;
			string text = string.Empty;
			int length = 0;
			int precision = 0;
			int scale = 0;
			int codePage = 0;
			DataType type = DataType.DT_EMPTY;
			foreach (IDTSInputColumn100 idtsinputColumn in this.ComponentMetaData.InputCollection[0].InputColumnCollection)
			{
				object value = idtsinputColumn.CustomPropertyCollection["ReferenceColumn"].Value;
				string text3 = value as string;
				if (string.IsNullOrEmpty(text3))
				{
					this.OnError("For input column {0}, a reference column of the lookup table is not set.", new object[]
					{
						idtsinputColumn.IdentificationString
					});
					return false;
				}
				this.AcquireSchemaTable(this.SchemaQuery, true);
				num = ComponentUtils.FindColumnRowIndex(text3, this.schema);
				if (num <= -1)
				{
					this.OnError("The input column {0} references to the column '{1}' that does not exist in the lookup table. It may have been removed or renamed.", new object[]
					{
						idtsinputColumn.IdentificationString,
						text3
					});
					return false;
				}
				Helper.ReadColumnDefinition(out text, out type, out length, out scale, out precision, out codePage, this.schema.Rows[num]);
				if (!LookupComponent.AreDataTypesCompatible(type, idtsinputColumn.DataType))
				{
					this.OnError("The input column named {0} and reference key column named '{1}' have incompatible data types: '{2}' and '{3}' respectively.", new object[]
					{
						idtsinputColumn.IdentificationString,
						text3,
						idtsinputColumn.DataType,
						type
					});
					return false;
				}
			}
			return true;
		}

		private bool ValidateSourceColumns()
		{
			// Each match-output column must name an existing column of the lookup object; types
			// are not compared here because SetOutputColumnProperty copies them when the mapping
			// is set.
			foreach (IDTSOutputColumn100 idtsoutputColumn in this.ComponentMetaData.OutputCollection[0].OutputColumnCollection)
			{
				object value = idtsoutputColumn.CustomPropertyCollection["SourceColumn"].Value;
				string text = value as string;
				if (string.IsNullOrEmpty(text))
				{
					this.OnError("The output column {0} is not mapped to a source column of the lookup table.", new object[]
					{
						idtsoutputColumn.IdentificationString
					});
					return false;
				}
				this.AcquireSchemaTable(this.SchemaQuery, true);
				if (ComponentUtils.FindColumnRowIndex(text, this.schema) == -1)
				{
					this.OnError("The output column {0} is mapped to the column '{1}' that does not exist in the lookup table. It may have been removed or renamed.", new object[]
					{
						idtsoutputColumn.IdentificationString,
						text
					});
					return false;
				}
			}
			return true;
		}

		private string BuildLookupQuery()
		{
			// Key columns come first and value columns after them, for example SELECT Id,Name,Code
			// FROM the lookup object with each column quoted. ReadValueFromQueryReader finds them
			// by name, and at least one key column is required.
			string text = Helper.QuoteName(this.referenceColumnInfo[0].ColumnName);
			for (int i = 1; i < this.referenceColumnInfo.Count; i++)
			{
				text = text + "," + Helper.QuoteName(this.referenceColumnInfo[i].ColumnName);
			}
			for (int j = 0; j < this.inputColumnInfo.Count; j++)
			{
				text = text + "," + Helper.QuoteName(this.inputColumnInfo[j].ColumnName);
			}
			return string.Format("SELECT {0} FROM {1}", text, this.LookupObjectName);
		}

		private object GetKeyFromBuffer(PipelineBuffer buffer, object[] keyValues)
		{
			// flag stays true only when every key part is null.
			bool flag = true;
			for (int i = 0; i < this.referenceColumnInfo.Count; i++)
			{
				// Case-insensitive string parts are lowercased here so that they equal the keys
				// GetKeyFromReader builds from the result and serve as LIKE parameter values.
				if (this.CaseInsensitiveLookup && Type.GetTypeCode(this.referenceColumnInfo[i].RecordType) == TypeCode.String)
				{
					object value = ComponentUtils.GetColumnValue(buffer, this.referenceColumnInfo[i].InputColumnIndex);
					if (value != null)
					{
						value = value.ToString().ToLower();
					}
					keyValues[i] = value;
				}
				else
				{
					keyValues[i] = ComponentUtils.GetColumnValue(buffer, this.referenceColumnInfo[i].InputColumnIndex);
				}
				if (keyValues[i] != null)
				{
					flag = false;
				}
			}
			// Multi-column keys are wrapped in a CompositeKey, which copies the array, so the
			// caller may keep reusing keyValues; a single-column key is the value itself.
			if (keyValues.Length > 1)
			{
				object result;
				if (flag)
				{
					result = null;
				}
				else
				{
					result = new LookupComponent.CompositeKey(keyValues);
				}
				return result;
			}
			return keyValues[0];
		}

		protected LookupComponent()
		{
		}

		/// <summary>
		/// Passed as a delegate to the base class's FailoverCall in ProcessInput.
		/// </summary>
		private IDataReader ExecuteLookupReader()
		{
			return this.lookupCommand.ExecuteReader();
		}

		private object GetKeyFromReader(IDataReader reader)
		{
			// Mirrors GetKeyFromBuffer on a query result row: the same all-null rule, the same
			// lowercasing and the same CompositeKey shape, so keys from both sides compare equal.
			// Values are read with the getter chosen from the input column's DTS type, since boxed
			// values of different numeric types are never Equal.
			if (this.referenceColumnInfo.Count > 1)
			{
				bool flag = true;
				object[] array = new object[this.referenceColumnInfo.Count];
				for (int i = 0; i < this.referenceColumnInfo.Count; i++)
				{
					ColumnInfo ci = this.referenceColumnInfo[i];
					if (this.CaseInsensitiveLookup && Type.GetTypeCode(ci.RecordType) == TypeCode.String)
					{
						object obj = this.ReadValueFromQueryReader(reader, ci);
						if (obj != null)
						{
							obj = obj.ToString().ToLower();
						}
						array[i] = obj;
					}
					else
					{
						array[i] = this.ReadValueFromQueryReader(reader, ci);
					}
					if (array[i] != null)
					{
						flag = false;
					}
				}
				if (!flag)
				{
					return new LookupComponent.CompositeKey(array);
				}
				return null;
			}
			object value = this.ReadValueFromQueryReader(reader, this.referenceColumnInfo[0]);
			if (value == null)
			{
				return null;
			}
			if (this.CaseInsensitiveLookup && Type.GetTypeCode(this.referenceColumnInfo[0].RecordType) == TypeCode.String)
			{
				return value.ToString().ToLower();
			}
			return value;
		}

		private object ReadLookupValues(IDataReader reader)
		{
			object result;
			// A single value column is stored as the bare value and several as an object[] in
			// inputColumnInfo order; SetLookupValues expects exactly that shape.
			if (this.inputColumnInfo.Count > 1)
			{
				object[] array = new object[this.inputColumnInfo.Count];
				for (int i = 0; i < this.inputColumnInfo.Count; i++)
				{
					array[i] = this.ReadValueFromQueryReader(reader, this.inputColumnInfo[i]);
				}
				result = array;
			}
			else
			{
				result = this.ReadValueFromQueryReader(reader, this.inputColumnInfo[0]);
			}
			return result;
		}

		// Puts data in the specified row.
		private void SetLookupValues(PipelineBuffer buffer, object values)
		{
			// Null values, whether stored for a single column or as array elements, are written
			// with SetNull rather than assigned.
			if (this.inputColumnInfo.Count > 1)
			{
				object[] array = values as object[];
				for (int i = 0; i < this.inputColumnInfo.Count; i++)
				{
					if (array[i] == null)
					{
						buffer.SetNull(this.inputColumnInfo[i].InputColumnIndex);
					}
					else
					{
						buffer[this.inputColumnInfo[i].InputColumnIndex] = array[i];
					}
				}
			}
			else if (values == null)
			{
				buffer.SetNull(this.inputColumnInfo[0].InputColumnIndex);
			}
			else
			{
				buffer[this.inputColumnInfo[0].InputColumnIndex] = values;
			}
		}

		protected virtual object ReadValueFromQueryReader(IDataReader reader, ColumnInfo ci)
		{
			// A database null is returned as null, which callers treat as a null key part or a
			// null lookup value.
			if (reader.IsDBNull(reader.GetOrdinal(ci.ColumnName)))
			{
				return null;
			}
			switch (ci.DtsDataType)
			{
			case DataType.DT_BOOL:
				return reader.GetBoolean(reader.GetOrdinal(ci.ColumnName));
			case DataType.DT_UI1:
				return reader.GetByte(reader.GetOrdinal(ci.ColumnName));
			case DataType.DT_I2:
				return reader.GetInt16(reader.GetOrdinal(ci.ColumnName));
			case DataType.DT_I4:
				return reader.GetInt32(reader.GetOrdinal(ci.ColumnName));
			case DataType.DT_I8:
				return reader.GetInt64(reader.GetOrdinal(ci.ColumnName));
			case DataType.DT_R4:
				return reader.GetFloat(reader.GetOrdinal(ci.ColumnName));
			case DataType.DT_R8:
				return reader.GetDouble(reader.GetOrdinal(ci.ColumnName));
			case DataType.DT_CY:
			case DataType.DT_DECIMAL:
			case DataType.DT_NUMERIC:
				return reader.GetDecimal(reader.GetOrdinal(ci.ColumnName));
			// DT_DBTIME is stored as a TimeSpan taken from the time-of-day part of the value.
			case DataType.DT_DBTIME:
				return reader.GetDateTime(reader.GetOrdinal(ci.ColumnName)).TimeOfDay;
			case DataType.DT_DBDATE:
				return reader.GetDateTime(reader.GetOrdinal(ci.ColumnName));
			case DataType.DT_DBTIMESTAMP:
				return reader.GetDateTime(reader.GetOrdinal(ci.ColumnName));
			case DataType.DT_WSTR:
			case DataType.DT_TEXT:
				return reader.GetString(reader.GetOrdinal(ci.ColumnName));
			case DataType.DT_GUID:
				return reader.GetGuid(reader.GetOrdinal(ci.ColumnName));
			// DT_IMAGE data is expected as a Base64 string from the provider and is decoded to
			// bytes.
			case DataType.DT_IMAGE:
				return Convert.FromBase64String(reader.GetString(reader.GetOrdinal(ci.ColumnName)));
			default:
				return reader.GetValue(reader.GetOrdinal(ci.ColumnName));
			}
		}

		private void AddErrorRow(PipelineBuffer buffer, int errorOutputID, DTSRowDisposition dtsrowDisposition, string message, int errorCode, Exception exception = null)
		{
			// NotUsed and FailComponent report the message and throw, passing the original
			// exception when there is one. RedirectRow writes the message when the error column
			// exists and sends the row to the error output. Any other disposition returns without
			// directing the row.
			switch (dtsrowDisposition)
			{
			case DTSRowDisposition.RD_NotUsed:
			case DTSRowDisposition.RD_FailComponent:
				this.OnError(message);
				if (exception != null)
				{
					throw exception;
				}
				throw new Exception(message);
			case DTSRowDisposition.RD_RedirectRow:
				break;
			default:
				return;
			}
			if (this.errorOutputColumnIndex != -1)
			{
				buffer[this.errorOutputColumnIndex] = message;
			}
			buffer.DirectErrorRow(errorOutputID, errorCode, -1);
		}

		private static string LookupObjectDuplicatedKeyErrorMessage(string sourceTableName, List<ColumnInfo> sourceJoinColumns, object[] keyValues)
		{
			string text;
			// Key values appear as given, so case-insensitive lookups show them lowercased and
			// null parts show as NULL. For one column Code and key x the text begins "The
			// specified lookup by column 'Code' = 'x' is ambiguous.".
			if (sourceJoinColumns.Count == 1)
			{
				text = string.Format("The specified lookup by column '{0}' = {1} is ambiguous.", sourceJoinColumns[0].ColumnName, (keyValues[0] == null) ? "NULL" : ("'" + keyValues[0].ToString() + "'"));
			}
			else
			{
				string text2 = string.Empty;
				for (int num3 = 0; num3 < sourceJoinColumns.Count; num3++)
				{
					text2 += sourceJoinColumns[num3].ColumnName + " = " + ((keyValues[num3] == null) ? "NULL" : ("'" + keyValues[num3].ToString() + "'"));
					if (num3 < sourceJoinColumns.Count - 1)
					{
						text2 += ",";
					}
				}
				text = string.Format("The specified lookup by columns ({0}) is ambiguous.", text2);
			}
			return text + string.Format("The '{0}' table must return at most one row for the specified lookup condition.", sourceTableName);
		}

		private static string LookupObjectNoMatchesErrorMessage(string sourceTableName, List<ColumnInfo> sourceJoinColumns, object[] keyValues)
		{
			string text;
			// Built like the ambiguity message, but names the table first, for example No record
			// found in table 'T' for lookup by column 'Code' = 'x'.
			if (sourceJoinColumns.Count == 1)
			{
				text = string.Format("No record found in table '{0}' for lookup by column '{1}' = {2}.", new object[]
				{
					sourceTableName,
					sourceJoinColumns[0].ColumnName,
					(keyValues[0] == null) ? "NULL" : ("'" + keyValues[0].ToString() + "'")
				});
			}
			else
			{
				string text2 = string.Empty;
				for (int num3 = 0; num3 < sourceJoinColumns.Count; num3++)
				{
					text2 += sourceJoinColumns[num3].ColumnName + " = " + ((keyValues[num3] == null) ? "NULL" : ("'" + keyValues[num3].ToString() + "'"));
					if (num3 < sourceJoinColumns.Count - 1)
					{
						text2 += ",";
					}
				}
				text = string.Format("No record found in table '{0}' for lookup by columns ({1}).", sourceTableName, text2);
			}
			return text;
		}

		internal static bool AreDataTypesCompatible(DataType dtsType1, DataType dtsType2)
		{
			// Both types are first mapped to the type that fits their managed value; they count as
			// compatible only when the mapped types are equal.
			bool flag = false;
			dtsType1 = PipelineComponent.ConvertBufferDataTypeToFitManaged(dtsType1, ref flag);
			dtsType2 = PipelineComponent.ConvertBufferDataTypeToFitManaged(dtsType2, ref flag);
			bool result;
			if (dtsType1 != dtsType2)
			{
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Requires an acquired connection; the list comes from Helper.GetTableNames.
		/// </summary>
		internal string[] GetAvailableTables()
		{
			return Helper.GetTableNames(this.connection);
		}

		/// <summary>
		/// The members above use the same strings as literals, so editing a constant here does not
		/// rename a property, output or message.
		/// </summary>
		internal class LookupConstants
		{
			public const string LookupObjectProperty = "Lookup Object";

			public const string LookupObjectDescription = "The name of the reference Object.";

			public const string LookupInputName = "Lookup Input";

			public const string MatchOutputName = "Lookup Match Output";

			public const string NoMatchOutputName = "Lookup No Match Output";

			public const string ErrorOutputName = "Lookup Error Output";

			public const string LookupObjectNotSpecifiedMessage = "Lookup object is not specified.";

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

			public const string UnableToLocateColumnMessage = "Unable to lacate lookup column '{0}'";

			public const string ColumnMismatchMessage = "The output column {0} does not match the source lookup column.\r\nThe latest column has {1}.\r\nUse advanced editor to update output column.";

			public const string ReferenceColumnMissingMessage = "The input column {0} references to the column '{1}' that does not exist in the lookup table. It may have been removed or renamed.";

			public const string ReferenceColumnNotSetMessage = "For input column {0}, a reference column of the lookup table is not set.";

			public const string IncompatibleTypesMessage = "The input column named {0} and reference key column named '{1}' have incompatible data types: '{2}' and '{3}' respectively.";

			public const string OutputColumnNotMappedMessage = "The output column {0} is not mapped to a source column of the lookup table.";

			public const string OutputColumnMissingMessage = "The output column {0} is mapped to the column '{1}' that does not exist in the lookup table. It may have been removed or renamed.";
		}

		/// <summary>
		/// A Hashtable maps each key to a node in a doubly linked list ordered from head, the most
		/// recently added or read, to tail, the least recent. Add does not enforce capacity; only
		/// TrimToCapacity does.
		/// </summary>
		private class LruCache
		{
			private Hashtable entries;

			private LookupComponent.LruCache.CacheNode head;

			private LookupComponent.LruCache.CacheNode tail;

			private int capacity;

			public LruCache(int capacity)
			{
				// The minimum of 2 ensures that trimming runs only with three or more entries, so
				// the tail being evicted always has a predecessor.
				if (capacity < 2 || capacity > 10000)
				{
					throw new ArgumentOutOfRangeException("The 'length' must be > 2 <= 10000");
				}
				this.capacity = capacity;
				this.entries = new Hashtable(capacity);
			}

			public object Get(object key)
			{
				if (key == null)
				{
					throw new ArgumentNullException("key");
				}
				// A hit moves the node to the head. A miss returns null, but a stored value may
				// itself be null, so callers check ContainsKey first, as ProcessInput does.
				if (this.entries.ContainsKey(key))
				{
					LookupComponent.LruCache.CacheNode node = (LookupComponent.LruCache.CacheNode)this.entries[key];
					if (node.GetPrevious() != null)
					{
						if (node.GetNext() != null)
						{
							node.GetPrevious().SetNext(node.GetNext());
							node.GetNext().SetPrevious(node.GetPrevious());
						}
						else
						{
							node.GetPrevious().SetNext(null);
							this.tail = node.GetPrevious();
						}
						node.SetPrevious(null);
						node.SetNext(this.head);
						this.head.SetPrevious(node);
						this.head = node;
					}
					return node.GetValue();
				}
				return null;
			}

			public void Add(object key, object value)
			{
				if (key == null)
				{
					throw new ArgumentNullException("key");
				}
				// Duplicate keys throw, which is why ProcessInput checks ContainsKey before each
				// Add.
				if (this.entries.ContainsKey(key))
				{
					throw new InvalidOperationException("key already exists.");
				}
				LookupComponent.LruCache.CacheNode node = new LookupComponent.LruCache.CacheNode(key, value);
				this.entries.Add(key, node);
				// tail stays null while there is one entry and is set to the old head when the
				// second entry arrives.
				if (this.head == null)
				{
					this.head = node;
					return;
				}
				if (this.tail == null)
				{
					this.tail = this.head;
				}
				node.SetNext(this.head);
				this.head.SetPrevious(node);
				this.head = node;
			}

			public bool ContainsKey(object key)
			{
				if (key == null)
				{
					throw new ArgumentNullException("key");
				}
				return this.entries.ContainsKey(key);
			}

			public void TrimToCapacity()
			{
				// Removes tail entries until the count is at most capacity. Example with capacity
				// 2 and entries C, B, A from head to tail: A is removed, B becomes the tail, and
				// the loop stops at two entries.
				while (this.entries.Count > this.capacity)
				{
					this.entries.Remove(this.tail.GetKey());
					if (this.tail.GetPrevious() != null)
					{
						this.tail.GetPrevious().SetNext(null);
						this.tail = this.tail.GetPrevious();
					}
				}
			}

			/// <summary>
			/// Holds a key and value plus its neighbours in the list; the key must not be null.
			/// </summary>
			private class CacheNode
			{
				private LookupComponent.LruCache.CacheNode previous;

				private LookupComponent.LruCache.CacheNode next;

				private object key;

				private object value;

				public CacheNode(object key, object value)
				{
					if (key == null)
					{
						throw new ArgumentNullException("key");
					}
					this.SetKey(key);
					this.SetValue(value);
				}

				public LookupComponent.LruCache.CacheNode GetPrevious()
				{
					return this.previous;
				}

				public void SetPrevious(LookupComponent.LruCache.CacheNode node)
				{
					this.previous = node;
				}

				public LookupComponent.LruCache.CacheNode GetNext()
				{
					return this.next;
				}

				public void SetNext(LookupComponent.LruCache.CacheNode node)
				{
					this.next = node;
				}

				public object GetKey()
				{
					return this.key;
				}

				public void SetKey(object key)
				{
					this.key = key;
				}

				public object GetValue()
				{
					return this.value;
				}

				public void SetValue(object value)
				{
					this.value = value;
				}
			}
		}

		/// <summary>
		/// An equality key for multi-column lookups; the constructor copies the given array, so
		/// later changes to it do not affect the key.
		/// </summary>
		private class CompositeKey
		{
			private object[] values;

			public CompositeKey(object[] list)
			{
				if (list == null)
				{
					throw new ArgumentNullException("list");
				}
				this.SetValues(new object[list.Length]);
				Array.Copy(list, 0, this.GetValues(), 0, this.GetValues().Length);
			}

			public object[] GetValues()
			{
				return this.values;
			}

			private void SetValues(object[] values)
			{
				this.values = values;
			}

			public override int GetHashCode()
			{
				return this.ComputeHashCode(this.GetValues());
			}

			public override bool Equals(object obj)
			{
				LookupComponent.CompositeKey other = obj as LookupComponent.CompositeKey;
				if (other == null)
				{
					return false;
				}
				if (other.GetValues().Length != this.GetValues().Length)
				{
					return false;
				}
				// Elements are compared in order; a null equals only a null, and any other element
				// uses its own Equals.
				for (int i = 0; i < this.GetValues().Length; i++)
				{
					if (this.GetValues()[i] == null)
					{
						if (other.GetValues()[i] != null)
						{
							return false;
						}
					}
					else if (!this.GetValues()[i].Equals(other.GetValues()[i]))
					{
						return false;
					}
				}
				return true;
			}

			private int ComputeHashCode(object[] values)
			{
				// Combines element hashes as num * 23 + hash, starting at 17, with null counting
				// as 0. For values (1, null) with hash 1 for the integer: 17 * 23 + 1 = 392, then
				// 392 * 23 + 0 = 9016. Overflow wraps under the default unchecked arithmetic.
				int num = 17;
				foreach (object obj in values)
				{
					num = num * 23 + ((obj != null) ? obj.GetHashCode() : 0);
				}
				return num;
			}
		}

		/// <summary>
		/// Supplies the drop-down list of lookup-object column names for the ReferenceColumn and
		/// SourceColumn properties.
		/// </summary>
		private class SourceColumnList : StandardValuesConverterBase
		{
			public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				IDTSComponentMetaData100 idtscomponentMetaData = DesignServices.GetComponentMetaData(context);
				IDesignerHost idesignerHost = DesignServices.GetDesignerHost(context);
				// Starts empty, so the list stays empty when metadata is missing or any step below
				// throws.
				string[] array = new string[0];
				if (idtscomponentMetaData != null)
				{
					try
					{
						// The component instance is taken from the DesignObject custom property,
						// and the designer's connections are registered before GetSourceColumns
						// may acquire one.
						LookupComponent designerLookupComponent = (LookupComponent)idtscomponentMetaData.CustomPropertyCollection["DesignObject"].Value;
						Connections connections = ((IDtsConnectionService)idesignerHost.GetService(typeof(IDtsConnectionService))).GetConnections();
						DesignServices.SetConnections(idtscomponentMetaData, connections);
						array = designerLookupComponent.GetSourceColumns();
					}
					catch (Exception)
					{
					}
				}
				return new TypeConverter.StandardValuesCollection(array);
			}
		}
	}
}
