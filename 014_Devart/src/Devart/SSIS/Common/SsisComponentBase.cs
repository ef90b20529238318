/*
 * Abstract base for SQL Server Integration Services data-flow components, holding the message
 * templates, property names and input/output names the components share, plus retry defaults,
 * transient-error classification, value formatting and substitution of package variables into SQL
 * text. Subclasses supply the component's identity, icons, designer, schema and table-name
 * loading, and identifier quoting and escaping. The two ReplaceVariableTokens overloads differ
 * only in where variables come from, and both render values through the virtual FormatValue. The
 * class declares no instance fields, so its methods share no state and can be called in any order.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Runtime;
using System.Runtime.CompilerServices;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.Common
{
	internal abstract class SsisComponentBase
	{
		/// <summary>
		/// Templates with {0} or {1} placeholders are filled through FormatMessage or
		/// string.Format; the names without placeholders are used as plain labels, property names
		/// or messages.
		/// </summary>
		public const string SourceEditorTitle = "Devart {0} Source Editor";

		public const string ConnectionManagerPrompt = "Please select а {0} connection manager.";

		public const string TestConnectionSucceeded = "Test connection succeeded.";

		public const string DesignObjectName = "DesignObject";

		public const string RetryCountLabel = "Retry Count";

		public const string RetryCountDescription = "Number of retries to call operation.";

		public const string RetryIntervalLabel = "Retry Interval";

		public const string RetryIntervalDescription = "Waiting second before next retry.";

		public const string PasswordProperty = "Password";

		public const string ConnectionStringProperty = "ConnectionString";

		public const string TableNameProperty = "TableName";

		public const string TableNameDescription = "The name of the database object to copy data into.";

		public const string InputName = "input";

		public const string InsertOperationName = "Insert operation";

		public const string ErrorOutputName = "Error Output";

		public const string OperationName = "Operation";

		public const string DestinationOperationName = "Destination operation";

		public const string OutputName = "Output";

		public const string CommandTimeoutProperty = "CommandTimeout";

		public const string CommandTimeoutDescription = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";

		public const string SelectStatementProperty = "SelectStatement";

		public const string SelectStatementDescription = "Specifies the SQL statement used by the component to extract data from {0}.";

		public const string SourceOutputName = "Source Output";

		public const string ErrorDescriptionProperty = "ErrorDescription";

		public const string LookupObjectLabel = "Lookup Object";

		public const string LookupObjectDescription = "The name of the reference Object.";

		public const string KeyFieldsProperty = "KeyFields";

		public const string KeyFieldsDescription = "Specify one or more key fields.";

		public const string LookupFieldsProperty = "LookupFields";

		public const string LookupFieldsDescription = "Specify one or more lookup fields.";

		public const string ConstraintsProperty = "Constraints";

		public const string ConstraintsDescription = "Specify one or more Constraints.";

		public const string NoMatchAsErrorProperty = "NoMatchAsError";

		public const string NoMatchAsErrorDescription = "Redirect no matching rows to error output.";

		public const string LookupInputName = "Lookup Input";

		public const string LookupMatchOutputName = "Lookup Match Output";

		public const string LookupNoMatchOutputName = "Lookup No Match Output";

		public const string LookupErrorOutputName = "Lookup Error Output";

		public const string LookupObjectNotSpecifiedError = "Lookup object is not specified.";

		public const string IncompatibleDataTypeError = "The input column named {0} and external key column named {1} have incompatible data types.";

		public const string NotBrowsableName = "NOTBROWSABLE";

		public const string TestConnectionFailedMessage = "Test connection failed: {0}.";

		public const string PersistedElementTypeError = "Persisted element is not of type {0}.";

		public const string NoUserNameError = "No user name specified.";

		public const string NoPasswordError = "No login password specified.";

		public const string NoSecurityTokenError = "No security token specified.";

		public const string NoServerError = "No Server specified.";

		public const string NoConnectionManagerError = "No ConnectionManager specified.";

		public const string NoTableNameError = "The name of the database object is not specified.";

		public const string ProviderErrorMessage = "An error occurred with the following error message: \"{0}\"";

		public const string ConnectionManagerNotAssignedError = "A connection manager has not been assigned to the {0}.";

		public const string UnsupportedConnectionManagerError = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";

		public const string InputCountError = "The number of inputs is incorrect. There must be exactly {0} inputs.";

		public const string InputColumnCountError = "The number of input columns for {0} cannot be zero.";

		public const string OutputColumnCountError = "The number of output columns for {0} cannot be zero.";

		public const string SchemaRetrievalError = "Failed to get the schema from data source. Detailed error messages are: {0}";

		public const string ExternalColumnMissingError = "The {0} is mapped to an external metadata column that does not exist.";

		public const string ExternalColumnCountError = "The number of external metadata columns for {0} cannot be zero.";

		public const string NoConnectionMetadataError = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";

		public const string UnsupportedColumnTypeError = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";

		public const string DataProcessingError = "An exception has occurred during data processing, the message returned from the provider is:\r\n{0}";

		public const string InitializationError = "An exception has occurred during initialization: {0}";

		public const string LineageIdNotFoundError = "Cannot find the column with LineageID {0} in input buffer.";

		public const string InvalidExternalColumnMappingError = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";

		public const string ConnectionNotOpenError = "Connection must be open.";

		public const string NoSqlStatementError = "The SQL statement is not specified.";

		public const string ColumnMismatchError = "The input column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update input column.";

		public const string InvalidLoaderResultError = "Loader returned invalid number of results.";

		public const string ConnectionNotFoundError = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";

		public const string RuntimeConnectionNotFoundError = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";

		public const string ConnectionAcquireError = "Cannot acquire a {0} connection from the run-time connection manager.";

		public const string ColumnOutOfSyncError = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.";

		public const string MissingDatabaseColumnError = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.";

		public const string NewColumnAddedWarning = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available destination columns if needed.";

		/// <summary>
		/// Four-digit year, month and day, then a 24-hour clock to whole seconds with no fractional
		/// part; FormatValue applies it to every DateTime value.
		/// </summary>
		public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

		/// <summary>
		/// Identity and packaging members that each concrete component must supply; the base class
		/// reads none of them itself.
		/// </summary>
		public abstract string DisplayName();

		public abstract string Description();

		public abstract string CategoryName();

		public abstract string ContactInfo();

		public abstract int ComponentVersion();

		/// <summary>
		/// The virtual defaults give 5 retries with an interval of 1, which
		/// RetryIntervalDescription describes as seconds; a subclass can override either one.
		/// </summary>
		public virtual int DefaultRetryCount()
		{
			return 5;
		}

		public virtual int DefaultRetryInterval()
		{
			return 1;
		}

		/// <summary>
		/// isNew distinguishes a freshly added component from one being reopened, and the designer
		/// receives the package's variables and connections along with the component metadata.
		/// </summary>
		public abstract ComponentDesigner CreateDesigner(System.IServiceProvider serviceProvider, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 metaData, Microsoft.SqlServer.Dts.Runtime.Variables variables, Microsoft.SqlServer.Dts.Runtime.Connections connections, bool isNew);

		/// <summary>
		/// Maps one schema DataRow to an SSIS column definition by filling all six out parameters,
		/// so every override must assign each of them.
		/// </summary>
		public abstract void FillColumnDefinition(out string name, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType, out int length, out int precision, out int scale, out int codePage, DataRow row);

		/// <summary>
		/// The default asks the connection for a command, so a null connection throws
		/// NullReferenceException; a subclass can override this to return a provider-specific
		/// command.
		/// </summary>
		public virtual DbCommand CreateCommand(DbConnection connection)
		{
			return connection.CreateCommand();
		}

		/// <summary>
		/// Each test looks only at the exception passed in, plus the first InnerException in the
		/// InvalidOperationException case; exceptions wrapped any deeper are reported as not
		/// transient.
		/// </summary>
		public virtual bool IsTransientError(System.Exception exception)
		{
			// The message prefix comparison ignores case because the inner message is lowercased
			// first, so "Timeout expired" and "TIMEOUT EXPIRED" both match.
			if (exception is System.InvalidOperationException && exception.InnerException != null && exception.InnerException.Message.ToLower().StartsWith("timeout expired"))
			{
				return true;
			}
			// Among socket failures, only error code 10054 counts as transient, and any other
			// SocketException falls through to false without reaching the TimeoutException test.
			if (exception is System.Net.Sockets.SocketException)
			{
				if (((System.Net.Sockets.SocketException)exception).ErrorCode == 10054)
				{
					return true;
				}
			}
			else if (exception is System.TimeoutException)
			{
				return true;
			}
			return false;
		}

		public virtual string FormatValue(object value, System.TypeCode typeCode)
		{
			// Null and DBNull both become an empty string, not the text "null", so a substituted
			// token disappears from the SQL.
			if (value == null || value == System.DBNull.Value)
			{
				return string.Empty;
			}
			if (typeCode == System.TypeCode.DateTime)
			{
				return System.Convert.ToDateTime(value).ToString(DateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);
			}
			// Values other than dates go through Convert.ToString with the invariant culture,
			// so the decimal separator is always a period.
			return System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// These are thin wrappers over string.Format, so a template with more placeholders than
		/// arguments throws FormatException.
		/// </summary>
		public static string FormatMessage(string format, string arg0)
		{
			return string.Format(format, arg0);
		}

		public static string FormatMessage(string format, string arg0, string arg1)
		{
			return string.Format(format, arg0, arg1);
		}

		public string ReplaceVariableTokens(Microsoft.SqlServer.Dts.Runtime.Wrapper.IDTSVariableDispenser100 dispenser, string text)
		{
			// Each pass replaces one token and scans again from the current position. The loop
			// ends when no complete "<@...>" token is left. A token naming a variable the
			// dispenser does not contain is left as is and the scan moves past it.
			bool done;
			int searchFrom = 0;
			do
			{
				int start = text.IndexOf("<@", searchFrom);
				int end = -1;
				string token = string.Empty;
				string replacement = string.Empty;
				done = true;
				if (start != -1)
				{
					end = text.IndexOf(">", start + 2);
				}
				// A continue in a do-while jumps to the condition, and because done is still true
				// here, the loop ends.
				if (start <= -1 || end <= -1)
				{
					continue;
				}
				// A token counts as quoted only when an apostrophe sits directly before "<@" and
				// directly after ">", and the bounds checks keep the character lookups inside the
				// string.
				bool quoted = start > 0 && text[start - 1] == '\'' && end < text.Length - 1 && text[end + 1] == '\'';
				string variableName;
				if (quoted)
				{
					// The quoted token includes both apostrophes, so they are removed along with
					// the token when it is replaced.
					token = text.Substring(start - 1, end + 1 - (start - 1) + 1);
					// The first three characters are "'<@" and the last two are ">'", which leaves
					// the name; for "'<@User::Id>'" (13 characters) that is Substring(3, 8),
					// giving "User::Id".
					variableName = token.Substring(3, token.Length - 5);
				}
				else
				{
					token = text.Substring(start, end - start + 1);
					// The prefix "<@" and the trailing ">" are removed, so "<@Name>" yields
					// "Name".
					variableName = token.Substring(2, token.Length - 3);
				}
				if (dispenser.Contains(variableName))
				{
					Microsoft.SqlServer.Dts.Runtime.Wrapper.IDTSVariable100 variable = SsisHelper.GetVariable(dispenser, variableName);
					TypeCode typeCode = Microsoft.SqlServer.Dts.Runtime.DtsConvert.TypeCodeFromVarType(variable.DataType);
					// Quotes are restored only for Char, DateTime and String values, so a numeric
					// or boolean variable inside quotes is inserted bare.
					bool quoteValue = quoted && (typeCode == TypeCode.Char || typeCode == TypeCode.DateTime || typeCode == TypeCode.String);
					// Doubling each apostrophe keeps a string value inside a single SQL literal.
					replacement = (quoteValue ? ("'" + FormatValue(variable.Value, typeCode).Replace("'", "''") + "'") : FormatValue(variable.Value, typeCode));
					// string.Replace swaps every occurrence of the same token at once, and because
					// searchFrom is not advanced, text produced by the replacement is scanned
					// again on the next pass.
					text = text.Replace(token, replacement);
					done = false;
				}
				else
				{
					// An unknown variable name is skipped by moving past its "<@", which stops the
					// loop from finding the same token forever.
					searchFrom = start + 2;
					done = false;
				}
			}
			while (!done);
			return text;
		}

		/// <summary>
		/// Same algorithm as the dispenser overload, but the name is checked against the runtime
		/// Variables collection, and Variable.DataType is already a TypeCode, so no conversion step
		/// is needed.
		/// </summary>
		public string ReplaceVariableTokens(Microsoft.SqlServer.Dts.Runtime.Variables variables, string text)
		{
			bool done;
			int searchFrom = 0;
			do
			{
				int start = text.IndexOf("<@", searchFrom);
				int end = -1;
				string token = string.Empty;
				string replacement = string.Empty;
				done = true;
				if (start != -1)
				{
					end = text.IndexOf(">", start + 2);
				}
				if (start <= -1 || end <= -1)
				{
					continue;
				}
				bool quoted = start > 0 && text[start - 1] == '\'' && end < text.Length - 1 && text[end + 1] == '\'';
				string variableName;
				if (quoted)
				{
					token = text.Substring(start - 1, end + 1 - (start - 1) + 1);
					variableName = token.Substring(3, token.Length - 5);
				}
				else
				{
					token = text.Substring(start, end - start + 1);
					variableName = token.Substring(2, token.Length - 3);
				}
				if (variables.Contains(variableName))
				{
					Microsoft.SqlServer.Dts.Runtime.Variable variable = variables[variableName];
					// As in the other overload, only Char, DateTime and String values keep the
					// surrounding apostrophes.
					bool quoteValue = quoted && (variable.DataType == TypeCode.Char || variable.DataType == TypeCode.DateTime || variable.DataType == TypeCode.String);
					replacement = (quoteValue ? ("'" + FormatValue(variable.Value, variable.DataType).Replace("'", "''") + "'") : FormatValue(variable.Value, variable.DataType));
					text = text.Replace(token, replacement);
					done = false;
				}
				else
				{
					// Moving past the unmatched "<@" lets later tokens still be found.
					searchFrom = start + 2;
					done = false;
				}
			}
			while (!done);
			return text;
		}

		/// <summary>
		/// isQuery tells the implementation whether objectName holds a table name or an SQL query
		/// whose result schema is needed.
		/// </summary>
		public abstract DataTable LoadSchemaTable(string objectName, IDbConnection connection, bool isQuery);

		public abstract string[] GetTableNames(IDbConnection connection);

		/// <summary>
		/// Identifier quoting and literal escaping are left to each provider because the syntax
		/// differs between them.
		/// </summary>
		public abstract string QuoteIdentifier(string identifier);

		public abstract string EscapeLiteral(string value);

		public abstract string Caption();

		public abstract Icon SmallIcon();

		public abstract Icon LargeIcon();
	}
}
