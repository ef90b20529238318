/*
 * Walks an expression tree depth first and rebuilds it in place. Each Visit override passes its
 * children through VisitExpression, VisitBinding, VisitList or another helper, writes what comes
 * back into the parent through its setters, and then returns the parent itself. VisitExpression
 * calls Accept on the node, and Accept routes to the overload for that node type, so the walk
 * recurses until it reaches leaves such as constants, nulls, parameter and variable references,
 * scans and raw SQL, which come back untouched. A subclass changes the tree by overriding a single
 * Visit method or helper and returning a different node. Where the parent uses a setter or a list
 * slot, that node then takes the old one's place. Lists are rewritten slot by slot, so their
 * length and order stay the same.
 */
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Collections.Generic;
using System;

namespace Devart.Common.Entity
{
    /// <summary>
    /// Represents base class of command tree expression visitor that produces bound tree on leave (post) to visited nodes.
    /// </summary>
    internal abstract class DbExpressionRewriter : DbExpressionVisitor2
    {
        protected DbExpressionRewriter()
        {
        }

        /// <summary>
        /// And nodes take the same two-operand path as Equality, Except, Intersect, Or and
        /// UnionAll, so an override of VisitBinary affects all six.
        /// </summary>
        public override ExpressionNode Visit(AndExpression expression)
        {
            return this.VisitBinary(expression);
        }

        /// <summary>
        /// Unlike VisitBinary, both sides here are bindings and go through VisitBinding. The left
        /// binding is always visited, and the right one is skipped when it is null.
        /// </summary>
        public override ExpressionNode Visit(BinaryExpression2 expression)
        {
            this.CheckArgument(expression, "expression");
            expression.Left(this.VisitBinding(expression.Left()));
            if (expression.Right() != null)
            {
                expression.Right(this.VisitBinding(expression.Right()));
            }
            return expression;
        }

        public override ExpressionNode Visit(ArithmeticExpression expression)
        {
            return this.VisitArithmeticArguments(expression);
        }

        public override ExpressionNode Visit(CaseExpression expression)
        {
            this.CheckArgument(expression, "expression");
            // The whole when list is visited before the then list, so a subclass sees every
            // condition before any result. The else branch is optional and is visited last.
            this.VisitList(expression.WhenExpressions());
            this.VisitList(expression.ThenExpressions());
            if (expression.ElseExpression() != null)
            {
                expression.SetElseExpression(this.VisitExpression(expression.ElseExpression()));
            }
            return expression;
        }

        public override ExpressionNode Visit(CastExpression2 expression)
        {
            this.CheckArgument(expression, "expression");
            expression.SetOperand(this.VisitExpression(expression.GetOperand()));
            return expression;
        }

        public override ExpressionNode Visit(EqualityExpression expression)
        {
            return this.VisitBinary(expression);
        }

        /// <summary>
        /// Constants have no children, so the node is returned as it is; an override here is where
        /// a literal can be swapped for another node.
        /// </summary>
        public override ExpressionNode Visit(ConstantExpression expression)
        {
            this.CheckArgument(expression, "expression");
            return expression;
        }

        public override ExpressionNode Visit(CrossJoinExpression expression)
        {
            this.CheckArgument(expression, "expression");
            this.VisitList(expression.JoinInputs());
            return expression;
        }

