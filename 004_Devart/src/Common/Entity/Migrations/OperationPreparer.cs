using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;

namespace Devart.Common.Entity.Migrations
{
  /// <summary>
  /// First stage of migration SQL generation: takes the operations EF hands over and returns the
  /// list the script batch factory writes, in order. Also reports the time of its run, which the
  /// statement generator uses to decide whether a script needs a new header.
  /// </summary>
  internal abstract class OperationPreparer
  {
    private bool scriptMode;

    /// <summary>
    /// Sets whether the statements go to a script (Update-Database -Script) instead of being run.
    /// </summary>
    internal void SetScriptMode(bool value)
    {
      scriptMode = value;
    }

    protected bool ScriptMode
    {
      get { return scriptMode; }
    }

    /// <summary>
    /// Prepares the operations.
    /// </summary>
    internal abstract List<MigrationOperation> Prepare(IEnumerable<MigrationOperation> migrationOperations);

    /// <summary>
    /// The time of the last preparation.
    /// </summary>
    internal abstract DateTime GetLastRunTime();
  }

  /// <summary>
  /// Second stage of migration SQL generation: writes the prepared operations as script batches.
  /// </summary>
  internal abstract class ScriptBatchFactory
  {
    private bool scriptMode;

    /// <summary>
    /// Sets whether the batches go to a script instead of being run.
    /// </summary>
    internal void SetScriptMode(bool value)
    {
      scriptMode = value;
    }

    protected bool ScriptMode
    {
      get { return scriptMode; }
    }

    internal abstract ScriptBuilderBase CreateBuilder(List<MigrationOperation> operations);

    /// <summary>
    /// Joins the formatted statements of a database script (DatabaseScriptGenerator) into batches.
    /// </summary>
    internal abstract ScriptBuilderBase CreateBuilder(List<NamedValueActionBase> statements);
  }
}
