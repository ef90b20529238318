using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Globalization;
using System.Linq;
using System.Text;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;
using DbExpressionKind = System.Data.Entity.Core.Common.CommandTrees.DbExpressionKind;
using PrimitiveTypeKind = System.Data.Entity.Core.Metadata.Edm.PrimitiveTypeKind;

namespace Devart.Data.Oracle.Entity.Migrations
{
  /// <summary>
  /// Oracle script batch factory: writes each prepared migration operation as Oracle DDL/DML, one
  /// batch per statement or PL/SQL block, into an OracleScriptDialect.
  /// </summary>
  internal class OracleMigrationScriptBatchFactory : ScriptBatchFactory
  {
    // Oracle errors ALTER ... MODIFY raises when the nullability asked for is already there.
    private const int AlreadyNotNull = 1442;
    private const int AlreadyNull = 1451;
    // Longest RAW a HEXTORAW literal can give in SQL.
    private const int RawLiteralBytes = 2000;

    private readonly CommandContext manifest;
    private OracleScriptDialect builder;

    internal OracleMigrationScriptBatchFactory(CommandContext manifest)
    {
      this.manifest = manifest;
    }

    internal override ScriptBuilderBase CreateBuilder(List<MigrationOperation> operations)
    {
      builder = new OracleScriptDialect(manifest);
      foreach (MigrationOperation operation in operations)
        Write(operation);
      return builder;
    }

    /// <summary>
    /// A comment of the script goes in front of the statement that follows it.
    /// </summary>
    internal override ScriptBuilderBase CreateBuilder(List<NamedValueActionBase> statements)
    {
      builder = new OracleScriptDialect(manifest);
      string comments = null;
      foreach (NamedValueActionBase statement in statements)
        foreach (ScriptBatch batch in statement.GetBatches())
        {
          if (statement is CommentStatement)
          {
            comments += batch.Text + Environment.NewLine;
            continue;
          }
          batch.Text = comments + batch.Text;
          comments = null;
          builder.AddStatement(batch);
        }
      return builder;
    }

