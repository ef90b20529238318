/*
 * Turns a translated command tree into an executable entity command. Execute first picks either a
 * BatchCommand or the derived class's own command. It then dispatches on the tree's Kind to a
 * factory, where a derived CommandOptions builder applies the statement to the command and
 * CreateResult wraps the pair. Subclasses supply the command, the builder, the result and the
 * query path, and may override the per-kind factories.
 */
using System;
using System.Data.Common;
using Devart.Common;

namespace Devart.Common.Entity
{
  internal abstract class CommandTreeExecutorBase
  {
    /// <summary>
    /// The translated tree being executed. It is set once by the public constructor, which rejects
    /// null, and Execute reads it to choose both the command type and the per-kind factory.
    /// </summary>
    protected CommandDefinition commandTree;

    protected abstract EntityCommand CreateModificationExecution(DbStatement statement, DbCommandBase command);
    protected abstract DbCommandBase CreateCommand();
    protected abstract CommandOptions CreateCommandBuilder();
    protected abstract EntityCommand CreateResult(CommandDefinition definition, DbCommandBase command, CommandOptions options);

    /// <summary>
    /// Because it is private, subclasses cannot chain to it, so every executor goes through the
    /// public constructor and its null check.
    /// </summary>
    private CommandTreeExecutorBase()
    {
    }

    public CommandTreeExecutorBase(CommandDefinition commandTree)
    {
      if (commandTree == null)
        throw new ArgumentNullException("tree");

      this.commandTree = commandTree;
    }

    public EntityCommand Execute()
    {
      DbCommandBase command;

      // A batch command is used only when the registry's value generator enables batching and
      // CommandBatch accepts this tree; in every other case the derived CreateCommand supplies the
      // command.
      if (!(ComponentRegistry.DmlOptions.ValueGenerator().IsBatchingEnabled() && CommandBatch.CanBatch(commandTree)))
      {
        command = CreateCommand();
      }
      else
      {
        command = new BatchCommand();
      }

      EntityCommand result;
      // Each Kind is paired with a fixed statement type. If the tree object is not of that type,
      // the cast throws InvalidCastException before any factory runs.
      switch (commandTree.Kind)
      {
        case ReturnMode.Query:
          result = CreateModificationExecution((DbStatement)commandTree, command);
          break;
        case ReturnMode.RowIdentity:
          result = CreateInsertExecution((SelectStatement)commandTree, command);
          break;
        case ReturnMode.RowCount:
          result = CreateUpdateExecution((UpdateStatement)commandTree, command);
          break;
        case ReturnMode.Delete:
          result = CreateDeleteExecution((DeleteStatement)commandTree, command);
          break;
        case ReturnMode.Function:
          result = CreateFunctionExecution((StoredProcedureCall)commandTree, command);
          break;
        default:
          throw ErrorFactory.UnexpectedCommandTreeKindError(commandTree.Kind);
      }

      return result;
    }

    /// <summary>
    /// Builds options from the derived builder, applies the statement to the command and wraps both
    /// through CreateResult. When the command is a BatchCommand, the options are also kept as the
    /// result's ResultSink. The update, delete and function factories below follow the same steps.
    /// </summary>
    protected virtual EntityCommand CreateInsertExecution(SelectStatement statement, DbCommandBase command)
    {
      CommandOptions options = CreateCommandBuilder();
      bool isBatch = command is BatchCommand;
      if (command is BatchCommand)
        options.ApplyTo(statement, command);
      else
        options.ApplyTo(statement, command);

      EntityCommand result = CreateResult(statement, command, options);
      if (isBatch)
        result.ResultSink = options;

      return result;
    }

    protected virtual EntityCommand CreateUpdateExecution(UpdateStatement statement, DbCommandBase command)
    {
      CommandOptions options = CreateCommandBuilder();
      bool isBatch = command is BatchCommand;
      if (command is BatchCommand)
        options.ApplyTo(statement, command);
      else
        options.ApplyTo(statement, command);

      EntityCommand result = CreateResult(statement, command, options);
      if (isBatch)
        result.ResultSink = options;

      return result;
    }

    protected virtual EntityCommand CreateDeleteExecution(DeleteStatement statement, DbCommandBase command)
    {
      CommandOptions options = CreateCommandBuilder();
      bool isBatch = command is BatchCommand;
      if (command is BatchCommand)
        options.ApplyTo(statement, command);
      else
        options.ApplyTo(statement, command);

      EntityCommand result = CreateResult(statement, command, options);
      if (isBatch)
        result.ResultSink = options;

      return result;
    }

    protected virtual EntityCommand CreateFunctionExecution(StoredProcedureCall call, DbCommandBase command)
    {
      CommandOptions options = CreateCommandBuilder();
      bool isBatch = command is BatchCommand;
      if (command is BatchCommand)
        options.ApplyTo(call, command);
      else
        options.ApplyTo(call, command);

      EntityCommand result = CreateResult(call, command, options);
      if (isBatch)
        result.ResultSink = options;

      return result;
    }
  }

}
