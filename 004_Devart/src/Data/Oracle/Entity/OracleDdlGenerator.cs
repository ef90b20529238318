/*
 * Generates Oracle and TimesTen DDL for an Entity Framework store model by overriding a shared
 * script generator. Creating a table can add an identity sequence and an insert trigger, and
 * foreign keys can get cross-schema grants and indexes placed in a configured tablespace. The drop
 * paths emit PL/SQL blocks that walk the system catalogs. Each step appends an action to the
 * inherited statements list, so the order of appends is the order of the script. The server type
 * from GetServerInfo picks catalog names and syntax, and in the branching methods any type other
 * than Oracle or TimesTen throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.Common;
using Devart.Common.Entity;
using Devart.Common.Entity.Migrations;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Common;
using Devart.Data.Oracle.Entity.Configuration;
using DeleteDatabaseBehaviour = Devart.Common.Entity.DeleteDatabaseBehaviour;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleDdlGenerator : DatabaseScriptGenerator
  {
    #region Constructors

    /// <summary>
    /// Passes null for both the connection to clone and the outer command timeout, then delegates
    /// to the full constructor.
    /// </summary>
    internal OracleDdlGenerator(StoreItemCollection storeItemCollection, OracleProviderServices providerServices)
      : this(storeItemCollection, null, null, providerServices)
    {
    }

    internal OracleDdlGenerator(StoreItemCollection storeItemCollection, DbConnection connectionToClone, int? outerCommandTimeout, OracleProviderServices providerServices)
      : base(storeItemCollection, connectionToClone, outerCommandTimeout, providerServices)
    {
    }

    #endregion

    protected override void CreateTable(EntitySet entitySet)
    {
      // The base table action is queued first, so the sequence and trigger appended below follow
      // the table they depend on in the script.
      base.CreateTable(entitySet);

      // Runs before the sequence and trigger names are derived from the table name.
      ValidateTableName(entitySet);

      EdmProperty property = GetIdentityProperty(entitySet);
      if (property == null)
        return;
      // When this is false, an identity key gets no sequence and no trigger here. DropTable uses
      // SupportsSequences instead of UseSequences.
      if (OracleScriptBatchFactory.UseSequences(GetServerInfo()))
      {
        // The quoted, unqualified sequence name is kept separately because the trigger body below
        // refers to the sequence without its schema.
        string sequenceName = GetSequenceName(entitySet);
        string qualifiedSequenceName = QualifyWithSchema(entitySet, sequenceName);

        SequenceDefinition sequence = TableFactory.CreateSequence();
        sequence.SetName(qualifiedSequenceName);
        ColumnAction createSequence = StatementFactory.CreateConstraintAction();
        createSequence.SetSequence(sequence);
        statements.Add(createSequence);

        TriggerDefinition trigger = TableFactory.CreateTrigger();
        trigger.SetName(GetTriggerName(entitySet));
        trigger.SetTableName(GetQualifiedTableName(entitySet));
        // The body fills the identity column of each inserted row from the sequence's NEXTVAL,
        // with the column name quoted through QuoteName.
        trigger.SetBody(string.Format("  SELECT {0}.NEXTVAL INTO :NEW.{1} FROM DUAL;", sequenceName, QuoteName(GetRawName(property.Name))));
        TriggerAction createTrigger = StatementFactory.CreateTriggerAction();
        createTrigger.SetTrigger(trigger);
        statements.Add(createTrigger);
      }
    }


    /// <summary>
    /// The cast assumes the table factory produced an OracleTableDefinition. The history-table flag
    /// comes from IsHistoryTable for this entity set.
    /// </summary>
    protected override void OnCreateTable(TableAction action, EntitySet entitySet)
    {
      ((OracleTableDefinition)action.Table).SetHistoryTable(IsHistoryTable(entitySet));
    }

    protected override ForeignKeyDefinition BuildForeignKey(ReferentialConstraint constraint, EntitySet principalEntitySet, EntitySet dependentEntitySet)
    {
      // The grant is queued before the base builds the key, so the GRANT statement comes before
      // the constraint that needs it.
      AddCascadeDropGrant(principalEntitySet, dependentEntitySet);
      return base.BuildForeignKey(constraint, principalEntitySet, dependentEntitySet);
    }

    /// <summary>
    /// Adds a GRANT only when schema names are not ignored, the delete behaviour is Schema, and
    /// both schema names are non-empty and differ. For example, a dependent table in schema A and a
    /// principal in schema B give GRANT REFERENCES ON &lt;qualified dependent table&gt; TO the
    /// quoted name B.
    /// </summary>
    void AddCascadeDropGrant(EntitySet principalEntitySet, EntitySet dependentEntitySet)
    {
      // principalSchemaName may be null
      if (ProviderSettings.Workarounds().IgnoreSchemaName())
        return;
      if (ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour != DeleteDatabaseBehaviour.Schema)
        return;
      string principalSchemaName = GetSchemaName(principalEntitySet);
      string dependentSchemaName = GetSchemaName(dependentEntitySet);
      if (string.IsNullOrEmpty(dependentSchemaName) || string.IsNullOrEmpty(principalSchemaName))
        return;
      if (dependentSchemaName != principalSchemaName)
      {
        StringBuilder grantCommand = new StringBuilder(100);
        grantCommand.Append("GRANT REFERENCES ON ");
        grantCommand.Append(GetQualifiedTableName(dependentEntitySet));
        grantCommand.Append(" TO ");
        grantCommand.Append(QuoteName(principalSchemaName));
        NamedFlagAction createGrant = new NamedFlagAction();
        createGrant.SetName(grantCommand.ToString());
        statements.Add(createGrant);
      }
    }

    /// <summary>
    /// Returns false on TimesTen, and also when any foreign-key column is CLOB, NCLOB or BLOB.
    /// Otherwise it returns true.
    /// </summary>
    protected override bool ShouldCreateIndex(ForeignKeyDefinition foreignKey, SchemaFactory table)
    {
      // TimesTen never gets foreign-key indexes.
      if (GetServerInfo().ServerType == OracleServerType.TimesTen)
        return false;
      // Table columns are matched by their quoted names against the foreign key's column list, so
      // both must use the same quoting.
      ActionDefinition[] columnsToIndex = table.GetColumns().Where(column => foreignKey.GetColumns().Contains(column.GetQuotedName())).ToArray();
      // LOB could not be in index
      foreach (ActionDefinition column in columnsToIndex)
      {
        string serverType = column.ServerType;
        if (serverType == "CLOB" || serverType == "NCLOB" || serverType == "BLOB")
          return false;
      }
      return true;
    }

    protected override FunctionLoader BuildIndex(ForeignKeyDefinition foreignKey, SchemaFactory table)
    {
      // The cast assumes the base returned an OracleIndexDefinition. The tablespace comes from the
      // global provider config, and a null or empty value leaves the index in the default
      // tablespace.
      OracleIndexDefinition index = (OracleIndexDefinition)base.BuildIndex(foreignKey, table);
      string tableSpaceForFKIndex = OracleEntityProviderConfig.Instance.DatabaseScript.ForeignKey.IndexTablespace;
      if (!string.IsNullOrEmpty(tableSpaceForFKIndex))
        index.SetTablespace(tableSpaceForFKIndex);
      return index;
    }

    protected override ReferentialActionKind GetReferentialAction(ReferentialConstraint constraint)
    {
      ReferentialActionKind action = base.GetReferentialAction(constraint);
      // NoAction is written as no clause (Oracle has no ON DELETE NO ACTION); cascade delete keeps
      // its ON DELETE CASCADE. Every other action passes through unchanged.
      if (action == ReferentialActionKind.NoAction)
        return ReferentialActionKind.None;
      return action;
    }

    #region override abstract methods


    protected override DbDataTable CreateDataTable()
    {
      return new OracleDataTable();
    }

    #endregion


    #region CanDbSchemaBeDropped

    internal override bool HasSchemaSupport()
    {
      // IsDatabaseDeletionSupported returns true, so the result is the same as
      // HasExistingSchemaObjects.
      return IsDatabaseDeletionSupported() && HasExistingSchemaObjects();
    }

    internal bool IsDatabaseDeletionSupported()
    {
      return true;
    }

    /// <summary>
    /// Returns true without querying when the model has no entity sets and the behaviour is not
    /// AllSchemaObjects. Otherwise it counts matching tables and, only when none are found and the
    /// sequence clause is non-empty, counts matching sequences.
    /// </summary>
    internal bool HasExistingSchemaObjects()
    {
      List<EntitySet> entitySets = GetEntitySets();
      // An empty model switches every check to owner-only filters, so any table or sequence in the
      // schemas counts.
      bool deleteAllObjects = entitySets.Count == 0;
      if (deleteAllObjects && ProviderSettings.MigrationHandler.Config.DeleteDatabaseBehaviour != DeleteDatabaseBehaviour.AllSchemaObjects)
      {
        // Cannot check if Oracle database has all seria objects.
        // Conservative result should be returned to trigger DB recreation.  
        return true;
      }
      ClauseBuilder schemaClause;
      ClauseBuilder nameClause;
      GenerateClauseForDbSchemaCheck(entitySets, deleteAllObjects, out schemaClause, out nameClause);
      string query = GetCheckTablesSchemaQuery(schemaClause, deleteAllObjects);
      // ExecuteScalar returns COUNT(*). Convert.ToInt32 handles whichever numeric type the
      // provider returns.
      int count = Convert.ToInt32(ExecuteScalar(query));
      if (count > 0)
        return true;
      // The sequence clause stays empty when sequences are unsupported or no entity set has an
      // identity key, and then the second query is skipped.
      if (!nameClause.IsEmpty)
      {
        string query2 = GetCheckSequenceSchemaQuery(nameClause, deleteAllObjects);
        return Convert.ToInt32(ExecuteScalar(query2)) > 0;
      }
      return count > 0;
    }

    /// <summary>
    /// Both builders come fresh from GetSchemaDefaults. The schema clause gets a (schema, table)
    /// pair for every entity set. The name clause gets a (schema, sequence) pair only for sets with
    /// an identity key, and only when sequences are supported.
    /// </summary>
    void GenerateClauseForDbSchemaCheck(IEnumerable<EntitySet> entitySets, bool deleteAllObjects, out ClauseBuilder schemaClause, out ClauseBuilder nameClause)
    {
      schemaClause = GetSchemaDefaults();
      nameClause = GetSchemaDefaults();
      bool supportSequence = OracleScriptBatchFactory.SupportsSequences(GetServerInfo());
      if (deleteAllObjects)
      {
        // In delete-all mode, a true condition replaces per-table pairs, and the query is later
        // narrowed only by owner.
        schemaClause.AppendTrue();
        if (supportSequence)
          nameClause.AppendTrue();
        return;
      }
      foreach (EntitySet entitySet in entitySets)
      {
        string schemaName = GetSchemaName(entitySet);
        string tableName = GetTableName(entitySet);
        if (string.IsNullOrEmpty(schemaName))
          schemaName = ClauseBuilder.DefaultSchemaName;
        schemaClause.AppendItem(schemaName, tableName);
        if (supportSequence && GetIdentityProperty(entitySet) != null)
        {
          ValidateTableName(entitySet);
          // The raw, unquoted sequence name is used because it is compared with names stored in
          // the catalog.
          string sequenceName = GetSequenceNameExt(entitySet);
          GetTriggerName(entitySet);
          nameClause.AppendItem(schemaName, sequenceName);
        }
      }
    }

    /// <summary>
    /// Chooses the catalog view and column expressions by server type: ALL_TABLES for Oracle and
    /// SYS.TABLES for TimesTen.
    /// </summary>
    string GetCheckTablesSchemaQuery(ClauseBuilder clause, bool deleteAllObjects)
    {
      string dbSchemaFieldName;
      string dbNameFieldName;
      string allTableFromClause;
      if (GetServerInfo().ServerType == OracleServerType.Oracle)
      {
        allTableFromClause = "SYS.ALL_TABLES";
        dbSchemaFieldName = "OWNER";
        dbNameFieldName = "TABLE_NAME";
      }
      else if (GetServerInfo().ServerType == OracleServerType.TimesTen)
      {
        allTableFromClause = "SYS.TABLES";
        // TimesTen catalog columns are padded, so RTRIM is applied before comparing them with model
        // names.
        dbSchemaFieldName = "RTRIM(TBLOWNER)";
        dbNameFieldName = "RTRIM(TBLNAME)";
      }
      else
      {
        throw OracleErrorFactory.NotSupported(GetServerInfo().ServerType);
      }

      StringBuilder query = new StringBuilder(200);
      query.AppendLine("SELECT COUNT(*)");
      query.Append("  FROM ");
      query.AppendLine(allTableFromClause);
      query.Append(" WHERE ");
      // Delete-all mode filters only by owner. Otherwise the query matches the exact owner and
      // table pairs.
      if (deleteAllObjects)
        query.Append(clause.CombineBySchemaOnly(dbSchemaFieldName));
      else
        query.Append(clause.Combine(dbSchemaFieldName, dbNameFieldName));
      return query.ToString();
    }

    string GetCheckSequenceSchemaQuery(ClauseBuilder clause, bool deleteAllObjects)
    {
      StringBuilder query = new StringBuilder(200);
      query.AppendLine("SELECT COUNT(*)");
      query.Append("  FROM ");
      query.AppendLine("SYS.ALL_SEQUENCES");
      query.Append(" WHERE ");
      if (deleteAllObjects)
      {
        query.Append(clause.CombineBySchemaOnly("SEQUENCE_OWNER"));
        // In full-drop mode, sequences whose names contain $$ are not counted, which matches the
        // filter WriteDropSchemaObjects uses when dropping.
        if (GetServerInfo().IsFullDropMode())
          query.Append(" AND SEQUENCE_NAME NOT LIKE '%$$%'");
      }
      else
        query.Append(clause.Combine("SEQUENCE_OWNER", "SEQUENCE_NAME"));
      return query.ToString();
    }

    /// <summary>
    /// Builds the same table-count query as HasExistingSchemaObjects. The sequence clause is built
    /// but not used.
    /// </summary>
    protected override string BuildTableNameList(IEnumerable<EntitySet> entitySets, bool deleteAllObjects)
    {
      ClauseBuilder schemaClause;
      ClauseBuilder nameClause;
      GenerateClauseForDbSchemaCheck(entitySets, deleteAllObjects, out schemaClause, out nameClause);
      return GetCheckTablesSchemaQuery(schemaClause, deleteAllObjects);
    }

    /// <summary>
    /// Counts rows in DBA_USERS whose USERNAME matches the schemas held in the clause.
    /// </summary>
    string GetCheckUserSchemaQuery(ClauseBuilder clause)
    {
      StringBuilder query = new StringBuilder(250);
      query.AppendLine("SELECT COUNT(*)");
      query.Append("  FROM ");
      query.AppendLine("SYS.DBA_USERS");
      query.Append(" WHERE ");
      query.Append(clause.CombineBySchemaOnly("USERNAME"));
      return query.ToString();
    }

    #endregion CanDbSchemaBeDropped


    #region Sequence Generation

    protected override void DropTable(EntitySet entitySet)
    {
      // The base drop comes first, then the sequence drop. No trigger drop is queued, because
      // Oracle drops a table's triggers along with the table.
      base.DropTable(entitySet);

      ValidateTableName(entitySet);

      // Uses the same identity test as CreateTable, so a sequence is dropped only for a key that
      // would have received one.
      if (GetIdentityProperty(entitySet) == null)
        return;

      if (OracleScriptBatchFactory.SupportsSequences(GetServerInfo()))
      {
        string sequenceName = QualifyWithSchema(entitySet, GetSequenceName(entitySet));

        // The action carries only the schema-qualified, quoted sequence name. The statement
        // factory decides how it is written.
        FlagAction command = StatementFactory.CreateFlagAction();
        command.SetObjectName(sequenceName);
        statements.Add(command);
      }
    }

    #endregion


    #region CreateStoreSchema

    /// <summary>
    /// Collects the dependent table of each association, that is the end matching the constraint's
    /// ToRole, so only foreign keys owned by model tables are dropped. Everything goes into a
    /// single PL/SQL block.
    /// </summary>
    protected override void DropForeignKeys()
    {
      OracleClauseBuilder constraintsBuilder = new OracleClauseBuilder(GetServerInfo());

      foreach (AssociationSet association in GetAssociationSets())
      {
        // Single throws if an association has zero constraints or more than one.
        ReferentialConstraint constraint = association.ElementType.ReferentialConstraints.Single();
        EntitySet entitySet = association.AssociationSetEnds.Where(v => (object)v.CorrespondingAssociationEndMember == (object)constraint.ToRole).Single().EntitySet;
        // Raw names are used because the builder compares them with unquoted catalog values.
        string schemaName = GetRawName(GetSchemaName(entitySet));
        string objectName = GetRawName(GetTableName(entitySet));

        if (string.IsNullOrEmpty(schemaName))
          schemaName = ClauseBuilder.DefaultSchemaName;
        constraintsBuilder.AppendItem(schemaName, objectName);
      }

      StringBuilder createSchema = new StringBuilder(500);

      if (GetServerInfo().ServerType == OracleServerType.Oracle)
      {
        // CONSTRAINT_TYPE 'R' selects referential constraints. Each one is dropped with
        // EXEC_DDL_STATEMENT, with the owner, table and constraint names double-quoted.
        createSchema.Append("BEGIN\n");
        createSchema.Append("  FOR c IN (\n");
        createSchema.Append("SELECT c.OWNER, c.TABLE_NAME, c.CONSTRAINT_NAME\n");
        createSchema.Append("  FROM SYS.ALL_CONSTRAINTS c\n");
        createSchema.Append(" WHERE c.CONSTRAINT_TYPE = 'R'\n");
        createSchema.Append("   AND ");

        createSchema.Append(constraintsBuilder.Combine("c.OWNER", "c.TABLE_NAME"));
        createSchema.Append("\n");
        createSchema.Append("  )\n");
        createSchema.Append("  LOOP\n");
        createSchema.Append("    SYS.DBMS_UTILITY.EXEC_DDL_STATEMENT(");
        createSchema.Append(" 'ALTER TABLE \"' || c.OWNER || '\".\"' || c.TABLE_NAME ||");
        createSchema.Append(" '\" DROP CONSTRAINT \"' || c.CONSTRAINT_NAME || '\"' ");
        createSchema.Append(")");
        createSchema.Append(";\n");
        createSchema.Append("  END LOOP;\n");
        createSchema.Append("END;\n");
      }
      else if (GetServerInfo().ServerType == OracleServerType.TimesTen)
      {
        // On TimesTen, foreign keys are read from SYS.INDEXES joined to SYS.TABLES. Rows flagged as
        // primary or unique are excluded. The matching rows are bulk-collected into a PL/SQL table
        // before any constraint is dropped, so the drops do not run while the cursor over those
        // same catalog rows is still open.
        createSchema.Append("DECLARE\n");
        createSchema.Append("  CURSOR fkCursor IS\n");
        createSchema.Append("    SELECT RTRIM(i.IXOWNER) AS OWNER, RTRIM(t.TBLNAME) AS TABLE_NAME, RTRIM(i.IXNAME) AS CONSTRAINT_NAME\n");
        createSchema.Append("      FROM SYS.INDEXES i, SYS.TABLES t\n");
        createSchema.Append("     WHERE i.TBLID = t.TBLID\n");
        createSchema.Append("       AND i.SYS6 <> 0\n");
        createSchema.Append("       AND DECODE(CAST(i.ISPRIMARY AS VARCHAR2(1)), CHR(1), 1, 0) = 0\n");
        createSchema.Append("       AND DECODE(CAST(i.ISUNIQUE AS VARCHAR2(1)), CHR(1), 1, 0) = 0\n");
        createSchema.Append("       AND ");
        createSchema.Append(constraintsBuilder.Combine("RTRIM(i.IXOWNER)", "RTRIM(t.TBLNAME)"));
        createSchema.Append(";\n");
        createSchema.Append("  TYPE fkTableType IS TABLE OF fkCursor%ROWTYPE INDEX BY BINARY_INTEGER;\n");
        createSchema.Append("  fkData fkTableType;\n");
        createSchema.Append("BEGIN\n");
        createSchema.Append("  OPEN fkCursor;\n");
        createSchema.Append("  FETCH fkCursor BULK COLLECT INTO fkData;\n");
        createSchema.Append("  CLOSE fkCursor;\n");
        createSchema.Append("  FOR i IN 1..fkData.COUNT\n");
        createSchema.Append("  LOOP\n");
        createSchema.Append("    EXECUTE IMMEDIATE ");
        createSchema.Append(" 'ALTER TABLE \"' || fkData(i).OWNER || '\".\"' || fkData(i).TABLE_NAME ||");
        createSchema.Append(" '\" DROP CONSTRAINT \"' || fkData(i).CONSTRAINT_NAME || '\"';\n");
        createSchema.Append("  END LOOP;\n");
        createSchema.Append("END;\n");
      }
      else
      {
        // Any server type other than Oracle or TimesTen fails here. No foreign-key drop statement
        // is queued for it.
        throw OracleErrorFactory.NotSupported(GetServerInfo().ServerType);
      }

      // The whole PL/SQL block travels as the name of a single action, so it runs as one
      // statement.
      NamedFlagAction addCommand = StatementFactory.CreateRenameAction();
      addCommand.SetName(createSchema.ToString());
      statements.Add(addCommand);
    }
    protected override List<string> GetExcludedSchemas()
    {
      // Reads the Name column of the Users schema collection, giving the list of schemas to
      // exclude.
      return base.GetSchemaColumnValues("Users", "Name");
    }

    protected override string DropSchemasComment
    {
      get { return "Creating all schemas (users)"; }
    }

    protected override string DropSchemaContentsComment
    {
      get { return "Deleting all schemas (users)"; }
    }

    public override string DropSchemaObjectsComment
    {
      get { return "Deleting all schema objects"; }
    }

    /// <summary>
    /// Drops tables and sequences owned by the given schemas in one PL/SQL block. In full-drop mode
    /// sequences containing $$ are kept, or no sequences are dropped when sequences are
    /// unsupported. For example, table T in schema A becomes DROP TABLE "A"."T" CASCADE
    /// CONSTRAINTS.
    /// </summary>
    protected override void WriteDropSchemaObjects(List<string> schemaNames)
    {
      OracleClauseBuilder clauseBuilder = new OracleClauseBuilder(GetServerInfo());
      clauseBuilder.AppendSchemas(schemaNames);
      StringBuilder dropSchema = new StringBuilder(1000);

      dropSchema.Append("DECLARE\n");
      dropSchema.Append("  ADDITIONAL_COMMAND VARCHAR2(128);\n");
      dropSchema.Append("BEGIN\n");
      dropSchema.Append("  FOR c IN (\n");
      dropSchema.Append("SELECT c.OWNER, c.OBJECT_NAME, c.OBJECT_TYPE\n");
      dropSchema.Append("  FROM SYS.ALL_OBJECTS c\n");
      if (GetServerInfo().IsFullDropMode())
      {
        if (OracleScriptBatchFactory.SupportsSequences(GetServerInfo()))
          dropSchema.Append(" WHERE (c.OBJECT_TYPE = 'TABLE' OR (c.OBJECT_TYPE = 'SEQUENCE' AND c.OBJECT_NAME NOT LIKE '%$$%'))\n");
        else
          dropSchema.Append(" WHERE c.OBJECT_TYPE = 'TABLE'\n");
      }
      else
        dropSchema.Append(" WHERE c.OBJECT_TYPE IN ('TABLE', 'SEQUENCE')\n");

      dropSchema.Append("   AND ");
      dropSchema.Append(clauseBuilder.CombineBySchemaOnly("c.OWNER"));
      dropSchema.Append('\n');
      dropSchema.Append("  )\n");
      dropSchema.Append("  LOOP\n");
      // INSTR returns 1 only when the name starts with BIN$, so those objects are skipped.
      dropSchema.Append("    IF INSTR(c.OBJECT_NAME, 'BIN$') != 1 THEN\n");
      dropSchema.Append("      IF c.OBJECT_TYPE = 'TABLE' THEN\n");
      // CASCADE CONSTRAINTS lets a table be dropped while other tables still reference it, so the
      // loop's order does not matter.
      dropSchema.Append("        ADDITIONAL_COMMAND := ' CASCADE CONSTRAINTS';\n");
      dropSchema.Append("      ELSE\n");
      dropSchema.Append("        ADDITIONAL_COMMAND := '';\n");
      dropSchema.Append("      END IF;\n");
      dropSchema.Append("      SYS.DBMS_UTILITY.EXEC_DDL_STATEMENT(");
      dropSchema.Append(" 'DROP ' || c.OBJECT_TYPE || ' \"' || c.OWNER || '\".\"' || c.OBJECT_NAME ||");
      dropSchema.Append(" '\"' || ADDITIONAL_COMMAND");
      dropSchema.Append(" );\n");

      dropSchema.Append("    END IF;\n");
      dropSchema.Append("  END LOOP;\n");
      dropSchema.Append("END;\n");

      NamedFlagAction addCommand = StatementFactory.CreateRenameAction();
      addCommand.SetName(dropSchema.ToString());
      statements.Add(addCommand);
    }

    #endregion


    #region supporting methods for Oracle IDENTITY generation

    /// <summary>
    /// Gets identity property or null.
    /// </summary>
    EdmProperty GetIdentityProperty(EntitySet entitySet)
    {
      // Returns a property only when exactly one key property has the Identity pattern and its
      // type is int, int64, decimal, tt_integer or tt_bigint. Two identity keys, or an unlisted
      // type, give null, and then no sequence is used.
      IEnumerable<EdmProperty> propertiesWithIdentity = EdmMetadataExtensions.GetKeyProperties(entitySet.ElementType).Where(property => EdmMetadataExtensions.GetStoreGeneratedPattern(property) == StoreGeneratedPattern.Identity);
      if (propertiesWithIdentity.Count() != 1)
        return null;

      EdmProperty identityProperty = propertiesWithIdentity.First();
      string typeName = identityProperty.TypeUsage.EdmType.Name;
      if (typeName == "int" || typeName == "int64" || typeName == "decimal" || typeName == "tt_integer" || typeName == "tt_bigint")
        return identityProperty;
      return null;
    }

    string GetSequenceName(EntitySet entitySet)
    {
      return QuoteName(GetSequenceNameExt(entitySet));
    }

    string GetSequenceNameExt(EntitySet entitySet)
    {
      // Builds the name from the prefix, the table name and the suffix, cut to the maximum
      // sequence name length. The result is raw, and GetSequenceName adds the quotes.
      string nameExt = GetTableName(entitySet) + IdentityNaming.SequenceSuffix;
      return GetRawName(GetLimitedIdentifier(ObjectNameAffixes.SequencePrefix, nameExt, Options.MaxSequenceNameLength()));
    }

    string GetTriggerName(EntitySet entitySet)
    {
      string nameExt = GetTableName(entitySet) + IdentityNaming.TriggerSuffix;
      // Uses the same pattern as the sequence name with the trigger prefix, suffix and length
      // limit, then quotes the name and qualifies it with the schema.
      return QualifyWithSchema(entitySet, QuoteName(GetRawName(GetLimitedIdentifier(ObjectNameAffixes.TriggerPrefix, nameExt, Options.MaxTriggerNameLength()))));
    }

    /// <summary>
    /// Adds the quoted raw schema and a dot only when the entity set has a schema. Otherwise the
    /// name is returned unchanged.
    /// </summary>
    string QualifyWithSchema(EntitySet entitySet, string name)
    {
      string schema = GetSchemaName(entitySet);
      if (!string.IsNullOrEmpty(schema))
        name = QuoteName(GetRawName(schema)) + "." + name;
      return name;
    }

    #endregion


    #region Quote, Delimit, Enquote Overridden

    protected override string QuoteName(string identifier)
    {
      return OracleIdentifiers.QuoteIdentifier(identifier);
    }

    protected override string NormalizeName(string identifier)
    {
      return OracleIdentifiers.Normalize(identifier);
    }

    #endregion

    protected override ProviderOptions GetProviderOptions()
    {
      return OracleProviderOptions.FromContext(GetServerInfo());
    }
    protected override ClauseBuilder GetSchemaDefaults()
    {
      return new OracleClauseBuilder(GetServerInfo());
    }
    protected override ScriptBatchFactory GetScriptBatchFactory()
    {
      return new OracleScriptBatchFactory(GetServerInfo());
    }
    protected override ProviderServicesBase GetTableFactory()
    {
      return OracleProviderServices2.Instance;
    }
    protected override DbActionFactory GetStatementFactory()
    {
      return OracleActionFactory.Instance;
    }
    protected override StatementFormatter GetStatementFormatter()
    {
      // The formatter's options are built from the same server context as GetProviderOptions.
      return new OracleStatementFormatter(OracleProviderOptions.FromContext(GetServerInfo()));
    }

    /// <summary>
    /// strongly typed
    /// </summary>
    protected CommandContext GetServerInfo()
    {
      // The cast assumes the provider info is a CommandContext. Every server-type branch in this
      // class reads it through here.
      return (CommandContext)GetProviderInfo();
    }

    protected OracleConnection GetOracleConnection()
    {
      return (OracleConnection)Connection;
    }
  }
}
