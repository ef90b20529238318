/*
 * Represents a lambda node, tagged DbExpressionKind.Lambda, that holds a VariableScope and a list
 * of variable expressions. Both are stored by reference exactly as passed to the constructor, and
 * public setters let either one be swapped later. The three Accept overloads hand the node to the
 * matching Visit overload of each visitor kind.
 */
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;

namespace Devart.Common.Entity
{
  internal class LambdaExpression : ExpressionNode
  {
    private VariableScope function;
    private List<ExpressionNode> variables;

    public LambdaExpression(VariableScope function, List<ExpressionNode> variables)
      : base(DbExpressionKind.Lambda)
    {
      this.SetFunction(function);
      this.SetVariables(variables);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public VariableScope Function()
    {
      return this.function;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetFunction(VariableScope scope)
    {
      this.function = scope;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public List<ExpressionNode> Variables()
    {
      return this.variables;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void SetVariables(List<ExpressionNode> expressions)
    {
      this.variables = expressions;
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
