namespace Devart.Common.Entity
{
  /// <summary>
  /// Kind of a DDL action; each action class passes its own kind to the ActionBase constructor.
  /// </summary>
  internal enum ActionKind
  {
    Schema, Script, Refresh, Named, Table, Drop, Label, PrimaryKey, ForeignKey, Index, Scope, Comment,
    Column, Constraint, Sequence, Flag, QualifiedObject, ObjectName, ReferencedObject, ObjectList,
    FlagName, NamedFlag, KeyColumns, IndexColumns, GroupedColumns, Alter, Block, CommentStatement
  }

  /// <summary>
  /// A schema-qualified object name with an alias, as the DDL actions that name an object expose it.
  /// </summary>
  internal interface IQualifiedName
  {
    string GetSchema();
    void SetSchema(string value);
    string GetName();
    void SetName(string value);
    string GetAlias();
    void SetAlias(string value);
  }

  /// <summary>
  /// Base of the DDL action model: each action knows its kind and dispatches itself to an ActionVisitor.
  /// </summary>
  internal abstract class ActionBase : NamedValueActionBase
  {
    private readonly ActionKind kind;

    protected ActionBase(ActionKind kind)
    {
      this.kind = kind;
    }

    public ActionKind GetKind()
    {
      return this.kind;
    }
  }

  /// <summary>Actions that refer to another object.</summary>
  internal abstract class BranchAction : ActionBase
  {
    protected BranchAction(ActionKind kind) : base(kind) { }
  }

  /// <summary>Actions that carry a comment text.</summary>
  internal abstract class CommentBase : ActionBase
  {
    private string schemaName;
    private string objectName;

    protected CommentBase(ActionKind kind) : base(kind) { }

    public string GetSchemaName() { return this.schemaName; }
    public void SetSchemaName(string value) { this.schemaName = value; }
    public string GetObjectName() { return this.objectName; }
    public void SetObjectName(string value) { this.objectName = value; }
  }

  /// <summary>Actions that switch an option on or off by name.</summary>
  internal abstract class FlagActionBase : ActionBase
  {
    private string schemaName;

    protected FlagActionBase(ActionKind kind) : base(kind) { }

    public string GetSchemaName() { return this.schemaName; }
    public void SetSchemaName(string value) { this.schemaName = value; }
  }

  /// <summary>Actions on a table's columns, keys or indexes.</summary>
  internal abstract class ColumnAwareAction : ActionBase
  {
    protected ColumnAwareAction(ActionKind kind) : base(kind) { }
  }

  /// <summary>Actions that list columns.</summary>
  internal abstract class ColumnsActionBase : ActionBase
  {
    protected ColumnsActionBase(ActionKind kind) : base(kind) { }
  }

  /// <summary>
  /// Visitor over the DDL actions: one overload for each concrete action type.
  /// </summary>
  internal abstract class ActionVisitor
  {
    public abstract void Visit(FlagNameAction action);
    public abstract void Visit(CommentAction action);
    public abstract void Visit(TableAction action);
    public abstract void Visit(ObjectNameAction action);
    public abstract void Visit(DropAction action);
    public abstract void Visit(LabelAction action);
    public abstract void Visit(SchemaAction action);
    public abstract void Visit(ScriptAction action);
    public abstract void Visit(RefreshAction action);
    public abstract void Visit(NamedAction action);
    public abstract void Visit(PrimaryKeyAction action);
    public abstract void Visit(ReferencedObjectAction action);
    public abstract void Visit(ForeignKeyAction action);
    public abstract void Visit(ObjectListAction action);
    public abstract void Visit(IndexAction action);
    public abstract void Visit(QualifiedObjectAction action);
    public abstract void Visit(ColumnAction action);
    public abstract void Visit(ConstraintAction action);
    public abstract void Visit(SequenceAction action);
    public abstract void Visit(FlagAction action);
    public abstract void Visit(AlterAction action);
    public abstract void Visit(BlockAction action);
    public abstract void Visit(NamedFlagAction action);
    public abstract void Visit(CommentStatement action);
    public abstract void Visit(KeyColumnsAction action);
    public abstract void Visit(IndexColumnsAction action);
    public abstract void Visit(GroupedColumnsAction action);
    public abstract void Visit(ScopeAction action);
  }
}