    private void Write(MigrationOperation operation)
    {
      switch (operation.GetOperationKind())
      {
        case OperationKind.CreateTableOperation: CreateTable((CreateTableOperation)operation); break;
        case OperationKind.DropTableOperation: DropTable((DropTableOperation)operation); break;
        case OperationKind.RenameTableOperation:
          RenameTableOperation rename = (RenameTableOperation)operation;
          Add("ALTER TABLE " + Name(rename.Name) + " RENAME TO " + Quote(ObjectName(rename.NewName)));
          break;
        case OperationKind.MoveTableOperation:
          // Moving needs a schema; with schemas ignored there is nothing to do.
          if (!ProviderSettings.Workarounds().IgnoreSchemaName())
            throw new NotSupportedException("MoveTableOperation is not supported.");
          break;
        case OperationKind.AlterTableOperation:
          // Only annotations change; Oracle has nothing to write for them.
          break;
        case OperationKind.AddColumnOperation:
          AddColumnOperation add = (AddColumnOperation)operation;
          Add("ALTER TABLE " + Name(add.Table) + " ADD (" + Column(add.Column, true, AddColumnConfigurationFactory.CreateAddColumnConfiguration(add), null) + ")");
          break;
        case OperationKind.AlterColumnOperation:
          AlterColumn((AlterColumnOperation)operation);
          break;
        case OperationKind.DropColumnOperation:
          DropColumnOperation dropColumn = (DropColumnOperation)operation;
          Add("ALTER TABLE " + Name(dropColumn.Table) + " DROP COLUMN " + Quote(dropColumn.Name));
          break;
        case OperationKind.RenameColumnOperation:
          RenameColumnOperation renameColumn = (RenameColumnOperation)operation;
          Add("ALTER TABLE " + Name(renameColumn.Table) + " RENAME COLUMN " + Quote(renameColumn.Name) + " TO " + Quote(renameColumn.NewName));
          break;
        case OperationKind.AddPrimaryKeyOperation:
          AddPrimaryKeyOperation pk = (AddPrimaryKeyOperation)operation;
          Add("ALTER TABLE " + Name(pk.Table) + " ADD " + PrimaryKey(pk));
          break;
        case OperationKind.DropPrimaryKeyOperation:
          DropPrimaryKeyOperation dropPk = (DropPrimaryKeyOperation)operation;
          Add("ALTER TABLE " + Name(dropPk.Table) + " DROP CONSTRAINT " + Quote(dropPk.Name));
          break;
        case OperationKind.AddForeignKeyOperation:
          AddForeignKey((AddForeignKeyOperation)operation);
          break;
        case OperationKind.DropForeignKeyOperation:
          DropForeignKeyOperation dropFk = (DropForeignKeyOperation)operation;
          Add("ALTER TABLE " + Name(dropFk.DependentTable) + " DROP CONSTRAINT " + Quote(dropFk.Name));
          break;
        case OperationKind.CreateIndexOperation:
          CreateIndexOperation index = (CreateIndexOperation)operation;
          Add("CREATE " + (index.IsUnique ? "UNIQUE " : "") + "INDEX " + IndexName(index) + " ON " + Name(index.Table) + " (" + Columns(index.Columns) + ")");
          break;
        case OperationKind.DropIndexOperation:
          // FORCE drops a domain (Oracle Text) index whatever state it is in.
          Add("DROP INDEX " + IndexName((DropIndexOperation)operation) + (operation.ReadDropIndexConfiguration().Force ? " FORCE" : ""));
          break;
        case OperationKind.RenameIndexOperation:
          RenameIndexOperation renameIndex = (RenameIndexOperation)operation;
          Add("ALTER INDEX " + SchemaPrefix(renameIndex.Table) + Quote(renameIndex.Name) + " RENAME TO " + Quote(renameIndex.NewName));
          break;
        case OperationKind.SqlOperation:
          Add(((SqlOperation)operation).Sql);
          break;
        case OperationKind.HistoryOperation:
          foreach (DbModificationCommandTree tree in ((HistoryOperation)operation).CommandTrees)
            History(tree);
          break;
        default:
          throw new NotSupportedException(string.Format("Unsupported migration operation '{0}'.", operation.GetType().Name));
      }
    }

    #region Tables

    private void CreateTable(CreateTableOperation operation)
    {
      StringBuilder sql = new StringBuilder();
      sql.Append("CREATE TABLE ").Append(Name(operation.Name)).Append(" (");
      OracleCreateTableConfiguration options = operation.ReadCreateTableConfiguration();
      List<string> items = operation.Columns.Select(c => Column(c, false, AddColumnConfigurationFactory.CreateColumnConfiguration(c), null)).ToList();
      if (operation.PrimaryKey != null && operation.PrimaryKey.Columns.Count > 0)
        items.Add(PrimaryKey(operation.PrimaryKey));
      sql.Append(Environment.NewLine).Append("  ").Append(string.Join("," + Environment.NewLine + "  ", items.ToArray()));
      sql.Append(Environment.NewLine).Append(")");
      if (options.Unlogged)
        sql.Append(" NOLOGGING");
      if (!string.IsNullOrEmpty(options.Tablespace))
        sql.Append(" TABLESPACE ").Append(Quote(options.Tablespace));
      Add(sql.ToString());

      ColumnModel identity = operation.Columns.FirstOrDefault(IsSequenceIdentity);
      if (identity != null)
      {
        string sequence = SequenceName(operation.Name, options.IdentitySequenceName);
        Add("CREATE SEQUENCE " + sequence);
        Add(string.Join(NewLine, new string[] {
          "CREATE OR REPLACE TRIGGER " + (string.IsNullOrEmpty(options.IdentityTriggerName) ? TriggerName(operation.Name) : Name(options.IdentityTriggerName)),
          "BEFORE INSERT ON " + Name(operation.Name) + " FOR EACH ROW",
          "BEGIN",
          string.Format("  SELECT {0}.NEXTVAL INTO :NEW.{1} FROM DUAL;", sequence, Quote(identity.Name)),
          "END;" }));
      }
    }

