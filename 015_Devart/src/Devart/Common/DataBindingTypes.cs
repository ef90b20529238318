using System;
using System.ComponentModel;
using System.Data;

namespace Devart.Common
{
  /// <summary>An item of a bound DbDataTable list that stands for one row.</summary>
  internal interface RowSource
  {
    DataRow GetRow();
  }

  /// <summary>A bound list over a DbDataTable that reports its changes.</summary>
  internal interface DataListSource : IListSource
  {
    event ListChangedEventHandler ListChanged;
  }

  /// <summary>
  /// The property of a bound row that leads along relation to the parent row's child rows; its
  /// value is the child view of the row.
  /// </summary>
  internal class NavigationProperty : PropertyDescriptor
  {
    private readonly DataRelation relation;

    public NavigationProperty(DataRelation relation) : base(relation.RelationName, null)
    {
      this.relation = relation;
    }

    internal DataRelation GetRelation()
    {
      return relation;
    }

    public override Type ComponentType { get { return typeof(DataRowView); } }

    public override bool IsReadOnly { get { return true; } }

    public override Type PropertyType { get { return typeof(IBindingList); } }

    public override bool CanResetValue(object component) { return false; }

    public override object GetValue(object component)
    {
      return ((DataRowView)component).CreateChildView(relation);
    }

    public override void ResetValue(object component)
    {
      throw new NotSupportedException();
    }

    public override void SetValue(object component, object value)
    {
      throw new NotSupportedException();
    }

    public override bool ShouldSerializeValue(object component) { return false; }
  }
}
