/*
 * Exposes an Oracle object value through attribute access, delegating each read and write to the
 * IObjectAccessor view returned by GetAssoc. Reads convert the accessor's result with
 * GetDotNetValue. Writes convert the incoming value with GetCommonValue for the attribute's db
 * type, so callers work with .NET values in both directions. Attributes are resolved by name
 * through the object type, and access by numeric index is refused.
 */
using System;
using System.Reflection;

using Devart.Common;

namespace Devart.Data.Oracle
{
  [DefaultMember("Item")]
  public class OracleObject : DbObjectBase, IObjectAccessor, IObjectInstance, ICloneable, ICustomOracleObject
  {
    public OracleObject(string schema, OracleConnection connection)
      : base(schema, connection)
    {
    }

    /// <summary>An empty value of the type, on no connection until it takes one (FromOracleObject).</summary>
    public OracleObject(OracleType type)
      : base(new ObjectValue(type.TypeInfo), null, false)
    {
    }

    internal OracleObject(ObjectTypeInfo objectType, OracleConnection connection)
      : base(objectType, connection)
    {
    }

    internal OracleObject(IObjectAccessor source, OracleConnection connection, bool copy)
      : base((IObjectInstance)source, connection, copy)
    {
    }

    /// <summary>A copy with the same attributes on the same connection.</summary>
    public object Clone()
    {
      return new OracleObject(GetInterfaceView(), Connection, true);
    }

    void ICustomOracleObject.FromOracleObject(NativeOracleObject oraObject)
    {
      CopyFrom(oraObject);
    }

    NativeOracleObject ICustomOracleObject.ToOracleObject(OracleConnection connection)
    {
      // Builds a NativeOracleObject of the same type name on the given connection and fills it
      // through CopyTo.
      NativeOracleObject result = new NativeOracleObject(ObjectTypeName, connection);
      CopyTo(result);
      return result;
    }

    internal IObjectAccessor GetInterfaceView()
    {
      // The cast requires the associated value to implement IObjectAccessor; otherwise it throws
      // InvalidCastException.
      return (IObjectAccessor)GetAssoc();
    }

    internal object ReadAttribute(ColumnInfo3 reference)
    {
      return GetDotNetValue(GetInterfaceView().ReadAttribute(reference), reference);
    }

    internal void WriteAttribute(ColumnInfo3 reference, object oraValue)
    {
      GetInterfaceView().WriteAttribute(reference, GetCommonValue(oraValue, reference.GetDbType()));
    }

    internal object ReadAttributeValue(ColumnInfo3 reference)
    {
      return GetDotNetValue(GetInterfaceView().ReadAttributeValue(reference), reference);
    }

    public object GetAttributeByName(string name)
    {
      // Goes through ReadAttributeValue on the view, while the by-name indexer (GetItemByName)
      // goes through ReadAttribute.
      return ReadAttributeValue(GetObjectType().e()[name]);
    }

    internal void RemoveAttribute(ColumnInfo3 reference)
    {
      GetInterfaceView().RemoveAttribute(reference);
    }

    object IObjectAccessor.ReadAttribute(ColumnInfo3 reference)
    {
      return ReadAttribute(reference);
    }

    void IObjectAccessor.WriteAttribute(ColumnInfo3 reference, object value)
    {
      WriteAttribute(reference, value);
    }

    object IObjectAccessor.ReadAttributeValue(ColumnInfo3 reference)
    {
      return ReadAttributeValue(reference);
    }

    void IObjectAccessor.RemoveAttribute(ColumnInfo3 reference)
    {
      RemoveAttribute(reference);
    }

    protected override object GetItemByIndex(int number)
    {
      // Positional access is not available; attributes are reached only by name.
      throw new InvalidOperationException();
    }

    protected override void SetItemByIndex(object value, int number)
    {
      throw new InvalidOperationException();
    }

    protected override object GetItemByName(string name)
    {
      return ReadAttribute(GetObjectType().e()[name]);
    }

    protected override void SetItemByName(object value, string name)
    {
      WriteAttribute(GetObjectType().e()[name], value);
    }
  }
}