    private void DropTable(DropTableOperation operation)
    {
      Add("DROP TABLE " + Name(operation.Name));
      // The sequence of an identity column lives apart from the table; the trigger goes with it.
      // Without a setting, it is dropped when the table being dropped had an identity column.
      OracleDropTableConfiguration options = operation.ReadDropTableConfiguration();
      CreateTableOperation created = operation.Inverse as CreateTableOperation;
      if (options.IdentitySequenceDroppingEnabled ?? (created != null && created.Columns.Any(IsSequenceIdentity)))
        Add("DROP SEQUENCE " + SequenceName(operation.Name, options.IdentitySequenceName));
    }

    /// <summary>
    /// Integer identity columns are filled by a sequence and an insert trigger.
    /// </summary>
    internal static bool IsSequenceIdentity(ColumnModel column)
    {
      return column.IsIdentity && (column.Type == PrimitiveTypeKind.Int16 || column.Type == PrimitiveTypeKind.Int32 || column.Type == PrimitiveTypeKind.Int64);
    }

    private string SequenceName(string table, string configuredName)
    {
      if (!string.IsNullOrEmpty(configuredName))
        return Name(configuredName);
      return SchemaPrefix(table) + Quote(ObjectName(table) + IdentityNaming.SequenceSuffix);
    }

    private string TriggerName(string table)
    {
      return SchemaPrefix(table) + Quote(ObjectName(table) + IdentityNaming.TriggerSuffix);
    }

    private string PrimaryKey(PrimaryKeyOperation operation)
    {
      return "CONSTRAINT " + Quote(operation.Name) + " PRIMARY KEY (" + Columns(operation.Columns) + ")";
    }

    private void AddForeignKey(AddForeignKeyOperation operation)
    {
      StringBuilder sql = new StringBuilder();
      sql.Append("ALTER TABLE ").Append(Name(operation.DependentTable));
      sql.Append(" ADD CONSTRAINT ").Append(Quote(operation.Name));
      sql.Append(" FOREIGN KEY (").Append(Columns(operation.DependentColumns)).Append(")");
      sql.Append(" REFERENCES ").Append(Name(operation.PrincipalTable)).Append(" (").Append(Columns(operation.PrincipalColumns)).Append(")");
      // Oracle has no ON UPDATE and no ON DELETE NO ACTION clause: no action is its default.
      if (operation.CascadeDelete)
        sql.Append(" ON DELETE CASCADE");
      Add(sql.ToString());
    }

    /// <summary>
    /// Index names are unique per schema in Oracle, so a name EF made up ("IX_Column") gets the
    /// table name (unless CodeFirstOptions.AddTableNameInDefaultIndexName is turned off) after its
    /// prefix: "IX_Orders_Column".
    /// </summary>
    private string IndexName(IndexOperation operation)
    {
      string name = operation.Name;
      if (ProviderSettings.CodeFirstOptions.GetAddTableNameInDefaultIndexName() && operation.HasDefaultName && name.Length > 2 && name[2] == '_')
        name = name.Insert(2, "_" + ObjectName(operation.Table));
      return SchemaPrefix(operation.Table) + Quote(name);
    }

    #endregion

    #region Columns and types

    /// <summary>
    /// Writes a column: name, type, default, nullability and check constraint, or a virtual column
    /// with its expression. For ALTER ... MODIFY the alter configuration says which of type,
    /// default and nullability are written.
    /// </summary>
    private string Column(ColumnModel column, bool forAdd, OracleAddColumnConfiguration options, OracleAlterColumnConfiguration alter)
    {
      StringBuilder sql = new StringBuilder();
      sql.Append(Quote(column.Name));
      string type = StoreType(column);
      // Oracle cannot change a column to or from a LOB type with MODIFY.
      bool writeType = alter == null || (alter.DataTypeAlteringEnabled && (alter.LobModificationAllowed || !IsLob(type)));
      if (writeType)
        sql.Append(' ').Append(type);
      if (options != null && !string.IsNullOrEmpty(options.VirtualColumnExpression))
        return sql.Append(" GENERATED ALWAYS AS (").Append(options.VirtualColumnExpression).Append(") VIRTUAL").ToString();
      string defaultValue = alter == null || alter.DefaultValueAlteringEnabled ? DefaultValue(column, forAdd) : null;
      if (defaultValue != null)
        sql.Append(" DEFAULT ").Append(defaultValue);
      if (alter == null || alter.NullableAlteringEnabled)
      {
        bool nullable = column.IsNullable ?? true;
        if (!nullable)
        {
          if (options != null && !string.IsNullOrEmpty(options.NotNullConstraintName))
            sql.Append(" CONSTRAINT ").Append(Quote(options.NotNullConstraintName));
          sql.Append(" NOT NULL");
        }
        else if (alter != null)
          sql.Append(" NULL");
      }
      if (options != null && !string.IsNullOrEmpty(options.CheckConstraintExpression))
      {
        if (!string.IsNullOrEmpty(options.CheckConstraintName))
          sql.Append(" CONSTRAINT ").Append(Quote(options.CheckConstraintName));
        sql.Append(" CHECK (").Append(options.CheckConstraintExpression).Append(")");
      }
      return sql.ToString();
    }

