using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using Devart.Data.Synchronization.Base;
using Devart.Data.Synchronization.Extensions;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>The synchronization objects a provider creates: the store shared by all scopes, and the objects of each table.</summary>
  internal enum SyncObjectType
  {
    ScopeInfo,
    ScopeInfoConfigData,
    ScopeTemplates,
    ScopeParameters,
    SchemaInfo,
    ScopeInfoUpdateTrigger,
    ScopeInfoTrigger,
    ScopeTemplateTrigger,
    ScopeInfoSequence,
    ScopeTemplateSequence,
    Timestamp,
    TimestampFunction,
    TrackingTable,
    InsertTrigger,
    UpdateTrigger,
    DeleteTrigger,
    SelectChanges,
    SelectRow,
    Insert,
    Update,
    Delete,
    InsertMetadata,
    UpdateMetadata,
    DeleteMetadata,
    PopulateTrackingTable
  }

  /// <summary>Compares tracking table columns by their unquoted names.</summary>
  internal class TrakingTableColumnComparer : IEqualityComparer<DbSyncColumnDescription>
  {
    public bool Equals(DbSyncColumnDescription x, DbSyncColumnDescription y)
    {
      return string.Equals(x.UnquotedName, y.UnquotedName, StringComparison.OrdinalIgnoreCase);
    }

    public int GetHashCode(DbSyncColumnDescription obj)
    {
      return (obj.UnquotedName ?? string.Empty).ToUpperInvariant().GetHashCode();
    }
  }

  /// <summary>
  /// A provider's view of the database for provisioning: names of the synchronization objects,
  /// the SQL templates that create them (embedded resources "Templates.&lt;SyncObjectType&gt;.sql"
  /// of the provider's assembly), the scope tables' entries and the metadata lookups. While script
  /// recording is on, the statements are collected in Script instead of being run.
  /// </summary>
  internal abstract class SyncConnection
  {
    /// <summary>The version of the store objects this runtime creates and reads.</summary>
    internal static readonly DbSyncSchemaInfo RuntimeSchemaVersion = new DbSyncSchemaInfo(3, 1, null);

    /// <summary>Columns every tracking table holds besides the key and filter columns.</summary>
    internal static readonly string[] TrackingMetadataColumns = {
      "update_scope_local_id", "scope_update_peer_key", "scope_update_peer_timestamp", "local_update_peer_key",
      "local_update_peer_timestamp", "create_scope_local_id", "scope_create_peer_key", "scope_create_peer_timestamp",
      "local_create_peer_key", "local_create_peer_timestamp", "sync_row_is_tombstone", "restore_timestamp", "last_change_datetime" };

    private DbConnection dbConnection;
    private int connectionDepth;
    private bool openedHere;
    private StringBuilder script;

    protected SyncConnection(DbConnection dbConnection)
    {
      this.dbConnection = dbConnection;
      CommandTimeout = 30;
      DefaultObjectPrefix = string.Empty;
    }

    public DbConnection DbConnection
    {
      get { return dbConnection; }
      set { dbConnection = value; }
    }

    /// <summary>The transaction the commands join, set by table provisioning's Apply(transaction).</summary>
    public DbTransaction Transaction { get; set; }

    public int CommandTimeout { get; set; }

    public string DefaultObjectPrefix { get; set; }

    public virtual string DefaultSchema { get; set; }

    public virtual string Quote
    {
      get { return "\""; }
    }

    protected virtual int MaxNameLength
    {
      get { return 128; }
    }

    /// <summary>The marker that precedes a bound parameter's name in command text.</summary>
    protected virtual string ParameterMarker
    {
      get { return ":"; }
    }

    public string DisplayDatabaseName
    {
      get { return string.IsNullOrEmpty(dbConnection.Database) ? dbConnection.DataSource : dbConnection.Database; }
    }

    public abstract DbParameter CreateParameter();

    protected abstract void GetDataType(DataRow columnDesc, out string type, out int length, out int precision, out int scale, out bool nullable);

    protected abstract void DeriveParameters(IDbCommand command);

    /// <summary>The expression that gives a new local timestamp.</summary>
    protected abstract string LocalCreatePeerTimestamp { get; }

    protected abstract string GetSequenceTimestampName();

    // ---------------------------------------------------------------- connection and commands

    public void BeginConnection()
    {
      if (connectionDepth++ == 0 && dbConnection.State != ConnectionState.Open && !IsScriptRecording)
      {
        dbConnection.Open();
        openedHere = true;
      }
    }

    public void EndConnection()
    {
      if (connectionDepth > 0 && --connectionDepth == 0 && openedHere)
      {
        openedHere = false;
        dbConnection.Close();
      }
    }

    public bool IsScriptRecording
    {
      get { return script != null; }
    }

    public string Script
    {
      get { return script == null ? null : script.ToString(); }
    }

    public void BeginScriptRecording()
    {
      script = new StringBuilder();
    }

    public void EndScriptRecording()
    {
      script = null;
    }

    private bool CanQuery
    {
      get { return dbConnection.State == ConnectionState.Open; }
    }

    private DbCommand CreateCommand(string commandText, DbParameter[] parameters)
    {
      DbCommand command = dbConnection.CreateCommand();
      command.CommandText = commandText;
      command.CommandTimeout = CommandTimeout;
      if (Transaction != null)
        command.Transaction = Transaction;
      if (parameters != null)
        foreach (DbParameter parameter in parameters)
          command.Parameters.Add(parameter);
      return command;
    }

    private DbParameter Parameter(string name, object value)
    {
      DbParameter parameter = CreateParameter();
      parameter.ParameterName = name;
      parameter.Value = value ?? DBNull.Value;
      return parameter;
    }

    public void ExecuteCommand(string commandText)
    {
      ExecuteCommandWithParams(commandText, null);
    }

    /// <summary>
    /// Runs the statement; while recording, writes it to the script with the parameter values in
    /// place as literals, each statement followed by a line with "/".
    /// </summary>
    public void ExecuteCommandWithParams(string commandText, DbParameter[] parameters)
    {
      if (IsScriptRecording)
      {
        string text = commandText;
        if (parameters != null)
          foreach (DbParameter parameter in parameters)
            text = text.Replace(ParameterMarker + parameter.ParameterName, Literal(parameter.Value));
        script.Append(text.TrimEnd()).Append("\n/\n");
        return;
      }
      BeginConnection();
      try
      {
        using (DbCommand command = CreateCommand(commandText, parameters))
          command.ExecuteNonQuery();
      }
      finally
      {
        EndConnection();
      }
    }

    private static string Literal(object value)
    {
      if (value == null || value == DBNull.Value)
        return "NULL";
      if (value is string || value is char)
        return "'" + value.ToString().Replace("'", "''") + "'";
      return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    private object ExecuteScalar(string commandText, params DbParameter[] parameters)
    {
      BeginConnection();
      try
      {
        using (DbCommand command = CreateCommand(commandText, parameters))
          return command.ExecuteScalar();
      }
      finally
      {
        EndConnection();
      }
    }

    public DbCommand CreateDbCommandForStroredProcedure(string procedureName)
    {
      DbCommand command = CreateCommand(procedureName, null);
      command.CommandType = CommandType.StoredProcedure;
      DeriveParameters(command);
      return command;
    }

    // ---------------------------------------------------------------- names

    public virtual string GetNameTemplate(SyncObjectType syncObjectType)
    {
      switch (syncObjectType)
      {
        case SyncObjectType.ScopeInfo: return "scope_info";
        case SyncObjectType.ScopeInfoConfigData: return "scope_config";
        case SyncObjectType.ScopeTemplates: return "scope_templates";
        case SyncObjectType.ScopeParameters: return "scope_parameters";
        case SyncObjectType.SchemaInfo: return "schema_info";
        case SyncObjectType.ScopeInfoUpdateTrigger: return "ScopeInfoUpdateTrigger";
        case SyncObjectType.Timestamp: return "seq_timestamp";
        case SyncObjectType.TimestampFunction: return "get_new_timestamp";
        case SyncObjectType.TrackingTable: return "{0}_tracking";
        case SyncObjectType.InsertTrigger: return "{0}_insert_trigger";
        case SyncObjectType.UpdateTrigger: return "{0}_update_trigger";
        case SyncObjectType.DeleteTrigger: return "{0}_delete_trigger";
        case SyncObjectType.SelectChanges: return "{0}_selectchanges";
        case SyncObjectType.SelectRow: return "{0}_selectrow";
        case SyncObjectType.Insert: return "{0}_insert";
        case SyncObjectType.Update: return "{0}_update";
        case SyncObjectType.Delete: return "{0}_delete";
        case SyncObjectType.InsertMetadata: return "{0}_insertmetadata";
        case SyncObjectType.UpdateMetadata: return "{0}_updatemetadata";
        case SyncObjectType.DeleteMetadata: return "{0}_deletemetadata";
        default: throw new ArgumentOutOfRangeException("syncObjectType", syncObjectType, "The object type has no name.");
      }
    }

    /// <summary>
    /// The quoted name prefix_name, cut to MaxNameLength, qualified by the quoted owner when one is
    /// given.
    /// </summary>
    public string GetObjectName(string owner, string prefix, string name)
    {
      string full = string.IsNullOrEmpty(prefix) ? name : prefix + "_" + name;
      if (full.Length > MaxNameLength)
        full = full.Substring(0, MaxNameLength);
      string quoted = QuoteName(full);
      return string.IsNullOrEmpty(owner) ? quoted : QuoteName(owner) + "." + quoted;
    }

    /// <summary>The full name of a store object in the default schema with the default prefix.</summary>
    public string GetFullName(SyncObjectType type)
    {
      return GetObjectName(DefaultSchema, DefaultObjectPrefix, GetNameTemplate(type));
    }

    /// <summary>The full name of an object of a table, in the given schema with the given prefix.</summary>
    public string GetTableObjectName(SyncObjectType type, string schema, string prefix, string tableName)
    {
      return GetObjectName(schema, prefix, string.Format(GetNameTemplate(type), UnqoteName(tableName)));
    }

    /// <summary>A table name as given ("owner.name" or "name", quoted or not) in its quoted form.</summary>
    public string QualifiedName(string name)
    {
      string owner, nameOnly;
      ParseObjectName(name, out owner, out nameOnly);
      return GetObjectName(owner, null, nameOnly);
    }

    public string QuoteName(string name)
    {
      return Quote + name + Quote;
    }

    public string UnqoteName(string name)
    {
      if (name == null)
        return null;
      string owner, nameOnly;
      ParseObjectName(name, out owner, out nameOnly);
      return owner == null ? nameOnly : owner + "." + nameOnly;
    }

    /// <summary>Splits "owner.name" (either part may be quoted) into its unquoted parts; owner is null when not given.</summary>
    protected void ParseObjectName(string name, out string owner, out string nameOnly)
    {
      owner = null;
      int dot = -1;
      bool inQuotes = false;
      for (int i = 0; i < name.Length; i++)
      {
        if (name[i] == Quote[0])
          inQuotes = !inQuotes;
        else if (name[i] == '.' && !inQuotes)
          dot = i;
      }
      nameOnly = Unquote(dot < 0 ? name : name.Substring(dot + 1));
      if (dot >= 0)
        owner = Unquote(name.Substring(0, dot));
    }

    private string Unquote(string part)
    {
      part = part.Trim();
      if (part.Length >= 2 && part.StartsWith(Quote) && part.EndsWith(Quote))
        return part.Substring(1, part.Length - 2);
      return part;
    }

    // ---------------------------------------------------------------- templates and objects

    /// <summary>The text of a SQL template, from the provider assembly's resource Templates.&lt;name&gt;.sql.</summary>
    public string GetTemplate(string templateName)
    {
      Type type = GetType();
      using (Stream stream = type.Assembly.GetManifestResourceStream(type.Namespace + ".Templates." + templateName + ".sql"))
      {
        if (stream == null)
          throw new DbProvisioningException(string.Format("The provider has no SQL template '{0}'.", templateName));
        using (StreamReader reader = new StreamReader(stream))
          return reader.ReadToEnd();
      }
    }

    protected virtual string GenerateTemplate(string tempalteName, string objectName, object parameters)
    {
      return GetTemplate(tempalteName).InjectSingleValue("Name", objectName).Inject(parameters);
    }

    public void CreateObject(SyncObjectType type)
    {
      string name = GetFullName(type);
      if (!ObjectExists(type, name))
        CreateObject(type, name, null);
    }

    public virtual void CreateObject(SyncObjectType type, string name, object parameters)
    {
      ExecuteCommand(GenerateTemplate(type.ToString(), name, parameters));
    }

    public void DropObject(SyncObjectType type)
    {
      DropObject(type, GetFullName(type));
    }

    public void DropObject(SyncObjectType type, string name)
    {
      if (!ObjectExists(type, name))
        return;
      switch (GetKind(type))
      {
        case "Tables": DropTable(name); break;
        case "Triggers": ExecuteCommand(string.Format("DROP TRIGGER {0}", name)); break;
        case "Sequences": DropSequence(name); break;
        case "Functions": DropFunction(name); break;
        default: DropProcedure(name); break;
      }
    }

    public void DropTable(string name)
    {
      ExecuteCommand(string.Format("DROP TABLE {0}", name));
    }

    public void DropSequence(string name)
    {
      if (ObjectExists(SyncObjectType.Timestamp, name))
        ExecuteCommand(string.Format("DROP SEQUENCE {0}", name));
    }

    public virtual void DropProcedure(string name)
    {
      ExecuteCommand(string.Format("DROP PROCEDURE {0}", name));
    }

    public virtual void DropFunction(string functionName)
    {
      ExecuteCommand(string.Format("DROP FUNCTION {0}", functionName));
    }

    private static string GetKind(SyncObjectType type)
    {
      switch (type)
      {
        case SyncObjectType.ScopeInfo:
        case SyncObjectType.ScopeInfoConfigData:
        case SyncObjectType.ScopeTemplates:
        case SyncObjectType.ScopeParameters:
        case SyncObjectType.SchemaInfo:
        case SyncObjectType.TrackingTable:
          return "Tables";
        case SyncObjectType.ScopeInfoUpdateTrigger:
        case SyncObjectType.ScopeInfoTrigger:
        case SyncObjectType.ScopeTemplateTrigger:
        case SyncObjectType.InsertTrigger:
        case SyncObjectType.UpdateTrigger:
        case SyncObjectType.DeleteTrigger:
          return "Triggers";
        case SyncObjectType.ScopeInfoSequence:
        case SyncObjectType.ScopeTemplateSequence:
        case SyncObjectType.Timestamp:
          return "Sequences";
        case SyncObjectType.TimestampFunction:
        case SyncObjectType.SelectChanges:
        case SyncObjectType.SelectRow:
          return "Functions";
        default:
          return "Procedures";
      }
    }

    /// <summary>
    /// Looks the object up in the connection's schema collection of its kind. A script recorded
    /// with no open connection takes every object as missing.
    /// </summary>
    public bool ObjectExists(SyncObjectType type, string name)
    {
      if (!CanQuery)
        return false;
      string kind = GetKind(type);
      string[] restrictions;
      switch (kind)
      {
        case "Tables": restrictions = GetTableConstraints(name); break;
        case "Triggers": restrictions = GetTriggerContstraints(name); break;
        case "Sequences": restrictions = GetSequenceConstraints(name); break;
        default: restrictions = GetProcedureConstraints(name); break;
      }
      // Functions are listed in the procedures collection.
      return dbConnection.GetSchema(kind == "Functions" ? "Procedures" : kind, restrictions).Rows.Count > 0;
    }

    public bool TableExists(string name)
    {
      return ObjectExists(SyncObjectType.TrackingTable, name);
    }

    protected virtual string[] GetTableConstraints(string name)
    {
      string owner, nameOnly;
      ParseObjectName(name, out owner, out nameOnly);
      return new[] { owner ?? DefaultSchema, nameOnly };
    }

    protected virtual string[] GetProcedureConstraints(string name) { return GetTableConstraints(name); }
    protected virtual string[] GetTriggerContstraints(string name) { return GetTableConstraints(name); }
    protected virtual string[] GetSequenceConstraints(string name) { return GetTableConstraints(name); }

    protected virtual string[] GetTableColumnsConstraints(string name)
    {
      string owner, nameOnly;
      ParseObjectName(name, out owner, out nameOnly);
      return new[] { owner ?? DefaultSchema, nameOnly, null };
    }

    /// <summary>Creates the scope, configuration, template, parameter and version tables, the timestamp function and the scope trigger, and writes the version row.</summary>
    public virtual void CreateStoreObjects()
    {
      CreateObject(SyncObjectType.ScopeInfo);
      CreateObject(SyncObjectType.ScopeInfoConfigData);
      CreateObject(SyncObjectType.ScopeTemplates);
      CreateObject(SyncObjectType.ScopeParameters);
      string schemaInfo = GetFullName(SyncObjectType.SchemaInfo);
      if (!ObjectExists(SyncObjectType.SchemaInfo, schemaInfo))
      {
        CreateObject(SyncObjectType.SchemaInfo, schemaInfo, null);
        ExecuteCommandWithParams(string.Format("INSERT INTO {0} (schema_major_version, schema_minor_version, schema_extended_info) VALUES ({1}p1, {1}p2, {1}p3)", schemaInfo, ParameterMarker),
          new[] { Parameter("p1", RuntimeSchemaVersion.MajorVersion), Parameter("p2", RuntimeSchemaVersion.MinorVersion), Parameter("p3", RuntimeSchemaVersion.ExtendedInfo) });
      }
      CreateObject(SyncObjectType.TimestampFunction);
      CreateObject(SyncObjectType.ScopeInfoUpdateTrigger);
    }

    public virtual void DropStoreObjects()
    {
      DropObject(SyncObjectType.ScopeInfoUpdateTrigger);
      DropObject(SyncObjectType.TimestampFunction);
      DropObject(SyncObjectType.SchemaInfo);
      DropObject(SyncObjectType.ScopeParameters);
      DropObject(SyncObjectType.ScopeTemplates);
      DropObject(SyncObjectType.ScopeInfoConfigData);
      DropObject(SyncObjectType.ScopeInfo);
    }

    // ---------------------------------------------------------------- scope entries

    public virtual string EscapeGuid(Guid guid)
    {
      return "'" + guid.ToString() + "'";
    }

    public virtual void AddScopeConfigEntry(Guid configId, string data)
    {
      ExecuteCommandWithParams(string.Format("INSERT INTO {0} (config_id, config_data, scope_status) VALUES({1}, {2}p1, 'P')", GetFullName(SyncObjectType.ScopeInfoConfigData), EscapeGuid(configId), ParameterMarker),
        new[] { Parameter("p1", data) });
    }

    public void AddScopeParametersEntry(string scopeName, string data)
    {
      ExecuteCommandWithParams(string.Format("INSERT INTO {0} (sync_scope_name, parameter_data) VALUES({1}p1, {1}p2)", GetFullName(SyncObjectType.ScopeParameters), ParameterMarker),
        new[] { Parameter("p1", scopeName), Parameter("p2", data) });
    }

    public void AddScopeEntry(Guid scopeId, string scopeName, Guid configId, string userComment)
    {
      ExecuteCommandWithParams(string.Format("INSERT INTO {0} (scope_id, sync_scope_name, scope_config_id, scope_user_comment) VALUES({1}, {3}p1, {2}, {3}p2)", GetFullName(SyncObjectType.ScopeInfo), EscapeGuid(scopeId), EscapeGuid(configId), ParameterMarker),
        new[] { Parameter("p1", scopeName), Parameter("p2", userComment) });
    }

    public void AddScopeTemplateEntry(string templateName, Guid configId, string userComment)
    {
      ExecuteCommandWithParams(string.Format("INSERT INTO {0} (template_name, config_id, template_description) VALUES({2}p1, {1}, {2}p2)", GetFullName(SyncObjectType.ScopeTemplates), EscapeGuid(configId), ParameterMarker),
        new[] { Parameter("p1", templateName), Parameter("p2", userComment) });
    }

    public void UpdateScopeStatus(Guid configId, char status)
    {
      ExecuteCommandWithParams(string.Format("UPDATE {0} SET scope_status = {2}p1 WHERE config_id = {1}", GetFullName(SyncObjectType.ScopeInfoConfigData), EscapeGuid(configId), ParameterMarker),
        new[] { Parameter("p1", status.ToString()) });
    }

    public void DeleteScopeEntries(string scopeName, Guid configId, bool deleteConfig)
    {
      ExecuteCommandWithParams(string.Format("DELETE FROM {0} WHERE sync_scope_name = {1}p1", GetFullName(SyncObjectType.ScopeInfo), ParameterMarker), new[] { Parameter("p1", scopeName) });
      if (ObjectExists(SyncObjectType.ScopeParameters, GetFullName(SyncObjectType.ScopeParameters)) || !CanQuery)
        ExecuteCommandWithParams(string.Format("DELETE FROM {0} WHERE sync_scope_name = {1}p1", GetFullName(SyncObjectType.ScopeParameters), ParameterMarker), new[] { Parameter("p1", scopeName) });
      if (deleteConfig)
        ExecuteCommand(string.Format("DELETE FROM {0} WHERE config_id = {1}", GetFullName(SyncObjectType.ScopeInfoConfigData), EscapeGuid(configId)));
    }

    public void DeleteTemplateEntries(string templateName, Guid configId)
    {
      ExecuteCommandWithParams(string.Format("DELETE FROM {0} WHERE template_name = {1}p1", GetFullName(SyncObjectType.ScopeTemplates), ParameterMarker), new[] { Parameter("p1", templateName) });
      ExecuteCommand(string.Format("DELETE FROM {0} WHERE config_id = {1}", GetFullName(SyncObjectType.ScopeInfoConfigData), EscapeGuid(configId)));
    }

    private bool EntryExists(SyncObjectType table, string keyColumn, string value)
    {
      BeginConnection();
      try
      {
        if (!ObjectExists(table, GetFullName(table)))
          return false;
        object count = ExecuteScalar(string.Format("SELECT COUNT(*) FROM {0} WHERE {1} = {2}p1", GetFullName(table), keyColumn, ParameterMarker), Parameter("p1", value));
        return Convert.ToInt32(count) > 0;
      }
      finally
      {
        EndConnection();
      }
    }

    public bool ScopeExists(string scopeName)
    {
      return EntryExists(SyncObjectType.ScopeInfo, "sync_scope_name", scopeName);
    }

    public bool TemplateExists(string templateName)
    {
      return EntryExists(SyncObjectType.ScopeTemplates, "template_name", templateName);
    }

    /// <summary>Throws when the scope's configuration is still marked 'P' (a provisioning that did not complete).</summary>
    public void ThrowExceptionIfProvisioning(string scopeName)
    {
      if (!ScopeExists(scopeName))
        return;
      object status = ExecuteScalar(string.Format("SELECT c.scope_status FROM {0} s JOIN {1} c ON c.config_id = s.scope_config_id WHERE s.sync_scope_name = {2}p1",
        GetFullName(SyncObjectType.ScopeInfo), GetFullName(SyncObjectType.ScopeInfoConfigData), ParameterMarker), Parameter("p1", scopeName));
      if (status as string == "P")
        throw new DbProvisioningException(string.Format("The scope '{0}' is being provisioned. Wait until its provisioning completes.", scopeName));
    }

    /// <summary>
    /// Compares the store's version row with the runtime's. A store not provisioned yet passes,
    /// unless it must exist (reading a template).
    /// </summary>
    public void VerifyRuntimeAndSchemaVersionsMatch(bool storeMustExist)
    {
      if (!CanQuery)
        return;
      string schemaInfo = GetFullName(SyncObjectType.SchemaInfo);
      if (!ObjectExists(SyncObjectType.SchemaInfo, schemaInfo))
      {
        if (storeMustExist)
          throw new DbProvisioningException("The database is not provisioned for synchronization.");
        return;
      }
      BeginConnection();
      try
      {
        using (DbCommand command = CreateCommand(string.Format("SELECT schema_major_version, schema_minor_version, schema_extended_info FROM {0}", schemaInfo), null))
        using (DbDataReader reader = command.ExecuteReader())
        {
          if (!reader.Read())
            return;
          var stored = new DbSyncSchemaInfo(Convert.ToInt32(reader.GetValue(0)), Convert.ToInt32(reader.GetValue(1)), reader.IsDBNull(2) ? null : reader.GetString(2));
          if (stored != RuntimeSchemaVersion)
            throw new DbProvisioningException(string.Format("The database holds synchronization objects of version {0}; this runtime uses version {1}.", stored, RuntimeSchemaVersion));
        }
      }
      finally
      {
        EndConnection();
      }
    }

    private SyncProviderScopeConfiguration ReadConfiguration(string commandText, string name)
    {
      BeginConnection();
      try
      {
        using (DbCommand command = CreateCommand(commandText, new[] { Parameter("p1", name) }))
        using (DbDataReader reader = command.ExecuteReader())
        {
          if (!reader.Read())
            return null;
          object id = reader.GetValue(0);
          var config = SyncUtils.DeserializeObject<SyncProviderScopeConfiguration>(reader.GetString(1));
          config.ConfigurationId = id is byte[] ? new Guid((byte[])id) : new Guid(id.ToString());
          return config;
        }
      }
      finally
      {
        EndConnection();
      }
    }

    public SyncProviderScopeConfiguration ReadScopeConfiguration(string scopeName)
    {
      return ReadConfiguration(string.Format("SELECT c.config_id, c.config_data FROM {0} s JOIN {1} c ON c.config_id = s.scope_config_id WHERE s.sync_scope_name = {2}p1",
        GetFullName(SyncObjectType.ScopeInfo), GetFullName(SyncObjectType.ScopeInfoConfigData), ParameterMarker), scopeName);
    }

    public SyncProviderScopeConfiguration ReadScopeConfigurationForTemplate(string templateName)
    {
      SyncProviderScopeConfiguration config = ReadConfiguration(string.Format("SELECT c.config_id, c.config_data FROM {0} t JOIN {1} c ON c.config_id = t.config_id WHERE t.template_name = {2}p1",
        GetFullName(SyncObjectType.ScopeTemplates), GetFullName(SyncObjectType.ScopeInfoConfigData), ParameterMarker), templateName);
      if (config == null)
        throw new DbProvisioningException(string.Format("The template '{0}' does not exist.", templateName));
      return config;
    }

    /// <summary>Whether another scope or template than the given one refers to the configuration.</summary>
    public bool ConfigurationShared(Guid configId, string exceptScope)
    {
      object scopes = ExecuteScalar(string.Format("SELECT COUNT(*) FROM {0} WHERE scope_config_id = {1} AND sync_scope_name <> {2}p1", GetFullName(SyncObjectType.ScopeInfo), EscapeGuid(configId), ParameterMarker), Parameter("p1", exceptScope ?? string.Empty));
      if (Convert.ToInt32(scopes) > 0)
        return true;
      if (!ObjectExists(SyncObjectType.ScopeTemplates, GetFullName(SyncObjectType.ScopeTemplates)))
        return false;
      object templates = ExecuteScalar(string.Format("SELECT COUNT(*) FROM {0} WHERE config_id = {1} AND template_name <> {2}p1", GetFullName(SyncObjectType.ScopeTemplates), EscapeGuid(configId), ParameterMarker), Parameter("p1", exceptScope ?? string.Empty));
      return Convert.ToInt32(templates) > 0;
    }

    /// <summary>The names of all scopes in the store.</summary>
    public List<string> GetScopeNames()
    {
      var names = new List<string>();
      if (!ObjectExists(SyncObjectType.ScopeInfo, GetFullName(SyncObjectType.ScopeInfo)))
        return names;
      BeginConnection();
      try
      {
        using (DbCommand command = CreateCommand(string.Format("SELECT sync_scope_name FROM {0}", GetFullName(SyncObjectType.ScopeInfo)), null))
        using (DbDataReader reader = command.ExecuteReader())
          while (reader.Read())
            names.Add(reader.GetString(0));
      }
      finally
      {
        EndConnection();
      }
      return names;
    }

    // ---------------------------------------------------------------- table metadata

    /// <summary>The columns of a table, from the connection's "Columns" schema collection, with their key flags.</summary>
    public List<DbSyncColumnDescription> GetTableColumns(string tableName)
    {
      var columns = new List<DbSyncColumnDescription>();
      BeginConnection();
      try
      {
        DataTable table = dbConnection.GetSchema("Columns", GetTableColumnsConstraints(tableName));
        List<string> primaryKeys = GetPrimaryKeys(UnqoteName(tableName));
        DataRow[] rows = table.Select(string.Empty, table.Columns.Contains("Position") ? "Position" : string.Empty);
        foreach (DataRow row in rows)
        {
          string type;
          int length, precision, scale;
          bool nullable;
          GetDataType(row, out type, out length, out precision, out scale, out nullable);
          var column = new DbSyncColumnDescription { UnquotedName = (string)row["Name"], Type = type, IsNullable = nullable };
          if (length > 0)
            column.Size = length.ToString();
          else if (precision > 0)
            column.Size = scale > 0 ? precision + "," + scale : precision.ToString();
          column.IsPrimaryKey = primaryKeys.Contains(column.UnquotedName);
          if (column.IsPrimaryKey)
            column.IsNullable = false;
          columns.Add(column);
        }
      }
      finally
      {
        EndConnection();
      }
      return columns;
    }

    protected virtual List<string> GetPrimaryKeys(string tableName)
    {
      return new List<string>();
    }

    /// <summary>The key and filter columns an existing tracking table holds; none when it does not exist yet.</summary>
    public IEnumerable<DbSyncColumnDescription> GetTrackingTableColumns(string trackingTableName)
    {
      var result = new List<DbSyncColumnDescription>();
      if (!TableExists(trackingTableName))
        return result;
      foreach (DbSyncColumnDescription column in GetTableColumns(trackingTableName))
        if (Array.IndexOf(TrackingMetadataColumns, column.UnquotedName.ToLowerInvariant()) < 0)
          result.Add(column);
      return result;
    }

    // ---------------------------------------------------------------- table templates

    protected virtual string GetColumnName(DbSyncColumnDescription column)
    {
      return QuoteName(column.UnquotedName);
    }

    protected virtual string GetColumnTypeDefinition(DbSyncColumnDescription column)
    {
      return (string.IsNullOrEmpty(column.Size) ? column.Type : column.Type + "(" + column.Size + ")") + (column.IsNullable ? " NULL" : " NOT NULL");
    }

    protected virtual string GetColumnTypeParameterDefinition(DbSyncColumnDescription column)
    {
      return column.Type;
    }

    protected virtual string GetFilterParameterDefinition(DbParameter filterParameter)
    {
      return string.Format("{0} {1}", filterParameter.ParameterName, filterParameter.DbType);
    }

    /// <summary>"name TYPE(size) NULL", as a column of a CREATE or ALTER TABLE.</summary>
    public string GetColumnDefinition(DbSyncColumnDescription column)
    {
      return GetColumnName(column) + " " + GetColumnTypeDefinition(column);
    }

    /// <summary>The procedure parameter that carries a column's value.</summary>
    protected string GetParameterName(DbSyncColumnDescription column)
    {
      return "p_" + column.UnquotedName;
    }

    public string ConvertColumnsList(IEnumerable<DbSyncColumnDescription> columns, Func<DbSyncColumnDescription, string> convert, string separator)
    {
      var parts = new List<string>();
      foreach (DbSyncColumnDescription column in columns)
        parts.Add(convert(column));
      return string.Join(separator, parts.ToArray());
    }

    /// <summary>
    /// The names and SQL fragments the table templates take: definitions, lists and conditions over
    /// the key, filter and other columns; the base table has the alias "base", the tracking table "side".
    /// </summary>
    public virtual TableTemplateParameters CreateTableTemplateParameters(string tableName, string trackingTableName, string trackingTableNameShort,
      IEnumerable<DbSyncColumnDescription> columns, IEnumerable<DbSyncColumnDescription> filterColumns, IEnumerable<DbParameter> filterParameters, string filterClause)
    {
      var all = new List<DbSyncColumnDescription>(columns);
      var key = all.FindAll(c => c.IsPrimaryKey);
      var nonKey = all.FindAll(c => !c.IsPrimaryKey);
      var filterOnly = new List<DbSyncColumnDescription>();
      foreach (DbSyncColumnDescription column in filterColumns)
        if (!key.Exists(k => new TrakingTableColumnComparer().Equals(k, column)))
          filterOnly.Add(column);
      var filterParams = new List<string>();
      foreach (DbParameter parameter in filterParameters)
        filterParams.Add(GetFilterParameterDefinition(parameter));

      var p = new TableTemplateParameters();
      p.ScopeInfoTable = GetFullName(SyncObjectType.ScopeInfo);
      p.Table = tableName;
      p.TrackingTable = trackingTableName;
      p.TrackingTableNameShort = trackingTableNameShort;
      p.TableAlias = "base";
      p.TrackingTableAlias = "side";
      p.ColumnsDefinition = ConvertColumnsList(all, GetColumnDefinition, ",\n  ");
      p.PrimaryKeyColumnsDefinition = ConvertColumnsList(key, GetColumnDefinition, ",\n  ");
      p.FilterColumnsDefinition = ConvertColumnsList(filterOnly, c => ",\n  " + GetColumnDefinition(c), string.Empty);
      p.PrimaryKeyColumns = ConvertColumnsList(key, GetColumnName, ", ");
      p.PrimaryKeyParametersDefinition = ConvertColumnsList(key, c => GetParameterName(c) + " IN " + GetColumnTypeParameterDefinition(c), ",\n  ");
      p.ParametersDefinition = ConvertColumnsList(all, c => GetParameterName(c) + " IN " + GetColumnTypeParameterDefinition(c), ",\n  ");
      p.FilterParametersDefinition = filterParams.Count == 0 ? string.Empty : ",\n  " + string.Join(",\n  ", filterParams.ToArray());
      p.TableNonPkColumnsList = ConvertColumnsList(nonKey, c => ", base." + GetColumnName(c), string.Empty);
      p.TableNonPkColumnsListCount = nonKey.Count;
      p.TrackingTablePkColumnsList = ConvertColumnsList(key, c => "side." + GetColumnName(c), ", ");
      p.TrackingTablePkColumnsListCount = key.Count;
      p.TableInsertColumns = ConvertColumnsList(all, GetColumnName, ", ");
      p.TableInsertParameters = ConvertColumnsList(all, GetParameterName, ", ");
      p.InsertPrimaryKeyColumns = ConvertColumnsList(key, GetColumnName, ", ");
      p.InsertPrimaryKeyParameters = ConvertColumnsList(key, GetParameterName, ", ");
      p.TableUpdateColumns = nonKey.Count == 0 ? ConvertColumnsList(key, c => GetColumnName(c) + " = " + GetParameterName(c), ", ")
        : ConvertColumnsList(nonKey, c => GetColumnName(c) + " = " + GetParameterName(c), ", ");
      p.TablePrimaryKeyColumnsList = ConvertColumnsList(key, c => "base." + GetColumnName(c), ", ");
      p.TablePrimaryKeyCondition = ConvertColumnsList(key, c => "base." + GetColumnName(c) + " = " + GetParameterName(c), " AND ");
      p.TrackingTablePrimaryKeyCondition = ConvertColumnsList(key, c => "side." + GetColumnName(c) + " = " + GetParameterName(c), " AND ");
      p.TrackingTablePrimaryKeyConditionWithoutAlias = ConvertColumnsList(key, c => GetColumnName(c) + " = " + GetParameterName(c), " AND ");
      p.JoinCondition = ConvertColumnsList(key, c => "base." + GetColumnName(c) + " = side." + GetColumnName(c), " AND ");
      p.FilterCondition = string.IsNullOrEmpty(filterClause) ? "1 = 1" : filterClause;
      p.GetNewTimestamp = LocalCreatePeerTimestamp;
      p.SequenceTimestamp = GetSequenceTimestampName();
      return p;
    }

    public virtual void AddNewFilterColumn(string trackingTable, IEnumerable<DbSyncColumnDescription> newFilterColumns)
    {
      foreach (DbSyncColumnDescription column in newFilterColumns)
        ExecuteCommand(string.Format("ALTER TABLE {0} ADD {1}", trackingTable, GetColumnDefinition(column)));
    }

    public abstract string PopulateTrackingTableNewFilterColumns(string tableName, string trackingTableName, IEnumerable<DbSyncColumnDescription> primaryKey, IEnumerable<DbSyncColumnDescription> filterColumns);
  }
}
