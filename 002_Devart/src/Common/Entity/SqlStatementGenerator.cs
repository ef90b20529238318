/*
 * Turns a list of schema actions into a script of SQL statements, with the dialect-specific
 * keywords and clauses left to subclasses. Generate first creates a fresh ScriptBuilder writer and
 * ScriptGenerator script, then passes this generator to each action through Execute. The Visit
 * overrides are where statement text gets written. Each one builds a statement in the shared
 * writer through the protected Write helpers and then calls EndStatement, which moves the text
 * into the script and clears the writer for the next statement. Writer and script are set only by
 * Generate, so the Visit and Write methods rely on a Generate call already having started. Some
 * action kinds are rejected with NotSupportedException unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.Data.SqlTypes;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Each instance keeps mutable writer and script fields, so one instance should run one Generate
  /// call at a time; a second call replaces both objects.
  /// </summary>
  internal abstract class SqlStatementGenerator : SchemaVisitor
  {
    /// <summary>
    /// The provider is stored in the protected dialect field for subclasses; nothing in this class
    /// reads it.
    /// </summary>
    public SqlStatementGenerator(ProviderVersionBase provider)
    {
      this.dialect = provider;
    }

    /// <summary>
    /// The label text is written unchanged and becomes a complete statement on its own.
    /// </summary>
    public override void VisitSynonym(SynonymDefinition action)
    {
      this.Writer().Append(action.GetLabel());
      this.EndStatement();
    }

    /// <summary>
    /// No EndStatement is called here, so the comment line stays in the writer and becomes the
    /// start of whichever statement is ended next.
    /// </summary>
    public override void VisitComment(CommentDefinition action)
    {
      this.Writer().AppendLine(action.GetComment());
    }

    /// <summary>
    /// Writes the dialect drop keyword, a space and the object name as one statement.
    /// </summary>
    public override void VisitIdentifier(LockHint action)
    {
      this.WriteDropWithName(action.GetObjectName());
      this.EndStatement();
    }

    /// <summary>
    /// Writes the dialect add keyword, a space and the source name as one statement.
    /// </summary>
    public override void VisitColumnName(Wildcard action)
    {
      this.WriteAddWithName(action.GetSource());
      this.EndStatement();
    }

    public override void VisitTable(DbTableAction action)
    {
      this.WriteCreateTableBody(action);
      this.EndStatement();
    }

    public override void VisitDropTable(ColumnReference action)
    {
      this.WriteDropTable(action);
      this.EndStatement();
    }

    public override void VisitRenameTable(EmptyStatement action)
    {
      this.WriteRenameTable(action);
      this.EndStatement();
    }

    public override void VisitMoveTable(LabelNode action)
    {
      this.WriteMoveTable(action);
      this.EndStatement();
    }

    /// <summary>
    /// WriteAlterTable ends its line, so the add-column keyword and column definition begin on a
    /// new line after "ALTER TABLE name".
    /// </summary>
    public override void VisitTableColumn(DbEmptyAction action)
    {
      this.WriteAlterTable(action.GetColumnName());
      this.Writer().Append(this.GetAddColumnKeyword());
      this.WriteColumnDefinition(action.GetColumn());
      this.EndStatement();
    }

    /// <summary>
    /// Same shape as the add-column case, but uses the dialect alter-column keyword before the full
    /// column definition.
    /// </summary>
    public override void VisitViewColumn(DbActionNode action)
    {
      this.WriteAlterTable(action.GetColumnName());
      this.Writer().Append(this.GetAlterColumnKeyword());
      this.WriteColumnDefinition(action.GetColumn());
      this.EndStatement();
    }

    /// <summary>
    /// For example, table Orders, label Qty and data type Amount produce "ALTER TABLE Orders", then
    /// a new line, then "RENAME COLUMN Qty TO Amount".
    /// </summary>
    public override void VisitRenameColumn(UniqueConstraintInfo action)
    {
      this.WriteAlterTable(action.GetExpression());
      this.Writer().Append("RENAME COLUMN ");
      this.Writer().Append(action.Label());
      this.Writer().Append(" TO ");
      this.Writer().Append(action.GetDataType());
      this.EndStatement();
    }

    /// <summary>
    /// Writes the ALTER TABLE line, then the text from GetRenameKeyword, then the caption, and ends
    /// the statement.
    /// </summary>
    public override void VisitDropColumn(CheckConstraintInfo action)
    {
      this.WriteAlterTable(action.GetSource());
      this.Writer().Append(this.GetRenameKeyword());
      this.Writer().Append(action.GetCaption());
      this.EndStatement();
    }

    /// <summary>
    /// WriteAddPrimaryKey throws InvalidOperationException for a key with no columns, in which case
    /// nothing is ended here.
    /// </summary>
    public override void VisitPrimaryKey(DbVariableAction action)
    {
      this.WriteAddPrimaryKey(action.GetVariable());
      this.EndStatement();
    }

    public override void VisitDropConstraint(ViewReference action)
    {
      this.WriteDropConstraint(action);
      this.EndStatement();
    }

    public override void VisitIndex(IndexDefinition action)
    {
      this.WriteCreateIndex(action.GetDetails());
      this.EndStatement();
    }

    public override void VisitDropIndex(IndexDescriptor action)
    {
      this.WriteDropIndex(action);
      this.EndStatement();
    }

    public override void VisitResetTable(AliasNode action)
    {
      this.WriteResetTable(action);
      this.EndStatement();
    }

    public override void VisitForeignKey(DbForeignKeyAction action)
    {
      this.WriteAddForeignKey(action.ForeignKey);
      this.EndStatement();
    }

    public override void VisitDropNamedConstraint(SelectList action)
    {
      this.WriteDropNamedConstraint(action.GetTableName(), action.GetConstraintName());
      this.EndStatement();
    }

    /// <summary>
    /// This and the following Visit overrides always throw, so a dialect that supports these
    /// actions must override them.
    /// </summary>
    public override void VisitProcedure(ProcedureDefinition action)
    {
      throw new NotSupportedException("CreateSequenceAction is not supported.");
    }

    public override void VisitFunction(FunctionDefinition action)
    {
      throw new NotSupportedException("AlterSequenceAction is not supported.");
    }

    public override void VisitPackage(PackageDefinition action)
    {
      throw new NotSupportedException("RestartSequenceAction is not supported.");
    }

    public override void VisitDropSequence(NegatedPredicate action)
    {
      throw new NotSupportedException("DropSequenceAction is not supported.");
    }

    public override void VisitTrigger(TriggerDefinition action)
    {
      throw new NotSupportedException("CreateTriggerAction is not supported.");
    }

    public override void VisitDropTrigger(LimitClause action)
    {
      throw new NotSupportedException("DropTriggerAction is not supported.");
    }

    /// <summary>
    /// Emits one INSERT statement per row of the two-dimensional value array: GetLength(0) is the
    /// row count and GetLength(1) the value count per row. Values are appended unchanged, so they
    /// must already be SQL literals. With two rows of two values, two INSERT statements are
    /// produced, each listing two values.
    /// </summary>
    public override void VisitKey(KeyDefinition action)
    {
      for (int index1 = 0; index1 < action.GetKeyValues().GetLength(0); ++index1)
      {
        this.Writer().Append("INSERT INTO ").Append(action.GetComment());
        // When the column list is null or empty, the column list is omitted and values are matched
        // to the table's own column order.
        if (action.GetKeyColumns() != null && action.GetKeyColumns().Length != 0)
        {
          this.Writer().Append(" (");
          bool flag = true;
          foreach (string column_name in action.GetKeyColumns())
          {
            // The flag suppresses the separator before the first column name only.
            if (flag)
              flag = false;
            else
              this.Writer().Append(ComponentRegistry.ContextSettings.GetSeparator());
            this.Writer().Append(column_name);
          }
          this.Writer().Append(")");
        }
        this.Writer().Append(" VALUES (");
        // The separator comes before every value except the first.
        for (int index2 = 0; index2 < action.GetKeyValues().GetLength(1); ++index2)
        {
          if (index2 > 0)
            this.Writer().Append(ComponentRegistry.ContextSettings.GetSeparator());
          string str = action.GetKeyValues()[index1, index2];
          this.Writer().Append(str);
        }
        this.Writer().Append(")");
        this.EndStatement();
      }
    }

    /// <summary>
    /// Emits one UPDATE per row of the partition values. Each SET pair takes its column from
    /// GetPartitionColumns and its value from the same row. The WHERE pairs take columns from
    /// GetIndexColumns and values from the same row of GetIndexValues, joined with AND. Both value
    /// arrays therefore need at least as many rows as GetPartitionValues, and wide enough rows, or
    /// indexing throws.
    /// </summary>
    public override void VisitPartitionedIndex(PartitionedIndexDefinition action)
    {
      for (int index1 = 0; index1 < action.GetPartitionValues().GetLength(0); ++index1)
      {
        this.Writer().Append("UPDATE ").Append(action.GetComment());
        this.Writer().Append(" SET ");
        for (int index2 = 0; index2 < action.GetPartitionValues().GetLength(1); ++index2)
        {
          if (index2 > 0)
            this.Writer().Append(ComponentRegistry.ContextSettings.GetSeparator());
          string str1 = action.GetPartitionColumns()[index2];
          string str2 = action.GetPartitionValues()[index1, index2];
          this.Writer().Append(str1).Append(ComponentRegistry.ContextSettings.GetEqual()).Append(str2);
        }
        this.Writer().Append(" WHERE ");
        // The number of WHERE conditions comes from the index column array length, not from the
        // width of the value array.
        for (int index2 = 0; index2 < action.GetIndexColumns().Length; ++index2)
        {
          if (index2 > 0)
            this.Writer().Append(" AND ");
          string column_name = action.GetIndexColumns()[index2];
          string str1 = action.GetIndexValues()[index1, index2];
          this.Writer().Append(column_name).Append(ComponentRegistry.ContextSettings.GetEqual()).Append(str1);
        }
        this.EndStatement();
      }
    }

    /// <summary>
    /// Emits one DELETE per row of GetUniqueValues. The WHERE clause pairs each unique column with
    /// the value in the same row, joined with AND. For example, columns {A, B} and one row {1, 2}
    /// produce "DELETE FROM T WHERE A=1 AND B=2", with the equals text taken from ContextSettings.
    /// </summary>
    public override void VisitUniqueKey(UniqueKeyDefinition action)
    {
      for (int index1 = 0; index1 < action.GetUniqueValues().GetLength(0); ++index1)
      {
        this.Writer().Append("DELETE FROM ").Append(action.GetComment());
        this.Writer().Append(" WHERE ");
        for (int index2 = 0; index2 < action.GetUniqueColumns().Length; ++index2)
        {
          if (index2 > 0)
            this.Writer().Append(" AND ");
          string column_name = action.GetUniqueColumns()[index2];
          string str = action.GetUniqueValues()[index1, index2];
          this.Writer().Append(column_name).Append(ComponentRegistry.ContextSettings.GetEqual()).Append(str);
        }
        this.EndStatement();
      }
    }

    protected virtual void WriteDropWithName(string name)
    {
      this.Writer().Append(this.GetDropKeyword());
      this.Writer().Append(' ');
      this.Writer().Append(name);
    }

    protected virtual void WriteAddWithName(string name)
    {
      this.Writer().Append(this.GetAddKeyword());
      this.Writer().Append(' ');
      this.Writer().Append(name);
    }

    /// <summary>
    /// Writes the header, " ( ", and then each column on its own indented line with a comma after
    /// every column except the last. The inline primary key, foreign keys and unique indexes each
    /// start with their own ",", so the column list never ends with a trailing comma.
    /// GetTableOptions text follows the closing parenthesis directly.
    /// </summary>
    protected virtual void WriteCreateTableBody(DbTableAction action)
    {
      TableEntity table = action.Table;
      this.WriteCreateTableHeader(table);
      this.Writer().Append(" ( ");
      for (int index = 0; index < table.GetEntries().Count; ++index)
      {
        ColumnInfo column = table.GetEntries()[index];
        this.Writer().AppendBlankLine();
        this.Writer().Append("  ");
        this.WriteColumnDefinition(column);
        if (index < table.GetEntries().Count - 1)
          this.Writer().Append(",");
      }
      // Each inline section is skipped when its collection is null. An empty primary key is also
      // skipped inside WriteInlinePrimaryKey.
      if (table.GetIndex() != null)
        this.WriteInlinePrimaryKey(table.GetIndex());
      if (table.GetConstraints() != null)
        this.WriteInlineForeignKeys(table);
      if (table.GetSequences() != null)
        this.WriteInlineUniqueIndexes(table);
      this.Writer().AppendBlankLine();
      this.Writer().Append(")");
      this.Writer().Append(this.GetTableOptions(action));
    }

    protected virtual void WriteCreateTableHeader(TableEntity table)
    {
      this.Writer().Append(this.GetCreateTableKeyword());
      this.Writer().Append(" ");
      this.Writer().Append(table.GetLabel());
    }

    protected virtual void WriteMoveTable(LabelNode action)
    {
      throw new NotSupportedException("MoveTableOperation is not supported.");
    }

    protected virtual void WriteRenameTable(EmptyStatement action)
    {
      // Produces "ALTER TABLE old", a line break, then " RENAME TO new".
      this.WriteAlterTable(action.GetExpression());
      this.Writer().Append(" RENAME TO ");
      this.Writer().Append(action.GetDataType());
    }

    protected virtual void WriteDropTable(ColumnReference action)
    {
      this.Writer().Append(this.GetDropTableKeyword(action));
      this.Writer().Append(" ");
      this.Writer().Append(action.GetTableName());
    }

    protected virtual string GetCreateTableKeyword()
    {
      return "CREATE TABLE";
    }

    /// <summary>
    /// The action is passed so that overrides can choose a different keyword per table; the base
    /// version ignores it.
    /// </summary>
    protected virtual string GetDropTableKeyword(ColumnReference action)
    {
      return "DROP TABLE";
    }

    protected virtual string GetTableOptions(DbTableAction action)
    {
      return string.Empty;
    }

    /// <summary>
    /// The trailing line break means every clause written after this starts on its own line.
    /// </summary>
    protected void WriteAlterTable(string tableName)
    {
      this.Writer().Append("ALTER TABLE ");
      this.Writer().AppendLine(tableName);
    }

    /// <summary>
    /// Writes the parts in this order: label, server type, optional dialect suffix, DEFAULT,
    /// nullability, inline check. The DEFAULT clause depends only on a non-null value, so an empty
    /// string still writes " DEFAULT " with nothing after it.
    /// </summary>
    protected virtual void WriteColumnDefinition(ColumnInfo column)
    {
      this.Writer().Append(column.GetLabel());
      this.Writer().Append(" ");
      this.Writer().Append(column.ServerType);
      string str = this.GetColumnSuffix(column);
      if (!string.IsNullOrEmpty(str))
      {
        this.Writer().Append(" ");
        this.Writer().Append(str);
      }
      if (column.DefaultValue != null)
      {
        this.Writer().Append(" DEFAULT ");
        this.Writer().Append(column.DefaultValue);
      }
      this.WriteNullability(column);
      this.WriteCheckConstraint(column, true);
    }

    /// <summary>
    /// Always writes a leading space. A named constraint is written only for a non-nullable column
    /// with a constraint name. For example, a NOT NULL column with the name NN_Qty gives "
    /// CONSTRAINT NN_Qty NOT NULL".
    /// </summary>
    protected void WriteNullability(ColumnInfo column)
    {
      this.Writer().Append(" ");
      if (!column.IsNullable && !string.IsNullOrEmpty(column.NotNullConstraintName))
      {
        this.Writer().Append("CONSTRAINT ");
        this.Writer().Append(column.NotNullConstraintName);
        this.Writer().Append(" ");
      }
      this.Writer().Append(this.GetNullableText(column.IsNullable));
    }

    /// <summary>
    /// The inline form is written only when the dialect allows inline checks and starts with a
    /// space. The non-inline form ignores SupportsInlineCheck and has no leading space. A full
    /// expression takes precedence over the column restriction: restriction "&gt; 0" on column Qty
    /// gives "CHECK (Qty &gt; 0)". If neither is set, nothing is written.
    /// </summary>
    protected void WriteCheckConstraint(ColumnInfo column, bool inline)
    {
      if (inline && !this.SupportsInlineCheck())
        return;
      if (!string.IsNullOrEmpty(column.CheckConstraintExpression) || !string.IsNullOrEmpty(column.CheckConstraintColumnRestriction))
      {
        if (inline)
          this.Writer().Append(" ");
        if (!string.IsNullOrEmpty(column.CheckConstraintName))
        {
          this.Writer().Append("CONSTRAINT ");
          this.Writer().Append(column.CheckConstraintName);
          this.Writer().Append(" ");
        }
        this.Writer().Append("CHECK (");
        if (!string.IsNullOrEmpty(column.CheckConstraintExpression))
        {
          this.Writer().Append(column.CheckConstraintExpression);
        }
        else
        {
          this.Writer().Append(column.GetLabel());
          this.Writer().Append(" ");
          this.Writer().Append(column.CheckConstraintColumnRestriction);
        }
        this.Writer().Append(")");
      }
    }

    protected virtual bool SupportsInlineCheck()
    {
      return false;
    }

    /// <summary>
    /// Joins column names with the ContextSettings separator; an empty list gives an empty string.
    /// </summary>
    protected virtual string Generate(List<string> columns)
    {
      return string.Join(ComponentRegistry.ContextSettings.GetSeparator(), columns.ToArray());
    }

    /// <summary>
    /// true gives "NULL" and false gives "NOT NULL".
    /// </summary>
    protected virtual string GetNullableText(bool nullable)
    {
      return (nullable ? "" : "NOT ") + "NULL";
    }

    protected virtual string GetColumnSuffix(ColumnInfo column)
    {
      return string.Empty;
    }

    /// <summary>
    /// The key's identifier is used as the table name, and " ADD " begins the line after ALTER
    /// TABLE.
    /// </summary>
    protected virtual void WriteAddPrimaryKey(IndexEntity primaryKey)
    {
      if (primaryKey.GetItems().Count == 0)
        throw new InvalidOperationException();
      this.WriteAlterTable(primaryKey.GetIdentifier());
      this.Writer().Append(" ADD ");
      this.WritePrimaryKeyClause(primaryKey);
    }

    /// <summary>
    /// Unlike WriteAddPrimaryKey, an empty key is skipped silently, so CREATE TABLE still
    /// completes.
    /// </summary>
    protected virtual void WriteInlinePrimaryKey(IndexEntity primaryKey)
    {
      if (primaryKey.GetItems().Count <= 0)
        return;
      this.Writer().AppendLine(",");
      this.Writer().Append("  ");
      this.WritePrimaryKeyClause(primaryKey);
    }

    /// <summary>
    /// The CONSTRAINT prefix appears only when the key has a non-empty label.
    /// </summary>
    protected virtual void WritePrimaryKeyClause(IndexEntity primaryKey)
    {
      if (!string.IsNullOrEmpty(primaryKey.GetLabel()))
      {
        this.Writer().Append("CONSTRAINT ");
        this.Writer().Append(primaryKey.GetLabel());
        this.Writer().Append(" ");
      }
      this.Writer().Append("PRIMARY KEY (");
      this.Writer().Append(this.Generate(primaryKey.GetItems()));
      this.Writer().Append(")");
    }

    protected virtual void WriteDropConstraint(ViewReference action)
    {
      this.WriteAlterTable(action.GetTableName());
      this.WriteDropConstraintName(action.GetConstraintName());
    }

    protected virtual void WriteDropConstraintName(string name)
    {
      this.Writer().Append("DROP CONSTRAINT ");
      this.Writer().Append(name);
    }

    /// <summary>
    /// GetEnabled decides whether UNIQUE is written; the index identifier is used as the table name
    /// after ON.
    /// </summary>
    protected virtual void WriteCreateIndex(SequenceEntity index)
    {
      this.Writer().Append("CREATE ");
      if (index.GetEnabled())
        this.Writer().Append("UNIQUE ");
      this.Writer().Append("INDEX ");
      this.Writer().Append(index.GetLabel());
      this.Writer().Append(" ON ");
      this.Writer().Append(index.GetIdentifier());
      this.Writer().Append(" (");
      this.Writer().Append(this.Generate(index.GetItems()));
      this.Writer().Append(")");
    }

    private void WriteInlineUniqueIndexes(TableEntity table)
    {
      foreach (SequenceEntity index in table.GetSequences())
      {
        this.Writer().AppendLine(",");
        this.Writer().Append("  ");
        this.WriteInlineUniqueIndex(index);
      }
    }

    /// <summary>
    /// Only unique indexes can be inlined. The exception leaves a partly written CREATE TABLE in
    /// the writer, and Generate does not catch it.
    /// </summary>
    protected virtual void WriteInlineUniqueIndex(SequenceEntity index)
    {
      if (!index.GetEnabled())
        throw new NotSupportedException("Inlined non-unique indices are not supported.");
      this.Writer().Append("UNIQUE (");
      this.Writer().Append(this.Generate(index.GetItems()));
      this.Writer().Append(")");
    }

    protected virtual void WriteDropIndex(IndexDescriptor action)
    {
      this.Writer().Append("DROP INDEX ");
      this.Writer().Append(action.FirstName());
    }

    /// <summary>
    /// Produces the same text shape as WriteDropNamedConstraint: an ALTER TABLE line, then the
    /// dialect drop-constraint keyword and the name.
    /// </summary>
    protected virtual void WriteResetTable(AliasNode action)
    {
      this.WriteAlterTable(action.GetTableName());
      this.Writer().Append(this.GetDropConstraintKeyword());
      this.Writer().Append(" ");
      this.Writer().Append(action.GetConstraintName());
    }

    protected virtual void WriteDropNamedConstraint(string tableName, string constraintName)
    {
      this.WriteAlterTable(tableName);
      this.Writer().Append(this.GetDropConstraintKeyword());
      this.Writer().Append(" ");
      this.Writer().Append(constraintName);
    }

    protected virtual string GetDropConstraintKeyword()
    {
      return "DROP CONSTRAINT";
    }

    /// <summary>
    /// Always names the constraint, and calls WriteForeignKeyClause with inline set to false.
    /// </summary>
    protected virtual void WriteAddForeignKey(ConstraintEntity foreignKey)
    {
      this.Writer().Append("ALTER TABLE ");
      this.Writer().AppendLine(foreignKey.GetIdentifier());
      this.Writer().Append("  ADD CONSTRAINT ");
      this.Writer().Append(foreignKey.GetLabel());
      this.Writer().Append(" ");
      this.WriteForeignKeyClause(foreignKey, false);
    }

    /// <summary>
    /// Each foreign key gets its own ",", line break and indent, matching how WriteCreateTableBody
    /// lays out columns.
    /// </summary>
    protected virtual void WriteInlineForeignKeys(TableEntity table)
    {
      foreach (ConstraintEntity foreignKey in table.GetConstraints())
      {
        this.Writer().AppendLine(",");
        this.Writer().Append("  ");
        this.WriteForeignKeyClause(foreignKey, true);
      }
    }

    /// <summary>
    /// The ON DELETE rule comes from GetRemoteKey and the ON UPDATE rule from GetLocalKey. Restrict
    /// counts as the default and is never written. A line break and indent are added only when at
    /// least one rule is written. For example, Cascade for delete and Restrict for update add a new
    /// line with "  ON DELETE CASCADE" after the REFERENCES list.
    /// </summary>
    protected virtual void WriteForeignKeyClause(ConstraintEntity foreignKey, bool inline)
    {
      this.Writer().Append("FOREIGN KEY (");
      this.Writer().Append(this.Generate(foreignKey.GetItems()));
      this.Writer().Append(") ");
      this.Writer().Append("REFERENCES ");
      this.Writer().Append(foreignKey.GetTable());
      this.Writer().Append(" (");
      this.Writer().Append(this.Generate(foreignKey.GetColumns()));
      this.Writer().Append(")");
      if (foreignKey.GetRemoteKey() != DeleteRule.Restrict || foreignKey.GetLocalKey() != DeleteRule.Restrict)
      {
        this.Writer().AppendBlankLine();
        this.Writer().Append("  ");
      }
      if (foreignKey.GetRemoteKey() != DeleteRule.Restrict)
      {
        this.Writer().Append("ON DELETE ");
        this.Writer().Append(this.GetReferentialActionText(foreignKey.GetRemoteKey()));
        // The space is needed only when an ON UPDATE clause follows on the same line.
        if (foreignKey.GetLocalKey() != DeleteRule.Restrict)
          this.Writer().Append(" ");
      }
      if (foreignKey.GetLocalKey() == DeleteRule.Restrict)
        return;
      this.Writer().Append("ON UPDATE ");
      this.Writer().Append(this.GetReferentialActionText(foreignKey.GetLocalKey()));
    }

    /// <summary>
    /// Any DeleteRule value without a case throws InvalidOperationException.
    /// </summary>
    protected virtual string GetReferentialActionText(DeleteRule rule)
    {
      switch (rule)
      {
        case DeleteRule.NoAction:
          return "NO ACTION";
        case DeleteRule.Cascade:
          return "CASCADE";
        case DeleteRule.Restrict:
          return "RESTRICT";
        case DeleteRule.SetNull:
          return "SET NULL";
        case DeleteRule.SetDefault:
          return "SET DEFAULT";
        default:
          throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// CREATE and ALTER share the body, so both write the same optional clauses.
    /// </summary>
    protected void WriteCreateSequence(NumericSpec sequence)
    {
      this.Writer().Append("CREATE ");
      this.WriteSequenceBody(sequence);
    }

    protected void WriteAlterSequence(NumericSpec sequence)
    {
      this.Writer().Append("ALTER ");
      this.WriteSequenceBody(sequence);
    }

    /// <summary>
    /// Each optional clause is written only when its value is set: START WITH and INCREMENT BY only
    /// when above 1, CYCLE when the flag is set, and the MINVALUE and MAXVALUE texts only when
    /// their nullable values have a value. Numbers use the invariant culture, so the digits do not
    /// depend on the machine's locale. For example, 100 from GetIncrement adds " START WITH 100".
    /// </summary>
    private void WriteSequenceBody(NumericSpec sequence)
    {
      this.Writer().Append("SEQUENCE ");
      this.Writer().Append(sequence.GetLabel());
      if (sequence.GetIncrement() > 1L)
      {
        this.Writer().Append(" START WITH ");
        this.Writer().Append(sequence.GetIncrement().ToString(System.Globalization.CultureInfo.InvariantCulture));
      }
      if (sequence.GetPosition() > 1)
      {
        this.Writer().Append(" INCREMENT BY ");
        this.Writer().Append(sequence.GetPosition().ToString(System.Globalization.CultureInfo.InvariantCulture));
      }
      if (sequence.GetCycled())
        this.Writer().Append(" CYCLE");
      if (sequence.GetMaxValue().HasValue)
      {
        this.Writer().Append(" MINVALUE ");
        this.Writer().Append(sequence.GetMaxValue().Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
      }
      if (!sequence.GetMinValue().HasValue)
        return;
      this.Writer().Append(" MAXVALUE ");
      this.Writer().Append(sequence.GetMinValue().Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// When GetIncrement is 1 or less the statement is a bare "ALTER SEQUENCE name RESTART" with no
    /// WITH value.
    /// </summary>
    protected void WriteRestartSequence(NumericSpec sequence, bool restart)
    {
      this.Writer().Append("ALTER SEQUENCE ");
      this.Writer().Append(sequence.GetLabel());
      this.Writer().Append(" RESTART");
      if (!(sequence.GetIncrement() > 1L))
        return;
      this.Writer().Append(" WITH ");
      this.Writer().Append(sequence.GetIncrement().ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    protected void WriteDropSequence(NegatedPredicate action)
    {
      this.Writer().AppendFormat("DROP SEQUENCE {0}", action.GetSequenceName());
    }

    /// <summary>
    /// Initialize calls this once per Generate run, so overriding it changes the builder used for
    /// every statement in that run.
    /// </summary>
    protected virtual ScriptBuilder CreateWriter()
    {
      return new ScriptBuilder();
    }

    /// <summary>
    /// Without the reset, each new statement would begin with the text of the one before it.
    /// </summary>
    protected void EndStatement()
    {
      this.Script().AddStatement(this.Writer().GetStatement());
      this.ResetWriter();
    }

    protected void ResetWriter()
    {
      this.Writer().Reset();
    }

    /// <summary>
    /// Initialize runs before the null check, so even a failing call replaces the previous writer
    /// and script. Actions are passed to Execute in list order, and statements are added to the
    /// script in the order their EndStatement calls happen.
    /// </summary>
    internal ScriptGenerator Generate(List<SchemaAction> actions)
    {
      this.Initialize();
      if (actions == null)
        throw new ArgumentNullException("actions");
      foreach (SchemaAction action in actions)
        action.Execute(this);
      return this.Script();
    }

    private void Initialize()
    {
      this.SetWriter(this.CreateWriter());
      this.SetScript(this.CreateScript());
    }

    protected abstract string GetDropKeyword();

    protected abstract string GetAddKeyword();

    protected abstract string GetAddColumnKeyword();

    protected abstract string GetAlterColumnKeyword();

    protected abstract string GetRenameKeyword();

    protected abstract ScriptGenerator CreateScript();

    /// <summary>
    /// The flag is only stored and exposed here; nothing in this class reads it.
    /// </summary>
    internal bool IsCompact()
    {
      return isCompact;
    }

    internal void SetIsCompact(bool value)
    {
      isCompact = value;
    }

    /// <summary>
    /// Returns null until Generate has called Initialize.
    /// </summary>
    protected ScriptBuilder Writer()
    {
      return writer;
    }

    private void SetWriter(ScriptBuilder value)
    {
      writer = value;
    }

    protected ScriptGenerator Script()
    {
      return script;
    }

    private void SetScript(ScriptGenerator value)
    {
      script = value;
    }

    /// <summary>
    /// The writer holds the statement currently being built; the script collects the statements
    /// that have been finished.
    /// </summary>
    protected ProviderVersionBase dialect;
    private bool isCompact;
    private ScriptBuilder writer;
    private ScriptGenerator script;
  }
}