    private static bool IsLob(string storeType)
    {
      return storeType == "CLOB" || storeType == "NCLOB" || storeType == "BLOB";
    }

    private void AlterColumn(AlterColumnOperation operation)
    {
      OracleAlterColumnConfiguration options = operation.ReadAlterColumnConfiguration();
      string column = Column(operation.Column, false, options, options);
      // Nothing to change when type, default and nullability are all turned off.
      if (column == Quote(operation.Column.Name))
        return;
      string modify = "ALTER TABLE " + Name(operation.Table) + " MODIFY (" + column + ")";
      if (!(options.NullableAlteringEnabled && options.ErrorCatchingForNullableAltering))
      {
        Add(modify);
        return;
      }
      // MODIFY fails when the column already has the nullability asked for; the block lets those
      // two errors pass, both when EF runs the statement and in a script.
      ScriptBatch batch = Add(string.Join(NewLine, new string[] {
        "BEGIN",
        "  EXECUTE IMMEDIATE '" + modify.Replace("'", "''") + "';",
        "EXCEPTION",
        string.Format("  WHEN OTHERS THEN IF SQLCODE NOT IN (-{0}, -{1}) THEN RAISE; END IF;", AlreadyNotNull, AlreadyNull),
        "END;" }));
      batch.ErrorCodes.Add(AlreadyNotNull);
      batch.ErrorCodes.Add(AlreadyNull);
    }

    /// <summary>
    /// An explicit SQL default wins, then the model's default value. A NOT NULL column added to a
    /// table that has rows needs a value, so it gets the zero of its type.
    /// </summary>
    private string DefaultValue(ColumnModel column, bool forAdd)
    {
      if (column.DefaultValueSql != null)
        return column.DefaultValueSql;
      if (column.DefaultValue != null)
        return Literal(column.DefaultValue);
      if (column.IsIdentity && column.Type == PrimitiveTypeKind.Guid)
        return "SYS_GUID()";
      if (forAdd && column.IsNullable == false && !column.IsIdentity)
        return Literal(column.ClrDefaultValue);
      return null;
    }

    private string StoreType(ColumnModel column)
    {
      if (!string.IsNullOrEmpty(column.StoreType))
        return column.StoreType;
      switch (column.Type)
      {
        case PrimitiveTypeKind.Binary:
          if (column.IsTimestamp)
            return "RAW(8)";
          if (column.MaxLength.HasValue && column.MaxLength.Value <= manifest.MaxRawLength)
            return "RAW(" + column.MaxLength.Value + ")";
          return "BLOB";
        case PrimitiveTypeKind.Boolean: return "NUMBER(1)";
        case PrimitiveTypeKind.Byte: return "NUMBER(3)";
        case PrimitiveTypeKind.SByte: return "NUMBER(3)";
        case PrimitiveTypeKind.Int16: return "NUMBER(5)";
        case PrimitiveTypeKind.Int32: return "NUMBER(10)";
        case PrimitiveTypeKind.Int64: return "NUMBER(19)";
        case PrimitiveTypeKind.Decimal: return "NUMBER(" + (column.Precision ?? 18) + "," + (column.Scale ?? 2) + ")";
        case PrimitiveTypeKind.Single: return "BINARY_FLOAT";
        case PrimitiveTypeKind.Double: return "BINARY_DOUBLE";
        case PrimitiveTypeKind.Guid: return "RAW(16)";
        case PrimitiveTypeKind.DateTime: return "TIMESTAMP(" + Math.Min(column.Precision ?? 7, (byte)9) + ")";
        case PrimitiveTypeKind.DateTimeOffset: return "TIMESTAMP(" + Math.Min(column.Precision ?? 7, (byte)9) + ") WITH TIME ZONE";
        case PrimitiveTypeKind.Time: return "INTERVAL DAY(2) TO SECOND(" + Math.Min(column.Precision ?? 7, (byte)9) + ")";
        case PrimitiveTypeKind.String: return StringType(column);
        case PrimitiveTypeKind.Geometry:
        case PrimitiveTypeKind.Geography:
          return "SDO_GEOMETRY";
      }
      throw new NotSupportedException("Column type " + column.Type + " is not supported.");
    }

