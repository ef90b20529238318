/*
 * Groups entity modification commands into one provider command. CommandBatch appends the SQL text
 * of its commands, separated by CommandSeparator, into a shared StringBuilder, collects their
 * parameters through a shared ParameterBuilder, and runs the whole text with a single
 * ExecuteNonQuery. Consecutive deferred commands with identical text wait in pendingCommands and
 * are merged into one statement before the next other command is appended, or at the end of
 * Prepare. EntityCommand wraps a provider command, forwards its DbCommand members to it, and
 * postpones its own disposal while a result sink is attached; the batch clears the sink after
 * appending and disposes those commands once execution ends. ParameterBuilder names parameters p0,
 * p1 and so on, maps primitive kinds to DbType, and can reuse an equal parameter of the same
 * DbType instead of adding another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.Common;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Builds and runs one combined statement text for a list of entity commands. Prepare must
  /// succeed before ExecuteCommand, and Execute runs Prepare, ExecuteCommand and ValidateRowCount
  /// in that order.
  /// </summary>
  internal abstract class CommandBatch : ICommandBatch
  {
    private DbConnectionBase connection;
    protected List<EntityCommand> commands;
    protected DbCommand command;
    protected StringBuilder sql;
    private int statementCount;
    /// <summary>
    /// Created only when ParametersAsLiterals is on at construction time. GenerateInlineParamText
    /// needs it, so literal formatting depends on the option being on when the batch is built.
    /// </summary>
    private LiteralFormatter literalFormatter;
    protected ParameterBuilder parameterBuilder;
    /// <summary>
    /// Taken from the first command appended and later passed to ApplyParameters, so all parameters
    /// in the batch are configured with that one command's settings.
    /// </summary>
    protected ProviderVersionBase batchSetting;
    /// <summary>
    /// Makes Prepare idempotent and lets ExecuteCommand refuse to run before the text and
    /// parameters exist.
    /// </summary>
    private bool prepared;
    private int rowsAffected;
    /// <summary>
    /// Deferred commands with the same text that have not yet been written to sql.
    /// ComposeCommandText empties the list after flushing it.
    /// </summary>
    protected List<EntityCommand> pendingCommands = new List<EntityCommand>();

    protected abstract ParameterBuilder CreateParameterBuilder();
    protected abstract LiteralFormatter CreateSqlGenerator();

    private CommandBatch()
    {
    }

    public CommandBatch(DbConnectionBase connection, List<EntityCommand>  commands)
    {
      this.connection = connection;
      this.commands = commands;
      // This virtual call runs before the derived constructor body, so an override must not depend
      // on state that body sets.
      parameterBuilder = CreateParameterBuilder();
      if (ComponentRegistry.DmlOptions.ParametersAsLiterals)
      {
        literalFormatter = CreateSqlGenerator();
      }
    }

    /// <summary>
    /// Decides whether a definition may join a batch. Read-only definitions, DbStatement
    /// definitions, work inside an ambient System.Transactions transaction, and design-time or
    /// tooling hosts are always excluded.
    /// </summary>
    public static bool CanBatch(CommandDefinition definition)
    {
      if (definition.IsReadOnly || definition is DbStatement)
        return false;
      if (System.Transactions.Transaction.Current != null)
        return false;
      if (HostDetector.Current == EfVersionKind.DesignTime || HostDetector.Current == EfVersionKind.Tooling)
        return false;

      // Inserts, row-count updates and deferred commands can always be batched once the checks
      // above pass.
      if (definition.Kind == ReturnMode.RowIdentity ||
          definition.Kind == ReturnMode.RowCount ||
          definition.Kind == ReturnMode.Deferred)
        return true;

      // A function call is batchable only when the CheckParameters option is on and the procedure
      // has no command text of its own. The cast assumes every Function definition is a
      // StoredProcedureCall.
      return definition.Kind == ReturnMode.Function &&
          ComponentRegistry.DmlOptions.ValueGenerator().CheckParameters() &&
          String.IsNullOrEmpty(((StoredProcedureCall)definition).Procedure.CommandText);
    }

    /// <summary>
    /// The finally block disposes commands whose disposal was postponed, even when preparing,
    /// executing or the row-count check throws.
    /// </summary>
    public void Execute()
    {
      try
      {
        Prepare();

        ExecuteCommand();

        ValidateRowCount();
      }
      finally
      {
        DisposeCommands();
      }
    }

    void ICommandBatch.Execute()
    {
      Execute();
    }

    /// <summary>
    /// Writes every command into sql, flushes any trailing deferred group, then sets the text and
    /// parameters on the single command. A second call returns at once, so commands appended after
    /// the first call never reach the text.
    /// </summary>
    public void Prepare()
    {
      if (prepared)
        return;

      sql = new StringBuilder();

      command = CreateCommand2();

      foreach (EntityCommand cmd in commands)
      {
        AppendCommand(cmd);
      }

      // Flushes deferred commands still pending after the last command, because a deferred group
      // is otherwise written only when a different command arrives.
      ComposeCommandText();

      // The suffix is added only when at least one statement was written, so an empty batch stays
      // empty text.
      if (statementCount > 0)
      {
        sql.Append(BatchSuffix);
      }

      command.CommandText = sql.ToString();
      // In literal mode, values are written into the SQL text, so no parameters are attached to
      // the command.
      if (!ComponentRegistry.DmlOptions.ParametersAsLiterals)
      {
        DbParameterBase[] outParameters = parameterBuilder.GetParameters().ToArray();
        if (outParameters.Length != 0)
        {
          parameterBuilder.ApplyParameters(outParameters, batchSetting);
          command.Parameters.AddRange(outParameters);
        }
      }

      prepared = true;
    }

    /// <summary>
    /// The command that carries the prepared batch text and parameters.
    /// </summary>
    public DbCommandBase GetCommand()
    {
      return (DbCommandBase)command;
    }

    public int RowsAffected
    {
      get { return rowsAffected; }
    }

    public void ExecuteCommand()
    {
      if (!prepared)
        throw new InvalidOperationException("Unprepared execution.");

      // The provider's total affected-row count for the whole batch is stored for
      // ValidateRowCount.
      rowsAffected = command.ExecuteNonQuery();
    }

    public void ValidateRowCount()
    {
      // The row count is checked only when the UseTransactions option is on. The base
      // CheckRowCount throws NotSupportedException, so a subclass must override it when that
      // option is used.
      if (ComponentRegistry.DmlOptions.ValueGenerator().UseTransactions())
        CheckRowCount(command, rowsAffected);
    }

    private void DisposeCommands()
    {
      foreach (EntityCommand cmd in commands)
      {
        // Only commands that were disposed while their result sink was attached are disposed here.
        // Append methods clear the sink first, so the deferred disposal can now finish.
        if (cmd.IsDisposePending)
          cmd.Dispose();
      }
    }

    protected virtual DbCommandBase CreateCommand2()
    {
      return (DbCommandBase)connection.CreateCommand();
    }

    /// <summary>
    /// Dispatches on the operation kind. Every non-deferred kind first flushes pending deferred
    /// commands, which keeps statements in their original order in the text.
    /// </summary>
    public void AppendCommand(EntityCommand cmd)
    {
      // The first command decides the batch settings; later commands do not change them.
      if (batchSetting == null)
        batchSetting = cmd.GetSettings();

      switch (cmd.OperationKind)
      {
        case ReturnMode.RowIdentity:
          ComposeCommandText();
          AppendInsert(cmd);
          break;
        case ReturnMode.RowCount:
          ComposeCommandText();
          AppendUpdate(cmd);
          break;
        case ReturnMode.Deferred:
          // A deferred command joins the pending group only while its text matches the first
          // pending command. A different text flushes the group, and this command starts a new
          // one.
          if (pendingCommands.Count > 0 && pendingCommands[0].CommandText != cmd.CommandText)
            ComposeCommandText();
          pendingCommands.Add(cmd);
          break;
        case ReturnMode.Function:
          ComposeCommandText();
          AppendFunction(cmd);
          break;
        case ReturnMode.Query:
          // Queries return rows and cannot run through ExecuteNonQuery, so they are rejected.
          // CanBatch already rejects read-only definitions.
          throw new InvalidOperationException("Unexpected query batch command.");
        default:
          throw ErrorFactory.UnexpectedCommandTreeKindError(cmd.OperationKind);
      }
    }

    void ICommandBatch.Add(EntityCommand cmd)
    {
      AppendCommand(cmd);
    }

    /// <summary>
    /// Called with the total rows affected. Overrides compare it with the expected count and can
    /// use CreateConcurrencyException to report a mismatch.
    /// </summary>
    protected virtual void CheckRowCount(DbCommand command, int rowsAffected)
    {
      throw new NotSupportedException("Concurrency check is not supported.");
    }


    protected Exception CreateConcurrencyException(int rowsAffected, int expectedRowsAffected)
    {
      return new OptimisticConcurrencyException(String.Format(
            "Store update, insert, or delete statement affected an unexpected number of rows ({0} of the expected {1}). Entities may have been modified or deleted since entities were loaded. Refresh ObjectStateManager entries.", rowsAffected, expectedRowsAffected));
    }

    /// <summary>
    /// Every append method needs an attached result sink. The sink merges its parameters into the
    /// shared builder, applies itself to the statement and wrapped command, and is then detached.
    /// </summary>
    protected void AppendInsert(EntityCommand cmd)
    {
      if (!cmd.IsResultAttached)
        throw new InvalidOperationException();

      if (!ComponentRegistry.DmlOptions.ParametersAsLiterals)
        cmd.ResultSink.MergeParameters(parameterBuilder);
      cmd.ResultSink.ApplyTo((SelectStatement)cmd.Entry, cmd.WrappedCommand);
      // Detaching the sink makes IsResultAttached false, so a later Dispose on the command really
      // disposes it instead of postponing.
      cmd.ResultSink = null;

      AppendStatementText(cmd);
    }

    protected virtual void AppendUpdate(EntityCommand cmd)
    {
      if (!cmd.IsResultAttached)
        throw new InvalidOperationException();

      if (!ComponentRegistry.DmlOptions.ParametersAsLiterals)
        cmd.ResultSink.MergeParameters(parameterBuilder);
      cmd.ResultSink.ApplyTo((UpdateStatement)cmd.Entry, cmd.WrappedCommand);
      cmd.ResultSink = null;

      AppendStatementText(cmd);
    }

    #region Function processing


    /// <summary>
    /// Writes pending deferred commands as few statements as possible. Each entry is treated as a
    /// DeleteStatement whose Target condition can be rewritten. One pending command is appended
    /// unchanged. Several commands are merged into one IN list when all use "same property =
    /// constant" with matching value types and flags; otherwise their conditions are chained with
    /// LogicalExpression.
    /// </summary>
    private void ComposeCommandText()
    {
      if (pendingCommands.Count == 0)
        return;
      if (pendingCommands.Count == 1)
      {
        AppendEntries(pendingCommands[0]);
      }
      else
      {
        EntityCommand cmd0 = pendingCommands[0];
        // The first command's statement carries the merged condition. Its Target is replaced, so
        // the original single condition is lost after flushing.
        DeleteStatement statement0 = (DeleteStatement)cmd0.Entry;
        DbExpression2 where = statement0.Target;
        ComparisonExpression2 whereComparison = where as ComparisonExpression2;
        // The IN rewrite is possible only when the condition is an equality whose left side is a
        // property reference and whose right side is a constant.
        if (whereComparison != null && whereComparison.IsKind(ExpressionKind2.Equal) &&
          whereComparison.GetLeft().IsKind(ExpressionKind2.PropertyReference) &&
          whereComparison.GetRight().IsKind(ExpressionKind2.Constant))
        {
          PropertyReference whereReference = (PropertyReference)whereComparison.GetLeft();
          ConstantExpression whereConstant = (ConstantExpression)whereComparison.GetRight();

          List<ConstantExpression> updateConstants = new List<ConstantExpression>(pendingCommands.Count);
          // The first command's constant is added before the loop. The loop then visits every
          // pending command, including the first one.
          updateConstants.Add(whereConstant);

          foreach (EntityCommand cmd in pendingCommands)
          {
            whereComparison = ((DeleteStatement)cmd.Entry).Target as ComparisonExpression2;
            if (whereComparison != null && whereComparison.IsKind(ExpressionKind2.Equal) &&
              whereComparison.GetLeft().IsKind(ExpressionKind2.PropertyReference) &&
              whereComparison.GetRight().IsKind(ExpressionKind2.Constant))
            {
              PropertyReference reference = (PropertyReference)whereComparison.GetLeft();
              ConstantExpression constant = (ConstantExpression)whereComparison.GetRight();
              // A command matches only when it compares the same property identity with a constant
              // of the same value type and flags, so the values can share one IN list.
              if (whereReference.Identity == reference.Identity &&
                whereConstant.GetValueType() == constant.GetValueType() &&
                whereConstant.GetFlags() == constant.GetFlags())
              {
                updateConstants.Add(constant);
                continue;
              }
            }
            // Any non-matching command abandons the IN rewrite for the whole group. A null
            // whereComparison selects the chained-condition fallback below.
            updateConstants.Clear();
            updateConstants = null;
            whereComparison = null;
            break;
          }

          if (updateConstants != null)
          {
            // A MaxBatchSize of zero or less means no limit, and the default is -1. When there is
            // a limit, a list shorter than it still fits in one IN statement.
            if (MaxBatchSize <= 0 || updateConstants.Count < MaxBatchSize)
            {
              InGroupExpression inWhere = new InGroupExpression();
              inWhere.SetItem(whereReference);
              inWhere.Values.AddRange(updateConstants.Cast<DbExpression2>());

              statement0.Target = inWhere;

              AppendEntries(cmd0);
            }
            else
            {
              // Splits the constants into IN lists of at most MaxBatchSize values. Each chunk
              // reuses the statement of a successive pending command as its carrier. For example,
              // with 5 constants and a limit of 2, the chunks hold 2, 2 and 1 values and are
              // appended through pendingCommands[0], [1] and [2].
              int offset = 0;
              int count = 0;

              InGroupExpression inWhere = new InGroupExpression();
              inWhere.SetItem(whereReference);

              for (int i = 0; i < updateConstants.Count; i++)
              {
                ConstantExpression expr = updateConstants[i];
                inWhere.Values.Add(expr);
                count++;

                if (count >= MaxBatchSize)
                {
                  EntityCommand cmd = pendingCommands[offset];
                  ((DeleteStatement)cmd.Entry).Target = inWhere;

                  AppendEntries(cmd);

                  inWhere = new InGroupExpression();
                  inWhere.SetItem(whereReference);

                  offset++;
                  count = 0;
                }
              }

              // Appends the last partial chunk. When the count divides evenly, this list is empty
              // and nothing more is written.
              if (inWhere.Values.Count > 0)
              {
                EntityCommand cmd = pendingCommands[offset];
                ((DeleteStatement)cmd.Entry).Target = inWhere;

                AppendEntries(cmd);
              }
            }
          }
        }
        else
        {
          // The first condition is not a plain equality, so the group falls back to chaining all
          // the conditions together.
          whereComparison = null;
        }

        if (whereComparison == null)
        {
          foreach (EntityCommand cmd in pendingCommands)
          {
            DeleteStatement statement = (DeleteStatement)cmd.Entry;
            // Every other statement's condition is combined with the accumulated one. Only the
            // first command is appended, so the other commands add no text of their own.
            if ((object)statement != statement0)
              where = new LogicalExpression(where, statement.Target);
          }
          statement0.Target = where;
          AppendEntries(cmd0);
        }
      }

      // The group is fully written, so the list is cleared. A later deferred command then starts a
      // new group.
      pendingCommands.Clear();
    }

    /// <summary>
    /// Same sink handling as AppendInsert, but the entry must be a DeleteStatement.
    /// ComposeCommandText calls this for every deferred statement it writes.
    /// </summary>
    protected virtual void AppendEntries(EntityCommand cmd)
    {
      if (!cmd.IsResultAttached)
        throw new InvalidOperationException();

      if (!ComponentRegistry.DmlOptions.ParametersAsLiterals)
        cmd.ResultSink.MergeParameters(parameterBuilder);
      cmd.ResultSink.ApplyTo((DeleteStatement)cmd.Entry, cmd.WrappedCommand);
      cmd.ResultSink = null;

      AppendStatementText(cmd);
    }

    /// <summary>
    /// The largest number of values put into one IN list when deferred commands are merged. Any
    /// value of zero or less disables the split.
    /// </summary>
    protected virtual int MaxBatchSize { get { return -1; } }

    /// <summary>
    /// Rewrites the wrapped command's text into a call with an explicit argument list, then appends
    /// that text. In literal mode the argument values come from the procedure's parameter mappings.
    /// </summary>
    protected void AppendFunction(EntityCommand cmd)
    {
      if (!cmd.IsResultAttached)
        throw new InvalidOperationException();

      StoredProcedure2 procedure = ((StoredProcedureCall)cmd.Entry).Procedure;
      List<ColumnMapping> parameters = null;
      if (ComponentRegistry.DmlOptions.ParametersAsLiterals)
        parameters = ((IEnumerable)procedure.Parameters).OfType<ColumnMapping>().ToList();

      // Gives each non-return parameter a unique batch name and returns the old names in the same
      // order. In literal mode it also drops mapping entries at return-value positions.
      List<string> paramNames = parameterBuilder.RenameParameters(cmd.WrappedCommand, parameters);

      // The appended statement text is read from cmd.CommandText, which forwards to the wrapped
      // command. Setting the wrapped text here is what puts the call into the batch.
      cmd.WrappedCommand.CommandText = AppendSprocCommandParams(cmd.WrappedCommand.CommandText, cmd.WrappedCommand.Parameters, paramNames, parameters);
      cmd.ResultSink = null;

      AppendStatementText(cmd);
    }

    private string AppendSprocCommandParams(string commandText, DbParameterCollection parameters, List<string> paramNames, List<ColumnMapping> funcParams)
    {
      // Return-value parameters have no slot in the argument list. The remaining parameters must
      // pair one-to-one with the names collected by RenameParameters.
      List<DbParameterBase> callParams = parameters.Cast<DbParameterBase>().Where(p => p.Direction != ParameterDirection.ReturnValue).ToList();
      if (callParams.Count != paramNames.Count)
        throw new InvalidOperationException("Unexpected parameter count.");

      StringBuilder builder = new StringBuilder(256);
      if (!String.IsNullOrEmpty(StatementPrefix))
      {
        builder.Append(StatementPrefix);
        builder.Append(' ');
      }
      builder.Append(commandText);

      // A procedure without arguments still gets empty parentheses, for example "name()".
      if (callParams.Count == 0)
      {
        builder.Append("()");
        return builder.ToString();
      }

      builder.Append("(");

      string paramSeparator = ComponentRegistry.ContextSettings.GetSeparator();
      for (int i = 0; i < callParams.Count; ++i)
      {
        DbParameterBase parameter = callParams[i];
        if (i != 0)
          builder.Append(paramSeparator);
        // Literal mode formats each value as a constant typed by the matching mapping. Otherwise
        // the parameter's new batch name is written. For example, the base FormatParameter turns
        // p3 into ":p3".
        if (ComponentRegistry.DmlOptions.ParametersAsLiterals)
          builder.Append(GenerateInlineParamText(funcParams[i], parameter));
        else
          builder.Append(FormatParameter(paramNames[i], parameter.ParameterName));
      }

      builder.Append(")");
      return builder.ToString();
    }

    protected virtual string AssignmentOperator
    {
      get { return "="; }
    }


    /// <summary>
    /// The base version ignores the original name and returns ParameterPrefix followed by the
    /// renamed parameter's name.
    /// </summary>
    protected virtual string FormatParameter(string name, string paramName)
    {
      return parameterBuilder.ParameterPrefix + paramName;
    }

    private string GenerateInlineParamText(ColumnMapping typeUsage, DbParameterBase parameter)
    {
      // Builds a constant from the parameter's current value and the mapping's primitive and
      // database-specific types, so the literal uses the column's type.
      ConstantExpression constant = new ConstantExpression(parameter.Value, typeUsage.PrimitiveTypeKind, typeUsage.DatabaseSpecificType);
      return literalFormatter.FormatParameter(constant);
    }

    /// <summary>
    /// Writes BatchPrefix before the first statement only, and a separator after every statement.
    /// For example, with the defaults two statements give "A;" and "B;" each followed by a newline;
    /// BatchSuffix comes after that in Prepare.
    /// </summary>
    private void AppendStatementText(EntityCommand cmd)
    {
      if (statementCount == 0)
        sql.Append(BatchPrefix);
      statementCount++;
      sql.Append(cmd.CommandText);
      if (statementCount > 0)
        sql.Append(CommandSeparator);
    }

    /// <summary>
    /// Null by default, which StringBuilder.Append treats as nothing, so the base batch has no
    /// opening or closing text.
    /// </summary>
    protected virtual string BatchPrefix
    {
      get { return null; }
    }

    protected virtual string CommandSeparator
    {
      get { return ";" + Environment.NewLine; }
    }

    protected virtual string BatchSuffix
    {
      get { return null; }
    }

    /// <summary>
    /// When not empty, it is placed before each procedure call with a space after it.
    /// </summary>
    public virtual string StatementPrefix
    {
      get { return null; }
    }

    #endregion

  }

  /// <summary>
  /// Wraps a provider command with its mapping definition, column mappings and optional result
  /// sink. Connection, parameters, transaction, text, timeout and type are all forwarded to the
  /// wrapped command.
  /// </summary>
  internal abstract class EntityCommand : DbCommand, ICloneable
  {
    private DbCommandBase wrappedCommand;
    private List<ColumnMapping> typeUsages;
    private CommandDefinition entry;
    private bool disposePending;
    private CommandOptions resultSink;
    private MappingProvider commandRewriter;

    protected abstract MappedDataReaderBase ExecuteReaderCore(CommandBehavior behavior);
    public abstract object Clone();
    public abstract ProviderVersionBase GetSettings();
    protected abstract MappingProvider CreateRewriter();

    private EntityCommand()
    {
    }

    protected EntityCommand(DbCommandBase command, CommandDefinition entry, List<ColumnMapping> typeUsages)
    {
      SetWrappedCommand(command);
      this.Entry = entry;
      SetTypeUsages(typeUsages);
      // A rewriter is created only when batching was enabled as this command was constructed.
      // Without one, ExecuteNonQuery runs the wrapped command directly.
      if (ComponentRegistry.DmlOptions.ValueGenerator().IsBatchingEnabled())
        SetCommandRewriter(CreateRewriter());
    }

    public DbCommandBase WrappedCommand
    {
      get { return wrappedCommand; }
    }

    private void SetWrappedCommand(DbCommandBase value)
    {
      wrappedCommand = value;
    }

    public List<ColumnMapping> TypeUsages
    {
      get { return typeUsages; }
    }

    private void SetTypeUsages(List<ColumnMapping> value)
    {
      typeUsages = value;
    }

    public DbConnectionBase EntityConnection
    {
      get { return DbConnection as DbConnectionBase; }
      set { DbConnection = value; }
    }

    public CommandDefinition Entry
    {
      get { return entry; }
      private set { entry = value; }
    }

    public ReturnMode OperationKind
    {
      // A command without an entry reports Query, which CommandBatch rejects.
      get { return Entry != null ? this.Entry.Kind : ReturnMode.Query; }
    }

    public bool IsResultAttached
    {
      get { return ResultSink != null; }
    }

    /// <summary>
    /// Set by Dispose when it is called while a result sink is attached.
    /// CommandBatch.DisposeCommands checks it.
    /// </summary>
    public bool IsDisposePending
    {
      get { return disposePending; }
      set { disposePending = value; }
    }

    public CommandOptions ResultSink
    {
      get { return resultSink; }
      set { resultSink = value; }
    }

    protected MappingProvider CommandRewriter { get { return commandRewriter; } }

    private void SetCommandRewriter(MappingProvider value)
    {
      commandRewriter = value;
    }

    /// <summary>
    /// Rewriting applies only when a rewriter exists and the wrapped command is still a
    /// DbEntityCommand. Any other wrapped command runs unchanged.
    /// </summary>
    private DbCommandBase GetExecutableCommand()
    {
      if (this.CommandRewriter == null)
        return this.WrappedCommand;

      if (this.WrappedCommand is DbEntityCommand)
      {
        return this.CommandRewriter.Rewrite(this);
      }
      else
      {
        return this.WrappedCommand;
      }
    }

    /// <summary>
    /// Replaces a wrapped DbEntityCommand with a new command from the same connection. The new
    /// command copies text, timeout, type and source parameters, so reads run against the provider
    /// command.
    /// </summary>
    private void PrepareWrappedCommand()
    {
      DbConnectionBase conn = (DbConnectionBase)this.WrappedCommand.Connection;
      if (this.CommandRewriter != null)
        this.CommandRewriter.SetConnection(conn);
      if (this.WrappedCommand is DbEntityCommand)
      {
        DbEntityCommand entityCommand = (DbEntityCommand)this.WrappedCommand;
        DbCommandBase command = (DbCommandBase)conn.CreateCommand();
        command.CommandText = entityCommand.CommandText;
        command.CommandTimeout = entityCommand.CommandTimeout;
        // Function commands always run as stored procedures, whatever type the entity command had.
        if (this.OperationKind == ReturnMode.Function)
          command.CommandType = System.Data.CommandType.StoredProcedure;
        else
          command.CommandType = entityCommand.CommandType;
        foreach (DbParameter param in entityCommand.SourceParameters)
          command.Parameters.Add(param);
        // After this swap the wrapped command is no longer a DbEntityCommand, so a later
        // ExecuteNonQuery on this object skips the rewriter.
        SetWrappedCommand(command);
      }
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      PrepareWrappedCommand();
      return ExecuteReaderCore(behavior);
    }

    public override object ExecuteScalar()
    {
      PrepareWrappedCommand();
      return WrappedCommand.ExecuteScalar();
    }

    /// <summary>
    /// Unlike the reader and scalar paths, this path does not replace the wrapped command; it uses
    /// the rewritten command instead when one applies.
    /// </summary>
    public override int ExecuteNonQuery()
    {
      return GetExecutableCommand().ExecuteNonQuery();
    }

    public override void Cancel()
    {
      WrappedCommand.Cancel();
    }

    public override void Prepare()
    {
      WrappedCommand.Prepare();
    }

    protected override DbConnection DbConnection
    {
      get
      {
        return GetInnerCommand().Connection;
      }
      set
      {
        GetInnerCommand().Connection = value;
      }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return GetInnerCommand().Parameters; }
    }

    protected override DbTransaction DbTransaction
    {
      get
      {
        return GetInnerCommand().Transaction;
      }
      set
      {
        GetInnerCommand().Transaction = value;
      }
    }

    public override bool DesignTimeVisible
    {
      get
      {
        return this.GetInnerCommand().DesignTimeVisible;
      }
      set
      {
        this.GetInnerCommand().DesignTimeVisible = value;
      }
    }

    public override UpdateRowSource UpdatedRowSource
    {
      get
      {
        return GetInnerCommand().UpdatedRowSource;
      }
      set
      {
        GetInnerCommand().UpdatedRowSource = value;
      }
    }

    public override string CommandText
    {
      get
      {
        return GetInnerCommand().CommandText;
      }
      set
      {
        GetInnerCommand().CommandText = value;
      }
    }

    public override int CommandTimeout
    {
      get
      {
        return GetInnerCommand().CommandTimeout;
      }
      set
      {
        GetInnerCommand().CommandTimeout = value;
      }
    }

    public override CommandType CommandType
    {
      get
      {
        return GetInnerCommand().CommandType;
      }
      set
      {
        GetInnerCommand().CommandType = value;
      }
    }

    /// <summary>
    /// Every forwarding member goes through this method, so all of them throw once Dispose has
    /// cleared the wrapped command.
    /// </summary>
    private DbCommand GetInnerCommand()
    {
      return WrappedCommand;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // While a result sink is attached, disposal only sets a flag, so a batch still building
        // text can read this command. CommandBatch disposes it again after the sink is detached.
        if (IsResultAttached)
        {
          IsDisposePending = true;
          return;
        }
        // A second Dispose finds no wrapped command and does nothing.
        if (WrappedCommand != null)
        {
          base.Dispose(disposing);
          WrappedCommand.Dispose();
          SetWrappedCommand(null);
          SetTypeUsages(null);
          Entry = null;
          SetCommandRewriter(null);
          ResultSink = null;
        }
      }
    }
  }

  /// <summary>
  /// Collects the parameters for one batch and gives them unique names. With ReuseParameters on, it
  /// groups parameters by DbType so that FindMatchingParameter can return an existing equal
  /// parameter instead of adding a new one.
  /// </summary>
  internal abstract class ParameterBuilder
  {
    protected int parameterIndex;
    private List<DbParameterBase> parameters;
    internal const int LargeStringSize = 8001;
    internal const int LargeBinarySize = 8002;

    protected abstract DbParameterBase FindMatchingParameter(List<DbParameterBase> parameters, DbParameterBase parameter);
    protected abstract DbParameterBase CreateParameter();
    public abstract void ApplyParameters(IEnumerable<DbParameter> parameters, ProviderVersionBase version);
    public abstract void AttachParameters(IEnumerable<DbParameter> parameters, ProviderVersionBase version);

    public ParameterBuilder()
    {
      SetParameters(new List<DbParameterBase>());
      // The lookup exists only if ReuseParameters was on when the builder was created. Every later
      // use of it is guarded by the same option.
      if (ComponentRegistry.DmlOptions.ReuseParameters)
        parameterLookup = new Dictionary<DbType, List<DbParameterBase>>();
    }

    public List<DbParameterBase> GetParameters()
    {
      return parameters;
    }

    private void SetParameters(List<DbParameterBase> value)
    {
      parameters = value;
    }

    public virtual string ParameterPrefix
    {
      get
      {
        return ":";
      }
    }

    private Dictionary<DbType, List<DbParameterBase>> parameterLookup { get; set; }

    /// <summary>
    /// A parameter enters its DbType group and the shared list together, so later reuse searches
    /// see it.
    /// </summary>
    private void AddToParameters(DbParameterBase param)
    {
      if (ComponentRegistry.DmlOptions.ReuseParameters)
      {
        List<DbParameterBase> typeGroup;
        if (!parameterLookup.TryGetValue(param.DbType, out typeGroup))
        {
          typeGroup = new List<DbParameterBase>();
          parameterLookup.Add(param.DbType, typeGroup);
        }
        typeGroup.Add(param);
      }
      GetParameters().Add(param);
    }

    /// <summary>
    /// Only parameters with the same DbType are compared. A DbType with no group yet returns null,
    /// so a new parameter is added.
    /// </summary>
    private DbParameterBase FindParameterInLookup(DbParameterBase param)
    {
      List<DbParameterBase> typeGroup;
      if (!parameterLookup.TryGetValue(param.DbType, out typeGroup))
        return null;

      return FindMatchingParameter(typeGroup, param);
    }

    /// <summary>
    /// Moves the counter past names already used in the list. For example, with the counter at 0
    /// and "p0" taken, "p0" is skipped and "p1" is returned, leaving the counter at 2.
    /// </summary>
    protected virtual string GenerateParameterName()
    {
      while (true)
      {
        string paramName = "p" + parameterIndex.ToString(CultureInfo.InvariantCulture);
        parameterIndex++;
        if (GetParameters().Any(p => p.ParameterName == paramName))
          continue;
        return paramName;
      }
    }

    internal void SetParameterType(DbParameterBase param, ColumnMapping typeUsage)
    {
      DbType paramType = ResolveDbType(param, typeUsage);
      ApplyValue(param, param.Value, paramType, typeUsage);
    }

    /// <summary>
    /// Guid values are sent as their string form with DbType AnsiString. A null value stays null
    /// but still gets that type.
    /// </summary>
    protected virtual void ApplyValue(DbParameterBase param, object value, DbType paramType, ColumnMapping typeUsage)
    {
      if (paramType == System.Data.DbType.Guid)
      {
        if (value != null && value is Guid)
          param.Value = ((Guid)value).ToString();
        param.DbType = System.Data.DbType.AnsiString;
        return;
      }
      param.DbType = paramType;
    }

    protected DbType ResolveDbType(DbParameterBase parameter, ColumnMapping typeUsage)
    {

      if (parameter == null)
        throw new ArgumentNullException("parameter");

      if (typeUsage == null)
        throw new ArgumentNullException("typeUsage");

      // Every parameter typed here becomes an input parameter, overwriting any direction set
      // earlier.
      parameter.Direction = ParameterDirection.Input;

      // DateTime2 is used as an "unmapped" marker: no case assigns it, so a kind without a case
      // throws below. An override of the Resolve methods that returns DateTime2 would also throw.
      DbType DbType = DbType.DateTime2;
      switch (typeUsage.PrimitiveTypeKind)
      {
        case PrimitiveKind.String:
          DbType = DbType.String;
          parameter.DbType = DbType;
          break;
        case PrimitiveKind.Int32:
          DbType = DbType.Int32;
          parameter.DbType = DbType;
          break;
        case PrimitiveKind.Int64:
          DbType = DbType.Int64;
          parameter.DbType = DbType;
          break;
        case PrimitiveKind.Double:
          DbType = DbType.Double;
          parameter.DbType = DbType;
          break;
        case PrimitiveKind.Decimal:
          DbType = DbType.Decimal;
          parameter.DbType = DbType;
          break;
        case PrimitiveKind.DateTime:
          DbType = DbType.DateTime;
          parameter.DbType = DbType;
          break;
        case PrimitiveKind.Int16:
          DbType = DbType.Int16;
          parameter.DbType = DbType;
          break;
        case PrimitiveKind.Byte:
          // Byte, SByte, Guid and DateTimeOffset go through virtual methods so providers can
          // choose another DbType; the base versions use the plain matching DbType.
          DbType = this.ResolveByteDbType(parameter, typeUsage);
          break;
        case PrimitiveKind.SByte:
          DbType = this.ResolveSByteDbType(parameter, typeUsage);
          break;
        case PrimitiveKind.Single:
          DbType = DbType.Single;
          parameter.DbType = DbType;
          break;
        case PrimitiveKind.Time:
          DbType = DbType.Time;
          parameter.DbType = DbType;
          break;
        case PrimitiveKind.Binary:
          DbType = DbType.Binary;
          parameter.DbType = DbType;
          break;
        case PrimitiveKind.Boolean:
          DbType = DbType.Boolean;
          parameter.DbType = DbType;
          break;
        case PrimitiveKind.Guid:
          DbType = ResolveGuidDbType(parameter, typeUsage);
          break;
        case PrimitiveKind.DateTimeOffset:
          DbType = this.ResolveDateTimeOffsetDbType(parameter, typeUsage);
          break;
      }
      if (DbType == DbType.DateTime2)
        throw ErrorFactory.UnexpectedTypeUsageError(typeUsage);

      return DbType;
    }

    protected virtual DbType ResolveGuidDbType(DbParameterBase parameter, ColumnMapping typeUsage)
    {
      parameter.DbType = DbType.Guid;
      return parameter.DbType;
    }

    protected virtual DbType ResolveByteDbType(DbParameterBase parameter, ColumnMapping typeUsage)
    {
      parameter.DbType = DbType.Byte;
      return parameter.DbType;
    }

    protected virtual DbType ResolveSByteDbType(DbParameterBase parameter, ColumnMapping typeUsage)
    {
      parameter.DbType = DbType.SByte;
      return parameter.DbType;
    }

    protected virtual DbType ResolveDateTimeOffsetDbType(DbParameterBase parameter, ColumnMapping typeUsage)
    {
      parameter.DbType = DbType.DateTimeOffset;
      return parameter.DbType;
    }

    /// <summary>
    /// A constant gets a fresh generated name and keeps its value. Because of reuse, the returned
    /// parameter may be an existing one, and the caller must use the return value.
    /// </summary>
    public DbParameterBase CreateTypedParameter(ConstantExpression constant)
    {
      DbParameterBase param = CreateParameter();
      param.ParameterName = GenerateParameterName();
      return SetupParam(param, (ColumnMapping)constant, constant.Value);
    }

    /// <summary>
    /// A named reference keeps its own name and starts with a null value.
    /// </summary>
    public DbParameterBase CreateNamedParameter(DbParameter2 paramRef)
    {
      DbParameterBase param = CreateParameter();
      param.ParameterName = paramRef.ParameterName;
      param.Direction = ToParameterDirection(paramRef.Mode);
      return SetupParam(param, (ColumnMapping)paramRef, null);
    }

    private DbParameterBase SetupParam(DbParameterBase param, ColumnMapping typeUsage, object value)
    {
      param.Value = value;
      SetParameterType(param, typeUsage);

      // With reuse on, an equal parameter already registered is returned and the new one is
      // discarded. Otherwise the new parameter is registered.
      if (ComponentRegistry.DmlOptions.ReuseParameters)
      {
        DbParameterBase findResult = FindParameterInLookup(param);
        if (findResult != null && findResult != param)
          return findResult;
      }
      AddToParameters(param);
      return param;
    }

    /// <summary>
    /// Builds parameters for a procedure's declared parameters without registering them in this
    /// builder or applying reuse.
    /// </summary>
    public virtual List<DbParameterBase> CreateParameters(StoredProcedure2 procedure)
    {
      List<DbParameterBase> parameters = new List<DbParameterBase>();
      foreach (DbParameter2 parameter in procedure.Parameters)
      {
        DbParameterBase param = CreateParameter();
        param.ParameterName = parameter.ParameterName;
        param.Direction = ToParameterDirection(parameter.Mode);
        SetParameterType(param, (ColumnMapping)parameter);

        parameters.Add(param);
      }
      return parameters;
    }

    protected ParameterDirection ToParameterDirection(ParameterMode mode)
    {
      switch (mode)
      {
        case ParameterMode.In:
          return System.Data.ParameterDirection.Input;
        case ParameterMode.InOut:
          return System.Data.ParameterDirection.InputOutput;
        case ParameterMode.Out:
          return System.Data.ParameterDirection.Output;
        case ParameterMode.ReturnValue:
          return System.Data.ParameterDirection.ReturnValue;
      }
      // Any mode outside the four handled values throws NotSupportedException.
      throw new NotSupportedException();
    }

    internal List<string> RenameParameters(DbCommand command, List<ColumnMapping> funcParams)
    {
      List<string> paramNames = new List<string>();

      if (command.Parameters.Count == 0)
        return paramNames;

      for (int i = 0; i < command.Parameters.Count; i++)
      {
        DbParameterBase param = (DbParameterBase)command.Parameters[i];
        // A return-value parameter keeps its name and is not registered. In literal mode its
        // mapping entry is removed at the same index.
        if (param.Direction == ParameterDirection.ReturnValue)
        {
          if (funcParams != null)
            funcParams.RemoveAt(i);
        }
        else
        {
          paramNames.Add(param.ParameterName);
          // The original name is recorded before renaming, so callers can pair old and new names
          // by position.
          param.ParameterName = GenerateParameterName();

          if (ComponentRegistry.DmlOptions.ReuseParameters)
          {
            DbParameterBase findResult = FindParameterInLookup(param);
            // With reuse on, the command's slot is replaced by the matching existing parameter,
            // which is not added again.
            if (findResult != null && findResult != param)
            {
              command.Parameters[i] = findResult;

              continue;
            }
          }

          AddToParameters(param);
        }
      }

      return paramNames;
    }
  }
}
namespace Devart.Common.Entity
{
  /// <summary>
  /// On/off switches and a timeout value, each with a getter and setter.
  /// </summary>
  internal class BatchOptions
  {
    private bool batchingEnabled;
    private int commandTimeout;
    private bool quoteIdentifiers;
    private bool useTransactions;
    private bool checkParameters;

    /// <summary>
    /// Defaults: batching off, a command timeout of 30, identifier quoting off, transactions off
    /// and parameter checking on.
    /// </summary>
    public BatchOptions()
    {
      this.SetBatchingEnabled(false);
      this.SetCommandTimeout(30);
      this.SetQuoteIdentifiers(false);
      this.SetUseTransactions(false);
      this.SetCheckParameters(true);
    }

    public bool IsBatchingEnabled()
    {
      return batchingEnabled;
    }

    public void SetBatchingEnabled(bool value)
    {
      batchingEnabled = value;
    }

    public int GetCommandTimeout()
    {
      return commandTimeout;
    }

    public void SetCommandTimeout(int value)
    {
      commandTimeout = value;
    }

    public bool IsQuoteIdentifiers()
    {
      return quoteIdentifiers;
    }

    public void SetQuoteIdentifiers(bool value)
    {
      quoteIdentifiers = value;
    }

    public bool UseTransactions()
    {
      return useTransactions;
    }

    public void SetUseTransactions(bool value)
    {
      useTransactions = value;
    }

    public bool CheckParameters()
    {
      return checkParameters;
    }

    public void SetCheckParameters(bool value)
    {
      checkParameters = value;
    }
  }
}
