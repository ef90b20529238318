namespace Devart.Common.Entity
{
  /// <summary>
  /// Kind of a DDL action; each action class passes its own kind to the ActionBase constructor.
  /// </summary>
  internal enum ActionKind
  {
    Schema, Script, Refresh, Named, Table, Drop, Label, PrimaryKey, ForeignKey, Index, Scope, Comment,
    Column, Constraint, Sequence, Flag, QualifiedObject, ObjectName, ReferencedObject, ObjectList,
    FlagName, NamedFlag, KeyColumns, IndexColumns, GroupedColumns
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
  internal abstract class ActionBase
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

    public abstract void Accept(ActionVisitor visitor);
  }

  /// <summary>Actions that refer to another object.</summary>
  internal abstract class BranchAction : ActionBase
  {
    protected BranchAction(ActionKind kind) : base(kind) { }
  }

  /// <summary>Actions that carry a comment text.</summary>
  internal abstract class CommentBase : ActionBase
  {
    protected CommentBase(ActionKind kind) : base(kind) { }
  }

  /// <summary>Actions that switch an option on or off by name.</summary>
  internal abstract class FlagActionBase : ActionBase
  {
    protected FlagActionBase(ActionKind kind) : base(kind) { }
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
    public abstract void Visit(QualifiedObjectAction action);
    public abstract void Visit(ObjectNameAction action);
    public abstract void Visit(ReferencedObjectAction action);
    public abstract void Visit(ObjectListAction action);
    public abstract void Visit(FlagNameAction action);
    public abstract void Visit(NamedFlagAction action);
    public abstract void Visit(KeyColumnsAction action);
    public abstract void Visit(IndexColumnsAction action);
    public abstract void Visit(GroupedColumnsAction action);
  }
}
