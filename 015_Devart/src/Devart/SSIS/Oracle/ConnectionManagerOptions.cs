/*
 * Adapts the Oracle data provider to the shared SSIS component base. It supplies the names, editor
 * and icons the designer shows, reads result-set schemas through OracleCommand, and maps each
 * Oracle provider type to an SSIS pipeline type with a length, precision and scale. It also quotes
 * identifiers, lists the server's tables and decides which Oracle errors count as transient. One
 * shared instance is built by the static constructor and reached through ConnectionHelper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Globalization;
using System.Reflection;

using Devart.Data.Oracle;
using Devart.SSIS.Common;
using Devart.SSIS.Common.Design;
using Devart.SSIS.Oracle.Design;

using DTSWrap = Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using DTSRWrap = Microsoft.SqlServer.Dts.Runtime.Wrapper;
using DTSRuntime = Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Oracle
{
  class ConnectionManagerOptions : ComponentBase
  {
    /// <summary>
    /// The single shared instance, built once in the static constructor before any static member is
    /// used.
    /// </summary>
    public static readonly ConnectionManagerOptions ConnectionHelper;

    // The connection manager's creation name (its DtsConnection type), the name of a component's
    // runtime connection, and the connection manager's icon.
    internal const string ProgId = "DevartOracle";
    internal const string DesignId = "OracleConnection";
    internal const string ResIconConnection = OracleConnectionManager.IconResourceName;

    static ConnectionManagerOptions()
    {
      ConnectionHelper = new ConnectionManagerOptions();
    }

    public override string EditorCaption { get { return "Oracle"; } }
    public override string ProviderName { get { return ProgId; } }
    public override string ComponentName { get { return DesignId; } }
    public override string ConnectionTypeName { get { return "Devart Oracle Connection Manager"; } }
    public override int ExpectedInputCount { get { return 30; } }

    /// <summary>
    /// The designer form is an OracleSourceDesigner; isDataSource is passed through unchanged.
    /// </summary>
    public override SourceEditorForm CreateEditor(IServiceProvider provider, DTSWrap.IDTSComponentMetaData100 metaData, DTSRuntime.Variables variables, DTSRuntime.Connections connections, bool isDataSource)
    {
      return new OracleSourceDesigner(provider, metaData, variables, connections, isDataSource);
    }

    public override DataTable LoadTableSchema(string commandText, IDbConnection connection, bool isTable)
    {
      DataTable result = null;

      OracleCommand command = new OracleCommand(commandText, (OracleConnection)connection);
      // TableDirect treats commandText as a table name, while Text runs it as a query. SchemaOnly
      // with KeyInfo returns column metadata, including key columns, without fetching any rows.
      command.CommandType = isTable ? CommandType.TableDirect : CommandType.Text;
      using (OracleDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
        result = reader.GetSchemaTable();

      return result;
    }

    public override void ReadColumnDefinition(out string columnName, out DTSRWrap.DataType columnType, out int length, out int scale, out int precision, out int sourceLength, DataRow row)
    {
      columnName = (string)row[SchemaTableColumn.ColumnName];
      length = 0;
      precision = 0;
      scale = 0;
      sourceLength = 0;
      // Every output is set before the switch, so only columnType has to be assigned in each case.
      // Provider types not listed below reach the default case and throw with the type and column
      // name.
      OracleDbType providerType = (OracleDbType)row[SchemaTableColumn.ProviderType];
      switch (providerType)
      {
        case OracleDbType.Raw:
          {
            bool isLong = (bool)row[SchemaTableColumn.IsLong];
            length = (int)row[SchemaTableColumn.ColumnSize];
            // A RAW column keeps its size only when it is 1..8000 bytes and not long; otherwise it
            // becomes DT_IMAGE with length 0. For example, RAW(2000) gives DT_BYTES with length
            // 2000.
            if (isLong || length > 8000 || length <= 0)
            {
              columnType = DTSRWrap.DataType.DT_IMAGE;
              length = 0;
              break;
            }
            columnType = DTSRWrap.DataType.DT_BYTES;
            break;
          }
        case OracleDbType.BFile:
        case OracleDbType.Blob:
        case OracleDbType.LongRaw:
          columnType = DTSRWrap.DataType.DT_IMAGE;
          break;
        case OracleDbType.Char:
        case OracleDbType.NChar:
        case OracleDbType.NVarChar:
        case OracleDbType.RowId:
        case OracleDbType.VarChar:
          {
            bool isLong = (bool)row[SchemaTableColumn.IsLong];
            length = (int)row[SchemaTableColumn.ColumnSize];
            // Character and RowId columns of 1..4000 stay DT_WSTR with that length. Long columns,
            // larger sizes and non-positive sizes become DT_NTEXT with length 0.
            if (isLong || length > 4000 || length <= 0)
            {
              columnType = DTSRWrap.DataType.DT_NTEXT;
              length = 0;
              break;
            }
            columnType = DTSRWrap.DataType.DT_WSTR;
            break;
          }
        case OracleDbType.Clob:
        case OracleDbType.Long:
        case OracleDbType.NClob:
        case OracleDbType.Xml:
          columnType = DTSRWrap.DataType.DT_NTEXT;
          break;
        case OracleDbType.Integer:
        case OracleDbType.IntervalYM:
          columnType = DTSRWrap.DataType.DT_I4;
          break;
        case OracleDbType.Double:
          columnType = DTSRWrap.DataType.DT_R8;
          break;
        case OracleDbType.Float:
          columnType = DTSRWrap.DataType.DT_R4;
          break;
        case OracleDbType.Number:
          {
            // Choose data type
            try { precision = Convert.ToInt16(row[SchemaTableColumn.NumericPrecision], CultureInfo.InvariantCulture); }
            catch { precision = 28; }

            try { scale = Convert.ToInt16(row[SchemaTableColumn.NumericScale], CultureInfo.InvariantCulture); }
            catch { scale = -1; }

            // Precision 0 with scale at most 0 is treated as an unconstrained NUMBER and given
            // 28,10. For example, precision 0 with scale DBNull (so -1) gives 28,10.
            if (precision == 0 && scale <= 0)
            {
              precision = 28;
              scale = 10;
            }
            else
            {
              // For other columns, precision outside 1..38 is reset to 28. A scale outside
              // 0..precision is then reset to 0, so NUMBER(10,-2) becomes 10,0.
              if (precision < 1 || precision > 38)
                precision = 28;

              if (scale < 0 || scale > precision)
                scale = 0;
            }
            columnType = DTSRWrap.DataType.DT_NUMERIC;
            break;
          }
        case OracleDbType.Date:
        case OracleDbType.IntervalDS:
        case OracleDbType.TimeStamp:
        case OracleDbType.TimeStampLTZ:
        case OracleDbType.TimeStampTZ:
          // Date, day-to-second interval and all timestamp variants share DT_DBTIMESTAMP, so any
          // time zone or interval meaning is not kept in the pipeline type.
          columnType = DTSRWrap.DataType.DT_DBTIMESTAMP;
          break;
        case OracleDbType.Boolean:
          columnType = DTSRWrap.DataType.DT_BOOL;
          break;
        default:
          throw new Exception(ComponentBase.FormatMessage(UnsupportedColumnDataTypeFormat, providerType.ToString(), columnName));
      }
    }

    public override string QuoteName(string identifier)
    {
      return NameUtil.QuoteIdentifier(identifier);
    }

    public override string UnquoteName(string identifier)
    {
      return NameUtil.UnquoteIdentifier(identifier);
    }

    public override string[] GetTableNames(IDbConnection connection)
    {
      List<string> result = new List<string>();
      try
      {
        // A connection that is not an OracleConnection yields an empty array, and so does any
        // exception while querying.
        OracleConnection ocn = connection as OracleConnection;
        if (ocn != null)
        {
          OracleCommand ocm = new OracleCommand("SELECT t1.OWNER AS \"Schema\", t1.TABLE_NAME AS \"Name\" FROM SYS.All_Tables t1 WHERE t1.OWNER=t1.OWNER ORDER BY t1.OWNER, t1.TABLE_NAME", ocn);
          using (OracleDataReader dr = ocm.ExecuteReader())
            while (dr.Read())
              result.Add(string.Format("{0}.{1}", NameUtil.QuoteIdentifier(dr.GetString("Schema")), NameUtil.QuoteIdentifier(dr.GetString("Name"))));
        }
      }
      catch { result = new List<string>(); }
      return result.ToArray();
    }

    public override bool IsTransientError(Exception exception)
    {
      // The base class check runs first, and the Oracle error codes are consulted only when it
      // returns false.
      if (base.IsTransientError(exception))
        return true;

      if (exception is OracleException)
      {
        OracleException ex = (OracleException)exception;
        return
          ex.ErrorCode == 28 ||            /* Your session has been killed */
          ex.ErrorCode == 1012 ||          /* not logged on */
          ex.ErrorCode == 3113 ||          /* end-of-file on communication channel */
          ex.ErrorCode == 3114 ||          /* not connected to ORACLE */
          ex.ErrorCode == 3135 ||          /* connection lost contact */
          ex.ErrorCode == 12571 ||         /* TNS:packet writer failure */
          ex.ErrorCode == 12545;           /* Connect failed because target host or object does not exist */
      }
      return false;
    }

    public override string ComponentDescription { get { return "Oracle"; } }
    /// <summary>
    /// The large icon is read from the embedded Lookup.ico resource, while the small icon uses the
    /// connection icon resource named by ResIconConnection.
    /// </summary>
    public override Icon LargeIcon() { return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream("Devart.SSIS.Oracle.Images.Lookup.ico")); }
    public override Icon SmallIcon() { return new Icon(Assembly.GetExecutingAssembly().GetManifestResourceStream(ResIconConnection)); }
  }
}
