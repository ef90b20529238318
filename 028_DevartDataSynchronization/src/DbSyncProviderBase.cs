using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// The runtime side of a provisioned scope on one database: the scope's entry in the scope
  /// table (its id, local id, knowledge and cleanup knowledge, timestamp), read inside the
  /// enumeration transaction that a provider creates. A provider also says which transaction
  /// changes are applied in (CreateApplicationTransaction).
  /// </summary>
  public abstract class DbSyncProviderBase
  {
    /// <summary>{0} is the forgotten knowledge column, {1} the scope table.</summary>
    protected const string SelectScopeInfo =
      "SELECT scope_id, scope_local_id, scope_sync_knowledge, {0}, scope_timestamp FROM {1} WHERE sync_scope_name = :sync_scope_name";

    internal SyncConnection syncConnection;
    private DbConnection connection;

    protected DbSyncProviderBase(string scopeName, DbConnection connection)
      : this(scopeName, connection, string.Empty, null)
    {
    }

    protected DbSyncProviderBase(string scopeName, DbConnection connection, string objectPrefix, string objectSchema)
    {
      ScopeName = scopeName;
      syncConnection = CreateSyncConnection(connection);
      Connection = connection;
      ObjectPrefix = objectPrefix;
      if (objectSchema != null)
        ObjectSchema = objectSchema;
      Initialize();
    }

    internal abstract SyncConnection CreateSyncConnection(DbConnection connection);

    public string ScopeName { get; set; }

    public DbConnection Connection
    {
      get { return connection; }
      set { connection = value; syncConnection.DbConnection = value; }
    }

    public string ObjectPrefix
    {
      get { return syncConnection.DefaultObjectPrefix; }
      set { syncConnection.DefaultObjectPrefix = value ?? string.Empty; }
    }

    public string ObjectSchema
    {
      get { return syncConnection.DefaultSchema; }
      set { syncConnection.DefaultSchema = value; }
    }

    /// <summary>The scope table's column that holds the knowledge forgotten by tombstone cleanup.</summary>
    protected string ScopeForgottenKnowledgeColName { get; set; }

    public Guid ScopeId { get; private set; }
    public int ScopeLocalId { get; private set; }
    public byte[] ScopeKnowledge { get; private set; }
    public byte[] ScopeForgottenKnowledge { get; private set; }
    public long ScopeTimestamp { get; private set; }

    protected virtual void Initialize()
    {
      ScopeForgottenKnowledgeColName = "scope_tombstone_cleanup_knowledge";
    }

    protected virtual IDbCommand CreateSelectScopeInfoCommand()
    {
      IDbCommand command = Connection.CreateCommand();
      command.CommandText = string.Format(SelectScopeInfo, ScopeForgottenKnowledgeColName, syncConnection.GetFullName(SyncObjectType.ScopeInfo));
      IDbDataParameter parameter = command.CreateParameter();
      parameter.ParameterName = "sync_scope_name";
      command.Parameters.Add(parameter);
      return command;
    }

    protected virtual IDbTransaction CreateApplicationTransaction()
    {
      return Connection.BeginTransaction();
    }

    protected virtual IDbTransaction CreateEnumerationTransaction()
    {
      return Connection.BeginTransaction();
    }

    /// <summary>
    /// Reads the scope's entry into ScopeId, ScopeLocalId, ScopeKnowledge, ScopeForgottenKnowledge
    /// and ScopeTimestamp; false when the scope is not provisioned on this database.
    /// </summary>
    public bool ReadScopeInfo()
    {
      if (string.IsNullOrEmpty(ScopeName))
        throw new InvalidOperationException("ScopeName is not set.");
      syncConnection.BeginConnection();
      try
      {
        using (IDbTransaction transaction = CreateEnumerationTransaction())
        using (IDbCommand command = CreateSelectScopeInfoCommand())
        {
          command.Transaction = transaction;
          ((IDbDataParameter)command.Parameters["sync_scope_name"]).Value = ScopeName;
          bool found;
          using (IDataReader reader = command.ExecuteReader())
          {
            found = reader.Read();
            if (found)
            {
              object id = reader.GetValue(0);
              ScopeId = id is byte[] ? new Guid((byte[])id) : id is Guid ? (Guid)id : new Guid(id.ToString());
              ScopeLocalId = reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader.GetValue(1));
              ScopeKnowledge = reader.IsDBNull(2) ? null : (byte[])reader.GetValue(2);
              ScopeForgottenKnowledge = reader.IsDBNull(3) ? null : (byte[])reader.GetValue(3);
              ScopeTimestamp = reader.IsDBNull(4) ? 0 : Convert.ToInt64(reader.GetValue(4));
            }
          }
          transaction.Commit();
          return found;
        }
      }
      finally
      {
        syncConnection.EndConnection();
      }
    }
  }
}
