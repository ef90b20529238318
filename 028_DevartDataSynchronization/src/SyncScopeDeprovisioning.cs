using System;
using System.Data.Common;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>
  /// Removes what provisioning made: a scope (its entries, and the objects of its tables when no
  /// other scope or template shares its configuration), a template, or the whole store.
  /// </summary>
  public abstract class SyncScopeDeprovisioning
  {
    internal SyncConnection syncConnection;

    internal abstract SyncConnection CreateSyncConnection(DbConnection connection);

    /// <summary>The adapter routines dropped as procedures.</summary>
    protected abstract string[] GetAdapterProcedures(SyncProviderAdapterConfiguration adapterConfiguration);

    /// <summary>The adapter routines dropped as functions.</summary>
    protected abstract string[] GetAdapterFunctions(SyncProviderAdapterConfiguration adapterConfiguration);

    protected SyncScopeDeprovisioning(DbConnection connection)
    {
      if (connection == null)
        throw new ArgumentNullException("connection");
      syncConnection = CreateSyncConnection(connection);
    }

    public int CommandTimeout
    {
      get { return syncConnection.CommandTimeout; }
      set { syncConnection.CommandTimeout = value; }
    }

    public string ObjectPrefix
    {
      get { return syncConnection.DefaultObjectPrefix; }
      set { syncConnection.DefaultObjectPrefix = value; }
    }

    public string ObjectSchema
    {
      get { return syncConnection.DefaultSchema; }
      set { syncConnection.DefaultSchema = value; }
    }

    public void DeprovisionScope(string scopeName)
    {
      if (string.IsNullOrEmpty(scopeName))
        throw new ArgumentException("scopeName");
      Run(() =>
      {
        SyncProviderScopeConfiguration config = syncConnection.ReadScopeConfiguration(scopeName);
        if (config == null)
          throw new DbProvisioningException(string.Format("The scope '{0}' does not exist.", scopeName));
        bool shared = syncConnection.ConfigurationShared(config.ConfigurationId, scopeName);
        if (!shared)
          DropAdapterObjects(config);
        syncConnection.DeleteScopeEntries(scopeName, config.ConfigurationId, !shared);
      });
    }

    public void DeprovisionTemplate(string templateName)
    {
      if (string.IsNullOrEmpty(templateName))
        throw new ArgumentException("templateName");
      Run(() =>
      {
        SyncProviderScopeConfiguration config = syncConnection.ReadScopeConfigurationForTemplate(templateName);
        if (syncConnection.ConfigurationShared(config.ConfigurationId, templateName))
          throw new DbProvisioningException(string.Format("Scopes made from the template '{0}' still exist; deprovision them first.", templateName));
        DropAdapterObjects(config);
        syncConnection.DeleteTemplateEntries(templateName, config.ConfigurationId);
      });
    }

    /// <summary>Deprovisions every scope, then drops the store objects.</summary>
    public void DeprovisionStore()
    {
      Run(() =>
      {
        foreach (string scope in syncConnection.GetScopeNames())
        {
          SyncProviderScopeConfiguration config = syncConnection.ReadScopeConfiguration(scope);
          if (config != null)
            DropAdapterObjects(config);
        }
        syncConnection.DropStoreObjects();
      });
    }

    private void Run(Action action)
    {
      syncConnection.BeginConnection();
      try
      {
        syncConnection.VerifyRuntimeAndSchemaVersionsMatch(true);
        action();
      }
      catch (Exception ex)
      {
        SyncTracer.Error("Caught exception: {0}", ex);
        throw;
      }
      finally
      {
        syncConnection.EndConnection();
      }
    }

    /// <summary>Drops the triggers, routines and tracking table of each table of the configuration.</summary>
    private void DropAdapterObjects(SyncProviderScopeConfiguration config)
    {
      foreach (SyncProviderAdapterConfiguration adapter in config.AdapterConfigurations)
      {
        string table = syncConnection.UnqoteName(adapter.TableName);
        table = table.Substring(table.LastIndexOf('.') + 1);
        foreach (SyncObjectType trigger in new[] { SyncObjectType.InsertTrigger, SyncObjectType.UpdateTrigger, SyncObjectType.DeleteTrigger })
          syncConnection.DropObject(trigger, syncConnection.GetTableObjectName(trigger, ObjectSchema, ObjectPrefix, table));
        foreach (string procedure in GetAdapterProcedures(adapter))
          if (!string.IsNullOrEmpty(procedure))
            syncConnection.DropObject(SyncObjectType.Insert, procedure);
        foreach (string function in GetAdapterFunctions(adapter))
          if (!string.IsNullOrEmpty(function))
            syncConnection.DropObject(SyncObjectType.SelectChanges, function);
        syncConnection.DropObject(SyncObjectType.TrackingTable, syncConnection.GetTableObjectName(SyncObjectType.TrackingTable, ObjectSchema, ObjectPrefix, table));
      }
    }
  }
}
