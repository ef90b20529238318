/*
 * Walks schema actions as a SchemaVisitor and checks that each identifier they introduce fits the
 * length limit for its object kind. It throws InvalidOperationException at the first name that
 * does not fit. Each Visit method pulls the relevant names out of its action and passes them to
 * the four-argument ValidateName, together with an object-kind label and a limit from the
 * ValidationOptions given at construction; that method is the only place that decides or throws.
 * Subclasses supply UnquoteName and may extend the virtual ValidateTable. Actions that create no
 * name have empty Visit methods.
 */
#region Using Directives

using System;

#endregion

namespace Devart.Common.Entity
{
  internal abstract class SchemaValidator : SchemaVisitor
  {
    /// <summary>
    /// Set once in the constructor and read for every limit; the validator never changes it.
    /// </summary>
    private ValidationOptions _options;

    /// <summary>
    /// Strips identifier quoting so that a quoted name is measured by its bare characters. It is
    /// called only after the raw name has already failed the limit.
    /// </summary>
    protected abstract string UnquoteName(string name);

    protected SchemaValidator(ValidationOptions options)
    {
      SetOptions(options);
    }

    public override void VisitTable(DbTableAction action)
    {
      ValidateTable(action.Table);
    }

    public override void VisitTableColumn(DbEmptyAction action)
    {
      // The action's column name goes through the one-argument check, so it is measured against
      // the table-name limit and reported as a table. The same name also stands for the table in
      // the error message for the column's label.
      ValidateName(action.GetColumnName());
      ValidateColumnNewName(action.GetColumn().GetLabel(), GetTableDescription(action.GetColumnName()));
    }

    public override void VisitViewColumn(DbActionNode action)
    {
      ValidateName(action.GetColumnName());
      ValidateColumnNewName(action.GetColumn().GetLabel(), GetTableDescription(action.GetColumnName()));
    }

    public override void VisitPrimaryKey(DbVariableAction action)
    {
      ValidateName(action.GetVariable().GetIdentifier());
      ValidatePrimaryKeyNewName(action.GetVariable().GetLabel(), GetTableDescription(action.GetVariable().GetIdentifier()));
    }

    public override void VisitForeignKey(DbForeignKeyAction action)
    {
      ValidateName(action.ForeignKey.GetIdentifier());
      ValidateForeignKey(action.ForeignKey, GetTableDescription(action.ForeignKey.GetIdentifier()));
    }

    public override void VisitIndex(IndexDefinition action)
    {
      ValidateName(action.GetDetails().GetIdentifier());
      ValidateIndexNewName(action.GetDetails().GetLabel(), GetTableDescription(action.GetDetails().GetIdentifier()));
    }

    public override void VisitProcedure(ProcedureDefinition action)
    {
      ValidateSequence(action.GetSpec());
    }

    public override void VisitFunction(FunctionDefinition action)
    {
      ValidateSequence(action.GetSpec());
    }

    public override void VisitPackage(PackageDefinition action)
    {
      ValidateSequence(action.GetSpec());
    }

    public override void VisitTrigger(TriggerDefinition action)
    {
      ValidateName(action.GetTrigger().GetIdentifier());
      ValidateTrigger(action.GetTrigger());
    }

    public override void VisitSynonym(SynonymDefinition action)
    {
    }

    public override void VisitComment(CommentDefinition action)
    {
    }

    /// <summary>
    /// Drops, moves and resets name no new object, so they carry nothing to check; renames check
    /// the new name as SqlStatementGenerator writes it.
    /// </summary>
    public override void VisitIdentifier(LockHint action)
    {
    }

    public override void VisitColumnName(Wildcard action)
    {
    }

    public override void VisitDropTable(ColumnReference action)
    {
    }

    public override void VisitRenameTable(EmptyStatement action)
    {
      // Only the value from GetDataType is checked, against the table-name limit.
      ValidateName(action.GetDataType());
    }

    public override void VisitMoveTable(LabelNode action)
    {
    }

    public override void VisitRenameColumn(UniqueConstraintInfo action)
    {
      ValidateName(action.GetDataType());
    }

    public override void VisitDropColumn(CheckConstraintInfo action)
    {
    }

    public override void VisitDropConstraint(ViewReference action)
    {
    }

    public override void VisitDropIndex(IndexDescriptor action)
    {
    }

    public override void VisitResetTable(AliasNode action)
    {
    }

    public override void VisitDropNamedConstraint(SelectList action)
    {
    }

    public override void VisitDropSequence(NegatedPredicate action)
    {
    }

    public override void VisitDropTrigger(LimitClause action)
    {
    }

    public override void VisitKey(KeyDefinition action)
    {
      // For key, partitioned index and unique key actions, the inherited comment is the only value
      // checked, against the table-name limit.
      ValidateName(action.GetComment());
    }

    public override void VisitPartitionedIndex(PartitionedIndexDefinition action)
    {
      ValidateName(action.GetComment());
    }

    public override void VisitUniqueKey(UniqueKeyDefinition action)
    {
      ValidateName(action.GetComment());
    }

