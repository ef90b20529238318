/*
 * Abstract visitor that computes a value of type TR from an expression node. A node's Accept
 * method calls the Visit overload that matches its own static type, and that overload's return
 * value flows back out of Accept to the caller. It lists the same node types as
 * VoidExpressionVisitor and ExpressionRewriter.
 */
namespace Devart.Common.Entity
{
    using System;

    internal abstract class ResultExpressionVisitor<TR>
    {
        protected ResultExpressionVisitor()
        {
        }

        /// <summary>
        /// This is the only overload with a default body: visiting a CompositeExpression throws
        /// NotSupportedException unless a subclass overrides it.
        /// </summary>
        public virtual TR Visit(CompositeExpression expression)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A concrete visitor must implement each abstract overload below, returning the TR result
        /// for that node type.
        /// </summary>
        public abstract TR Visit(EqualityExpression expression);

        public abstract TR Visit(RangeExpression expression);

        public abstract TR Visit(InListExpression expression);

        public abstract TR Visit(CaseExpression expression);

        public abstract TR Visit(CastExpression2 expression);

        public abstract TR Visit(ComparisonExpression2 expression);

        public abstract TR Visit(ConstantExpression expression);

        public abstract TR Visit(GroupByClause expression);

        public abstract TR Visit(DerefExpression expression);

        public abstract TR Visit(DistinctExpression expression);

        public abstract TR Visit(ElementExpression expression);

        public abstract TR Visit(EntityRefExpression expression);

        public abstract TR Visit(ComparisonExpression expression);

        /// <summary>
        /// Overloads bind at compile time, so an argument typed as DbExpression2 lands here even
        /// when its runtime type has a more specific overload.
        /// </summary>
        public abstract TR Visit(DbExpression2 expression);

        public abstract TR Visit(SetClause expression);

        public abstract TR Visit(FunctionDefinition2 expression);

        public abstract TR Visit(SelectExpression expression);

        public abstract TR Visit(ArithmeticExpression expression);

        public abstract TR Visit(IsEmptyExpression expression);

        public abstract TR Visit(NotExpression3 expression);

        public abstract TR Visit(GroupByExpression expression);

        public abstract TR Visit(PairExpression expression);

        public abstract TR Visit(BetweenExpression expression);

        public abstract TR Visit(BinaryExpression expression);

        public abstract TR Visit(BindingListExpression expression);

        public abstract TR Visit(NotExpression2 expression);

        public abstract TR Visit(ParameterReference expression);

        public abstract TR Visit(ReturnExpression expression);

        public abstract TR Visit(LogicalExpression expression);

        public abstract TR Visit(DbParameter2 expression);

        public abstract TR Visit(AssignmentExpression expression);

        public abstract TR Visit(PropertyReference expression);

        public abstract TR Visit(JoinExpression expression);

        public abstract TR Visit(UnaryExpression expression);

        public abstract TR Visit(NotExpression expression);

        public abstract TR Visit(OperandExpression expression);

        public abstract TR Visit(TableDefinition expression);

        public abstract TR Visit(NestedSelectExpression expression);

        public abstract TR Visit(SortExpression expression);

        /// <summary>
        /// This is distinct from the CastExpression2 overload; which one runs depends on the node
        /// class that calls Accept.
        /// </summary>
        public abstract TR Visit(CastExpression expression);

        public abstract TR Visit(QualifiedExpression expression);

        public abstract TR Visit(VariableReference expression);

        public abstract TR Visit(ParameterNameExpression expression);

        public abstract TR Visit(ConstantGroup expression);

        public abstract TR Visit(NestedAccess expression);

        protected void ValidateArgument(object argument, string argumentName)
        {
        }
    }

}
