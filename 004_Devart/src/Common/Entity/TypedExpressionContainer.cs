/*
 * An expression list that also carries a FunctionExpression, held as geometryKind, and an enabled
 * flag. Both are set at construction and can be changed later.
 */
#nullable disable
using Devart.Common.Entity;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal class TypedExpressionContainer : ExpressionCollectionBase
  {
    private bool isEnabled;
    private FunctionExpression geometryKind;

    /// <summary>
    /// The items go to the base class, and the other two values are stored through setters that
    /// only assign fields.
    /// </summary>
    internal TypedExpressionContainer(List<ExpressionNode> items, FunctionExpression geometryKind, bool isEnabled)
      : base(items)
    {
      this.SetGeometryKind(geometryKind);
      this.SetIsEnabled(isEnabled);
    }

    public bool GetIsEnabled() => this.isEnabled;

    public void SetIsEnabled(bool value) => this.isEnabled = value;

    public FunctionExpression GetGeometryKind() => this.geometryKind;

    public void SetGeometryKind(FunctionExpression value) => this.geometryKind = value;
  }
}