    private string StringType(ColumnModel column)
    {
      bool unicode = column.IsUnicode ?? true;
      bool fixedLength = column.IsFixedLength ?? false;
      int limit = fixedLength ? (unicode ? manifest.MaxNCharLength : manifest.MaxStringLength) : (unicode ? manifest.MaxNVarcharLength : manifest.MaxStringLength);
      // Without a length, or longer than the server allows, the column is a LOB.
      if (!column.MaxLength.HasValue || column.MaxLength.Value > limit)
        return unicode ? "NCLOB" : "CLOB";
      int length = column.MaxLength.Value;
      if (fixedLength)
        return (unicode ? "NCHAR(" : "CHAR(") + length + ")";
      return (unicode ? "NVARCHAR2(" : "VARCHAR2(") + length + ")";
    }

    private static string Literal(object value)
    {
      if (value == null)
        return "NULL";
      if (value is string)
        return "N'" + ((string)value).Replace("'", "''") + "'";
      if (value is bool)
        return (bool)value ? "1" : "0";
      if (value is DateTime)
        return "TIMESTAMP '" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture) + "'";
      if (value is DateTimeOffset)
        return "TIMESTAMP '" + ((DateTimeOffset)value).ToString("yyyy-MM-dd HH:mm:ss.fffffff zzz", CultureInfo.InvariantCulture) + "'";
      if (value is TimeSpan)
      {
        TimeSpan span = (TimeSpan)value;
        return "INTERVAL '" + (span < TimeSpan.Zero ? "-" : "") + span.Duration().ToString(@"d\ hh\:mm\:ss\.fffffff", CultureInfo.InvariantCulture) + "' DAY(2) TO SECOND(7)";
      }
      if (value is Guid)
        return "HEXTORAW('" + Hex(((Guid)value).ToByteArray()) + "')";
      if (value is byte[])
        return "HEXTORAW('" + Hex((byte[])value) + "')";
      if (value is IFormattable)
        return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
      throw new NotSupportedException("A default value of type " + value.GetType() + " is not supported.");
    }

    private static string Hex(byte[] value)
    {
      return BitConverter.ToString(value).Replace("-", "");
    }

    #endregion

    #region History rows

