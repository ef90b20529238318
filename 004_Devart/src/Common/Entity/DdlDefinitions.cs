using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.Common.Entity
{
  /// <summary>
  /// What a foreign key does to the dependent rows when the referenced row is deleted or updated;
  /// None writes no clause.
  /// </summary>
  internal enum ReferentialActionKind
  {
    None,
    NoAction,
    Cascade
  }

  /// <summary>
  /// A statement of a database script. The formatter writes its SQL text as one or more script
  /// batches; the script batch factory joins them into the script.
  /// </summary>
  internal abstract class NamedValueActionBase
  {
    private readonly List<ScriptBatch> batches = new List<ScriptBatch>();

    public abstract void Accept(ActionVisitor visitor);

    public List<ScriptBatch> GetBatches()
    {
      return this.batches;
    }

    public void Format(StatementFormatter formatter)
    {
      this.batches.Clear();
      formatter.Format(this);
    }
  }

  /// <summary>Actions that name one object.</summary>
  internal abstract class NamedActionBase : ActionBase
  {
    protected NamedActionBase(ActionKind kind) : base(kind) { }
  }

  /// <summary>Actions that create a sequence.</summary>
  internal abstract class ExpressionAction : ActionBase
  {
    private SequenceDefinition sequence;

    protected ExpressionAction(ActionKind kind) : base(kind) { }

    public SequenceDefinition GetSequence() { return this.sequence; }
    public void SetSequence(SequenceDefinition value) { this.sequence = value; }
  }

  /// <summary>A change to an existing object, such as a grant.</summary>
  internal class AlterAction : ActionBase
  {
    protected AlterAction() : base(ActionKind.Alter) { }

    public override void Accept(ActionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class GrantAction : AlterAction
  {
    protected GrantAction() { }

    [Obsolete(DbActionFactory.DirectConstructionMessage)]
    public static GrantAction Create() { return new GrantAction(); }
  }

  /// <summary>A procedural object written as one block, such as a trigger.</summary>
  internal class BlockAction : ActionBase
  {
    private TriggerDefinition trigger;

    protected BlockAction() : base(ActionKind.Block) { }

    public TriggerDefinition GetTrigger() { return this.trigger; }
    public void SetTrigger(TriggerDefinition value) { this.trigger = value; }

    public override void Accept(ActionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  internal class TriggerAction : BlockAction
  {
    protected TriggerAction() { }

    [Obsolete(DbActionFactory.DirectConstructionMessage)]
    public static TriggerAction Create() { return new TriggerAction(); }
  }

  /// <summary>A comment of the script; only scripts carry them, executed statements don't.</summary>
  internal class CommentStatement : ActionBase
  {
    private string text;

    public CommentStatement() : base(ActionKind.CommentStatement) { }

    public string GetText() { return this.text; }
    public void SetText(string value) { this.text = value; }

    public override void Accept(ActionVisitor visitor)
    {
      visitor.Visit(this);
    }
  }

  /// <summary>
  /// A table of the script: its quoted name, name parts, columns, primary key and inline foreign
  /// keys.
  /// </summary>
  internal class SchemaFactory : IQualifiedName
  {
    private string quotedName;
    private string schema;
    private string name;
    private string alias;
    private readonly List<ActionDefinition> columns = new List<ActionDefinition>();
    private PrimaryKeyDefinition primaryKey;
    private List<ForeignKeyDefinition> foreignKeys;

    public string GetQuotedName() { return this.quotedName; }
    public void SetQuotedName(string value) { this.quotedName = value; }
    public string GetSchema() { return this.schema; }
    public void SetSchema(string value) { this.schema = value; }
    public string GetName() { return this.name; }
    public void SetName(string value) { this.name = value; }
    public string GetAlias() { return this.alias; }
    public void SetAlias(string value) { this.alias = value; }
    public List<ActionDefinition> GetColumns() { return this.columns; }
    public PrimaryKeyDefinition GetPrimaryKey() { return this.primaryKey; }
    public void SetPrimaryKey(PrimaryKeyDefinition value) { this.primaryKey = value; }
    public List<ForeignKeyDefinition> GetForeignKeys() { return this.foreignKeys; }
    public void SetForeignKeys(List<ForeignKeyDefinition> value) { this.foreignKeys = value; }
  }

  /// <summary>A column of a table: quoted name, store type, default and nullability.</summary>
  internal class ActionDefinition
  {
    private string quotedName;

    public string GetQuotedName() { return this.quotedName; }
    public void SetQuotedName(string value) { this.quotedName = value; }
    public string ServerType { get; set; }
    public string DefaultValue { get; set; }
    public bool IsNullable { get; set; }
    public bool IsIdentity { get; set; }
    public bool IsComputed { get; set; }
  }

  /// <summary>A named constraint or index on columns of a table.</summary>
  internal abstract class ColumnListDefinition
  {
    private string quotedName;
    private string tableName;
    private List<string> columns = new List<string>();

    public string GetQuotedName() { return this.quotedName; }
    public void SetQuotedName(string value) { this.quotedName = value; }
    public string GetTableName() { return this.tableName; }
    public void SetTableName(string value) { this.tableName = value; }
    public List<string> GetColumns() { return this.columns; }
    public void SetColumns(List<string> value) { this.columns = value; }
  }

  internal class PrimaryKeyDefinition : ColumnListDefinition
  {
  }

  internal class ForeignKeyDefinition : ColumnListDefinition
  {
    private string name;
    private string schema;
    private string rawSchema;
    private string referencedTable;
    private List<string> referencedColumns;
    private ReferentialActionKind deleteAction;
    private ReferentialActionKind updateAction;

    public string GetName() { return this.name; }
    public void SetName(string value) { this.name = value; }
    /// <summary>The quoted schema of the dependent table; the raw one is kept beside it.</summary>
    public string GetSchema() { return this.schema; }
    public void SetSchema(string value) { this.schema = value; }
    public void SetRawSchema(string value) { this.rawSchema = value; }
    public string GetReferencedTable() { return this.referencedTable; }
    public void SetReferencedTable(string value) { this.referencedTable = value; }
    public List<string> GetReferencedColumns() { return this.referencedColumns; }
    public void SetReferencedColumns(List<string> value) { this.referencedColumns = value; }
    public ReferentialActionKind GetDeleteAction() { return this.deleteAction; }
    public void SetDeleteAction(ReferentialActionKind value) { this.deleteAction = value; }
    public ReferentialActionKind GetUpdateAction() { return this.updateAction; }
    public void SetUpdateAction(ReferentialActionKind value) { this.updateAction = value; }
  }

  /// <summary>An index of the script.</summary>
  internal class FunctionLoader : ColumnListDefinition
  {
    public bool IsUnique { get; set; }
  }

  internal class SequenceDefinition
  {
    private string name;

    public string GetName() { return this.name; }
    public void SetName(string value) { this.name = value; }
  }

  /// <summary>A row trigger: its name, table and the PL/SQL body between BEGIN and END.</summary>
  internal class TriggerDefinition
  {
    private string name;
    private string tableName;
    private string body;

    public string GetName() { return this.name; }
    public void SetName(string value) { this.name = value; }
    public string GetTableName() { return this.tableName; }
    public void SetTableName(string value) { this.tableName = value; }
    public string GetBody() { return this.body; }
    public void SetBody(string value) { this.body = value; }
  }

  /// <summary>
  /// Creates the script's table, column and index definitions; a provider hands out its own kinds
  /// of them.
  /// </summary>
  internal abstract class ProviderServicesBase
  {
    internal abstract SchemaFactory CreateSchemaFactory();

    internal abstract ActionDefinition CreateManifestLoader();

    internal abstract FunctionLoader CreateFunctionLoader();

    public SchemaFactory CreateTable() { return CreateSchemaFactory(); }
    public ActionDefinition CreateColumn() { return CreateManifestLoader(); }
    public FunctionLoader CreateIndex() { return CreateFunctionLoader(); }
    public PrimaryKeyDefinition CreatePrimaryKey() { return new PrimaryKeyDefinition(); }
    public ForeignKeyDefinition CreateForeignKey() { return new ForeignKeyDefinition(); }
    public SequenceDefinition CreateSequence() { return new SequenceDefinition(); }
    public TriggerDefinition CreateTrigger() { return new TriggerDefinition(); }
  }

  /// <summary>
  /// Builds the WHERE condition of a dictionary query that finds a model's objects: one
  /// (schema, name) pair per object, or schemas only. DefaultSchemaName stands for the schema of
  /// the connected user.
  /// </summary>
  internal abstract class ClauseBuilder
  {
    internal const string DefaultSchemaName = "";

    private readonly List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
    private bool matchAll;

    public bool IsEmpty
    {
      get { return !this.matchAll && this.items.Count == 0; }
    }

    public void AppendItem(string schema, string name)
    {
      this.items.Add(new KeyValuePair<string, string>(schema, name));
    }

    /// <summary>Every object of the schemas matches, whatever its name.</summary>
    public void AppendTrue()
    {
      this.matchAll = true;
    }

    public void AppendSchemas(IEnumerable<string> schemas)
    {
      foreach (string schema in schemas)
        this.AppendItem(schema, null);
    }

    public string Combine(string schemaField, string nameField)
    {
      if (this.matchAll)
        return this.CombineBySchemaOnly(schemaField);
      if (this.items.Count == 0)
        return "1 = 0";
      StringBuilder clause = new StringBuilder();
      clause.Append('(');
      for (int i = 0; i < this.items.Count; i++)
      {
        if (i > 0)
          clause.Append(" OR ");
        clause.Append('(').Append(this.SchemaCondition(schemaField, this.items[i].Key));
        // A schema appended without a name (AppendSchemas) stands for all of its objects.
        if (this.items[i].Value != null)
          clause.Append(" AND ").Append(nameField).Append(" = ").Append(this.Literal(this.items[i].Value));
        clause.Append(')');
      }
      return clause.Append(')').ToString();
    }

    public string CombineBySchemaOnly(string schemaField)
    {
      List<string> schemas = new List<string>();
      foreach (KeyValuePair<string, string> item in this.items)
        if (!schemas.Contains(item.Key))
          schemas.Add(item.Key);
      if (schemas.Count == 0)
        schemas.Add(DefaultSchemaName);
      StringBuilder clause = new StringBuilder();
      clause.Append('(');
      for (int i = 0; i < schemas.Count; i++)
      {
        if (i > 0)
          clause.Append(" OR ");
        clause.Append(this.SchemaCondition(schemaField, schemas[i]));
      }
      return clause.Append(')').ToString();
    }

    private string SchemaCondition(string schemaField, string schema)
    {
      return schemaField + " = " + (string.IsNullOrEmpty(schema) ? this.CurrentSchema : this.Literal(schema));
    }

    /// <summary>The SQL expression of the connected user's schema.</summary>
    protected abstract string CurrentSchema { get; }

    /// <summary>A name as a string literal (quotes doubled).</summary>
    protected string Literal(string value)
    {
      return "'" + value.Replace("'", "''") + "'";
    }
  }

  /// <summary>
  /// The DDL text writer: visits each statement of a script and writes its SQL into script batches
  /// (one per statement the server runs); statements it has no text for are skipped.
  /// </summary>
  internal abstract class StatementFormatter : DbVoidVisitor
  {
    private NamedValueActionBase current;
    private StringBuilder text;
    private ScriptBatch batch;

    internal void Format(NamedValueActionBase action)
    {
      this.current = action;
      this.BeginStatement();
      action.Accept(this);
      this.EndStatement();
      this.current = null;
    }

    protected StringBuilder Writer
    {
      get { return this.text; }
    }

    protected ScriptBatch Batch
    {
      get { return this.batch; }
    }

    private void BeginStatement()
    {
      this.text = new StringBuilder();
      this.batch = new ScriptBatch();
    }

    /// <summary>Closes the statement written so far and starts the next one.</summary>
    protected void EndStatement()
    {
      if (this.text.Length > 0)
      {
        this.batch.Text = this.text.ToString();
        this.current.GetBatches().Add(this.batch);
      }
      this.BeginStatement();
    }

    protected static string Join(IEnumerable<string> names)
    {
      return string.Join(", ", new List<string>(names).ToArray());
    }

    public override void Visit(CommentStatement action)
    {
      this.Writer.Append(action.GetText());
    }

    public override void Visit(NamedFlagAction action)
    {
      // A statement handed over as text.
      this.Writer.Append(action.GetName());
    }

    public override void Visit(TableAction action)
    {
      this.WriteCreateTable(action.Table);
    }

    protected virtual void WriteCreateTable(SchemaFactory table)
    {
      List<string> items = new List<string>();
      foreach (ActionDefinition column in table.GetColumns())
        items.Add(this.GetColumnDefinition(column));
      PrimaryKeyDefinition primaryKey = table.GetPrimaryKey();
      if (primaryKey != null && primaryKey.GetColumns().Count > 0)
        items.Add(this.GetPrimaryKeyClause(primaryKey));
      if (table.GetForeignKeys() != null)
        foreach (ForeignKeyDefinition foreignKey in table.GetForeignKeys())
          items.Add(this.GetForeignKeyClause(foreignKey));
      this.Writer.Append("CREATE TABLE ").Append(table.GetQuotedName()).Append(" (").Append(Environment.NewLine);
      this.Writer.Append("  ").Append(string.Join("," + Environment.NewLine + "  ", items.ToArray()));
      this.Writer.Append(Environment.NewLine).Append(")");
    }

    protected virtual string GetColumnDefinition(ActionDefinition column)
    {
      StringBuilder sql = new StringBuilder();
      sql.Append(column.GetQuotedName()).Append(' ').Append(column.ServerType);
      if (column.DefaultValue != null)
        sql.Append(" DEFAULT ").Append(column.DefaultValue);
      if (!column.IsNullable)
        sql.Append(" NOT NULL");
      return sql.ToString();
    }

    protected string GetPrimaryKeyClause(PrimaryKeyDefinition primaryKey)
    {
      return "CONSTRAINT " + primaryKey.GetQuotedName() + " PRIMARY KEY (" + Join(primaryKey.GetColumns()) + ")";
    }

    protected virtual string GetForeignKeyClause(ForeignKeyDefinition foreignKey)
    {
      StringBuilder sql = new StringBuilder();
      sql.Append("CONSTRAINT ").Append(foreignKey.GetQuotedName());
      sql.Append(" FOREIGN KEY (").Append(Join(foreignKey.GetColumns())).Append(")");
      sql.Append(" REFERENCES ").Append(foreignKey.GetReferencedTable()).Append(" (").Append(Join(foreignKey.GetReferencedColumns())).Append(")");
      sql.Append(GetReferentialClause(" ON DELETE ", foreignKey.GetDeleteAction()));
      sql.Append(GetReferentialClause(" ON UPDATE ", foreignKey.GetUpdateAction()));
      return sql.ToString();
    }

    private static string GetReferentialClause(string prefix, ReferentialActionKind action)
    {
      switch (action)
      {
        case ReferentialActionKind.NoAction: return prefix + "NO ACTION";
        case ReferentialActionKind.Cascade: return prefix + "CASCADE";
        default: return string.Empty;
      }
    }

    public override void Visit(PrimaryKeyAction action)
    {
      this.Writer.Append("ALTER TABLE ").Append(action.PrimaryKey.GetTableName()).Append(" ADD ").Append(this.GetPrimaryKeyClause(action.PrimaryKey));
    }

    public override void Visit(ForeignKeyAction action)
    {
      this.Writer.Append("ALTER TABLE ").Append(action.ForeignKey.GetTableName()).Append(" ADD ").Append(this.GetForeignKeyClause(action.ForeignKey));
    }

    public override void Visit(IndexAction action)
    {
      FunctionLoader index = action.Index;
      this.Writer.Append(index.IsUnique ? "CREATE UNIQUE INDEX " : "CREATE INDEX ").Append(index.GetQuotedName());
      this.Writer.Append(" ON ").Append(index.GetTableName()).Append(" (").Append(Join(index.GetColumns())).Append(")");
    }

    /// <summary>Drop table; the flag marks the migration history table.</summary>
    public override void Visit(ObjectNameAction action)
    {
      this.Writer.Append("DROP TABLE ").Append(action.GetQualifiedName());
    }

    /// <summary>Drop foreign key: the constraint by its name on its table.</summary>
    public override void Visit(ObjectListAction action)
    {
      this.Writer.Append("ALTER TABLE ").Append(action.GetTableName()).Append(" DROP CONSTRAINT ").Append(action.GetQualifiedName());
    }
  }
}
