namespace Devart.Common.Entity
{
  using System;
  using System.Collections.Generic;
  using System.Data.Common;
  using System.Linq;
  using System.Text;

  /// <summary>
  /// Writes the INSERT, UPDATE and DELETE text of a modification statement into a command. The
  /// provider supplies the expression writer, the parameters and its dialect's hooks; an
  /// attached command (EntityCommand.ResultSink) is applied once and then detached.
  /// </summary>
  internal abstract class CommandOptions
  {
    private readonly ProviderVersionBase options;
    private ParameterBuilder sharedParameters;
    private List<ColumnMapping> resultColumns;

    protected CommandOptions(ProviderVersionBase options)
    {
      this.options = options;
    }

    internal ProviderVersionBase GetOptions()
    {
      return options;
    }

    /// <summary>
    /// True once the command's parameters go to a builder shared by a batch, so the text becomes
    /// part of an enclosing block that owns the parameters.
    /// </summary>
    protected bool IsNestedCommand
    {
      get { return sharedParameters != null; }
    }

    /// <summary>
    /// The columns the last applied statement returns (its RETURNING row), in the order the result
    /// cursor selects them; null when it returns none.
    /// </summary>
    public List<ColumnMapping> GetResultColumns()
    {
      return resultColumns;
    }

    public void MergeParameters(ParameterBuilder builder)
    {
      sharedParameters = builder;
    }

    protected virtual bool SupportsBatchUpdates
    {
      get { return false; }
    }

    protected virtual bool SupportsReturningClause
    {
      get { return false; }
    }

    protected virtual bool SupportsDefaultValues
    {
      get { return false; }
    }

    protected virtual List<string> GetReservedWords()
    {
      return new List<string>();
    }

    protected virtual string QuoteIdentifier(string identifier)
    {
      return identifier;
    }

    internal virtual string ToAliasName(string name)
    {
      return QuoteIdentifier(name);
    }

    protected virtual void AppendLineBreak(StringBuilder commandText)
    {
      commandText.AppendLine();
    }

    internal abstract DbParameterBase CreateParameter();

    protected abstract ParameterBuilder CreateStatementContext();

    protected abstract SqlGeneratorBase CreateExpressionBuilder(StringBuilder commandText, SqlContextBase context, bool usesAliases);

    protected abstract string ToDatabaseType(PrimitiveKind type);

    /// <summary>
    /// Writes the rest of an INSERT that sets no column; false when the dialect cannot.
    /// </summary>
    protected virtual bool BuildInsertCommand(SelectStatement statement, DbCommand command, SqlGeneratorBase generator, StringBuilder commandText)
    {
      return false;
    }

    protected virtual void AppendReturningClause(StringBuilder commandText, SqlContextBase context, SqlGeneratorBase generator, DbExpression2 returning)
    {
      if (returning != null)
        throw new NotSupportedException("Returning values from a modification statement is not supported.");
    }

    public void ApplyTo(SelectStatement statement, DbCommand command)
    {
      StringBuilder commandText = new StringBuilder();
      SqlGeneratorBase generator = CreateGenerator(commandText, statement);
      commandText.Append("INSERT INTO ");
      generator.VisitExpression(statement.Expression.Expression);
      if (statement.Items.Count == 0)
      {
        if (!BuildInsertCommand(statement, command, generator, commandText))
          throw new NotSupportedException("An INSERT without column values is not supported.");
        return;
      }
      commandText.Append('(');
      AppendList(commandText, statement.Items, item => generator.VisitExpression(item.Property));
      commandText.Append(')');
      AppendLineBreak(commandText);
      commandText.Append("VALUES (");
      AppendList(commandText, statement.Items, item => generator.VisitExpression(item.Value));
      commandText.Append(')');
      Finish(commandText, statement, generator, statement.Filter, command);
    }

    public void ApplyTo(UpdateStatement statement, DbCommand command)
    {
      StringBuilder commandText = new StringBuilder();
      SqlGeneratorBase generator = CreateGenerator(commandText, statement);
      commandText.Append("UPDATE ");
      generator.VisitExpression(statement.Expression.Expression);
      AppendLineBreak(commandText);
      commandText.Append("SET ");
      AppendList(commandText, statement.Assignments, item =>
      {
        generator.VisitExpression(item.Property);
        commandText.Append(" = ");
        generator.VisitExpression(item.Value);
        generator.RegisterParameter(item.Property, item.Value);
      });
      AppendWhere(commandText, generator, statement.Target);
      Finish(commandText, statement, generator, statement.Condition, command);
    }

