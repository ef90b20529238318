/*
 * Strips a leading "dbo." from table names in Entity Framework migration operations when the
 * IgnoreDboSchemaName workaround is on, and offers typed readers for an operation's anonymous
 * arguments. RewriteOperations sends each operation to an overload chosen by a kind parsed from
 * its runtime type name. That overload returns it as is, changes its table names in place, or
 * builds a new operation under the rewritten name. Foreign key operations are dropped when foreign
 * key creation is off in the script options. IsChanged and GetAlternativeName read the workaround
 * setting again at the moment they run.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;

using Devart.Common.Entity;

namespace Devart.Common.Entity.Migrations
{
	/// <summary>
	/// Holds no state; every decision comes from ProviderSettings at the moment of the call.
	/// </summary>
	internal class DboSchemaRewriter
	{
		public DboSchemaRewriter()
		{
		}

		/// <summary>
		/// Fills in a missing precision for DateTime, DateTimeOffset and TimeSpan columns from the
		/// column's EDM type usage. Columns that already have a precision, and other CLR types, are
		/// left as they are. The column stays without precision when the type usage yields none.
		/// </summary>
		public void SetDefaultPrecision(ColumnModel column)
		{
			if (!column.Precision.HasValue && (column.ClrType == typeof(DateTime) || column.ClrType == typeof(DateTimeOffset) || column.ClrType == typeof(TimeSpan)))
			{
				byte precision;
				if (EdmMetadataHelper.TryGetPrecision(column.TypeUsage, out precision))
					column.Precision = precision;
			}
		}

		public IEnumerable<MigrationOperation> RewriteOperations(IEnumerable<MigrationOperation> migrationOperations)
		{
			// When the workaround is off, the input sequence is returned untouched and no
			// operation is visited. When it is on, the rewrite is lazy: nothing runs until the
			// caller enumerates, and each enumeration runs it again.
			return ProviderSettings.Workarounds().IgnoreDboSchemaName() ? ProcessInternal(migrationOperations) : migrationOperations;
		}

		private IEnumerable<MigrationOperation> ProcessInternal(IEnumerable<MigrationOperation> migrationOperations)
		{
			foreach(var op in migrationOperations)
			{
				MigrationOperation process = Process(op);
				// A null from Process means the operation is dropped, as happens to foreign key
				// operations when foreign keys are not created.
				if (process != null)
					yield return process;
			}
		}

		private MigrationOperation Process(MigrationOperation op)
		{
			// The kind comes from the runtime type name; an operation type with no enum member
			// passes through unchanged.
			switch (op.GetOperationKind())
			{
				case OperationKind.UpdateDatabaseOperation:
					return Process((UpdateDatabaseOperation)op);
				case OperationKind.CreateTableOperation:
					return Process((CreateTableOperation)op);
				case OperationKind.DropTableOperation:
					return Process((DropTableOperation)op);
				case OperationKind.RenameTableOperation:
					return Process((RenameTableOperation)op);
				case OperationKind.MoveTableOperation:
					return RewriteMoveTable((MoveTableOperation)op);
				case OperationKind.AlterTableOperation:
					return Process((AlterTableOperation)op);
				case OperationKind.AddColumnOperation:
					return Process((AddColumnOperation)op);
				case OperationKind.AlterColumnOperation:
					return Process((AlterColumnOperation)op);
				case OperationKind.RenameColumnOperation:
					return Process((RenameColumnOperation)op);
				case OperationKind.DropColumnOperation:
					return Process((DropColumnOperation)op);
				case OperationKind.CreateIndexOperation:
					return Process((CreateIndexOperation)op);
				case OperationKind.DropIndexOperation:
					return Process((DropIndexOperation)op);
				case OperationKind.RenameIndexOperation:
					return Process((RenameIndexOperation)op);
				case OperationKind.AddPrimaryKeyOperation:
					return Process((AddPrimaryKeyOperation)op);
				case OperationKind.DropPrimaryKeyOperation:
					return Process((DropPrimaryKeyOperation)op);
				case OperationKind.AddForeignKeyOperation:
					// Both adding and dropping a foreign key are removed from the output when
					// CreateForeignKeys is false, so no foreign key SQL is generated in either
					// direction.
					return ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeys() ? Process((AddForeignKeyOperation)op) : null;
				case OperationKind.DropForeignKeyOperation:
					return ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeys() ? Process((DropForeignKeyOperation)op) : null;
				case OperationKind.SqlOperation:
					return Process((SqlOperation)op);
				case OperationKind.HistoryOperation:
					return op;
				default:
					return op;
			}
		}

		private MigrationOperation Process(UpdateDatabaseOperation op)
		{
			return op;
		}

		private MigrationOperation Process(CreateTableOperation op)
		{
			if (!IsChanged(op.Name))
				return op;

			// A new operation is built rather than renaming in place; it holds the original's
			// column model and primary key objects, so only the table name differs.
			CreateTableOperation createTableOperation = new CreateTableOperation(GetAlternativeName(op.Name), op.Annotations, op.AnonymousArguments);

			foreach(var column in op.Columns)
				createTableOperation.Columns.Add(column);
			if (op.PrimaryKey != null)
				createTableOperation.PrimaryKey = op.PrimaryKey;

			return createTableOperation;
		}

		private MigrationOperation Process(DropTableOperation op)
		{
			if (!IsChanged(op.Name))
				return op;

			return new DropTableOperation(GetAlternativeName(op.Name), op.RemovedAnnotations, op.RemovedColumnAnnotations, (CreateTableOperation)op.Inverse, op.AnonymousArguments);
		}

		protected MigrationOperation RewriteMoveTable(MoveTableOperation op)
		{
			return op;
		}

		private MigrationOperation Process(RenameTableOperation op)
		{
			// Both names go through GetAlternativeName when either starts with "dbo.", so a rename
			// from "dbo.A" to "B" becomes a rename from "A" to "B".
			if (!IsChanged(op.Name) && !IsChanged(op.NewName))
				return op;

			return new RenameTableOperation(GetAlternativeName(op.Name), GetAlternativeName(op.NewName), op.AnonymousArguments);
		}

		private MigrationOperation Process(AlterTableOperation op)
		{
			if (!IsChanged(op.Name))
				return op;

			AlterTableOperation alterTableOperation = new AlterTableOperation(GetAlternativeName(op.Name), op.Annotations, op.AnonymousArguments);

			foreach (var column in op.Columns)
				alterTableOperation.Columns.Add(column);

			return alterTableOperation;
		}

		private MigrationOperation Process(AddColumnOperation op)
		{
			if (!IsChanged(op.Table))
				return op;

			return new AddColumnOperation(GetAlternativeName(op.Table), op.Column, op.AnonymousArguments);
		}

		private MigrationOperation Process(AlterColumnOperation op)
		{
			if (!IsChanged(op.Table))
				return op;

			return new AlterColumnOperation(GetAlternativeName(op.Table), op.Column, op.IsDestructiveChange, op.AnonymousArguments);
		}

		private MigrationOperation Process(DropColumnOperation op)
		{
			if (!IsChanged(op.Table))
				return op;

			return new DropColumnOperation(GetAlternativeName(op.Table), op.Name, op.RemovedAnnotations, (AddColumnOperation)op.Inverse, op.AnonymousArguments);
		}

		private MigrationOperation Process(RenameColumnOperation op)
		{
			if (!IsChanged(op.Table))
				return op;

			return new RenameColumnOperation(GetAlternativeName(op.Table), op.Name, op.NewName, op.AnonymousArguments);
		}

		private MigrationOperation Process(CreateIndexOperation op)
		{
			// Index, primary key and foreign key operations have settable table names, so they are
			// renamed in place and the same object is returned; the caller's operation is
			// modified.
			if (IsChanged(op.Table))
				op.Table = GetAlternativeName(op.Table);

			return op;
		}

		private MigrationOperation Process(DropIndexOperation op)
		{
			if (IsChanged(op.Table))
				op.Table = GetAlternativeName(op.Table);

			return op;
		}

		private MigrationOperation Process(RenameIndexOperation op)
		{
			if (!IsChanged(op.Table))
				return op;

			return new RenameIndexOperation(GetAlternativeName(op.Table), op.Name, op.NewName, op.AnonymousArguments);
		}

		private MigrationOperation Process(AddPrimaryKeyOperation op)
		{
			if(IsChanged(op.Table))
				op.Table = GetAlternativeName(op.Table);

			return op;
		}

		private MigrationOperation Process(DropPrimaryKeyOperation op)
		{
			if (IsChanged(op.Table))
				op.Table = GetAlternativeName(op.Table);

			return op;
		}

		private MigrationOperation Process(AddForeignKeyOperation op)
		{
			// Principal and dependent tables are checked separately: with principal
			// "dbo.Customers" and dependent "Orders", only the principal becomes "Customers".
			if (IsChanged(op.PrincipalTable))
				op.PrincipalTable = GetAlternativeName(op.PrincipalTable);
			if (IsChanged(op.DependentTable))
				op.DependentTable = GetAlternativeName(op.DependentTable);

			return op;
		}

		private MigrationOperation Process(DropForeignKeyOperation op)
		{
			if (IsChanged(op.PrincipalTable))
				op.PrincipalTable = GetAlternativeName(op.PrincipalTable);
			if (IsChanged(op.DependentTable))
				op.DependentTable = GetAlternativeName(op.DependentTable);

			return op;
		}

		private MigrationOperation Process(SqlOperation op)
		{
			// The SQL text is passed through; table names inside it are not rewritten.
			return op;
		}

		private static bool IsChanged(string tableName)
		{
			// Matches only a case-sensitive "dbo." prefix, so "DBO.Orders" and "Orders" are left
			// alone, and a null name is never changed.
			return ProviderSettings.Workarounds().IgnoreDboSchemaName() && (tableName != null && tableName.StartsWith("dbo."));
		}

		private static string GetAlternativeName(string tableName)
		{
			if (ProviderSettings.Workarounds().IgnoreDboSchemaName() && tableName != null)
				return tableName.Replace("dbo.", string.Empty);

			return tableName;
		}
	}

	/// <summary>
	/// Extension helpers that classify an operation and read typed values from its
	/// AnonymousArguments dictionary by key.
	/// </summary>
	internal static class MigrationOperationExtensions
	{
		public static OperationKind GetOperationKind(this MigrationOperation op)
		{
			// A type with no member of its own (AlterProcedureOperation, a custom operation) gets a
			// kind no case names, so each switch takes its default branch.
			OperationKind kind;
			// The runtime type name must match an OperationKind member exactly: a
			// CreateTableOperation parses to OperationKind.CreateTableOperation, while a subclass
			// with another name falls to -1.
			return Enum.TryParse(op.GetType().Name, out kind) ? kind : (OperationKind)(-1);
		}

		public static bool HasAnonymousArguments(this MigrationOperation op)
		{
			// A null dictionary counts as having no arguments, unlike HasAnonymousArgument, which
			// reads the dictionary directly.
			if (op.AnonymousArguments == null)
				return false;
			return op.AnonymousArguments.Count > 0;
		}

		public static bool HasAnonymousArgument(this MigrationOperation op, string key)
		{
			return op.AnonymousArguments.ContainsKey(key);
		}

		public static bool GetPrefixedBool(this MigrationOperation op, string prefix, string propertyName, bool defaultValue)
		{
			// A non-empty prefix lets a prefixed key take precedence. With prefix "X" and name
			// "Flag", "XFlag" is read if present, otherwise "Flag", otherwise the default.
			if (!string.IsNullOrEmpty(prefix))
			{
				string key = prefix + propertyName;
				if (op.HasAnonymousArgument(key))
					return (bool)op.GetArgument(key);
			}
			return GetBoolArgument(op, propertyName, defaultValue);
		}

		public static bool GetBoolArgument(this MigrationOperation op, string propertyName, bool defaultValue)
		{
			if (!op.HasAnonymousArgument(propertyName))
				return defaultValue;

			// The cast unboxes, so the stored value must be a bool; any other type throws
			// InvalidCastException.
			return (bool)op.GetArgument(propertyName);
		}

		public static bool? GetNullableBoolArgument(this MigrationOperation op, string propertyName, bool? defaultValue)
		{
			if (!op.HasAnonymousArgument(propertyName))
				return defaultValue;

			// A stored null yields null rather than the default, since the key's presence is what
			// selects the stored value.
			return (bool?)op.GetArgument(propertyName);
		}

		public static string GetPrefixedString(this MigrationOperation op, string prefix, string propertyName, string defaultValue)
		{
			if (!string.IsNullOrEmpty(prefix))
			{
				string key = prefix + propertyName;
				if (op.HasAnonymousArgument(key))
					return (string)op.GetArgument(key);
			}
			return GetStringArgument(op, propertyName, defaultValue);
		}

		public static string GetStringArgument(this MigrationOperation op, string propertyName, string defaultValue)
		{
			if (!op.HasAnonymousArgument(propertyName))
				return defaultValue;

			return (string)op.GetArgument(propertyName);
		}

		public static IEnumerable<string> GetStringListArgument(this MigrationOperation op, string propertyName, IEnumerable<string> defaultValue)
		{
			if (!op.HasAnonymousArgument(propertyName))
				return defaultValue;

			return (IEnumerable<string>)op.GetArgument(propertyName);
		}

		public static int GetIntArgument(this MigrationOperation op, string propertyName, int defaultValue)
		{
			if (!op.HasAnonymousArgument(propertyName))
				return defaultValue;

			// Only a boxed int unboxes here; a stored long or short throws InvalidCastException.
			return (int)op.GetArgument(propertyName);
		}

		public static object GetArgument(this MigrationOperation op, string propertyName)
		{
			return op.AnonymousArguments[propertyName];
		}
	}
}
