/*
 * Pairs a property node with the value node assigned to it. Both are given at construction, stored
 * as references, and can be replaced later through their setters.
 */
namespace Devart.Common.Entity
{
  internal class PropertyValuePair : ExpressionBase
  {
    private ExpressionNode propertyNode;
    private ExpressionNode valueNode;

    public PropertyValuePair(ExpressionNode property, ExpressionNode value)
    {
      this.Property = property;
      this.Value = value;
    }

    public ExpressionNode Property
    {
      get { return propertyNode; }
      set
      {
        propertyNode = value;
      }
    }

    public ExpressionNode Value
    {
      get { return valueNode; }
      set
      {
        valueNode = value;
      }
    }
  }
}
