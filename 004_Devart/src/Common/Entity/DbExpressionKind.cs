namespace Devart.Common.Entity
{
  /// <summary>
  /// Kind of a node of the provider's own expression tree: the kinds of Entity Framework's command
  /// trees plus the nodes the SQL generation adds (raw SQL text, a combined skip/take, a property
  /// alias). Named like EF's DbExpressionKind; files that also import EF's command trees refer to
  /// this one through a using alias.
  /// </summary>
  internal enum DbExpressionKind
  {
    All,
    And,
    Any,
    Case,
    Cast,
    Constant,
    CrossApply,
    CrossJoin,
    Deref,
    Distinct,
    Divide,
    Element,
    EntityRef,
    Equals,
    Except,
    Filter,
    FullOuterJoin,
    Function,
    GreaterThan,
    GreaterThanOrEquals,
    GroupBy,
    In,
    InnerJoin,
    Intersect,
    IsEmpty,
    IsNull,
    Lambda,
    LeftOuterJoin,
    LessThan,
    LessThanOrEquals,
    Like,
    Limit,
    Minus,
    Modulo,
    Multiply,
    NewInstance,
    Not,
    NotEquals,
    Null,
    Or,
    OuterApply,
    ParameterReference,
    Plus,
    Project,
    Property,
    PropertyAlias,
    Ref,
    RefKey,
    Scan,
    Skip,
    SkipTake,
    Sort,
    Sql,
    UnaryMinus,
    UnionAll,
    VariableReference
  }
}
