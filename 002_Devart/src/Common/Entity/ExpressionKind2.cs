namespace Devart.Common.Entity
{
    /// <summary>
    /// Node kinds of the provider's expression tree. The first values follow
    /// System.Data.Common.CommandTrees.DbExpressionKind one to one, because
    /// CommandTreeTranslator.ToExpressionKind casts between the two; the aliases after them are the names the node classes use, and the rest are the provider's own.
    /// </summary>
    internal enum ExpressionKind2
    {
        All, And, Any, Case, Cast, Constant, CrossApply, CrossJoin, Deref, Distinct, Divide, Element,
        EntityRef, Equals, Except, Filter, FullOuterJoin, Function, GreaterThan, GreaterThanOrEquals,
        GroupBy, InnerJoin, Intersect, IsEmpty, IsNull, IsOf, IsOfOnly, LeftOuterJoin, LessThan,
        LessThanOrEquals, Like, Limit, Minus, Modulo, Multiply, NewInstance, Not, NotEquals, Null,
        OfType, OfTypeOnly, Or, OuterApply, ParameterReference, Plus, Project, Property, Ref, RefKey,
        RelationshipNavigation, Scan, Skip, Sort, Treat, UnaryMinus, UnionAll, VariableReference, Lambda,

        // Names the node classes use for the kinds above.
        Equality = And, Relational = Except, Arithmetic = Intersect, Qualified = UnionAll, Binary = Limit,
        Set = Filter, Select = GroupBy, Table = Scan, Parameter = Null, Negate = UnaryMinus, Between = Like,
        BindingList = NewInstance, Assignment = Project, Comparison = Equals, Equal = Equals,
        DbParameter = ParameterReference, PropertyReference = Property,

        // The provider's own kinds.
        Convert = 100, Operand, ParameterName, InGroup, ConstantGroup, NestedAccess,
        /// <summary>Composite node (CompositeExpression).</summary>
        a5,
        /// <summary>Comparison whose quantifier was cleared (ComparisonExpression2.SetNone).</summary>
        n,
        /// <summary>Comparison against all rows (ComparisonExpression2.SetAll).</summary>
        al
    }
}