    /// <summary>
    /// Checks the table name, then each column label, then the primary key and the foreign keys
    /// when present. GetEntries is iterated without a null check, whereas the index and the
    /// constraints are null-checked.
    /// </summary>
    protected virtual void ValidateTable(TableEntity table)
    {
      ValidateName(table.GetLabel());
      string tableDescription = GetTableDescription(table.GetLabel());

      foreach (ColumnInfo column in table.GetEntries())
      {
        ValidateColumnNewName(column.GetLabel(), tableDescription);
      }
      if (table.GetIndex() != null)
      {
        ValidatePrimaryKeyNewName(table.GetIndex().GetLabel(), tableDescription);
      }
      if (table.GetConstraints() != null)
      {
        foreach (ConstraintEntity foreignKey in table.GetConstraints())
        {
          ValidateForeignKey(foreignKey, tableDescription);
        }
      }
    }

    /// <summary>
    /// The key's own name is checked against the key-name limit. The referenced table, the
    /// referenced columns from GetColumns and the key's own columns from GetItems are each reported
    /// with the key's name, e.g. " in foreign key FK_A".
    /// </summary>
    private void ValidateForeignKey(ConstraintEntity key, string tableDescription)
    {
      ValidateForeignKeyNewName(key.GetLabel(), tableDescription);

      string foreignKeyDescription = " in foreign key " + key.GetLabel();

      ValidateName(key.GetTable(), "Referenced table", foreignKeyDescription, GetOptions().GetTableNameLength());

      foreach (string column in key.GetColumns())
        ValidateName(column, "Referenced column", foreignKeyDescription, GetOptions().GetColumnNameLength());

      foreach (string column in key.GetItems())
        ValidateName(column, "Column", foreignKeyDescription, GetOptions().GetColumnNameLength());
    }

    protected void ValidateSequence(NumericSpec sequence)
    {
      ValidateSequenceName(sequence.GetLabel());
    }

    protected void ValidateTrigger(ReferenceEntity trigger)
    {
      ValidateTriggerName(trigger.GetLabel());
    }

    /// <summary>
    /// The leading space lets this text follow the quoted name in the error, as in "Column name 'X'
    /// in table T is too long".
    /// </summary>
    private string GetTableDescription(string tableName)
    {
      return " in table " + tableName;
    }

    /// <summary>
    /// Measures any value against the table-name limit and labels it Table in the error, whatever
    /// object the caller passed.
    /// </summary>
    private void ValidateName(string value)
    {
      ValidateName(value, "Table", GetOptions().GetTableNameLength());
    }

    private void ValidateColumnNewName(string newName, string tableDescription)
    {
      ValidateName(newName, "Column", tableDescription, GetOptions().GetColumnNameLength());
    }

    private void ValidatePrimaryKeyNewName(string newName, string tableDescription)
    {
      ValidateName(newName, "Primary key", tableDescription, GetOptions().GetKeyNameLength());
    }

    private void ValidateForeignKeyNewName(string newName, string tableDescription)
    {
      ValidateName(newName, "Foreign key", tableDescription, GetOptions().GetKeyNameLength());
    }

    private void ValidateIndexNewName(string newName, string tableDescription)
    {
      ValidateName(newName, "Index", tableDescription, GetOptions().GetIndexNameLength());
    }

    private void ValidateSequenceName(string newName)
    {
      ValidateName(newName, "Sequence", GetOptions().GetSequenceNameLength());
    }

    private void ValidateTriggerName(string newName)
    {
      ValidateName(newName, "Trigger", GetOptions().GetTriggerNameLength());
    }

    private void ValidateName(string value, string objectType, int nameLength)
    {
      ValidateName(value, objectType, string.Empty, nameLength);
    }

    private void ValidateName(string value, string objectType, string parentDescription, int nameLength)
    {
      if (string.IsNullOrEmpty(value))
        return;

      // A name within the limit passes before any qualifier stripping or unquoting is done.
      if (value.Length <= nameLength)
        return;

      // Only the part after the last dot is kept, and only when that dot is not the first
      // character. For example, with a limit of 5, SCOTT."ABCDE" (13 chars) becomes "ABCDE" (7
      // chars), which then passes if UnquoteName removes the two quotes.
      int pos = value.LastIndexOf('.');
      if (pos > 0)
        value = value.Substring(pos + 1, value.Length - pos - 1);

      string unquotedValue = UnquoteName(value);
      if (unquotedValue.Length <= nameLength)
        return;

      // The message reports the unquoted length. While the options still hold their default limit
      // of -1, every non-empty name ends here.
      throw new InvalidOperationException(string.Format("{0} name \'{1}\'{2} is too long ({3} characters). An identifier with more than {4} characters was specified.",
        objectType, unquotedValue, parentDescription, unquotedValue.Length, nameLength));
    }

    protected ValidationOptions GetOptions()
    {
      return _options;
    }

    private void SetOptions(ValidationOptions options)
    {
      _options = options;
    }
  }
}
