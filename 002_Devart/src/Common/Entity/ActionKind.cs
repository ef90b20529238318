namespace Devart.Common.Entity
{
  /// <summary>
  /// Kind of a schema (DDL) action; fixed when the action is constructed (SchemaAction.ActionType).
  /// The last ten kinds are named after the smaller node classes that carry them.
  /// </summary>
  internal enum ActionKind
  {
    Query, Empty, Table, Variable, ForeignKey, Index, Procedure, Function, Package, Trigger, Synonym,
    Comment, Key, PartitionedIndex, UniqueKey, CheckConstraint, UniqueConstraint,
    LockHint, Wildcard, ColumnReference, EmptyStatement, LabelNode, ViewReference, SelectList, AliasNode,
    NegatedPredicate, LimitClause
  }
}
