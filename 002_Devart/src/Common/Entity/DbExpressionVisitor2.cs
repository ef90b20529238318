/*
 * Each Visit override reaches its node's children through VisitExpression, which calls
 * expression.Visit(this) so the node picks the matching overload. The walk therefore recurses down
 * to leaves such as constants, parameters and variable references, which only validate their
 * argument. Where a node introduces a variable, the children that can see it are visited between
 * VisitBinding and VisitBindingEnd. The base VisitBindingEnd, VisitBindingBase and
 * VisitBindingBaseEnd do nothing, so subclasses override them to track scope. A node type without
 * its own overload lands in Visit(DbExpression2), which stops the walk with NotSupportedException.
 */
namespace Devart.Common.Entity
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Walks an expression tree and visits each child expression and binding.
  /// </summary>
  internal abstract class DbExpressionVisitor2 : VoidExpressionVisitor
  {
    protected DbExpressionVisitor2()
    {
    }

    public override void Visit(EqualityExpression expression)
    {
      this.VisitBinaryOperands(expression);
    }

    /// <summary>
    /// The left operand is a binding that stays open while the right operand is visited. The right
    /// operand is optional; when present, only its Expression is walked and it is not opened as a
    /// binding.
    /// </summary>
    public override void Visit(RangeExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitBinding(expression.LeftOperand());
      if (expression.RightOperand() != null)
        this.VisitExpression(expression.RightOperand().Expression);
      this.VisitBindingEnd(expression.LeftOperand());
    }

    public override void Visit(InListExpression expression)
    {
      this.VisitExpressionListBody(expression);
    }

    /// <summary>
    /// All WHEN expressions are visited before any THEN, not pair by pair, and the ELSE comes last,
    /// so a subclass that records visit order sees that sequence.
    /// </summary>
    public override void Visit(CaseExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitAggregates(expression.GetWhens());
      this.VisitAggregates(expression.GetThens());
      this.VisitExpression(expression.GetElse());
    }

    public override void Visit(CastExpression2 expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitExpression(expression.GetArgument());
    }

    public override void Visit(ComparisonExpression2 expression)
    {
      this.VisitBinaryOperands(expression);
    }

    public override void Visit(ConstantExpression expression)
    {
      this.ValidateArgument(expression, "expression");
    }

    /// <summary>
    /// Every grouping binding is opened before any is closed, so all of them are in scope together.
    /// VisitAggregates over a binding list instead closes each binding before it opens the next.
    /// </summary>
    public override void Visit(GroupByClause expression)
    {
      this.ValidateArgument(expression, "expression");
      foreach (VariableBinding binding in expression.GetItems())
        this.VisitBinding(binding);
      foreach (VariableBinding binding in expression.GetItems())
        this.VisitBindingEnd(binding);
    }

    public override void Visit(DerefExpression expression)
    {
      this.VisitUnaryOperand(expression);
    }

    public override void Visit(DistinctExpression expression)
    {
      this.VisitUnaryOperand(expression);
    }

    public override void Visit(ElementExpression expression)
    {
      this.VisitUnaryOperand(expression);
    }

    public override void Visit(EntityRefExpression expression)
    {
      this.VisitUnaryOperand(expression);
    }

    public override void Visit(ComparisonExpression expression)
    {
      this.VisitBinaryOperands(expression);
    }

    /// <summary>
    /// Catch-all for node types that have no overload of their own; the exception message reports
    /// the runtime type's full name.
    /// </summary>
    public override void Visit(DbExpression2 expression)
    {
      this.ValidateArgument(expression, "expression");
      throw new NotSupportedException(string.Format("The specified expression is of an unsupported type: {0}.", expression.GetType().FullName));
    }

    /// <summary>
    /// The property binding stays open while the assigned value is visited;
    /// Visit(AssignmentExpression) brackets its target and value the same way.
    /// </summary>
    public override void Visit(SetClause expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitBinding(expression.GetProperty());
      this.VisitExpression(expression.GetValue());
      this.VisitBindingEnd(expression.GetProperty());
    }

    public override void Visit(FunctionDefinition2 expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitAggregates(expression.GetArguments());
    }

    /// <summary>
    /// The join condition is visited first through VisitBindingBaseChild, then the projections.
    /// Only after that are the sources walked, between the VisitBindingBase and VisitBindingBaseEnd
    /// hooks. A subclass that tracks scope must allow for projections being visited before those
    /// hooks run.
    /// </summary>
    public override void Visit(SelectExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitBindingBaseChild(expression.GetJoin());
      this.VisitAggregates(expression.GetProjections());
      this.VisitBindingBase(expression.GetJoin());
      this.VisitAggregates(expression.GetSources());
      this.VisitBindingBaseEnd(expression.GetJoin());
    }

    public override void Visit(ArithmeticExpression expression)
    {
      this.VisitBinaryOperands(expression);
    }

    public override void Visit(IsEmptyExpression expression)
    {
      this.VisitUnaryOperand(expression);
    }

    public override void Visit(NotExpression3 expression)
    {
      this.VisitUnaryOperand(expression);
    }

    public override void Visit(GroupByExpression expression)
    {
      this.VisitUnaryOperand(expression);
    }

    /// <summary>
    /// Both bindings are open while the inner expression is visited, and they close in the order
    /// they opened: first, then second.
    /// </summary>
    public override void Visit(PairExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitBinding(expression.GetFirst());
      this.VisitBinding(expression.GetSecond());
      this.VisitExpression(expression.GetExpression());
      this.VisitBindingEnd(expression.GetFirst());
      this.VisitBindingEnd(expression.GetSecond());
    }

    public override void Visit(BetweenExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitExpression(expression.GetValue());
      this.VisitExpression(expression.GetLower());
      this.VisitExpression(expression.GetUpper());
    }

    public override void Visit(BinaryExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitExpression(expression.GetLeft());
      this.VisitExpression(expression.GetRight());
    }

    public override void Visit(BindingListExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitAggregates(expression.Bindings);
    }

    public override void Visit(NotExpression2 expression)
    {
      this.VisitUnaryOperand(expression);
    }

    public override void Visit(ParameterReference expression)
    {
      this.ValidateArgument(expression, "expression");
    }

    public override void Visit(ReturnExpression expression)
    {
      this.VisitUnaryOperand(expression);
    }

    public override void Visit(LogicalExpression expression)
    {
      this.VisitBinaryOperands(expression);
    }

    public override void Visit(DbParameter2 expression)
    {
      this.ValidateArgument(expression, "expression");
    }

    public override void Visit(AssignmentExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitBinding(expression.Target);
      this.VisitExpression(expression.Value);
      this.VisitBindingEnd(expression.Target);
    }

    /// <summary>
    /// The instance is optional, so a property reference without one is treated as a leaf.
    /// </summary>
    public override void Visit(PropertyReference expression)
    {
      this.ValidateArgument(expression, "expression");
      if (expression.Instance != null)
        this.VisitExpression(expression.Instance);
    }

    /// <summary>
    /// The table binding is open while the join condition is visited.
    /// </summary>
    public override void Visit(JoinExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitBinding(expression.GetTable());
      this.VisitExpression(expression.GetCondition());
      this.VisitBindingEnd(expression.GetTable());
    }

    public override void Visit(UnaryExpression expression)
    {
      this.VisitUnaryOperand(expression);
    }

    public override void Visit(NotExpression expression)
    {
      this.VisitUnaryOperand(expression);
    }

    public override void Visit(OperandExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitExpression(expression.Operand);
    }

    public override void Visit(TableDefinition expression)
    {
      this.ValidateArgument(expression, "expression");
    }

    /// <summary>
    /// Sort keys are visited with the input binding open. The count is visited after the binding
    /// closes, so it lies outside the input's scope.
    /// </summary>
    public override void Visit(NestedSelectExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitBinding(expression.GetInput());
      foreach (SortClause clause in expression.GetSortOrder())
        this.VisitExpression(clause.GetExpression());
      this.VisitBindingEnd(expression.GetInput());
      this.VisitExpression(expression.GetCount());
    }

    public override void Visit(SortExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitBinding(expression.GetInput());
      for (int i = 0; i < expression.GetSortOrder().Count; i++)
        this.VisitExpression(expression.GetSortOrder()[i].GetExpression());
      this.VisitBindingEnd(expression.GetInput());
    }

    public override void Visit(CastExpression expression)
    {
      this.VisitUnaryOperand(expression);
    }

    public override void Visit(QualifiedExpression expression)
    {
      this.VisitBinaryOperands(expression);
    }

    public override void Visit(VariableReference expression)
    {
      this.ValidateArgument(expression, "expression");
    }

    /// <summary>
    /// A named list is walked by passing its expressions back to VisitAggregates. The overload that
    /// runs is chosen by the list type that GetExpressions returns.
    /// </summary>
    public virtual void VisitAggregate(NamedExpressionList aggregate)
    {
      this.ValidateArgument(aggregate, "aggregate");
      this.VisitAggregates(aggregate.GetExpressions());
    }

    public virtual void VisitAggregates(IList<NamedExpressionList> aggregates)
    {
      this.ValidateArgument(aggregates, "aggregates");
      for (int i = 0; i < aggregates.Count; i++)
        this.VisitAggregate(aggregates[i]);
    }

    /// <summary>
    /// Shared by the equality, comparison, arithmetic, logical and qualified nodes; the left
    /// operand is always visited before the right.
    /// </summary>
    protected virtual void VisitBinaryOperands(BinaryExpression2 expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitExpression(expression.GetLeft());
      this.VisitExpression(expression.GetRight());
    }

    /// <summary>
    /// Not virtual: every child visit goes through here, and the node's own Visit call selects the
    /// overload on this visitor. Subclasses change behaviour by overriding those overloads, not
    /// this method.
    /// </summary>
    public void VisitExpression(DbExpression2 expression)
    {
      this.ValidateArgument(expression, "expression");
      expression.Visit(this);
    }

    /// <summary>
    /// Hook called after the children that can see a binding's variable have been visited; it is
    /// empty here.
    /// </summary>
    protected virtual void VisitBindingEnd(VariableBinding binding)
    {
    }

    /// <summary>
    /// Visits only the expression the variable is bound to, not the variable name. UnionAllRewriter
    /// overrides this method to record UNION ALL bindings after calling the base.
    /// </summary>
    protected virtual void VisitBinding(VariableBinding binding)
    {
      this.ValidateArgument(binding, "binding");
      this.VisitExpression(binding.Expression);
    }

    public void VisitAggregates(IList<DbExpression2> expressionList)
    {
      this.ValidateArgument(expressionList, "expressionList");
      for (int i = 0; i < expressionList.Count; i++)
        this.VisitExpression(expressionList[i]);
    }

    /// <summary>
    /// Each binding is opened and closed before the next one, so sibling bindings never share
    /// scope.
    /// </summary>
    public void VisitAggregates(IList<VariableBinding> expressionBindingList)
    {
      this.ValidateArgument(expressionBindingList, "expressionBindingList");
      for (int i = 0; i < expressionBindingList.Count; i++)
      {
        VariableBinding binding = expressionBindingList[i];
        this.VisitBinding(binding);
        this.VisitBindingEnd(binding);
      }
    }

    protected virtual void VisitBindingBase(JoinDefinition binding)
    {
    }

    protected virtual void VisitBindingBaseEnd(JoinDefinition binding)
    {
    }

    /// <summary>
    /// Unlike the other join hooks, this base version does work. An override that skips the base
    /// call also skips the join condition.
    /// </summary>
    protected virtual void VisitBindingBaseChild(JoinDefinition binding)
    {
      this.ValidateArgument(binding, "binding");
      this.VisitExpression(binding.GetCondition());
    }

    protected virtual void VisitExpressionListBody(InListExpression expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitAggregates(expression.Items());
    }

    protected virtual void VisitUnaryOperand(UnaryExpressionBase expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitExpression(expression.GetOperand());
    }

    public override void Visit(ParameterNameExpression expression)
    {
      this.ValidateArgument(expression, "expression");
    }

    public override void Visit(ConstantGroup expression)
    {
      this.ValidateArgument(expression, "expression");
      this.VisitExpression(expression.GetInstance());
      // Only arguments that are DbExpression2 instances are visited, because OfType filters out
      // the rest. ToList supplies the IList that the VisitAggregates overload takes.
      this.VisitAggregates(expression.GetArguments().OfType<DbExpression2>().ToList());
    }

    public override void Visit(NestedAccess expression)
    {
      this.ValidateArgument(expression, "expression");
      // The target and member are cast to DbExpression2, so a value of another type fails with
      // InvalidCastException instead of being skipped.
      this.VisitExpression((DbExpression2)expression.GetTarget());
      this.VisitExpression((DbExpression2)expression.GetMember());
    }
  }
}
