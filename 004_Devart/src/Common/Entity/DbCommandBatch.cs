/*
 * Combines the SQL of many Entity Framework insert, update, delete and function-call commands into
 * one command text, sent to the server in one round trip. Commands pass through DispatchCommand,
 * where each builds its own text and AddCommand appends it to sqlBuilder. Deletes are held back in
 * pendingDeletes so that Flush can merge runs of deletes that share the same text. RunBatch calls
 * Prepare, ExecuteNonQuery and LogCommandResult in that order, then Close, and ExecuteNonQuery
 * refuses to run unless Prepare has finished. Subclasses supply the parameter builder, literal
 * formatter, batch start, separator and end text, the batch size and the concurrency check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Infrastructure.Interception;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Holds the combined text and one shared parameter collection for every command in the batch, so
  /// one instance serves one Prepare and one execution.
  /// </summary>
  internal abstract class DbCommandBatch : ICommandBatch
  {
    private DbConnectionBase _connection;
    /// <summary>
    /// Commands given at construction; Prepare dispatches them in list order and Close disposes
    /// those flagged for pending dispose.
    /// </summary>
    protected List<EntityDbCommand> batchCommands;
    /// <summary>
    /// The single provider command that receives the combined text and, in parameter mode, every
    /// parameter of the batch.
    /// </summary>
    protected DbCommand currentCommand;
    protected StringBuilder sqlBuilder;
    /// <summary>
    /// Number of statements appended so far; zero means the batch start has not been written and
    /// the batch end is skipped.
    /// </summary>
    private int _counter;
    /// <summary>
    /// Created only when parameters are rendered as literals; otherwise it stays null and is read
    /// only by ParseFunctionParameter in literal mode.
    /// </summary>
    private LiteralFormatter _literalFormatter;
    /// <summary>
    /// Set as parent of each command's build context, so the parameters of all commands are
    /// collected in one place and bound to currentCommand in Prepare.
    /// </summary>
    protected ParameterBuilder parameterBuilder;
    /// <summary>
    /// Taken from the first dispatched command and later passed to BindInputParameters.
    /// </summary>
    protected ProviderManifestBase executionContext;
    /// <summary>
    /// Set at the end of Prepare; a second Prepare returns at once, and ExecuteNonQuery throws
    /// while it is false.
    /// </summary>
    private bool _prepare;
    private int _recordsAffected;

    protected abstract ParameterBuilder CreateParameterBuilder();
    protected abstract LiteralFormatter CreateValueRenderer();

    /// <summary>
    /// Deletes wait here until a non-delete arrives, a delete with different text arrives, or
    /// Prepare ends, so that Flush can merge them into fewer statements.
    /// </summary>
    protected List<EntityDbCommand> pendingDeletes = new List<EntityDbCommand>();

    /// <summary>
    /// Being private, it cannot be used by subclasses, so every derived batch must supply a
    /// connection and a command list.
    /// </summary>
    private DbCommandBatch()
      : base()
    {
    }

    /// <summary>
    /// The abstract factories run here, before the derived constructor body, so overrides of them
    /// must not rely on fields the derived constructor sets.
    /// </summary>
    public DbCommandBatch(DbConnectionBase connection, List<EntityDbCommand> commands)
      : base()
    {
      _connection = connection;
      batchCommands = commands;
      parameterBuilder = CreateParameterBuilder();
      if (ProviderSettings.DmlOptions().ParametersAsLiterals())
        _literalFormatter = CreateValueRenderer();
    }

    /// <summary>
    /// Returns true only for insert, update and delete trees, or for function trees when batching
    /// is enabled and the function has no alias. A tree with a binding, a query tree, any ambient
    /// System.Transactions transaction or an unknown or uninitialized host tool gives false; for
    /// example, a delete issued inside a TransactionScope is never batched.
    /// </summary>
    public static bool CanBatchCommand(CommandTreeBase command)
    {
      if (command.HasBinding || command is QueryCommandTree)
        return false;
      if (System.Transactions.Transaction.Current != null)
        return false;
      if (HostToolDetector.Current == HostToolKind.Unknown || HostToolDetector.Current == HostToolKind.Uninitialized)
        return false;
      if (command.Kind == DbCommandTreeKind.Insert ||
          command.Kind == DbCommandTreeKind.Update ||
          command.Kind == DbCommandTreeKind.Delete)
        return true;
      if (command.Kind == DbCommandTreeKind.Function && ProviderSettings.GetInstance().GetCommandOptions().GetBatching() && string.IsNullOrEmpty(((FunctionCommandTree)command).Definition.GetAlias()))
        return true;
      return false;
    }

    /// <summary>
    /// Close runs in finally, so commands flagged for pending dispose are disposed even when
    /// preparation or execution throws.
    /// </summary>
    public void RunBatch()
    {
      try
      {
        Prepare();
        ExecuteNonQuery();
        LogCommandResult();
      }
      finally
      {
        Close();
      }
    }

    void ICommandBatch.Flush()
    {
      RunBatch();
    }

    public void Prepare()
    {
      if (_prepare)
        return;

      sqlBuilder = new StringBuilder();
      currentCommand = CreateCommand2();

      foreach (var command in batchCommands)
      {
        DispatchCommand(command);
      }

      // Emits the deletes still pending after the last command; without this call the trailing
      // deletes would be missing from the text.
      Flush();

      // The batch end is written only after at least one statement, so an empty batch gets no
      // start and no end text.
      if (_counter > 0)
        sqlBuilder.Append(GetBatchEnd());

      currentCommand.CommandText = sqlBuilder.ToString();
      // In literal mode the values are already in the text, so parameters are bound and attached
      // only in parameter mode.
      if (!ProviderSettings.DmlOptions().ParametersAsLiterals())
      {
        var parameters = parameterBuilder.GetParameters().ToArray();
        if (parameters.Length > 0)
        {
          parameterBuilder.BindInputParameters(parameters, executionContext);
          currentCommand.Parameters.AddRange(parameters);
        }
      }
      _prepare = true;
    }

    public void ExecuteNonQuery()
    {
      if (!_prepare)
        throw new InvalidOperationException("Unprepared execution.");

      // Runs through the Entity Framework interception dispatcher, so registered interceptors see
      // the combined command; the count is whatever the provider reports for the whole batch.
      _recordsAffected = DbInterception.Dispatch.Command.NonQuery(currentCommand, new DbCommandInterceptionContext());
    }

    public void LogCommandResult()
    {
      // The base CheckConcurrency throws NotSupportedException, so a subclass must override it for
      // the Validate option to work.
      if (ProviderSettings.GetInstance().GetCommandOptions().GetValidate())
        CheckConcurrency(currentCommand, _recordsAffected);
    }

    private void Close()
    {
      foreach (var command in batchCommands)
      {
        if (command.GetPendingDispose())
          command.Dispose();
      }
    }

    protected virtual DbCommandBase CreateCommand2()
    {
      return (DbCommandBase)_connection.CreateCommand();
    }

    /// <summary>
    /// Every non-delete flushes pending deletes first, so statements stay in the order the commands
    /// arrived.
    /// </summary>
    public void DispatchCommand(EntityDbCommand command)
    {
      if (executionContext == null)
        executionContext = command.CreateExecutionContext();

      switch(command.GetCommandTreeKind())
      {
        case DbCommandTreeKind.Insert:
          Flush();
          AppendInsert(command);
          break;
        case DbCommandTreeKind.Update:
          Flush();
          AppendUpdate(command);
          break;
        case DbCommandTreeKind.Delete:
          // A delete joins the pending run only if its text equals that of the first pending
          // delete; for example, deletes A, A, B emit A and A merged, then B waits.
          if (pendingDeletes.Count > 0 && pendingDeletes[0].CommandText != command.CommandText)
            Flush();
          pendingDeletes.Add(command);
          break;
        case DbCommandTreeKind.Function:
          Flush();
          AppendFunction(command);
          break;
        case DbCommandTreeKind.Query:
          throw new InvalidOperationException("Unexpected query batch command.");
        default:
          throw ErrorFactory.Unexpected(command.GetCommandTreeKind());
      }
    }

    void ICommandBatch.AddCommand(EntityDbCommand command)
    {
      DispatchCommand(command);
    }

    protected virtual void CheckConcurrency(DbCommand command, int recordsAffected)
    {
      throw new NotSupportedException("Concurrency check is not supported.");
    }

    protected Exception CreateConcurrencyException(int recordsAffected, int recordsExpected)
    {
      return new System.Data.Entity.Core.OptimisticConcurrencyException(string.Format("Store update, insert, or delete statement affected an unexpected number of rows ({0} of the expected {1}). Entities may have been modified or deleted since entities were loaded. Refresh ObjectStateManager entries.", recordsAffected, recordsExpected));
    }

    /// <summary>
    /// Requires the command's build context; after Build writes the text into the command, the
    /// context is set to null and the text is appended to the batch.
    /// </summary>
    protected void AppendInsert(EntityDbCommand command)
    {
      if (!command.HasContext())
        throw new InvalidOperationException();

      if (!ProviderSettings.DmlOptions().ParametersAsLiterals())
        command.GetContext().SetParent(parameterBuilder);

      command.GetContext().Build((DmlCommandState)command.GetCommandTree(), command.GetCommand());
      command.SetContext(null);

      AddCommand(command);
    }

    protected virtual void AppendUpdate(EntityDbCommand command)
    {
      if (!command.HasContext())
        throw new InvalidOperationException();

      if (!ProviderSettings.DmlOptions().ParametersAsLiterals())
        command.GetContext().SetParent(parameterBuilder);

      command.GetContext().Build((UpdateCommandTree)command.GetCommandTree(), command.GetCommand());
      command.SetContext(null);

      AddCommand(command);
    }

    /// <summary>
    /// One pending delete is appended unchanged. For several, when every predicate is "property =
    /// constant" on the same property identity, with constants of equal type kind and size, the
    /// constants are gathered into one predicate on that property. Any mismatch instead ORs all
    /// predicates into the first command.
    /// </summary>
    private void Flush()
    {
      if (pendingDeletes.Count == 0)
        return;

      if (pendingDeletes.Count == 1)
      {
        AppendDelete(pendingDeletes[0]);
      }
      else
      {
        var firstCommand = pendingDeletes[0];
        var firstCommandTree = (DeleteCommandTree)firstCommand.GetCommandTree();
        ExpressionNode firstExpression = firstCommandTree.Predicate;

        var firstEqualsExpression  = firstExpression as EqualityExpression;
        if (firstEqualsExpression != null && firstEqualsExpression.IsKind(DbExpressionKind.Equals) && firstEqualsExpression.GetLeft().IsKind(DbExpressionKind.Property) && firstEqualsExpression.GetRight().IsKind(DbExpressionKind.Constant))
        {
          PropertyExpression leftExpression = (PropertyExpression)firstEqualsExpression.GetLeft();
          ConstantExpression rightExpression = (ConstantExpression)firstEqualsExpression.GetRight();

          List<ConstantExpression> batchValues = new List<ConstantExpression>(pendingDeletes.Count);
          batchValues.Add(rightExpression);

          for (int i = 1; i < pendingDeletes.Count; i++)
          {
            var estimatingCommand = pendingDeletes[i];

            firstEqualsExpression = ((DeleteCommandTree)estimatingCommand.GetCommandTree()).Predicate as EqualityExpression;
            if (firstEqualsExpression != null && firstEqualsExpression.IsKind(DbExpressionKind.Equals) && firstEqualsExpression.GetLeft().IsKind(DbExpressionKind.Property) && firstEqualsExpression.GetRight().IsKind(DbExpressionKind.Constant))
            {
              PropertyExpression leftInExpression = (PropertyExpression)firstEqualsExpression.GetLeft();
              ConstantExpression rightInExpression = (ConstantExpression)firstEqualsExpression.GetRight();

              if (leftExpression.Identity == leftInExpression.Identity && rightExpression.GetTypeKind() == rightInExpression.GetTypeKind() && rightExpression.GetSize() == rightInExpression.GetSize())
              {
                batchValues.Add(rightInExpression);
                continue;
              }
            }
            batchValues.Clear();
            // A null list marks a mismatch, and the null at the next line sends control to the OR
            // fallback below.
            batchValues = null;
            firstEqualsExpression = null;
            break;
          }

          if (batchValues != null)
          {
            // A batch size of zero or less, or fewer values than the size, puts all values into
            // the first command's tree as one statement.
            if (GetBatchSize() <= 0 || batchValues.Count < GetBatchSize())
            {
              TypeArgumentExpression inExpression = new TypeArgumentExpression();
              inExpression.SetPropertyArgument(leftExpression);
              inExpression.GetArguments().AddRange(batchValues);

              firstCommandTree.Predicate = inExpression;
              AppendDelete(firstCommand);
            }
            else
            {
              // Splits the values into chunks of GetBatchSize, each carried by the next pending
              // command in turn; with size 2 and five deletes, commands 0, 1 and 2 get values
              // [v0,v1], [v2,v3] and [v4].
              int currentEstimatingCommandIndex = 0;

              int valuesInBatch = 0;

              var currentInExpression = new TypeArgumentExpression();
              currentInExpression.SetPropertyArgument(leftExpression);

              for (int i = 0; i < batchValues.Count; i++)
              {
                ConstantExpression currentValue = batchValues[i];
                currentInExpression.GetArguments().Add(currentValue);
                valuesInBatch++;
                if (valuesInBatch >= GetBatchSize())
                {
                  var currentCommand = pendingDeletes[currentEstimatingCommandIndex];
                  ((DeleteCommandTree)currentCommand.GetCommandTree()).Predicate = currentInExpression;
                  AppendDelete(currentCommand);

                  currentInExpression = new TypeArgumentExpression();
                  currentInExpression.SetPropertyArgument(leftExpression);

                  currentEstimatingCommandIndex++;
                  valuesInBatch = 0;
                }
              }

              // Emits the final short chunk; when the count divides evenly, the new empty
              // expression is dropped.
              if (currentInExpression.GetArguments().Count > 0)
              {
                var currentCommand = pendingDeletes[currentEstimatingCommandIndex];
                ((DeleteCommandTree)currentCommand.GetCommandTree()).Predicate = currentInExpression;
                AppendDelete(currentCommand);
              }
            }
          }
        }
        else
        {
          // The first predicate is not "property = constant", so the merge is abandoned and the OR
          // fallback runs.
          firstEqualsExpression = null;
        }

        if (firstEqualsExpression == null)
        {
          foreach (EntityDbCommand command2 in pendingDeletes)
          {
            DeleteCommandTree tree2 = (DeleteCommandTree)command2.GetCommandTree();
            // The first tree is skipped because its predicate is the seed; predicates p0, p1, p2
            // become ((p0 OR p1) OR p2) on the first command.
            if (tree2 != firstCommandTree)
              firstExpression = new OrExpression(firstExpression, tree2.Predicate);
          }
          firstCommandTree.Predicate = firstExpression;
          AppendDelete(firstCommand);
        }
      }

      // Clearing prevents the same deletes from being emitted again by a later Flush.
      pendingDeletes.Clear();
    }

    protected virtual void AppendDelete(EntityDbCommand command)
    {
      if (!command.HasContext())
        throw new InvalidOperationException();

      if (!ProviderSettings.DmlOptions().ParametersAsLiterals())
        command.GetContext().SetParent(parameterBuilder);

      command.GetContext().Build((DeleteCommandTree)command.GetCommandTree(), command.GetCommand());
      command.SetContext(null);

      AddCommand(command);
    }

    /// <summary>
    /// A value of -1 means no limit, so every merged value goes into a single delete statement.
    /// </summary>
    protected virtual int GetBatchSize()
    {
      return -1;
    }

    /// <summary>
    /// In literal mode the typed function arguments are collected so that each value can be
    /// rendered with its type. The command text is then replaced with a call built from the renamed
    /// parameters.
    /// </summary>
    protected void AppendFunction(EntityDbCommand command)
    {
      if (!command.HasContext())
        throw new InvalidOperationException();

      DbFunctionExpression function = ((FunctionCommandTree)command.GetCommandTree()).Definition;
      List<TypedExpression> functionParameters = null;
      if (ProviderSettings.DmlOptions().ParametersAsLiterals())
        functionParameters = function.GetArguments().OfType<TypedExpression>().ToList();
      List<string> parameterNames = parameterBuilder.RenameCommandParameters(command.GetCommand(), functionParameters);
      command.GetCommand().CommandText = ParseProcedureCommand(command.GetCommand().CommandText, command.GetCommand().Parameters, parameterNames, functionParameters);
      command.SetContext(null);

      AddCommand(command);
    }

    /// <summary>
    /// The parameter and name counts must match, or the method throws. For example, procedure P
    /// with parameters a and b, a list separator of "," and a prefix of ":" gives "P(:a,:b)", and
    /// no parameters give "P()". A non-empty GetFunctionSchema value is put in front of the text,
    /// followed by a space.
    /// </summary>
    private string ParseProcedureCommand(string procedure, DbParameterCollection parameters, List<string> parameterNames, List<TypedExpression> esqlParameters)
    {
      if (parameters.Count != parameterNames.Count)
        throw new InvalidOperationException("Unexpected parameter count.");
      StringBuilder command = new StringBuilder(256);
      if (!string.IsNullOrEmpty(this.GetFunctionSchema()))
      {
        command.Append(this.GetFunctionSchema());
        command.Append(' ');
      }
      command.Append(procedure);
      if (parameters.Count == 0)
      {
        command.Append("()");
        return command.ToString();
      }
      command.Append('(');
      string comma = ProviderSettings.Formatting().ListSeparator;
      for (int i = 0; i < parameters.Count; i++)
      {
        DbParameterBase p = (DbParameterBase)parameters[i];
        if (i != 0)
          command.Append(comma);
        if (ProviderSettings.DmlOptions().ParametersAsLiterals())
          command.Append(ParseFunctionParameter(esqlParameters[i], p));
        else
          command.Append(FormatParameter(parameterNames[i], p.ParameterName));
      }
      command.Append(")");
      return command.ToString();
    }

    protected virtual string GetAssignmentOperator()
    {
      return "=";
    }

    /// <summary>
    /// The base form uses only the command parameter's own name with the builder's prefix;
    /// overrides also receive the renamed name.
    /// </summary>
    protected virtual string FormatParameter(string parameterList, string parameterName)
    {
      return parameterBuilder.GetParameterPrefix() + parameterName;
    }

    private string ParseFunctionParameter(TypedExpression functionParameter, DbParameterBase parameter)
    {
      // Wraps the parameter value with the function argument's primitive kind and database type,
      // so the formatter renders it as a literal of that type.
      ConstantExpression value = new ConstantExpression(((DbParameter)parameter).Value, functionParameter.PrimitiveTypeKind, functionParameter.DatabaseSpecificType);

      return _literalFormatter.FormatValue(value);
    }

    /// <summary>
    /// The batch start is written once, before the first statement, and a separator follows every
    /// statement, including the last.
    /// </summary>
    private void AddCommand(EntityDbCommand command)
    {
      if (_counter == 0)
        sqlBuilder.Append(GetBatchStart());

      _counter++;

      sqlBuilder.Append(command.CommandText);

      if (_counter > 0)
        sqlBuilder.Append(GetCommandSeparator());
    }

    /// <summary>
    /// A null start or end appends nothing to the StringBuilder.
    /// </summary>
    protected virtual string GetBatchStart()
    {
      return null;
    }

    protected virtual string GetCommandSeparator()
    {
      return ";" + Environment.NewLine;
    }

    protected virtual string GetBatchEnd()
    {
      return null;
    }

    public virtual string GetFunctionSchema()
    {
      return null;
    }
  }
}
