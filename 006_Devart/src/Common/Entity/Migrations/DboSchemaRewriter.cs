/*
 * Rewrites Entity Framework migration operations before code generation. Under legacy
 * compatibility, it strips the "dbo." schema prefix from table names, and it also fills in default
 * precision for date and time columns. RewriteOperations is the entry point: it checks
 * compatibility, then passes the sequence to an iterator that dispatches each operation by kind to
 * an overload. Table and column operations are rebuilt as new objects, while index, key and
 * foreign key operations are edited in place. An overload may return null to drop an operation.
 * The class has no state of its own; renaming decisions read the compatibility setting from
 * ConfigurationLocator.
 */
namespace Devart.Common.Entity.Migrations
{
  using System;
  using System.Collections.Generic;
  using System.Data.Entity.Migrations;
  using System.Data.Entity.Migrations.Model;

  internal class DboSchemaRewriter
  {
    public DboSchemaRewriter()
    {
    }

    /// <summary>
    /// Gives a date/time column a default precision only when none was set. A DateTime,
    /// DateTimeOffset or TimeSpan column with a null Precision gets the value
    /// TryGetDefaultPrecision reports. A column that already has, say, Precision 3 keeps it, and
    /// columns of other CLR types are never touched. The ColumnModel passed in is modified
    /// directly.
    /// </summary>
    public void ApplyDateTimePrecision(ColumnModel column)
    {
      if (!column.Precision.HasValue &&
         (column.ClrType == typeof(DateTime) ||
          column.ClrType == typeof(DateTimeOffset) ||
          column.ClrType == typeof(TimeSpan)))
      {
        byte defaultPrecision;
        // When no default is available, Precision stays null.
        if (column.TypeUsage.TryGetDefaultPrecision(out defaultPrecision))
          column.Precision = defaultPrecision;
      }
    }

    /// <summary>
    /// Returns the input sequence itself when compatibility is not legacy. Otherwise it returns a
    /// lazily evaluated sequence, so the rewriting runs only when the caller enumerates it, and
    /// again on each enumeration.
    /// </summary>
    public IEnumerable<MigrationOperation> RewriteOperations(IEnumerable<MigrationOperation> operations)
    {
      if (ConfigurationLocator.GetCompatibility().IsLegacy())
        return this.ProcessLegacyCompatibility(operations);

      return operations;
    }

    /// <summary>
    /// Yields operations in their original order, leaving out any for which the per-operation
    /// overload returned null.
    /// </summary>
    private IEnumerable<MigrationOperation> ProcessLegacyCompatibility(IEnumerable<MigrationOperation> operations)
    {
      foreach (MigrationOperation operation in operations)
      {
        // Some operations must be skipped or changed
        MigrationOperation processedOperation = this.ProcessLegacyCompatibility(operation);
        
        // If operation was not skipped
        if (processedOperation != null)
          yield return processedOperation;
      }
    }

    private MigrationOperation ProcessLegacyCompatibility(MigrationOperation operation)
    {
      // Process database depending compatibility
      OperationKind operationKind = operation.GetOperationKind();

      // The kind comes from parsing the operation's runtime type name as an OperationKind member.
      // Each case casts to the class of that name and calls the matching overload; kinds not
      // listed come back unchanged.
      switch (operationKind)
      {
        case OperationKind.CreateTableOperation:
          return this.ProcessLegacyCompatibility((CreateTableOperation)operation);
        case OperationKind.DropTableOperation:
          return this.ProcessLegacyCompatibility((DropTableOperation)operation);
        case OperationKind.RenameTableOperation:
          return this.ProcessLegacyCompatibility((RenameTableOperation)operation);
        case OperationKind.MoveTableOperation:
          return this.RewriteMoveTable((MoveTableOperation)operation);
        case OperationKind.AddColumnOperation:
          return this.ProcessLegacyCompatibility((AddColumnOperation)operation);
        case OperationKind.AlterColumnOperation:
          return this.ProcessLegacyCompatibility((AlterColumnOperation)operation);
        case OperationKind.RenameColumnOperation:
          return this.ProcessLegacyCompatibility((RenameColumnOperation)operation);
        case OperationKind.DropColumnOperation:
          return this.ProcessLegacyCompatibility((DropColumnOperation)operation);
        case OperationKind.CreateIndexOperation:
          return this.ProcessLegacyCompatibility((CreateIndexOperation)operation);
        case OperationKind.DropIndexOperation:
          return this.ProcessLegacyCompatibility((DropIndexOperation)operation);
        case OperationKind.AddPrimaryKeyOperation:
          return this.ProcessLegacyCompatibility((AddPrimaryKeyOperation)operation);
        case OperationKind.DropPrimaryKeyOperation:
          return this.ProcessLegacyCompatibility((DropPrimaryKeyOperation)operation);
        case OperationKind.AddForeignKeyOperation:
          // Foreign key operations are dropped (null) from the output unless compatibility is also
          // EF4; only then are their table names rewritten.
          if (!ConfigurationLocator.GetInstance().GetCompatibility().IsEF4())
            return null;

          return this.ProcessLegacyCompatibility((AddForeignKeyOperation)operation);
        case OperationKind.DropForeignKeyOperation:
          if (!ConfigurationLocator.GetInstance().GetCompatibility().IsEF4())
            return null;

          return this.ProcessLegacyCompatibility((DropForeignKeyOperation)operation);
        case OperationKind.SqlOperation:
          return this.ProcessLegacyCompatibility((SqlOperation)operation);
        // History operations pass through without any renaming.
        case OperationKind.DeleteHistoryOperation:
        case OperationKind.InsertHistoryOperation:
          return operation;
      }

      return operation;
    }

