/*
 * Builds the ordered list of DDL statement objects that create or remove the storage model's
 * tables, keys, indexes and schemas. It then either runs them as a script batch against the
 * connection or returns the script text. Provider subclasses supply the factories, options, name
 * quoting and several schema-level statements through the abstract members, which the constructor
 * pulls in once. Every builder step appends to the shared statements list, so the order of calls
 * is the order of the script. ProviderSettings decide whether foreign keys and their indexes are
 * made inline or separately, and which drop branch runs; generated identifiers are shortened and
 * deduplicated through a per-instance name dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Text;
using Devart.Common.Entity.Migrations;
using System.Globalization;

namespace Devart.Common.Entity
{
  internal abstract class DatabaseScriptGenerator
  {
    /// <summary>
    /// Maps each base identifier already handed out (after truncation) to the last numeric suffix
    /// used for it. It is shared by all names this instance generates, so table, key and index
    /// names collide in one namespace.
    /// </summary>
    private Dictionary<string, int> uniqueNames = new Dictionary<string, int>();

    protected abstract DbDataTable CreateDataTable();

    internal abstract bool HasSchemaSupport();

    /// <summary>
    /// Called by GetDeleteScript with the model's table sets and a flag telling whether there are
    /// none.
    /// </summary>
    protected abstract string BuildTableNameList(IEnumerable<EntitySet> entitySets, bool isEmpty);

    protected abstract string DropSchemasComment { get; }

    public abstract string DropSchemaObjectsComment { get; }

    /// <summary>
    /// Writes the provider's own statements for the AllSchemaObjects drop behaviour.
    /// </summary>
    protected abstract void WriteDropSchemaObjects(List<string> schemas);

    protected abstract string DropSchemaContentsComment { get; }

    private StoreItemCollection storeItems;

    /// <summary>
    /// Schemas in this list are removed from the create path's schema list before any schema
    /// statement is queued.
    /// </summary>
    protected abstract List<string> GetExcludedSchemas();

    /// <summary>
    /// Accumulates every statement in script order, comment statements included; the create and
    /// drop builders return this same list, not a copy.
    /// </summary>
    protected List<NamedValueActionBase> statements = new List<NamedValueActionBase>();

    private ProviderManifestBase2 providerManifest;

    private ProviderOptions options;

    private ProviderServicesBase tableFactory;

    private DbActionFactory statementFactory;

    private StatementFormatter formatter;

    /// <summary>
    /// Controls whether section and per-object comment statements are added; the public entry
    /// points set it before each build.
    /// </summary>
    private bool writeComments;

    /// <summary>
    /// Applied to commands only when it has a value; otherwise the provider's default command
    /// timeout stays.
    /// </summary>
    private int? commandTimeout;

    /// <summary>
    /// May be null: GetSchemaColumnValues then returns an empty list, while ExecuteReader and
    /// ExecuteScalar dereference it directly.
    /// </summary>
    private DbConnection connection;

    /// <summary>
    /// Quotes an identifier for the provider; columns, tables, schemas, keys and indexes all pass
    /// through it.
    /// </summary>
    protected abstract string QuoteName(string name);

    protected abstract string NormalizeName(string name);

    /// <summary>
    /// Only the store items and manifest are checked; connection and timeout may be null.
    /// InitializeFactories calls the abstract provider getters here, so subclass overrides run
    /// before the derived constructor body and must not depend on state that body sets.
    /// </summary>
    public DatabaseScriptGenerator(StoreItemCollection storeItemCollection, DbConnection connection, int? commandTimeout, ProviderManifestBase2 providerManifest) : base()
    {
      ArgumentGuard.RequireNotNull(storeItemCollection, "storeItemCollection");
      ArgumentGuard.RequireNotNull(providerManifest, "providerManifest");
      this.StoreItems = storeItemCollection;
      this.ProviderManifest = providerManifest;
      this.Connection = connection;
      this.CommandTimeout = commandTimeout;
      this.InitializeFactories();
    }

    /// <summary>
    /// Queues CREATE TABLE statements for every entity set. When foreign keys are created as
    /// separate statements, it then queues one foreign-key action per association set and optional
    /// indexes over their columns. Finally it removes those key actions again if only the indexes
    /// were wanted.
    /// </summary>
    private void CreateTables(List<EntitySet> entitySets)
    {
      if (entitySets.Count > 0)
      {
        if (this.WriteComments)
          this.AddSectionComment("Creating all tables");
        foreach (EntitySet entitySet in entitySets)
          this.CreateTable(entitySet);
      }
      // Separate ALTER-style foreign keys are emitted only when keys or their indexes are wanted
      // and the provider both supports them and creates them outside the table. Otherwise
      // CreateTable has already put them inline when the provider supports them.
      if (!(ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeys() || ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeyIndexes()) || !(this.Options.SupportsForeignKeys() && this.Options.CreateForeignKeysSeparately()))
        return;
      // Association sets are read here instead of being reused from CreateTable, because in this
      // branch CreateTable attached no keys.
      List<AssociationSet> associationSets = this.GetAssociationSets();
      if (associationSets.Count <= 0)
        return;
      if (this.WriteComments)
        this.AddSectionComment("Creating all foreign keys");
      foreach (AssociationSet associationSet in associationSets)
        this.CreateForeignKey(associationSet);
      // Indexes are derived from the foreign-key actions already in statements, so this must
      // follow the loop above.
      if (ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeyIndexes())
        this.CreateForeignKeyIndexes();
      // When keys are only needed to derive indexes (CreateForeignKeys off,
      // CreateForeignKeyIndexes on), the key actions are stripped after the indexes exist; the
      // index actions stay.
      if (ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeys())
        return;
      DatabaseScriptGenerator.ForeignKeyFilter filter = new DatabaseScriptGenerator.ForeignKeyFilter();
      // The snapshot is taken after the loop, so RemoveAll drops exactly the key actions present
      // at this point, including any a subclass queued earlier.
      filter.ForeignKeys = Enumerable.ToArray<ForeignKeyAction>(Enumerable.OfType<ForeignKeyAction>((IEnumerable) this.statements));
      this.statements.RemoveAll(new Predicate<NamedValueActionBase>(filter.IsListed));
    }

    protected abstract ProviderOptions GetProviderOptions();

    protected abstract ClauseBuilder GetSchemaDefaults();

    protected abstract ScriptBatchFactory GetScriptBatchFactory();

    protected abstract ProviderServicesBase GetTableFactory();

    protected abstract DbActionFactory GetStatementFactory();

    protected abstract StatementFormatter GetStatementFormatter();

    /// <summary>
    /// Builds one table definition with a column per property in declaration order, plus the
    /// primary key and, in inline mode, its foreign keys. It then queues the result as a single
    /// TableAction; index actions for inline keys follow the table statement.
    /// </summary>
    protected virtual void CreateTable(EntitySet entitySet)
    {
      SchemaFactory table = this.TableFactory.CreateTable();
      // SetTableNames fills schema and name on the table and returns the qualified name. That name
      // becomes the quoted name that TableMatcher later compares with foreign-key table names.
      table.SetQuotedName(this.SetTableNames(entitySet, (IQualifiedName) table));
      if (this.WriteComments)
      {
        CommentStatement comment = new CommentStatement();
        comment.SetText("-- Table " + table.GetQuotedName());
        this.statements.Add((NamedValueActionBase) comment);
      }
      TableAction tableAction = this.StatementFactory.CreateTableAction();
      tableAction.Table = table;
      // Allocated at the first effective identity column, and only when the provider forbids
      // several identity columns.
      List<string> identityColumns = (List<string>) null;
      IEnumerable<EdmProperty> keyProperties = EdmMetadataExtensions.GetKeyProperties(entitySet.ElementType);
      for (int index = 0; index < entitySet.ElementType.Properties.Count; ++index)
      {
        // A fresh matcher per property holds the property that HasSameName compares key members
        // against.
        DatabaseScriptGenerator.ColumnNameMatcher matcher = new DatabaseScriptGenerator.ColumnNameMatcher();
        matcher.Property = entitySet.ElementType.Properties[index];
        ActionDefinition column = this.TableFactory.CreateColumn();
        column.SetQuotedName(this.QuoteName(this.GetRawName(matcher.Property.Name)));
        column.IsNullable = matcher.Property.Nullable;
        StoreGeneratedPattern pattern = EdmMetadataExtensions.GetStoreGeneratedPattern(matcher.Property);
        // The Identity pattern sets IsIdentity; any other pattern except None marks the column
        // computed.
        if (pattern != StoreGeneratedPattern.None)
        {
          if (pattern == StoreGeneratedPattern.Identity)
            column.IsIdentity = true;
          else
            column.IsComputed = true;
        }
        PrimitiveTypeKind typeKind;
        // Only primitive-typed properties are handled; any other type stops generation with an
        // exception that carries no message.
        if (!EdmMetadataHelper.TryGetPrimitiveKind(matcher.Property.TypeUsage, out typeKind))
          throw new InvalidOperationException();
        bool isKey = Enumerable.Any<EdmProperty>(keyProperties, new Func<EdmProperty, bool>(matcher.HasSameName));
        // The effective identity flag is narrower than column.IsIdentity. It also needs a key
        // column (unless non-key identity is allowed) and an Int32 or Int64 type, and it feeds
        // both the duplicate check and the store type lookup.
        bool isIdentity = this.IsIdentityColumn(isKey, column.IsIdentity, typeKind);
        if (isIdentity && !this.Options.AllowMultipleIdentityColumns())
        {
          if (identityColumns == null)
            identityColumns = new List<string>();
          identityColumns.Add(matcher.Property.Name);
        }
        column.ServerType = this.GetColumnStoreType(matcher.Property, isIdentity);
        // Default text comes from metadata and may be quoted for strings; ConfigureColumn then
        // lets subclasses adjust the column after its type and default are set.
        column.DefaultValue = this.GetDefaultValue(column, matcher.Property, typeKind);
        this.ConfigureColumn(column, matcher.Property, typeKind);
        tableAction.Table.GetColumns().Add(column);
      }
      // The check runs after all columns are built, so the message lists every offending column.
      // Example: two Int64 key properties marked Identity on a provider without multiple-identity
      // support give a two-entry list and this exception naming both.
      if (identityColumns != null && identityColumns.Count > 1)
        throw new InvalidOperationException(string.Format("The table {0} can have only one identity column. The list of identity columns: \"{1}\".", table.GetQuotedName(), string.Join("\", \"", identityColumns.ToArray())));
      this.AssignPrimaryKey(tableAction.Table, entitySet);
      // Inline mode means keys or their indexes are wanted, the provider supports foreign keys,
      // and it does not create them separately. Within the wanted-and-supported case this is the
      // exact complement of the separate branch in CreateTables, so each key is emitted through
      // one route only.
      bool inlineForeignKeys = (ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeys() || ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeyIndexes()) && this.Options.SupportsForeignKeys() && !this.Options.CreateForeignKeysSeparately();
      if (inlineForeignKeys)
        this.AssignForeignKeys(tableAction.Table, entitySet);
      // The hook sees the complete table, inline foreign keys included, before it is queued.
      this.OnCreateTable(tableAction, entitySet);
      this.statements.Add((NamedValueActionBase) tableAction);
      if (!inlineForeignKeys)
        return;
      // Index actions are queued after the table action, so they follow the CREATE TABLE in the
      // script.
      if (ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeyIndexes())
        this.CreateForeignKeyIndexes(tableAction.Table);
      if (ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeys())
        return;
      // Keys attached only to drive index creation are cleared from the table definition here.
      // This happens after queuing, but before BuildCreateScript formats the statements.
      tableAction.Table.SetForeignKeys((List<ForeignKeyDefinition>) null);
    }

    protected virtual void OnCreateTable(TableAction tableAction, EntitySet entitySet)
    {
    }

    /// <summary>
    /// Quotes each property name in the order given; foreign-key columns and referenced columns are
    /// paired by this position.
    /// </summary>
    protected virtual List<string> GetQuotedColumnNames(IEnumerable<EdmProperty> properties)
    {
      List<string> names = new List<string>();
      foreach (EdmProperty property in properties)
        names.Add(this.QuoteName(this.GetRawName(property.Name)));
      return names;
    }

    /// <summary>
    /// The identity flag is passed to the manifest, so an identity column may map to a different
    /// store type; null is passed as the third argument.
    /// </summary>
    protected string GetColumnStoreType(EdmProperty property, bool isIdentity)
    {
      TypeUsage typeUsage = property.TypeUsage;
      return this.ProviderManifest.GetStoreTypeName(typeUsage, isIdentity, (string) null);
    }

    /// <summary>
    /// Example: an Int32 key marked Identity returns true. The same column typed Int16 returns
    /// false, and so does a non-key Int64 when AllowNonKeyIdentity is off.
    /// </summary>
    private bool IsIdentityColumn(bool isKey, bool isIdentity, PrimitiveTypeKind typeKind)
    {
      if (!isIdentity)
        return false;
      if (!isKey && !this.Options.AllowNonKeyIdentity())
        return false;
      if (typeKind != PrimitiveTypeKind.Int32)
        return typeKind == PrimitiveTypeKind.Int64;
      return true;
    }

    /// <summary>
    /// For string columns, a non-empty default is wrapped in single quotes unless it already starts
    /// or ends with one; a one-character value is always wrapped. Examples: abc becomes 'abc', 'abc
    /// and 'abc' stay as they are, and x becomes 'x'. Other types return the metadata text
    /// unchanged, null included.
    /// </summary>
    protected virtual string GetDefaultValue(ActionDefinition column, EdmProperty property, PrimitiveTypeKind typeKind)
    {
      string defaultValue = EdmMetadataExtensions.GetDefaultValueText((EdmMember) property);
      if (typeKind == PrimitiveTypeKind.String && !string.IsNullOrEmpty(defaultValue) && (defaultValue.Length == 1 || defaultValue[0] != '\'' && defaultValue[defaultValue.Length - 1] != '\''))
        return "'" + defaultValue + "'";
      return defaultValue;
    }

    protected virtual void ConfigureColumn(ActionDefinition column, EdmProperty property, PrimitiveTypeKind typeKind)
    {
    }

    /// <summary>
    /// BuildPrimaryKey returns null for a keyless entity set, so such a table receives a null
    /// primary key.
    /// </summary>
    protected virtual void AssignPrimaryKey(SchemaFactory table, EntitySet entitySet)
    {
      PrimaryKeyDefinition primaryKey = this.BuildPrimaryKey(entitySet);
      table.SetPrimaryKey(primaryKey);
    }

    /// <summary>
    /// Alternative to AssignPrimaryKey that queues a separate primary-key action; a keyless set
    /// adds nothing.
    /// </summary>
    protected virtual void CreatePrimaryKey(EntitySet entitySet)
    {
      PrimaryKeyDefinition primaryKey = this.BuildPrimaryKey(entitySet);
      if (primaryKey == null)
        return;
      PrimaryKeyAction action = this.StatementFactory.CreatePrimaryKeyAction();
      action.PrimaryKey = primaryKey;
      this.statements.Add((NamedValueActionBase) action);
    }

    /// <summary>
    /// The constraint name comes from the table name through GetForeignKeyName. It therefore takes
    /// PrimaryKeyPrefix and shares length limiting and deduplication with the other generated
    /// names; columns follow key-member order.
    /// </summary>
    private PrimaryKeyDefinition BuildPrimaryKey(EntitySet entitySet)
    {
      IEnumerable<EdmProperty> keyProperties = EdmMetadataExtensions.GetKeyProperties(entitySet.ElementType);
      if (Enumerable.Count<EdmProperty>(keyProperties) == 0)
        return (PrimaryKeyDefinition) null;
      PrimaryKeyDefinition primaryKey = this.TableFactory.CreatePrimaryKey();
      primaryKey.SetQuotedName(this.QuoteName(this.GetRawName(this.GetForeignKeyName(this.GetTableName(entitySet)))));
      primaryKey.SetTableName(this.GetQualifiedTableName(entitySet));
      primaryKey.SetColumns(this.GetQuotedColumnNames(keyProperties));
      return primaryKey;
    }

    /// <summary>
    /// Used by the separate-key branch of CreateTables: one action per association set, built by
    /// the same BuildForeignKey as inline keys.
    /// </summary>
    protected void CreateForeignKey(AssociationSet associationSet)
    {
      ReferentialConstraint constraint;
      AssociationSetEnd toEnd;
      AssociationSetEnd fromEnd;
      this.GetConstraintEnds(associationSet, out constraint, out toEnd, out fromEnd);
      ForeignKeyDefinition foreignKey = this.BuildForeignKey(constraint, toEnd.EntitySet, fromEnd.EntitySet);
      ForeignKeyAction action = this.StatementFactory.CreateForeignKeyAction();
      action.ForeignKey = foreignKey;
      this.statements.Add((NamedValueActionBase) action);
    }

    /// <summary>
    /// Attaches to this table every association whose dependent (ToRole) end is this entity set,
    /// comparing sets by reference. The key list is created on first use, so a table with no keys
    /// keeps a null list.
    /// </summary>
    protected void AssignForeignKeys(SchemaFactory table, EntitySet entitySet)
    {
      foreach (AssociationSet associationSet in this.GetAssociationSets())
      {
        ReferentialConstraint constraint;
        AssociationSetEnd toEnd;
        AssociationSetEnd fromEnd;
        this.GetConstraintEnds(associationSet, out constraint, out toEnd, out fromEnd);
        if (toEnd.EntitySet == entitySet)
        {
          ForeignKeyDefinition foreignKey = this.BuildForeignKey(constraint, toEnd.EntitySet, fromEnd.EntitySet);
          if (table.GetForeignKeys() == null)
            table.SetForeignKeys(new List<ForeignKeyDefinition>());
          table.GetForeignKeys().Add(foreignKey);
        }
      }
    }

    /// <summary>
    /// The dependent table and its ToProperties become the key's table and columns; the principal
    /// table and its FromProperties become the referenced side. Each call generates a name through
    /// GetForeignKeyConstraintName, which may record it in the unique-name dictionary.
    /// </summary>
    protected virtual ForeignKeyDefinition BuildForeignKey(ReferentialConstraint constraint, EntitySet table, EntitySet referencedTable)
    {
      ForeignKeyDefinition foreignKey = this.TableFactory.CreateForeignKey();
      foreignKey.SetName(this.GetForeignKeyConstraintName(constraint));
      foreignKey.SetQuotedName(this.QuoteName(foreignKey.GetName()));
      string quotedSchema;
      string schema;
      foreignKey.SetTableName(this.GetQualifiedTableNameParts(table, out quotedSchema, out schema));
      foreignKey.SetSchema(quotedSchema);
      foreignKey.SetRawSchema(schema);
      foreignKey.SetColumns(this.GetQuotedColumnNames((IEnumerable<EdmProperty>) constraint.ToProperties));
      // Depending on the provider option, the referenced table is schema-qualified or only the
      // quoted table name is used.
      if (this.Options.QualifyReferencedTable())
        foreignKey.SetReferencedTable(this.GetQualifiedTableName(referencedTable));
      else
        foreignKey.SetReferencedTable(this.QuoteName(this.GetTableName(referencedTable)));
      foreignKey.SetReferencedColumns(this.GetQuotedColumnNames((IEnumerable<EdmProperty>) constraint.FromProperties));
      // Without delete-rule support no delete action is set at all; the update action is always
      // set, to NoAction or None.
      if (this.Options.SupportsDeleteRule())
        foreignKey.SetDeleteAction(this.GetReferentialAction(constraint));
      if (this.Options.UseNoActionUpdateRule())
        foreignKey.SetUpdateAction(ReferentialActionKind.NoAction);
      else
        foreignKey.SetUpdateAction(ReferentialActionKind.None);
      return foreignKey;
    }

    /// <summary>
    /// Only a Cascade delete behavior on the principal (FromRole) end maps to Cascade; every other
    /// behavior becomes NoAction.
    /// </summary>
    protected virtual ReferentialActionKind GetReferentialAction(ReferentialConstraint constraint)
    {
      OperationAction deleteBehavior = constraint.FromRole.DeleteBehavior;
      if (deleteBehavior == OperationAction.Cascade)
        return ReferentialActionKind.Cascade;
      return ReferentialActionKind.NoAction;
    }

    /// <summary>
    /// Single throws unless the association has exactly one referential constraint and exactly one
    /// set end per role. Ends are matched by reference against the constraint's roles.
    /// </summary>
    private void GetConstraintEnds(AssociationSet associationSet, out ReferentialConstraint constraint, out AssociationSetEnd toEnd, out AssociationSetEnd fromEnd)
    {
      DatabaseScriptGenerator.ConstraintRoleMatcher matcher = new DatabaseScriptGenerator.ConstraintRoleMatcher();
      matcher.Constraint = Enumerable.Single<ReferentialConstraint>((IEnumerable<ReferentialConstraint>) associationSet.ElementType.ReferentialConstraints);
      toEnd = Enumerable.Single<AssociationSetEnd>(Enumerable.Where<AssociationSetEnd>((IEnumerable<AssociationSetEnd>) associationSet.AssociationSetEnds, new Func<AssociationSetEnd, bool>(matcher.MatchesToRole)));
      fromEnd = Enumerable.Single<AssociationSetEnd>(Enumerable.Where<AssociationSetEnd>((IEnumerable<AssociationSetEnd>) associationSet.AssociationSetEnds, new Func<AssociationSetEnd, bool>(matcher.MatchesFromRole)));
      constraint = matcher.Constraint;
    }

    /// <summary>
    /// Inline variant: uses the keys attached to the table; a null list means nothing is added.
    /// </summary>
    private void CreateForeignKeyIndexes(SchemaFactory table)
    {
      if (table.GetForeignKeys() == null)
        return;
      foreach (ForeignKeyDefinition foreignKey in table.GetForeignKeys())
        this.CreateForeignKeyIndex(foreignKey, table);
    }

    /// <summary>
    /// Separate variant: pairs each queued foreign-key action with the first queued table whose
    /// quoted name equals the key's table name. First throws when no such table action exists, so
    /// every table must already be queued.
    /// </summary>
    private void CreateForeignKeyIndexes()
    {
      ForeignKeyAction[] foreignKeyActions = Enumerable.ToArray<ForeignKeyAction>(Enumerable.OfType<ForeignKeyAction>((IEnumerable) this.statements));
      for (int index = 0; index < foreignKeyActions.Length; ++index)
      {
        DatabaseScriptGenerator.TableMatcher matcher = new DatabaseScriptGenerator.TableMatcher();
        matcher.ForeignKey = foreignKeyActions[index];
        SchemaFactory table = Enumerable.First<TableAction>(Enumerable.OfType<TableAction>((IEnumerable) this.statements), new Func<TableAction, bool>(matcher.MatchesTable)).Table;
        this.CreateForeignKeyIndex(matcher.ForeignKey.ForeignKey, table);
      }
    }

    /// <summary>
    /// Skips the index when any of the table's primary-key columns also appears among the key
    /// columns, or when ShouldCreateIndex declines. Example: key column OrderId on a table keyed by
    /// (OrderId, LineNo) gets no index.
    /// </summary>
    private void CreateForeignKeyIndex(ForeignKeyDefinition foreignKey, SchemaFactory table)
    {
      DatabaseScriptGenerator.ForeignKeyIndexMatcher matcher = new DatabaseScriptGenerator.ForeignKeyIndexMatcher();
      matcher.Key = foreignKey;
      if (table.GetPrimaryKey() != null && Enumerable.Any<string>((IEnumerable<string>) table.GetPrimaryKey().GetColumns(), new Func<string, bool>(matcher.ContainsColumn)) || !this.ShouldCreateIndex(matcher.Key, table))
        return;
      if (this.WriteComments)
      {
        CommentStatement comment = new CommentStatement();
        comment.SetText("-- Index for foreign key " + matcher.Key.GetQuotedName());
        this.statements.Add((NamedValueActionBase) comment);
      }
      IndexAction action = this.StatementFactory.CreateIndexAction();
      action.Index = this.BuildIndex(matcher.Key, table);
      this.statements.Add((NamedValueActionBase) action);
    }

    /// <summary>
    /// Builds a non-unique index named from the key's raw name plus the index prefix,
    /// length-limited. Its schema is the key's quoted schema; when that schema is null, JoinNames
    /// yields the bare name.
    /// </summary>
    protected virtual FunctionLoader BuildIndex(ForeignKeyDefinition foreignKey, SchemaFactory table)
    {
      FunctionLoader index = this.TableFactory.CreateIndex();
      index.IsUnique = false;
      string name = this.QuoteName(this.GetIndexName(foreignKey.GetName()));
      // Either option leaves the schema off the index name.
      if (this.Options.OmitIndexSchema() || ProviderSettings.Workarounds().IgnoreSchemaName())
        index.SetQuotedName(name);
      else
        index.SetQuotedName(this.JoinNames(foreignKey.GetSchema(), name));
      // Either the table's full quoted name is used, or the bare table name quoted on its own.
      if (this.Options.QualifyIndexTable())
        index.SetTableName(table.GetQuotedName());
      else
        index.SetTableName(this.QuoteName(table.GetName()));
      // The column list is copied, so the index does not share the key's list object.
      index.SetColumns(new List<string>((IEnumerable<string>) foreignKey.GetColumns()));
      return index;
    }

    /// <summary>
    /// Returning false suppresses both the index and its comment for that key.
    /// </summary>
    protected virtual bool ShouldCreateIndex(ForeignKeyDefinition foreignKey, SchemaFactory table)
    {
      return true;
    }

    protected StoreItemCollection StoreItems
    {
      get
      {
        return this.storeItems;
      }
      private set
      {
        this.storeItems = value;
      }
    }

    /// <summary>
    /// Options is assigned first, so the later factory getters can read it.
    /// </summary>
    private void InitializeFactories()
    {
      this.Options = this.GetProviderOptions();
      this.TableFactory = this.GetTableFactory();
      this.StatementFactory = this.GetStatementFactory();
      this.Formatter = this.GetStatementFormatter();
    }

    /// <summary>
    /// Passes the table sets and an is-empty flag to the provider's name-list builder; no
    /// statements are queued.
    /// </summary>
    internal string GetDeleteScript()
    {
      List<EntitySet> entitySets = this.GetEntitySets();
      bool isEmpty = entitySets.Count == 0;
      return this.BuildTableNameList((IEnumerable<EntitySet>) entitySets, isEmpty);
    }

    /// <summary>
    /// Executes the create statements without comment statements, using the stored connection and
    /// timeout.
    /// </summary>
    public void CreateDatabase()
    {
      this.WriteComments = false;
      this.BuildCreateScript().Execute(this.Connection, this.CommandTimeout);
    }

    /// <summary>
    /// Produces the same statements as CreateDatabase plus comment statements, and returns them as
    /// text without touching the database.
    /// </summary>
    public string GetCreateDatabaseScript()
    {
      this.WriteComments = true;
      return this.BuildCreateScript().Script;
    }

    /// <summary>
    /// Order: build the statements, format each one, give subclasses the final list, then hand it
    /// to the provider's batch factory.
    /// </summary>
    private ScriptBuilderBase BuildCreateScript()
    {
      List<NamedValueActionBase> createStatements = this.CreateCreateStatements();
      this.ApplyFormatter(createStatements);
      this.OnStatementsCreated(createStatements);
      return this.GetScriptBatchFactory().CreateBuilder(createStatements);
    }

    protected virtual void OnStatementsCreated(List<NamedValueActionBase> actions)
    {
    }

    /// <summary>
    /// Queues optional schema creation first, then tables and keys, between the begin and end
    /// hooks. Schemas are considered only for the Schema and Database behaviours; Database first
    /// calls RejectCreateDatabase, which throws unless overridden.
    /// </summary>
    private List<NamedValueActionBase> CreateCreateStatements()
    {
      this.OnBeginScript();
      List<EntitySet> entitySets = this.GetEntitySets();
      if (ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour == DeleteDatabaseBehaviour.Schema || ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour == DeleteDatabaseBehaviour.Database)
      {
        if (ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour == DeleteDatabaseBehaviour.Database)
          this.RejectCreateDatabase();
        // Provider-supplied extra schemas count even when the model has no tables.
        string[] extraSchemas = this.GetExtraSchemas();
        if (entitySets.Count > 0 || extraSchemas.Length != 0)
        {
          // Validated only when there is something to create.
          DatabaseScriptGenerator.ValidateSchemaBehaviour();
          List<string> schemas = this.GetSchemaNames(entitySets);
          // A model holding only the history table in one schema gets no schema statements from
          // the model itself.
          this.RemoveHistoryOnlySchema(schemas, entitySets, "CreateDatabase");
          // Extra schemas are appended without duplicates after the history-only check, so that
          // check cannot remove them.
          foreach (string extraSchema in extraSchemas)
          {
            if (!schemas.Contains(extraSchema))
              schemas.Add(extraSchema);
          }
          // Excluded schemas and the default placeholder are removed last, so GetSchemaNames'
          // fallback to DefaultSchemaName never reaches CreateSchemas on this path.
          this.RemoveExcludedSchemas(schemas);
          if (schemas.Contains(ClauseBuilder.DefaultSchemaName))
            schemas.Remove(ClauseBuilder.DefaultSchemaName);
          this.CreateSchemas(schemas);
        }
      }
      this.CreateTables(entitySets);
      this.OnEndScript();
      return this.statements;
    }

    /// <summary>
    /// Reads one string column from every row of a GetSchema collection. The connection is opened
    /// only when it was closed, and closed again in finally only in that case; a connection the
    /// caller opened stays open. Returns an empty list when there is no connection.
    /// </summary>
    protected List<string> GetSchemaColumnValues(string collectionName, string columnName)
    {
      List<string> values = new List<string>();
      if (this.Connection != null)
      {
        bool wasClosed = this.Connection.State == ConnectionState.Closed;
        if (wasClosed)
          this.Connection.Open();
        try
        {
          foreach (object row in this.Connection.GetSchema(collectionName).Rows)
          {
            string value = (string) ((DataRow) row)[columnName];
            values.Add(value);
          }
        }
        finally
        {
          if (wasClosed)
            this.Connection.Close();
        }
      }
      return values;
    }

    protected virtual void ProcessConnection(DbConnection connection, List<string> schemas)
    {
    }

    protected virtual void OnBeginScript()
    {
    }

    protected virtual void OnEndScript()
    {
    }

    /// <summary>
    /// Default: no extra schemas. Overrides add schemas that CreateCreateStatements queues even for
    /// an empty model.
    /// </summary>
    protected virtual string[] GetExtraSchemas()
    {
      return new string[0];
    }

    /// <summary>
    /// Default outcome for the Database behaviour on the create path; being virtual, a provider can
    /// replace the throw.
    /// </summary>
    protected virtual void RejectCreateDatabase()
    {
      throw new NotSupportedException("Create database is not supported.");
    }

    /// <summary>
    /// An empty list adds nothing, not even the comment. Otherwise it adds a section comment taken
    /// from DropSchemasComment, then one statement per schema through AddDropSchemaStatement.
    /// </summary>
    private void CreateSchemas(List<string> schemas)
    {
      if (schemas.Count == 0)
        return;
      if (this.WriteComments)
        this.AddSectionComment(this.DropSchemasComment);
      foreach (string schema in schemas)
        this.AddDropSchemaStatement(schema);
    }

    /// <summary>
    /// Queues the statement factory's CreateColumnAction with the quoted schema name as its schema.
    /// </summary>
    protected virtual void AddDropSchemaStatement(string schema)
    {
      FlagNameAction action = this.StatementFactory.CreateColumnAction();
      action.SetSchemaName(this.QuoteName(schema));
      this.statements.Add((NamedValueActionBase) action);
    }

    /// <summary>
    /// Drop counterpart of CreateDatabase: runs the statements without comments.
    /// </summary>
    internal virtual void ExecuteDropDatabase()
    {
      this.WriteComments = false;
      this.BuildDropScript().Execute(this.Connection, this.CommandTimeout);
    }

    /// <summary>
    /// Returns the drop script text with comment statements included.
    /// </summary>
    internal virtual string GetDropDatabaseScript()
    {
      this.WriteComments = true;
      return this.BuildDropScript().Script;
    }

    /// <summary>
    /// Unlike BuildCreateScript, no OnStatementsCreated hook runs here.
    /// </summary>
    private ScriptBuilderBase BuildDropScript()
    {
      List<NamedValueActionBase> dropStatements = this.CreateDropStatements();
      this.ApplyFormatter(dropStatements);
      return this.GetScriptBatchFactory().CreateBuilder(dropStatements);
    }

    /// <summary>
    /// Chooses the drop strategy from DeleteDatabaseBehaviour. ModelObjectsOnly drops model keys,
    /// tables and the history table; Database calls RejectDropDatabase; Schema empties each model
    /// schema; AllSchemaObjects delegates to the provider; any other value throws.
    /// </summary>
    private List<NamedValueActionBase> CreateDropStatements()
    {
      this.OnBeginScript();
      List<EntitySet> entitySets = this.GetEntitySets();
      bool isEmpty = entitySets.Count == 0;
      if (ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour == DeleteDatabaseBehaviour.ModelObjectsOnly)
      {
        // Key drops are queued before table drops, and only when keys are configured to be
        // created, the provider supports them and the model has associations. DropForeignKeys
        // still checks drop support.
        if (ProviderSettings.ScriptOptions().ForeignKeyOptions().CreateForeignKeys() && this.Options.SupportsForeignKeys() && this.GetAssociationSets().Count > 0)
          this.DropForeignKeys();
        if (!isEmpty)
        {
          if (this.WriteComments)
            this.AddSectionComment("Deleting all tables");
          this.DropTables(entitySets);
        }
        // Runs even for an empty model whenever history is enabled.
        this.DropHistoryTable();
      }
      else if (ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour == DeleteDatabaseBehaviour.Database)
      {
        this.RejectDropDatabase();
      }
      else
      {
        // Computed before the branch. Under Schema it may end up empty after the history-only and
        // default-schema removals; DropSchemaContents then adds only its comment.
        List<string> schemas = this.GetSchemaNames(entitySets);
        if (ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour == DeleteDatabaseBehaviour.Schema)
        {
          if (!isEmpty)
          {
            DatabaseScriptGenerator.ValidateSchemaBehaviour();
            this.RemoveHistoryOnlySchema(schemas, entitySets, "DeleteDatabase");
            if (schemas.Contains(ClauseBuilder.DefaultSchemaName))
              schemas.Remove(ClauseBuilder.DefaultSchemaName);
            this.DropSchemaContents(schemas);
            this.DropHistoryTable();
          }
        }
        else if (ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour == DeleteDatabaseBehaviour.AllSchemaObjects)
        {
          // Runs even for an empty model, when the list may hold only DefaultSchemaName; the
          // history table is dropped only when the model has tables.
          this.DropSchemaObjects(schemas);
          if (!isEmpty)
            this.DropHistoryTable();
        }
        else
          throw DatabaseScriptGenerator.CreateUnexpectedBehaviourException(ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour);
      }
      this.OnEndScript();
      return this.statements;
    }

    protected virtual void RejectDropDatabase()
    {
      throw new NotSupportedException("Drop database is not supported.");
    }

    /// <summary>
    /// Rejects IgnoreSchemaName combined with the Schema behaviour; it is called only inside the
    /// schema branches.
    /// </summary>
    private static void ValidateSchemaBehaviour()
    {
      if (ProviderSettings.Workarounds().IgnoreSchemaName() && ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour == DeleteDatabaseBehaviour.Schema)
        throw new NotSupportedException("IgnoreSchemaName and DeleteDatabaseBehaviour.Schema cannot be used simultaneously.");
    }

    protected virtual void DropTables(List<EntitySet> entitySets)
    {
      foreach (EntitySet entitySet in entitySets)
        this.DropTable(entitySet);
    }

    /// <summary>
    /// The drop action gets the same schema, name and alias parts and the same qualified name as
    /// the create path.
    /// </summary>
    protected virtual void DropTable(EntitySet entitySet)
    {
      ObjectNameAction action = this.StatementFactory.CreateDropTableAction();
      action.SetQualifiedName(this.SetTableNames(entitySet, (IQualifiedName) action));
      this.statements.Add((NamedValueActionBase) action);
    }

    /// <summary>
    /// Queues a flagged drop for the migration history table. Without schema workarounds or a
    /// custom history table the name is QuoteName(DefaultSchema) + "." +
    /// QuoteName(MigrationHistoryTable); with a custom history table, the schema and
    /// MigrationHistoryPrefix are used unquoted.
    /// </summary>
    private void DropHistoryTable()
    {
      // Nothing is queued when migration history is disabled.
      if (!MigrationDefaults.IsHistoryEnabled)
        return;
      ObjectNameAction action = this.StatementFactory.CreateDropTableAction();
      action.SetFlag(true);
      StringBuilder name = new StringBuilder(32);
      // Either workaround leaves the history table name unqualified.
      if (!ProviderSettings.Workarounds().IgnoreDboSchemaName() && !ProviderSettings.Workarounds().IgnoreSchemaName())
      {
        string schema = ProviderSettings.CodeFirstOptions.UseCustomHistoryTable() ? MigrationDefaults.DefaultSchema : this.QuoteName(MigrationDefaults.DefaultSchema);
        name.Append(schema);
        name.Append(".");
      }
      string table = ProviderSettings.CodeFirstOptions.UseCustomHistoryTable() ? MigrationDefaults.MigrationHistoryPrefix : this.QuoteName(MigrationDefaults.MigrationHistoryTable);
      name.Append(table);
      action.SetQualifiedName(name.ToString());
      this.statements.Add((NamedValueActionBase) action);
    }

    /// <summary>
    /// Adds the section comment first, then lets the provider write its statements for the given
    /// schemas.
    /// </summary>
    protected virtual void DropSchemaObjects(List<string> schemas)
    {
      if (this.WriteComments)
        this.AddSectionComment(this.DropSchemaObjectsComment);
      this.WriteDropSchemaObjects(schemas);
    }

    protected virtual void DropSchemaContents(List<string> schemas)
    {
      if (this.WriteComments)
        this.AddSectionComment(this.DropSchemaContentsComment);
      this.DropEachSchemaContent(schemas);
    }

    protected virtual void DropEachSchemaContent(List<string> schemas)
    {
      foreach (string schema in schemas)
        this.DropSchemaContent(schema);
    }

    /// <summary>
    /// Queues the factory's CreateCommentAction carrying the quoted schema name.
    /// </summary>
    private void DropSchemaContent(string schema)
    {
      CommentAction action = this.StatementFactory.CreateCommentAction();
      action.SetSchemaName(this.QuoteName(schema));
      this.statements.Add((NamedValueActionBase) action);
    }

    /// <summary>
    /// Does nothing, not even a comment, when the provider cannot drop foreign keys.
    /// </summary>
    protected virtual void DropForeignKeys()
    {
      if (!this.Options.SupportsDropForeignKey())
        return;
      if (this.WriteComments)
        this.AddSectionComment("Deleting all foreign keys");
      foreach (AssociationSet associationSet in this.GetAssociationSets())
        this.AddDropForeignKey(associationSet);
    }

    /// <summary>
    /// Names the constraint through GetForeignKeyConstraintName, as BuildForeignKey does, and
    /// targets the dependent (ToRole) table qualified by its quoted schema.
    /// </summary>
    protected virtual void AddDropForeignKey(AssociationSet associationSet)
    {
      DatabaseScriptGenerator.DropConstraintMatcher matcher = new DatabaseScriptGenerator.DropConstraintMatcher();
      matcher.Constraint = Enumerable.Single<ReferentialConstraint>((IEnumerable<ReferentialConstraint>) associationSet.ElementType.ReferentialConstraints);
      EntitySet entitySet = Enumerable.Single<AssociationSetEnd>(Enumerable.Where<AssociationSetEnd>((IEnumerable<AssociationSetEnd>) associationSet.AssociationSetEnds, new Func<AssociationSetEnd, bool>(matcher.MatchesToRole))).EntitySet;
      string schema = this.GetRawName(this.GetSchemaName(entitySet));
      string table = this.GetRawName(this.GetTableName(entitySet));
      ObjectListAction action = this.StatementFactory.CreateAlterAction();
      action.SetQualifiedName(this.QuoteName(this.GetForeignKeyConstraintName(matcher.Constraint)));
      action.SetTableName(this.GetQualifiedName(schema, table));
      this.statements.Add((NamedValueActionBase) action);
    }

    protected virtual void OnBeforeDrop()
    {
    }

    protected virtual void OnAfterDrop()
    {
    }

    /// <summary>
    /// Throws for any behaviour other than Database or Schema. It clears the list only when history
    /// is enabled, the model has exactly one table set, that set is the history table, and exactly
    /// one schema was found.
    /// </summary>
    private void RemoveHistoryOnlySchema(List<string> schemas, List<EntitySet> entitySets, string operation)
    {
      if (ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour != DeleteDatabaseBehaviour.Database && ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour != DeleteDatabaseBehaviour.Schema)
        throw DatabaseScriptGenerator.CreateUnexpectedBehaviourException(ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour);
      if (!MigrationDefaults.IsHistoryEnabled || entitySets.Count != 1)
        return;
      EntitySet entitySet = entitySets[0];
      bool isHistoryTable = this.IsHistoryTable(entitySet);
      if (schemas.Count != 1 || !isHistoryTable)
        return;
      schemas.Clear();
    }

    /// <summary>
    /// Matches by table name: the standard history name, or the custom prefix when a custom table
    /// is configured. It also matches the element type HistoryRow in namespace
    /// CodeFirstDatabaseSchema, and returns false whenever history is disabled.
    /// </summary>
    protected bool IsHistoryTable(EntitySet entitySet)
    {
      bool isHistoryTable;
      if (!MigrationDefaults.IsHistoryEnabled)
      {
        isHistoryTable = false;
      }
      else
      {
        string tableName = this.GetTableName(entitySet);
        isHistoryTable = tableName == MigrationDefaults.MigrationHistoryTable || (ProviderSettings.CodeFirstOptions.UseCustomHistoryTable() && tableName == MigrationDefaults.MigrationHistoryPrefix);
        if (!isHistoryTable)
        {
          EntityType elementType = entitySet.ElementType;
          isHistoryTable = ((EdmType) elementType).NamespaceName == "CodeFirstDatabaseSchema" && ((EdmType) elementType).Name == "HistoryRow";
        }
      }
      return isHistoryTable;
    }

    /// <summary>
    /// List.Remove deletes only the first occurrence, which suffices because the create path's list
    /// holds no duplicates.
    /// </summary>
    private void RemoveExcludedSchemas(List<string> schemas)
    {
      if (schemas.Count <= 0)
        return;
      foreach (string schema in this.GetExcludedSchemas())
      {
        if (schemas.Contains(schema))
          schemas.Remove(schema);
      }
    }

    /// <summary>
    /// The order of these table sets is the order of the CREATE and DROP TABLE statements.
    /// </summary>
    protected List<EntitySet> GetEntitySets()
    {
      return EdmMetadataExtensions.GetTableSets((ItemCollection) this.StoreItems);
    }

    protected string GetSchemaName(EntitySet entitySet)
    {
      return EdmMetadataExtensions.GetSchemaName(entitySet);
    }

    protected string GetTableName(EntitySet entitySet)
    {
      return EdmMetadataExtensions.GetTableName(entitySet);
    }

    protected List<AssociationSet> GetAssociationSets()
    {
      return EdmMetadataExtensions.GetAssociationSets((ItemCollection) this.StoreItems);
    }

    /// <summary>
    /// Produces a blank line, a dashed rule, the text after "-- " and another rule, all in one
    /// comment statement.
    /// </summary>
    private void AddSectionComment(string text)
    {
      StringBuilder builder = new StringBuilder(250);
      builder.AppendLine();
      builder.AppendLine("-- ------------------------------------------------------------------------------");
      builder.Append("-- ");
      builder.AppendLine(text);
      builder.AppendLine("-- ------------------------------------------------------------------------------");
      CommentStatement comment = new CommentStatement();
      comment.SetText(builder.ToString());
      this.statements.Add((NamedValueActionBase) comment);
    }

    private static Exception CreateUnexpectedBehaviourException(DeleteDatabaseBehaviour behaviour)
    {
      return new InvalidOperationException(string.Format("Unexpected DeleteDatabaseBehaviour value {0}.", behaviour));
    }

    /// <summary>
    /// When this method opens the connection, CommandBehavior.CloseConnection makes closing the
    /// returned reader close it too. If command creation or execution throws, the connection is
    /// closed here instead; a connection that was already open is left open.
    /// </summary>
    protected DbDataReader ExecuteReader(string commandText)
    {
      CommandBehavior behavior = CommandBehavior.Default;
      if (this.Connection.State != ConnectionState.Open)
      {
        this.Connection.Open();
        behavior = CommandBehavior.CloseConnection;
      }
      try
      {
        DbCommand command = this.Connection.CreateCommand();
        if (this.CommandTimeout.HasValue)
          command.CommandTimeout = this.CommandTimeout.Value;
        command.CommandText = commandText;
        return command.ExecuteReader(behavior);
      }
      catch
      {
        if (behavior == CommandBehavior.CloseConnection)
          this.Connection.Close();
        throw;
      }
    }

    /// <summary>
    /// Opens the connection only if needed, and closes it in finally only in that case, after the
    /// scalar has been read.
    /// </summary>
    protected object ExecuteScalar(string commandText)
    {
      bool opened = false;
      if (this.Connection.State != ConnectionState.Open)
      {
        this.Connection.Open();
        opened = true;
      }
      try
      {
        DbCommand command = this.Connection.CreateCommand();
        if (this.CommandTimeout.HasValue)
          command.CommandTimeout = this.CommandTimeout.Value;
        command.CommandText = commandText;
        return command.ExecuteScalar();
      }
      finally
      {
        if (opened)
          this.Connection.Close();
      }
    }

    /// <summary>
    /// A zero or negative maxLength means no limit; a name that fits is returned as is. Otherwise
    /// the result is the prefix plus the name's hash. Example: a long name hashing to -1234 gives
    /// prefix + "N1234", and one hashing to 987 gives prefix + "987".
    /// </summary>
    internal static string LimitLength(string prefix, string name, int maxLength)
    {
      if (maxLength <= 0)
        maxLength = int.MaxValue;
      if (name.Length <= maxLength)
        return name;
      int hash = DatabaseScriptGenerator.GetNameHash(name);
      if (hash >= 0)
        return prefix + hash.ToString((IFormatProvider) CultureInfo.InvariantCulture);
      return prefix + "N" + Math.Abs(hash).ToString((IFormatProvider) CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns the name unchanged; names pass through it before quoting.
    /// </summary>
    protected string GetRawName(string name)
    {
      return name;
    }

    protected string GetQualifiedName(string schema, string name)
    {
      string quotedSchema;
      return this.GetQualifiedNameWithSchema(schema, name, out quotedSchema);
    }

    /// <summary>
    /// quotedSchema is null when the schema is empty or the provider does not use schema names, and
    /// the result is then just the quoted name. Otherwise the result is QuoteName(schema) + "." +
    /// QuoteName(name).
    /// </summary>
    protected string GetQualifiedNameWithSchema(string schema, string name, out string quotedSchema)
    {
      quotedSchema = string.IsNullOrEmpty(schema) || !this.Options.UseSchemaName() ? (string) null : this.QuoteName(schema);
      return this.JoinNames(quotedSchema, this.QuoteName(name));
    }

    /// <summary>
    /// An empty name yields an empty string even when a schema is given; an empty schema yields the
    /// name alone.
    /// </summary>
    protected string JoinNames(string schema, string name)
    {
      if (string.IsNullOrEmpty(name))
        return string.Empty;
      if (string.IsNullOrEmpty(schema))
        return name;
      return schema + "." + name;
    }

    protected string GetQualifiedTableName(EntitySet entitySet)
    {
      string quotedSchema;
      string schema;
      string table;
      return this.GetQualifiedTableNameParts(entitySet, out quotedSchema, out schema, out table);
    }

    /// <summary>
    /// Also returns the quoted and raw schema; BuildForeignKey stores both on the key.
    /// </summary>
    protected string GetQualifiedTableNameParts(EntitySet entitySet, out string quotedSchema, out string schema)
    {
      string table;
      return this.GetQualifiedTableNameParts(entitySet, out quotedSchema, out schema, out table);
    }

    /// <summary>
    /// Fills the target with the quoted schema and the table name in the schema slot and in both
    /// the name and alias slots. Callers rely on that order.
    /// </summary>
    protected string SetTableNames(EntitySet entitySet, IQualifiedName target)
    {
      string quotedSchema;
      string schema;
      string table;
      string qualifiedName = this.GetQualifiedTableNameParts(entitySet, out quotedSchema, out schema, out table);
      target.SetSchema(quotedSchema);
      target.SetName(table);
      target.SetAlias(table);
      return qualifiedName;
    }

    /// <summary>
    /// Takes the raw schema from metadata, passes the table name through GetTargetTableName, then
    /// qualifies the pair.
    /// </summary>
    private string GetQualifiedTableNameParts(EntitySet entitySet, out string quotedSchema, out string schema, out string table)
    {
      schema = this.GetRawName(this.GetSchemaName(entitySet));
      table = this.GetTargetTableName(this.GetTableName(entitySet));
      return this.GetQualifiedNameWithSchema(schema, table, out quotedSchema);
    }

    /// <summary>
    /// With a custom history table configured and history enabled, the standard history table name
    /// maps to MigrationHistoryPrefix; every other name passes through GetRawName.
    /// </summary>
    protected virtual string GetTargetTableName(string tableName)
    {
      if (ProviderSettings.CodeFirstOptions.UseCustomHistoryTable() && MigrationDefaults.IsHistoryEnabled && tableName == MigrationDefaults.MigrationHistoryTable)
        return MigrationDefaults.MigrationHistoryPrefix;
      return this.GetRawName(tableName);
    }

    /// <summary>
    /// Records the table name in the unique-name dictionary under the table length limit. The
    /// returned name is discarded, so the call only affects later name collisions.
    /// </summary>
    protected void ValidateTableName(EntitySet entitySet)
    {
      this.GetUniqueName(this.GetTableName(entitySet), this.Options.MaxTableNameLength());
    }

    /// <summary>
    /// Prefixes the name with PrimaryKeyPrefix. The length is limited only when the provider sets a
    /// positive maximum, and GetLimitedIdentifier may then hash or suffix the result.
    /// </summary>
    protected string GetForeignKeyName(string tableName)
    {
      string name = ObjectNameAffixes.PrimaryKeyPrefix + tableName;
      if (this.Options.MaxForeignKeyNameLength() <= 0)
        return name;
      return this.GetLimitedIdentifier(ObjectNameAffixes.PrimaryKeyPrefix, name, this.Options.MaxForeignKeyNameLength());
    }

    /// <summary>
    /// Same scheme as GetForeignKeyName, with IndexPrefix and the index length limit.
    /// </summary>
    protected string GetIndexName(string name)
    {
      string indexName = ObjectNameAffixes.IndexPrefix + name;
      if (this.Options.MaxIndexNameLength() <= 0)
        return indexName;
      return this.GetLimitedIdentifier(ObjectNameAffixes.IndexPrefix, indexName, this.Options.MaxIndexNameLength());
    }

    /// <summary>
    /// Adds ForeignKeyPrefix unless the upper-cased type name already starts with it or ends with
    /// ForeignKeySuffix. With a positive length limit the name goes through GetLimitedIdentifier.
    /// Otherwise it is still deduplicated without truncation, so repeated type names get numeric
    /// suffixes.
    /// </summary>
    protected virtual string GetForeignKeyConstraintName(ReferentialConstraint constraint)
    {
      string typeName = this.GetFromRoleTypeName(constraint);
      string prefix = string.Empty;
      string upperName = typeName.ToUpper();
      if (!upperName.StartsWith(ObjectNameAffixes.ForeignKeyPrefix) && !upperName.EndsWith(ObjectNameAffixes.ForeignKeySuffix))
        prefix = ObjectNameAffixes.ForeignKeyPrefix;
      string name = prefix + typeName;
      if (this.Options.MaxForeignKeyNameLength() > 0)
        return this.GetLimitedIdentifier(ObjectNameAffixes.ForeignKeyPrefix, name, this.Options.MaxForeignKeyNameLength());
      return this.GetUniqueName(name, this.Options.MaxForeignKeyNameLength());
    }

    /// <summary>
    /// Uses the name of the type declaring the principal role, falling back to the constraint's
    /// string form when there is none.
    /// </summary>
    protected virtual string GetFromRoleTypeName(ReferentialConstraint constraint)
    {
      if (constraint.FromRole.DeclaringType != null)
        return constraint.FromRole.DeclaringType.Name;
      return constraint.ToString();
    }

    /// <summary>
    /// With SkipSchemaCheck on, a long name is replaced by a hash and nothing is recorded.
    /// Otherwise names are truncated and deduplicated through this instance's dictionary.
    /// </summary>
    protected string GetLimitedIdentifier(string prefix, string name, int maxLength)
    {
      if (ProviderSettings.CodeFirstOptions.GetSkipSchemaCheck())
        return DatabaseScriptGenerator.LimitLength(prefix, name, maxLength);
      return this.GetUniqueName(name, maxLength);
    }

    private string GetUniqueName(string name, int maxLength)
    {
      return DatabaseScriptGenerator.GetUniqueName(name, maxLength, this.uniqueNames);
    }

    /// <summary>
    /// Truncates to maxLength, which is unlimited when zero or negative. A first use is stored with
    /// count 0 and returned as is; on a repeat the count goes up and is appended after trimming the
    /// base so base plus digits fit. Example: maxLength 8 and FK_Order seen twice gives FK_Orde1,
    /// then FK_Orde2. Only base names are stored as keys, and a count of a million or more returns
    /// the truncated name.
    /// </summary>
    internal static string GetUniqueName(string name, int maxLength, Dictionary<string, int> usedNames)
    {
      if (maxLength <= 0)
        maxLength = int.MaxValue;
      if (name.Length > maxLength)
        name = name.Substring(0, maxLength);
      if (!Enumerable.Contains<string>((IEnumerable<string>) usedNames.Keys, name))
      {
        usedNames.Add(name, 0);
        return name;
      }
      // Indexing the dictionary both reads and writes back the count stored for this base.
      int counter = usedNames[name] = usedNames[name] + 1;
      for (int digits = 1; digits < 7; ++digits)
      {
        // digits becomes the smallest width, at most six, whose power of ten exceeds the count.
        if ((double) counter < Math.Pow(10.0, (double) digits))
        {
          int length = maxLength - digits;
          // A short base is not padded; the counter is simply appended.
          if (name.Length < length)
            length = name.Length;
          return name.Substring(0, length) + counter.ToString();
        }
      }
      return name;
    }

    /// <summary>
    /// Returns the distinct non-empty schema names of the given sets, or an empty list under
    /// IgnoreSchemaName. In either case a single DefaultSchemaName entry is added when nothing
    /// remains, so the result is never empty.
    /// </summary>
    protected List<string> GetSchemaNames(List<EntitySet> entitySetCollection)
    {
      if (entitySetCollection == null)
        throw new ArgumentNullException("entitySetCollection");
      List<string> schemas;
      if (ProviderSettings.Workarounds().IgnoreSchemaName())
        schemas = new List<string>();
      else
        schemas = Enumerable.ToList<string>(Enumerable.Distinct<string>(Enumerable.Where<string>(Enumerable.Select<EntitySet, string>((IEnumerable<EntitySet>) entitySetCollection, new Func<EntitySet, string>(this.GetEntitySetSchemaName)), DatabaseScriptGenerator.NonEmptyStringFilter.Predicate ?? (DatabaseScriptGenerator.NonEmptyStringFilter.Predicate = new Func<string, bool>(DatabaseScriptGenerator.NonEmptyStringFilter.Instance.IsNotEmpty)))));
      // The predicate delegate above is created on first use and cached in a static field.
      if (schemas.Count == 0)
        schemas.Add(ClauseBuilder.DefaultSchemaName);
      return schemas;
    }

    /// <summary>
    /// Formatting is optional; with no formatter the actions are left as built.
    /// </summary>
    private void ApplyFormatter(List<NamedValueActionBase> actions)
    {
      if (this.Formatter == null)
        return;
      foreach (NamedValueActionBase action in actions)
        action.Format(this.Formatter);
    }

    /// <summary>
    /// Wraps string.GetHashCode, so the value follows the runtime's string hashing.
    /// </summary>
    private static int GetNameHash(string name)
    {
      return name.GetHashCode();
    }

    protected ProviderManifestBase2 ProviderManifest
    {
      get
      {
        return this.providerManifest;
      }
      private set
      {
        this.providerManifest = value;
      }
    }

    /// <summary>
    /// Assigned first in InitializeFactories from GetProviderOptions.
    /// </summary>
    protected ProviderOptions Options
    {
      get
      {
        return this.options;
      }
      private set
      {
        this.options = value;
      }
    }

    /// <summary>
    /// Creates the table, column, key and index definitions that the actions carry.
    /// </summary>
    protected ProviderServicesBase TableFactory
    {
      get
      {
        return this.tableFactory;
      }
      private set
      {
        this.tableFactory = value;
      }
    }

    /// <summary>
    /// Source of the DDL action objects; comment statements are constructed directly instead.
    /// </summary>
    protected DbActionFactory StatementFactory
    {
      get
      {
        return this.statementFactory;
      }
      private set
      {
        this.statementFactory = value;
      }
    }

    protected StatementFormatter Formatter
    {
      get
      {
        return this.formatter;
      }
      private set
      {
        this.formatter = value;
      }
    }

    /// <summary>
    /// Unlike the other properties it can be set by subclasses; the entry points overwrite it
    /// before each build.
    /// </summary>
    protected bool WriteComments
    {
      get
      {
        return this.writeComments;
      }
      set
      {
        this.writeComments = value;
      }
    }

    protected int? CommandTimeout
    {
      get
      {
        return this.commandTimeout;
      }
      private set
      {
        this.commandTimeout = value;
      }
    }

    protected ProviderManifestBase GetProviderInfo()
    {
      return this.ProviderManifest.GetStorage();
    }

    protected DbConnection Connection
    {
      get
      {
        return this.connection;
      }
      private set
      {
        this.connection = value;
      }
    }

    /// <summary>
    /// Method-group target for the Select in GetSchemaNames.
    /// </summary>
    private string GetEntitySetSchemaName(EntitySet entitySet)
    {
      return this.GetSchemaName(entitySet);
    }

    /// <summary>
    /// Holds the snapshot of foreign-key actions used by RemoveAll in CreateTables. IsListed uses
    /// Contains, so matching follows the actions' equality.
    /// </summary>
    private sealed class ForeignKeyFilter
    {
      public ForeignKeyAction[] ForeignKeys;

      public ForeignKeyFilter()
        : base()
      {
      }

      internal bool IsListed(NamedValueActionBase action)
      {
        return Enumerable.Contains<NamedValueActionBase>((IEnumerable<NamedValueActionBase>) this.ForeignKeys, action);
      }
    }

    /// <summary>
    /// Compares properties by name with string equality to find key members among the type's
    /// properties.
    /// </summary>
    private sealed class ColumnNameMatcher
    {
      public EdmProperty Property;

      public ColumnNameMatcher()
        : base()
      {
      }

      internal bool HasSameName(EdmProperty property)
      {
        return property.Name == this.Property.Name;
      }
    }

    /// <summary>
    /// Matches set ends to the constraint's roles by reference, not by name.
    /// </summary>
    private sealed class ConstraintRoleMatcher
    {
      public ReferentialConstraint Constraint;

      public ConstraintRoleMatcher()
        : base()
      {
      }

      internal bool MatchesToRole(AssociationSetEnd end)
      {
        return (object) end.CorrespondingAssociationEndMember == (object) this.Constraint.ToRole;
      }

      internal bool MatchesFromRole(AssociationSetEnd end)
      {
        return (object) end.CorrespondingAssociationEndMember == (object) this.Constraint.FromRole;
      }
    }

    /// <summary>
    /// Pairs a separately created key with its table by comparing the table's quoted name with the
    /// key's table name. Both come from GetQualifiedTableNameParts, so they agree when built for
    /// the same entity set.
    /// </summary>
    private sealed class TableMatcher
    {
      public ForeignKeyAction ForeignKey;

      public TableMatcher()
        : base()
      {
      }

      internal bool MatchesTable(TableAction tableAction)
      {
        return tableAction.Table.GetQuotedName() == this.ForeignKey.ForeignKey.GetTableName();
      }
    }

    /// <summary>
    /// Tests whether a given primary-key column is among the key's columns.
    /// </summary>
    private sealed class ForeignKeyIndexMatcher
    {
      public ForeignKeyDefinition Key;

      public ForeignKeyIndexMatcher()
        : base()
      {
      }

      internal bool ContainsColumn(string column)
      {
        return this.Key.GetColumns().Contains(column);
      }
    }

    /// <summary>
    /// Finds the dependent end for AddDropForeignKey by reference comparison with ToRole.
    /// </summary>
    private sealed class DropConstraintMatcher
    {
      public ReferentialConstraint Constraint;

      public DropConstraintMatcher()
        : base()
      {
      }

      internal bool MatchesToRole(AssociationSetEnd end)
      {
        return (object) end.CorrespondingAssociationEndMember == (object) this.Constraint.ToRole;
      }
    }

    /// <summary>
    /// Filters out null and empty schema names; its shared instance backs the cached predicate used
    /// by GetSchemaNames.
    /// </summary>
    [Serializable]
    private sealed class NonEmptyStringFilter
    {
      public static readonly DatabaseScriptGenerator.NonEmptyStringFilter Instance = new DatabaseScriptGenerator.NonEmptyStringFilter();

      public static Func<string, bool> Predicate;

      public NonEmptyStringFilter()
        : base()
      {
      }

      internal bool IsNotEmpty(string value)
      {
        return !string.IsNullOrEmpty(value);
      }
    }
  }
}
