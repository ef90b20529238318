namespace Devart.Common.Entity
{
  /// <summary>
  /// Kind of a schema (DDL) action; fixed when the action is constructed (SchemaAction.ActionType).
  /// The one-letter kinds are those of the smaller node classes (LockHint a, Wildcard b,
  /// ColumnReference d, EmptyStatement e, LabelNode f, ViewReference l, SelectList n, AliasNode q,
  /// NegatedPredicate s, LimitClause w).
  /// </summary>
  internal enum ActionKind
  {
    Query, Empty, Table, Variable, ForeignKey, Index, Procedure, Function, Package, Trigger, Synonym,
    Comment, Key, PartitionedIndex, UniqueKey, CheckConstraint, UniqueConstraint,
    a, b, d, e, f, l, n, q, s, w
  }
}
