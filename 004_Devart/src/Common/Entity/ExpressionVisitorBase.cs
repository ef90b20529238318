/*
 * Walks an expression tree depth-first. Visit overloads reach their children through
 * VisitExpression, which calls the child's Accept and so dispatches back into the overload for the
 * child's concrete type. Nodes that introduce a variable call VisitBinding before their scoped
 * children and EndBinding after them. EndBinding, OnGroupKeysVisited and EndGroupBinding do
 * nothing here; they are hooks for subclasses that track scope. Any node that falls through to the
 * ExpressionNode overload raises NotSupportedException.
 */
namespace Devart.Common.Entity
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;

	internal abstract class ExpressionVisitorBase : VoidExpressionVisitor
	{
		protected ExpressionVisitorBase()
		{
		}

		public override void Visit(AndExpression expression)
		{
			this.VisitBinary(expression);
		}

		/// <summary>
		/// The right side is optional. It is visited while the left binding is still open, and the
		/// left binding is ended only afterwards, so hooks see the right expression inside the left
		/// variable's scope.
		/// </summary>
		public override void Visit(BinaryExpression2 expression)
		{
			this.Trace(expression, "expression");
			this.VisitBinding(expression.Left());
			if (expression.Right() != null)
			{
				this.VisitExpression(expression.Right().Expression);
			}
			this.EndBinding(expression.Left());
		}

		public override void Visit(ArithmeticExpression expression)
		{
			this.VisitArithmetic(expression);
		}

		/// <summary>
		/// All WHEN expressions are visited before any THEN expression, not as pairs. The ELSE
		/// branch is visited without a check, so it must be present.
		/// </summary>
		public override void Visit(CaseExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitExpressionList(expression.WhenExpressions());
			this.VisitExpressionList(expression.ThenExpressions());
			this.VisitExpression(expression.ElseExpression());
		}

		public override void Visit(CastExpression2 expression)
		{
			this.Trace(expression, "expression");
			this.VisitExpression(expression.GetOperand());
		}

		public override void Visit(EqualityExpression expression)
		{
			this.VisitBinary(expression);
		}

		public override void Visit(ConstantExpression expression)
		{
			this.Trace(expression, "expression");
		}

		/// <summary>
		/// Every input binding is opened before any is ended, so all join variables are in scope
		/// together. With inputs a and b the order is VisitBinding a, VisitBinding b, EndBinding a,
		/// EndBinding b.
		/// </summary>
		public override void Visit(CrossJoinExpression expression)
		{
			this.Trace(expression, "expression");
			foreach (VariableReference input in expression.JoinInputs())
			{
				this.VisitBinding(input);
			}
			foreach (VariableReference input in expression.JoinInputs())
			{
				this.EndBinding(input);
			}
		}

		public override void Visit(DerefExpression expression)
		{
			this.VisitUnary(expression);
		}

		public override void Visit(DistinctExpression expression)
		{
			this.VisitUnary(expression);
		}

		public override void Visit(ElementExpression expression)
		{
			this.VisitUnary(expression);
		}

		public override void Visit(EntityRefExpression expression)
		{
			this.VisitUnary(expression);
		}

		public override void Visit(ExceptExpression expression)
		{
			this.VisitBinary(expression);
		}

		/// <summary>
		/// Fallback for node types that have no more specific overload here; reaching it always
		/// throws.
		/// </summary>
		public override void Visit(ExpressionNode expression)
		{
			this.Trace(expression, "expression");
			throw new NotSupportedException(string.Format("The specified expression is of an unsupported type: {0}.", expression.GetType().FullName));
		}

		/// <summary>
		/// The predicate is visited between VisitBinding and EndBinding, so it sees the filter's
		/// input variable.
		/// </summary>
		public override void Visit(FilterExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitBinding(expression.GetBinding());
			this.VisitExpression(expression.GetPredicate());
			this.EndBinding(expression.GetBinding());
		}

		public override void Visit(FunctionExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitExpressionList(expression.Arguments);
		}

		/// <summary>
		/// Subclasses depend on this order: the group input first, then each key opened and closed
		/// in turn, then the OnGroupKeysVisited hook, then the aggregates, and EndGroupBinding
		/// last.
		/// </summary>
		public override void Visit(GroupByExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitGroupBinding(expression.Input());
			this.VisitBindingList(expression.Keys());
			this.OnGroupKeysVisited(expression.Input());
			this.VisitAggregates(expression.Aggregates());
			this.EndGroupBinding(expression.Input());
		}

		public override void Visit(IntersectExpression expression)
		{
			this.VisitBinary(expression);
		}

		public override void Visit(IsEmptyExpression expression)
		{
			this.VisitUnary(expression);
		}

		public override void Visit(IsNullExpression expression)
		{
			this.VisitUnary(expression);
		}

		public override void Visit(KindedUnaryExpression expression)
		{
			this.VisitUnary(expression);
		}

		/// <summary>
		/// The lower and upper bindings are both opened before the input is visited, and they are
		/// ended in the same order, lower first.
		/// </summary>
		public override void Visit(BoundedExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitBinding(expression.Lower());
			this.VisitBinding(expression.Upper());
			this.VisitExpression(expression.Input());
			this.EndBinding(expression.Lower());
			this.EndBinding(expression.Upper());
		}

		/// <summary>
		/// Argument, pattern and escape are all visited with no null check, so each must be set.
		/// </summary>
		public override void Visit(LikeExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitExpression(expression.Argument());
			this.VisitExpression(expression.Pattern());
			this.VisitExpression(expression.Escape());
		}

		public override void Visit(LimitExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitExpression(expression.Argument());
			this.VisitExpression(expression.Count());
		}

		public override void Visit(NewInstanceExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitBindingList(expression.GetArguments());
		}

		public override void Visit(NotExpression expression)
		{
			this.VisitUnary(expression);
		}

		public override void Visit(NullExpression expression)
		{
			this.Trace(expression, "expression");
		}

		public override void Visit(TypedUnaryExpression expression)
		{
			this.VisitUnary(expression);
		}

		public override void Visit(OrExpression expression)
		{
			this.VisitBinary(expression);
		}

		public override void Visit(ParameterReferenceExpression expression)
		{
			this.Trace(expression, "expression");
		}

		public override void Visit(ProjectExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitBinding(expression.GetInput());
			this.VisitExpression(expression.GetProjection());
			this.EndBinding(expression.GetInput());
		}

		/// <summary>
		/// Instance is optional here, so a property with no instance visits no children.
		/// </summary>
		public override void Visit(PropertyExpression expression)
		{
			this.Trace(expression, "expression");
			if (expression.Instance != null)
			{
				this.VisitExpression(expression.Instance);
			}
		}

		public override void Visit(BindingExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitBinding(expression.Variable());
			this.VisitExpression(expression.Body());
			this.EndBinding(expression.Variable());
		}

		public override void Visit(RefExpression expression)
		{
			this.VisitUnary(expression);
		}

		public override void Visit(RefKeyExpression expression)
		{
			this.VisitUnary(expression);
		}

		public override void Visit(CastExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitExpression(expression.GetOperand());
		}

		public override void Visit(ScanExpression expression)
		{
			this.Trace(expression, "expression");
		}

		/// <summary>
		/// Sort keys are visited inside the source binding, but the count is visited after
		/// EndBinding, outside that scope.
		/// </summary>
		public override void Visit(SkipExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitBinding(expression.Source());
			foreach (SortClause clause in expression.SortClauses())
			{
				this.VisitExpression(clause.GetExpression());
			}
			this.EndBinding(expression.Source());
			this.VisitExpression(expression.Count());
		}

		public override void Visit(SortExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitBinding(expression.Source());
			for (int index = 0; index < expression.SortClauses().Count; index++)
			{
				this.VisitExpression(expression.SortClauses()[index].GetExpression());
			}
			this.EndBinding(expression.Source());
		}

		public override void Visit(DerefExpression2 expression)
		{
			this.VisitUnary(expression);
		}

		public override void Visit(UnionAllExpression expression)
		{
			this.VisitBinary(expression);
		}

		public override void Visit(VariableReferenceExpression expression)
		{
			this.Trace(expression, "expression");
		}

		public virtual void VisitAggregate(ExpressionCollectionBase aggregate)
		{
			this.Trace(aggregate, "aggregate");
			this.VisitExpressionList(aggregate.GetItems());
		}

		public virtual void VisitAggregates(IList<ExpressionCollectionBase> aggregates)
		{
			this.Trace(aggregates, "aggregates");
			for (int index = 0; index < aggregates.Count; index++)
			{
				this.VisitAggregate(aggregates[index]);
			}
		}

		/// <summary>
		/// Left is always visited before right. Overriding this changes the traversal of every kind
		/// routed here: And, Or, equality, Except, Intersect and UnionAll.
		/// </summary>
		protected virtual void VisitBinary(BinaryExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitExpression(expression.GetLeft());
			this.VisitExpression(expression.GetRight());
		}

		/// <summary>
		/// Double dispatch: Accept on the concrete node picks the matching Visit overload of this
		/// visitor, so a null expression throws here.
		/// </summary>
		public void VisitExpression(ExpressionNode expression)
		{
			this.Trace(expression, "expression");
			expression.Accept(this);
		}

		/// <summary>
		/// Hook called when a binding's scope closes. It pairs with VisitBinding, which visits the
		/// bound expression when the scope opens.
		/// </summary>
		protected virtual void EndBinding(VariableReference binding)
		{
		}

		protected virtual void VisitBinding(VariableReference binding)
		{
			this.Trace(binding, "binding");
			this.VisitExpression(binding.Expression);
		}

		public void VisitExpressionList(IList<ExpressionNode> expressions)
		{
			this.Trace(expressions, "expressionList");
			for (int index = 0; index < expressions.Count; index++)
			{
				this.VisitExpression(expressions[index]);
			}
		}

		/// <summary>
		/// Unlike CrossJoin, each binding here is opened and closed before the next one is visited,
		/// so list items never share a scope.
		/// </summary>
		public void VisitBindingList(IList<VariableReference> bindings)
		{
			this.Trace(bindings, "expressionBindingList");
			for (int index = 0; index < bindings.Count; index++)
			{
				VariableReference binding = bindings[index];
				this.VisitBinding(binding);
				this.EndBinding(binding);
			}
		}

		/// <summary>
		/// Hook that runs after the group keys are visited and before the aggregates.
		/// </summary>
		protected virtual void OnGroupKeysVisited(RelationshipEndpoints binding)
		{
		}

		protected virtual void EndGroupBinding(RelationshipEndpoints binding)
		{
		}

		/// <summary>
		/// Only the binding's condition is visited; EndGroupBinding closes the binding after the
		/// aggregates.
		/// </summary>
		protected virtual void VisitGroupBinding(RelationshipEndpoints binding)
		{
			this.Trace(binding, "binding");
			this.VisitExpression(binding.GetCondition());
		}

		protected virtual void VisitArithmetic(ArithmeticExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitExpressionList(expression.GetArguments());
		}

		/// <summary>
		/// Shared by every unary-shaped kind routed here; only the single operand is visited.
		/// </summary>
		protected virtual void VisitUnary(UnaryExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitExpression(expression.GetOperand());
		}

		public override void Visit(RawSqlExpression expression)
		{
			this.Trace(expression, "expression");
		}

		/// <summary>
		/// OfType drops any argument that is not an ExpressionNode, including nulls, and the rest
		/// are copied into a new list for VisitExpressionList.
		/// </summary>
		public override void Visit(CollectionExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitExpression(expression.GetExpression());
			this.VisitExpressionList(expression.GetArguments().OfType<ExpressionNode>().ToList<ExpressionNode>());
		}

		public override void Visit(SkipTakeExpression expression)
		{
			this.Trace(expression, "expression");
			this.VisitExpression((ExpressionNode)expression.Source());
			this.VisitExpression((ExpressionNode)expression.Paging());
		}
	}
}
