/*
 * Generates DDL scripts for Oracle and TimesTen from an Entity Framework store model, on top of a
 * generic script generator whose inherited `statements` list collects each command in the order
 * the overrides run. On create, an entity set with a single numeric identity key also gets a
 * sequence and a trigger that fills the key on insert. A foreign key across schemas first gets a
 * GRANT REFERENCES command. On delete, COUNT queries against the data dictionary decide whether
 * matching objects exist, and PL/SQL blocks drop foreign keys or every table and sequence in
 * chosen schemas. The create and drop paths share the same name helpers, so a dropped sequence or
 * trigger carries exactly the name it was created with.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.Linq;
using System.Text;
using Devart.Common;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleDdlGenerator2 : DdlScriptGenerator
  {
    #region .ctor

    /// <summary>
    /// Passes null for both the connection and the command timeout, so only the connection-aware
    /// constructor below supplies what ExecuteScalar in HasSchemaObjects works against.
    /// </summary>
    internal OracleDdlGenerator2(StoreItemCollection itemCollection, OracleProviderManifest providerManifest)
      : this(itemCollection, null, null, providerManifest)
    {
    }

    internal OracleDdlGenerator2(StoreItemCollection itemCollection, DbConnection connection, int? commandTimeout, OracleProviderManifest providerManifest)
      : base(itemCollection, connection, commandTimeout, providerManifest)
    {
    }

    #endregion

    #region DDL

    protected override void AppendCreateTable(EntitySet entitySet)
    {
      // The base CREATE TABLE is added first, so the sequence and trigger that refer to the table
      // come after it in the script.
      base.AppendCreateTable(entitySet);
      ApplyTableName(entitySet);
      // Null unless the key has exactly one identity column of an integer-like type; any other key
      // gets a plain table with no sequence or trigger.
      EdmProperty primaryKeyProperty = FindUniqueSequencePk(entitySet);
      if (primaryKeyProperty == null)
        return;
      if (OracleDdlGenerator.UsesIdentityTrigger(TypeMapper))
      {
        // sequenceName is quoted but not schema-qualified and goes into the trigger body, while
        // fullSequenceName, qualified when the set has a schema, labels the CREATE SEQUENCE
        // command.
        string sequenceName = GetSequenceName(entitySet);
        string fullSequenceName = GetFullSequenceName(entitySet, sequenceName);

        NumericSpec sequence = ObjectFactory.DefaultSequence();
        sequence.SetLabel(fullSequenceName);
        ProcedureDefinition defineSequenceTask = StatementFactory.CreateProcedureDefinition();
        defineSequenceTask.SetSpec(sequence);
        statements.Add(defineSequenceTask);

        ReferenceEntity trigger = ObjectFactory.DefaultTrigger();
        trigger.SetLabel(GetAutoincrementName(entitySet));
        trigger.SetIdentifier(GetQualifiedName(entitySet));
        // The trigger body reads the next sequence value into the new row's key column, whose name
        // is normalized and then quoted before it is inserted.
        trigger.SetTarget(string.Format(
          "  SELECT {0}.NEXTVAL INTO :NEW.{1} FROM DUAL;",
          sequenceName,
          QuoteIdentifier(NormalizeName(primaryKeyProperty.Name))));
        TriggerDefinition defineIdentityTask = StatementFactory.CreateTriggerDefinition();
        defineIdentityTask.SetTrigger(trigger);
        statements.Add(defineIdentityTask);
      }
    }

    /// <summary>
    /// The cast throws InvalidCastException unless the table entity is an OracleTableEntity; the
    /// lock flag follows IsDefaultSchema of the association set source.
    /// </summary>
    protected override void ConfigureTableStatement(DbTableAction table, EntitySet associationSetSource)
    {
      ((OracleTableEntity)table.Table).SetLocked(IsDefaultSchema(associationSetSource));
    }

    protected override ConstraintEntity CreateForeignKey(ReferentialConstraint constraint, EntitySet setDependent, EntitySet setPrincipal)
    {
      // The grant, when one is needed, is added to statements before the base builds the
      // constraint object.
      DefineForeignKeyIndexConditions(setDependent, setPrincipal);
      return base.CreateForeignKey(constraint, setDependent, setPrincipal);
    }

    private void DefineForeignKeyIndexConditions(EntitySet setDependent, EntitySet setPrincipal)
    {
      // No grant is made when the GrantTablesPermission workaround is on, or when the delete
      // behaviour is anything but Schema.
      if (ComponentRegistry.Workarounds.GrantTablesPermission)
        return;
      if (ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() != global::Devart.Common.Entity.DeleteDatabaseBehaviour.Schema)
        return;

      string schemaDependent = GetEntitySchemaName(setDependent);
      string schemaPrincipal = GetEntitySchemaName(setPrincipal);
      // With either schema empty the two sets cannot be compared as named schemas, so no grant is
      // made.
      if (string.IsNullOrEmpty(schemaPrincipal) || string.IsNullOrEmpty(schemaDependent))
        return;

      // The REFERENCES grant goes to the schema of setDependent on the table of setPrincipal.
      // Without it, creating the cross-schema foreign key would fail for lack of privilege.
      if (schemaPrincipal != schemaDependent)
      {
        // Builds the raw SQL text, for example GRANT REFERENCES ON the qualified principal table
        // TO the quoted dependent schema, and carries it as the label of a SynonymDefinition
        // command.
        StringBuilder sb = new StringBuilder(100);
        sb.Append("GRANT REFERENCES ON ");
        sb.Append(GetQualifiedName(setPrincipal));
        sb.Append(" TO ");
        sb.Append(QuoteIdentifier(schemaDependent));
        SynonymDefinition permissionCommand = new SynonymDefinition();
        permissionCommand.SetLabel(sb.ToString());
        statements.Add(permissionCommand);
      }

    }

    protected override bool ShouldCreateIndex(ConstraintEntity dbConstraint, TableEntity processor)
    {
      // TimesTen never gets an index on a foreign key.
      if (TypeMapper.ServerType == OracleServerType.TimesTen)
        return false;

      // Picks the table's columns named in the constraint whose server type is CLOB, NCLOB or
      // BLOB; for a constraint on (ID, DOC) where DOC is a BLOB the array holds one entry and no
      // index is created.
      ColumnInfo[] pkBlobColumns = processor.GetEntries().Where(p => dbConstraint.GetItems().Contains(p.GetLabel()))
        .Where(p => p.ServerType == "CLOB" || p.ServerType == "NCLOB" || p.ServerType == "BLOB")
        .ToArray();
      bool hasPkBlob = pkBlobColumns.Length > 0;
      return !hasPkBlob;
    }

    protected override SequenceEntity CreateForeignKeyIndex(ConstraintEntity dbConstraint, TableEntity table)
    {
      // The cast assumes the base returns an OracleIndexDefinition; the configured index
      // tablespace is applied only when it is non-empty.
      var constraint = (OracleIndexDefinition)base.CreateForeignKeyIndex(dbConstraint, table);
      string indexParams = OracleEntityProviderConfig.Instance.DatabaseScript.ForeignKey.IndexTablespace;
      if (!string.IsNullOrEmpty(indexParams))
        constraint.SetTablespace(indexParams);
      return constraint;
    }

    protected override DeleteRule GetForeignKeyAction(ReferentialConstraint constraint)
    {
      // NoAction becomes Restrict; every other rule, such as Cascade, passes through unchanged.
      DeleteRule kind = base.GetForeignKeyAction(constraint);
      return kind == DeleteRule.NoAction
        ? DeleteRule.Restrict
        : kind;
    }

    protected override DbDataTable GetDataTable()
    {
      return new OracleDataTable();
    }

    #endregion

    #region Deletion

    internal override bool SupportsIdentity()
    {
      // AlwaysSupported returns true, so the result is exactly that of HasSchemaObjects.
      return AlwaysSupported() && HasSchemaObjects();
    }

    internal bool AlwaysSupported()
    {
      return true;
    }

    internal bool HasSchemaObjects()
    {
      // An empty list of entity sets switches to "all" mode, where the filters cover whole schemas
      // instead of named tables.
      List<EntitySet> entitySets = GetEntitySets();
      bool all = entitySets.Count == 0;
      // In "all" mode the answer is true without any query unless the delete behaviour is
      // AllSchemaObjects.
      if (all && ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() != global::Devart.Common.Entity.DeleteDatabaseBehaviour.AllSchemaObjects)
      {
        return true;
      }

      EntitySchemaFilter criteriaNotDefining, criteriaDefining;
      DefineTableNameCriteriaBuilders(entitySets, all, out criteriaNotDefining, out criteriaDefining);

      string selectTablesCommandCount = GenerateTableSelectCommand(criteriaNotDefining, all);
      int countNotDefining = Convert.ToInt32(ExecuteScalar(selectTablesCommandCount));
      // A single matching table is enough, so the sequence query runs only when no table matched.
      if (countNotDefining > 0)
        return true;

      // Here countNotDefining is zero, so a frozen sequence filter yields false without querying
      // sequences.
      if (criteriaDefining.IsFrozen())
        return countNotDefining > 0;

      string selectSequenceCommandCount = GenerateSequenceSelectCommand(criteriaDefining, all);
      int countNotSequence = Convert.ToInt32(ExecuteScalar(selectSequenceCommandCount));
      return countNotSequence > 0;
    }

    /// <summary>
    /// Builds a table filter and a sequence filter from one pass; the sequence filter gets entries
    /// only when ResolveIdentityTrigger allows sequences. In "all" mode each filter holds just the
    /// current schema. Otherwise every set adds (schema, table) to the table filter, with an empty
    /// schema replaced by CurrentSchemaMarker, and a set with a qualifying key also adds (schema,
    /// sequence base name) to the sequence filter.
    /// </summary>
    private void DefineTableNameCriteriaBuilders(IEnumerable<EntitySet> entitySets, bool all, out EntitySchemaFilter criteriaNotDefining, out EntitySchemaFilter criteriaDefining)
    {
      criteriaNotDefining = CreateDefaultSchemaNames();
      criteriaDefining = CreateDefaultSchemaNames();
      bool canDefineSequences = OracleDdlGenerator.ResolveIdentityTrigger(TypeMapper);

      if (all)
      {
        criteriaNotDefining.AddCurrentSchema();
        if (canDefineSequences)
          criteriaDefining.AddCurrentSchema();
      }
      else
      {
        foreach (EntitySet entitySet in entitySets)
        {
          string schema = GetEntitySchemaName(entitySet);
          string tableName = GetEntityTableName(entitySet);
          if (string.IsNullOrEmpty(schema))
            schema = EntitySchemaFilter.CurrentSchemaMarker;
          criteriaNotDefining.AddSchemaObject(schema, tableName);
          if (canDefineSequences)
          {
            if (FindUniqueSequencePk(entitySet) != null)
            {
              ApplyTableName(entitySet);
              // The unquoted base name is used because the filter compares against names as stored
              // in the dictionary.
              string sequenceTableName = GetSequenceBaseName(entitySet);
              GetAutoincrementName(entitySet);
              criteriaDefining.AddSchemaObject(schema, sequenceTableName);
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns text such as SELECT COUNT(*), FROM SYS.ALL_TABLES, WHERE plus the filter, with the
    /// owner-only filter in "all" mode and the owner-and-name filter otherwise.
    /// </summary>
    private string GenerateTableSelectCommand(EntitySchemaFilter builder, bool all)
    {
      string tablesVocabulary, ownerColumn, objectColumn;
      if (TypeMapper.ServerType == OracleServerType.Oracle)
      {
        tablesVocabulary = "SYS.ALL_TABLES";
        ownerColumn = "OWNER";
        objectColumn = "TABLE_NAME";
      }
      else if (TypeMapper.ServerType == OracleServerType.TimesTen)
      {
        // TimesTen reads SYS.TABLES and applies RTRIM to owner and name, removing trailing blanks
        // before they are compared.
        tablesVocabulary = "SYS.TABLES";
        ownerColumn = "RTRIM(TBLOWNER)";
        objectColumn = "RTRIM(TBLNAME)";
      }
      else
      {
        // Any other server type stops generation with an exception.
        throw ExceptionFactory.CreateUnexpectedServerTypeException(TypeMapper.ServerType);
      }

      StringBuilder countText = new StringBuilder(200);
      countText.AppendLine("SELECT COUNT(*)");
      countText.Append("  FROM ");
      countText.AppendLine(tablesVocabulary);
      countText.Append(" WHERE ");

      if (all)
        countText.Append(builder.BuildFilter(ownerColumn));
      else
        countText.Append(builder.BuildFilter(ownerColumn, objectColumn));

      return countText.ToString();
    }

    /// <summary>
    /// Always reads SYS.ALL_SEQUENCES whatever the server type; on Oracle 12 or later the "all"
    /// mode query also skips sequence names containing $$.
    /// </summary>
    private string GenerateSequenceSelectCommand(EntitySchemaFilter builder, bool all)
    {
      StringBuilder countText = new StringBuilder(200);
      countText.AppendLine("SELECT COUNT(*)");
      countText.Append("  FROM ");
      countText.AppendLine("SYS.ALL_SEQUENCES");
      countText.Append(" WHERE ");

      if (all)
      {
        countText.Append(builder.BuildFilter("SEQUENCE_OWNER"));
        if (TypeMapper.IsOracle12OrLater)
          countText.Append(" AND SEQUENCE_NAME NOT LIKE '%$$%'");
      }
      else
      {
        countText.Append(builder.BuildFilter("SEQUENCE_OWNER", "SEQUENCE_NAME"));
      }

      return countText.ToString();
    }

    protected override string RenderEntitySets(IEnumerable<EntitySet> entitySets, bool all)
    {
      EntitySchemaFilter criteria, criteriaDefining;
      // Only the table filter is used; the sequence filter built alongside it is discarded.
      DefineTableNameCriteriaBuilders(entitySets, all, out criteria, out criteriaDefining);
      return GenerateTableSelectCommand(criteria, all);
    }

    protected override void AddDropTable(EntitySet entitySet)
    {
      // The base DROP TABLE comes first, then the command for the sequence, named through the same
      // helpers as in AppendCreateTable.
      base.AddDropTable(entitySet);
      ApplyTableName(entitySet);
      EdmProperty primaryKeyProperty = FindUniqueSequencePk(entitySet);
      if (primaryKeyProperty == null)
        return;
      if (OracleDdlGenerator.ResolveIdentityTrigger(TypeMapper))
      {
        string sequenceName = GetFullSequenceName(entitySet, GetSequenceName(entitySet));
        NegatedPredicate dropCommandText = StatementFactory.CreateNegatedPredicate();
        dropCommandText.SetSource(sequenceName);
        statements.Add(dropCommandText);
      }
    }

    protected override void DropForeignKeys()
    {
      // Collects the dependent table of each association set so the generated block drops only
      // foreign keys owned by those tables.
      UserSchemaFilter criteria = new UserSchemaFilter(TypeMapper);
      foreach (AssociationSet associationSet in GetAssociationSets())
      {
        // Single throws unless the association has exactly one referential constraint, and again
        // unless exactly one end matches its ToRole.
        ReferentialConstraint constraint = associationSet.ElementType.ReferentialConstraints.Single();
        EntitySet dependentSet = associationSet.AssociationSetEnds
          .Where(end => end.CorrespondingAssociationEndMember == constraint.ToRole)
          .Single().EntitySet;
        // Schema and table are normalized before they enter the filter; an empty schema falls back
        // to CurrentSchemaMarker.
        string schema = NormalizeName(GetEntitySchemaName(dependentSet));
        string tableName = NormalizeName(GetEntityTableName(dependentSet));
        if (string.IsNullOrEmpty(schema))
          schema = EntitySchemaFilter.CurrentSchemaMarker;
        criteria.AddSchemaObject(schema, tableName);
      }

      string deleteBlockText;

      if (TypeMapper.ServerType == OracleServerType.Oracle)
      {
        // Loops over ALL_CONSTRAINTS of type 'R' within the filter and runs ALTER TABLE ... DROP
        // CONSTRAINT with owner, table and constraint each wrapped in double quotes.
        deleteBlockText = string.Format(@"BEGIN" + "\n" +
          "  FOR c IN (" + "\n" +
          @"SELECT c.OWNER, c.TABLE_NAME, c.CONSTRAINT_NAME" + "\n" +
          @"  FROM SYS.ALL_CONSTRAINTS c" + "\n" +
          @" WHERE c.CONSTRAINT_TYPE = 'R'" + "\n" +
          "   AND {0}" + "\n" +
          @"  )" + "\n" +
          "  LOOP" + "\n" +
          "    SYS.DBMS_UTILITY.EXEC_DDL_STATEMENT(" +
          @" 'ALTER TABLE ""' || c.OWNER || '"".""' || c.TABLE_NAME ||" +
          @" '"" DROP CONSTRAINT ""' || c.CONSTRAINT_NAME || '""' " +
          ")" +
          ";\n" +
          "  END LOOP;\n" +
          "END;\n",
          criteria.BuildFilter("c.OWNER", "c.TABLE_NAME")
          );
      }
      else if (TypeMapper.ServerType == OracleServerType.TimesTen)
      {
        // Reads foreign-key rows from SYS.INDEXES joined to SYS.TABLES, leaving out primary and
        // unique indexes, bulk-collects them into an array, and only then loops to execute each
        // DROP CONSTRAINT.
        deleteBlockText = string.Format(@"DECLARE" + "\n"+
          "  CURSOR fkCursor IS" + "\n" +
          @"    SELECT RTRIM(i.IXOWNER) AS OWNER, RTRIM(t.TBLNAME) AS TABLE_NAME, RTRIM(i.IXNAME) AS CONSTRAINT_NAME" + "\n" +
          @"      FROM SYS.INDEXES i, SYS.TABLES t" + "\n" +
          @"     WHERE i.TBLID = t.TBLID" + "\n" +
          @"       AND i.SYS6 <> 0" + "\n" +
          @"       AND DECODE(CAST(i.ISPRIMARY AS VARCHAR2(1)), CHR(1), 1, 0) = 0" + "\n" +
          @"       AND DECODE(CAST(i.ISUNIQUE AS VARCHAR2(1)), CHR(1), 1, 0) = 0" + "\n" +
          @"       AND {0}" +
          ";" + "\n" + 
          "  TYPE fkTableType IS TABLE OF fkCursor%ROWTYPE INDEX BY BINARY_INTEGER;\n" +
          "  fkData fkTableType;\n" +
          "BEGIN\n" +
          "  OPEN fkCursor;" + "\n" +
          "  FETCH fkCursor BULK COLLECT INTO fkData;" + "\n" +
          "  CLOSE fkCursor;" + "\n" +
          "  FOR i IN 1..fkData.COUNT" + "\n" +
          "  LOOP" + "\n" +
          "    EXECUTE IMMEDIATE " +
          @" 'ALTER TABLE ""' || fkData(i).OWNER || '"".""' || fkData(i).TABLE_NAME ||"+ 
          @" '"" DROP CONSTRAINT ""' || fkData(i).CONSTRAINT_NAME || '""'" +
          ";\n" +
          @"  END LOOP;" + "\n" +
          @"END;" + "\n",
          criteria.BuildFilter("RTRIM(i.IXOWNER)", "RTRIM(t.TBLNAME)")
          );
      }
      else
      {
        throw ExceptionFactory.CreateUnexpectedServerTypeException(TypeMapper.ServerType);
      }

      // The whole block goes out as one command, carried as the label of a SynonymDefinition like
      // the grant text.
      SynonymDefinition deleteBlock = StatementFactory.CreateSynonymDefinition();
      deleteBlock.SetLabel(deleteBlockText);
      statements.Add(deleteBlock);
    }

    protected override List<string> GetExcludedNames()
    {
      return GetSchemaNames("Users", "Name");
    }

    protected override string CreateCommentHeader
    {
      get { return "Creating all schemas (users)"; }
    }

    protected override string DropCommentHeader
    {
      get { return "Deleting all schemas (users)"; }
    }

    public override string ForeignKeyCommentHeader
    {
      get { return "Deleting all schema objects"; }
    }

    protected override void DropAllSchemaObjects(List<string> schemas)
    {
      // The filter is limited to the schemas passed in, so objects in other schemas are never
      // selected.
      UserSchemaFilter criteria = new UserSchemaFilter(TypeMapper);
      criteria.SetSchemas(schemas);
      StringBuilder dropText = new StringBuilder(1000);
      dropText.Append("DECLARE\n");
      dropText.Append("  ADDITIONAL_COMMAND VARCHAR2(128);\n");
      dropText.Append("BEGIN\n");
      dropText.Append("  FOR c IN (\n");
      dropText.Append("SELECT c.OWNER, c.OBJECT_NAME, c.OBJECT_TYPE\n");
      dropText.Append("  FROM SYS.ALL_OBJECTS c\n");
      // On 12 or later sequences are dropped only when identity triggers resolve, and then names
      // containing $$ are skipped; older servers drop every table and sequence in the filter.
      if (TypeMapper.IsOracle12OrLater)
      {
        if (OracleDdlGenerator.ResolveIdentityTrigger(TypeMapper))
          dropText.Append(" WHERE (c.OBJECT_TYPE = 'TABLE' OR (c.OBJECT_TYPE = 'SEQUENCE' AND c.OBJECT_NAME NOT LIKE '%$$%'))\n");
        else
          dropText.Append(" WHERE c.OBJECT_TYPE = 'TABLE'\n");
      }
      else
      {
        dropText.Append(" WHERE c.OBJECT_TYPE IN ('TABLE', 'SEQUENCE')\n");
      }
      dropText.Append("   AND ");
      dropText.Append(criteria.BuildFilter("c.OWNER"));
      dropText.Append('\n');
      dropText.Append("  )\n");
      dropText.Append("  LOOP\n");
      // Skips names beginning with BIN$, which are Oracle recycle-bin objects.
      dropText.Append("    IF INSTR(c.OBJECT_NAME, 'BIN$') != 1 THEN\n");
      dropText.Append("      IF c.OBJECT_TYPE = 'TABLE' THEN\n");
      // Tables are dropped with CASCADE CONSTRAINTS so foreign keys from other tables do not block
      // the drop, giving for example DROP TABLE "HR"."EMP" CASCADE CONSTRAINTS.
      dropText.Append("        ADDITIONAL_COMMAND := ' CASCADE CONSTRAINTS';\n");
      dropText.Append("      ELSE\n");
      dropText.Append("        ADDITIONAL_COMMAND := '';\n");
      dropText.Append("      END IF;\n");
      dropText.Append("      SYS.DBMS_UTILITY.EXEC_DDL_STATEMENT(");
      dropText.Append(" 'DROP ' || c.OBJECT_TYPE || ' \"' || c.OWNER || '\".\"' || c.OBJECT_NAME ||");
      dropText.Append(" '\"' || ADDITIONAL_COMMAND");
      dropText.Append(" );\n");
      dropText.Append("    END IF;\n");
      dropText.Append("  END LOOP;\n");
      dropText.Append("END;\n");
      SynonymDefinition dropCommandText = StatementFactory.CreateSynonymDefinition();
      dropCommandText.SetLabel(dropText.ToString());
      statements.Add(dropCommandText);
    }
    #endregion

    #region utils

    private EdmProperty FindUniqueSequencePk(EntitySet entitySet)
    {
      // Only key columns whose store-generated pattern is Identity are counted; a key with two
      // such columns returns null.
      var properties = EdmExtensions.GetKeyProperties(entitySet.ElementType).Where(
          p => EdmExtensions.GetStoreGeneratedPattern(p) == StoreGeneratedPattern.Identity);
      if (properties.Count() != 1)
        return null;

      EdmProperty primaryKeyProperty = properties.First();
      string typeName = primaryKeyProperty.TypeUsage.EdmType.Name;
      // Accepts int, int64, decimal, tt_integer and tt_bigint; a single identity key of type
      // string, for example, returns null.
      if (typeName == "int" || typeName == "int64" || typeName == "decimal" || typeName == "tt_integer" || typeName == "tt_bigint")
        return primaryKeyProperty;
      return null;
    }

    private string GetSequenceName(EntitySet entitySet)
    {
      return QuoteIdentifier(GetSequenceBaseName(entitySet));
    }

    private string GetSequenceBaseName(EntitySet entitySet)
    {
      // Table name plus the sequence suffix, shortened together with the prefix to the configured
      // sequence name length, then normalized; the result is left unquoted.
      string sequenceTableName = GetEntityTableName(entitySet) + ObjectNameAffixes.SequenceSuffix;
      return NormalizeName(ShortenName(ObjectNameAffixes.SequencePrefix, sequenceTableName, Settings.GetSequenceNameLength()));
    }

    private string GetAutoincrementName(EntitySet entitySet)
    {
      string triggerTableName = GetEntityTableName(entitySet) + ObjectNameAffixes.InsertTriggerSuffix;
      // Built like the sequence name but with the trigger prefix, suffix and length limit, then
      // quoted and schema-qualified.
      return GetFullSequenceName(entitySet, QuoteIdentifier(NormalizeName(ShortenName(ObjectNameAffixes.TriggerPrefix, triggerTableName, Settings.GetTriggerNameLength()))));
    }

    private string GetFullSequenceName(EntitySet entitySet, string sequenceName)
    {
      string schema = GetEntitySchemaName(entitySet);
      // Prefixes the quoted, normalized schema only when the set has one; otherwise the name is
      // returned unchanged.
      if (!string.IsNullOrEmpty(schema))
        sequenceName = QuoteIdentifier(NormalizeName(schema)) + "." + sequenceName;
      return sequenceName;
    }
    #endregion

    #region methods override
    protected override string QuoteIdentifier(string name)
    {
      return NameQuoting.QuoteIdentifier(name);
    }
    protected override string QuoteObjectName(string name)
    {
      // Returns the result of UnquoteIdentifier, so this override yields the name without quotes.
      return NameQuoting.UnquoteIdentifier(name);
    }
    #endregion

    #region overrides

    protected override ValidationOptions CreateSettings()
    {
      return OracleOptions.ForConnection(TypeMapper);
    }

    protected override EntitySchemaFilter CreateDefaultSchemaNames()
    {
      return new UserSchemaFilter(TypeMapper);
    }

    protected override SqlStatementGenerator CreateBatchFactory()
    {
      return new OracleDdlGenerator(TypeMapper);
    }

    protected override DbObjectDefaults CreateObjectFactory()
    {
      return OracleProviderFactory.Instance;
    }

    protected override DbActionFactory CreateStatementFactory()
    {
      return OracleActionFactory.Instance;
    }

    protected override SchemaValidator CreateScriptExecutor()
    {
      // The validator gets its own options object from the same call that CreateSettings uses.
      return new OracleSchemaValidator(OracleOptions.ForConnection(TypeMapper));
    }

    protected new OracleServerVersionBase TypeMapper
    {
      // The cast throws if the base mapper is not an OracleServerVersionBase; every server-type
      // check in this class reads it.
      get { return (OracleServerVersionBase)base.TypeMapper; }
    }

    protected new OracleConnection Connection
    {
      get { return (OracleConnection)base.Connection; }
    }

    #endregion
  }
}