    /// <summary>
    /// Rebuilds the create-table operation under the name without "dbo.", so "dbo.Orders" becomes
    /// "Orders". The anonymous arguments, every column and the primary key are carried into the new
    /// object. Tables in other schemas are returned as they are.
    /// </summary>
    private MigrationOperation ProcessLegacyCompatibility(CreateTableOperation operation)
    {
      if (!this.IsDefaultSchema(operation.Name))
        return operation;

      // Preserve AnonymousArguments so that custom annotations are rendered in code
      CreateTableOperation newOperation = new CreateTableOperation(this.ToLegacyTableName(operation.Name), operation.AnonymousArguments);

      // Columns are added by reference, so the old and new operations share the same ColumnModel
      // instances.
      foreach (ColumnModel column in operation.Columns)
        newOperation.Columns.Add(column);

      if (operation.PrimaryKey != null)
        newOperation.PrimaryKey = operation.PrimaryKey;

      return newOperation;
    }

    /// <summary>
    /// Only the table name changes; the original Inverse and anonymous arguments are passed to the
    /// new drop operation.
    /// </summary>
    private MigrationOperation ProcessLegacyCompatibility(DropTableOperation operation)
    {
      if (!this.IsDefaultSchema(operation.Name))
        return operation;

      // Preserve Inverse and AnonymousArguments so that custom annotations are rendered in code
      return new DropTableOperation(this.ToLegacyTableName(operation.Name), (CreateTableOperation)operation.Inverse, operation.AnonymousArguments);
    }

    /// <summary>
    /// Move-table operations are returned unchanged, so schema moves are never renamed.
    /// </summary>
    protected MigrationOperation RewriteMoveTable(MoveTableOperation operation)
    {
      return operation;
    }

    /// <summary>
    /// Rewritten when either the old or the new name is in dbo. Both names then go through
    /// ToLegacyTableName, which leaves an unprefixed name alone, so renaming "dbo.A" to "B" becomes
    /// "A" to "B".
    /// </summary>
    private MigrationOperation ProcessLegacyCompatibility(RenameTableOperation operation)
    {
      if (!this.IsDefaultSchema(operation.Name) && !this.IsDefaultSchema(operation.NewName))
        return operation;

      // Preserve AnonymousArguments so that custom annotations are rendered in code
      return new RenameTableOperation(this.ToLegacyTableName(operation.Name), this.ToLegacyTableName(operation.NewName), operation.AnonymousArguments);
    }

    /// <summary>
    /// The column overloads share one pattern. When the table is in dbo, a new operation of the
    /// same type is built with the stripped table name and the remaining constructor arguments
    /// copied across. Column names themselves are not changed.
    /// </summary>
    private MigrationOperation ProcessLegacyCompatibility(AddColumnOperation operation)
    {
      if (!this.IsDefaultSchema(operation.Table))
        return operation;

      // Preserve AnonymousArguments so that custom annotations are rendered in code
      return new AddColumnOperation(this.ToLegacyTableName(operation.Table), operation.Column, operation.AnonymousArguments);
    }

