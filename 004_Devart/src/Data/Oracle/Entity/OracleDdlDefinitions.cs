using System;
using System.Collections.Generic;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;
using Devart.Data.Oracle.Entity.Migrations;

namespace Devart.Common.Entity
{
  /// <summary>
  /// What the database script generator may write for a provider: name length limits and which
  /// constraint forms the server has.
  /// </summary>
  internal partial class ProviderOptions
  {
    public virtual int MaxTableNameLength() { return 0; }
    public virtual int MaxForeignKeyNameLength() { return 0; }
    public virtual int MaxIndexNameLength() { return 0; }
    public virtual int MaxSequenceNameLength() { return 0; }
    public virtual int MaxTriggerNameLength() { return 0; }
    public virtual bool SupportsForeignKeys() { return true; }
    public virtual bool CreateForeignKeysSeparately() { return true; }
    public virtual bool SupportsDropForeignKey() { return true; }
    public virtual bool SupportsDeleteRule() { return true; }
    public virtual bool UseNoActionUpdateRule() { return true; }
    public virtual bool AllowMultipleIdentityColumns() { return false; }
    public virtual bool AllowNonKeyIdentity() { return false; }
    public virtual bool OmitIndexSchema() { return false; }
    public virtual bool QualifyIndexTable() { return true; }
    public virtual bool QualifyReferencedTable() { return true; }
    public virtual bool UseSchemaName() { return true; }
  }
}

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Oracle's limits: identifiers of 30 bytes (128 from 12.2), no ON UPDATE rule, foreign keys
  /// added by ALTER TABLE after all tables exist.
  /// </summary>
  internal class OracleProviderOptions : ProviderOptions
  {
    private readonly int maxNameLength;

    private OracleProviderOptions(CommandContext context)
    {
      this.maxNameLength = context.SupportsLongIdentifiers ? 128 : 30;
    }

    internal static OracleProviderOptions FromContext(CommandContext context)
    {
      return new OracleProviderOptions(context);
    }

    public override int MaxTableNameLength() { return maxNameLength; }
    public override int MaxForeignKeyNameLength() { return maxNameLength; }
    public override int MaxIndexNameLength() { return maxNameLength; }
    public override int MaxSequenceNameLength() { return maxNameLength; }
    public override int MaxTriggerNameLength() { return maxNameLength; }
    public override bool UseNoActionUpdateRule() { return false; }
  }

  internal class OracleTableDefinition : SchemaFactory
  {
    private bool historyTable;

    public bool IsHistoryTable() { return historyTable; }
    public void SetHistoryTable(bool value) { historyTable = value; }
  }

  internal class OracleIndexDefinition : FunctionLoader
  {
    private string tablespace;

    public string GetTablespace() { return tablespace; }
    public void SetTablespace(string value) { tablespace = value; }
  }

  internal class OracleClauseBuilder : ClauseBuilder
  {
    internal OracleClauseBuilder(CommandContext context)
    {
    }

    /// <summary>The connected user's schema; TimesTen and Oracle both know USER.</summary>
    protected override string CurrentSchema
    {
      get { return "USER"; }
    }
  }

  /// <summary>
  /// Batches an Oracle database script (the migration batch factory OracleMigrationScriptBatchFactory writes migrations the same
  /// way) and says how identity columns are filled.
  /// </summary>
  internal class OracleScriptBatchFactory : OracleMigrationScriptBatchFactory
  {
    internal OracleScriptBatchFactory(CommandContext context)
      : base(context)
    {
    }

    internal static bool SupportsSequences(CommandContext context)
    {
      return context.ServerType == OracleServerType.Oracle || context.ServerType == OracleServerType.TimesTen;
    }

    /// <summary>
    /// Whether an identity key gets a sequence and an insert trigger: by default only before
    /// Oracle 12 (12 writes an identity column), never on TimesTen, which has no triggers.
    /// </summary>
    internal static bool UseSequences(CommandContext context)
    {
      if (context.ServerType != OracleServerType.Oracle)
        return false;
      switch (OracleEntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior)
      {
        case NumericIdentityBehavior.ExplicitTriggerAndSequence:
          return true;
        case NumericIdentityBehavior.Default:
          return !context.IsVersion12OrHigher;
        default:
          return false;
      }
    }
  }

  /// <summary>
  /// Writes Oracle DDL: schemas are users (created with a generated password and the configured
  /// tablespaces and grants, dropped with CASCADE), identity keys get a sequence and an insert
  /// trigger, an index may have a tablespace. Errors that only say the object is already there
  /// (or already gone) are ignored when the script runs.
  /// </summary>
  internal class OracleStatementFormatter : StatementFormatter
  {
    private readonly ProviderOptions options;

    internal OracleStatementFormatter(ProviderOptions options)
    {
      this.options = options;
    }

    public override void Visit(TableAction action)
    {
      OracleTableDefinition table = action.Table as OracleTableDefinition;
      base.Visit(action);
      string tablespace = ProviderSettings.GetInstance().GetTableSettings().GetTablespace();
      if (!string.IsNullOrEmpty(tablespace))
        Writer.Append(" TABLESPACE ").Append(tablespace);
      // The history table may be there already (ORA-00955).
      if (table != null && table.IsHistoryTable())
        Batch.ErrorCodes.Add(955);
    }

    protected override string GetForeignKeyClause(ForeignKeyDefinition foreignKey)
    {
      // Oracle writes no ON UPDATE and no ON DELETE NO ACTION: no action is its default.
      ReferentialActionKind delete = foreignKey.GetDeleteAction();
      ReferentialActionKind update = foreignKey.GetUpdateAction();
      if (delete == ReferentialActionKind.NoAction)
        foreignKey.SetDeleteAction(ReferentialActionKind.None);
      foreignKey.SetUpdateAction(ReferentialActionKind.None);
      try
      {
        return base.GetForeignKeyClause(foreignKey);
      }
      finally
      {
        foreignKey.SetDeleteAction(delete);
        foreignKey.SetUpdateAction(update);
      }
    }

    public override void Visit(IndexAction action)
    {
      base.Visit(action);
      OracleIndexDefinition index = action.Index as OracleIndexDefinition;
      if (index != null && !string.IsNullOrEmpty(index.GetTablespace()))
        Writer.Append(" TABLESPACE ").Append(index.GetTablespace());
    }

    /// <summary>Create sequence.</summary>
    public override void Visit(ColumnAction action)
    {
      Writer.Append("CREATE SEQUENCE ").Append(action.GetSequence().GetName());
    }

    /// <summary>Drop sequence; one that is gone already (ORA-02289) is no error.</summary>
    public override void Visit(FlagAction action)
    {
      Writer.Append("DROP SEQUENCE ").Append(action.GetObjectName());
      Batch.ErrorCodes.Add(2289);
    }

    public override void Visit(BlockAction action)
    {
      TriggerDefinition trigger = action.GetTrigger();
      Writer.Append("CREATE OR REPLACE TRIGGER ").Append(trigger.GetName()).Append(Environment.NewLine);
      Writer.Append("  BEFORE INSERT ON ").Append(trigger.GetTableName()).Append(Environment.NewLine);
      Writer.Append("  FOR EACH ROW").Append(Environment.NewLine);
      Writer.Append("BEGIN").Append(Environment.NewLine);
      Writer.Append(trigger.GetBody()).Append(Environment.NewLine);
      Writer.Append("END;");
    }

    public override void Visit(ObjectNameAction action)
    {
      base.Visit(action);
      // The history table need not be there (ORA-00942).
      if (action.GetFlag())
        Batch.ErrorCodes.Add(942);
    }

    /// <summary>Create schema: a user, then its grants.</summary>
    public override void Visit(FlagNameAction action)
    {
      OracleEntityProviderSchemaConfig schema = OracleEntityProviderConfig.Instance.DatabaseScript.Schema;
      Writer.Append("CREATE USER ").Append(action.GetSchemaName()).Append(" IDENTIFIED BY ");
      // A generated password that starts with a letter.
      Writer.Append('P').Append(Guid.NewGuid().ToString("N").Substring(0, 29).ToUpperInvariant());
      if (!string.IsNullOrEmpty(schema.DefaultTablespace))
        Writer.Append(" DEFAULT TABLESPACE ").Append(schema.DefaultTablespace);
      if (!string.IsNullOrEmpty(schema.TemporaryTablespace))
        Writer.Append(" TEMPORARY TABLESPACE ").Append(schema.TemporaryTablespace);
      if (!string.IsNullOrEmpty(schema.Profile))
        Writer.Append(" PROFILE ").Append(schema.Profile);
      // ORA-01920: the user is there already.
      Batch.ErrorCodes.Add(1920);
      List<string> grants = schema.Grants.FindAll(grant => !string.IsNullOrEmpty(grant));
      if (grants.Count == 0)
        return;
      EndStatement();
      Writer.Append("GRANT ").Append(Join(grants)).Append(" TO ").Append(action.GetSchemaName());
    }

    /// <summary>Drop a schema's contents: the user with everything it owns.</summary>
    public override void Visit(CommentAction action)
    {
      Writer.Append("DROP USER ").Append(action.GetSchemaName()).Append(" CASCADE");
      // ORA-01918: the user is not there.
      Batch.ErrorCodes.Add(1918);
    }
  }
}
