using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  /// <summary>
  /// Oracle operation preparer: drops the "dbo." prefix and foreign-key operations as the provider
  /// settings say, opens the migrations of an idempotent script (UpdateDatabaseOperation) and
  /// rejects operations Oracle migrations cannot write.
  /// </summary>
  internal class OracleOperationPreparer : OperationPreparer
  {
    private readonly CommandContext manifest;
    private readonly object connectionContext;
    private readonly object commandContext;
    private readonly object providerContext;
    private DateTime lastRunTime;

    internal OracleOperationPreparer(CommandContext manifest, object connectionContext, object commandContext, object providerContext, DateTime lastRunTime)
    {
      this.manifest = manifest;
      this.connectionContext = connectionContext;
      this.commandContext = commandContext;
      this.providerContext = providerContext;
      this.lastRunTime = lastRunTime;
    }

    internal override List<MigrationOperation> Prepare(IEnumerable<MigrationOperation> migrationOperations)
    {
      List<MigrationOperation> result = new List<MigrationOperation>();
      Add(result, migrationOperations);
      lastRunTime = DateTime.Now;
      return result;
    }

    private void Add(List<MigrationOperation> result, IEnumerable<MigrationOperation> migrationOperations)
    {
      foreach (MigrationOperation operation in new DboSchemaRewriter().RewriteOperations(migrationOperations))
      {
        switch (operation.GetOperationKind())
        {
          case OperationKind.UpdateDatabaseOperation:
            // Only an update script (-Script) carries the whole migration list in one operation.
            if (!ScriptMode)
              throw new NotSupportedException("UpdateDatabaseOperation is only generated for scripts.");
            foreach (UpdateDatabaseOperation.Migration migration in ((UpdateDatabaseOperation)operation).Migrations)
              Add(result, migration.Operations);
            break;
          case OperationKind.CreateProcedureOperation:
          case OperationKind.DropProcedureOperation:
          case OperationKind.MoveProcedureOperation:
          case OperationKind.RenameProcedureOperation:
            throw new NotSupportedException(operation.GetType().Name + " is not supported by Oracle migrations.");
          case OperationKind.AddForeignKeyOperation:
          case OperationKind.DropForeignKeyOperation:
            // With foreign keys turned off, neither adding nor dropping one writes anything.
            if (ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeys())
              result.Add(operation);
            break;
          case OperationKind.CreateTableOperation:
            CheckIdentityColumns((CreateTableOperation)operation);
            result.Add(operation);
            break;
          default:
            result.Add(operation);
            break;
        }
      }
    }

    /// <summary>
    /// A table can have only one identity column: it is filled by one sequence and trigger.
    /// </summary>
    private static void CheckIdentityColumns(CreateTableOperation operation)
    {
      List<string> identityColumns = new List<string>();
      foreach (ColumnModel column in operation.Columns)
        if (OracleMigrationScriptBatchFactory.IsSequenceIdentity(column))
          identityColumns.Add(column.Name);
      if (identityColumns.Count > 1)
        throw new InvalidOperationException(string.Format("The table {0} can have only one identity column. The list of identity columns: \"{1}\".", operation.Name, string.Join("\", \"", identityColumns.ToArray())));
    }

    internal override DateTime GetLastRunTime()
    {
      return lastRunTime;
    }
  }
}
