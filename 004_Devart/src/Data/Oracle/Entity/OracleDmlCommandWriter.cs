/*
 * Oracle variant of the DML command writer. WriteCommandText appends a DEFAULT values clause and
 * wraps the statement in a PL/SQL block when the state has a binding. Unless batching, it adds the
 * generator's parameters to the command, then sets the command text. WriteReturningBlock builds
 * that block: it prepends DECLARE/BEGIN, ends the DML with RETURNING ROWID or a plain terminator,
 * and opens an output cursor that selects the returned columns from the target table, filtered by
 * the saved ROWID or by key-column parameters. The other overrides supply Oracle quoting,
 * separators, reserved words, parameter types and the SQL generator.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Linq;

using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleDmlCommandWriter : Devart.Common.Entity.DmlCommandWriter
  {
    public OracleDmlCommandWriter(CommandContext context) 
      : base(context)
    {
    }

    protected override bool WriteCommandText(DmlCommandState state, DbCommand command, SqlGeneratorBase generator, StringBuilder builder)
    {
      // Appended to whatever the builder already holds, whatever the state.
      builder.Append(" VALUES");
      builder.Append(" (DEFAULT) ");

      // Without a binding the returning block is skipped, and the text stays a single statement
      // with no BEGIN/END.
      if (state.HasBinding)
      {
        this.WriteReturningBlock(builder, state, generator, state.Returning());
      }

      // In a batch update no parameters are added to the command by this method.
      if (!this.IsBatchUpdate())
      {
        foreach (DbParameter parameter in generator.GetParameterList())
        {
          command.Parameters.Add(parameter);
        }
      }

      command.CommandText = builder.ToString();
      return true;
    }

    protected override string FormatName(string name)
    {
      return OracleIdentifiers.FormatName(name);
    }

    protected override void AppendSeparator(StringBuilder builder)
    {
      if (Devart.Common.Entity.ProviderSettings.Formatting().MultiLine())
      {
        if (this.IsBatchUpdate())
        {
          // Batch updates get a bare '\n'. Single commands get Environment.NewLine, which is what
          // StringBuilder.AppendLine writes.
          builder.Append('\n');
        }
        else
        {
          builder.AppendLine();
        }
      }
      else
      {
        builder.Append(' ');
      }
    }

    internal override string QuoteIdentifier(string name)
    {
      return OracleIdentifiers.QuoteIdentifier(name);
    }

    protected override bool SupportsDefaultValues()
    {
      return true;
    }

    protected override bool SupportsReturningClause()
    {
      return true;
    }

    protected override bool SupportsBulkDml()
    {
      return true;
    }

    protected override List<string> GetReservedWords()
    {
      // A new list is built on every call, so callers may change it freely.
      return new List<string>(new string[] { "ORA_ROWSCN", "ROWNUM", "ROWID", "SYSDATE", "SYSTIMESTAMP", "UID", "USER" });
    }

    internal override Devart.Common.DbParameterBase CreateParameter()
    {
      return new OracleDbParameter();
    }

    protected override ParameterBuilder CreateParameterFactory()
    {
      return new OracleParameterMapper();
    }

    protected override SqlGeneratorBase CreateSqlWriter(StringBuilder builder, Devart.Common.Entity.ExpressionContext context, bool option)
    {
      return new OracleSqlGenerator3(builder, context, option, this.GetCommandContext());
    }

    protected override void WriteReturningBlock(StringBuilder builder, Devart.Common.Entity.ExpressionContext context, Devart.Common.Entity.SqlGeneratorBase generator, ExpressionNode returning)
    {
      // A null returning expression leaves the builder unchanged.
      if (returning == null)
      {
        return;
      }

      TableDefinition table = context.GetSource().Expression as TableDefinition;
      if (table == null)
      {
        // The DML source must be a TableDefinition. Any other source stops generation with its
        // type name in the message.
        throw new InvalidOperationException(string.Format("DbDmlScanExpression waiting, but '{0}' found.", context.GetSource().Expression.GetType().FullName));
      }

      List<PropertyExpression> properties = this.GetReturnedProperties(returning, table);

      bool useRefCursor = false;

      DbCommandTreeKind kind = context.Kind;

      List<string> columnNames = properties.Select(new Func<PropertyExpression, string>(this.GetPropertyColumnName)).ToList<string>();
      // When UseReturningClause is on, the row is found again by ROWID, and key columns are not
      // collected.
      bool useRowId = Devart.Common.Entity.ProviderSettings.DmlOptions().UseReturningClause();
      List<string> keyColumns = new List<string>();

      // Otherwise key columns are gathered in table order. An Insert whose key is server-generated
      // switches to ROWID and ends the scan, and keyColumns then goes unused. For example, an
      // Update keyed on ID yields keyColumns ["ID"].
      if (!useRowId)
      {
        foreach (ColumnMetadata column in table.Columns)
        {
          if (base.IsKeyMember(column))
          {
            keyColumns.Add(this.GetColumnName((PropertyExpression) column));
            if (this.IsServerGenerated(column) && kind == DbCommandTreeKind.Insert)
            {
              useRowId = true;
              break;
            }
          }
        }
      }

      StringBuilder declaration = new StringBuilder(50);
      // DECLARE is written only when a variable is needed: updatedRowid on the ROWID path, or
      // rowsAffected for an Update without it. An Insert with neither starts with "BEGIN\n" alone.
      if ((useRowId || kind == DbCommandTreeKind.Update) || useRefCursor)
      {
        declaration.Append("DECLARE\n");
        if (useRowId)
        {
          declaration.Append("  updatedRowid ROWID;\n");
        }
        else if (kind == DbCommandTreeKind.Update)
        {
          declaration.Append("  rowsAffected NUMBER;\n");
        }

        if (useRefCursor)
        {
          declaration.Append("  refreshed_columns SYS_REFCURSOR;\n");
        }
      }

      declaration.Append("BEGIN\n");
      // Inserted at the front so the DML text already in the builder ends up inside the block.
      builder.Insert(0, declaration.ToString());

      if (useRowId)
      {
        // Makes sure RETURNING starts on its own line. The builder always holds at least "BEGIN\n"
        // at this point, so indexing its last character is valid.
        if (builder[builder.Length - 1] != '\n')
        {
          builder.Append('\n');
        }

        builder.Append("RETURNING ROWID INTO updatedRowid;\n");
      }
      else
      {
        builder.Append(";\n");

        // For an Update the changed-row count is kept, so the cursor query below returns the row
        // only when exactly one row was changed.
        if (kind == DbCommandTreeKind.Update)
        {
          builder.Append("rowsAffected");
          builder.Append(Devart.Common.Entity.ProviderSettings.Formatting().AssignmentOperator);
          builder.Append("SQL%ROWCOUNT;\n");
        }
      }

      string cursorName;

      if (useRefCursor)
      {
        cursorName = "refreshed_columns";
      }
      else
      {
        cursorName = "outParameter";

        // Adds an output Cursor parameter through the generator's parameter builder, which must be
        // an OracleParameterMapper for the cast to succeed. The name the builder returns, prefixed
        // with ':', is what the block uses, so it can differ from "outParameter".
        OracleDbParameter oracleParameter = ((OracleParameterMapper) generator.GetParameterBuilder()).AddParameter(OracleDbType.Cursor, ParameterDirection.Output, cursorName);
        cursorName = string.Concat(":", oracleParameter.ParameterName);
      }

      builder.Append("OPEN ");
      builder.Append(cursorName);
      builder.Append(" FOR SELECT ");

      string separator = string.Empty;
      foreach (string columnName in columnNames)
      {
        builder.Append(separator);

        string quotedName = OracleIdentifiers.QuoteIdentifier(columnName);
        builder.Append(quotedName);

        if (Devart.Common.Entity.ProviderSettings.QueryOptions.UseColumnAliases())
        {
          string aliasName = OracleIdentifiers.ToAliasName(columnName);

          // AS is written only when the alias text differs from the quoted name, so identical
          // forms produce a bare column.
          if (quotedName != aliasName)
          {
            builder.Append(" AS ");
            builder.Append(aliasName);
          }
        }

        // The separator is empty before the first column and the configured list separator after
        // that.
        separator = Devart.Common.Entity.ProviderSettings.Formatting().ListSeparator;
      }

      // The cast throws unless the source object is also a ScanExpression.
      string tableName = OracleSqlGenerator.Instance.GetTableName((ScanExpression) table);

      builder.Append(" FROM ");
      builder.Append(tableName);

      if (useRowId)
      {
        builder.Append(" WHERE ROWID = updatedRowid;\n");
      }
      else
      {
        // With keys ID and CODE on an Update this writes roughly "ID" = :p1 AND "CODE" = :p2 AND
        // rowsAffected = 1, using the configured equals operator and the parameter names from the
        // map.
        builder.Append(" WHERE ");

        string conjunction = string.Empty;

        foreach (string keyColumn in keyColumns)
        {
          builder.Append(conjunction);
          string quotedKey = OracleIdentifiers.QuoteIdentifier(keyColumn);

          builder.Append(quotedKey);

          builder.Append(Devart.Common.Entity.ProviderSettings.Formatting().EqualsOperator);

          DbParameter dbParameter = null;

          // Each key column must have a parameter in the generator's map under its column name. A
          // missing one stops generation.
          if (!generator.GetParameterMap().TryGetValue(keyColumn, out dbParameter))
          {
            throw new InvalidOperationException("Key member parameter not found.");
          }

          builder.Append(":");
          builder.Append(dbParameter.ParameterName);

          conjunction = " AND ";
        }

        if (kind == DbCommandTreeKind.Update)
        {
          builder.Append(" AND rowsAffected = 1");
        }

        builder.Append(";\n");
      }

      if (useRefCursor)
      {
        builder.Append("DBMS_SQL.RETURN_RESULT(refreshed_columns);\n");
      }

      builder.Append("END;");
    }

    protected override string GetTypeName(PrimitiveTypeKind typeKind)
    {
      throw new NotSupportedException();
    }

    internal CommandContext GetCommandContext()
    {
      return this.Context();
    }

    /// <summary>
    /// Method-group target for the Select projection that builds columnNames.
    /// </summary>
    private string GetPropertyColumnName(PropertyExpression property)
    {
      return this.GetColumnName(property);
    }
  }
}
