using System;
using System.Threading;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A session with an Oracle server. In direct mode (Direct=true) the managed TNS client
  /// (OracleConnectionCore) talks to the listener at Server:Port for the SID or Service Name given;
  /// otherwise the OCI client of Home is used.
  /// </summary>
  [ToolboxItem(true)]
  [System.ComponentModel.Design.Serialization.DesignerSerializer("Devart.Data.Oracle.Design.OracleConnectionSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [System.ComponentModel.Designer("Devart.Data.Oracle.Design.OracleConnectionDesigner, Devart.Data.Oracle.Design")]
  [DefaultEvent("InfoMessage")]
  public partial class OracleConnection : DbConnectionBase, ICloneable
  {
    private OracleConnectionStringBuilder settings = new OracleConnectionStringBuilder();
    private IConnectionInfo core;
    private OracleTransaction transaction;
    internal OracleConnection parentConnection;
    private string clientId;
    private string clientInfo;
    private readonly OracleNumberMappingCollection numberMappings = new OracleNumberMappingCollection();

    public event OracleInfoMessageEventHandler InfoMessage;

    public OracleConnection()
    {
    }

    public OracleConnection(string connectionString) : this()
    {
      ConnectionString = connectionString;
    }

    protected override void SetConnectionString(string value)
    {
      // Parsing first means a bad string leaves the old settings in place.
      OracleConnectionStringBuilder parsed = new OracleConnectionStringBuilder(value);
      settings = parsed;
      base.SetConnectionString(value);
    }

    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor("Devart.Data.Oracle.Design.OracleConnectionStringEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public override string ConnectionString
    {
      get { return base.ConnectionString; }
      set { base.ConnectionString = value; }
    }

    internal OracleConnectionStringBuilder Settings
    {
      get { return settings; }
    }

    private void SetSetting(string key, object value)
    {
      if (State != ConnectionState.Closed)
        throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
      settings[key] = value;
      base.SetConnectionString(settings.ConnectionString);
    }

    [DefaultValue("")]
    [Editor("Devart.Data.Oracle.Design.OracleConnectionServerEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public string Server
    {
      get { return settings.Server; }
      set { SetSetting("Server", value); }
    }

    [DefaultValue("")]
    public string UserId
    {
      get { return settings.UserId; }
      set { SetSetting("User Id", value); }
    }

    /// <summary>The schema the connection works in: the user it logged on as.</summary>
    public string GetUserName()
    {
      return UserId;
    }

    [DefaultValue("")]
    [PasswordPropertyText(true)]
    public string Password
    {
      get { return settings.Password; }
      set { SetSetting("Password", value); }
    }

    [DefaultValue(false)]
    public bool Direct
    {
      get { return settings.Direct; }
      set { SetSetting("Direct", value); }
    }

    [DefaultValue(1521)]
    public int Port
    {
      get { return settings.Port; }
      set { SetSetting("Port", value); }
    }

    [DefaultValue("")]
    public string Sid
    {
      get { return settings.Sid; }
      set { SetSetting("SID", value); }
    }

    [DefaultValue("")]
    public string ServiceName
    {
      get { return settings.ServiceName; }
      set { SetSetting("Service Name", value); }
    }

    [DefaultValue("")]
    [Editor("Devart.Data.Oracle.Design.OracleConnectionHomeEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public string Home
    {
      get { return settings.Home; }
      set { SetSetting("Home", value); }
    }

    /// <summary>The .NET types that NUMBER values of given kinds and precisions are read as.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public OracleNumberMappingCollection NumberMappings
    {
      get { return numberMappings; }
    }

    public override int ConnectionTimeout
    {
      get { return settings.ConnectionTimeout; }
    }

    public int DefaultCommandTimeout
    {
      get { return settings.DefaultCommandTimeout; }
    }

    public override string DataSource
    {
      get { return settings.Server; }
    }

    public override string Database
    {
      get { return settings.UserId; }
    }

    [Browsable(false)]
    public override string ServerVersion
    {
      get
      {
        CheckOpen();
        return core.ServerVersion();
      }
    }

    /// <summary>The major and minor numbers of the server's version (19.3 of "... Release 19.3.0.0.0").</summary>
    [Browsable(false)]
    public Version ShortServerVersion
    {
      get
      {
        string[] parts = OracleUtils.NormalizeServerVersion(ServerVersion).Split('.');
        return new Version(int.Parse(parts[0]), parts.Length > 1 ? int.Parse(parts[1]) : 0);
      }
    }

    /// <summary>The kind of server the open connection talks to, as its session reports it.</summary>
    [Browsable(false)]
    public OracleServerType ServerType
    {
      get
      {
        CheckOpen();
        return core.ServerType();
      }
    }

    internal string ClientId()
    {
      return clientId;
    }

    internal string ClientInfo()
    {
      return clientInfo;
    }

    internal IConnectionInfo GetInternalConnection()
    {
      return core;
    }

    /// <summary>Whether the open session sends a group of rows in one batch (the SSIS destination's bulk path).</summary>
    internal bool SupportsBufferGrouping
    {
      get { return core != null && core.SupportsBatching(); }
    }

    internal new void CheckOpen()
    {
      base.CheckOpen();
    }

    /// <summary>Rolls back the pending transaction, or the session's uncommitted work when none was begun.</summary>
    public void Rollback()
    {
      if (transaction != null)
      {
        transaction.Rollback();
        return;
      }
      using (OracleCommand command = new OracleCommand("ROLLBACK", this))
        command.ExecuteNonQuery();
    }

    internal OracleTransaction Transaction
    {
      get { return transaction; }
      set { transaction = value; }
    }

    protected override void InternalOpen()
    {
      if (settings.Server.Length == 0)
        throw new OracleException(12154, ErrorMessages.GetString("ORA12154"));
      if (settings.Password.Length == 0 && settings.UserId.Length > 0)
        throw new OracleException(1005, ErrorMessages.GetString("ORA01005"));
      ConnectionSettings openSettings = new ConnectionSettings(settings, clientId);
      IConnectionInfo session = IConnectionInfo.Create(openSettings);
      session.Open(openSettings, parentConnection != null ? parentConnection.core : null);
      core = session;
    }

    protected override void InternalClose()
    {
      // The alerter's wait thread and its owner's StateChange may both close a wait session.
      IConnectionInfo session = Interlocked.Exchange(ref core, null);
      transaction = null;
      if (session != null)
        session.Close();
    }

    protected override void CompleteDistributed(bool commit)
    {
      new OracleCommand(commit ? "COMMIT" : "ROLLBACK", this).ExecuteNonQuery();
    }

    internal void OnInfoMessage(OracleInfoMessageEventArgs e)
    {
      OracleInfoMessageEventHandler handler = InfoMessage;
      if (handler != null)
        handler(this, e);
    }

    public new OracleTransaction BeginTransaction()
    {
      return BeginTransaction(IsolationLevel.ReadCommitted);
    }

    public new OracleTransaction BeginTransaction(IsolationLevel isolationLevel)
    {
      CheckOpen();
      if (transaction != null)
        throw new InvalidOperationException("The connection already has a pending transaction.");
      string sql;
      switch (isolationLevel)
      {
        case IsolationLevel.Unspecified:
        case IsolationLevel.ReadCommitted:
          sql = "SET TRANSACTION ISOLATION LEVEL READ COMMITTED";
          break;
        case IsolationLevel.Serializable:
          sql = "SET TRANSACTION ISOLATION LEVEL SERIALIZABLE";
          break;
        default:
          throw new ArgumentException("Oracle supports the ReadCommitted and Serializable isolation levels only.");
      }
      new OracleCommand(sql, this).ExecuteNonQuery();
      transaction = new OracleTransaction(this, isolationLevel);
      return transaction;
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      return BeginTransaction(isolationLevel);
    }

    public override void ChangeDatabase(string databaseName)
    {
      throw new NotSupportedException("An Oracle connection has no database to change to.");
    }

    // The schema collections that the provider's callers ask for: name, the dictionary query, then
    // the result columns that the restrictions compare (LIKE patterns), in their order.
    private static readonly string[][] schemaCollections =
    {
      new[] { MetaDataCollectionNames.Users, "SELECT USERNAME \"Name\", USER_ID \"Id\" FROM ALL_USERS", "Name" },
      new[] { MetaDataCollectionNames.Tables, "SELECT OWNER \"Schema\", TABLE_NAME \"Name\", TABLESPACE_NAME \"Tablespace\" FROM ALL_TABLES", "Schema", "Name" },
      new[] { MetaDataCollectionNames.SSISTables, "SELECT OWNER \"Schema\", TABLE_NAME \"Name\", 'TABLE' \"TableType\" FROM ALL_TABLES UNION ALL SELECT OWNER, VIEW_NAME, 'VIEW' FROM ALL_VIEWS",
        "Schema", "Name", "TableType" },
      new[] { MetaDataCollectionNames.Views, "SELECT OWNER \"Schema\", VIEW_NAME \"Name\" FROM ALL_VIEWS", "Schema", "Name" },
      new[] { MetaDataCollectionNames.Columns, "SELECT OWNER \"Schema\", TABLE_NAME \"Table\", COLUMN_NAME \"Name\", COLUMN_ID \"Position\", DATA_TYPE \"DataType\", DATA_LENGTH \"Length\", DATA_PRECISION \"Precision\", DATA_SCALE \"Scale\", NULLABLE \"Nullable\", DATA_DEFAULT \"Default\" FROM ALL_TAB_COLUMNS",
        "Schema", "Table", "Name" },
      new[] { "ViewColumns", "SELECT c.OWNER \"Schema\", c.TABLE_NAME \"Table\", c.COLUMN_NAME \"Name\", c.COLUMN_ID \"Position\", c.DATA_TYPE \"DataType\", c.DATA_LENGTH \"Length\", c.DATA_PRECISION \"Precision\", c.DATA_SCALE \"Scale\", c.NULLABLE \"Nullable\" FROM ALL_TAB_COLUMNS c, ALL_VIEWS v"
        + " WHERE v.OWNER = c.OWNER AND v.VIEW_NAME = c.TABLE_NAME", "Schema", "Table", "Name" },
      new[] { MetaDataCollectionNames.Indexes, "SELECT OWNER \"Schema\", INDEX_NAME \"Name\", TABLE_OWNER \"TableSchema\", TABLE_NAME \"Table\", DECODE(UNIQUENESS, 'UNIQUE', 'Yes', 'No') \"IsUnique\" FROM ALL_INDEXES",
        "Schema", "Name", "TableSchema", "Table" },
      new[] { MetaDataCollectionNames.IndexColumns, "SELECT INDEX_OWNER \"Schema\", INDEX_NAME \"Index\", TABLE_OWNER \"TableSchema\", TABLE_NAME \"Table\", COLUMN_NAME \"Name\", COLUMN_POSITION \"Position\" FROM ALL_IND_COLUMNS",
        "Schema", "Index", "TableSchema", "Table", "Name" },
      new[] { MetaDataCollectionNames.PrimaryKeys, "SELECT OWNER \"Schema\", TABLE_NAME \"Table\", CONSTRAINT_NAME \"Name\" FROM ALL_CONSTRAINTS WHERE CONSTRAINT_TYPE = 'P'", "Schema", "Table", "Name" },
      new[] { MetaDataCollectionNames.PrimaryKeyColumns, "SELECT c.OWNER \"Schema\", c.TABLE_NAME \"Table\", c.CONSTRAINT_NAME \"ConstraintName\", c.COLUMN_NAME \"Name\", c.POSITION \"Position\" FROM ALL_CONS_COLUMNS c, ALL_CONSTRAINTS k"
        + " WHERE k.OWNER = c.OWNER AND k.CONSTRAINT_NAME = c.CONSTRAINT_NAME AND k.CONSTRAINT_TYPE = 'P'", "Schema", "Table", "ConstraintName" },
      new[] { MetaDataCollectionNames.ForeignKeys, "SELECT c.OWNER \"Schema\", c.CONSTRAINT_NAME \"Name\", c.TABLE_NAME \"Table\", r.OWNER \"ReferencedSchema\", r.TABLE_NAME \"ReferencedTable\", c.R_CONSTRAINT_NAME \"ReferencedKey\", c.DELETE_RULE \"DeleteRule\""
        + " FROM ALL_CONSTRAINTS c, ALL_CONSTRAINTS r WHERE c.CONSTRAINT_TYPE = 'R' AND r.OWNER = c.R_OWNER AND r.CONSTRAINT_NAME = c.R_CONSTRAINT_NAME", "Schema", "Table", "Name" },
      new[] { MetaDataCollectionNames.ForeignKeyColumns, "SELECT c.OWNER \"Schema\", c.TABLE_NAME \"Table\", c.CONSTRAINT_NAME \"Constraint\", c.COLUMN_NAME \"Name\", c.POSITION \"Position\" FROM ALL_CONS_COLUMNS c, ALL_CONSTRAINTS k"
        + " WHERE k.OWNER = c.OWNER AND k.CONSTRAINT_NAME = c.CONSTRAINT_NAME AND k.CONSTRAINT_TYPE = 'R'", "Schema", "Table", "Constraint" },
      new[] { MetaDataCollectionNames.FullForeignKeyColumns, "SELECT c.OWNER \"Schema\", c.TABLE_NAME \"Table\", c.CONSTRAINT_NAME \"Constraint\", c.COLUMN_NAME \"Name\", c.POSITION \"Position\", r.OWNER \"ReferencedSchema\", r.TABLE_NAME \"ReferencedTable\", r.COLUMN_NAME \"ReferencedColumn\""
        + " FROM ALL_CONS_COLUMNS c, ALL_CONSTRAINTS k, ALL_CONS_COLUMNS r WHERE k.OWNER = c.OWNER AND k.CONSTRAINT_NAME = c.CONSTRAINT_NAME AND k.CONSTRAINT_TYPE = 'R'"
        + " AND r.OWNER = k.R_OWNER AND r.CONSTRAINT_NAME = k.R_CONSTRAINT_NAME AND r.POSITION = c.POSITION", "Schema", "Table" },
      new[] { MetaDataCollectionNames.Sequences, "SELECT SEQUENCE_OWNER \"Schema\", SEQUENCE_NAME \"Name\", INCREMENT_BY \"IncrementBy\", LAST_NUMBER \"LastNumber\" FROM ALL_SEQUENCES", "Schema", "Name" },
      new[] { MetaDataCollectionNames.Triggers, "SELECT OWNER \"Schema\", TRIGGER_NAME \"Name\", TABLE_OWNER \"TableSchema\", TABLE_NAME \"Table\", TRIGGER_TYPE \"Type\", TRIGGERING_EVENT \"Event\", STATUS \"Status\" FROM ALL_TRIGGERS", "Schema", "Name" },
      // Standalone procedures and functions (no package), and the routines of packages.
      new[] { MetaDataCollectionNames.Procedures, "SELECT OWNER \"Schema\", DECODE(PROCEDURE_NAME, NULL, NULL, OBJECT_NAME) \"Package\", NVL(PROCEDURE_NAME, OBJECT_NAME) \"Name\", DECODE(PROCEDURE_NAME, NULL, OBJECT_TYPE, NULL) \"Type\" FROM ALL_PROCEDURES"
        + " WHERE OBJECT_TYPE IN ('PROCEDURE', 'FUNCTION') OR PROCEDURE_NAME IS NOT NULL", "Schema", "Package", "Name" },
      new[] { MetaDataCollectionNames.Packages, "SELECT OWNER \"Schema\", OBJECT_NAME \"Name\", STATUS \"Status\" FROM ALL_OBJECTS WHERE OBJECT_TYPE = 'PACKAGE'", "Schema", "Name" },
    };

    public override DataTable GetSchema()
    {
      return GetSchema(MetaDataCollectionNames.MetaDataCollections, null);
    }

    public override DataTable GetSchema(string collectionName)
    {
      return GetSchema(collectionName, null);
    }

    /// <summary>
    /// A schema collection read from the data dictionary; each non-null restriction is a LIKE
    /// pattern for the collection's next restriction column (Tables: schema, name; Columns: schema,
    /// table, column; Indexes: schema, index, table schema, table; ...).
    /// </summary>
    public override DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
      CheckOpen();
      if (string.Equals(collectionName, MetaDataCollectionNames.MetaDataCollections, StringComparison.OrdinalIgnoreCase))
      {
        DataTable collections = new DataTable(MetaDataCollectionNames.MetaDataCollections);
        collections.Columns.Add("CollectionName", typeof(string));
        collections.Columns.Add("NumberOfRestrictions", typeof(int));
        collections.Rows.Add(MetaDataCollectionNames.MetaDataCollections, 0);
        foreach (string[] collection in schemaCollections)
          collections.Rows.Add(collection[0], collection.Length - 2);
        return collections;
      }
      if (string.Equals(collectionName, DbMetaDataCollectionNames.DataSourceInformation, StringComparison.OrdinalIgnoreCase))
      {
        // How the server's SQL names things: what a command builder reads to name its parameters.
        DataTable information = new DataTable(DbMetaDataCollectionNames.DataSourceInformation);
        information.Columns.Add(DbMetaDataColumnNames.DataSourceProductName, typeof(string));
        information.Columns.Add(DbMetaDataColumnNames.DataSourceProductVersion, typeof(string));
        information.Columns.Add(DbMetaDataColumnNames.ParameterMarkerFormat, typeof(string));
        information.Columns.Add(DbMetaDataColumnNames.ParameterMarkerPattern, typeof(string));
        information.Columns.Add(DbMetaDataColumnNames.ParameterNameMaxLength, typeof(int));
        information.Columns.Add(DbMetaDataColumnNames.ParameterNamePattern, typeof(string));
        information.Columns.Add(DbMetaDataColumnNames.QuotedIdentifierPattern, typeof(string));
        information.Rows.Add("Oracle", ServerVersion, ":{0}", @":([\p{L}_][\p{L}\p{Nd}_$#]*)", 30, @"^[\p{L}_][\p{L}\p{Nd}_$#]*$", "\"([^\"]+)\"");
        return information;
      }
      foreach (string[] collection in schemaCollections)
      {
        if (!string.Equals(collection[0], collectionName, StringComparison.OrdinalIgnoreCase))
          continue;
        OracleCommand command = new OracleCommand(string.Empty, this);
        System.Text.StringBuilder sql = new System.Text.StringBuilder("SELECT * FROM (").Append(collection[1]).Append(")");
        string joiner = " WHERE ";
        for (int i = 0; restrictionValues != null && i < restrictionValues.Length && i < collection.Length - 2; i++)
        {
          if (restrictionValues[i] == null)
            continue;
          sql.Append(joiner).Append('"').Append(collection[i + 2]).Append("\" LIKE :r").Append(i);
          joiner = " AND ";
          command.Parameters.Add("r" + i, restrictionValues[i]);
        }
        command.CommandText = sql.ToString();
        DataTable result = new DataTable(collection[0]);
        using (command)
          new OracleDataAdapter(command).Fill(result);
        return result;
      }
      throw new ArgumentException("The requested collection (" + collectionName + ") is not defined.");
    }

    public new OracleCommand CreateCommand()
    {
      return new OracleCommand(string.Empty, this);
    }

    protected override DbCommand CreateDbCommand()
    {
      return CreateCommand();
    }

    /// <summary>The provider's factory; Entity Framework finds the provider's invariant name through it.</summary>
    protected override DbProviderFactory DbProviderFactory
    {
      get { return OracleProviderFactory.Instance; }
    }

    public object Clone()
    {
      OracleConnection clone = new OracleConnection(ConnectionString);
      clone.clientId = clientId;
      clone.clientInfo = clientInfo;
      return clone;
    }
  }
}
