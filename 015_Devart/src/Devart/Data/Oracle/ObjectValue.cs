using System;
using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// An object-type value of the direct (managed) path: its type and one value per attribute.
  /// UdtSerializer reads and writes it in the pickled form; a null object keeps its type.
  /// </summary>
  internal class ObjectValue : IObjectAccessor, ICloneable
  {
    private static readonly object marker = new object();

    private readonly ObjectTypeInfo type;
    private readonly Hashtable values = new Hashtable();
    private bool isNull;

    public ObjectValue(ObjectTypeInfo type)
    {
      this.type = type;
    }

    /// <summary>The placeholder a data row holds for an object column not yet read.</summary>
    public static object GetMarker()
    {
      return marker;
    }

    /// <summary>Sets an attribute; the object is no longer null.</summary>
    public void a(ColumnInfo3 field, object value)
    {
      values[field] = value;
      isNull = false;
    }

    public void b(string name, object value)
    {
      a(Field(name), value);
    }

    public object b(string name)
    {
      return c(Field(name));
    }

    public object b(ColumnInfo3 field)
    {
      return c(field);
    }

    /// <summary>An attribute's value; DBNull for one never set.</summary>
    public object c(ColumnInfo3 field)
    {
      if (!values.ContainsKey(field))
        return DBNull.Value;
      object value = values[field];
      return value ?? DBNull.Value;
    }

    public object c(string name)
    {
      return c(Field(name));
    }

    public object GetFieldValue(ColumnInfo3 field)
    {
      return c(field);
    }

    public ObjectTypeInfo d()
    {
      return type;
    }

    public ObjectFieldCollection e()
    {
      return type.e();
    }

    public bool f()
    {
      return isNull;
    }

    public object this[string name]
    {
      get { return c(name); }
      set { b(name, value); }
    }

    private ColumnInfo3 Field(string name)
    {
      ColumnInfo3 field = type.e().FindField(name);
      if (field == null)
        throw new ArgumentException(string.Format("Attribute \"{0}\" is not found in type {1}.", name, type.d()));
      return field;
    }

    public ObjectTypeInfo GetObjectType()
    {
      return type;
    }

    /// <summary>A copy of the object, its nested objects copied too, so a row's original and current values stay apart.</summary>
    public object Clone()
    {
      ObjectValue copy = new ObjectValue(type);
      copy.isNull = isNull;
      foreach (DictionaryEntry entry in values)
        copy.values[entry.Key] = entry.Value is ICloneable ? ((ICloneable)entry.Value).Clone() : entry.Value;
      return copy;
    }

    public bool IsReadOnly()
    {
      return false;
    }

    /// <summary>A null object drops its attribute values.</summary>
    public void SetNull(bool value)
    {
      isNull = value;
      if (value)
        values.Clear();
    }

    object IObjectAccessor.ReadAttribute(ColumnInfo3 attribute)
    {
      return isNull ? DBNull.Value : c(attribute);
    }

    void IObjectAccessor.WriteAttribute(ColumnInfo3 attribute, object value)
    {
      a(attribute, value);
    }

    object IObjectAccessor.ReadAttributeValue(ColumnInfo3 attribute)
    {
      return isNull ? DBNull.Value : c(attribute);
    }

    void IObjectAccessor.RemoveAttribute(ColumnInfo3 attribute)
    {
      values.Remove(attribute);
    }
  }

  /// <summary>
  /// A VARRAY or nested-table value of the direct path: its collection type and the elements in
  /// order. CollectionSerializer reads and writes it in the pickled form.
  /// </summary>
  internal class ArrayValue : CollectionBase, CollectionValue, ICloneable
  {
    private static readonly object marker = new object();

    private readonly ObjectTypeInfo type;
    private bool isNull;

    public ArrayValue(ObjectTypeInfo type)
    {
      this.type = type;
    }

    public static object GetMarker()
    {
      return marker;
    }

    public ObjectTypeInfo GetObjectType()
    {
      return type;
    }

    public bool IsReadOnly()
    {
      return false;
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    public void SetNull(bool value)
    {
      isNull = value;
      if (value)
        InnerList.Clear();
    }

    public int Add(object value)
    {
      isNull = false;
      return InnerList.Add(value);
    }

    public object this[int index]
    {
      get { return InnerList[index]; }
      set { InnerList[index] = value; }
    }

    public object GetElement(int index)
    {
      object value = InnerList[index];
      return value ?? DBNull.Value;
    }

    public int IndexOf(object value)
    {
      return InnerList.IndexOf(value);
    }

    public void Insert(int index, object value)
    {
      isNull = false;
      InnerList.Insert(index, value);
    }

    public void Remove(object value)
    {
      InnerList.Remove(value);
    }

    public bool Contains(object value)
    {
      return InnerList.Contains(value);
    }

    /// <summary>A copy of the collection, its object elements copied too, so a row's original and current values stay apart.</summary>
    public object Clone()
    {
      ArrayValue copy = this is TableValue ? new TableValue(type) : new ArrayValue(type);
      copy.isNull = isNull;
      foreach (object item in InnerList)
        copy.InnerList.Add(item is ICloneable ? ((ICloneable)item).Clone() : item);
      return copy;
    }

    /// <summary>The element type of the collection.</summary>
    public ColumnInfo3 ElementType()
    {
      return type.cgj;
    }
  }

  /// <summary>A nested table (PL/SQL TABLE OF) value: an ArrayValue whose elements may be deleted.</summary>
  internal class TableValue : ArrayValue
  {
    private static readonly object marker = new object();

    public TableValue(ObjectTypeInfo type) : base(type)
    {
    }

    public new static object GetMarker()
    {
      return marker;
    }
  }
}
