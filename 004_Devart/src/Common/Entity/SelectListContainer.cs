/*
 * An ExpressionCollectionBase that adds no members, giving select-list items, such as the
 * RelationshipEndpoints projection, their own type.
 */
#nullable disable
using Devart.Common.Entity;
using System.Collections.Generic;

namespace Devart.Common.Entity
{
  internal class SelectListContainer : ExpressionCollectionBase
  {
    internal SelectListContainer(List<ExpressionNode> items)
      : base(items)
    {
    }
  }
}
