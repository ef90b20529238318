/*
 * Holds a join condition, the two variable references at its ends and a select-list projection.
 * Every part is a settable field with no checks, and each end's name is read through
 * GetVariableName on demand.
 */
#nullable disable
using Devart.Common.Entity;

namespace Devart.Common.Entity
{
  internal class RelationshipEndpoints
  {
    private ExpressionNode condition;
    private VariableReferenceExpression leftEnd;
    private VariableReferenceExpression rightEnd;
    private SelectListContainer projection;

    /// <summary>
    /// The right end comes before the left in this parameter list. Both have the same type, so
    /// passing them in the wrong order still compiles.
    /// </summary>
    public RelationshipEndpoints(ExpressionNode condition, VariableReferenceExpression rightEnd, VariableReferenceExpression leftEnd, SelectListContainer projection)
    {
      this.SetCondition(condition);
      this.SetRightEnd(rightEnd);
      this.SetLeftEnd(leftEnd);
      this.SetProjection(projection);
    }

    public ExpressionNode GetCondition() => this.condition;

    public void SetCondition(ExpressionNode value) => this.condition = value;

    public VariableReferenceExpression GetLeftEnd() => this.leftEnd;

    public void SetLeftEnd(VariableReferenceExpression value) => this.leftEnd = value;

    public VariableReferenceExpression GetRightEnd() => this.rightEnd;

    public void SetRightEnd(VariableReferenceExpression value) => this.rightEnd = value;

    public SelectListContainer GetProjection() => this.projection;

    public void SetProjection(SelectListContainer value) => this.projection = value;

    public string GetLeftEndName() => this.GetLeftEnd().GetVariableName();

    public string GetRightEndName() => this.GetRightEnd().GetVariableName();
  }
}
