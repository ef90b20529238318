/*
 * Builds the list of schema actions that create or drop the store tables, keys, indexes and
 * schemas described by an EDM store model, then turns that list into a batch that either runs on a
 * connection or is returned as script text. The Execute* and Get*Script entry points set the
 * comment flag, collect actions into the shared statements list through the Append/Add/Drop
 * helpers, pass every action to the validator from CreateScriptExecutor, and hand the list to
 * CreateBatchFactory. Which objects appear depends on ComponentRegistry options (delete behaviour,
 * foreign key and index switches, workarounds) and on the provider's ValidationOptions. Object
 * names go through the quoting, prefixing, truncating and de-duplicating helpers near the end,
 * which share the uniqueNames counter dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Provider-specific subclasses supply the abstract factories, headers and quoting. The
	/// constructor builds the factories once, so every collect and execute path on an instance
	/// works with the same Settings, ObjectFactory, StatementFactory and Executor.
	/// </summary>
	internal abstract class DdlScriptGenerator
	{
		/// <summary>
		/// Set by the entry points before collecting: true for script text, false for execution.
		/// Every helper that adds a CommentDefinition checks it first.
		/// </summary>
		private bool emitComments;
		/// <summary>
		/// Maps each base name handed to MakeUnique to how many times it has been seen. It lives as
		/// long as the instance, so suffix counters keep rising across calls.
		/// </summary>
		private Dictionary<string, int> uniqueNames = new Dictionary<string, int>();
		/// <summary>
		/// The single list that every Append/Add/Drop helper appends to and that both Collect*
		/// methods return. Actions are appended in generation order, with tables added before the
		/// foreign keys and indexes that refer to them.
		/// </summary>
		protected List<SchemaAction> statements = new List<SchemaAction>();

		protected abstract DbDataTable GetDataTable();

		internal abstract bool SupportsIdentity();

		protected abstract string RenderEntitySets(IEnumerable<EntitySet> entitySets, bool isEmpty);

		protected abstract string CreateCommentHeader { get; }

		public abstract string ForeignKeyCommentHeader { get; }

		protected abstract void DropAllSchemaObjects(List<string> schemaNames);

		protected abstract string DropCommentHeader { get; }

		protected abstract List<string> GetExcludedNames();

		protected abstract string QuoteIdentifier(string identifier);

		protected abstract string QuoteObjectName(string name);

		protected abstract ValidationOptions CreateSettings();

		protected abstract EntitySchemaFilter CreateDefaultSchemaNames();

		protected abstract SqlStatementGenerator CreateBatchFactory();

		protected abstract DbObjectDefaults CreateObjectFactory();

		protected abstract DbActionFactory CreateStatementFactory();

		protected abstract SchemaValidator CreateScriptExecutor();

		public DdlScriptGenerator(StoreItemCollection storeItemCollection, DbConnection connection, int? commandTimeout, ProviderInfo providerManifest)
		{
			ArgumentValidator.ThrowIfNull(storeItemCollection, nameof(storeItemCollection));
			ArgumentValidator.ThrowIfNull(providerManifest, nameof(providerManifest));

			StoreItems = storeItemCollection;
			ProviderManifest = providerManifest;
			Connection = connection;
			CommandTimeout = commandTimeout;

			// InitializeComponents calls the abstract Create* overrides from this constructor,
			// before any derived constructor body has run. Those overrides must therefore not rely
			// on fields that a subclass sets in its own constructor.
			this.InitializeComponents();
		}

		/// <summary>
		/// Adds one create action per entity set. When Settings.SupportsForeignKeys() and
		/// Settings.SupportsTriggers() both hold, it then adds separate foreign key actions; the
		/// other foreign key case is handled inline by AppendCreateTable. An empty set list adds no
		/// table header but still reaches the foreign key block.
		/// </summary>
		private void CreateSchemaCoreCreate(List<EntitySet> entitySetCollection)
		{
			if (entitySetCollection.Count > 0)
			{
				if (EmitComments)
					CreateGeneralComments("Creating all tables");

				foreach (EntitySet setToClaim in entitySetCollection)
					AppendCreateTable(setToClaim);
			}

			// Entered if either the enabled switch or the index switch is on, because indexes are
			// derived from foreign key actions.
			if (ComponentRegistry.DatabaseScript.ForeignKeyOptions.GetEnabled() || ComponentRegistry.DatabaseScript.ForeignKeyOptions.GetIndexCreation())
			{
				if (Settings.SupportsForeignKeys() && Settings.SupportsTriggers())
				{
					List<AssociationSet> list = GetAssociationSets();
					if (list.Count > 0)
					{
						if (EmitComments)
							CreateGeneralComments("Creating all foreign keys");
						foreach (AssociationSet set in list)
						{
							AppendForeignKey(set);
						}
						// Runs only after every foreign key action is in statements, since
						// CreateIndexesForForeignKeys scans the list for those actions and for the
						// matching table actions.
						if (ComponentRegistry.DatabaseScript.ForeignKeyOptions.GetIndexCreation())
							CreateIndexesForForeignKeys();
						// With only index creation on, the foreign key actions were needed just to
						// derive the indexes, so they are removed again and the index statements
						// stay. The snapshot array lets RemoveAll test membership without reading
						// the list it is changing.
						if (!ComponentRegistry.DatabaseScript.ForeignKeyOptions.GetEnabled())
						{
							SchemaAction[] foreignKeys = statements.OfType<DbForeignKeyAction>().ToArray();
							statements.RemoveAll(statement => foreignKeys.Contains(statement));
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds one DbTableAction. The table gets its qualified name and name parts from
		/// ApplyNameParts, each EDM property becomes a column, the primary key is attached, and
		/// foreign keys may be inlined. Subclasses hook in per column through ConfigureColumn and
		/// per table through ConfigureTableStatement.
		/// </summary>
		protected virtual void AppendCreateTable(EntitySet entitySet)
		{
			TableEntity table = ObjectFactory.DefaultFactory();
			table.SetLabel(ApplyNameParts(entitySet, table));

			if (EmitComments)
			{
				CommentDefinition comment = new CommentDefinition();
				comment.SetComment("-- Table " + table.GetLabel());
				statements.Add(comment);
			}

			DbTableAction createTable = StatementFactory.CreateTableAction();
			createTable.Table = table;

			// Stays null until a column qualifies through IsPrimaryKeyColumn while
			// Settings.UsesSchemaPrefix() is false. It is used only to reject tables that have
			// several such columns.
			List<string> identityColumns = null;

			IEnumerable<EdmProperty> keyProperties = EdmExtensions.GetKeyProperties(entitySet.ElementType);

			for (int i = 0; i < entitySet.ElementType.Properties.Count; i++)
			{
				EdmProperty property = entitySet.ElementType.Properties[i];

				ColumnInfo column = ObjectFactory.DefaultColumn();
				column.SetLabel(QuoteIdentifier(NormalizeName(property.Name)));
				column.IsNullable = property.Nullable;

				// The Identity pattern sets IsIdentity; any other non-None pattern sets
				// IsComputed.
				StoreGeneratedPattern generatedPattern = EdmExtensions.GetStoreGeneratedPattern(property);
				if (generatedPattern != StoreGeneratedPattern.None)
				{
					if (generatedPattern == StoreGeneratedPattern.Identity)
					{
						column.IsIdentity = true;
					}
					else
					{
						column.IsComputed = true;
					}
				}

				PrimitiveTypeKind primitiveTypeKind;
				// A property whose type usage has no primitive kind cannot be mapped, so building
				// the table stops with an InvalidOperationException that carries no message.
				if (!MetadataHelper.TryGetPrimitiveKind(property.TypeUsage, out primitiveTypeKind))
				{
					throw new InvalidOperationException();
				}

				// Key membership is matched by property name only.
				bool isKeyProperty = keyProperties.Any(key => key.Name == property.Name);
				bool isPrimaryKey = IsPrimaryKeyColumn(isKeyProperty, column.IsIdentity, primitiveTypeKind);
				if (isPrimaryKey && !Settings.UsesSchemaPrefix())
				{
					if (identityColumns == null)
						identityColumns = new List<string>();
					identityColumns.Add(property.Name);
				}
				// The store type comes from ProviderManifest.BuildStoreTypeName, which receives
				// isPrimaryKey as well as the property's TypeUsage.
				column.ServerType = GetStoreTypeName(property, isPrimaryKey);
				column.DefaultValue = GetDefaultValue(column, property, primitiveTypeKind);

				ConfigureColumn(column, property, primitiveTypeKind);

				createTable.Table.GetEntries().Add(column);
			}

			// Example: two Int64 identity key properties Id and Seq on one table produce a message
			// listing "Id", "Seq". One such column, or none, passes.
			if (identityColumns != null && identityColumns.Count > 1)
				throw new InvalidOperationException(string.Format("The table {0} can have only one identity column. The list of identity columns: \"{1}\".", table.GetLabel(), string.Join("\", \"", identityColumns.ToArray())));
			// Attaches the key index, or null when the entity type has no key properties (see
			// GetPrimaryKey).
			SetPrimaryKey(createTable.Table, entitySet);

			// When foreign keys are supported and triggers are not, foreign keys go inline in the
			// create-table statement instead of being added later as separate statements.
			bool addKeys = (ComponentRegistry.DatabaseScript.ForeignKeyOptions.GetEnabled() || ComponentRegistry.DatabaseScript.ForeignKeyOptions.GetIndexCreation()) && Settings.SupportsForeignKeys() && !Settings.SupportsTriggers();
			if (addKeys)
			{
				AddForeignKeysToTable(createTable.Table, entitySet);
			}

			ConfigureTableStatement(createTable, entitySet);

			// The table action is added before any index built from its inline constraints, so
			// those index statements follow the table.
			statements.Add(createTable);

			if (addKeys)
			{
				if (ComponentRegistry.DatabaseScript.ForeignKeyOptions.GetIndexCreation())
				{
					// Indexes are derived from the inline constraints before the constraints may
					// be cleared below.
					CreateForeignKeys(createTable.Table);
				}
				if (!ComponentRegistry.DatabaseScript.ForeignKeyOptions.GetEnabled())
				{
					// Only index creation was requested, so the constraints, having served to
					// build the indexes, are removed from the table definition.
					createTable.Table.SetConstraints(null);
				}
			}
		}

		protected virtual void ConfigureTableStatement(DbTableAction createTable, EntitySet entitySet)
		{
		}

		/// <summary>
		/// Quotes each property name after NormalizeName, keeping input order. Key, foreign key and
		/// referenced column lists all come from here, so their strings compare equal to one
		/// another.
		/// </summary>
		protected virtual List<string> QuotePropertyNames(IEnumerable<EdmProperty> columns)
		{
			List<string> expandedColumns = new List<string>();
			foreach (EdmProperty column in columns)
				expandedColumns.Add(QuoteIdentifier(NormalizeName(column.Name)));
			return expandedColumns;
		}

		protected string GetStoreTypeName(EdmProperty edmProperty, bool primaryKey)
		{
			TypeUsage usage = edmProperty.TypeUsage;

			return ProviderManifest.BuildStoreTypeName(usage, primaryKey, null);
		}

		/// <summary>
		/// Returns true only for identity columns of Int32 or Int64 kind that are key properties
		/// or, when Settings.IsQuotedIdentifiers() returns true, for any identity column of those
		/// kinds. Example: an identity Int16 key returns false; an identity Int64 non-key returns
		/// true only under that setting.
		/// </summary>
		private bool IsPrimaryKeyColumn(bool isKeyProperty, bool isIdentity, PrimitiveTypeKind primitiveTypeKind)
		{
			if (isIdentity)
			{
				if (isKeyProperty || Settings.IsQuotedIdentifiers())
					return primitiveTypeKind == PrimitiveTypeKind.Int32 || primitiveTypeKind == PrimitiveTypeKind.Int64;
			}
			return false;
		}

		/// <summary>
		/// Only non-empty String defaults are altered. Such a value is wrapped in single quotes
		/// when it is one character long or when neither its first nor its last character is a
		/// quote. Example: abc becomes 'abc' and x becomes 'x', while 'abc' and 'abc are returned
		/// unchanged. Non-string, null and empty defaults pass through untouched.
		/// </summary>
		protected virtual string GetDefaultValue(ColumnInfo column, EdmProperty property, PrimitiveTypeKind primitiveTypeKind)
		{
			string defaultValue = EdmExtensions.GetDefaultValue(property);

			if (primitiveTypeKind == PrimitiveTypeKind.String && !string.IsNullOrEmpty(defaultValue))
			{
				if (defaultValue.Length == 1 || (defaultValue[0] != '\'' && defaultValue[defaultValue.Length - 1] != '\''))
				{
					return "'" + defaultValue + "'";
				}
				else
					return defaultValue;
			}

			return defaultValue;
		}

		protected virtual void ConfigureColumn(ColumnInfo column, EdmProperty property, PrimitiveTypeKind primitiveTypeKind)
		{
		}

		/// <summary>
		/// Attaches the key index to the table definition itself; AppendPrimaryKey is the
		/// separate-statement alternative.
		/// </summary>
		protected virtual void SetPrimaryKey(TableEntity table, EntitySet setToClaim)
		{
			IndexEntity primaryKey = GetPrimaryKey(setToClaim);
			table.SetIndex(primaryKey);
		}

		/// <summary>
		/// Emits the key as its own action. Nothing is added for an entity type that has no key
		/// properties.
		/// </summary>
		protected virtual void AppendPrimaryKey(EntitySet setToClaim)
		{
			IndexEntity primaryKey = GetPrimaryKey(setToClaim);
			if (primaryKey == null)
			{
				return;
			}

			DbVariableAction alter = StatementFactory.CreateVariableAction();
			alter.SetVariable(primaryKey);
			statements.Add(alter);
		}

		/// <summary>
		/// The label is the quoted, PK-prefixed table name, shortened by PrefixTableName when a
		/// key-length limit is set. The identifier is the qualified table name and the items are
		/// the quoted key columns. Returns null when there are no key properties.
		/// </summary>
		private IndexEntity GetPrimaryKey(EntitySet setToClaim)
		{
			IEnumerable<EdmProperty> keys = EdmExtensions.GetKeyProperties(setToClaim.ElementType);

			int count = keys.Count();
			if (count == 0)
				return null;

			IndexEntity primaryKey = ObjectFactory.DefaultPrimaryKey();
			primaryKey.SetLabel(QuoteIdentifier(NormalizeName(PrefixTableName(GetEntityTableName(setToClaim)))));
			primaryKey.SetIdentifier(GetQualifiedName(setToClaim));
			primaryKey.SetItems(QuotePropertyNames(keys));
			return primaryKey;
		}

		/// <summary>
		/// Emits one separate foreign key action for an association. Used when constraints are not
		/// inlined into create-table actions.
		/// </summary>
		protected void AppendForeignKey(AssociationSet associationSet)
		{
			ReferentialConstraint constraint;
			AssociationSetEnd fromSet;
			AssociationSetEnd toSet;
			GetForeignKeyColumns(associationSet, out constraint, out fromSet, out toSet);
			ConstraintEntity foreignKeyInfo = CreateForeignKey(constraint, fromSet.EntitySet, toSet.EntitySet);
			DbForeignKeyAction alter = StatementFactory.CreateForeignKeyAction();
			alter.ForeignKey = foreignKeyInfo;
			statements.Add(alter);
		}

		/// <summary>
		/// Scans all association sets and adds to this table's constraint list those whose fromSet
		/// is this entity set, creating the list on first use. A table with no such associations
		/// keeps a null list.
		/// </summary>
		protected void AddForeignKeysToTable(TableEntity table, EntitySet setToClaim)
		{
			foreach (AssociationSet associationSet in GetAssociationSets())
			{
				ReferentialConstraint constraint;
				AssociationSetEnd fromSet;
				AssociationSetEnd toSet;
				GetForeignKeyColumns(associationSet, out constraint, out fromSet, out toSet);
				if (fromSet.EntitySet == setToClaim)
				{
					ConstraintEntity foreignKey = CreateForeignKey(constraint, fromSet.EntitySet, toSet.EntitySet);
					if (table.GetConstraints() == null)
					{
						table.SetConstraints(new List<ConstraintEntity>());
					}
					table.GetConstraints().Add(foreignKey);
				}
			}
		}

		/// <summary>
		/// Builds the constraint on the table of fromSet. Items hold that table's columns (the
		/// constraint's ToProperties), while Table and Columns name the referenced table and its
		/// FromProperties. Identifier is the same qualified name that ApplyNameParts gives the
		/// table, which is how CreateIndexesForForeignKeys later finds the owning table action.
		/// Caption keeps the unquoted name so index names can be derived from it.
		/// </summary>
		protected virtual ConstraintEntity CreateForeignKey(ReferentialConstraint constraint, EntitySet fromSet, EntitySet toSet)
		{
			ConstraintEntity foreignKeyInfo = ObjectFactory.DefaultConstraint();
			foreignKeyInfo.SetCaption(GetConstraintName(constraint));
			foreignKeyInfo.SetLabel(QuoteIdentifier(foreignKeyInfo.GetCaption()));

			string fromSchemaQualifier, fromSchemaName;
			foreignKeyInfo.SetIdentifier(GetQualifiedNameParts(fromSet, out fromSchemaQualifier, out fromSchemaName));
			foreignKeyInfo.SetName(fromSchemaQualifier);
			foreignKeyInfo.SetTitle(fromSchemaName);
			foreignKeyInfo.SetItems(QuotePropertyNames(constraint.ToProperties));

			// The referenced table is schema-qualified when Settings.SupportsSynonyms() is true;
			// otherwise only the quoted table name is used.
			if (Settings.SupportsSynonyms())
				foreignKeyInfo.SetTable(GetQualifiedName(toSet));
			else
				foreignKeyInfo.SetTable(QuoteIdentifier(GetEntityTableName(toSet)));
			foreignKeyInfo.SetColumns(QuotePropertyNames(constraint.FromProperties));

			// The model's delete rule is applied only when Settings.SupportsPartitions() is true.
			// The other rule is fixed by AllowsEmptyNames.
			if (Settings.SupportsPartitions())
			{
				foreignKeyInfo.SetRemoteKey(GetForeignKeyAction(constraint));
			}

			if (Settings.AllowsEmptyNames())
				foreignKeyInfo.SetLocalKey(DeleteRule.NoAction);
			else
				foreignKeyInfo.SetLocalKey(DeleteRule.Restrict);

			return foreignKeyInfo;
		}

		/// <summary>
		/// Maps the FromRole delete behaviour: Cascade gives DeleteRule.Cascade, and every other
		/// value gives NoAction.
		/// </summary>
		protected virtual DeleteRule GetForeignKeyAction(ReferentialConstraint constraint)
		{
			OperationAction action = constraint.FromRole.DeleteBehavior;
			if (action != OperationAction.None && action == OperationAction.Cascade)
				return DeleteRule.Cascade;
			return DeleteRule.NoAction;
		}

		/// <summary>
		/// Expects exactly one referential constraint and exactly one end per role; Single throws
		/// InvalidOperationException otherwise. fromSet is the end that plays the constraint's
		/// ToRole, so it is the end whose table holds the key columns, and toSet is the end that
		/// plays its FromRole.
		/// </summary>
		private void GetForeignKeyColumns(AssociationSet associationSet, out ReferentialConstraint constraint, out AssociationSetEnd fromSet, out AssociationSetEnd toSet)
		{
			ReferentialConstraint referentialConstraint = associationSet.ElementType.ReferentialConstraints.Single();
			fromSet = associationSet.AssociationSetEnds.Where(set => set.CorrespondingAssociationEndMember == referentialConstraint.ToRole).Single();
			toSet = associationSet.AssociationSetEnds.Where(set => set.CorrespondingAssociationEndMember == referentialConstraint.FromRole).Single();
			constraint = referentialConstraint;
		}

		/// <summary>
		/// Creates an index for each inline constraint. A table with no constraints is skipped.
		/// </summary>
		private void CreateForeignKeys(TableEntity table)
		{
			if (table.GetConstraints() == null)
			{
				return;
			}
			foreach (ConstraintEntity foreignKey in table.GetConstraints())
			{
				CreateIndexForForeignKey(foreignKey, table);
			}
		}

		/// <summary>
		/// For each separate foreign key action, finds the create-table action whose label equals
		/// the key's identifier; First throws if no table action has that label. The array snapshot
		/// is needed because CreateIndexForForeignKey appends to statements during the loop, and
		/// enumerating the list directly would fail.
		/// </summary>
		private void CreateIndexesForForeignKeys()
		{
			DbForeignKeyAction[] foreignKeys = statements.OfType<DbForeignKeyAction>().ToArray();
			for (int i = 0; i < foreignKeys.Length; i++)
			{
				DbForeignKeyAction foreignKey = foreignKeys[i];
				TableEntity table = statements.OfType<DbTableAction>().First(c => c.Table.GetLabel() == foreignKey.ForeignKey.GetIdentifier()).Table;
				CreateIndexForForeignKey(foreignKey.ForeignKey, table);
			}
		}

		/// <summary>
		/// Skips the index when the primary key shares any column with the foreign key columns; the
		/// comparison works because both lists come from QuotePropertyNames. Example: key [Id] with
		/// foreign key columns [Id] gives no index, while key [Id] with columns [CustomerId] gives
		/// one. ShouldCreateIndex lets a subclass veto the rest.
		/// </summary>
		private void CreateIndexForForeignKey(ConstraintEntity foreignKey, TableEntity table)
		{
			if (table.GetIndex() != null &&
				table.GetIndex().GetItems().Any(name => foreignKey.GetItems().Contains(name)))
			{
				return;
			}

			if (!ShouldCreateIndex(foreignKey, table))
			{
				return;
			}

			if (EmitComments)
			{
				CommentDefinition comment = new CommentDefinition();
				comment.SetComment("-- Index for foreign key " + foreignKey.GetLabel());
				statements.Add(comment);
			}

			IndexDefinition createIndex = StatementFactory.CreateIndexDefinition();
			createIndex.SetDetails(CreateForeignKeyIndex(foreignKey, table));
			statements.Add(createIndex);
		}

		/// <summary>
		/// Builds an index with SetEnabled(false), named from the constraint caption plus the index
		/// prefix. The label is qualified with the constraint's Name (the from-schema qualifier)
		/// unless Settings.SupportsComments() or IgnoreSchemaName is on. The target is the table
		/// label or its quoted caption, depending on Settings.SupportsUniqueKeys(). Columns are
		/// copied into a new list, so the index does not share the constraint's list.
		/// </summary>
		protected virtual SequenceEntity CreateForeignKeyIndex(ConstraintEntity foreignKey, TableEntity table)
		{
			SequenceEntity index = ObjectFactory.DefaultIndex();
			index.SetEnabled(false);

			string indexName = QuoteIdentifier(PrefixIndexName(foreignKey.GetCaption()));
			if (Settings.SupportsComments() || ComponentRegistry.Workarounds.GetIgnoreSchemaName())
			{
				index.SetLabel(indexName);
			}
			else
			{
				index.SetLabel(JoinNames(foreignKey.GetName(), indexName));
			}
			if (Settings.SupportsUniqueKeys())
			{
				index.SetIdentifier(table.GetLabel());
			}
			else
			{
				index.SetIdentifier(QuoteIdentifier(table.GetCaption()));
			}
			index.SetItems(new List<string>(foreignKey.GetItems()));
			return index;
		}

		protected virtual bool ShouldCreateIndex(ConstraintEntity foreignKey, TableEntity table)
		{
			return true;
		}

		protected StoreItemCollection StoreItems
		{ get; private set; }

		/// <summary>
		/// Fills the component properties from the abstract factories. Executor may be null, in
		/// which case ValidateStatements does nothing.
		/// </summary>
		private void InitializeComponents()
		{
			Settings = CreateSettings();
			ObjectFactory = CreateObjectFactory();
			StatementFactory = CreateStatementFactory();
			Executor = CreateScriptExecutor();
		}

		/// <summary>
		/// Independent of the statements list: it passes every entity set and an emptiness flag to
		/// the subclass renderer.
		/// </summary>
		internal string BuildCreateScript()
		{
			List<EntitySet> entitySets = GetEntitySets();
			bool isEmpty = entitySets.Count == 0;
			return RenderEntitySets(entitySets, isEmpty);
		}

		/// <summary>
		/// Comments are turned off because the actions run against Connection, with CommandTimeout
		/// passed along.
		/// </summary>
		public void ExecuteCreate()
		{
			SetEmitComments(false);
			BuildCreateGenerator().Execute(Connection, CommandTimeout);
		}

		/// <summary>
		/// Turns comments on so that section headers and per-table notes appear in the returned
		/// text.
		/// </summary>
		public string GetCreateScript()
		{
			SetEmitComments(true);
			return BuildCreateGenerator().GetScript();
		}

		/// <summary>
		/// Collects the actions, validates every one, lets subclasses adjust the list through
		/// OnStatementsGenerated, and then turns it into a batch. The drop path follows the same
		/// steps without the hook.
		/// </summary>
		private ScriptGenerator BuildCreateGenerator()
		{
			List<SchemaAction> commandList = CollectCreateStatements();
			ValidateStatements(commandList);
			OnStatementsGenerated(commandList);
			return CreateBatchFactory().Generate(commandList);
		}

		protected virtual void OnStatementsGenerated(List<SchemaAction> commandList)
		{
		}

		/// <summary>
		/// Schema creation happens only for the Schema and Database delete behaviours, and only
		/// when there are entity sets or extra names. Tables and keys are added afterwards in every
		/// case. BeforeGenerate and AfterGenerate bracket the whole collection for subclasses.
		/// </summary>
		private List<SchemaAction> CollectCreateStatements()
		{
			BeforeGenerate();
			List<EntitySet> entitySetCollection = GetEntitySets();
			if (ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() == DeleteDatabaseBehaviour.Schema || ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() == DeleteDatabaseBehaviour.Database)
			{
				if (ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() == DeleteDatabaseBehaviour.Database)
					CreateDatabase();
				string[] extraNames = GetExtraCreateNames();
				if (entitySetCollection.Count > 0 || extraNames.Length != 0)
				{
					CheckForIgnoreSchemaName();
					List<string> schemaNames = GetSchemaNames(entitySetCollection);
					// Called before the extra names are merged, so its possible clearing of the
					// list cannot remove them.
					DropCreateSchemaNames(schemaNames, entitySetCollection, "CreateDatabase");
					foreach (string extraName in extraNames)
					{
						if (!schemaNames.Contains(extraName))
							schemaNames.Add(extraName);
					}
					// Removes excluded names and the current-schema marker so that only schemas to
					// be created remain. Example: sets in dbo and sales, with GetExcludedNames
					// returning dbo, leave only sales.
					RemoveUsedSchemaNames(schemaNames);
					if (schemaNames.Contains(EntitySchemaFilter.CurrentSchemaMarker))
						schemaNames.Remove(EntitySchemaFilter.CurrentSchemaMarker);
					CreateSchemaNames(schemaNames);
				}
			}
			CreateSchemaCoreCreate(entitySetCollection);
			AfterGenerate();
			return statements;
		}

		/// <summary>
		/// Reads one string column from a connection schema collection. With no connection it
		/// returns an empty list. A closed connection is opened and closed again afterwards, while
		/// an already open one is left open. A DBNull in the column makes the string cast throw.
		/// </summary>
		protected List<string> GetSchemaNames(string collectionName, string columnName)
		{
			List<string> databaseNames = new List<string>();
			if (Connection != null)
			{
				bool closeConnection = Connection.State == ConnectionState.Closed;
				if (closeConnection)
					Connection.Open();
				try
				{
					foreach (DataRow row in Connection.GetSchema(collectionName).Rows)
					{
						string dbName = (string)row[columnName];
						databaseNames.Add(dbName);
					}
				}
				finally
				{
					if (closeConnection)
						Connection.Close();
				}
			}

			return databaseNames;
		}

		protected virtual void CollectExistingNames(DbConnection connection, List<string> databaseNames)
		{
		}

		protected virtual void BeforeGenerate()
		{
		}

		protected virtual void AfterGenerate()
		{
		}

		protected virtual string[] GetExtraCreateNames()
		{
			return new string[0];
		}

		protected virtual void CreateDatabase()
		{
			throw new NotSupportedException("Create database is not supported.");
		}

		/// <summary>
		/// For an empty list nothing is added, not even a header. Each name becomes one action
		/// through the overridable AddDropTableByName.
		/// </summary>
		private void CreateSchemaNames(List<string> schemaNames)
		{
			if (schemaNames.Count == 0)
			{
				return;
			}
			if (EmitComments)
				CreateGeneralComments(CreateCommentHeader);

			foreach (string name in schemaNames)
			{
				AddDropTableByName(name);
			}
		}

		protected virtual void AddDropTableByName(string name)
		{
			LockHint schema = StatementFactory.CreateLockHint();
			schema.HintText(QuoteIdentifier(name));
			statements.Add(schema);
		}

		internal virtual void ExecuteDrop()
		{
			SetEmitComments(false);
			BuildDropGenerator().Execute(Connection, CommandTimeout);
		}

		internal virtual string GetDropScript()
		{
			SetEmitComments(true);
			return BuildDropGenerator().GetScript();
		}

		private ScriptGenerator BuildDropGenerator()
		{
			List<SchemaAction> commandList = CollectDropStatements();
			ValidateStatements(commandList);
			return CreateBatchFactory().Generate(commandList);
		}

		/// <summary>
		/// Chooses the drop actions by delete behaviour. ModelObjectsOnly drops foreign keys,
		/// tables and the history table, and Database delegates to DropDatabase. Schema drops named
		/// schema objects only when there are entity sets. AllSchemaObjects always drops the schema
		/// objects but drops the history table only when there are entity sets. Any other value
		/// throws InvalidOperationException.
		/// </summary>
		private List<SchemaAction> CollectDropStatements()
		{
			BeforeGenerate();
			List<EntitySet> entitySetCollection = GetEntitySets();
			bool entityCollectionIsEmpty = entitySetCollection.Count == 0;

			if (ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() == DeleteDatabaseBehaviour.ModelObjectsOnly)
			{
				// Foreign key drops are added before the table drops, and are skipped when the
				// model has no associations.
				if (ComponentRegistry.DatabaseScript.ForeignKeyOptions.GetEnabled() && Settings.SupportsForeignKeys() && GetAssociationSets().Count > 0)
				{
					DropForeignKeys();
				}
				if (!entityCollectionIsEmpty)
				{
					if (EmitComments)
						CreateGeneralComments("Deleting all tables");
					DropTables(entitySetCollection);
				}
				DropHistoryTable();
			}
			else if (ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() == DeleteDatabaseBehaviour.Database)
			{
				DropDatabase();
			}
			else
			{
				List<string> schemaNames = GetSchemaNames(entitySetCollection);
				if (ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() == DeleteDatabaseBehaviour.Schema)
				{
					if (!entityCollectionIsEmpty)
					{
						CheckForIgnoreSchemaName();
						DropCreateSchemaNames(schemaNames, entitySetCollection, "DeleteDatabase");
						// The marker is removed so that no drop action is generated for it.
						if (schemaNames.Contains(EntitySchemaFilter.CurrentSchemaMarker))
							schemaNames.Remove(EntitySchemaFilter.CurrentSchemaMarker);
						DropDatabaseObjects(schemaNames);
						DropHistoryTable();
					}
				}
				else if (ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() == DeleteDatabaseBehaviour.AllSchemaObjects)
				{
					DropSchemaObjects(schemaNames);
					if (!entityCollectionIsEmpty)
					{
						DropHistoryTable();
					}
				}
				else
				{
					throw CreateSchemaArgumentOutOfRange(ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour());
				}
			}
			AfterGenerate();
			return statements;
		}

		protected virtual void DropDatabase()
		{
			throw new NotSupportedException("Drop database is not supported.");
		}

		/// <summary>
		/// Throws when IgnoreSchemaName is set and the behaviour is Schema, because the
		/// schema list would then hold only the current-schema marker.
		/// </summary>
		private static void CheckForIgnoreSchemaName()
		{
			if (ComponentRegistry.Workarounds.GetIgnoreSchemaName() && ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() == DeleteDatabaseBehaviour.Schema)
			{
				throw new NotSupportedException("IgnoreSchemaName and DeleteDatabaseBehaviour.Schema cannot be used simultaneously.");
			}
		}

		protected virtual void DropTables(List<EntitySet> entitySetCollection)
		{
			foreach (EntitySet entitySet in entitySetCollection)
			{
				AddDropTable(entitySet);
			}
		}

		protected virtual void AddDropTable(EntitySet entitySet)
		{
			ColumnReference delete = StatementFactory.CreateColumnReference();
			delete.Name(ApplyNameParts(entitySet, delete));
			statements.Add(delete);
		}

		/// <summary>
		/// Adds nothing unless EntityFrameworkEnvironment.IsVersion43OrHigher() is true. Example:
		/// with no workarounds the name is QuoteIdentifier(DefaultSchema) + "." +
		/// QuoteIdentifier(HistoryTableName). With UseCustomHistoryTable both parts are used
		/// unquoted and the table part is HistoryTablePrefix. Either ignore-schema workaround drops
		/// the schema part.
		/// </summary>
		private void DropHistoryTable()
		{
			if (!EntityFrameworkEnvironment.IsVersion43OrHigher())
				return;
			ColumnReference delete = StatementFactory.CreateColumnReference();
			delete.IsVisible(true);
			StringBuilder builder = new StringBuilder(32);
			if (!ComponentRegistry.Workarounds.GetIgnoreDboSchemaName() && !ComponentRegistry.Workarounds.GetIgnoreSchemaName())
			{
				string schemaName = ComponentRegistry.Workarounds.UseCustomHistoryTable ? EntityFrameworkEnvironment.DefaultSchema : QuoteIdentifier(EntityFrameworkEnvironment.DefaultSchema);
				builder.Append(schemaName);
				builder.Append(".");
			}
			string tableName = ComponentRegistry.Workarounds.UseCustomHistoryTable ? EntityFrameworkEnvironment.HistoryTablePrefix : QuoteIdentifier(EntityFrameworkEnvironment.HistoryTableName);
			builder.Append(tableName);
			delete.Name(builder.ToString());
			statements.Add(delete);
		}

		/// <summary>
		/// Adds the ForeignKeyCommentHeader banner, then leaves the actual actions to the
		/// subclass's DropAllSchemaObjects.
		/// </summary>
		protected virtual void DropSchemaObjects(List<string> schemaNames)
		{
			if (EmitComments)
				CreateGeneralComments(ForeignKeyCommentHeader);
			DropAllSchemaObjects(schemaNames);
		}

		protected virtual void DropDatabaseObjects(List<string> schemaNames)
		{
			if (EmitComments)
				CreateGeneralComments(DropCommentHeader);
			DropNamedObjects(schemaNames);
		}

		/// <summary>
		/// Each name produces one Wildcard action whose source is the quoted name.
		/// </summary>
		protected virtual void DropNamedObjects(List<string> schemaNames)
		{
			foreach (string name in schemaNames)
			{
				DeleteSchemaName(name);
			}
		}

		private void DeleteSchemaName(string name)
		{
			Wildcard drop = StatementFactory.CreateWildcard();
			drop.SetSource(QuoteIdentifier(name));
			statements.Add(drop);
		}

		/// <summary>
		/// Does nothing unless Settings.SupportsIndexes() returns true; otherwise it adds one drop
		/// per association set.
		/// </summary>
		protected virtual void DropForeignKeys()
		{
			if (!Settings.SupportsIndexes())
				return;

			if (EmitComments)
				CreateGeneralComments("Deleting all foreign keys");
			foreach (AssociationSet associationSet in GetAssociationSets())
			{
				AddDropForeignKey(associationSet);
			}
		}

		/// <summary>
		/// Resolves the set on the constraint's ToRole end, which is the same end whose table
		/// GetForeignKeyColumns puts the key on. The drop is named with that table's qualified name
		/// and the constraint name from GetConstraintName.
		/// </summary>
		protected virtual void AddDropForeignKey(AssociationSet associationSet)
		{
			ReferentialConstraint constraint = associationSet.ElementType.ReferentialConstraints.Single();
			EntitySet toSet = associationSet.AssociationSetEnds.Where(set => set.CorrespondingAssociationEndMember == constraint.ToRole).Single().EntitySet;
			string schemaName = NormalizeName(GetEntitySchemaName(toSet));
			string tableName = NormalizeName(GetEntityTableName(toSet));
			SelectList drop = StatementFactory.CreateSelectList();
			drop.SetCaption(QuoteIdentifier(GetConstraintName(constraint)));
			drop.Name(QualifyName(schemaName, tableName));
			statements.Add(drop);
		}

		protected virtual void BeforeDropDatabase()
		{
		}

		protected virtual void AfterDropDatabase()
		{
		}

		/// <summary>
		/// Accepts only the Database and Schema behaviours. When IsVersion43OrHigher() holds, the
		/// model has exactly one entity set, IsDefaultSchema accepts that set and there is one
		/// schema name, the list is cleared so no schema statements are produced for it.
		/// </summary>
		private void DropCreateSchemaNames(List<string> schemaNames, List<EntitySet> entitySetCollection, string methodName)
		{
			if (ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() != DeleteDatabaseBehaviour.Database && ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() != DeleteDatabaseBehaviour.Schema)
			{
				throw CreateSchemaArgumentOutOfRange(ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour());
			}
			if (EntityFrameworkEnvironment.IsVersion43OrHigher() && entitySetCollection.Count == 1)
			{
				EntitySet entitySetToClaim = entitySetCollection[0];
				bool hasDefaultSchemaName = IsDefaultSchema(entitySetToClaim);
				if (schemaNames.Count == 1 & hasDefaultSchemaName)
				{
					schemaNames.Clear();
				}
			}
		}

		/// <summary>
		/// Returns true only when IsVersion43OrHigher() holds and the set's table name equals
		/// HistoryTableName, or equals HistoryTablePrefix under UseCustomHistoryTable.
		/// </summary>
		protected bool IsDefaultSchema(EntitySet entitySetToClaim)
		{
			if (!EntityFrameworkEnvironment.IsVersion43OrHigher())
				return false;
			string tableName = GetEntityTableName(entitySetToClaim);
			return tableName == EntityFrameworkEnvironment.HistoryTableName || (ComponentRegistry.Workarounds.UseCustomHistoryTable && tableName == EntityFrameworkEnvironment.HistoryTablePrefix);
		}

		/// <summary>
		/// Removes each excluded name that is present. An empty list is skipped.
		/// </summary>
		private void RemoveUsedSchemaNames(List<string> schemaNames)
		{
			if (schemaNames.Count > 0)
			{
				foreach (string usedName in GetExcludedNames())
				{
					if (schemaNames.Contains(usedName))
						schemaNames.Remove(usedName);
				}
			}
		}

		protected List<EntitySet> GetEntitySets()
		{
			return EdmExtensions.GetEntitySets(StoreItems);
		}

		protected string GetEntitySchemaName(EntitySet entitySet)
		{
			return EdmExtensions.GetSchemaName(entitySet);
		}

		protected string GetEntityTableName(EntitySet entitySet)
		{
			return EdmExtensions.GetTableName(entitySet);
		}

		protected List<AssociationSet> GetAssociationSets()
		{
			return EdmExtensions.GetAssociationSets(StoreItems);
		}

		/// <summary>
		/// Wraps the text in a banner made of a blank line, a dashed line, the text after "-- " and
		/// another dashed line, all stored in one CommentDefinition.
		/// </summary>
		private void CreateGeneralComments(string text)
		{
			StringBuilder builder = new StringBuilder(250);
			builder.AppendLine();
			builder.AppendLine("-- ------------------------------------------------------------------------------");
			builder.Append("-- ");
			builder.AppendLine(text);
			builder.AppendLine("-- ------------------------------------------------------------------------------");
			CommentDefinition comment = new CommentDefinition();
			comment.SetComment(builder.ToString());
			statements.Add(comment);
		}

		private static Exception CreateSchemaArgumentOutOfRange(DeleteDatabaseBehaviour behaviour)
		{
			return new InvalidOperationException(string.Format("Unexpected DeleteDatabaseBehaviour value {0}.", behaviour));
		}

		/// <summary>
		/// A connection that is not open is opened here, and the reader gets CloseConnection, so
		/// disposing the returned reader releases it. If creating or executing the command fails,
		/// that connection is closed before the exception propagates. An already open connection is
		/// left open, and the caller owns the reader.
		/// </summary>
		protected DbDataReader ExecuteReader(string commandText)
		{
			CommandBehavior behavior = CommandBehavior.Default;
			if (Connection.State != ConnectionState.Open)
			{
				Connection.Open();
				behavior = CommandBehavior.CloseConnection;
			}
			try
			{
				DbCommand command = Connection.CreateCommand();
				if (CommandTimeout.HasValue)
					command.CommandTimeout = CommandTimeout.Value;
				command.CommandText = commandText;
				return command.ExecuteReader(behavior);
			}
			catch
			{
				if (behavior == CommandBehavior.CloseConnection)
					Connection.Close();
				throw;
			}
		}

		/// <summary>
		/// Uses the same opening rule as ExecuteReader, but a connection opened here is closed in
		/// finally once the scalar has been read.
		/// </summary>
		protected object ExecuteScalar(string commandText)
		{
			bool closeConnection = false;
			if (Connection.State != ConnectionState.Open)
			{
				Connection.Open();
				closeConnection = true;
			}
			try
			{
				DbCommand command = Connection.CreateCommand();
				if (CommandTimeout.HasValue)
					command.CommandTimeout = CommandTimeout.Value;
				command.CommandText = commandText;
				return command.ExecuteScalar();
			}
			finally
			{
				if (closeConnection)
					Connection.Close();
			}
		}

		/// <summary>
		/// Names within maxLength are returned unchanged; zero or a negative limit means no limit.
		/// Longer names become the prefix plus the string's hash code, with N marking a negative
		/// hash. Example: a hash of -42 gives prefix + "N42", and a hash of 42 gives prefix + "42".
		/// </summary>
		internal static string TruncateName(string prefix, string name, int maxLength)
		{
			if (maxLength <= 0)
				maxLength = Int32.MaxValue;

			if (name.Length <= maxLength)
				return name;

			int hashCode = GetStableHashCodeForString(name);
			if (hashCode >= 0)
				return prefix + hashCode.ToString(CultureInfo.InvariantCulture);
			else
				return prefix + "N" + Math.Abs(hashCode).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Returns the name unchanged.
		/// </summary>
		protected string NormalizeName(string name)
		{
			return name;
		}

		protected string QualifyName(string schemaName, string tableName)
		{
			string schemaTableName;
			return ComposeQualifiedName(schemaName, tableName, out schemaTableName);
		}

		/// <summary>
		/// Quotes the schema only when it is non-empty and Settings.IsCaseSensitive() is true.
		/// Otherwise the out qualifier is null and only the quoted table name is returned. Example:
		/// schema S and table T give QuoteIdentifier(S) + "." + QuoteIdentifier(T) in the first
		/// case.
		/// </summary>
		protected string ComposeQualifiedName(string schemaName, string tableName, out string schemaTableName)
		{
			if (!string.IsNullOrEmpty(schemaName) && Settings.IsCaseSensitive())
			{
				schemaTableName = QuoteIdentifier(schemaName);
			}
			else
			{
				schemaTableName = null;
			}
			return JoinNames(schemaTableName, QuoteIdentifier(tableName));
		}

		/// <summary>
		/// A null or empty table name gives an empty string, even when a schema is present.
		/// </summary>
		protected string JoinNames(string schemaName, string tableName)
		{
			if (String.IsNullOrEmpty(tableName))
				return String.Empty;

			if (string.IsNullOrEmpty(schemaName))
				return tableName;
			return schemaName + "." + tableName;
		}

		protected string GetQualifiedName(EntitySet entitySet)
		{
			string schemaQualifier, schemaName, tableName;
			return GetSchemaAndTableName(entitySet, out schemaQualifier, out schemaName, out tableName);
		}

		protected string GetQualifiedNameParts(EntitySet entitySet, out string schemaQualifier, out string schemaName)
		{
			string tableName;
			return GetSchemaAndTableName(entitySet, out schemaQualifier, out schemaName, out tableName);
		}

		/// <summary>
		/// Sets the qualifier, schema and table parts on the operation and returns the combined
		/// name. Create-table and drop-table actions both use it, so they carry the same parts.
		/// </summary>
		protected string ApplyNameParts(EntitySet entitySet, INamedReference operation)
		{
			string schemaQualifier, schemaName, tableName;
			string schemaTableName = GetSchemaAndTableName(entitySet, out schemaQualifier, out schemaName, out tableName);
			operation.SetName(schemaQualifier);
			operation.SetSchemaName(schemaName);
			operation.SetObjectName(tableName);
			return schemaTableName;
		}

		private string GetSchemaAndTableName(EntitySet entitySet, out string schemaQualifier, out string schemaName, out string tableName)
		{
			schemaName = NormalizeName(GetEntitySchemaName(entitySet));
			tableName = NormalizeTableName(GetEntityTableName(entitySet));
			return ComposeQualifiedName(schemaName, tableName, out schemaQualifier);
		}

		/// <summary>
		/// When UseCustomHistoryTable is set and IsVersion43OrHigher() holds, the history table
		/// name is replaced by HistoryTablePrefix; every other name goes through NormalizeName.
		/// </summary>
		protected virtual string NormalizeTableName(string name)
		{
			if (ComponentRegistry.Workarounds.UseCustomHistoryTable && EntityFrameworkEnvironment.IsVersion43OrHigher() && name == EntityFrameworkEnvironment.HistoryTableName)
				return EntityFrameworkEnvironment.HistoryTablePrefix;
			return NormalizeName(name);
		}

		/// <summary>
		/// Registers the table name in uniqueNames and discards the result, so a later
		/// MakeUniqueName call for the same string gets a numeric suffix.
		/// </summary>
		protected void ApplyTableName(EntitySet entitySet)
		{
			MakeUniqueName(GetEntityTableName(entitySet), Settings.GetTableNameLength());
		}

		/// <summary>
		/// A key-name limit of zero or less keeps the prefixed name whole and bypasses ShortenName,
		/// so the name is not recorded in uniqueNames.
		/// </summary>
		protected string PrefixTableName(string name)
		{
			string prefixedName = ObjectNameAffixes.PrimaryKeyPrefix + name;
			if (Settings.GetKeyNameLength() <= 0)
				return prefixedName;
			return ShortenName(ObjectNameAffixes.PrimaryKeyPrefix, prefixedName, Settings.GetKeyNameLength());
		}

		protected string PrefixIndexName(string name)
		{
			string prefixedName = ObjectNameAffixes.IndexPrefix + name;
			if (Settings.GetIndexNameLength() <= 0)
				return prefixedName;
			return ShortenName(ObjectNameAffixes.IndexPrefix, prefixedName, Settings.GetIndexNameLength());
		}

		/// <summary>
		/// Prefixes the source name unless its upper-cased form already starts with the foreign key
		/// prefix or ends with the suffix. With a key-length limit, ShortenName applies. Without
		/// one, MakeUniqueName still runs with no length cap, so repeated source names get 1, 2 and
		/// so on appended.
		/// </summary>
		protected virtual string GetConstraintName(ReferentialConstraint constraint)
		{
			string sourceName = GetConstraintTable(constraint);
			string prefix = string.Empty;

			string uppperCase = sourceName.ToUpper();
			if (!uppperCase.StartsWith(ObjectNameAffixes.ForeignKeyPrefix) && !uppperCase.EndsWith(ObjectNameAffixes.ForeignKeySuffix))
				prefix = ObjectNameAffixes.ForeignKeyPrefix;

			string expandedName = prefix + sourceName;

			if (Settings.GetKeyNameLength() > 0)
				return ShortenName(ObjectNameAffixes.ForeignKeyPrefix, expandedName, Settings.GetKeyNameLength());
			else
				return MakeUniqueName(expandedName, Settings.GetKeyNameLength());
		}

		/// <summary>
		/// Uses the name of the FromRole's declaring type when there is one, and otherwise the
		/// constraint's ToString().
		/// </summary>
		protected virtual string GetConstraintTable(ReferentialConstraint constraint)
		{
			if (constraint.FromRole.DeclaringType != null)
				return constraint.FromRole.DeclaringType.Name;
			return constraint.ToString();
		}

		/// <summary>
		/// With TruncateLongDefaultNames on, overlong names become hash-based and uniqueNames is
		/// not touched. Otherwise names are cut to length and de-duplicated.
		/// </summary>
		protected string ShortenName(string prefix, string name, int maxLength)
		{
			if (ComponentRegistry.CodeFirstOptions.GetTruncateLongDefaultNames())
				return TruncateName(prefix, name, maxLength);
			return MakeUniqueName(name, maxLength);
		}

		private string MakeUniqueName(string name, int maxLength)
		{
			return MakeUnique(name, maxLength, uniqueNames);
		}

		/// <summary>
		/// Cuts the name to maxLength (zero or less means no limit); on first sight it records the
		/// name with count 0 and returns it. On a repeat the count rises and the name is cut to
		/// leave room for that many digits. Example: with maxLength 8 and FK_Order seen once,
		/// counter 1 gives length 7 and FK_Orde1; the tenth repeat gives FK_Ord10. Only the base
		/// name is recorded, and a count of a million or more returns the base name.
		/// </summary>
		internal static string MakeUnique(string name, int maxLength, Dictionary<string, int> usedNames)
		{
			if (maxLength <= 0)
				maxLength = Int32.MaxValue;

			if (name.Length > maxLength)
				name = name.Substring(0, maxLength);

			if (!usedNames.Keys.Contains(name))
			{
				usedNames.Add(name, 0);
				return name;
			}

			int counter = usedNames[name] = usedNames[name] + 1;
			for (int digits = 1; digits < 7; digits++)
			{
				if (counter < Math.Pow(10d, digits))
				{
					int length = maxLength - digits;
					if (name.Length < length)
						length = name.Length;
					return name.Substring(0, length) + counter.ToString();
				}
			}
			return name;
		}

		/// <summary>
		/// Returns the distinct non-empty schema names of the sets. When IgnoreSchemaName is set, or
		/// no set has a schema name, the list holds only the current-schema marker, so it is never
		/// empty.
		/// </summary>
		protected List<string> GetSchemaNames(List<EntitySet> entitySetCollection)
		{
			if (entitySetCollection == null)
			{
				throw new ArgumentNullException(nameof(entitySetCollection));
			}
			List<string> schemaCollection;

			if (ComponentRegistry.Workarounds.GetIgnoreSchemaName())
			{
				schemaCollection = new List<string>();
			}
			else
			{
				schemaCollection = entitySetCollection.Select(entitySet => GetEntitySchemaName(entitySet)).Where(name => !string.IsNullOrEmpty(name)).Distinct().ToList();
			}
			if (schemaCollection.Count == 0)
			{
				schemaCollection.Add(EntitySchemaFilter.CurrentSchemaMarker);
			}
			return schemaCollection;
		}

		/// <summary>
		/// Passes each action to the validator through its Execute method. A null Executor skips
		/// validation entirely.
		/// </summary>
		private void ValidateStatements(List<SchemaAction> commandList)
		{
			if (Executor == null)
				return;
			foreach (SchemaAction operation in commandList)
			{
				operation.Execute(Executor);
			}
		}

		/// <summary>
		/// The value returned here is what TruncateName embeds in shortened names.
		/// </summary>
		private static int GetStableHashCodeForString(string stringValue)
		{
			return stringValue.GetHashCode();
		}

		protected ProviderInfo ProviderManifest
		{ get; private set; }

		protected ValidationOptions Settings
		{ get; private set; }

		protected DbObjectDefaults ObjectFactory
		{ get; private set; }

		protected DbActionFactory StatementFactory
		{ get; private set; }

		protected SchemaValidator Executor
		{ get; private set; }

		protected bool EmitComments
		{
			get { return emitComments; }
		}

		protected void SetEmitComments(bool value)
		{
			emitComments = value;
		}

		protected int? CommandTimeout
		{ get; private set; }

		/// <summary>
		/// Asks ProviderManifest for its storage object on every read instead of caching it.
		/// </summary>
		protected ProviderVersionBase TypeMapper
		{
			get { return ProviderManifest.GetStorage(); }
		}

		protected DbConnection Connection
		{ get; private set; }
	}
}
