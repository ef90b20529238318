/*
 * Turns migration operations into MigrationStatement objects in two stages. First a statement
 * writer renders the operations into commands, then a batch builder groups those commands into a
 * batch whose statements are returned. MigrationSqlGeneratorBase runs this pipeline, and
 * OracleMigrationGenerator supplies the Oracle writer and builder. Each call decides once whether
 * script output is wanted and passes that flag to both stages. The start time is shared state:
 * each call measures the writer's last timestamp against it and then moves it forward.
 */
namespace Devart.Data.Oracle.Entity.Migrations
{
  using System;

  using Devart.Common.Entity;
  using Devart.Common.Entity.Migrations;

  internal class OracleMigrationGenerator : MigrationSqlGeneratorBase
  {
    internal OracleMigrationGenerator(DateTime startTime)
      : base(startTime)
    {
    }

    protected override MigrationSqlGenerator CreateStatementWriter(MigrationContext context)
    {
      // The cast throws InvalidCastException unless the context is an OracleMigrationContext. The
      // start time passed in is the value left by the previous GenerateStatements call.
      return new OracleStatementWriter((OracleMigrationContext)context, this.GetProviderManifest(), this.GetStoreVersion(),
        this.GetProviderServices(), this.GetStartTime());
    }

    protected override MigrationBatchBuilder CreateBatchBuilder(MigrationContext context)
    {
      return new OracleBatchBuilder((OracleMigrationContext)context);
    }
  }
}

namespace Devart.Common.Entity.Migrations
{
  using System;
  using System.Collections.Generic;
  using System.Data.Entity.Migrations.Sql;
  using System.Linq;

  internal abstract class MigrationSqlGeneratorBase
  {
    /// <summary>
    /// Set by the constructor, then replaced by the writer's last timestamp after every
    /// GenerateStatements call.
    /// </summary>
    private DateTime startTime;

    private object providerManifest;
    private object storeVersion;
    private object providerServices;

    protected abstract MigrationSqlGenerator CreateStatementWriter(MigrationContext context);

    protected abstract MigrationBatchBuilder CreateBatchBuilder(MigrationContext context);

    internal MigrationSqlGeneratorBase(DateTime startTime)
    {
      this.SetStartTime(startTime);
    }

    public IEnumerable<MigrationStatement> GenerateStatements(IEnumerable<System.Data.Entity.Migrations.Model.MigrationOperation> migrationOperations, MigrationContext context)
    {
      if (migrationOperations == null)
        throw new System.ArgumentNullException("migrationOperations");

      MigrationSqlGenerator statementWriter = this.CreateStatementWriter(context);

      // True only for script generation: at design time when the call stack contains
      // ScriptUpdateRunner, or from the console tool or PowerShell for a "database update" command
      // with "--script".
      bool needBatch = false;

      if (RuntimeKind.DesignTime == RuntimeEnvironment.GetCurrentKind())
      {
        needBatch = Environment.StackTrace.Contains("ScriptUpdateRunner");
      }
      else if (RuntimeKind.ConsoleTool == RuntimeEnvironment.GetCurrentKind() ||
               RuntimeKind.PowerShell == RuntimeEnvironment.GetCurrentKind())
      {
        string[] commandLineArgs = Environment.GetCommandLineArgs();
        // Index 0 holds the program name, so ["tool", "database", "update", "--script"] is the
        // shortest array that can match.
        if (commandLineArgs.Length >= 4)
        {
          if (string.Equals(commandLineArgs[1], "database", StringComparison.OrdinalIgnoreCase) &&
              string.Equals(commandLineArgs[2], "update", StringComparison.OrdinalIgnoreCase))
          {
            needBatch = commandLineArgs.Contains("--script", StringComparer.OrdinalIgnoreCase);
          }
        }
      }

      // Set before Generate so the flag is in effect while the commands are produced.
      statementWriter.SetTimestampOverride(needBatch);
      List<MigrationCommand> commands = statementWriter.Generate(migrationOperations);

      MigrationBatchBuilder batchBuilder = this.CreateBatchBuilder(context);
      batchBuilder.SetBatchType(needBatch);

      MigrationBatch batch = batchBuilder.Generate(commands);

      // For example, a start time of 10:00:00 and a last timestamp of 10:00:09 give 9 seconds,
      // which reaches the 8-second threshold below.
      TimeSpan timeSpan = statementWriter.GetLastTimestamp() - this.GetStartTime();
      // Advancing the start time makes the next call measure only its own span.
      this.SetStartTime(statementWriter.GetLastTimestamp());

      bool printTime = timeSpan >= new TimeSpan(0, 0, 8);
      // Capacity equals the statement count, so the list never grows while filling.
      var statements = this.CreateStatements(batch.Statements.Count);
      foreach (BatchStatement item in batch.Statements)
      {
        var sqlStatement = new System.Data.Entity.Migrations.Sql.MigrationStatement();
        sqlStatement.Sql = item.Sql;

        // In script mode every statement gets EndBlock appended. Only the first statement gets
        // BeginBlock, and only when printTime is set; clearing printTime after use prevents
        // repeats.
        if (needBatch)
        {
          if (printTime)
          {
            sqlStatement.Sql = batch.BeginBlock + sqlStatement.Sql;
            printTime = false;
          }

          sqlStatement.Sql += batch.EndBlock;
        }
        // Statements are never marked to run outside a transaction.
        sqlStatement.SuppressTransaction = false;
        this.AddStatement(statements, sqlStatement);
      }

      return this.CreateStatements(statements);
    }

    internal DateTime GetStartTime()
    {
      return this.startTime;
    }

    private void SetStartTime(DateTime value)
    {
      this.startTime = value;
    }

    protected object GetProviderManifest()
    {
      return this.providerManifest;
    }

    private void SetProviderManifest(object value)
    {
      this.providerManifest = value;
    }

    protected object GetStoreVersion()
    {
      return this.storeVersion;
    }

    private void SetStoreVersion(object value)
    {
      this.storeVersion = value;
    }

    protected object GetProviderServices()
    {
      return this.providerServices;
    }

    private void SetProviderServices(object value)
    {
      this.providerServices = value;
    }

    private List<MigrationStatement> CreateStatements(int capacity)
    {
      return new List<MigrationStatement>(capacity);
    }

    private void AddStatement(List<MigrationStatement> statements, MigrationStatement statement)
    {
      statements.Add(statement);
    }

    private IEnumerable<MigrationStatement> CreateStatements(List<MigrationStatement> statements)
    {
      return statements;
    }
  }
}
