/*
 * Base for expression lists: holds a replaceable list of ExpressionNode items and an optional
 * label. The constructor's List is stored as an IList, and SetItems may later swap in any IList.
 */
#nullable disable
using Devart.Common.Entity;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal abstract class ExpressionCollectionBase
  {
    private IList<ExpressionNode> items;
    private string label;

    internal ExpressionCollectionBase(List<ExpressionNode> items) => this.SetItems((IList<ExpressionNode>) items);

    public IList<ExpressionNode> GetItems() => this.items;

    public void SetItems(IList<ExpressionNode> value) => this.items = value;

    public string GetLabel() => this.label;

    public void SetLabel(string value) => this.label = value;
  }
}