    /// <summary>
    /// IsDestructiveChange is carried over so the data-loss flag of the original alter survives the
    /// rebuild.
    /// </summary>
    private MigrationOperation ProcessLegacyCompatibility(AlterColumnOperation operation)
    {
      if (!this.IsDefaultSchema(operation.Table))
        return operation;

      // Preserve IsDestructiveChange and AnonymousArguments so that custom annotations are rendered in code
      return new AlterColumnOperation(this.ToLegacyTableName(operation.Table), operation.Column, operation.IsDestructiveChange, operation.AnonymousArguments);
    }

    /// <summary>
    /// The column name and Inverse are kept; only the table name changes.
    /// </summary>
    private MigrationOperation ProcessLegacyCompatibility(DropColumnOperation operation)
    {
      if (!this.IsDefaultSchema(operation.Table))
        return operation;

      // Preserve Inverse and AnonymousArguments so that custom annotations are rendered in code
      return new DropColumnOperation(this.ToLegacyTableName(operation.Table), operation.Name, (AddColumnOperation)operation.Inverse, operation.AnonymousArguments);
    }

    private MigrationOperation ProcessLegacyCompatibility(RenameColumnOperation operation)
    {
      if (!this.IsDefaultSchema(operation.Table))
        return operation;

      // Preserve AnonymousArguments so that custom annotations are rendered in code
      return new RenameColumnOperation(this.ToLegacyTableName(operation.Table), operation.Name, operation.NewName, operation.AnonymousArguments);
    }

    /// <summary>
    /// Unlike the table and column overloads, the index, primary key and foreign key overloads set
    /// the table name on the operation passed in. The caller's object therefore ends up holding the
    /// stripped name.
    /// </summary>
    private MigrationOperation ProcessLegacyCompatibility(CreateIndexOperation operation)
    {
      if (this.IsDefaultSchema(operation.Table))
        operation.Table = this.ToLegacyTableName(operation.Table);

      return operation;
    }

    private MigrationOperation ProcessLegacyCompatibility(DropIndexOperation operation)
    {
      if (this.IsDefaultSchema(operation.Table))
        operation.Table = this.ToLegacyTableName(operation.Table);

      return operation;
    }

    private MigrationOperation ProcessLegacyCompatibility(AddPrimaryKeyOperation operation)
    {
      if (this.IsDefaultSchema(operation.Table))
        operation.Table = this.ToLegacyTableName(operation.Table);

      return operation;
    }

    private MigrationOperation ProcessLegacyCompatibility(DropPrimaryKeyOperation operation)
    {
      if (this.IsDefaultSchema(operation.Table))
        operation.Table = this.ToLegacyTableName(operation.Table);

      return operation;
    }

    /// <summary>
    /// Principal and dependent tables are checked separately. A foreign key between a dbo table and
    /// a table in another schema has only its dbo side renamed.
    /// </summary>
    private MigrationOperation ProcessLegacyCompatibility(AddForeignKeyOperation operation)
    {
      if (this.IsDefaultSchema(operation.PrincipalTable))
        operation.PrincipalTable = this.ToLegacyTableName(operation.PrincipalTable);

      if (this.IsDefaultSchema(operation.DependentTable))
        operation.DependentTable = this.ToLegacyTableName(operation.DependentTable);

      return operation;
    }

    private MigrationOperation ProcessLegacyCompatibility(DropForeignKeyOperation operation)
    {
      if (this.IsDefaultSchema(operation.PrincipalTable))
        operation.PrincipalTable = this.ToLegacyTableName(operation.PrincipalTable);

      if (this.IsDefaultSchema(operation.DependentTable))
        operation.DependentTable = this.ToLegacyTableName(operation.DependentTable);

      return operation;
    }

    /// <summary>
    /// SQL text passes through untouched; any "dbo." inside the SQL string is not rewritten.
    /// </summary>
    private MigrationOperation ProcessLegacyCompatibility(SqlOperation operation)
    {
      return operation;
    }

    /// <summary>
    /// True only under legacy compatibility for a non-null name that begins with "dbo." in that
    /// case. "Dbo.Orders" and "Orders" both give false.
    /// </summary>
    private bool IsDefaultSchema(string tableName)
    {
      return ConfigurationLocator.GetCompatibility().IsLegacy() && tableName != null && tableName.StartsWith("dbo.");
    }

    /// <summary>
    /// Replace removes every occurrence of "dbo." in the name, not just a leading one. The name is
    /// returned unchanged when compatibility is not legacy or the name is null.
    /// </summary>
    private string ToLegacyTableName(string tableName)
    {
      if (ConfigurationLocator.GetCompatibility().IsLegacy() && tableName != null)
        return tableName.Replace("dbo.", string.Empty);

      return tableName;
    }
  }
}
