/*
 * Abstract visitor for passes that act on expression nodes for their side effects and return
 * nothing. Each node class's Visit method calls the overload here that matches its own type, so a
 * concrete visitor gets typed access to every node without casts. It lists the same node types as
 * ResultExpressionVisitor and ExpressionRewriter, and any state a pass gathers lives in the
 * subclass.
 */
namespace Devart.Common.Entity
{
    using System;

    internal abstract class VoidExpressionVisitor
    {
        protected VoidExpressionVisitor()
        {
        }

        /// <summary>
        /// The default throws NotSupportedException, so a subclass that meets a CompositeExpression
        /// must override this overload.
        /// </summary>
        public virtual void Visit(CompositeExpression expression)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every overload from here on is abstract, so a concrete visitor has to handle all listed
        /// node types, even those it only passes through.
        /// </summary>
        public abstract void Visit(EqualityExpression expression);

        public abstract void Visit(RangeExpression expression);

        public abstract void Visit(InListExpression expression);

        public abstract void Visit(CaseExpression expression);

        public abstract void Visit(CastExpression2 expression);

        public abstract void Visit(ComparisonExpression2 expression);

        public abstract void Visit(ConstantExpression expression);

        public abstract void Visit(GroupByClause expression);

        public abstract void Visit(DerefExpression expression);

        public abstract void Visit(DistinctExpression expression);

        public abstract void Visit(ElementExpression expression);

        public abstract void Visit(EntityRefExpression expression);

        public abstract void Visit(ComparisonExpression expression);

        /// <summary>
        /// This overload is chosen when the argument's compile-time type is DbExpression2. A
        /// specific node held in such a variable is dispatched here unless its own Visit method is
        /// called.
        /// </summary>
        public abstract void Visit(DbExpression2 expression);

        public abstract void Visit(SetClause expression);

        public abstract void Visit(FunctionDefinition2 expression);

        public abstract void Visit(SelectExpression expression);

        public abstract void Visit(ArithmeticExpression expression);

        public abstract void Visit(IsEmptyExpression expression);

        public abstract void Visit(NotExpression3 expression);

        public abstract void Visit(GroupByExpression expression);

        public abstract void Visit(PairExpression expression);

        public abstract void Visit(BetweenExpression expression);

        public abstract void Visit(BinaryExpression expression);

        public abstract void Visit(BindingListExpression expression);

        public abstract void Visit(NotExpression2 expression);

        public abstract void Visit(ParameterReference expression);

        public abstract void Visit(ReturnExpression expression);

        public abstract void Visit(LogicalExpression expression);

        public abstract void Visit(DbParameter2 expression);

        public abstract void Visit(AssignmentExpression expression);

        public abstract void Visit(PropertyReference expression);

        public abstract void Visit(JoinExpression expression);

        public abstract void Visit(UnaryExpression expression);

        public abstract void Visit(NotExpression expression);

        public abstract void Visit(OperandExpression expression);

        public abstract void Visit(TableDefinition expression);

        public abstract void Visit(NestedSelectExpression expression);

        public abstract void Visit(SortExpression expression);

        /// <summary>
        /// This is separate from the CastExpression2 overload above; CastExpression nodes, which
        /// are created with the Convert kind, arrive here.
        /// </summary>
        public abstract void Visit(CastExpression expression);

        public abstract void Visit(QualifiedExpression expression);

        public abstract void Visit(VariableReference expression);

        public abstract void Visit(ParameterNameExpression expression);

        public abstract void Visit(ConstantGroup expression);

        public abstract void Visit(NestedAccess expression);

        protected void ValidateArgument(object argument, string argumentName)
        {
        }
    }

}
