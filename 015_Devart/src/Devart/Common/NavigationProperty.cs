using System;
using System.ComponentModel;
using System.Data;

namespace Devart.Common
{
  /// <summary>
  /// The property of a row that lists its child rows through a relation, as DbDataTable's item
  /// properties give it; binding follows GetRelation to the child table.
  /// </summary>
  internal sealed class NavigationProperty : PropertyDescriptor
  {
    private readonly PropertyDescriptor inner;
    private readonly DataRelation relation;

    public NavigationProperty(PropertyDescriptor inner, DataRelation relation) : base(inner)
    {
      this.inner = inner;
      this.relation = relation;
    }

    public DataRelation GetRelation()
    {
      return relation;
    }

    public override Type ComponentType { get { return inner.ComponentType; } }
    public override bool IsReadOnly { get { return inner.IsReadOnly; } }
    public override Type PropertyType { get { return inner.PropertyType; } }
    public override bool CanResetValue(object component) { return inner.CanResetValue(component); }
    public override object GetValue(object component) { return inner.GetValue(component); }
    public override void ResetValue(object component) { inner.ResetValue(component); }
    public override void SetValue(object component, object value) { inner.SetValue(component, value); }
    public override bool ShouldSerializeValue(object component) { return inner.ShouldSerializeValue(component); }
  }
}