    public void ApplyTo(DeleteStatement statement, DbCommand command)
    {
      StringBuilder commandText = new StringBuilder();
      SqlGeneratorBase generator = CreateGenerator(commandText, statement);
      commandText.Append("DELETE FROM ");
      generator.VisitExpression(statement.Expression.Expression);
      AppendWhere(commandText, generator, statement.Target);
      Finish(commandText, statement, generator, null, command);
    }

    /// <summary>
    /// A function call runs as a stored procedure: the (schema-qualified) name is the command text
    /// and each argument becomes a parameter typed from its mapping.
    /// </summary>
    public void ApplyTo(StoredProcedureCall call, DbCommand command)
    {
      StoredProcedure2 procedure = call.Procedure;
      // As the SQL writer reads it: the function's name, and its schema in StoredProcedure2.Schema.
      command.CommandText = string.IsNullOrEmpty(procedure.Schema)
        ? QuoteIdentifier(procedure.GetName())
        : QuoteIdentifier(procedure.Schema) + "." + QuoteIdentifier(procedure.GetName());
      command.CommandType = System.Data.CommandType.StoredProcedure;
      ParameterBuilder builder = sharedParameters ?? CreateStatementContext();
      foreach (DbParameter2 argument in procedure.Parameters)
      {
        DbParameterBase parameter = CreateParameter();
        parameter.ParameterName = argument.ParameterName;
        // Typing a parameter makes it an input one, so the direction is set after.
        builder.SetParameterType(parameter, argument);
        parameter.Direction = argument.Mode == ParameterMode.Out ? System.Data.ParameterDirection.Output
          : argument.Mode == ParameterMode.InOut ? System.Data.ParameterDirection.InputOutput
          : argument.Mode == ParameterMode.ReturnValue ? System.Data.ParameterDirection.ReturnValue
          : System.Data.ParameterDirection.Input;
        command.Parameters.Add(parameter);
      }
      resultColumns = null;
    }

    /// <summary>
    /// Columns of the target table that the returning row expression reads, in table order.
    /// </summary>
    protected List<PropertyReference> GetReturnedColumns(DbExpression2 returning, EntityTableDefinition table)
    {
      HashSet<string> names = new HashSet<string>();
      BindingListExpression row = returning as BindingListExpression;
      if (row != null)
      {
        foreach (VariableBinding binding in row.Bindings)
        {
          PropertyReference property = binding.Expression as PropertyReference;
          if (property != null)
            names.Add(property.PropertyName);
        }
      }
      return table.GetColumns().Where(column => names.Contains(column.PropertyName)).ToList();
    }

    protected string GetColumnName(PropertyReference column)
    {
      return column.PropertyName;
    }

    protected bool IsKeyColumn(ColumnProperty column)
    {
      return column.IsPrimaryKey;
    }

    protected bool IsStoreGenerated(ColumnProperty column)
    {
      return column.IsIdentity || column.IsComputed;
    }

    private SqlGeneratorBase CreateGenerator(StringBuilder commandText, SqlContextBase statement)
    {
      SqlGeneratorBase generator = CreateExpressionBuilder(commandText, statement, false);
      generator.ParameterBuilder = sharedParameters ?? CreateStatementContext();
      return generator;
    }

    private void AppendWhere(StringBuilder commandText, SqlGeneratorBase generator, DbExpression2 condition)
    {
      if (condition == null)
        return;
      AppendLineBreak(commandText);
      commandText.Append("WHERE ");
      generator.VisitExpression(condition);
    }

    private static void AppendList<T>(StringBuilder commandText, IEnumerable<T> items, Action<T> append)
    {
      string separator = string.Empty;
      foreach (T item in items)
      {
        commandText.Append(separator);
        append(item);
        separator = ", ";
      }
    }

    private void Finish(StringBuilder commandText, SqlContextBase statement, SqlGeneratorBase generator, DbExpression2 returning, DbCommand command)
    {
      EntityTableDefinition table = statement.Expression.Expression as EntityTableDefinition;
      resultColumns = returning == null || table == null ? null : GetReturnedColumns(returning, table).Cast<ColumnMapping>().ToList();
      if (SupportsReturningClause)
        AppendReturningClause(commandText, statement, generator, returning);
      else if (returning != null)
        throw new NotSupportedException("Returning values from a modification statement is not supported.");
      // A nested command leaves its parameters to the enclosing block.
      if (!IsNestedCommand)
      {
        foreach (DbParameter parameter in generator.BuilderParameters)
          command.Parameters.Add(parameter);
      }
      command.CommandText = commandText.ToString();
    }
  }
}
