using System;
using System.Collections.ObjectModel;
using Microsoft.Synchronization.Data;

namespace Devart.Data.Synchronization
{
  /// <summary>Builds scope descriptions from a provisioned scope, and table descriptions from a table's metadata.</summary>
  internal static class SyncDescriptionBuilder
  {
    public static DbSyncScopeDescription GetDescriptionForScope(SyncConnection connection, string objectPrefix, string objectSchema, string scopeName)
    {
      if (string.IsNullOrEmpty(scopeName))
        throw new ArgumentException("scopeName");
      connection.DefaultObjectPrefix = objectPrefix ?? string.Empty;
      if (!string.IsNullOrEmpty(objectSchema))
        connection.DefaultSchema = objectSchema;
      connection.BeginConnection();
      try
      {
        SyncProviderScopeConfiguration config = connection.ReadScopeConfiguration(scopeName);
        if (config == null)
          throw new DbProvisioningException(string.Format("The scope '{0}' does not exist.", scopeName));
        var scope = new DbSyncScopeDescription(scopeName);
        foreach (SyncProviderAdapterConfiguration adapter in config.AdapterConfigurations)
        {
          var table = new DbSyncTableDescription();
          table.LocalName = connection.UnqoteName(adapter.TableName);
          table.GlobalName = adapter.GlobalTableName;
          foreach (DbSyncColumnDescription column in adapter.Columns)
            table.Columns.Add(column);
          scope.Tables.Add(table);
        }
        return scope;
      }
      finally
      {
        connection.EndConnection();
      }
    }

    public static DbSyncTableDescription GetDescriptionForTable(SyncConnection connection, string tableName)
    {
      return GetDescriptionForTable(connection, tableName, null);
    }

    /// <summary>The table's columns, all of them or only the named ones (the key columns always).</summary>
    public static DbSyncTableDescription GetDescriptionForTable(SyncConnection connection, string tableName, Collection<string> columnNames)
    {
      if (string.IsNullOrEmpty(tableName))
        throw new ArgumentException("tableName");
      var table = new DbSyncTableDescription(connection.UnqoteName(tableName));
      foreach (DbSyncColumnDescription column in connection.GetTableColumns(tableName))
        if (columnNames == null || column.IsPrimaryKey || columnNames.Contains(column.UnquotedName))
          table.Columns.Add(column);
      if (table.Columns.Count == 0)
        throw new DbProvisioningException(string.Format("The table '{0}' was not found.", tableName));
      return table;
    }
  }
}
