using System;
using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The application's face of an object or collection value: it holds the session-level value
  /// (ObjectValue/ArrayValue on the direct path, the OCI handles otherwise) and hands out and
  /// takes in attribute and element values as .NET and provider types (GetDotNetValue,
  /// GetCommonValue).
  /// </summary>
  public abstract class DbObjectBase : IObjectInstance, IDisposable
  {
    private IObjectInstance assoc;
    private OracleConnection connection;

    /// <summary>A new value of the type named "OWNER.NAME", or "NAME" in the user's schema.</summary>
    protected DbObjectBase(string typeName, OracleConnection connection)
      : this(FindType(typeName, connection), connection)
    {
    }

    private protected DbObjectBase(ObjectTypeInfo objectType, OracleConnection connection)
    {
      this.connection = connection;
      IConnectionInfo session = connection.GetInternalConnection();
      assoc = session.GetConverter().CreateUdtValue(session, objectType);
    }

    /// <summary>Wraps a value read from the server; with copy the scalar attributes or elements are copied into a new value.</summary>
    private protected DbObjectBase(IObjectInstance source, OracleConnection connection, bool copy)
    {
      this.connection = connection;
      assoc = source;
      if (copy)
      {
        DbObjectBase original = Wrap(source, connection);
        assoc = connection.GetInternalConnection().GetConverter().CreateUdtValue(connection.GetInternalConnection(), source.GetObjectType());
        original.CopyTo(this);
      }
    }

    internal static ObjectTypeInfo FindType(string typeName, OracleConnection connection)
    {
      int dot = typeName.IndexOf('.');
      string owner = dot < 0 ? (connection.UserId ?? "").ToUpperInvariant() : typeName.Substring(0, dot);
      string name = dot < 0 ? typeName : typeName.Substring(dot + 1);
      IConnectionInfo session = connection.GetInternalConnection();
      return ((ITypeDescriptor)session.GetOrCreateObject(ObjectTypeInfo.Create(owner, name.ToUpperInvariant(), session))).Descriptor();
    }

    internal IObjectInstance GetAssoc()
    {
      return assoc;
    }

    internal ObjectTypeInfo GetObjectType()
    {
      return assoc.GetObjectType();
    }

    ObjectTypeInfo IObjectInstance.GetObjectType()
    {
      return GetObjectType();
    }

    bool IObjectInstance.IsReadOnly()
    {
      return assoc.IsReadOnly();
    }

    void IObjectInstance.SetNull(bool value)
    {
      assoc.SetNull(value);
    }

    /// <summary>The type's name, as "OWNER.NAME".</summary>
    public string ObjectTypeName
    {
      get { return GetObjectType().d(); }
    }

    public OracleType ObjectType
    {
      get { return new OracleType(GetObjectType()); }
    }

    public OracleConnection Connection
    {
      get { return connection; }
    }

    public bool IsNull
    {
      get { return assoc is ObjectValue ? ((ObjectValue)assoc).f() : assoc is ArrayValue && ((ArrayValue)assoc).IsNull; }
    }

    public object this[string name]
    {
      get { return GetItemByName(name); }
      set { SetItemByName(value, name); }
    }

    public object this[int index]
    {
      get { return GetItemByIndex(index); }
      set { SetItemByIndex(value, index); }
    }

    protected abstract object GetItemByIndex(int number);

    protected abstract void SetItemByIndex(object value, int number);

    protected abstract object GetItemByName(string name);

    protected abstract void SetItemByName(object value, string name);

    /// <summary>Takes source's connection and its attributes or elements (ICustomOracleArray.FromOracleArray).</summary>
    private protected void CopyFrom(DbObjectBase source)
    {
      connection = source.connection;
      source.CopyTo(this);
    }

    /// <summary>Copies this value's attributes or elements into target (of the same type).</summary>
    private protected virtual void CopyTo(DbObjectBase target)
    {
      IObjectAccessor source = (IObjectAccessor)assoc;
      foreach (ColumnInfo3 field in GetObjectType().e())
        ((IObjectAccessor)target.assoc).WriteAttribute(field, source.ReadAttributeValue(field));
    }

    /// <summary>A session value as the application sees it: objects and collections wrapped, nulls as DBNull.</summary>
    private protected object GetDotNetValue(object value, ColumnInfo3 column)
    {
      if (value == null)
        return DBNull.Value;
      if (value is IObjectInstance)
        return Wrap((IObjectInstance)value, connection);
      if (value is LobStream)
        return new OracleLob(connection, (LobStream)value, column.GetDbType());
      if (value is IXmlValue)
        return new OracleXml((IXmlValue)value, connection);
      if (value is RefValue)
        return new OracleRef((RefValue)value, column.GetNestedSchema(), connection);
      return value;
    }

    /// <summary>An application value as the session value stores it.</summary>
    protected object GetCommonValue(object value, OracleDbType dbType)
    {
      if (value == null || value == DBNull.Value)
        return null;
      if (value is DbObjectBase)
        return ((DbObjectBase)value).assoc;
      if (value is ObjectHandleSource)
        return ((ObjectHandleSource)value).a(connection).assoc;
      return value;
    }

    internal static DbObjectBase Wrap(IObjectInstance value, OracleConnection connection)
    {
      if (value is IObjectAccessor)
        return new OracleObject((IObjectAccessor)value, connection, false);
      if (value.GetObjectType().g() == OracleDbType.Table)
        return new OracleTable((CollectionValue)value, connection, false);
      return new OracleArray((CollectionValue)value, connection, false);
    }

    public void Dispose()
    {
      assoc = null;
    }
  }

  /// <summary>A VARRAY value as the application sees it: a list of .NET values.</summary>
  public class OracleArray : DbObjectBase, IEnumerable, ICloneable, ICustomOracleArray
  {
    public OracleArray(string typeName, OracleConnection connection) : base(typeName, connection)
    {
    }

    /// <summary>An empty value of the type, on no connection until it takes one (FromOracleArray).</summary>
    public OracleArray(OracleType type) : base(type.DbType == OracleDbType.Table ? new TableValue(type.TypeInfo) : new ArrayValue(type.TypeInfo), null, false)
    {
    }

    internal OracleArray(ObjectTypeInfo objectType, OracleConnection connection) : base(objectType, connection)
    {
    }

    internal OracleArray(CollectionValue source, OracleConnection connection, bool copy) : base(source, connection, copy)
    {
    }

    private CollectionValue Items
    {
      get { return (CollectionValue)GetAssoc(); }
    }

    public int Count
    {
      get { return Items.Count; }
    }

    public int Add(object value)
    {
      return Items.Add(GetCommonValue(value, GetObjectType().cgj.GetDbType()));
    }

    public void RemoveAt(int index)
    {
      Items.RemoveAt(index);
    }

    public IEnumerator GetEnumerator()
    {
      for (int i = 0; i < Count; i++)
        yield return GetItemByIndex(i);
    }

    protected override object GetItemByIndex(int number)
    {
      object value = Items.GetElement(number);
      return GetDotNetValue(value == DBNull.Value ? null : value, GetObjectType().cgj);
    }

    protected override void SetItemByIndex(object value, int number)
    {
      Items[number] = GetCommonValue(value, GetObjectType().cgj.GetDbType());
    }

    protected override object GetItemByName(string name)
    {
      throw new InvalidOperationException();
    }

    protected override void SetItemByName(object value, string name)
    {
      throw new InvalidOperationException();
    }

    private protected override void CopyTo(DbObjectBase target)
    {
      foreach (object item in Items)
        ((CollectionValue)target.GetAssoc()).Add(item);
    }

    /// <summary>A copy with the same elements on the same connection.</summary>
    public object Clone()
    {
      return GetObjectType().g() == OracleDbType.Table ? new OracleTable(Items, Connection, true) : new OracleArray(Items, Connection, true);
    }

    void ICustomOracleArray.FromOracleArray(NativeOracleArray array)
    {
      Items.Clear();
      CopyFrom(array);
    }

    NativeOracleArray ICustomOracleArray.ToOracleArray(OracleConnection connection)
    {
      NativeOracleArray result = new NativeOracleArray(ObjectTypeName, connection);
      CopyTo(result);
      return result;
    }
  }

  /// <summary>A nested table value as the application sees it.</summary>
  public class OracleTable : OracleArray
  {
    public OracleTable(string typeName, OracleConnection connection) : base(typeName, connection)
    {
    }

    public OracleTable(OracleType type) : base(type)
    {
    }

    internal OracleTable(ObjectTypeInfo objectType, OracleConnection connection) : base(objectType, connection)
    {
    }

    internal OracleTable(CollectionValue source, OracleConnection connection, bool copy) : base(source, connection, copy)
    {
    }
  }
}
