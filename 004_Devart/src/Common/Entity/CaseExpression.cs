/*
 * Represents a CASE node in the expression tree, tagged with DbExpressionKind.Case. It holds a
 * list of WHEN conditions, a list of THEN results and an optional ELSE result. Visitors reach it
 * through the three Accept overloads, each of which passes the node to the visitor's own
 * CaseExpression overload. CastVisitor, for example, reads the ELSE and THEN results to find a
 * typed expression.
 */
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;

namespace Devart.Common.Entity
{
  internal class CaseExpression : ExpressionNode
  {
    private List<ExpressionNode> whenExpressions;
    private List<ExpressionNode> thenExpressions;
    private ExpressionNode elseExpression;

    public CaseExpression(List<ExpressionNode> whenExpressions, List<ExpressionNode> thenExpressions, ExpressionNode elseExpression)
      : base(DbExpressionKind.Case)
    {
      this.SetWhenExpressions(whenExpressions);
      this.SetThenExpressions(thenExpressions);
      this.SetElseExpression(elseExpression);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public List<ExpressionNode> WhenExpressions()
    {
      return this.whenExpressions;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetWhenExpressions(List<ExpressionNode> expressions)
    {
      this.whenExpressions = expressions;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public List<ExpressionNode> ThenExpressions()
    {
      return this.thenExpressions;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetThenExpressions(List<ExpressionNode> expressions)
    {
      this.thenExpressions = expressions;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public ExpressionNode ElseExpression()
    {
      return this.elseExpression;
    }

    /// <summary>
    /// Unlike the WHEN and THEN setters, which are private and called only by the constructor, this
    /// setter is public, so the ELSE branch can be replaced after construction. All three parts are
    /// stored by reference as passed in.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void SetElseExpression(ExpressionNode expression)
    {
      this.elseExpression = expression;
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
