using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Represents a class that provides high-speed insertion of data into an Oracle database. 
  /// </summary>
  [ToolboxItem(true)]
  [Designer("Devart.Data.Oracle.Design.OracleLoaderDesigner, Devart.Data.Oracle.Design")]
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleLoaderSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [ResourceDescriptionAttribute("DbLoader_Description")]
  public class OracleLoader : LoaderBase
  {
    /// <summary>
    /// Created once by CreateWrapper and reused until the loader is disposed.
    /// </summary>
    private DirectPathLoaderBase wrapper;
    private int notify;
    private OracleLoaderOptions oradirect;
    private string tag;
    private int? batchSize;
    private int _defaultExpressionCacheSize;
    private LoaderErrorHandling errorHandling;
    private bool _newConnection;

    /// <summary>
    /// Initializes a new instance of the OracleLoader class.
    /// </summary>
    public OracleLoader()
      : this(string.Empty)
    {
    }

    /// <summary>
    /// Initializes a new instance of the OracleLoader class with the given loading options.
    /// </summary>
    /// <param name="direct">
    /// The loading options.
    /// </param>
    public OracleLoader(OracleLoaderOptions direct)
      : this(string.Empty, null, direct)
    {
    }

    /// <summary>
    /// Initializes a new instance of the OracleLoader class with the given connection string.
    /// </summary>
    /// <param name="connectionString">
    /// The connection string to be used.
    /// </param>
    public OracleLoader(string connectionString)
      : this(connectionString, null, OracleLoaderOptions.Default)
    {
    }

    /// <summary>
    /// Initializes a new instance of the OracleLoader class with the given connection string and connection.
    /// </summary>
    /// <param name="connectionString">
    /// The connection string to be used.
    /// </param>
    /// <param name="conn">
    /// The OracleConnection to be used.
    /// </param>
    public OracleLoader(string connectionString, OracleConnection conn)
      : this(connectionString, conn, OracleLoaderOptions.Default)
    {
    }

    /// <summary>
    /// Initializes a new instance of the OracleLoader class with the given connection string, OracleConnection, and loading options.
    /// </summary>
    /// <param name="connectionString">
    /// The connection string to be used. 
    /// </param>
    /// <param name="conn">
    /// The OracleConnection to be used.
    /// </param>
    /// <param name="direct">
    /// The loading options.
    /// </param>
    public OracleLoader(string connectionString, OracleConnection conn,
      OracleLoaderOptions direct)
      : base(connectionString, conn)
    {
      // Default expression cache size; its setter rejects negative values.
      _defaultExpressionCacheSize = 100;
      oradirect = direct;
    }

    /// <summary>
    /// The load is ended only on explicit disposal, never on the finalizer path. An exception from
    /// EndLoad is rethrown only when disposing.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          EndLoad();
        }
      }
      catch (Exception)
      {
        if (disposing)
          throw;
      }
      base.Dispose(disposing);
    }

    #region Helpers

    private void CreateWrapper()
    {
      if (wrapper != null)
        return;

      // The OCI direct path (DirectPathLoader.cs) needs the native Oracle client, which this build
      // does not have; every load goes through the array-bound INSERT of BulkInsertWriter.
      wrapper = new BulkInsertWriter(this, Events);
    }

    /// <summary>Starts a load at the first value: a new writer prepares the table and the INSERT.</summary>
    private void CheckWrapper()
    {
      if (dataLoaded)
        return;
      CheckProperties();
      CheckConnection();
      wrapper = null;
      CreateWrapper();
      wrapper.Initialize();
      dataLoaded = true;
    }

    protected override DbConnection CreateConnection()
    {
      _newConnection = true;
      return new OracleConnection();
    }

    #endregion

    #region public methods

    /// <summary>
    /// Requires a wrapper that has already been created; before that, wrapper is null.
    /// </summary>
    public override void NextRow()
    {
      CheckWrapper();
      wrapper.Flush();
    }

    /// <summary>
    /// The reader is released from the connection first. The wrapper is finished only if data was
    /// loaded, and the flag is cleared beforehand so a repeated call leaves the wrapper alone.
    /// </summary>
    public override void EndLoad(bool failed)
    {
      if (dataLoaded)
      {
        dataLoaded = false;
        // The writer's argument means commit.
        wrapper.SetDirectPath(!failed);
      }
    }

    /// <summary>
    /// Counterpart of RegisterWithConnection: removes this loader from the connection's enlistment.
    /// </summary>
    /// <summary>
    /// Properties and connection are validated before the connection is opened. The column list is
    /// then rebuilt from the table's schema, discarding any columns already defined.
    /// </summary>
    public override void CreateColumns()
    {
      CheckProperties();
      CheckConnection();
      if (Connection.State != ConnectionState.Open)
        Connection.Open();

      PrepareDataMeta(Connection, Columns, TableName);
    }

    private static void PrepareDataMeta(OracleConnection connection, OracleLoaderColumnCollection column, string command)
    {
      column.Clear();
      using (OracleCommand cmd = new OracleCommand())
      {
        cmd.CommandText = command;
        cmd.CommandType = CommandType.TableDirect;
        cmd.Connection = connection;
        using (OracleDataReader reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly))
        {
          using (DataTable schema = reader.GetSchemaTable())
          {
            for (int i = 0; i < schema.Rows.Count; i++)
            {
              string columnName = (string)schema.Rows[i]["ColumnName"];

              // Read-only columns are skipped, so they never become load targets.
              if (!(bool)schema.Rows[i]["IsReadOnly"])
              {
                OracleLoaderColumn ldrColumn = new OracleLoaderColumn();
                ldrColumn.SetColumnName(columnName);

                ldrColumn.DbType = (OracleDbType)schema.Rows[i]["ProviderType"];
                int colSize = (int)schema.Rows[i]["ColumnSize"];
                ldrColumn.Ordinal = colSize;

                OracleDbType type = ldrColumn.DbType;
                // BLOB and CLOB get a fixed maximum size of 32767; every other type keeps its
                // reported column size.
                if (type == OracleDbType.Blob || type == OracleDbType.Clob)
                {
                  ldrColumn.SetMaxSize(32767);
                }
                else
                {
                  ldrColumn.SetMaxSize(colSize);
                }

                // Precision and scale are unboxed as short, so the schema table must supply Int16
                // values here.
                ldrColumn.SetPrecision((short)schema.Rows[i]["NumericPrecision"]);
                ldrColumn.SetScale((short)schema.Rows[i]["NumericScale"]);

                object columnSchemaName = schema.Rows[i]["TypeSchemaName"];
                object columnTypeName = schema.Rows[i]["TypeName"];

                // A named type is qualified as the quoted schema, a dot and the quoted type name
                // when a schema is present. Otherwise the bare type name is used.
                if (columnTypeName != DBNull.Value &&
                    ((string)columnTypeName).Length != 0)
                {
                  if (columnSchemaName == DBNull.Value ||
                      ((string)columnSchemaName).Length == 0)
                  {
                    ldrColumn.DataTypeName = (string)columnTypeName;
                  }
                  else
                  {
                    ldrColumn.DataTypeName =
                      OracleUtils.QuoteIfNeed((string)columnSchemaName) + "." +
                      OracleUtils.QuoteIfNeed((string)columnTypeName);
                  }
                }

                // Fractional seconds are included only when Scale is positive, and TZ columns add
                // the hour and minute offset. In Oracle, fm toggles fill mode, so the hour has no
                // padding while minutes and seconds keep it.
                type = ldrColumn.DbType;
                switch (type)
                {
                  case OracleDbType.Date:
                    ldrColumn.FormatString = "DD.MM.YYYY fmHH24fm:MI:SS";
                    break;
                  case OracleDbType.TimeStamp:
                  case OracleDbType.TimeStampLTZ:
                    if (ldrColumn.Scale > 0)
                    {
                      ldrColumn.FormatString = "DD.MM.YYYY fmHH24fm:MI:SS.FF";
                    }
                    else
                    {
                      ldrColumn.FormatString = "DD.MM.YYYY fmHH24fm:MI:SS";
                    }
                    break;
                  case OracleDbType.TimeStampTZ:
                    if (ldrColumn.Scale > 0)
                    {
                      ldrColumn.FormatString = "DD.MM.YYYY fmHH24fm:MI:SS.FF TZH:TZM";
                    }
                    else
                    {
                      ldrColumn.FormatString = "DD.MM.YYYY fmHH24fm:MI:SS TZH:TZM";
                    }
                    break;
                }

                column.Add(ldrColumn);
              }
            }
          }

          reader.Close();
        }
      }
    }

    protected override LoaderColumnCollectionBase CreateColumnCollection()
    {
      return new OracleLoaderColumnCollection();
    }

    protected override LoaderColumnBase CreateColumn(string columnName, Type type)
    {
      return new OracleLoaderColumn(UnquoteIdentifier(columnName),
        OracleUtils.TypeToOracleDbType(type));
    }
    #endregion

    #region Load Single/Multiple Columns

    // Int32
    public void SetParameterValue(string columnName, int value)
    {
      // Name lookup happens first, then the call goes to the index overload.
      int columnIndex = GetColumnIndex(columnName);
      SetParameterValue(columnIndex, value);
    }

    public void SetParameterValue(int columnIndex, int value)
    {
      // Ensures a wrapper exists before any value is written.
      CheckWrapper();
      wrapper.SetValue(columnIndex, value, Columns);
    }

    // Double
    public void SetParameterValue(string columnName, double value)
    {
      int columnIndex = GetColumnIndex(columnName);
      SetParameterValue(columnIndex, value);
    }

    public void SetParameterValue(int columnIndex, double value)
    {
      CheckWrapper();
      wrapper.SetValue(columnIndex, value, Columns);
    }

    // Number
    public void SetParameterValue(string columnName, OracleNumber value)
    {
      int columnIndex = GetColumnIndex(columnName);
      SetParameterValue(columnIndex, value);
    }

    public void SetParameterValue(int columnIndex, OracleNumber value)
    {
      CheckWrapper();
      wrapper.SetValue(columnIndex, value, Columns);
    }

    // String
    public void SetParameterValue(string columnName, string value)
    {
      int columnIndex = GetColumnIndex(columnName);
      SetParameterValue(columnIndex, value);
    }

    public void SetParameterValue(int columnIndex, string value)
    {
      CheckWrapper();
      wrapper.SetValue(columnIndex, value, Columns);
    }

    // DateTime
    public void SetParameterValue(string columnName, DateTime value)
    {
      int columnIndex = GetColumnIndex(columnName);
      SetParameterValue(columnIndex, value);
    }

    public void SetParameterValue(int columnIndex, DateTime value)
    {
      CheckWrapper();
      wrapper.SetValue(columnIndex, value, Columns);
    }


    // TimeStamp
    public void SetParameterValue(string columnName, OracleTimeStamp value)
    {
      int columnIndex = GetColumnIndex(columnName);
      SetParameterValue(columnIndex, value);
    }

    public void SetParameterValue(int columnIndex, OracleTimeStamp value)
    {
      CheckWrapper();
      wrapper.SetValue(columnIndex, value, Columns);
    }

    // Object (ObjectValue is the provider's own object form, not handed to users)
    internal void SetParameterValue(string columnName, ObjectValue value)
    {
      int columnIndex = GetColumnIndex(columnName);
      SetParameterValue(columnIndex, value);
    }

    internal void SetParameterValue(int columnIndex, ObjectValue value)
    {
      CheckWrapper();
      wrapper.SetObject(columnIndex, value, Columns);
    }

    /// <summary>
    /// Only the untyped overload goes through SetValueOrNull; the typed overloads call SetValue.
    /// </summary>
    public override void SetParameterValue(int columnIndex, object value)
    {
      CheckWrapper();
      wrapper.SetValueOrNull(columnIndex, value, Columns);
    }

    #endregion

    #region Load Properties
    #region NotifyAfter Property

    /// <summary>
    /// Gets the number of rows between progress notifications.
    /// </summary>
    public int NotifyAfter
    {
      get { return notify; }
    }

    public void SetNotifyAfter(int value)
    {
      // Zero is accepted and negative values are rejected.
      if (value < 0)
        throw new System.ArgumentOutOfRangeException("NotifyAfter");
      notify = value;
    }
    #endregion
    #region Notify

    public void AddNotifyHandler(LoadNotifyHandler value)
    {
      Events.AddHandler(NotifyEventKey, value);
    }

    public void RemoveNotifyHandler(LoadNotifyHandler value)
    {
      Events.RemoveHandler(NotifyEventKey, value);
    }
    /// <summary>
    /// Notify handlers are stored in Events under this key, so add and remove must use the same
    /// key.
    /// </summary>
    static internal object NotifyEventKey
    {
      get { return (object)EventAmtMajorResyncRows; }
    }
    #endregion
    #region Connection Property

    /// <summary>
    /// The designer serializes the connection when it is marked as new or one is assigned.
    /// </summary>
    private bool ShouldSerializeConnection()
    {
      return _newConnection || Connection != null;
    }

    /// <summary>
    /// Casts the base connection, so it must be an OracleConnection.
    /// </summary>
    public new OracleConnection Connection
    {
      get { return (OracleConnection)_connection; }
    }

    public void SetConnection(OracleConnection value)
    {
      base.SetConnection(value);
    }
    #endregion
    #region TableName Property

    /// <summary>
    /// The table name is kept as the base CommandText, which PrepareDataMeta runs as TableDirect.
    /// </summary>
    [Editor("Devart.Data.Oracle.Design.OracleLoaderTableNameEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public string TableName
    {
      get
      {
        return base.CommandText;
      }
    }

    public void SetTableName(string value)
    {
      base.SetCommandText(value);
    }
    #endregion

    #region ColumnMappings Property

    /// <summary>
    /// Column mappings are serialized only when at least one column exists.
    /// </summary>
    private bool ShouldSerializeColumnMappings()
    {
      return (Columns != null) && (Columns.Count > 0);
    }

    /// <summary>
    /// Provides the collection of OracleLoaderColumn objects.
    /// </summary>
    /// <value>
    /// A OracleLoaderColumnCollection object containing OracleLoaderColumn objects.
    /// </value>
    /// <remarks>
    /// Use this property to receive the collection of OracleLoaderColumn objects. The OracleLoaderColumn objects can be added, deleted or edited through this collection.
    /// </remarks>
    public new OracleLoaderColumnCollection Columns
    {
      get
      {
        return (OracleLoaderColumnCollection)_columns;
      }
    }
    #endregion

    #region LoadCompleted

    public void AddLoadCompletedHandler(OracleLoaderErrorEventHandler value)
    {
      Events.AddHandler(LoadCompletedEventKey, value);
    }

    public void RemoveLoadCompletedHandler(OracleLoaderErrorEventHandler value)
    {
      Events.RemoveHandler(LoadCompletedEventKey, value);
    }

    static internal object LoadCompletedEventKey
    {
      get { return (object)EventLoadCompleted; }
    }
    #endregion

    #region Options Property

    public OracleLoaderOptions Options
    {
      get { return oradirect; }
    }

    public void SetOptions(OracleLoaderOptions value)
    {
      oradirect = value;
    }
    #endregion

    #region Tag Property

    public string Tag
    {
      get { return tag; }
    }

    public void SetTag(string value)
    {
      tag = value;
    }
    #endregion

    #region BatchSize Property

    public int? BatchSize
    {
      get { return batchSize; }
    }

    public void SetBatchSize(int? value)
    {
      // Null and zero are accepted; only negative values are rejected.
      if (value.HasValue && value.Value < 0)
        throw new System.ArgumentException("Invalid BatchSize value.");
      batchSize = value;
    }
    #endregion

    #region DefaultExpressionCacheSize Property

    public int DefaultExpressionCacheSize
    {
      get { return _defaultExpressionCacheSize; }
    }

    public void SetDefaultExpressionCacheSize(int value)
    {
      if (value < 0)
        throw new System.ArgumentException("Invalid DefaultExpressionCacheSize value.");
      _defaultExpressionCacheSize = value;
    }
    #endregion

    #region ErrorHandling Property

    public LoaderErrorHandling ErrorHandling
    {
      get { return errorHandling; }
    }

    public void SetErrorHandling(LoaderErrorHandling value)
    {
      errorHandling = value;
    }
    #endregion
    #endregion

    /// <summary>
    /// Uses the same quoting as the connection manager, so identifiers match on both sides.
    /// </summary>
    protected override string QuoteIdentifier(string identifier)
    {
      return OracleUtils.QuoteIfNeed(identifier);
    }

    protected override string UnquoteIdentifier(string identifier)
    {
      return OracleUtils.UnQuote(identifier);
    }
  }
}
