/*
 * Two internal enums listing link source kinds and column binding kinds, each numbered from zero
 * in declaration order.
 */
namespace Devart.Common.Design {

  internal enum LinkSourceKind {
    Direct,
    Parent,
    Child,
  }

  internal enum ColumnBindingKind {
    Default,
    Text,
    Tag,
    Value,
    Label,
    Expression,
    ParentRelation,
    ChildRelation,
    Lookup,
    Selection,
    Format,
    Validation,
  }
}