    /// <summary>
    /// Writes the insert or delete of a __MigrationHistory row. The model is a BLOB that is
    /// usually longer than one RAW literal, so an insert carrying it is a PL/SQL block that builds
    /// the BLOB piece by piece.
    /// </summary>
    private void History(DbModificationCommandTree tree)
    {
      string table = TableName(((DbScanExpression)tree.Target.Expression).Target);
      DbInsertCommandTree insert = tree as DbInsertCommandTree;
      if (insert != null)
      {
        List<string> columns = new List<string>();
        List<string> values = new List<string>();
        byte[] blob = null;
        foreach (DbSetClause clause in insert.SetClauses.Cast<DbSetClause>())
        {
          columns.Add(Quote(((DbPropertyExpression)clause.Property).Property.Name));
          object value = ((DbConstantExpression)clause.Value).Value;
          if (value is byte[] && ((byte[])value).Length > RawLiteralBytes)
          {
            blob = (byte[])value;
            values.Add("model_blob");
          }
          else
            values.Add(Literal(value));
        }
        string sql = "INSERT INTO " + table + " (" + string.Join(", ", columns.ToArray()) + ") VALUES (" + string.Join(", ", values.ToArray()) + ")";
        if (blob == null)
        {
          Add(sql);
          return;
        }
        StringBuilder block = new StringBuilder();
        block.Append("DECLARE").Append(NewLine).Append("  model_blob BLOB;").Append(NewLine).Append("BEGIN").Append(NewLine);
        block.Append("  DBMS_LOB.CREATETEMPORARY(model_blob, TRUE);").Append(NewLine);
        for (int offset = 0; offset < blob.Length; offset += RawLiteralBytes)
        {
          byte[] part = new byte[Math.Min(RawLiteralBytes, blob.Length - offset)];
          Array.Copy(blob, offset, part, 0, part.Length);
          block.Append("  DBMS_LOB.APPEND(model_blob, HEXTORAW('").Append(Hex(part)).Append("'));").Append(NewLine);
        }
        block.Append("  ").Append(sql).Append(";").Append(NewLine).Append("END;");
        Add(block.ToString());
        return;
      }
      DbDeleteCommandTree delete = tree as DbDeleteCommandTree;
      if (delete == null)
        throw new NotSupportedException("History command " + tree.CommandTreeKind + " is not supported.");
      Add("DELETE FROM " + table + " WHERE " + Predicate(delete.Predicate));
    }

    private string Predicate(DbExpression predicate)
    {
      DbAndExpression and = predicate as DbAndExpression;
      if (and != null)
        return Predicate(and.Left) + " AND " + Predicate(and.Right);
      DbComparisonExpression comparison = (DbComparisonExpression)predicate;
      if (comparison.ExpressionKind != DbExpressionKind.Equals)
        throw new NotSupportedException("History predicate " + comparison.ExpressionKind + " is not supported.");
      return Quote(((DbPropertyExpression)comparison.Left).Property.Name) + " = " + Literal(((DbConstantExpression)comparison.Right).Value);
    }

    private string TableName(EntitySetBase set)
    {
      MetadataProperty table;
      string name = set.MetadataProperties.TryGetValue("Table", false, out table) && table.Value != null ? (string)table.Value : set.Name;
      MetadataProperty schema;
      // The history context uses EF's default schema "dbo" unless the model names another.
      if (set.MetadataProperties.TryGetValue("Schema", false, out schema) && schema.Value != null &&
          !(ProviderSettings.Workarounds().IgnoreDboSchemaName() && (string)schema.Value == MigrationDefaults.DefaultSchema))
        name = schema.Value + "." + name;
      return Name(name);
    }

    #endregion

    #region Names

    /// <summary>
    /// PL/SQL blocks run through EF get bare line feeds, as Oracle keeps them in the stored source;
    /// a script gets the platform's line ends.
    /// </summary>
    private string NewLine
    {
      get { return ScriptMode ? Environment.NewLine : "\n"; }
    }

    private ScriptBatch Add(string sql)
    {
      ScriptBatch batch = new ScriptBatch();
      batch.Text = sql;
      builder.AddStatement(batch);
      return batch;
    }

    private string Columns(IEnumerable<string> columns)
    {
      return string.Join(", ", columns.Select(Quote).ToArray());
    }

    /// <summary>
    /// "schema.table" becomes "schema"."table"; the schema is left out when the provider ignores
    /// schema names.
    /// </summary>
    private string Name(string name)
    {
      return SchemaPrefix(name) + Quote(ObjectName(name));
    }

    private string SchemaPrefix(string name)
    {
      int dot = name.IndexOf('.');
      if (dot <= 0 || ProviderSettings.Workarounds().IgnoreSchemaName())
        return string.Empty;
      return Quote(name.Substring(0, dot)) + ".";
    }

    private static string ObjectName(string name)
    {
      return name.Substring(name.IndexOf('.') + 1);
    }

    private static string Quote(string identifier)
    {
      if (ProviderSettings.Workarounds().DisableQuoting())
        return identifier;
      return "\"" + identifier.Replace("\"", "\"\"") + "\"";
    }

    #endregion
  }
}
