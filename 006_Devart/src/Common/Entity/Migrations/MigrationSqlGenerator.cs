/*
 * Turns a sequence of Entity Framework migration operations into a list of provider-specific
 * migration commands. Subclasses supply identifier quoting and the helper services, which are
 * created fresh at the start of every Generate call. Generate sends each operation through
 * GenerateOperation to a per-kind Generate* method, and these build statement and command objects
 * through the statement and operation factories. Table, column, index and constraint names all go
 * through a shared split, quote and join pipeline that can drop or replace the schema according to
 * ConfigurationLocator settings. History inserts and deletes are written as raw SQL text, and the
 * timestamps given to history rows are kept strictly increasing in the lastTimestamp field, which
 * lasts across Generate calls.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations.Model;
using System.Linq;
using System.Text;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;
using EdmPrimitiveTypeKind = System.Data.Metadata.Edm.PrimitiveTypeKind;

namespace Devart.Common.Entity.Migrations
{
  #region MigrationSqlGenerator

  /// <summary>
  /// Abstract base for provider SQL generators. Derived classes must implement the quoting methods
  /// and the Create* factory methods that InitializeServices calls.
  /// </summary>
  internal abstract class MigrationSqlGenerator
  {
    private object reservedState1;
    private object reservedState2;
    /// <summary>
    /// Holds the last history timestamp handed out. GetMigrationTimestamp uses it to keep each new
    /// timestamp at least GetTimestampIncrementMs past the previous one, and Generate replaces it
    /// with DateTime.Now when a run issues none.
    /// </summary>
    private DateTime lastTimestamp;
    private bool timestampOverride;
    /// <summary>
    /// Set once in the constructor by DetectHistoryColumns from the version of the assembly that
    /// defines HistoryOperation; it controls whether history SQL contains the timestamp column.
    /// </summary>
    private bool includesTimestampColumn;
    /// <summary>
    /// Set at construction like includesTimestampColumn; it controls whether history SQL contains
    /// the context key column and its WHERE condition.
    /// </summary>
    private bool includesContextKeyColumn;
    /// <summary>
    /// One list instance is created in the constructor and reused; Generate clears it at the start
    /// of each run.
    /// </summary>
    private List<MigrationCommand> commands;
    private ProviderContext providerContext;
    private TypeMapper typeMapper;
    private IdentifierRules identifierRules;
    private MigrationOptions migrationOptions;
    private StatementFactory statementFactory;
    private OperationFactory operationFactory;
    private ScriptContext scriptContext;
    private object scriptTarget;

    protected abstract string QuoteColumnName(string name);

    protected abstract string QuoteIdentifier(string name);

    protected abstract TypeMapper CreateTypeMapper();

    protected abstract IdentifierRules CreateIdentifierRules();

    protected abstract MigrationOptions CreateMigrationOptions();

    protected abstract StatementFactory CreateStatementFactory();

    protected abstract OperationFactory CreateOperationFactory();

    protected abstract ScriptContext CreateScriptContext();

    /// <summary>
    /// Only stores state and works out the history columns. The helper services stay null until
    /// Generate calls InitializeServices, so the Get* service accessors return null before the
    /// first Generate.
    /// </summary>
    internal MigrationSqlGenerator(ProviderContext providerContext, object scriptTarget,
      object reservedState1, object reservedState2, DateTime lastTimestamp)
    {
      SetScriptTarget(scriptTarget);
      this.reservedState1 = reservedState1;
      this.reservedState2 = reservedState2;
      SetProviderContext(providerContext);
      SetLastTimestamp(lastTimestamp);
      SetCommands(new List<MigrationCommand>());
      DetectHistoryColumns();
    }

    /// <summary>
    /// Convenience overload that leaves the script target and both reserved state objects null.
    /// </summary>
    internal MigrationSqlGenerator(ProviderContext providerContext, DateTime lastTimestamp)
      : this(providerContext, null, null, null, lastTimestamp)
    {
    }

    /// <summary>
    /// Each call replaces every service with a new instance from the abstract factory methods. Any
    /// state those services build up therefore lasts only for one Generate run.
    /// </summary>
    private void InitializeServices()
    {
      SetIdentifierRules(CreateIdentifierRules());
      SetTypeMapper(CreateTypeMapper());
      SetMigrationOptions(CreateMigrationOptions());
      SetStatementFactory(CreateStatementFactory());
      SetOperationFactory(CreateOperationFactory());
      SetScriptContext(CreateScriptContext());
    }

    /// <summary>
    /// Services must be initialized before any Generate* method runs, because those methods read
    /// them through the Get* accessors. Operations are processed strictly in input order, so
    /// commands come out in the same order as their operations.
    /// </summary>
    internal List<MigrationCommand> Generate(IEnumerable<MigrationOperation> migrationOperations)
    {
      InitializeServices();
      ClearCommands();
      var startTimestamp = GetLastTimestamp();
      foreach (var migrationOperation in migrationOperations)
        GenerateOperation(migrationOperation);

      // If no InsertHistory operation moved the timestamp during this run, the shared timestamp is
      // reset to the current local time. The next run then builds on the present moment rather
      // than on an older value.
      if (startTimestamp == GetLastTimestamp())
        SetLastTimestamp(DateTime.Now);

      // When a script context exists, every generated command receives it, cast to
      // MigrationScript, before AfterGenerate runs.
      if (GetScriptContext() != null)
      {
        foreach (var command in GetCommands())
          command.b((MigrationScript)GetScriptContext());
      }

      AfterGenerate();
      // Returns a copy, so the next Generate call, which clears the internal list, does not change
      // the list already handed to the caller.
      return GetCommands().ToList();
    }

    /// <summary>
    /// Hook for derived classes; it runs after all commands are built and bound to the script
    /// context, and it can read or change them through GetCommands.
    /// </summary>
    protected virtual void AfterGenerate()
    {
    }

    private void ClearCommands()
    {
      GetCommands().Clear();
    }

    /// <summary>
    /// Dispatches on the operation kind and adds exactly one command to the list, unless a branch
    /// returns early. Create-table and move-table results are skipped when null, and both foreign
    /// key kinds are skipped entirely when ConfigurationLocator.c().c().a() is false. Any kind not
    /// listed throws InvalidOperationException.
    /// </summary>
    protected virtual void GenerateOperation(MigrationOperation migrationOperation)
    {
      var kind = MigrationOperationExtensions.GetOperationKind(migrationOperation);
      MigrationCommand command;
      switch (kind)
      {
        case OperationKind.CreateTableOperation:
          command = GenerateCreateTable((CreateTableOperation)migrationOperation);
          if (command == null)
            return;
          break;
        case OperationKind.DropTableOperation:
          command = GenerateDropTable((DropTableOperation)migrationOperation);
          break;
        case OperationKind.RenameTableOperation:
          command = GenerateRenameTable((RenameTableOperation)migrationOperation);
          break;
        case OperationKind.MoveTableOperation:
          command = GenerateMoveTable((MoveTableOperation)migrationOperation);
          if (command == null)
            return;
          break;
        case OperationKind.AddColumnOperation:
          command = GenerateAddColumn((AddColumnOperation)migrationOperation);
          break;
        case OperationKind.AlterColumnOperation:
          command = GenerateAlterColumn((AlterColumnOperation)migrationOperation);
          break;
        case OperationKind.RenameColumnOperation:
          command = GenerateRenameColumn((RenameColumnOperation)migrationOperation);
          break;
        case OperationKind.DropColumnOperation:
          command = GenerateDropColumn((DropColumnOperation)migrationOperation);
          break;
        case OperationKind.CreateIndexOperation:
          command = GenerateCreateIndex((CreateIndexOperation)migrationOperation);
          break;
        case OperationKind.DropIndexOperation:
          command = GenerateDropIndex((DropIndexOperation)migrationOperation);
          break;
        case OperationKind.AddPrimaryKeyOperation:
          command = GenerateAddPrimaryKey((AddPrimaryKeyOperation)migrationOperation);
          break;
        case OperationKind.DropPrimaryKeyOperation:
          command = GenerateDropPrimaryKey((DropPrimaryKeyOperation)migrationOperation);
          break;
        case OperationKind.AddForeignKeyOperation:
          // With this setting off, the foreign key operation produces no command at all, and the
          // remaining operations still go on.
          if (!ConfigurationLocator.c().c().a())
            return;
          command = GenerateAddForeignKey((AddForeignKeyOperation)migrationOperation);
          break;
        case OperationKind.DropForeignKeyOperation:
          if (!ConfigurationLocator.c().c().a())
            return;
          command = GenerateDropForeignKey((DropForeignKeyOperation)migrationOperation);
          break;
        case OperationKind.SqlOperation:
          command = GenerateSql((SqlOperation)migrationOperation);
          break;
        case OperationKind.DeleteHistoryOperation:
          command = GenerateDeleteHistory((DeleteHistoryOperation)migrationOperation);
          break;
        case OperationKind.InsertHistoryOperation:
          command = GenerateInsertHistory((InsertHistoryOperation)migrationOperation);
          break;
        default:
          throw new InvalidOperationException(string.Format("Unsupported migration operation '{0}'.", kind));
      }

      GetCommands().Add(command);
    }

    /// <summary>
    /// Builds the table statement through QuoteAndRegisterName, so the statement also receives the
    /// split schema and object name. A primary key is attached only when one exists with at least
    /// one column, and its name is set explicitly only when it does not carry a default name.
    /// </summary>
    protected virtual MigrationCommand GenerateCreateTable(CreateTableOperation createTableOperation)
    {
      var table = GetStatementFactory().d();
      var tableName = createTableOperation.Name;
      ((ObjectNameHolder)table).h(QuoteAndRegisterName(tableName, table));

      if (createTableOperation.PrimaryKey != null && createTableOperation.PrimaryKey.Columns.Count > 0)
      {
        var primaryKey = GetStatementFactory().f();
        // When the key does have a default name, no name is set on the builder here.
        if (!d.a(createTableOperation.PrimaryKey).HasDefaultName)
          ((ObjectNameHolder)primaryKey).h(GetPrimaryKeyName(d.a(createTableOperation.PrimaryKey)));
        ((SchemaNamedObject)primaryKey).g(((ObjectNameHolder)table).o());

        foreach (var item in createTableOperation.PrimaryKey.Columns)
          ((ColumnListHolder)primaryKey).m().Add(QuoteColumnName(item));
        table.a(primaryKey);
      }

      List<string> identityColumns = null;
      foreach (var columnModel in createTableOperation.Columns)
      {
        var currentColumn = columnModel;
        var column = GetColumn(currentColumn);
        var isPkColumn = false;
        if (createTableOperation.PrimaryKey != null)
          isPkColumn = createTableOperation.PrimaryKey.Columns.Any(c => c == currentColumn.Name);

        // A column becomes identity only if it asks for it and passes CanUseIdentity. The column
        // builder receives the filtered flag, not the model's raw IsIdentity.
        var isIdentity = CanUseIdentity(isPkColumn, column.IsIdentity, column.Type);

        // Identity columns are counted only when migration option c() is false; when it is true,
        // any number of identity columns gets through the check below.
        if (isIdentity && !GetMigrationOptions().c())
        {
          if (identityColumns == null)
            identityColumns = new List<string>();
          identityColumns.Add(currentColumn.Name);
        }

        var columnBuilder = CreateColumn(column, isPkColumn, isIdentity, false, false);

        table.e().Add(columnBuilder);
      }

      // More than one collected identity column is an error. For example, identity columns Id and
      // Seq give the list text "Id", "Seq" in the message.
      if (identityColumns != null && identityColumns.Count > 1)
      {
        throw new InvalidOperationException(string.Format("The table {0} can have only one identity column. The list of identity columns: \"{1}\".", ((ObjectNameHolder)table).o(), string.Join("\", \"", identityColumns.ToArray())));
      }

      var createTable = GetOperationFactory().g();
      createTable.a(table);

      return createTable;
    }

    /// <summary>
    /// True only for a column that requests identity, is part of the primary key or has migration
    /// option b() enabled, and is Int16, Int32 or Int64. For example, an identity Guid key column
    /// returns false.
    /// </summary>
    private bool CanUseIdentity(bool isPkColumn, bool isIdentity, EdmPrimitiveTypeKind type)
    {
      return isIdentity && (isPkColumn || GetMigrationOptions().b()) && (type == EdmPrimitiveTypeKind.Int32 || type == EdmPrimitiveTypeKind.Int64 || type == EdmPrimitiveTypeKind.Int16);
    }

    protected virtual MigrationCommand GenerateDropTable(DropTableOperation dropTableOperation)
    {
      var dropTable = GetOperationFactory().h();

      var name = dropTableOperation.Name;
      ((TableReference)dropTable).f(QuoteAndRegisterName(name, dropTable));

      return dropTable;
    }

    /// <summary>
    /// Never produces SQL. A null result tells GenerateOperation to skip the operation, and that
    /// happens only in the three configured cases below; every other move throws
    /// NotSupportedException.
    /// </summary>
    protected virtual MigrationCommand GenerateMoveTable(MoveTableOperation moveTableOperation)
    {
      // With ConfigurationLocator.b().a() true, every move is ignored.
      if (ConfigurationLocator.b().a())
      {
        return null;
      }
      // With ConfigurationLocator.b().b() true, moves into schema MigrationHistoryNames.f and
      // moves of the table named by joining MigrationHistoryNames.g and h are ignored.
      if (ConfigurationLocator.b().b() && moveTableOperation.NewSchema == MigrationHistoryNames.f)
      {
        return null;
      }
      if (ConfigurationLocator.b().b() && moveTableOperation.Name == MigrationHistoryNames.g + MigrationHistoryNames.h)
      {
        return null;
      }
      throw new NotSupportedException("MoveTableOperation is not supported.");
    }

    /// <summary>
    /// Both names are quoted with QuoteTableName, so a schema-qualified name keeps or loses its
    /// schema according to SplitQualifiedName. Unlike QuoteAndRegisterName, no registration target
    /// is filled in.
    /// </summary>
    protected virtual MigrationCommand GenerateRenameTable(RenameTableOperation renameTableOperation)
    {
      var renameTable = GetOperationFactory().i();

      var table = renameTableOperation.Name;
      var newName = renameTableOperation.NewName;
      ((RenameTargetBase)renameTable).b(QuoteTableName(table));
      ((RenameTargetBase)renameTable).c(QuoteTableName(newName));

      return renameTable;
    }

    /// <summary>
    /// The column is built with forAddColumn set to true. This is the only path where
    /// GenerateDefaultValue may fall back to a type default, so non-null columns added to existing
    /// tables can get a value.
    /// </summary>
    protected virtual MigrationCommand GenerateAddColumn(AddColumnOperation addColumnOperation)
    {
      var alterTable = GetOperationFactory().c();

      var table = addColumnOperation.Table;
      ((ColumnTargetBase)alterTable).a(QuoteAndRegisterName(table, null));
      ((ColumnTargetBase)alterTable).b(CreateColumn(GetColumn(addColumnOperation), false, false, true, false));

      return alterTable;
    }

    /// <summary>
    /// The column is built with forAlterColumn set to true and forAddColumn false, so no type
    /// default is created for it.
    /// </summary>
    protected virtual MigrationCommand GenerateAlterColumn(AlterColumnOperation alterColumnOperation)
    {
      var alterTable = GetOperationFactory().d();

      var table = alterColumnOperation.Table;
      ((ColumnTargetBase)alterTable).a(QuoteAndRegisterName(table, null));
      ((ColumnTargetBase)alterTable).b(CreateColumn(GetColumn(alterColumnOperation), false, false, false, true));

      return alterTable;
    }

    /// <summary>
    /// The table name goes through QuoteAndRegisterName without a target; the column name is only
    /// quoted.
    /// </summary>
    protected virtual MigrationCommand GenerateDropColumn(DropColumnOperation dropColumnOperation)
    {
      var dropColumn = GetOperationFactory().e();

      var table = dropColumnOperation.Table;
      ((DropTargetBase)dropColumn).e(QuoteAndRegisterName(table, null));
      ((TableReference)dropColumn).f(QuoteColumnName(dropColumnOperation.Name));

      return dropColumn;
    }

    /// <summary>
    /// The table goes through QuoteTableName, while the old and new column names are quoted
    /// individually with QuoteColumnName.
    /// </summary>
    protected virtual MigrationCommand GenerateRenameColumn(RenameColumnOperation renameColumnOperation)
    {
      var renameColumn = GetOperationFactory().f();

      var table = renameColumnOperation.Table;
      renameColumn.a(QuoteTableName(table));
      ((RenameTargetBase)renameColumn).b(QuoteColumnName(renameColumnOperation.Name));
      ((RenameTargetBase)renameColumn).c(QuoteColumnName(renameColumnOperation.NewName));

      return renameColumn;
    }

    /// <summary>
    /// A null IsNullable is treated as nullable. The store type and flags are set before the
    /// default value because GenerateDefaultValue reads the builder's flag getters.
    /// </summary>
    protected virtual ColumnBuilder CreateColumn(ColumnModel columnModel, bool isPkColumn, bool isIdentity, bool forAddColumn, bool forAlterColumn)
    {
      var column = GetStatementFactory().e();

      ((ObjectNameHolder)column).h(QuoteColumnName(columnModel.Name));
      column.a(columnModel.IsNullable ?? true);
      column.b(columnModel.IsIdentity);
      column.d(columnModel.IsTimestamp);

      // GenerateStoreType receives the identity value filtered by CanUseIdentity, which can differ
      // from columnModel.IsIdentity.
      column.b(GenerateStoreType(columnModel, isPkColumn, isIdentity, columnModel.StoreType));

      column.c(GenerateDefaultValue(column, columnModel, isPkColumn, forAddColumn));

      column.c(false);

      return column;
    }

    /// <summary>
    /// Precedence is DefaultValueSql as given, then DefaultValue formatted by the type mapper, then
    /// a type default. The type default applies only when adding a column and none of the builder's
    /// b(), c(), d() or e() getters is true; otherwise the result is null.
    /// </summary>
    protected virtual string GenerateDefaultValue(ColumnBuilder column, ColumnModel columnModel, bool isPkColumn, bool forAddColumn)
    {
      // Raw SQL defaults are returned without quoting or conversion.
      if (columnModel.DefaultValueSql != null)
        return columnModel.DefaultValueSql;

      var type = Translate(columnModel.Type);
      var size = ResolveSize(columnModel);

      if (columnModel.DefaultValue != null)
        return GenerateDefaultValue(column, type, size, columnModel.DefaultValue);

      if (forAddColumn && !column.b() && !column.c() && !column.d() && !column.e())
        return GenerateTypeDefaultValue(column, type, size);

      return null;
    }

    /// <summary>
    /// Formatting is delegated entirely to the type mapper, using the kind from Translate and the
    /// size from ResolveSize.
    /// </summary>
    protected virtual string GenerateDefaultValue(ColumnBuilder column, PrimitiveTypeKind type, int size, object defaultValue)
    {
      return GetTypeMapper().a(defaultValue, type, size);
    }

    /// <summary>
    /// Gives a zero-like literal for each listed kind: 0 for all numeric kinds, an empty string,
    /// false, the minimum DateTime or DateTimeOffset, a zero TimeSpan or an empty Guid. Any other
    /// kind returns null, so no default is emitted.
    /// </summary>
    protected virtual string GenerateTypeDefaultValue(ColumnBuilder column, PrimitiveTypeKind type, int size)
    {
      switch (type)
      {
        case PrimitiveTypeKind.Byte:
        case PrimitiveTypeKind.Decimal:
        case PrimitiveTypeKind.Double:
        case PrimitiveTypeKind.Single:
        case PrimitiveTypeKind.SByte:
        case PrimitiveTypeKind.Int16:
        case PrimitiveTypeKind.Int32:
        case PrimitiveTypeKind.Int64:
          // All numeric kinds pass a boxed Int32 zero; the target kind and size go to the mapper
          // with it.
          return GetTypeMapper().a(0, type, size);
        case PrimitiveTypeKind.String:
          return GetTypeMapper().a(string.Empty, type, size);
        case PrimitiveTypeKind.Boolean:
          return GetTypeMapper().a(false, type, size);
        case PrimitiveTypeKind.DateTime:
          return GetTypeMapper().a(DateTime.MinValue, type, size);
        case PrimitiveTypeKind.DateTimeOffset:
          return GetTypeMapper().a(DateTimeOffset.MinValue, type, size);
        case PrimitiveTypeKind.Time:
          return GetTypeMapper().a(TimeSpan.Zero, type, size);
        case PrimitiveTypeKind.Guid:
          return GetTypeMapper().a(Guid.Empty, type, size);
      }

      return null;
    }

    /// <summary>
    /// The base size is 0 for every column; derived classes override this so defaults can be
    /// formatted with a real length.
    /// </summary>
    protected virtual int ResolveSize(ColumnModel columnModel)
    {
      return 0;
    }

    /// <summary>
    /// Store type resolution is delegated to the identifier rules service, with the column's
    /// TypeUsage and the filtered identity flag.
    /// </summary>
    protected virtual string GenerateStoreType(ColumnModel columnModel, bool isPkColumn, bool isIdentity, string storeType)
    {
      return GetIdentifierRules().b(columnModel.TypeUsage, isIdentity, storeType);
    }

    /// <summary>
    /// Maps an Entity Data Model kind to the local PrimitiveTypeKind whose underlying value is one
    /// higher. For example, a member with value 0 maps to the local member with value 1.
    /// </summary>
    protected static PrimitiveTypeKind Translate(EdmPrimitiveTypeKind type)
    {
      return (PrimitiveTypeKind)((int)type + 1);
    }

    /// <summary>
    /// Returns its argument unchanged; overloads for add and alter operations return the
    /// operation's Column.
    /// </summary>
    protected ColumnModel GetColumn(ColumnModel column)
    {
      return column;
    }

    protected ColumnModel GetColumn(AddColumnOperation addColumnOperation)
    {
      return addColumnOperation.Column;
    }

    protected ColumnModel GetColumn(AlterColumnOperation alterColumnOperation)
    {
      return alterColumnOperation.Column;
    }

    /// <summary>
    /// Converts the operation with d.a and passes the uniqueness flag separately to
    /// BuildCreateIndex.
    /// </summary>
    protected virtual MigrationCommand GenerateCreateIndex(CreateIndexOperation createIndexOperation)
    {
      var indexOperation = d.a(createIndexOperation);

      return BuildCreateIndex(indexOperation, createIndexOperation.IsUnique);
    }

    /// <summary>
    /// The index name comes from GetIndexName in create mode. The table reference is fully
    /// qualified only when migration option k() is true; otherwise only the object name part is
    /// kept.
    /// </summary>
    private CreateIndexCommand BuildCreateIndex(IndexOperation createIndex, bool isUnique)
    {
      var index = GetStatementFactory().h();

      ((ObjectNameHolder)index).h(GetIndexName(createIndex, false));

      if (GetMigrationOptions().k())
        ((SchemaNamedObject)index).g(QuoteTableName(createIndex.Table));
      else
      {
        string schema;
        string tableName;

        SplitQualifiedName(createIndex.Table, out schema, out tableName);

        ((SchemaNamedObject)index).g(QuoteColumnName(tableName));
      }

      index.e(isUnique);
      ((ColumnListHolder)index).b(createIndex.Columns.Select(c => QuoteColumnName(c)).ToList());

      var command = GetOperationFactory().o();
      command.a(index);

      return command;
    }

    /// <summary>
    /// Marks whether the index has a default name on the drop builder and, when the converted
    /// operation lists columns, passes them quoted with QuoteIdentifier.
    /// </summary>
    protected virtual MigrationCommand GenerateDropIndex(DropIndexOperation dropIndex)
    {
      var dropIndexOperation = d.a(dropIndex);

      var dropObject = BuildDropIndex(dropIndexOperation);
      ((DropTargetBase)dropObject).c(dropIndex.HasDefaultName);

      if (dropIndexOperation.Columns != null)
        dropObject.a(dropIndexOperation.Columns.Select(c => QuoteIdentifier(c)).ToList());

      return dropObject;
    }

    /// <summary>
    /// The table is registered on the drop statement itself, so the statement receives the split
    /// schema and object name, and the index name comes from GetIndexName in drop mode.
    /// </summary>
    private DropIndexBuilder BuildDropIndex(IndexOperation dropIndex)
    {
      var dropIndexStatement = GetOperationFactory().p();

      ((DropTargetBase)dropIndexStatement).e(QuoteAndRegisterName(dropIndex.Table, dropIndexStatement));
      ((TableReference)dropIndexStatement).f(GetIndexName(dropIndex, true));

      return dropIndexStatement;
    }

    private string GetIndexName(IndexOperation indexOperation, bool forDrop)
    {
      return GetIndexName(indexOperation.Name, indexOperation.Table, indexOperation.HasDefaultName, forDrop);
    }

    /// <summary>
    /// Builds the final index name in up to three stages: rewriting default names, re-qualifying
    /// with a quoted schema, and, for drops, borrowing the table's schema. Each stage works on the
    /// output of the one before it.
    /// </summary>
    private string GetIndexName(string name, string table, bool hasDefaultName, bool forDrop)
    {
      string indexSchemaQuoted;
      string indexObjectName;
      var indexName = QuoteQualifiedName(name, out indexSchemaQuoted, out indexObjectName);

      // Default names are rebuilt only under ConfigurationLocator.a().c(), and the object part
      // must start with DefaultNamePrefixes.d or "UX_".
      if (hasDefaultName && ConfigurationLocator.a().c())
      {
        string tableSchema;
        string tableObject;
        SplitQualifiedName(table, out tableSchema, out tableObject);
        if (indexObjectName.StartsWith(DefaultNamePrefixes.d) || indexObjectName.StartsWith("UX_"))
        {
          // Inserts an underscore and the table object name after the first two characters, then
          // truncates. For example, UX_Email on table Users becomes UX_Users_Email before the
          // length limit r() is applied.
          indexName = TruncateIdentifier(DefaultNamePrefixes.d, indexObjectName.Insert(2, "_" + tableObject), GetMigrationOptions().r());
          indexName = QuoteColumnName(indexName);
          // The schema from the index name wins; the table's schema is used only when the index
          // has none.
          if (!string.IsNullOrEmpty(indexSchemaQuoted))
            indexName = JoinNameParts(indexSchemaQuoted, indexName);
          else if (!string.IsNullOrEmpty(tableSchema))
            indexName = JoinNameParts(QuoteColumnName(tableSchema), indexName);
        }
        else
        {
          // A default-named index whose name fits neither prefix cannot be rebuilt, so generation
          // stops here.
          throw new InvalidOperationException("Unexpected default index name");
        }
      }

      // Re-splits the name built so far and re-quotes only the schema part; the object part is
      // kept as SplitQualifiedName returned it.
      if (ConfigurationLocator.a().a())
      {
        string schemaName;
        string objectName;
        SplitQualifiedName(indexName, out schemaName, out objectName);
        if (!string.IsNullOrEmpty(schemaName))
          indexName = JoinNameParts(QuoteColumnName(schemaName), objectName);
        else
          indexName = objectName;
      }

      // In drop mode with migration option l(), an unqualified index name gets the table's schema,
      // so the drop targets the index in the table's schema.
      if (forDrop && GetMigrationOptions().l())
      {
        string tableSchema;
        string tableObject;
        SplitQualifiedName(table, out tableSchema, out tableObject);
        if (!string.IsNullOrEmpty(tableSchema))
        {
          string indexSchema;
          string indexObject;
          SplitQualifiedName(indexName, out indexSchema, out indexObject);
          if (string.IsNullOrEmpty(indexSchema))
          {
            // If the current name ends with the parsed object part, that part is used as is;
            // otherwise it is quoted again before joining.
            if (indexName.EndsWith(indexObject))
              indexName = JoinNameParts(QuoteColumnName(tableSchema), indexObject);
            else
              indexName = JoinNameParts(QuoteColumnName(tableSchema), QuoteColumnName(indexObject));
          }
        }
      }

      return indexName;
    }

    /// <summary>
    /// The primary key builder gets the table through QuoteAndRegisterName with no target, the name
    /// from GetPrimaryKeyName, and each column quoted with QuoteColumnName.
    /// </summary>
    protected virtual MigrationCommand GenerateAddPrimaryKey(AddPrimaryKeyOperation addPrimaryKeyOperation)
    {
      var primaryKey = GetStatementFactory().f();

      ((SchemaNamedObject)primaryKey).g(QuoteAndRegisterName(addPrimaryKeyOperation.Table, null));
      ((ObjectNameHolder)primaryKey).h(GetPrimaryKeyName(d.a(addPrimaryKeyOperation)));
      ((ColumnListHolder)primaryKey).b(addPrimaryKeyOperation.Columns.Select(c => QuoteColumnName(c)).ToList());

      var alterObject = GetOperationFactory().k();
      alterObject.a(primaryKey);

      return alterObject;
    }

    /// <summary>
    /// The drop builder records whether the name is a default one, gets the key name, and has the
    /// table registered on itself.
    /// </summary>
    protected virtual MigrationCommand GenerateDropPrimaryKey(DropPrimaryKeyOperation dropPrimaryKeyOperation)
    {
      var dropPrimaryKey = d.a(dropPrimaryKeyOperation);

      var dropConstraint = GetOperationFactory().l();
      ((DropTargetBase)dropConstraint).c(dropPrimaryKey.HasDefaultName);
      ((TableReference)dropConstraint).f(GetPrimaryKeyName(dropPrimaryKey));
      ((DropTargetBase)dropConstraint).e(QuoteAndRegisterName(dropPrimaryKeyOperation.Table, dropConstraint));

      return dropConstraint;
    }

    /// <summary>
    /// For a default name on a qualified table, the schema prefix is removed when the setting
    /// allows it. The name is then truncated to length q() with prefix DefaultNamePrefixes.a and
    /// quoted.
    /// </summary>
    private string GetPrimaryKeyName(PrimaryKeyOperation primaryKey)
    {
      var name = primaryKey.Name;
      // For example, if table dbo.Users parses to schema dbo and the name is PK_dbo.Users, the
      // name becomes PK_Users.
      if (primaryKey.HasDefaultName && ConfigurationLocator.a().b() && primaryKey.Table.Contains('.') && name.Contains(primaryKey.Table))
        name = RemoveSchemaPrefix(primaryKey.Table, name);

      name = TruncateIdentifier(DefaultNamePrefixes.a, name, GetMigrationOptions().q());

      return QuoteColumnName(name);
    }

    /// <summary>
    /// The dependent columns are optional, while the principal columns are always read from the
    /// original operation. Migration option i() decides whether the principal table keeps its
    /// schema.
    /// </summary>
    protected virtual MigrationCommand GenerateAddForeignKey(AddForeignKeyOperation addForeignKeyOperation)
    {
      var foreignKey = d.a(addForeignKeyOperation);

      var foreignKeyBuilder = GetStatementFactory().g();
      ((SchemaNamedObject)foreignKeyBuilder).g(QuoteTableName(foreignKey.DependentTable));
      ((ObjectNameHolder)foreignKeyBuilder).h(GetForeignKeyName(foreignKey));

      if (foreignKey.DependentColumns != null)
        ((ColumnListHolder)foreignKeyBuilder).b(foreignKey.DependentColumns.Select(c => QuoteColumnName(c)).ToList());

      if (GetMigrationOptions().i())
        foreignKeyBuilder.a(QuoteTableName(foreignKey.PrincipalTable));
      else
      {
        string refSchema;
        string refTable;
        SplitQualifiedName(foreignKey.PrincipalTable, out refSchema, out refTable);
        foreignKeyBuilder.a(QuoteColumnName(refTable));
      }

      // The principal columns come from addForeignKeyOperation, not from the converted foreignKey
      // object.
      foreignKeyBuilder.a(addForeignKeyOperation.PrincipalColumns.Select(c => QuoteColumnName(c)).ToList());
      foreignKeyBuilder.b(GetForeignKeyAction(addForeignKeyOperation));

      var alterObject = GetOperationFactory().m();
      alterObject.a(foreignKeyBuilder);

      return alterObject;
    }

    /// <summary>
    /// Only two actions are produced: Cascade when CascadeDelete is set, otherwise NoAction.
    /// </summary>
    protected virtual CascadeAction GetForeignKeyAction(AddForeignKeyOperation addForeignKeyOperation)
    {
      if (addForeignKeyOperation.CascadeDelete)
      {
        return CascadeAction.Cascade;
      }
      return CascadeAction.NoAction;
    }

    /// <summary>
    /// The dependent table is registered on the drop builder itself. Dependent columns, when
    /// present, are quoted with QuoteIdentifier rather than QuoteColumnName.
    /// </summary>
    protected virtual MigrationCommand GenerateDropForeignKey(DropForeignKeyOperation dropForeignKeyOperation)
    {
      var foreignKey = d.a(dropForeignKeyOperation);

      var dropConstraint = GetOperationFactory().n();

      ((DropTargetBase)dropConstraint).c(foreignKey.HasDefaultName);
      ((DropTargetBase)dropConstraint).e(QuoteAndRegisterName(foreignKey.DependentTable, dropConstraint));
      ((TableReference)dropConstraint).f(GetForeignKeyName(foreignKey));
      if (foreignKey.DependentColumns != null)
        dropConstraint.a(foreignKey.DependentColumns.Select(c => QuoteIdentifier(c)).ToList());

      return dropConstraint;
    }

    /// <summary>
    /// Removes schema prefixes for both the dependent table and the principal table, under the same
    /// conditions as GetPrimaryKeyName. It then truncates to length q() with prefix
    /// DefaultNamePrefixes.b and quotes the result.
    /// </summary>
    private string GetForeignKeyName(ForeignKeyOperation foreignKey)
    {
      var name = foreignKey.Name;
      if (foreignKey.HasDefaultName && ConfigurationLocator.a().b())
      {
        if (foreignKey.DependentTable.Contains('.') && name.Contains(foreignKey.DependentTable))
          name = RemoveSchemaPrefix(foreignKey.DependentTable, name);
        if (!string.IsNullOrEmpty(foreignKey.PrincipalTable) && foreignKey.PrincipalTable.Contains('.') && name.Contains(foreignKey.PrincipalTable))
          name = RemoveSchemaPrefix(foreignKey.PrincipalTable, name);
      }

      name = TruncateIdentifier(DefaultNamePrefixes.b, name, GetMigrationOptions().q());

      return QuoteColumnName(name);
    }

    /// <summary>
    /// User SQL is passed through unchanged, together with its SuppressTransaction flag.
    /// </summary>
    protected virtual MigrationCommand GenerateSql(SqlOperation sqlOperation)
    {
      var sql = GetOperationFactory().z();

      sql.a(sqlOperation.Sql);
      sql.a(sqlOperation.SuppressTransaction);

      return sql;
    }

    private void DetectHistoryColumns()
    {
      var productVersion = typeof(HistoryOperation).Assembly.GetName().Version;

      SetIncludesTimestampColumn(productVersion < new Version(4, 4, 0, 0));
      SetIncludesContextKeyColumn(productVersion >= new Version(6, 0, 0, 0));
    }

    /// <summary>
    /// This and the following length getters return 0 in the base class, and that 0 is passed to
    /// the type mapper when history values are formatted; derived classes may override them.
    /// </summary>
    protected virtual int GetMigrationIdLength()
    {
      return 0;
    }

    protected virtual int GetTimestampLength()
    {
      return 0;
    }

    protected virtual int GetContextKeyLength()
    {
      return 0;
    }

    protected virtual int GetModelLength()
    {
      return 0;
    }

    protected virtual int GetProductVersionLength()
    {
      return 0;
    }

    protected virtual MigrationCommand GenerateInsertHistory(InsertHistoryOperation insertHistoryOperation)
    {
      // The initial capacity grows with the model text, since the model is usually the largest
      // value in the statement.
      var insert = new StringBuilder(300 + insertHistoryOperation.Model.Length * 2);

      // The timestamp and context key values are formatted only when their columns are included;
      // otherwise null is passed, and AppendInsertHistory does not write them.
      AppendInsertHistory(insert, QuoteHistoryTable(insertHistoryOperation.Table), GetTypeMapper().s(insertHistoryOperation.MigrationId, GetMigrationIdLength()), (!IncludesTimestampColumn() ? null : GetTypeMapper().p(GetMigrationTimestamp(insertHistoryOperation), GetTimestampLength())), (!IncludesContextKeyColumn() ? null : GetTypeMapper().s(GetContextKey(insertHistoryOperation), GetContextKeyLength())), GetTypeMapper().t(insertHistoryOperation.Model, GetModelLength()), GetTypeMapper().s(insertHistoryOperation.ProductVersion, GetProductVersionLength()), true, MigrationHistoryNames.j, MigrationHistoryNames.k, MigrationHistoryNames.l, MigrationHistoryNames.m, MigrationHistoryNames.n);

      var sql = GetOperationFactory().z();
      sql.a(insert.ToString());

      return sql;
    }

    /// <summary>
    /// Writes the column list and the VALUES list in the same order, checking the same inclusion
    /// flags, so the number of values always matches the number of columns. Items are separated by
    /// the text from ConfigurationLocator.f().f(). With includeColumnList false, only the VALUES
    /// part follows the table name.
    /// </summary>
    protected void AppendInsertHistory(StringBuilder sql, string tableName, string migrationIdValue, string timestampValue, string contextKeyValue, string modelValue, string productVersionValue, bool includeColumnList, string migrationIdColumn, string timestampColumn, string contextKeyColumn, string modelColumn, string productVersionColumn)
    {
      sql.Append("INSERT INTO ");
      sql.Append(tableName);

      if (includeColumnList)
      {
        sql.Append(" (");
        sql.Append(QuoteColumnName(migrationIdColumn));

        // The timestamp and context key columns appear only when DetectHistoryColumns enabled them
        // at construction.
        if (IncludesTimestampColumn())
        {
          sql.Append(ConfigurationLocator.f().f());
          sql.Append(QuoteColumnName(timestampColumn));
        }

        if (IncludesContextKeyColumn())
        {
          sql.Append(ConfigurationLocator.f().f());
          sql.Append(QuoteColumnName(contextKeyColumn));
        }

        sql.Append(ConfigurationLocator.f().f());
        sql.Append(QuoteColumnName(modelColumn));

        sql.Append(ConfigurationLocator.f().f());
        sql.Append(QuoteColumnName(productVersionColumn));
        sql.Append(")");
      }

      sql.Append(" VALUES (");
      sql.Append(migrationIdValue);

      if (IncludesTimestampColumn())
      {
        sql.Append(ConfigurationLocator.f().f());
        sql.Append(timestampValue);
      }

      if (IncludesContextKeyColumn())
      {
        sql.Append(ConfigurationLocator.f().f());
        sql.Append(contextKeyValue);
      }

      sql.Append(ConfigurationLocator.f().f());
      sql.Append(modelValue);

      sql.Append(ConfigurationLocator.f().f());
      sql.Append(productVersionValue);

      sql.Append(")");
    }

    /// <summary>
    /// The whole unsplit name is compared with MigrationHistoryNames.h. When it matches and both
    /// checks pass, MigrationHistoryNames.i is returned as is, without quoting.
    /// </summary>
    protected string QuoteHistoryTable(string tableName)
    {
      if (ConfigurationLocator.b().c() && MigrationHistoryNames.b() && tableName == MigrationHistoryNames.h)
        return MigrationHistoryNames.i;

      return QuoteTableName(tableName);
    }

    /// <summary>
    /// Reads the timestamp through reflection, so a missing property fails with
    /// InvalidOperationException. It then makes sure the result is at least GetTimestampIncrementMs
    /// after the last issued timestamp and records it as the new last timestamp.
    /// </summary>
    protected virtual DateTime GetMigrationTimestamp(InsertHistoryOperation insert)
    {
      var property = insert.GetType().GetProperty(MigrationHistoryNames.k);
      if (property == null)
      {
        throw new InvalidOperationException("InsertHistoryOperation has no '" + MigrationHistoryNames.k + "'.");
      }

      var timestamp = (DateTime)property.GetValue(insert, null);

      // Removes only the millisecond component, and only when a derived class turns this on.
      if (ShouldTruncateMilliseconds() && timestamp.Millisecond != 0)
        timestamp = timestamp.AddMilliseconds(-timestamp.Millisecond);

      // One millisecond is 10,000 ticks. With an increment of 10, a last value of 12:00:00.000 and
      // an incoming 12:00:00.004, the 4 ms gap is too small, so 12:00:00.010 is used; an incoming
      // time earlier than the last one is raised the same way.
      if (timestamp - GetLastTimestamp() < new TimeSpan(GetTimestampIncrementMs() * 10000L))
        timestamp = GetLastTimestamp().AddMilliseconds(GetTimestampIncrementMs());

      SetLastTimestamp(timestamp);
      return timestamp;
    }

    protected virtual bool ShouldTruncateMilliseconds()
    {
      return false;
    }

    /// <summary>
    /// Minimum gap, in milliseconds, between two timestamps issued by GetMigrationTimestamp.
    /// </summary>
    protected virtual int GetTimestampIncrementMs()
    {
      return 10;
    }

    /// <summary>
    /// Returns null here, so the value passed to the type mapper for the context key column is
    /// null.
    /// </summary>
    protected string GetContextKey(InsertHistoryOperation insert)
    {
      return null;
    }

    /// <summary>
    /// Builds a raw DELETE on the history table. The migration id condition is always present, and
    /// the context key condition is added only when that column is included; the text between
    /// column and value comes from ConfigurationLocator.f().g().
    /// </summary>
    protected virtual MigrationCommand GenerateDeleteHistory(DeleteHistoryOperation deleteHistoryOperation)
    {
      var migrationIdColumn = MigrationHistoryNames.j;
      var contextKeyColumn = MigrationHistoryNames.l;

      var sql = new StringBuilder(150);
      sql.Append("DELETE FROM ");
      sql.Append(QuoteHistoryTable(deleteHistoryOperation.Table));

      sql.Append(" WHERE ");
      sql.Append(QuoteColumnName(migrationIdColumn));
      sql.Append(ConfigurationLocator.f().g());
      sql.Append(GetTypeMapper().s(deleteHistoryOperation.MigrationId, GetMigrationIdLength()));

      if (IncludesContextKeyColumn())
      {
        sql.Append(" AND ");
        sql.Append(QuoteColumnName(contextKeyColumn));
        sql.Append(ConfigurationLocator.f().g());
        sql.Append(GetTypeMapper().s(GetContextKey(deleteHistoryOperation), GetContextKeyLength()));
      }

      var command = GetOperationFactory().z();
      command.a(sql.ToString());

      return command;
    }

    private string GetContextKey(DeleteHistoryOperation deleteHistoryOperation)
    {
      return null;
    }

    /// <summary>
    /// Splits and quotes the name without any history-table replacement and without filling in a
    /// target.
    /// </summary>
    protected string QuoteTableName(string name)
    {
      string schema;
      string objectName;

      return QuoteQualifiedName(name, out schema, out objectName);
    }

    /// <summary>
    /// The only entry point that replaces the history table name and, when a target is given,
    /// records the name parts on it.
    /// </summary>
    protected string QuoteAndRegisterName(string name, NameTarget target)
    {
      return QuoteName(name, target, true);
    }

    /// <summary>
    /// Joins the two parts first and then runs the result through the normal split and quote path.
    /// Because of this, a part that contains a dot can make the parse throw.
    /// </summary>
    protected string QuoteCombinedName(string schema, string objectName)
    {
      var combined = JoinNameParts(schema, objectName);
      return QuoteName(combined, null, false);
    }

    /// <summary>
    /// Splits the name, may swap the history table object name for MigrationHistoryNames.i, and
    /// quotes both parts. The target receives the quoted schema together with the schema and object
    /// name as they were before the final quoting.
    /// </summary>
    private string QuoteName(string name, NameTarget target, bool replaceHistoryTable)
    {
      string quotedSchema;
      string schema;
      string objectName;

      SplitQualifiedName(name, out schema, out objectName);

      if (replaceHistoryTable && ConfigurationLocator.b().c() && MigrationHistoryNames.b() && objectName == MigrationHistoryNames.h)
        objectName = MigrationHistoryNames.i;

      var path = QuoteNameParts(schema, objectName, out quotedSchema);

      // A null target only skips recording; the quoted path is returned either way.
      if (target != null)
      {
        target.a(quotedSchema);
        target.b(schema);
        target.c(objectName);
      }

      return path;
    }

    /// <summary>
    /// Split and quote without replacement; the caller receives the quoted schema and the object
    /// name as it was before quoting.
    /// </summary>
    private string QuoteQualifiedName(string name, out string quotedSchema, out string objectName)
    {
      string schema;

      SplitQualifiedName(name, out schema, out objectName);
      return QuoteNameParts(schema, objectName, out quotedSchema);
    }

    /// <summary>
    /// An empty schema yields a null quoted schema, so JoinNameParts returns only the quoted object
    /// name.
    /// </summary>
    private string QuoteNameParts(string schema, string objectName, out string quotedSchema)
    {
      if (!string.IsNullOrEmpty(schema))
        quotedSchema = QuoteColumnName(schema);
      else
        quotedSchema = null;

      return JoinNameParts(quotedSchema, QuoteColumnName(objectName));
    }

    /// <summary>
    /// An empty object name gives an empty string even when a schema is present; an empty schema
    /// gives just the object name; otherwise the result is schema.object.
    /// </summary>
    protected string JoinNameParts(string schema, string objectName)
    {
      if (string.IsNullOrEmpty(objectName))
        return string.Empty;

      if (string.IsNullOrEmpty(schema))
        return objectName;

      return schema + "." + objectName;
    }

    /// <summary>
    /// Applies the schema-dropping settings after parsing: every schema is dropped when
    /// ConfigurationLocator.b().a() is true, and schema MigrationHistoryNames.f is dropped when
    /// b().b() is true.
    /// </summary>
    protected void SplitQualifiedName(string name, out string schema, out string objectName)
    {
      ParseQualifiedName(name, out schema, out objectName);

      if (ConfigurationLocator.b().a() || (ConfigurationLocator.b().b() && schema == MigrationHistoryNames.f))
        schema = null;
    }

    /// <summary>
    /// Accepts at most one dot. Null or empty input comes back unchanged with no schema, and a name
    /// without a dot gets only a QuoteIdentifier pass.
    /// </summary>
    protected void ParseQualifiedName(string name, out string schema, out string objectName)
    {
      schema = null;
      objectName = name;

      if (string.IsNullOrEmpty(name))
        return;

      var firstDot = name.IndexOf('.');
      if (firstDot < 0)
      {
        objectName = QuoteIdentifier(name);
        return;
      }

      var lastDot = name.LastIndexOf('.');
      // Three-part names such as a.b.c are rejected.
      if (firstDot != lastDot)
      {
        throw new InvalidOperationException(string.Format("The multi-part identifier '{0}' could not be used. Use two-part identifier instead.", name));
      }

      // A leading or trailing dot, as in .Users or dbo., leaves an empty part and throws.
      if (firstDot == 0 || firstDot == name.Length - 1)
      {
        throw new InvalidOperationException(string.Format("Invalid multi-part identifier '{0}'.", name));
      }

      schema = QuoteIdentifier(name.Substring(0, firstDot));
      objectName = QuoteIdentifier(name.Substring(firstDot + 1, name.Length - firstDot - 1));
    }

    /// <summary>
    /// Parses the table's schema and removes every occurrence of that schema followed by a dot from
    /// the name.
    /// </summary>
    private string RemoveSchemaPrefix(string table, string name)
    {
      string schema;
      string objectName;
      ParseQualifiedName(table, out schema, out objectName);

      return name.Replace(schema + ".", string.Empty);
    }

    /// <summary>
    /// Names are shortened only when ConfigurationLocator.a().d() is true; otherwise they are
    /// returned at any length.
    /// </summary>
    protected string TruncateIdentifier(string prefix, string name, int maxLength)
    {
      if (ConfigurationLocator.a().d())
        return IdentifierTruncator.a(prefix, name, maxLength);

      return name;
    }

    /// <summary>
    /// Read by Generate and GetMigrationTimestamp; being internal, it can also be read and set from
    /// elsewhere in the assembly between runs.
    /// </summary>
    internal DateTime GetLastTimestamp()
    {
      return lastTimestamp;
    }

    internal void SetLastTimestamp(DateTime value)
    {
      lastTimestamp = value;
    }

    internal bool GetTimestampOverride()
    {
      return timestampOverride;
    }

    internal void SetTimestampOverride(bool value)
    {
      timestampOverride = value;
    }

    /// <summary>
    /// Fixed at construction; both the INSERT and DELETE history builders check it.
    /// </summary>
    protected bool IncludesTimestampColumn()
    {
      return includesTimestampColumn;
    }

    private void SetIncludesTimestampColumn(bool value)
    {
      includesTimestampColumn = value;
    }

    protected bool IncludesContextKeyColumn()
    {
      return includesContextKeyColumn;
    }

    private void SetIncludesContextKeyColumn(bool value)
    {
      includesContextKeyColumn = value;
    }

    /// <summary>
    /// Returns the live internal list, so derived classes can change the commands, for example in
    /// AfterGenerate.
    /// </summary>
    protected List<MigrationCommand> GetCommands()
    {
      return commands;
    }

    private void SetCommands(List<MigrationCommand> value)
    {
      commands = value;
    }

    protected ProviderContext GetProviderContext()
    {
      return providerContext;
    }

    private void SetProviderContext(ProviderContext value)
    {
      providerContext = value;
    }

    /// <summary>
    /// Null until the first Generate call, like the other service accessors, because
    /// InitializeServices is what fills them.
    /// </summary>
    protected TypeMapper GetTypeMapper()
    {
      return typeMapper;
    }

    private void SetTypeMapper(TypeMapper value)
    {
      typeMapper = value;
    }

    protected IdentifierRules GetIdentifierRules()
    {
      return identifierRules;
    }

    private void SetIdentifierRules(IdentifierRules value)
    {
      identifierRules = value;
    }

    protected MigrationOptions GetMigrationOptions()
    {
      return migrationOptions;
    }

    private void SetMigrationOptions(MigrationOptions value)
    {
      migrationOptions = value;
    }

    protected StatementFactory GetStatementFactory()
    {
      return statementFactory;
    }

    private void SetStatementFactory(StatementFactory value)
    {
      statementFactory = value;
    }

    protected OperationFactory GetOperationFactory()
    {
      return operationFactory;
    }

    private void SetOperationFactory(OperationFactory value)
    {
      operationFactory = value;
    }

    protected ScriptContext GetScriptContext()
    {
      return scriptContext;
    }

    private void SetScriptContext(ScriptContext value)
    {
      scriptContext = value;
    }

    protected object GetScriptTarget()
    {
      return scriptTarget;
    }

    private void SetScriptTarget(object value)
    {
      scriptTarget = value;
    }

    /// <summary>
    /// Delegates to the provider context passed to the constructor.
    /// </summary>
    protected string GetProviderName()
    {
      return GetProviderContext().x();
    }
  }

  #endregion
}
