/*
 * Searches a converted expression tree for the single typed expression that stands for the tree's
 * value. CastVisitor answers each node kind in one of three ways. Nodes that are typed results in
 * themselves (constants, CastExpression2, functions, nulls, parameter references and properties)
 * return themselves. Wrappers such as filters, projections, set operations and unary operators
 * recurse into their source, operand or left side. Predicates, joins, sorts and other nodes with
 * no single value return null through EmptyResult.
 */
using System;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Linq;

namespace Devart.Common.Entity
{
  internal static partial class ExpressionCaster
  {
    private class CastVisitor : ExpressionVisitor<TypedExpression>
    {
      public CastVisitor()
      {
      }

      public override TypedExpression Visit(AndExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(BinaryExpression2 expression)
      {
        // Only the left operand is visited; the right side does not affect the result.
        return expression.Left().Expression.Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(ArithmeticExpression expression)
      {
        // Arithmetic takes its type from its first argument, so for a + b the result is whatever a
        // resolves to. With no arguments the result is null.
        if (expression.GetArguments().Count > 0)
          return expression.GetArguments()[0].Accept<TypedExpression>(this);
        return this.EmptyResult();
      }

      public override TypedExpression Visit(CaseExpression expression)
      {
        // The ELSE branch takes priority over every THEN branch. A branch counts only if it is
        // non-null, is not a NULL literal and is itself a TypedExpression; it is returned as is,
        // not visited further. Example: for CASE WHEN c THEN NULL WHEN d THEN 'x' ELSE NULL END,
        // the NULL else is skipped, then the first NULL then, and the constant 'x' is returned. If
        // no branch qualifies, the result is null.
        if (expression.ElseExpression() != null && !expression.ElseExpression().IsKind(DbExpressionKind.Null) && expression.ElseExpression() is TypedExpression)
          return (TypedExpression) expression.ElseExpression();
        foreach (ExpressionNode thenExpression in expression.ThenExpressions())
        {
          if (thenExpression != null && !thenExpression.IsKind(DbExpressionKind.Null) && thenExpression is TypedExpression)
            return (TypedExpression) thenExpression;
        }
        return this.EmptyResult();
      }

      /// <summary>
      /// CastExpression2 counts as a typed result, whereas the CastExpression overload further down
      /// returns null.
      /// </summary>
      public override TypedExpression Visit(CastExpression2 expression)
      {
        return expression;
      }

      public override TypedExpression Visit(EqualityExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(ConstantExpression expression)
      {
        return expression;
      }

      public override TypedExpression Visit(CrossJoinExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(DerefExpression expression)
      {
        return expression.GetOperand().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(DistinctExpression expression)
      {
        return expression.GetOperand().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(ElementExpression expression)
      {
        return expression.GetOperand().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(EntityRefExpression expression)
      {
        return expression.GetOperand().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(ExceptExpression expression)
      {
        return expression.GetLeft().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(ExpressionNode expression)
      {
        // Fallback for the base node type: reaching it throws with the node's runtime type name.
        throw new NotSupportedException(string.Format("The specified expression is of an unsupported type: '{0}'.", expression.GetType().FullName));
      }

      public override TypedExpression Visit(FilterExpression expression)
      {
        return expression.GetBinding().Expression.Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(FunctionExpression expression)
      {
        return expression;
      }

      public override TypedExpression Visit(GroupByExpression expression)
      {
        // Only a grouping with exactly one aggregate holding exactly one item gives a result,
        // taken from that item. Two aggregates, or one aggregate with two items, give null.
        if (expression.Aggregates().Count == 1)
        {
          ExpressionCollectionBase aggregate = expression.Aggregates()[0];
          if (aggregate.GetItems().Count == 1)
            return aggregate.GetItems()[0].Accept<TypedExpression>(this);
        }
        return this.EmptyResult();
      }

      public override TypedExpression Visit(IntersectExpression expression)
      {
        return expression.GetLeft().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(IsEmptyExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(IsNullExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(KindedUnaryExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(BoundedExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(LikeExpression expression)
      {
        return expression.Argument().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(LimitExpression expression)
      {
        return expression.Argument().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(NewInstanceExpression expression)
      {
        // A new instance reduces to its argument only when it has exactly one. With zero or
        // several arguments the result is null.
        if (expression.GetArguments().Count == 1)
          return expression.GetArguments()[0].Expression.Accept<TypedExpression>(this);
        return this.EmptyResult();
      }

      public override TypedExpression Visit(NotExpression expression)
      {
        return expression.GetOperand().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(NullExpression expression)
      {
        // A NULL literal is returned as itself here, although the CaseExpression overload skips
        // NULL branches when it chooses a result.
        return expression;
      }

      public override TypedExpression Visit(TypedUnaryExpression expression)
      {
        return expression.GetOperand().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(OrExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(ParameterReferenceExpression expression)
      {
        return expression;
      }

      public override TypedExpression Visit(ProjectExpression expression)
      {
        return expression.GetProjection().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(PropertyExpression expression)
      {
        return expression;
      }

      public override TypedExpression Visit(BindingExpression expression)
      {
        return expression.Variable().Expression.Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(RefExpression expression)
      {
        return expression.GetOperand().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(RefKeyExpression expression)
      {
        return expression.GetOperand().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(CastExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(ScanExpression expression)
      {
        // A scan resolves only when it exposes exactly one column. That column is then visited,
        // and the PropertyExpression overload returns it unchanged.
        if (Enumerable.Count<PropertyExpression>(expression.GetColumns()) == 1)
          return Enumerable.First<PropertyExpression>(expression.GetColumns()).Accept<TypedExpression>(this);
        return this.EmptyResult();
      }

      public override TypedExpression Visit(SkipExpression expression)
      {
        // SkipExpression reaches its source through a binding's Expression, while
        // SkipTakeExpression below visits its Source directly.
        return expression.Source().Expression.Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(SortExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(DerefExpression2 expression)
      {
        return expression.GetOperand().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(UnionAllExpression expression)
      {
        return expression.GetLeft().Accept<TypedExpression>(this);
      }

      public override TypedExpression Visit(VariableReferenceExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(RawSqlExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(CollectionExpression expression)
      {
        return this.EmptyResult();
      }

      public override TypedExpression Visit(SkipTakeExpression expression)
      {
        return expression.Source().Accept<TypedExpression>(this);
      }

      [System.Runtime.CompilerServices.SpecialName]
      private TypedExpression EmptyResult()
      {
        // The shared "nothing found" value is default(TypedExpression), which is null, so callers
        // receive null when no typed expression exists.
        return default (TypedExpression);
      }
    }
  }
}
