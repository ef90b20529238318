/*
 * Holds the inputs of a cross join in a node of kind CrossJoin. Each of the three visitor kinds
 * receives the node through its CrossJoinExpression overload.
 */
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal class CrossJoinExpression : ExpressionNode
  {
    /// <summary>
    /// Keeps the caller's list reference as given. Later changes to that list change this node's
    /// inputs.
    /// </summary>
    private List<VariableReference> joinInputs;

    public CrossJoinExpression(List<VariableReference> inputs)
      : base(DbExpressionKind.CrossJoin)
    {
      this.SetJoinInputs(inputs);
    }

    public List<VariableReference> JoinInputs()
    {
      return joinInputs;
    }

    private void SetJoinInputs(List<VariableReference> value)
    {
      joinInputs = value;
    }

    public override void Accept(VoidExpressionVisitor visitor)
    {
      visitor.Visit(this);
    }

    public override T Accept<T>(ExpressionVisitor<T> visitor)
    {
      return visitor.Visit(this);
    }

    public override ExpressionNode Accept(DbExpressionVisitor2 visitor)
    {
      return visitor.Visit(this);
    }
  }
}
