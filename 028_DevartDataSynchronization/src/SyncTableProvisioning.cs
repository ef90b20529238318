using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>Whether a provisioning creates a scope or a template that scopes are made from.</summary>
  public enum SyncScopeProvisioningType
  {
    Scope,
    Template,
    Default = Scope
  }

  public class SyncTableProvisioningCollection : Collection<SyncTableProvisioning>
  {
  }

  /// <summary>
  /// Provisions the change tracking of one table: its tracking table, the triggers that fill it,
  /// and the routines the synchronization adapter calls. Each step follows its creation option.
  /// </summary>
  public abstract class SyncTableProvisioning
  {
    internal SyncConnection syncConnection;
    private readonly DbSyncTableDescription description;
    private string selectChangesProcName;

    internal SyncTableProvisioning(SyncConnection connection, DbSyncTableDescription tableDescription)
    {
      if (connection == null)
        throw new ArgumentNullException("connection");
      if (tableDescription == null)
        throw new ArgumentNullException("tableDescription");
      syncConnection = connection;
      description = tableDescription;
      ObjectPrefix = connection.DefaultObjectPrefix;
      ObjectSchema = connection.DefaultSchema;
      FilterColumns = new Collection<DbSyncColumnDescription>();
      FilterParameters = new Collection<DbParameter>();
      CreateTable = DbSyncCreationOption.CreateOrUseExisting;
      CreateTrackingTable = DbSyncCreationOption.CreateOrUseExisting;
      PopulateTrackingTable = DbSyncCreationOption.CreateOrUseExisting;
      CreateTriggers = DbSyncCreationOption.CreateOrUseExisting;
      CreateProcedures = DbSyncCreationOption.CreateOrUseExisting;
      CreateProceduresForAdditionalScope = DbSyncCreationOption.Skip;
    }

    public string ObjectPrefix { get; set; }
    public string ObjectSchema { get; set; }
    public DbSyncCreationOption CreateTable { get; set; }
    public DbSyncCreationOption CreateTrackingTable { get; set; }
    public DbSyncCreationOption PopulateTrackingTable { get; set; }
    public DbSyncCreationOption CreateTriggers { get; set; }
    public DbSyncCreationOption CreateProcedures { get; set; }
    public DbSyncCreationOption CreateProceduresForAdditionalScope { get; set; }

    /// <summary>Columns the filter clause reads; the tracking table keeps a copy of them.</summary>
    public Collection<DbSyncColumnDescription> FilterColumns { get; private set; }

    /// <summary>The WHERE condition over the base table (alias "base") that a scope's changes must meet.</summary>
    public string FilterClause { get; set; }

    /// <summary>Parameters the filter clause uses; a template declares them, each scope from it gives their values.</summary>
    public Collection<DbParameter> FilterParameters { get; private set; }

    /// <summary>Set for tables populated from a template.</summary>
    public bool FromTemplate { get; set; }

    public string LocalName { get { return description.LocalName; } }
    public string GlobalName { get { return description.GlobalName; } }
    public DbSyncColumnDescriptionCollection Columns { get { return description.Columns; } }

    public int CommandTimeout
    {
      get { return syncConnection.CommandTimeout; }
      set { syncConnection.CommandTimeout = value; }
    }

    internal string TableName { get { return syncConnection.QualifiedName(LocalName); } }
    internal string TrackingTableName { get { return ObjectName(SyncObjectType.TrackingTable); } }
    /// <summary>Derived from the table name, unless set (a table from a template keeps the template's).</summary>
    public string SelectChangesProcName
    {
      get { return selectChangesProcName ?? ObjectName(SyncObjectType.SelectChanges); }
      set { selectChangesProcName = value; }
    }
    public string SelectRowProcName { get { return ObjectName(SyncObjectType.SelectRow); } }
    public string InsertProcName { get { return ObjectName(SyncObjectType.Insert); } }
    public string UpdateProcName { get { return ObjectName(SyncObjectType.Update); } }
    public string DeleteProcName { get { return ObjectName(SyncObjectType.Delete); } }
    public string InsertMetadataProcName { get { return ObjectName(SyncObjectType.InsertMetadata); } }
    public string UpdateMetadataProcName { get { return ObjectName(SyncObjectType.UpdateMetadata); } }
    public string DeleteMetadataProcName { get { return ObjectName(SyncObjectType.DeleteMetadata); } }

    private string ObjectName(SyncObjectType type)
    {
      return syncConnection.GetTableObjectName(type, ObjectSchema, ObjectPrefix, TableNameOnly);
    }

    private string TableNameOnly
    {
      get
      {
        string name = syncConnection.UnqoteName(LocalName);
        return name.Substring(name.LastIndexOf('.') + 1);
      }
    }

    /// <summary>Provisions the table with its own connection handling.</summary>
    public void Apply()
    {
      Apply(null);
    }

    /// <summary>Provisions the table inside the given transaction.</summary>
    public void Apply(DbTransaction transaction)
    {
      syncConnection.Transaction = transaction;
      try
      {
        Provision();
      }
      finally
      {
        syncConnection.Transaction = null;
      }
    }

    /// <summary>The statements Apply would run, for reading; nothing is sent to the database.</summary>
    public string Script()
    {
      syncConnection.BeginScriptRecording();
      try
      {
        Provision();
        return syncConnection.Script;
      }
      finally
      {
        syncConnection.EndScriptRecording();
      }
    }

    internal SyncProviderAdapterConfiguration GetAdapterConfig()
    {
      var config = new SyncProviderAdapterConfiguration();
      config.TableName = TableName;
      config.GlobalTableName = GlobalName;
      foreach (DbSyncColumnDescription column in Columns)
        config.Columns.Add(column);
      foreach (DbSyncColumnDescription column in FilterColumns)
        config.FilterColumns.Add(column.UnquotedName);
      config.FilterClause = FilterClause;
      foreach (DbParameter parameter in FilterParameters)
        config.FilterParameters.Add(new SyncProviderFilterParameter(parameter));
      config.SelectChangesProcName = SelectChangesProcName;
      config.SelectRowProcName = SelectRowProcName;
      config.InsertProcName = InsertProcName;
      config.UpdateProcName = UpdateProcName;
      config.DeleteProcName = DeleteProcName;
      config.InsertMetadataProcName = InsertMetadataProcName;
      config.UpdateMetadataProcName = UpdateMetadataProcName;
      config.DeleteMetadataProcName = DeleteMetadataProcName;
      return config;
    }

    private bool Wanted(DbSyncCreationOption option, SyncObjectType type, string name)
    {
      return option == DbSyncCreationOption.Create
        || option == DbSyncCreationOption.CreateOrUseExisting && !syncConnection.ObjectExists(type, name);
    }

    internal void Provision()
    {
      if (Columns.Count == 0)
        throw new DbProvisioningException(string.Format("The table '{0}' has no columns in its description.", LocalName));
      var key = new List<DbSyncColumnDescription>();
      foreach (DbSyncColumnDescription column in Columns)
        if (column.IsPrimaryKey)
          key.Add(column);
      if (key.Count == 0)
        throw new DbProvisioningException(string.Format("The table '{0}' has no primary key column in its description.", LocalName));

      syncConnection.BeginConnection();
      try
      {
        string trackingShort = TableNameOnly.Length > 25 ? TableNameOnly.Substring(0, 25) : TableNameOnly;
        TableTemplateParameters parameters = syncConnection.CreateTableTemplateParameters(TableName, TrackingTableName, trackingShort,
          Columns, FilterColumns, FilterParameters, FilterClause);

        if (Wanted(CreateTable, SyncObjectType.TrackingTable, TableName))
          syncConnection.ExecuteCommand(string.Format("CREATE TABLE {0} (\n  {1},\n  PRIMARY KEY ({2}))", TableName, parameters.ColumnsDefinition, parameters.PrimaryKeyColumns));

        if (CreateTrackingTable != DbSyncCreationOption.Skip)
        {
          if (Wanted(CreateTrackingTable, SyncObjectType.TrackingTable, TrackingTableName))
            syncConnection.CreateObject(SyncObjectType.TrackingTable, TrackingTableName, parameters);
          else
          {
            // An existing tracking table takes the filter columns it lacks, filled from the base table.
            var present = new List<DbSyncColumnDescription>(syncConnection.GetTrackingTableColumns(TrackingTableName));
            var added = new List<DbSyncColumnDescription>();
            foreach (DbSyncColumnDescription column in FilterColumns)
              if (!present.Exists(c => new TrakingTableColumnComparer().Equals(c, column)))
                added.Add(column);
            if (added.Count > 0)
            {
              syncConnection.AddNewFilterColumn(TrackingTableName, added);
              syncConnection.ExecuteCommand(syncConnection.PopulateTrackingTableNewFilterColumns(TableName, TrackingTableName, key, added));
            }
          }
        }

        if (PopulateTrackingTable != DbSyncCreationOption.Skip)
        {
          // Rows already in the base table get tracking rows; their filter values are copied after.
          syncConnection.CreateObject(SyncObjectType.PopulateTrackingTable, TrackingTableName, parameters);
          var filterOnly = new List<DbSyncColumnDescription>();
          foreach (DbSyncColumnDescription column in FilterColumns)
            if (!key.Exists(k => new TrakingTableColumnComparer().Equals(k, column)))
              filterOnly.Add(column);
          if (filterOnly.Count > 0)
            syncConnection.ExecuteCommand(syncConnection.PopulateTrackingTableNewFilterColumns(TableName, TrackingTableName, key, filterOnly));
        }

        if (CreateTriggers != DbSyncCreationOption.Skip)
          foreach (SyncObjectType trigger in new[] { SyncObjectType.InsertTrigger, SyncObjectType.UpdateTrigger, SyncObjectType.DeleteTrigger })
          {
            string name = ObjectName(trigger);
            if (Wanted(CreateTriggers, trigger, name))
              syncConnection.CreateObject(trigger, name, parameters);
          }

        if (CreateProcedures != DbSyncCreationOption.Skip)
          foreach (SyncObjectType routine in new[] { SyncObjectType.SelectChanges, SyncObjectType.SelectRow, SyncObjectType.Insert, SyncObjectType.Update,
            SyncObjectType.Delete, SyncObjectType.InsertMetadata, SyncObjectType.UpdateMetadata, SyncObjectType.DeleteMetadata })
          {
            string name = routine == SyncObjectType.SelectChanges ? SelectChangesProcName : ObjectName(routine);
            if (Wanted(CreateProcedures, routine, name))
              syncConnection.CreateObject(routine, name, parameters);
          }
        else if (CreateProceduresForAdditionalScope != DbSyncCreationOption.Skip && FilterParameters.Count > 0)
        {
          // A scope that reuses the tables of another gets its own select-changes routine for its filter.
          string name = SelectChangesProcName;
          if (Wanted(CreateProceduresForAdditionalScope, SyncObjectType.SelectChanges, name))
            syncConnection.CreateObject(SyncObjectType.SelectChanges, name, parameters);
        }
      }
      finally
      {
        syncConnection.EndConnection();
      }
    }
  }
}
