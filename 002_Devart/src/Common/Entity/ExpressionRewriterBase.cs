/*
 * Base rewriter that walks an expression tree depth-first and writes visited children back into
 * their parents. A node's Rewrite(ExpressionRewriter) dispatches to the matching overload here.
 * That overload calls ValidateArgument on the node, then rewrites the children through
 * VisitExpression, VisitBinding, VisitAggregates or VisitNode, stores the results with the node's
 * setters, and returns the same node. VisitExpression returns the node it was given rather than
 * the value Rewrite produced, so a subclass's changes take effect by mutating nodes in place. Node
 * types that reach the DbExpression2 overload throw NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
    internal abstract class ExpressionRewriterBase : ExpressionRewriter
    {
        protected ExpressionRewriterBase()
        {
        }

        /// <summary>
        /// Binary-shaped nodes (equality, comparison, arithmetic, logical) share VisitNode, which
        /// rewrites the left operand and then the right.
        /// </summary>
        public override DbExpression2 Rewrite(EqualityExpression expression)
        {
            return this.VisitNode(expression);
        }

        public override DbExpression2 Rewrite(RangeExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            // The left operand binding is always visited; the right one only when present, so a
            // range with one side still rewrites.
            expression.LeftOperand(this.VisitBinding(expression.LeftOperand()));
            if (expression.RightOperand() != null)
            {
                expression.RightOperand(this.VisitBinding(expression.RightOperand()));
            }
            return expression;
        }

        public override DbExpression2 Rewrite(InListExpression expression)
        {
            return this.VisitListExpression(expression);
        }

        /// <summary>
        /// The Whens list is rewritten before the Thens list, and then the optional Else.
        /// </summary>
        public override DbExpression2 Rewrite(CaseExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            this.VisitAggregates(expression.GetWhens());
            this.VisitAggregates(expression.GetThens());
            if (expression.GetElse() != null)
            {
                expression.SetElse(this.VisitExpression(expression.GetElse()));
            }
            return expression;
        }

        public override DbExpression2 Rewrite(CastExpression2 expression)
        {
            this.ValidateArgument(expression, "expression");
            expression.Operand = this.VisitExpression(expression.Operand);
            return expression;
        }

        public override DbExpression2 Rewrite(ComparisonExpression2 expression)
        {
            return this.VisitNode(expression);
        }

        public override DbExpression2 Rewrite(ConstantExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            return expression;
        }

        public override DbExpression2 Rewrite(GroupByClause expression)
        {
            this.ValidateArgument(expression, "expression");
            this.VisitAggregates(expression.GetItems());
            return expression;
        }

        /// <summary>
        /// Single-operand wrappers share VisitUnary, which rewrites the operand in place and
        /// returns the wrapper itself.
        /// </summary>
        public override DbExpression2 Rewrite(DerefExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(DistinctExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(ElementExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(EntityRefExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(ComparisonExpression expression)
        {
            return this.VisitNode(expression);
        }

        /// <summary>
        /// Fallback for any node type without its own overload: after validation it always throws
        /// NotSupportedException, naming the runtime type.
        /// </summary>
        public override DbExpression2 Rewrite(DbExpression2 expression)
        {
            this.ValidateArgument(expression, "expression");
            throw new NotSupportedException(string.Format("The specified expression is of an unsupported type: {0}.", expression.GetType().FullName));
        }

        public override DbExpression2 Rewrite(SetClause expression)
        {
            this.ValidateArgument(expression, "expression");
            // The property binding is rewritten before the value.
            expression.SetProperty(this.VisitBinding(expression.GetProperty()));
            expression.SetValue(this.VisitExpression(expression.GetValue()));
            return expression;
        }

        public override DbExpression2 Rewrite(FunctionDefinition2 expression)
        {
            this.ValidateArgument(expression, "expression");
            // The arguments are visited first, then the optional Bindings list. The cast holds
            // because VisitExpression returns the same BindingListExpression it was given.
            this.VisitAggregates(expression.Arguments);
            if (expression.Bindings != null)
            {
                expression.Bindings = (BindingListExpression)this.VisitExpression(expression.Bindings);
            }
            return expression;
        }

        public override DbExpression2 Rewrite(SelectExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            // Order is join target, projections, sources, then filter. The join is visited
            // unconditionally, while the filter is visited only when present.
            expression.SetJoin(this.VisitBindingTarget(expression.GetJoin()));
            this.VisitAggregates(expression.GetProjections());
            this.VisitAggregates(expression.GetSources());
            if (expression.GetFilter() != null)
            {
                expression.SetFilter(this.VisitExpression(expression.GetFilter()));
            }
            return expression;
        }

        public override DbExpression2 Rewrite(ArithmeticExpression expression)
        {
            return this.VisitNode(expression);
        }

        public override DbExpression2 Rewrite(IsEmptyExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(NotExpression3 expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(GroupByExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(PairExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            // Both bindings and the expression are visited unconditionally, in that order.
            expression.SetFirst(this.VisitBinding(expression.GetFirst()));
            expression.SetSecond(this.VisitBinding(expression.GetSecond()));
            expression.SetExpression(this.VisitExpression(expression.GetExpression()));
            return expression;
        }

        public override DbExpression2 Rewrite(BetweenExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            // Value, lower bound and upper bound are all visited; none of them is optional here.
            expression.SetValue(this.VisitExpression(expression.GetValue()));
            expression.SetLower(this.VisitExpression(expression.GetLower()));
            expression.SetUpper(this.VisitExpression(expression.GetUpper()));
            return expression;
        }

        public override DbExpression2 Rewrite(BinaryExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            expression.SetLeft(this.VisitExpression(expression.GetLeft()));
            expression.SetRight(this.VisitExpression(expression.GetRight()));
            return expression;
        }

        public override DbExpression2 Rewrite(BindingListExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            this.VisitAggregates(expression.Bindings);
            return expression;
        }

        public override DbExpression2 Rewrite(NotExpression2 expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(ParameterReference expression)
        {
            // Leaf nodes (parameters, constants, tables, variable references, parameter names)
            // have no children, so they are only validated and returned as they are.
            this.ValidateArgument(expression, "expression");
            return expression;
        }

        public override DbExpression2 Rewrite(ReturnExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(LogicalExpression expression)
        {
            return this.VisitNode(expression);
        }

        public override DbExpression2 Rewrite(DbParameter2 expression)
        {
            this.ValidateArgument(expression, "expression");
            return expression;
        }

        public override DbExpression2 Rewrite(AssignmentExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            // The target binding is rewritten first, then the value; neither is null-checked.
            expression.Target = this.VisitBinding(expression.Target);
            expression.Value = this.VisitExpression(expression.Value);
            return expression;
        }

        public override DbExpression2 Rewrite(PropertyReference expression)
        {
            this.ValidateArgument(expression, "expression");
            // A null Instance means there is no owner expression, and the property name alone
            // needs no visiting.
            if (expression.Instance != null)
            {
                expression.Instance = this.VisitExpression(expression.Instance);
            }
            return expression;
        }

        public override DbExpression2 Rewrite(JoinExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            expression.SetTable(this.VisitBinding(expression.GetTable()));
            expression.SetCondition(this.VisitExpression(expression.GetCondition()));
            return expression;
        }

        public override DbExpression2 Rewrite(UnaryExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(NotExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(OperandExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            expression.Operand = this.VisitExpression(expression.Operand);
            return expression;
        }

        public override DbExpression2 Rewrite(TableDefinition expression)
        {
            this.ValidateArgument(expression, "expression");
            return expression;
        }

        public override DbExpression2 Rewrite(NestedSelectExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            // The Input binding is mutated in place, so the result is not stored. Each sort key is
            // then rewritten and stored back on its clause, followed by Count.
            this.VisitBinding(expression.Input);
            foreach (SortClause clause in expression.SortClauses)
            {
                clause.Expression = this.VisitExpression(clause.Expression);
            }
            expression.Count = this.VisitExpression(expression.Count);
            return expression;
        }

        public override DbExpression2 Rewrite(SortExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            this.VisitBinding(expression.Input);
            foreach (SortClause clause in expression.SortClauses)
            {
                clause.Expression = this.VisitExpression(clause.Expression);
            }
            return expression;
        }

        public override DbExpression2 Rewrite(CastExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override DbExpression2 Rewrite(QualifiedExpression expression)
        {
            // VisitNode rewrites the left and right operands and returns its argument, so the cast
            // back succeeds; TableAlias is visited only when present.
            QualifiedExpression result = (QualifiedExpression)this.VisitNode(expression);
            if (result.TableAlias() != null)
            {
                result.TableAlias((BindingListExpression)this.VisitExpression(result.TableAlias()));
            }
            return result;
        }

        public override DbExpression2 Rewrite(VariableReference expression)
        {
            this.ValidateArgument(expression, "expression");
            return expression;
        }

        /// <summary>
        /// Visits the instance of a DbAggregate.
        /// </summary>
        /// <param name="aggregate">The aggregate.</param>
        /// <returns>The new aggregate.</returns>
        public virtual NamedExpressionList VisitAggregate(NamedExpressionList aggregate)
        {
            this.ValidateArgument(aggregate, "aggregate");
            // Named expressions are visited first; only a FunctionAggregate with a non-null
            // Function also has that function rewritten.
            this.VisitAggregates(aggregate.GetExpressions());
            FunctionAggregate functionAggregate = aggregate as FunctionAggregate;
            if (functionAggregate != null && functionAggregate.Function != null)
            {
                functionAggregate.Function = (FunctionDefinition2)this.VisitExpression(functionAggregate.Function);
            }
            return aggregate;
        }

        /// <summary>
        /// Visits a list of aggregate instances.
        /// </summary>
        /// <param name="aggregateList">The list of aggregates.</param>
        public virtual void VisitAggregates(System.Collections.Generic.IList<NamedExpressionList> aggregateList)
        {
            this.ValidateArgument(aggregateList, "aggregates");
            // Each entry is replaced at its index by what VisitAggregate returns, so an override
            // that returns a different list object is kept; an empty list does nothing.
            for (int index = 0; index < aggregateList.Count; index++)
            {
                NamedExpressionList original = aggregateList[index];
                NamedExpressionList visited = this.VisitAggregate(original);
                aggregateList[index] = visited;
            }
        }

        public virtual ProjectionList VisitAggregate(ProjectionList projections)
        {
            // Routes projection lists through the NamedExpressionList overload; an override that
            // returns something other than a ProjectionList makes this cast throw
            // InvalidCastException.
            return (ProjectionList)this.VisitAggregate((NamedExpressionList)projections);
        }

        protected virtual DbExpression2 VisitNode(BinaryExpression2 expression)
        {
            this.ValidateArgument(expression, "expression");
            // Left before right; overriding this changes every binary node type that is routed
            // here.
            expression.SetLeft(this.VisitExpression(expression.GetLeft()));
            expression.SetRight(this.VisitExpression(expression.GetRight()));
            return expression;
        }

        public DbExpression2 VisitExpression(DbExpression2 expression)
        {
            this.ValidateArgument(expression, "expression");
            // Double dispatch: for a CastExpression2 this calls Rewrite(CastExpression2), which
            // replaces Operand, and the same CastExpression2 instance comes back from here.
            expression.Rewrite(this);
            return expression;
        }

        protected virtual VariableBinding VisitBinding(VariableBinding binding)
        {
            this.ValidateArgument(binding, "binding");
            // Expression is always visited. Variable is optional, because a binding built from a
            // plain name has no reference node.
            binding.Expression = this.VisitExpression(binding.Expression);
            if (binding.Variable != null)
            {
                binding.Variable = (VariableReference)this.VisitExpression(binding.Variable);
            }
            return binding;
        }

        public void VisitAggregates(IList<DbExpression2> expressionList)
        {
            this.ValidateArgument(expressionList, "expressionList");
            // Same index-by-index replacement as the aggregate overload, applied to expressions.
            for (int index = 0; index < expressionList.Count; index++)
            {
                DbExpression2 original = expressionList[index];
                DbExpression2 visited = this.VisitExpression(original);
                expressionList[index] = visited;
            }
        }

        public void VisitAggregates(IList<VariableBinding> bindingList)
        {
            this.ValidateArgument(bindingList, "expressionBindingList");
            // Same index-by-index replacement, applied to bindings through VisitBinding.
            for (int index = 0; index < bindingList.Count; index++)
            {
                VariableBinding original = bindingList[index];
                VariableBinding visited = this.VisitBinding(original);
                bindingList[index] = visited;
            }
        }

        protected virtual JoinDefinition VisitBindingTarget(JoinDefinition join)
        {
            this.ValidateArgument(join, "binding");
            // Condition is visited unconditionally; Columns only when present.
            join.SetCondition(this.VisitExpression(join.GetCondition()));
            if (join.GetColumns() != null)
            {
                join.SetColumns(this.VisitAggregate(join.GetColumns()));
            }
            return join;
        }

        protected virtual DbExpression2 VisitListExpression(InListExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            // Every item of the IN list is rewritten and stored back at its index.
            this.VisitAggregates(expression.Items());
            return expression;
        }

        protected virtual DbExpression2 VisitUnary(UnaryExpressionBase expression)
        {
            this.ValidateArgument(expression, "expression");
            this.VisitExpression(expression.GetOperand());
            return expression;
        }

        public override DbExpression2 Rewrite(ParameterNameExpression expression)
        {
            this.ValidateArgument(expression, "expression");
            return expression;
        }

        public override DbExpression2 Rewrite(ConstantGroup expression)
        {
            this.ValidateArgument(expression, "expression");
            // Instance is visited without a null check, then each item in the group.
            this.VisitExpression(expression.Instance);
            this.VisitAggregates(expression.Items);
            return expression;
        }

        public override DbExpression2 Rewrite(NestedAccess expression)
        {
            this.ValidateArgument(expression, "expression");
            // Instance is visited, then Member; both are required.
            this.VisitExpression(expression.Instance);
            this.VisitExpression(expression.Member);
            return expression;
        }
    }
}
