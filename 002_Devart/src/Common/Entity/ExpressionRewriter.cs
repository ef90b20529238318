/*
 * Abstract base for passes that map an expression tree to a new tree. Each node class's Rewrite
 * method calls back the overload here that matches its own static type. Overload resolution at
 * compile time therefore picks the handler, and a concrete rewriter must supply every abstract
 * overload. Each overload returns a DbExpression2, so a handler may give back a node of a
 * different type than the one it received.
 */
namespace Devart.Common.Entity
{
    using System;

    internal abstract class ExpressionRewriter
    {
        protected ExpressionRewriter()
        {
        }

        /// <summary>
        /// This is the only overload with a body: unless a subclass overrides it, rewriting a
        /// CompositeExpression throws NotSupportedException.
        /// </summary>
        public virtual DbExpression2 Rewrite(CompositeExpression expression)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// From here on every overload is abstract, so a concrete rewriter must implement each one
        /// or it will not compile.
        /// </summary>
        public abstract DbExpression2 Rewrite(EqualityExpression expression);

        public abstract DbExpression2 Rewrite(RangeExpression expression);

        public abstract DbExpression2 Rewrite(InListExpression expression);

        public abstract DbExpression2 Rewrite(CaseExpression expression);

        /// <summary>
        /// CastExpression2 and CastExpression are separate overloads, so a rewriter may treat them
        /// differently; the node's own class decides which one runs.
        /// </summary>
        public abstract DbExpression2 Rewrite(CastExpression2 expression);

        public abstract DbExpression2 Rewrite(ComparisonExpression2 expression);

        public abstract DbExpression2 Rewrite(ConstantExpression expression);

        public abstract DbExpression2 Rewrite(GroupByClause expression);

        public abstract DbExpression2 Rewrite(DerefExpression expression);

        public abstract DbExpression2 Rewrite(DistinctExpression expression);

        public abstract DbExpression2 Rewrite(ElementExpression expression);

        public abstract DbExpression2 Rewrite(EntityRefExpression expression);

        public abstract DbExpression2 Rewrite(ComparisonExpression expression);

        /// <summary>
        /// Catches calls whose argument is typed only as DbExpression2. Because the overload is
        /// chosen at compile time, a subclass node passed through a DbExpression2 variable lands
        /// here and not on its specific overload.
        /// </summary>
        public abstract DbExpression2 Rewrite(DbExpression2 expression);

        public abstract DbExpression2 Rewrite(SetClause expression);

        public abstract DbExpression2 Rewrite(FunctionDefinition2 expression);

        public abstract DbExpression2 Rewrite(SelectExpression expression);

        public abstract DbExpression2 Rewrite(ArithmeticExpression expression);

        public abstract DbExpression2 Rewrite(IsEmptyExpression expression);

        public abstract DbExpression2 Rewrite(NotExpression3 expression);

        public abstract DbExpression2 Rewrite(GroupByExpression expression);

        public abstract DbExpression2 Rewrite(PairExpression expression);

        public abstract DbExpression2 Rewrite(BetweenExpression expression);

        public abstract DbExpression2 Rewrite(BinaryExpression expression);

        public abstract DbExpression2 Rewrite(BindingListExpression expression);

        public abstract DbExpression2 Rewrite(NotExpression2 expression);

        public abstract DbExpression2 Rewrite(ParameterReference expression);

        public abstract DbExpression2 Rewrite(ReturnExpression expression);

        public abstract DbExpression2 Rewrite(LogicalExpression expression);

        public abstract DbExpression2 Rewrite(DbParameter2 expression);

        public abstract DbExpression2 Rewrite(AssignmentExpression expression);

        public abstract DbExpression2 Rewrite(PropertyReference expression);

        public abstract DbExpression2 Rewrite(JoinExpression expression);

        public abstract DbExpression2 Rewrite(UnaryExpression expression);

        public abstract DbExpression2 Rewrite(NotExpression expression);

        public abstract DbExpression2 Rewrite(OperandExpression expression);

        public abstract DbExpression2 Rewrite(TableDefinition expression);

        public abstract DbExpression2 Rewrite(NestedSelectExpression expression);

        public abstract DbExpression2 Rewrite(SortExpression expression);

        public abstract DbExpression2 Rewrite(CastExpression expression);

        public abstract DbExpression2 Rewrite(QualifiedExpression expression);

        public abstract DbExpression2 Rewrite(VariableReference expression);

        public abstract DbExpression2 Rewrite(ParameterNameExpression expression);

        public abstract DbExpression2 Rewrite(ConstantGroup expression);

        public abstract DbExpression2 Rewrite(NestedAccess expression);

        protected void ValidateArgument(object argument, string argumentName)
        {
        }
    }

}