        public override ExpressionNode Visit(DerefExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(DistinctExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(ElementExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(EntityRefExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(ExceptExpression expression)
        {
            return this.VisitBinary(expression);
        }

        public override ExpressionNode Visit(ExpressionNode expression)
        {
            this.CheckArgument(expression, "expression");
            // A call lands here only when no more specific overload matched. The exception message
            // carries the node's full runtime type name.
            throw new NotSupportedException(string.Format("The specified expression is of an unsupported type: {0}.", expression.GetType().FullName));
        }

        public override ExpressionNode Visit(FilterExpression expression)
        {
            this.CheckArgument(expression, "expression");
            // The binding (its input and its variable) is rewritten before the predicate, and both
            // must be present. The predicate's replacement is stored through SetPredicate.
            expression.SetBinding(this.VisitBinding(expression.GetBinding()));
            expression.SetPredicate(this.VisitExpression(expression.GetPredicate()));
            return expression;
        }

        public override ExpressionNode Visit(FunctionExpression expression)
        {
            this.CheckArgument(expression, "expression");
            this.VisitList(expression.Arguments);
            if (expression.ResultType != null)
            {
                // The rewritten result type is cast back to NewInstanceExpression, so an override
                // that returns any other node type for it causes an InvalidCastException.
                expression.SetResultType((NewInstanceExpression)this.VisitExpression(expression.ResultType));
            }
            return expression;
        }

        public override ExpressionNode Visit(GroupByExpression expression)
        {
            this.CheckArgument(expression, "expression");
            // The input goes through VisitEndpoints, which covers its condition and its optional
            // projection, before the keys and aggregates are visited in place. The Having clause
            // is optional and is visited last.
            expression.Input(this.VisitEndpoints(expression.Input()));
            this.VisitList(expression.Keys());
            this.VisitList(expression.Aggregates());
            if (expression.Having() != null)
            {
                expression.Having(this.VisitExpression(expression.Having()));
            }
            return expression;
        }

        public override ExpressionNode Visit(IntersectExpression expression)
        {
            return this.VisitBinary(expression);
        }

        public override ExpressionNode Visit(IsEmptyExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(IsNullExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(KindedUnaryExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(BoundedExpression expression)
        {
            this.CheckArgument(expression, "expression");
            // Lower and Upper are bindings and both are required, unlike the optional right
            // binding of BinaryExpression2. Input is a plain expression and is visited after them.
            expression.Lower(this.VisitBinding(expression.Lower()));
            expression.Upper(this.VisitBinding(expression.Upper()));
            expression.Input(this.VisitExpression(expression.Input()));
            return expression;
        }

        public override ExpressionNode Visit(LikeExpression expression)
        {
            this.CheckArgument(expression, "expression");
            // Argument, pattern and escape are visited with no null check, so each must be set; a
            // null child fails when Accept is called on it.
            expression.SetArgument(this.VisitExpression(expression.Argument()));
            expression.SetPattern(this.VisitExpression(expression.Pattern()));
            expression.SetEscape(this.VisitExpression(expression.Escape()));
            return expression;
        }

        public override ExpressionNode Visit(LimitExpression expression)
        {
            this.CheckArgument(expression, "expression");
            // Both the argument and the count are required, and they are rewritten in that order.
            expression.Argument(this.VisitExpression(expression.Argument()));
            expression.Count(this.VisitExpression(expression.Count()));
            return expression;
        }

        public override ExpressionNode Visit(NewInstanceExpression expression)
        {
            this.CheckArgument(expression, "expression");
            this.VisitList(expression.GetArguments());
            return expression;
        }

        public override ExpressionNode Visit(NotExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(NullExpression expression)
        {
            this.CheckArgument(expression, "expression");
            return expression;
        }

        public override ExpressionNode Visit(TypedUnaryExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(OrExpression expression)
        {
            return this.VisitBinary(expression);
        }

        public override ExpressionNode Visit(ParameterReferenceExpression expression)
        {
            this.CheckArgument(expression, "expression");
            return expression;
        }

        public override ExpressionNode Visit(ProjectExpression expression)
        {
            this.CheckArgument(expression, "expression");
            expression.SetInput(this.VisitBinding(expression.GetInput()));
            expression.SetProjection(this.VisitExpression(expression.GetProjection()));
            return expression;
        }

        public override ExpressionNode Visit(PropertyExpression expression)
        {
            this.CheckArgument(expression, "expression");
            // When Instance is null, nothing is visited and the node is returned unchanged.
            if (expression.Instance != null)
            {
                expression.Instance = this.VisitExpression(expression.Instance);
            }
            return expression;
        }

        public override ExpressionNode Visit(BindingExpression expression)
        {
            this.CheckArgument(expression, "expression");
            expression.Variable(this.VisitBinding(expression.Variable()));
            // The bound variable is rewritten before the body, so any replacement of the binding
            // is in place before the body is walked.
            expression.Body(this.VisitExpression(expression.Body()));
            return expression;
        }

        public override ExpressionNode Visit(RefExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(RefKeyExpression expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(CastExpression expression)
        {
            this.CheckArgument(expression, "expression");
            expression.SetOperand(this.VisitExpression(expression.GetOperand()));
            return expression;
        }

        public override ExpressionNode Visit(ScanExpression expression)
        {
            this.CheckArgument(expression, "expression");
            return expression;
        }

        public override ExpressionNode Visit(SkipExpression expression)
        {
            this.CheckArgument(expression, "expression");
            this.VisitBinding(expression.Source());
            // Each sort clause keeps its position in the list; only the expression inside the
            // clause is replaced, through SetExpression.
            foreach (SortClause clause in expression.SortClauses())
            {
                clause.SetExpression(this.VisitExpression(clause.GetExpression()));
            }
            // The count is visited after all sort keys and must be present.
            expression.Count(this.VisitExpression(expression.Count()));
            return expression;
        }

        public override ExpressionNode Visit(SortExpression expression)
        {
            this.CheckArgument(expression, "expression");
            this.VisitBinding(expression.Source());
            foreach (SortClause clause in expression.SortClauses())
            {
                clause.SetExpression(this.VisitExpression(clause.GetExpression()));
            }
            return expression;
        }

        public override ExpressionNode Visit(DerefExpression2 expression)
        {
            return this.VisitUnary(expression);
        }

        public override ExpressionNode Visit(UnionAllExpression expression)
        {
            UnionAllExpression result;
            // Both operands go through VisitBinary. The cast back to UnionAllExpression means an
            // override of VisitBinary must return a UnionAllExpression for union nodes, or the
            // cast throws InvalidCastException.
            result = (UnionAllExpression)this.VisitBinary(expression);
            // The row constructor is optional; when it is present, its replacement must still be a
            // NewInstanceExpression.
            if (result.GetRowConstructor() != null)
            {
                result.SetRowConstructor((NewInstanceExpression)this.VisitExpression(result.GetRowConstructor()));
            }
            return result;
        }

        public override ExpressionNode Visit(VariableReferenceExpression expression)
        {
            this.CheckArgument(expression, "expression");
            return expression;
        }

        /// <summary>
        /// Rewrites the collection's items in place. If the collection is a
        /// TypedExpressionContainer whose GeometryKind is set, that child is visited too and must
        /// come back as a FunctionExpression. The same collection object is returned, and VisitList
        /// stores it back into its slot.
        /// </summary>
        public virtual ExpressionCollectionBase VisitAggregate(ExpressionCollectionBase aggregate)
        {
            this.CheckArgument(aggregate, "aggregate");
            this.VisitList(aggregate.GetItems());
            TypedExpressionContainer container;
            container = aggregate as TypedExpressionContainer;
            if (container != null && container.GetGeometryKind() != null)
            {
                container.SetGeometryKind((FunctionExpression)this.VisitExpression(container.GetGeometryKind()));
            }
            return aggregate;
        }

        public virtual void VisitList(IList<ExpressionCollectionBase> aggregates)
        {
            this.CheckArgument(aggregates, "aggregates");
            // The indexed loop writes each result into the slot it came from, so replacements keep
            // their position and the count never changes. For example, with three items, slots 0,
            // 1 and 2 are each overwritten once; an empty list is left as it is.
            for (int index = 0; index < aggregates.Count; index++)
            {
                ExpressionCollectionBase item;
                item = aggregates[index];
                ExpressionCollectionBase result;
                result = this.VisitAggregate(item);
                aggregates[index] = result;
            }
        }

        public virtual SelectListContainer VisitSelectList(SelectListContainer selectList)
        {
            // Select lists reuse the aggregate path, so an override of VisitAggregate must return
            // a SelectListContainer when it is given one, or this cast throws.
            return (SelectListContainer)this.VisitAggregate(selectList);
        }

        protected virtual ExpressionNode VisitBinary(BinaryExpression expression)
        {
            this.CheckArgument(expression, "expression");
            // The left operand is rewritten before the right one, and both are required. The
            // results are stored through SetLeft and SetRight.
            expression.SetLeft(this.VisitExpression(expression.GetLeft()));
            expression.SetRight(this.VisitExpression(expression.GetRight()));
            return expression;
        }

        /// <summary>
        /// Dispatches through Accept and returns the node produced by the visit. Any replacement is
        /// stored through the setters on the parent.
        /// </summary>
        public ExpressionNode VisitExpression(ExpressionNode expression)
        {
            this.CheckArgument(expression, "expression");
            return expression.Accept(this);
        }

        protected virtual VariableReference VisitBinding(VariableReference binding)
        {
            this.CheckArgument(binding, "binding");
            // The bound input is visited before the variable. The variable is optional, and its
            // replacement must still be a VariableReferenceExpression.
            binding.Expression = this.VisitExpression(binding.Expression);
            if (binding.Variable != null)
            {
                binding.Variable = (VariableReferenceExpression)this.VisitExpression(binding.Variable);
            }
            return binding;
        }

        public void VisitList(IList<ExpressionNode> expressionList)
        {
            this.CheckArgument(expressionList, "expressionList");
            // Follows the same slot-by-slot rule as the aggregate overload: each item's
            // replacement lands at its own index.
            for (int index = 0; index < expressionList.Count; index++)
            {
                ExpressionNode item;
                item = expressionList[index];
                ExpressionNode result;
                result = this.VisitExpression(item);
                expressionList[index] = result;
            }
        }

        public void VisitList(IList<VariableReference> expressionBindingList)
        {
            this.CheckArgument(expressionBindingList, "expressionBindingList");
            // Each binding is rewritten through VisitBinding and stored back at its own index, so
            // an override of VisitBinding also affects every binding list.
            for (int index = 0; index < expressionBindingList.Count; index++)
            {
                VariableReference item;
                item = expressionBindingList[index];
                VariableReference result;
                result = this.VisitBinding(item);
                expressionBindingList[index] = result;
            }
        }

        protected virtual RelationshipEndpoints VisitEndpoints(RelationshipEndpoints binding)
        {
            this.CheckArgument(binding, "binding");
            // The condition is required. The projection is optional and goes through
            // VisitSelectList, so an override of VisitSelectList also affects group-by inputs.
            binding.SetCondition(this.VisitExpression(binding.GetCondition()));
            if (binding.GetProjection() != null)
            {
                binding.SetProjection(this.VisitSelectList(binding.GetProjection()));
            }
            return binding;
        }

        protected virtual ExpressionNode VisitArithmeticArguments(ArithmeticExpression expression)
        {
            this.CheckArgument(expression, "expression");
            // Arithmetic operands sit in a single argument list rather than in left and right
            // slots, which is why these nodes do not use VisitBinary. The list is rewritten in
            // place.
            this.VisitList(expression.GetArguments());
            return expression;
        }

        protected virtual ExpressionNode VisitUnary(UnaryExpression expression)
        {
            this.CheckArgument(expression, "expression");
            this.VisitExpression(expression.GetOperand());
            return expression;
        }

        public override ExpressionNode Visit(RawSqlExpression expression)
        {
            // Raw SQL is a leaf in this walk: nothing inside it is visited or rewritten.
            this.CheckArgument(expression, "expression");
            return expression;
        }

        public override ExpressionNode Visit(CollectionExpression expression)
        {
            this.CheckArgument(expression, "expression");
            this.VisitExpression(expression.GetExpression());
            this.VisitList(expression.GetArguments());
            return expression;
        }

        public override ExpressionNode Visit(SkipTakeExpression expression)
        {
            this.CheckArgument(expression, "expression");
            this.VisitExpression(expression.Source());
            this.VisitExpression(expression.Paging());
            return expression;
        }
    }
}
