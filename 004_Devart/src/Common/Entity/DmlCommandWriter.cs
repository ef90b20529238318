using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Writes the INSERT, UPDATE and DELETE text of a translated modification tree into a command. The
  /// provider supplies the expression writer, the parameters and its dialect's hooks; in a batch the
  /// parameters go to the batch's shared builder (SetParent) and the text becomes part of its block.
  /// </summary>
  internal abstract class DmlCommandWriter
  {
    private readonly CommandContext context;
    private ParameterBuilder sharedParameters;

    protected DmlCommandWriter(CommandContext context)
    {
      this.context = context;
    }

    protected CommandContext Context()
    {
      return context;
    }

    /// <summary>
    /// True once the command's parameters go to a batch's shared builder.
    /// </summary>
    protected bool IsBatchUpdate()
    {
      return sharedParameters != null;
    }

    public void SetParent(ParameterBuilder builder)
    {
      sharedParameters = builder;
    }

    protected virtual bool SupportsDefaultValues()
    {
      return false;
    }

    protected virtual bool SupportsReturningClause()
    {
      return false;
    }

    protected virtual bool SupportsBulkDml()
    {
      return false;
    }

    protected virtual List<string> GetReservedWords()
    {
      return new List<string>();
    }

    protected virtual string FormatName(string name)
    {
      return name;
    }

    internal virtual string QuoteIdentifier(string name)
    {
      return name;
    }

    protected virtual void AppendSeparator(StringBuilder builder)
    {
      builder.Append(' ');
    }

    internal abstract DbParameterBase CreateParameter();

    protected abstract ParameterBuilder CreateParameterFactory();

    protected abstract SqlGeneratorBase CreateSqlWriter(StringBuilder builder, ExpressionContext context, bool mapParameters);

    protected abstract string GetTypeName(PrimitiveTypeKind typeKind);

    /// <summary>
    /// An INSERT without column values; false when the dialect has no form for it.
    /// </summary>
    protected virtual bool WriteCommandText(DmlCommandState state, DbCommand command, SqlGeneratorBase generator, StringBuilder builder)
    {
      return false;
    }

    protected virtual void WriteReturningBlock(StringBuilder builder, ExpressionContext context, SqlGeneratorBase generator, ExpressionNode returning)
    {
      if (returning != null)
        throw new NotSupportedException("Returning values from a modification statement is not supported.");
    }

    public void Build(DmlCommandState state, DbCommand command)
    {
      StringBuilder builder = new StringBuilder();
      SqlGeneratorBase generator = CreateGenerator(builder, state);
      builder.Append("INSERT INTO ");
      generator.VisitExpression(state.GetSource().Expression);
      List<PropertyValuePair> clauses = state.SetClauses().Cast<PropertyValuePair>().ToList();
      if (clauses.Count == 0)
      {
        if (!SupportsDefaultValues() || !WriteCommandText(state, command, generator, builder))
          throw new NotSupportedException("An INSERT without column values is not supported.");
        return;
      }
      builder.Append('(');
      AppendList(builder, clauses, clause => generator.VisitExpression(clause.Property));
      builder.Append(')');
      AppendSeparator(builder);
      builder.Append("VALUES (");
      AppendList(builder, clauses, clause => generator.VisitExpression(clause.Value));
      builder.Append(')');
      Finish(builder, state, generator, state.Returning(), command);
    }

    public void Build(UpdateCommandTree tree, DbCommand command)
    {
      StringBuilder builder = new StringBuilder();
      SqlGeneratorBase generator = CreateGenerator(builder, tree);
      builder.Append("UPDATE ");
      generator.VisitExpression(tree.GetSource().Expression);
      AppendSeparator(builder);
      builder.Append("SET ");
      AppendList(builder, tree.SetClauses().Cast<PropertyValuePair>(), clause =>
      {
        generator.VisitExpression(clause.Property);
        builder.Append(ProviderSettings.Formatting().EqualsOperator);
        generator.VisitExpression(clause.Value);
        generator.MapParameter(clause.Property, clause.Value);
      });
      AppendWhere(builder, generator, tree.Predicate);
      Finish(builder, tree, generator, tree.Returning(), command);
    }

    public void Build(DeleteCommandTree tree, DbCommand command)
    {
      StringBuilder builder = new StringBuilder();
      SqlGeneratorBase generator = CreateGenerator(builder, tree);
      builder.Append("DELETE FROM ");
      generator.VisitExpression(tree.GetSource().Expression);
      AppendWhere(builder, generator, tree.Predicate);
      Finish(builder, tree, generator, null, command);
    }

    /// <summary>
    /// Columns of the target table that the returning row reads, in table order.
    /// </summary>
    protected List<PropertyExpression> GetReturnedProperties(ExpressionNode returning, TableDefinition table)
    {
      HashSet<string> names = new HashSet<string>();
      NewInstanceExpression row = returning as NewInstanceExpression;
      if (row != null)
      {
        foreach (VariableReference argument in row.GetArguments())
        {
          PropertyExpression property = argument.Expression as PropertyExpression;
          if (property != null)
            names.Add(property.PropertyName);
        }
      }
      return table.Columns.Where(column => names.Contains(column.PropertyName)).Cast<PropertyExpression>().ToList();
    }

    protected string GetColumnName(PropertyExpression property)
    {
      return property.PropertyName;
    }

    protected bool IsKeyMember(ColumnMetadata column)
    {
      return column.IsPrimaryKey;
    }

    protected bool IsServerGenerated(ColumnMetadata column)
    {
      return column.IsIdentity || column.IsComputed;
    }

    private SqlGeneratorBase CreateGenerator(StringBuilder builder, ExpressionContext tree)
    {
      SqlGeneratorBase generator = CreateSqlWriter(builder, tree, true);
      generator.SetParameterBuilder(sharedParameters ?? CreateParameterFactory());
      return generator;
    }

    private void AppendWhere(StringBuilder builder, SqlGeneratorBase generator, ExpressionNode predicate)
    {
      if (predicate == null)
        return;
      AppendSeparator(builder);
      builder.Append("WHERE ");
      generator.VisitExpression(predicate);
    }

    private static void AppendList<T>(StringBuilder builder, IEnumerable<T> items, Action<T> append)
    {
      string separator = string.Empty;
      foreach (T item in items)
      {
        builder.Append(separator);
        append(item);
        separator = ProviderSettings.Formatting().ListSeparator;
      }
    }

    private void Finish(StringBuilder builder, ExpressionContext tree, SqlGeneratorBase generator, ExpressionNode returning, DbCommand command)
    {
      if (SupportsReturningClause())
        WriteReturningBlock(builder, tree, generator, returning);
      else if (returning != null)
        throw new NotSupportedException("Returning values from a modification statement is not supported.");
      // In a batch the parameters belong to the enclosing block.
      if (!IsBatchUpdate())
      {
        foreach (DbParameter parameter in generator.GetParameterList())
          command.Parameters.Add(parameter);
      }
      command.CommandText = builder.ToString();
    }
  }
}
