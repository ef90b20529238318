/*
 * Common base for SSIS pipeline components. It holds a shared set of labels, property descriptions
 * and message templates, plus abstract hooks each concrete component must supply: editor, schema
 * loading, table names, name quoting, icons and column definitions. It also gives virtual defaults
 * for retries, command creation and value formatting. The retry defaults and IsTransientError give
 * callers a count, an interval and a test for which exceptions merit another attempt. FormatValue
 * turns variable values into invariant-culture text, and both ReplaceVariableTokens overloads use
 * it to substitute <@name> tokens in text with SSIS variable values, one from a variable dispenser
 * and one from a Variables collection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Net.Sockets;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Devart.SSIS.Common.Design;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;

namespace Devart.SSIS.Common
{
  internal abstract class ComponentBase
  {
    public const string EditorTitleFormat = "Devart {0} Source Editor";
    /// <summary>
    /// The {0} and {1} placeholders in this and the other *Format constants are filled through
    /// string.Format, for example through FormatMessage below.
    /// </summary>
    public const string SelectConnectionManagerFormat = "Please select а {0} connection manager.";
    public const string TestConnectionSucceededMessage = "Test connection succeeded.";
    public const string DesignObjectName = "DesignObject";
    public const string RetryCountLabel = "Retry Count";
    public const string RetryCountDescription = "Number of retries to call operation.";
    public const string RetryIntervalLabel = "Retry Interval";
    public const string RetryIntervalDescription = "Waiting second before next retry.";
    public const string PasswordLabel = "Password";
    public const string ConnectionStringName = "ConnectionString";
    public const string TableNameLabel = "TableName";
    public const string TableNameDescription = "The name of the database object to copy data into.";

    public const string InputName = "input";
    public const string InsertOperationName = "Insert operation";
    public const string ErrorOutputName = "Error Output";

    public const string OperationName = "Operation";
    public const string DestinationOperationName = "Destination operation";

    public const string OutputName = "Output";

    public const string CommandTimeoutLabel = "CommandTimeout";
    public const string CommandTimeoutDescription = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";

    public const string SelectStatementLabel = "SelectStatement";
    public const string SelectStatementDescriptionFormat = "Specifies the SQL statement used by the component to extract data from {0}.";

    public const string SourceOutputName = "Source Output";
    public const string ErrorDescriptionLabel = "ErrorDescription";

    public const string LookupObjectLabel = "Lookup Object";
    public const string LookupObjectDescription = "The name of the reference Object.";

    public const string KeyFieldsLabel = "KeyFields";
    public const string KeyFieldsDescription = "Specify one or more key fields.";

    public const string LookupFieldsLabel = "LookupFields";
    public const string LookupFieldsDescription = "Specify one or more lookup fields.";

    public const string ConstraintsLabel = "Constraints";
    public const string ConstraintsDescription = "Specify one or more Constraints.";

    public const string NoMatchAsErrorLabel = "NoMatchAsError";
    public const string NoMatchAsErrorDescription = "Redirect no matching rows to error output.";

    public const string LookupInputName = "Lookup Input";
    public const string LookupMatchOutputName = "Lookup Match Output";
    public const string LookupNoMatchOutputName = "Lookup No Match Output";
    public const string LookupErrorOutputName = "Lookup Error Output";

    public const string LookupObjectNotSpecifiedMessage = "Lookup object is not specified.";

    public const string IncompatibleKeyTypeMessage = "The input column named {0} and external key column named {1} have incompatible data types.";

    public const string NotBrowsableMarker = "NOTBROWSABLE";
    public const string TestConnectionFailedFormat = "Test connection failed: {0}.";
    public const string PersistedElementTypeMismatchFormat = "Persisted element is not of type {0}.";

    public const string NoUserNameMessage = "No user name specified.";
    public const string NoPasswordMessage = "No login password specified.";
    public const string NoSecurityTokenMessage = "No security token specified.";
    public const string NoServerMessage = "No Server specified.";
    public const string NoConnectionManagerMessage = "No ConnectionManager specified.";
    public const string NoTableNameMessage = "The name of the database object is not specified.";

    public const string ProviderErrorFormat = "An error occurred with the following error message: \"{0}\"";

    public const string ConnectionManagerNotAssignedFormat = "A connection manager has not been assigned to the {0}.";
    public const string UnsupportedConnectionManagerFormat = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";

    public const string InvalidInputCountFormat = "The number of inputs is incorrect. There must be exactly {0} inputs.";
    public const string NoInputColumnsFormat = "The number of input columns for {0} cannot be zero.";
    public const string NoOutputColumnsFormat = "The number of output columns for {0} cannot be zero.";
    public const string SchemaRetrievalFailedFormat = "Failed to get the schema from data source. Detailed error messages are: {0}";

    public const string ExternalColumnMissingFormat = "The {0} is mapped to an external metadata column that does not exist.";
    public const string NoExternalMetadataColumnsFormat = "The number of external metadata columns for {0} cannot be zero.";

    public const string NoConnectionMetadataMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
    public const string UnsupportedColumnDataTypeFormat = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";

    //error information
    public const string ProcessingExceptionFormat = "An exception has occurred during data processing, the message returned from the provider is:\r\n{0}";
    public const string InitializationExceptionFormat = "An exception has occurred during initialization: {0}";
    public const string LineageIdNotFoundFormat = "Cannot find the column with LineageID {0} in input buffer.";

    public const string InvalidExternalColumnIdMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
    public const string ConnectionMustBeOpenMessage = "Connection must be open.";
    public const string NoSqlStatementMessage = "The SQL statement is not specified.";
    public const string InputColumnMismatchFormat = "The input column {0} does not match the external column.\r\nThe latest column has {1}.\r\nUse advanced editor to update input column.";
    public const string LoaderInvalidResultCountMessage = "Loader returned invalid number of results.";

    public const string ConnectionNotFoundFormat = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
    public const string RuntimeConnectionNotFoundFormat = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
    public const string RuntimeConnectionAcquireFailedFormat = "Cannot acquire a {0} connection from the run-time connection manager.";

    public const string OutOfSyncColumnFormat = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.";
    public const string DestinationColumnMissingFormat = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.";
    public const string NewColumnAddedFormat = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available destination columns if needed.";

    /// <summary>
    /// FormatValue uses this for DateTime values. It gives a four-digit year, a 24-hour clock and
    /// no fractional seconds or time zone, so the text is the same on every machine locale.
    /// </summary>
    public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

    /// <summary>
    /// None of the abstract members below has a default here, so each concrete component must
    /// supply all of them.
    /// </summary>
    public abstract string EditorCaption { get; }

    public abstract string ComponentName { get; }

    public abstract string ProviderName { get; }

    public abstract string ConnectionTypeName { get; }

    public abstract int ExpectedInputCount { get; }

    public abstract SourceEditorForm CreateEditor(IServiceProvider serviceProvider,
      IDTSComponentMetaData100 dtsComponentMetaData, Variables variables,
      Connections connections, bool designTime);

    /// <summary>
    /// Reads one schema row and returns caption, SSIS data type, length, precision, scale and code
    /// page, all through out parameters.
    /// </summary>
    public abstract void ReadColumnDefinition(out string desCaption, out DataType dataType,
      out int nLength, out int nPrecision, out int nScale, out int nCodePage,
      DataRow row);

    public abstract DataTable LoadTableSchema(string tableName, IDbConnection connection, bool keyInfo);

    public abstract string[] GetTableNames(IDbConnection connection);

    public abstract string QuoteName(string name);

    public abstract string UnquoteName(string name);

    public abstract string ComponentDescription { get; }

    public abstract Icon LargeIcon();

    public abstract Icon SmallIcon();

    /// <summary>
    /// Virtual defaults of five retries and an interval of one. A derived component may override
    /// either value.
    /// </summary>
    public virtual int DefaultRetryCount
    {
      get { return 5; }
    }

    public virtual int DefaultRetryInterval
    {
      get { return 1; }
    }

    /// <summary>
    /// The default just delegates to the connection. Overriding lets a component adjust or replace
    /// the command it uses.
    /// </summary>
    public virtual DbCommand CreateProviderCommand(DbConnection connection)
    {
      return connection.CreateCommand();
    }

    /// <summary>
    /// Three cases count as transient: an InvalidOperationException whose inner exception message
    /// starts with "timeout expired" in any letter case, a SocketException with error code 10054,
    /// and any TimeoutException. Everything else returns false, including a SocketException with a
    /// different code.
    /// </summary>
    public virtual bool IsTransientError(Exception ex)
    {
      // The InnerException null check keeps a bare InvalidOperationException from throwing here.
      // The message is lowered before the comparison, so "Timeout Expired" also matches.
      if (ex is InvalidOperationException && ex.InnerException != null &&
        ex.InnerException.Message.ToLower().StartsWith("timeout expired"))
      {
        return true;
      }

      SocketException socketException = ex as SocketException;
      if (socketException != null)
      {
        if (socketException.ErrorCode == 10054)
        {
          return true;
        }
      }
      else if (ex is TimeoutException)
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Null and DBNull both become an empty string, not the text "null". Every other value is
    /// formatted with the invariant culture, so a double 1.5 yields "1.5" even on a machine that
    /// uses a comma as its decimal separator.
    /// </summary>
    public virtual string FormatValue(object value, TypeCode dataType)
    {
      if (value == null || value == DBNull.Value)
      {
        return string.Empty;
      }
      if (dataType == TypeCode.DateTime)
      {
        // Convert.ToDateTime converts the boxed value first, so a string or DateTime value both
        // end up in DateTimeFormat.
        return Convert.ToDateTime(value).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
      }
      // Other types use Convert.ToString with the invariant culture.
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Thin wrappers over string.Format for the one- and two-argument message templates above.
    /// </summary>
    public static string FormatMessage(string format, string arg)
    {
      return string.Format(format, arg);
    }

    public static string FormatMessage(string format, string arg0, string arg1)
    {
      return string.Format(format, arg0, arg1);
    }

    public string ReplaceVariableTokens(IDTSVariableDispenser100 variableDispenser, string text)
    {
      bool done = false;
      int searchFrom = 0;
      while (!done)
      {
        // searchFrom moves forward only past unknown names; it never moves after a successful
        // replacement.
        int start = text.IndexOf("<@", searchFrom);
        int end = -1;
        string token = string.Empty;
        string replacement = string.Empty;
        // done is set to true here and cleared only when a token is found. The loop therefore
        // exits once no "<@" remains after searchFrom, or once the last "<@" has no closing ">".
        done = true;
        if (start != -1)
        {
          // The closing ">" is the first one after "<@", so a name can never itself contain ">".
          end = text.IndexOf(">", start + 2);
        }
        if (start > -1 && end > -1)
        {
          // A token counts as quoted only when an apostrophe sits directly before "<@" and
          // directly after ">". The bounds checks keep a token at the very start or end of the
          // text from indexing outside it.
          bool quoted = start > 0 && text[start - 1] == '\'' && end < text.Length - 1 && text[end + 1] == '\'';
          string name;
          if (quoted)
          {
            // A quoted token includes the apostrophes. For example, "'<@User::Id>'" has length 13;
            // the name skips the first three characters and the last two, giving "User::Id" (13 -
            // 5 = 8 characters).
            token = text.Substring(start - 1, end - start + 3);
            name = token.Substring(3, token.Length - 5);
          }
          else
          {
            // An unquoted token such as "<@Count>" has length 8; dropping "<@" and ">" leaves
            // "Count" (8 - 3 = 5 characters).
            token = text.Substring(start, end - start + 1);
            name = token.Substring(2, token.Length - 3);
          }

          // An unknown name is left as is, and the scan goes on after it.
          if (variableDispenser.Contains(name))
          {
            IDTSVariable100 variable = ComponentUtils.GetVariable(variableDispenser, name);
            // The dispenser variable reports a numeric var type, which DtsConvert maps to a
            // TypeCode. That lets the same quoting rule and FormatValue be used as in the other
            // overload.
            TypeCode typeCode = DtsConvert.TypeCodeFromVarType((ushort)variable.DataType);
            // Only quoted Char, DateTime and String values keep their apostrophes. Their text is
            // escaped by doubling every apostrophe and wrapped again, so it's becomes 'it''s'. A
            // quoted numeric value loses the apostrophes, so '<@N>' with N = 5 becomes 5, and an
            // unquoted value of any type goes in unescaped.
            bool addQuotes = quoted &&
              (typeCode == TypeCode.Char || typeCode == TypeCode.DateTime || typeCode == TypeCode.String);
            replacement = addQuotes
              ? "'" + FormatValue(variable.Value, typeCode).Replace("'", "''") + "'"
              : FormatValue(variable.Value, typeCode);
            // Replace swaps every occurrence of the same token at once, and the loop then rescans
            // from the same place, so a replacement value that itself contains "<@...>" is expanded
            // again.
            text = text.Replace(token, replacement);
            done = false;
          }
          else
          {
            // Skipping past this "<@" lets the next IndexOf find a later token instead of this one
            // again.
            searchFrom = start + 2;
            done = false;
          }
        }
      }
      // Every known token has been replaced; unknown tokens and any "<@" without a closing ">"
      // stay as they were.
      return text;
    }

    /// <summary>
    /// Same scan as the dispenser overload, but the variable is read from the Variables collection
    /// by name. Its DataType is already a TypeCode, so no conversion is needed.
    /// </summary>
    public string ReplaceVariableTokens(Variables variables, string text)
    {
      bool done = false;
      int searchFrom = 0;
      while (!done)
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
        if (start > -1 && end > -1)
        {
          bool quoted = start > 0 && text[start - 1] == '\'' && end < text.Length - 1 && text[end + 1] == '\'';
          string name;
          if (quoted)
          {
            token = text.Substring(start - 1, end - start + 3);
            name = token.Substring(3, token.Length - 5);
          }
          else
          {
            token = text.Substring(start, end - start + 1);
            name = token.Substring(2, token.Length - 3);
          }

          // Unlike the dispenser path, the lookup here is a plain indexer on the collection after
          // the Contains check, so the name must match exactly as the collection stores it.
          if (variables.Contains(name))
          {
            Variable variable = variables[name];
            bool addQuotes = quoted &&
              (variable.DataType == TypeCode.Char || variable.DataType == TypeCode.DateTime || variable.DataType == TypeCode.String);
            replacement = addQuotes
              ? "'" + FormatValue(variable.Value, variable.DataType).Replace("'", "''") + "'"
              : FormatValue(variable.Value, variable.DataType);
            // Text.Replace swaps every copy of this exact token, quoted or unquoted, in one step.
            // A later copy with different quoting is a different token string and is handled on a
            // later pass.
            text = text.Replace(token, replacement);
            done = false;
          }
          else
          {
            searchFrom = start + 2;
            done = false;
          }
        }
      }
      return text;
    }

    protected ComponentBase()
    {
    }
  }
}
