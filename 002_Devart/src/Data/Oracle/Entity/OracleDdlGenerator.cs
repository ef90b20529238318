/*
 * Turns schema actions into Oracle and TimesTen DDL by overriding hooks of SqlStatementGenerator.
 * Its Visit and Write overrides append text to an OracleScriptBuilder and close each statement
 * with EndStatement. Some statements are made to accept particular Oracle error codes in one of
 * two ways: a PL/SQL block whose handler re-raises every SQLCODE except the listed ones, or the
 * code added to the statement's ErrorCodes. Drops by column list query the data dictionary when
 * the script runs and drop each match through DBMS_UTILITY.EXEC_DDL_STATEMENT. Several choices
 * come from the shared OracleEntityProviderConfig.Instance, including whether identity uses a
 * trigger and sequence or an identity clause.
 */
using System;
using System.Globalization;

using Devart.Common;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleDdlGenerator : SqlStatementGenerator
  {
    /// <summary>
    /// The version is handed to the base, and ServerVersion later reads the inherited dialect as an
    /// OracleServerVersionBase.
    /// </summary>
    internal OracleDdlGenerator(OracleServerVersionBase version)
      : base(version)
    {
    }

    /// <summary>
    /// Writes up to three ALTER TABLE statements for one column change. A non-empty column.Create()
    /// is a virtual column expression (see WriteColumnDefinition), so the whole definition is
    /// rewritten in one MODIFY and the method returns. Otherwise the type/default statement and the
    /// nullability statement are decided independently, and each ends with its own EndStatement.
    /// </summary>
    public override void VisitViewColumn(DbActionNode node)
    {
      OracleQueryOptionStore oracleAction = (OracleQueryOptionStore)node;
      OracleScriptObject column = (OracleScriptObject)oracleAction.GetColumn();
      if (!string.IsNullOrEmpty(column.Create()))
      {
        WriteAlterTable(oracleAction.GetColumnName());
        Writer.Append(GetAlterColumnKeyword());
        WriteColumnDefinition(column);
        EndStatement();
        return;
      }

      // Example: with both flags set and DefaultValue null, the statement is MODIFY, the escaped
      // label, a space and ServerType, then DEFAULT NULL. With only the second flag, the type is
      // left out and the DEFAULT clause follows the name directly.
      if (oracleAction.GetCaseInsensitiveLike() || oracleAction.GetUseCSharpNullComparison())
      {
        WriteAlterTable(oracleAction.GetColumnName());
        Writer.Append(GetAlterColumnKeyword());
        Writer.Append(EscapeColumnName(column.GetLabel()));
        if (oracleAction.GetCaseInsensitiveLike())
        {
          Writer.Append(" ");
          Writer.Append(column.ServerType);
        }
        if (oracleAction.GetUseCSharpNullComparison())
        {
          // A null default is written out as DEFAULT NULL rather than omitted.
          if (column.DefaultValue == null)
            Writer.Append(" DEFAULT NULL");
          else
          {
            Writer.Append(" DEFAULT ");
            Writer.Append(column.DefaultValue);
          }
        }
        EndStatement();
      }

      // Nullability is written directly with ALTER TABLE text rather than through WriteAlterTable.
      // GetNullsOrderSetting wraps it in EXECUTE IMMEDIATE with a handler that lets SQLCODE -1451
      // and -1442 pass and re-raises all other errors.
      if (oracleAction.GetCaseInsensitiveComparison())
      {
        if (oracleAction.GetNullsOrderSetting())
        {
          Writer.Append("BEGIN\n");
          Writer.Append("  EXECUTE IMMEDIATE '");
        }

        Writer.Append("ALTER TABLE ");
        Writer.Append(oracleAction.GetColumnName());
        Writer.Append(" ");
        Writer.Append(GetAlterColumnKeyword());
        Writer.Append(EscapeColumnName(column.GetLabel()));
        Writer.Append(" ");
        Writer.Append(GetNullableText(column.IsNullable));

        if (oracleAction.GetNullsOrderSetting())
        {
          Writer.Append("';\n");
          Writer.Append("EXCEPTION\n");
          Writer.Append("  WHEN OTHERS THEN\n");
          Writer.Append("    IF SQLCODE <> -1451 AND SQLCODE <> -1442 THEN\n");
          Writer.Append("      RAISE;\n");
          Writer.Append("    END IF;\n");
          Writer.Append("END;");

          // In compact mode, Writer.Replace turns line feeds into CR LF before the statement is
          // closed. The other PL/SQL writers below do the same.
          if (IsCompact())
            Writer.Replace("\n", "\r\n");
        }

        EndStatement();
      }
    }

    /// <summary>
    /// Only the word SCOPE is ever quoted, always in upper case, and every other name is returned
    /// unchanged. Example: Scope becomes "SCOPE" when the dialect is case insensitive and stays
    /// Scope when it is case sensitive.
    /// </summary>
    private string EscapeColumnName(string columnName)
    {
      // SCOPE is quoted. Lowercase or mixed-case spellings are quoted only when the dialect is
      // case insensitive.
      if (columnName == "SCOPE" || !ComponentRegistry.Workarounds.IsCaseSensitive && columnName.ToUpperInvariant() == "SCOPE")
        return "\"SCOPE\"";
      else
        return columnName;
    }

    /// <summary>
    /// Doubles single quotes so a name can sit inside a '...' SQL literal, for example a'b becomes
    /// a''b. Null stays null.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
      return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Writes label, a space and ServerType, then either the virtual-column clause or the DEFAULT,
    /// nullability and inline check parts. A virtual column returns early, so it never gets
    /// DEFAULT, nullability or a check constraint here.
    /// </summary>
    protected override void WriteColumnDefinition(ColumnInfo column)
    {
      OracleScriptObject oraColumn = (OracleScriptObject)column;
      Writer.Append(oraColumn.GetLabel());
      Writer.Append(" ");
      Writer.Append(oraColumn.ServerType);
      if (!string.IsNullOrEmpty(oraColumn.Create()))
      {
        Writer.Append(" GENERATED ALWAYS AS (");
        Writer.Append(oraColumn.Create());
        Writer.Append(") VIRTUAL");
        return;
      }
      if (oraColumn.DefaultValue != null)
      {
        Writer.Append(" DEFAULT ");
        Writer.Append(oraColumn.DefaultValue);
      }
      WriteNullability(oraColumn);
      WriteCheckConstraint(oraColumn, true);
    }

    /// <summary>
    /// Returns true for the inline-check hook, which matches WriteColumnDefinition writing checks
    /// through WriteCheckConstraint.
    /// </summary>
    protected override bool SupportsInlineCheck()
    {
      return true;
    }

    /// <summary>
    /// The trailing spaces in these keyword strings matter, because callers such as VisitViewColumn
    /// append the next token directly after them.
    /// </summary>
    protected override string GetAddColumnKeyword()
    {
      return "ADD ";
    }

    protected override string GetAlterColumnKeyword()
    {
      return "MODIFY ";
    }

    protected override string GetRenameKeyword()
    {
      return "DROP COLUMN ";
    }

    /// <summary>
    /// The command delimiter is switched off for locked tables, whose CREATE TABLE
    /// WriteCreateTableBody wraps in a PL/SQL block. After the base writes the table, a sequence
    /// from GetSizing and a trigger from GetReference each follow as separate statements, in that
    /// order.
    /// </summary>
    public override void VisitTable(DbTableAction action)
    {
      OracleTableEntity oraTable = (OracleTableEntity)action.Table;

      Writer.GetStatement().AllowCommandDelimiter = !oraTable.GetLocked();

      base.VisitTable(action);

      if (oraTable.GetSizing() != null)
      {
        WriteCreateSequence(oraTable.GetSizing());
        EndStatement();
      }
      if (oraTable.GetReference() != null)
      {
        WriteTrigger(oraTable.GetReference());
        EndStatement();
      }
    }

    /// <summary>
    /// When GetLocked is true, the base CREATE TABLE text is placed inside EXECUTE IMMEDIATE '...',
    /// with a handler that passes only SQLCODE -955 and re-raises any other error.
    /// </summary>
    protected override void WriteCreateTableBody(DbTableAction action)
    {
      OracleTableEntity oraTable = (OracleTableEntity)action.Table;

      if (oraTable.GetLocked())
      {
        Writer.EnsureNewLine();
        Writer.Append("BEGIN\n");
        Writer.Append("  EXECUTE IMMEDIATE '");
      }

      base.WriteCreateTableBody(action);

      if (oraTable.GetLocked())
      {
        Writer.Append("';\n");
        Writer.Append("EXCEPTION\n");
        Writer.Append("  WHEN OTHERS THEN\n");
        Writer.Append("    IF SQLCODE <> -955 THEN\n");
        Writer.Append("      RAISE;\n");
        Writer.Append("    END IF;\n");
        Writer.Append("END;");

        if (IsCompact())
          Writer.Replace("\n", "\r\n");
      }
    }

    /// <summary>
    /// Builds the trailing table options: TABLESPACE from GetDescription, and NOLOGGING when
    /// GetActive is true. Example: USERS with GetActive true yields " TABLESPACE USERS NOLOGGING",
    /// and with neither set the result is an empty string.
    /// </summary>
    protected override string GetTableOptions(DbTableAction action)
    {
      OracleTableEntity oraTable = (OracleTableEntity)action.Table;
      System.Text.StringBuilder result = new System.Text.StringBuilder(120);
      if (!string.IsNullOrEmpty(oraTable.GetDescription()))
      {
        result.Append(" TABLESPACE ");
        result.Append(oraTable.GetDescription());
      }
      if (oraTable.GetActive())
        result.Append(" NOLOGGING");

      return result.ToString();
    }

    /// <summary>
    /// IsVisible chooses how SQLCODE -942 is attached to the drop: either a PL/SQL wrapper whose
    /// handler passes it, or the plain DROP with 942 added to the statement's ErrorCodes list.
    /// </summary>
    protected override void WriteDropTable(ColumnReference action)
    {
      if (action.IsVisible())
      {
        Writer.Append("BEGIN\n");
        Writer.Append("  EXECUTE IMMEDIATE '");
      }

      base.WriteDropTable(action);

      if (action.IsVisible())
      {
        Writer.Append("';\n");
        Writer.Append("EXCEPTION\n");
        Writer.Append("  WHEN OTHERS THEN\n");
        Writer.Append("    IF SQLCODE <> -942 THEN\n");
        Writer.Append("      RAISE;\n");
        Writer.Append("    END IF;\n");
        Writer.Append("END;");

        if (IsCompact())
          Writer.Replace("\n", "\r\n");
      }
      else
        Writer.GetStatement().ErrorCodes.Add(942);
    }

    /// <summary>
    /// The constraint name is ignored, and the clause is always DROP PRIMARY KEY.
    /// </summary>
    protected override void WriteDropConstraintName(string constraintName)
    {
      Writer.Append("DROP PRIMARY KEY");
    }

    protected override void WriteInlinePrimaryKey(IndexEntity action)
    {
      // The label is cleared for TimesTen, so the inline key is written without a
      // name.
      if (ServerVersion.ServerType == OracleServerType.TimesTen)
        action.SetLabel(null);
      base.WriteInlinePrimaryKey(action);
    }

    /// <summary>
    /// Appends the configured primary-key index tablespace after the base clause, and an empty
    /// setting adds nothing.
    /// </summary>
    protected override void WritePrimaryKeyClause(IndexEntity action)
    {
      base.WritePrimaryKeyClause(action);
      if (!String.IsNullOrEmpty(OracleEntityProviderConfig.Instance.DatabaseScript.PrimaryKey.IndexTablespace))
      {
        Writer.Append(" USING INDEX TABLESPACE ");
        Writer.Append(OracleEntityProviderConfig.Instance.DatabaseScript.PrimaryKey.IndexTablespace);
      }
    }

    /// <summary>
    /// With DropConstraintsByColumns on and at least one column, foreign keys are found by column
    /// when the script runs instead of by name. A PL/SQL loop selects each 'R' constraint on the
    /// owner and table whose columns match and drops it with ALTER TABLE ... DROP CONSTRAINT on the
    /// double-quoted names. In every other case the base named drop is used.
    /// </summary>
    public override void VisitDropNamedConstraint(SelectList dependentConstraint)
    {
      if (!OracleEntityProviderConfig.Instance.CodeFirstOptions.DropConstraintsByColumns || dependentConstraint.Columns() == null || dependentConstraint.Columns().Count == 0)
      {
        base.VisitDropNamedConstraint(dependentConstraint);
        return;
      }

      Writer.Append("BEGIN\n");
      Writer.Append("  FOR c IN (\n");
      Writer.Append("    SELECT FKCOLS.OWNER, FKCOLS.TABLE_NAME, FKCON.CONSTRAINT_NAME\n");
      Writer.Append("      FROM SYS.ALL_CONSTRAINTS FKCON JOIN SYS.ALL_CONS_COLUMNS FKCOLS\n");
      Writer.Append("        ON (FKCOLS.OWNER = FKCON.OWNER AND FKCOLS.CONSTRAINT_NAME = FKCON.CONSTRAINT_NAME)\n");
      Writer.Append("    WHERE FKCON.CONSTRAINT_TYPE = 'R' AND FKCOLS.OWNER = ");
      // An empty Schema falls back to the session's current schema through SYS_CONTEXT. A given
      // schema and the Qualifier table name are compared as escaped literals, so their case must
      // match the data dictionary.
      if (!string.IsNullOrEmpty(dependentConstraint.Schema()))
      {
        Writer.Append("'");
        Writer.Append(EscapeLiteral(dependentConstraint.Schema()));
        Writer.Append("'");
      }
      else
        Writer.Append("SYS_CONTEXT('USERENV', 'CURRENT_SCHEMA')");
      Writer.Append(" AND FKCOLS.TABLE_NAME = '");
      Writer.Append(EscapeLiteral(dependentConstraint.Qualifier()));
      Writer.Append("'");
      // One column uses plain equality. Several columns use IN with HAVING COUNT(*) = n, which
      // keeps only constraints that contain all n listed columns. Example: A and B, joined by
      // ContextSettings.GetSeparator(), give HAVING COUNT(*) = 2, so a constraint on A alone is
      // skipped.
      if (dependentConstraint.Columns().Count == 1)
      {
        Writer.Append(" AND FKCOLS.COLUMN_NAME = '");
        Writer.Append(EscapeLiteral(dependentConstraint.Columns()[0]));
        Writer.Append("'\n");
      }
      else
      {
        Writer.Append(" AND FKCOLS.COLUMN_NAME IN (");
        bool first = true;
        foreach (string columnName in dependentConstraint.Columns())
        {
          if (!first)
            Writer.Append(ComponentRegistry.ContextSettings.GetSeparator());
          else
            first = false;
          Writer.Append("'");
          Writer.Append(EscapeLiteral(columnName));
          Writer.Append("'");
        }
        Writer.Append(")\n");
        // The count is formatted with the invariant culture so it is written as plain digits
        // whatever the current culture.
        Writer.Append("    HAVING COUNT(*) = " + dependentConstraint.Columns().Count.ToString((IFormatProvider)CultureInfo.InvariantCulture) + "\n");
        Writer.Append("    GROUP BY FKCOLS.OWNER, FKCOLS.TABLE_NAME, FKCON.CONSTRAINT_NAME\n");
      }
      Writer.Append("  )\n");
      Writer.Append("  LOOP\n");
      Writer.Append("    SYS.DBMS_UTILITY.EXEC_DDL_STATEMENT(\n");
      Writer.Append("      'ALTER TABLE \"' || c.OWNER || '\".\"' || c.TABLE_NAME || '\" DROP CONSTRAINT \"' || c.CONSTRAINT_NAME || '\"'\n");
      Writer.Append("    );\n");
      Writer.Append("  END LOOP;\n");
      Writer.Append("END;\n");

      if (IsCompact())
        Writer.Replace("\n", "\r\n");

      EndStatement();
    }

    /// <summary>
    /// CONSTRAINT and the label are written only when withIdentifier is set and the label is
    /// non-empty. The base then writes the rest with the same flag.
    /// </summary>
    protected override void WriteForeignKeyClause(ConstraintEntity constraint, bool withIdentifier)
    {
      if (withIdentifier && !string.IsNullOrEmpty(constraint.GetLabel()))
      {
        Writer.Append("CONSTRAINT ");
        Writer.Append(constraint.GetLabel());
        Writer.Append(" ");
      }
      base.WriteForeignKeyClause(constraint, withIdentifier);
    }

    /// <summary>
    /// After the base text, 942 and 2443 are added to the statement's ErrorCodes list.
    /// </summary>
    protected override void WriteDropNamedConstraint(string location, string schemaName)
    {
      base.WriteDropNamedConstraint(location, schemaName);
      Writer.GetStatement().ErrorCodes.Add(942);
      Writer.GetStatement().ErrorCodes.Add(2443);
    }

    /// <summary>
    /// Index counterpart of VisitDropNamedConstraint. A loop over SYS.ALL_IND_COLUMNS finds indexes
    /// on the owner (SecondName, or the current schema when empty) and table (ThirdName) that cover
    /// the listed Names, using the same equality or IN/HAVING COUNT rule. It then drops each one by
    /// its double-quoted owner and name.
    /// </summary>
    public override void VisitDropIndex(IndexDescriptor action)
    {
      OracleIndexDescriptor dependentIndex = (OracleIndexDescriptor)action;
      if (!OracleEntityProviderConfig.Instance.CodeFirstOptions.DropConstraintsByColumns || dependentIndex.Names() == null || dependentIndex.Names().Count == 0)
      {
        base.VisitDropIndex(dependentIndex);
        return;
      }

      // WriteBeginCommand may write and close a statement of its own, so it has to run before this
      // BEGIN block starts.
      WriteBeginCommand(dependentIndex);

      Writer.Append("BEGIN\n");
      Writer.Append("  FOR c IN (\n");
      Writer.Append("    SELECT INDEX_OWNER, INDEX_NAME\n");
      Writer.Append("      FROM SYS.ALL_IND_COLUMNS\n");
      Writer.Append("    WHERE TABLE_OWNER = ");
      if (!string.IsNullOrEmpty(dependentIndex.SecondName()))
      {
        Writer.Append("'");
        Writer.Append(EscapeLiteral(dependentIndex.SecondName()));
        Writer.Append("'");
      }
      else
        Writer.Append("SYS_CONTEXT('USERENV', 'CURRENT_SCHEMA')");
      Writer.Append(" AND TABLE_NAME = '");
      Writer.Append(EscapeLiteral(dependentIndex.ThirdName()));
      Writer.Append("'");
      if (dependentIndex.Names().Count == 1)
      {
        Writer.Append(" AND COLUMN_NAME = '");
        Writer.Append(EscapeLiteral(dependentIndex.Names()[0]));
        Writer.Append("'\n");
      }
      else
      {
        Writer.Append(" AND COLUMN_NAME IN (");
        bool first = true;
        foreach (string columnName in dependentIndex.Names())
        {
          if (!first)
            Writer.Append(ComponentRegistry.ContextSettings.GetSeparator());
          else
            first = false;
          Writer.Append("'");
          Writer.Append(EscapeLiteral(columnName));
          Writer.Append("'");
        }
        Writer.Append(")\n");
        Writer.Append("    HAVING COUNT(*) = " + dependentIndex.Names().Count.ToString((IFormatProvider)CultureInfo.InvariantCulture) + "\n");
        Writer.Append("    GROUP BY INDEX_OWNER, INDEX_NAME\n");
      }
      Writer.Append("  )\n");
      Writer.Append("  LOOP\n");
      Writer.Append("    SYS.DBMS_UTILITY.EXEC_DDL_STATEMENT(\n");
      Writer.Append("      'DROP INDEX \"' || c.INDEX_OWNER || '\".\"' || c.INDEX_NAME || '\"'\n");
      Writer.Append("    );\n");
      Writer.Append("  END LOOP;\n");
      Writer.Append("END;\n");

      if (IsCompact())
        Writer.Replace("\n", "\r\n");

      EndStatement();
    }

    /// <summary>
    /// IndexType None gives a regular CREATE INDEX, and every other value takes the Oracle Text
    /// path.
    /// </summary>
    protected override void WriteCreateIndex(SequenceEntity action)
    {
      OracleIndexDefinition index = (OracleIndexDefinition)action;
      if (index.IndexType() == OracleTextIndexType.None)
      {
        WriteCreateSpatialIndex(index);
        return;
      }
      WriteCreateTextIndex(index);
    }

    /// <summary>
    /// Adds USING INDEX TABLESPACE after the base unique clause when the index has a tablespace,
    /// which by default comes from the index configuration.
    /// </summary>
    protected override void WriteInlineUniqueIndex(SequenceEntity action)
    {
      OracleIndexDefinition index = (OracleIndexDefinition)action;
      base.WriteInlineUniqueIndex(index);
      if (!string.IsNullOrEmpty(index.Tablespace()))
      {
        Writer.Append(" USING INDEX TABLESPACE ");
        Writer.Append(index.Tablespace());
      }
    }

    /// <summary>
    /// Writes CREATE [UNIQUE|BITMAP] INDEX name ON target (columns) plus options. GetEnabled
    /// selects UNIQUE and takes precedence over IsBitmap when both are set, and a non-empty
    /// ColumnExpression replaces the generated column list. NOSORT, REVERSE, NOLOGGING and
    /// TABLESPACE follow in that fixed order, and no EndStatement is written here.
    /// </summary>
    private void WriteCreateSpatialIndex(OracleIndexDefinition action)
    {
      Writer.Append("CREATE ");

      if (action.GetEnabled())
        Writer.Append("UNIQUE ");
      else if (action.IsBitmap())
        Writer.Append("BITMAP ");

      Writer.Append("INDEX ");
      Writer.Append(action.GetLabel());
      Writer.Append(" ON ");
      Writer.Append(action.GetIdentifier());
      Writer.Append(" (");

      if (!string.IsNullOrEmpty(action.ColumnExpression()))
        Writer.Append(action.ColumnExpression());
      else
        Writer.Append(Generate(action.GetItems()));
      Writer.Append(")");
      if (action.IsNoSort())
        Writer.Append(" NOSORT");
      if (action.IsReverse())
        Writer.Append(" REVERSE");
      if (action.IsNoLogging())
        Writer.Append(" NOLOGGING");
      if (!string.IsNullOrEmpty(action.Tablespace()))
      {
        Writer.Append(" TABLESPACE ");
        Writer.Append(action.Tablespace());
      }
    }

    /// <summary>
    /// A named index set is created first as its own statement. The CONTEXT, CTXCAT or CTXRULE
    /// index follows with a PARAMETERS string. Example: set S1 and Create() returning LEXER L give
    /// PARAMETERS ('INDEX SET S1 LEXER L'), and with neither value the clause is left out.
    /// </summary>
    private void WriteCreateTextIndex(OracleIndexDefinition action)
    {
      if (!string.IsNullOrEmpty(action.IndexSetName()))
      {
        WriteCreateIndexSet(action);
        EndStatement();
      }

      Writer.Append("CREATE INDEX ");
      Writer.Append(action.GetLabel());
      Writer.Append(" ON ");
      Writer.Append(action.GetIdentifier());
      Writer.Append(" (");
      Writer.Append(Generate(action.GetItems()));
      Writer.Append(')');
      Writer.Append(" INDEXTYPE IS CTXSYS.");
      switch (action.IndexType())
      {
        case OracleTextIndexType.Text:
          Writer.Append("CONTEXT");
          break;
        case OracleTextIndexType.Catalog:
          Writer.Append("CTXCAT");
          break;
        case OracleTextIndexType.Rule:
          Writer.Append("CTXRULE");
          break;
      }
      if (!string.IsNullOrEmpty(action.IndexSetName()) || !string.IsNullOrEmpty(action.Create()))
      {
        Writer.Append(" PARAMETERS ('");
        if (!string.IsNullOrEmpty(action.IndexSetName()))
        {
          Writer.Append("INDEX SET ");
          Writer.Append(action.IndexSetName());
        }
        if (!string.IsNullOrEmpty(action.Create()))
        {
          if (!string.IsNullOrEmpty(action.IndexSetName()))
            Writer.Append(' ');
          Writer.Append(action.Create());
        }
        Writer.Append("')");
      }
    }

    /// <summary>
    /// Creates the index set, and when IndexSetMember is given adds it with CTX_DDL.ADD_INDEX, all
    /// in one anonymous block.
    /// </summary>
    private void WriteCreateIndexSet(OracleIndexDefinition action)
    {
      Writer.Append("BEGIN\n");
      Writer.Append("  CTX_DDL.CREATE_INDEX_SET('");
      Writer.Append(action.IndexSetName());
      Writer.Append("');\n");
      if (!string.IsNullOrEmpty(action.IndexSetMember()))
      {
        Writer.Append("  CTX_DDL.ADD_INDEX('");
        Writer.Append(action.IndexSetName());
        Writer.Append("', '");
        Writer.Append(action.IndexSetMember());
        Writer.Append("');\n");
      }
      Writer.Append("END;\n");

      if (IsCompact())
        Writer.Replace("\n", "\r\n");
    }

    /// <summary>
    /// A pending index set is dropped first, then DROP INDEX is written with FirstName, plus FORCE
    /// when IsForced is true.
    /// </summary>
    protected override void WriteDropIndex(IndexDescriptor action)
    {
      OracleIndexDescriptor index = (OracleIndexDescriptor)action;

      WriteBeginCommand(index);
      Writer.Append("DROP INDEX ");
      Writer.Append(index.FirstName());

      if (index.IsForced())
        Writer.Append(" FORCE");
    }

    /// <summary>
    /// Used by both drop paths. When GetExtraClause names an index set, it is removed with
    /// CTX_DDL.DROP_INDEX_SET and the statement is closed here, so the text that follows starts a
    /// new statement.
    /// </summary>
    private void WriteBeginCommand(OracleIndexDescriptor index)
    {
      if (!string.IsNullOrEmpty(index.GetExtraClause()))
      {
        Writer.Append("BEGIN\n");
        Writer.Append("  CTX_DDL.DROP_INDEX_SET('");
        Writer.Append(index.GetExtraClause());
        Writer.Append("');\n");
        Writer.Append("END;");

        if (IsCompact())
          Writer.Replace("\n", "\r\n");
        EndStatement();
      }
    }

    /// <summary>
    /// Writes ALTER INDEX old RENAME TO new from the names on the AliasNode.
    /// </summary>
    protected override void WriteResetTable(AliasNode action)
    {
      Writer.Append("ALTER INDEX ");
      Writer.Append(action.OldIndexName);
      Writer.Append(" RENAME TO ");
      Writer.Append(action.NewIndexName);
    }

    /// <summary>
    /// Hands the action's spec to WriteCreateSequence and closes the statement. VisitFunction does
    /// the same through WriteAlterSequence.
    /// </summary>
    public override void VisitProcedure(ProcedureDefinition action)
    {
      WriteCreateSequence(action.GetSpec());
      EndStatement();
    }

    public override void VisitFunction(FunctionDefinition action)
    {
      WriteAlterSequence(action.GetSpec());
      EndStatement();
    }

    /// <summary>
    /// Handles SQLCODE -2289 in the same two ways as WriteDropTable: IsNegated wraps the drop in a
    /// block that passes it, and otherwise 2289 goes into ErrorCodes. Both paths close the
    /// statement.
    /// </summary>
    public override void VisitDropSequence(NegatedPredicate action)
    {
      if (action.IsNegated())
      {
        Writer.Append("BEGIN\n");
        Writer.Append("  EXECUTE IMMEDIATE '");
      }

      WriteDropSequence(action);

      if (action.IsNegated())
      {
        Writer.Append("';\n");
        Writer.Append("EXCEPTION\n");
        Writer.Append("  WHEN OTHERS THEN\n");
        Writer.Append("    IF SQLCODE <> -2289 THEN\n");
        Writer.Append("      RAISE;\n");
        Writer.Append("    END IF;\n");
        Writer.Append("END;");
        if (IsCompact())
          Writer.Replace("\n", "\r\n");
      }
      else
        Writer.GetStatement().ErrorCodes.Add(2289);

      EndStatement();
    }

    public override void VisitTrigger(TriggerDefinition action)
    {
      WriteTrigger(action.GetTrigger());
      EndStatement();
    }

    /// <summary>
    /// Builds a row-level BEFORE INSERT trigger, used by both VisitTable and VisitTrigger.
    /// GetTarget is inserted verbatim as the body, and END starts on a new line, so the body does
    /// not need to end with one.
    /// </summary>
    private void WriteTrigger(ReferenceEntity trigger)
    {
      Writer.AppendFormat("CREATE OR REPLACE TRIGGER {0}\n", new object[] { trigger.GetLabel() });
      Writer.AppendFormat("  BEFORE INSERT ON {0}\n", new object[] { trigger.GetIdentifier() });
      Writer.Append("  FOR EACH ROW\n");
      Writer.Append("BEGIN\n");
      Writer.Append(trigger.GetTarget());
      Writer.Append("\nEND;");
      if (IsCompact())
        Writer.Replace("\n", "\r\n");
    }

    public override void VisitDropTrigger(LimitClause action)
    {
      Writer.AppendFormat("DROP TRIGGER {0}", new object[] { action.GetSource() });
      EndStatement();
    }

    /// <summary>
    /// These two hooks return CREATE USER and DROP USER respectively. WriteDropWithName appends
    /// CREATE USER clauses, and WriteAddWithName appends CASCADE.
    /// </summary>
    protected override string GetDropKeyword()
    {
      return "CREATE USER";
    }

    protected override string GetAddKeyword()
    {
      return "DROP USER";
    }

    /// <summary>
    /// Appends IDENTIFIED BY with a generated password, optional default and temporary tablespaces
    /// and profile. When grants are configured, the statement is closed and GRANT follows with the
    /// non-empty grants. For example, CONNECT and RESOURCE give GRANT CONNECT, RESOURCE TO the
    /// user.
    /// </summary>
    protected override void WriteDropWithName(string userName)
    {
      base.WriteDropWithName(userName);
      Writer.Append(" IDENTIFIED BY ");
      // The password is 'P' plus the first 29 of the 32 hex digits of a new GUID in upper case, 30
      // characters that start with a letter. A different value is produced on every call.
      Writer.Append('P' + Guid.NewGuid().ToString("N").Substring(0, 29).ToUpper());
      if (!string.IsNullOrEmpty(OracleEntityProviderConfig.Instance.DatabaseScript.Schema.DefaultTablespace))
      {
        Writer.Append(" DEFAULT TABLESPACE ");
        Writer.Append(OracleEntityProviderConfig.Instance.DatabaseScript.Schema.DefaultTablespace);
      }
      if (!string.IsNullOrEmpty(OracleEntityProviderConfig.Instance.DatabaseScript.Schema.TemporaryTablespace))
      {
        Writer.Append(" TEMPORARY TABLESPACE ");
        Writer.Append(OracleEntityProviderConfig.Instance.DatabaseScript.Schema.TemporaryTablespace);
      }
      if (!string.IsNullOrEmpty(OracleEntityProviderConfig.Instance.DatabaseScript.Schema.Profile))
      {
        Writer.Append(" PROFILE ");
        Writer.Append(OracleEntityProviderConfig.Instance.DatabaseScript.Schema.Profile);
      }

      // The code is added before the GRANT part, while the user statement is still the current
      // one.
      Writer.GetStatement().ErrorCodes.Add(1920);

      if (OracleEntityProviderConfig.Instance.DatabaseScript.Schema.Grants.Count > 0)
      {
        EndStatement();
        Writer.Append("GRANT ");
        string grantStr = "";
        foreach (string grant in OracleEntityProviderConfig.Instance.DatabaseScript.Schema.Grants)
          if (!string.IsNullOrEmpty(grant))
          {
            Writer.Append(grantStr);
            Writer.Append(grant);
            // grantStr is empty before the first written grant and ", " after it, so commas appear
            // only between entries.
            grantStr = ", ";
          }

        Writer.Append(" TO ");
        Writer.Append(userName);
      }
    }

    /// <summary>
    /// Appends CASCADE to the base text and adds 1918 to ErrorCodes.
    /// </summary>
    protected override void WriteAddWithName(string userName)
    {
      base.WriteAddWithName(userName);
      Writer.Append(" CASCADE");
      Writer.GetStatement().ErrorCodes.Add(1918);
    }

    /// <summary>
    /// Maps the three identity behaviours to their column clause. Any other value, including
    /// Default and None, throws InvalidOperationException with the value in the message.
    /// </summary>
    internal static string GetIdentityClause(NumericIdentityBehavior value)
    {
      switch (value)
      {
        case NumericIdentityBehavior.GeneratedAlwaysAsIdentity:
          return "GENERATED ALWAYS AS IDENTITY";
        case NumericIdentityBehavior.GeneratedByDefaultAsIdentity:
          return "GENERATED BY DEFAULT AS IDENTITY";
        case NumericIdentityBehavior.GeneratedByDefaultOnNullAsIdentity:
          return "GENERATED BY DEFAULT ON NULL AS IDENTITY";
      }
      throw new InvalidOperationException(string.Format("Unexpected NumericIdentityBehavior value ('{0}').", value));
    }

    /// <summary>
    /// Returns true when identity needs a trigger plus sequence. Default uses a trigger only before
    /// Oracle 12. TimesTen does not support triggers or identity clauses.
    /// </summary>
    internal static bool ResolveIdentityTrigger(OracleServerVersionBase oraMan)
    {
      NumericIdentityBehavior numericIdentityBehavior = OracleEntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior;
      // Outcomes by setting: ExplicitTriggerAndSequence is true on Oracle and not supported on
      // TimesTen, and the three identity clauses are false on Oracle and not supported on
      // TimesTen. None is always false. An unknown server type throws in the other groups, and an
      // unknown setting throws. Example: Default on a pre-12 Oracle server returns true.
      switch (numericIdentityBehavior)
      {
        case NumericIdentityBehavior.ExplicitTriggerAndSequence:
          if (oraMan.ServerType == OracleServerType.Oracle)
            return true;
          else if (oraMan.ServerType == OracleServerType.TimesTen)
            throw ExceptionFactory2.CreateNotSupported("Database triggers", false, numericIdentityBehavior);
          else
            throw ExceptionFactory.CreateUnexpectedServerTypeException(oraMan.ServerType);
        case NumericIdentityBehavior.Default:
          if (oraMan.ServerType == OracleServerType.Oracle)
          {
            if (oraMan.IsOracle12OrLater)
              return false;
            else
              return true;
          }
          else if (oraMan.ServerType == OracleServerType.TimesTen)
            return false;
          else
            throw ExceptionFactory.CreateUnexpectedServerTypeException(oraMan.ServerType);
        case NumericIdentityBehavior.GeneratedAlwaysAsIdentity:
        case NumericIdentityBehavior.GeneratedByDefaultAsIdentity:
        case NumericIdentityBehavior.GeneratedByDefaultOnNullAsIdentity:
          if (oraMan.ServerType == OracleServerType.Oracle)
            return false;
          else if (oraMan.ServerType == OracleServerType.TimesTen)
            throw ExceptionFactory2.CreateNotSupported(GetIdentityClause(numericIdentityBehavior), numericIdentityBehavior);
          else
            throw ExceptionFactory.CreateUnexpectedServerTypeException(oraMan.ServerType);
        case NumericIdentityBehavior.None:
          return false;
        default:
          throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// Same result as ResolveIdentityTrigger, reading the configuration again on each call.
    /// </summary>
    internal static bool UsesIdentityTrigger(OracleServerVersionBase oraMan)
    {
      return ResolveIdentityTrigger(oraMan);
    }

    protected override ScriptGenerator CreateScript()
    {
      return new OracleScriptGenerator(ServerVersion);
    }

    protected override ScriptBuilder CreateWriter()
    {
      return new OracleScriptBuilder();
    }

    /// <summary>
    /// The cast needs base.Writer() to be an OracleScriptBuilder, as CreateWriter here produces,
    /// and any other type throws InvalidCastException.
    /// </summary>
    protected new OracleScriptBuilder Writer
    {
      get { return (OracleScriptBuilder)base.Writer(); }
    }

    /// <summary>
    /// WriteInlinePrimaryKey's TimesTen check and CreateScript both read the server version through
    /// this cast.
    /// </summary>
    private OracleServerVersionBase ServerVersion
    {
      get { return (OracleServerVersionBase)dialect; }
    }
  }
}
