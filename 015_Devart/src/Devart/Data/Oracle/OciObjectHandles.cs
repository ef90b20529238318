/*
 * Wraps OCI object and collection instances so .NET code can read and write them through IList and
 * attribute accessors. CollectionHandle reads and writes elements with OCICollGetElem and related
 * OCI calls. Elements whose type has a nested schema are wrapped in new handle objects that point
 * into this collection's memory. TableHandle changes only how the last index is found, and it
 * allows deletion. ObjectHandle finds each attribute by byte offsets into the value and indicator
 * buffers, and it caches nested attribute wrappers so a child can report a change in its null
 * state back to its owner. The element count is cached, and each operation that can change the
 * size resets it.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Runtime.InteropServices;
using System.Reflection;

using Devart.Common;

namespace Devart.Data.Oracle
{
  [DefaultMember("Item")]
  internal class CollectionHandle : ObjectHandleBase, CollectionValue, IObjectInstance, IList, ICollection, IEnumerable
  {
    private EventHandlerList _eventsList;
    /// <summary>
    /// Element count from OCITableSize. A value of -1 means it must be fetched again on the next
    /// Count read, which is why each operation that changes the size resets it.
    /// </summary>
    private int _cachedCount;

    public CollectionHandle(String typeServerName, ConnectionContext command)
      : this(ObjectTypeInfo.GetTypeDesc(typeServerName, (IConnectionInfo)command), command) { }

    public CollectionHandle(ObjectTypeInfo typeDesc, ConnectionContext command) 
      : base(typeDesc, command)
    {
      _eventsList = new EventHandlerList();
      _cachedCount = -1;
    }

    internal CollectionHandle(HandleRef envRef, IntPtr svcCtx, ObjectTypeInfo typeDesc, ConnectionContext command, bool ownsHandle, bool isReference)
      : base(envRef, svcCtx, typeDesc, command, ownsHandle, isReference)
    {
      _eventsList = new EventHandlerList();
      _cachedCount = -1;
    }

    public object GetElement(int index)
    {
      // Returns the raw element, without the ObjectHandleBase.GetValue conversion that the IList
      // indexer applies.
      return ReadElementValue(index);
    }

    object CollectionValue.Get(int index)
    {
      return GetElement(index);
    }

    #region OraCollection implementation
    protected virtual object ReadElementValue(int index)
    {
      bool exists;
      IntPtr pElem;
      IntPtr pInd;
      Conn.CheckError(
        Lib.OCI.OCICollGetElem(Conn.EnvHandle, Conn.ErrorHandle, _typeHandle, index, out exists, out pElem,out pInd));
      // An element is null when the slot does not exist, has no indicator pointer, has a nonzero
      // indicator, or this handle's own IsReadOnly returns true.
      bool isNull = (!exists || pInd == IntPtr.Zero || Marshal.ReadInt16(pInd) != 0 || IsReadOnly());

      // Elements with a nested schema are wrapped even when null, with isNull passed to the
      // wrapper; only elements without a nested schema can come back as DBNull.
      if (TypeDesc.ElemTypeRef.GetNestedSchema() != null)
      {
        switch (TypeDesc.ElemTypeRef.GetNestedSchema().TypeCode)
        {
          // Type code 108 maps to ObjectHandle, 122 and 247 to CollectionHandle, and 248 to
          // TableHandle. Any other nested code is rejected, with a separate message for XmlType.
          case 108:
            return new ObjectHandle(new HandleRef(this, pElem), IntPtr.Zero, TypeDesc.ElemTypeRef.nestedSchema, Command, isNull, false);
          case 122:
          case 247:
            return new CollectionHandle(new HandleRef(this, pElem), IntPtr.Zero, TypeDesc.ElemTypeRef.nestedSchema, Command, isNull, false);
          case 248:
            return new TableHandle(new HandleRef(this, pElem), IntPtr.Zero, TypeDesc.ElemTypeRef.nestedSchema, Command, isNull, false);
          default:
            if (TypeDesc.ElemTypeRef.GetNestedSchema().GetDbType() == OracleDbType.Xml)
              throw new OracleException(-1, "Requested operation with XmlType is not supported.");
            throw new InvalidOperationException("Unsupported datatype.");
        }
      }
      if (isNull)
        return DBNull.Value;
      else
        return base.GetElement(TypeDesc.ElemTypeRef, pElem);
    }

    protected virtual void WriteElement(object value, int index)
    {
      // Elements with these position codes hold handles, so the value must itself be an
      // ObjectHandleBase. It is copied in with OCICollAssignElem together with its indicator.
      if (TypeDesc.ElemTypeRef.position == 58 || 
        TypeDesc.ElemTypeRef.position == 108 ||
        TypeDesc.ElemTypeRef.position == 122 ||
        TypeDesc.ElemTypeRef.position == 247 ||
        TypeDesc.ElemTypeRef.position == 248
      )
      {
        if (!(value is ObjectHandleBase))
          throw new InvalidOperationException();
        ObjectHandleBase resValue = (ObjectHandleBase)value;
        Conn.CheckError(Lib.OCI.OCICollAssignElem(Conn.EnvHandle, Conn.ErrorHandle, index, resValue.Handle, resValue.IndHandle, _typeHandle));
      }
      else
      {
        bool exists;
        IntPtr pElem;
        IntPtr pInd;
        short ind;
        Conn.CheckError(
          Lib.OCI.OCICollGetElem(Conn.EnvHandle, Conn.ErrorHandle, _typeHandle, index, out exists, out pElem, out pInd));
        // A missing indicator pointer is treated as -1.
        ind = pInd == IntPtr.Zero ? (short)-1 : Marshal.ReadInt16(pInd);
        // Scalar elements can only be written when the slot exists and has an indicator pointer.
        if (!exists || pInd == IntPtr.Zero)
          throw new InvalidOperationException();
        // Null or DBNull only sets the indicator to -1 and leaves the element bytes alone.
        // Otherwise the indicator is cleared to 0 before SetElement writes the data.
        if (value == null || value == DBNull.Value)
          Marshal.WriteInt16(pInd, -1);
        else
        {
          Marshal.WriteInt16(pInd, 0);
          SetElement(value, TypeDesc.ElemTypeRef, pElem);
        }
      }
    }

    public int Add(object value)
    {
      return AppendElement(value);
    }

    protected virtual int GetLastIndex()
    {
      return Count - 1;
    }

    internal int AppendElement(object value)
    {
      IntPtr ptrObject, ptrInd;

      // A handle value is appended directly through its own value and indicator pointers. Any
      // other value appends a slot with zero pointers, which WriteElement fills afterwards.
      if (value is ObjectHandleBase)
      {
        ptrObject = ((ObjectHandleBase)value).Handle;
        ptrInd = ((ObjectHandleBase)value).IndHandle;
      }
      else
        ptrObject = ptrInd = IntPtr.Zero;

      Conn.CheckError(Lib.OCI.OCICollAppend(Conn.EnvHandle, Conn.ErrorHandle, ptrObject, ptrInd, _typeHandle));
      
      // Resetting the cached count makes GetLastIndex see the new size. For example, a 3-element
      // collection reports Count 4 after the append, so the value is written at index 3 and 3 is
      // returned.
      _cachedCount = -1;

      int lastIndex = GetLastIndex();

      if (!(value is ObjectHandleBase))
        WriteElement(value, lastIndex);

      return lastIndex;
    }

    protected virtual void DeleteElement(int index)
    {
      // Only TableHandle overrides this, so RemoveAt and Remove throw InvalidOperationException on
      // any other collection.
      throw new InvalidOperationException();
    }

    public void Remove(object value)
    {
      RemoveAt(IndexOf(value));
    }

    public void RemoveAt(int index)
    {
      DeleteElement(index);
      _cachedCount = -1;
    }

    public void Clear()
    {
      // Trims all Count elements, after which the size is known to be 0 without asking OCI again.
      Conn.CheckError(Lib.OCI.OCICollTrim(Conn.EnvHandle, Conn.ErrorHandle, Count, _typeHandle));

      _cachedCount = 0;
    }

    public bool Contains(object value)
    {
      int count = Count;
      for (int i = 0; i < count; i++)
      {
        // == on object operands is reference equality, so only the same instance that GetItem
        // returns matches, not an equal value.
        if (GetItem(i) == value)
          return true;
      }
      return false;
    }

    public int IndexOf(object value)
    {
      int count = Count;
      for (int i = 0; i < count; i++)
      {
        if (GetItem(i) == value)
          return i;
      }
      return -1;
    }

    public void Insert(int index, object value)
    {
      // Insertion is never supported; elements can only be appended with Add.
      throw new NotSupportedException(ErrorMessages.GetString("OraArrayNotSupportAttributes"));
    }

    public void CopyTo(Array array, int index)
    {
      int count = Count;
      // Items go to consecutive slots starting at index, so the array needs at least index + Count
      // slots.
      for (int i = 0; i < count; i++)
        array.SetValue(GetItem(i), index + i);
    }

    public IEnumerator GetEnumerator()
    {
      return new OracleCollectionEnumerator(this);
    }

    public bool IsSynchronized
    {
      get { return false; }
    }

    public object SyncRoot
    {
      get { return this; }
    }

    object IList.this[int index]
    {
      get
      {
        // The getter passes the raw element through ObjectHandleBase.GetValue for the element
        // type. The setter overwrites an existing slot without changing the count.
        return ObjectHandleBase.GetValue(ReadElementValue(index), TypeDesc.ElemTypeRef);
      }
      set
      {
        WriteElement(value, index);
      }
    }   

    bool IList.IsFixedSize
    {
      get { return false; }
    }

    bool IList.IsReadOnly
    {
      get { return false; }
    }

    public int Count
    {
      get
      {
        // Fetched lazily with OCITableSize and reused until an append, removal or clear changes
        // the size.
        if (_cachedCount < 0)
          Conn.CheckError(Lib.OCI.OCITableSize(Conn.EnvHandle, Conn.ErrorHandle, _typeHandle, out _cachedCount));
        return _cachedCount;
      }
    }

    public int GetTypeCode()
    {
      return TypeDesc.GetCode();
    }

    #endregion
  }

  [DefaultMember("Item")]
  internal class ObjectHandle : ObjectHandleBase, IObjectAccessor, IObjectInstance
  {
    /// <summary>
    /// Holds wrappers for attributes that have a nested schema, keyed by attribute; scalar
    /// attributes are read again on each call. Keeping the same wrapper lets UpdateNullIndicator
    /// find which attribute a child object belongs to.
    /// </summary>
    private Hashtable _attrValueCache;

    public ObjectHandle(String typeServerName, ConnectionContext command)
      : this(ObjectTypeInfo.GetTypeDesc(typeServerName, (IConnectionInfo)command), command) { }

    public ObjectHandle(ObjectTypeInfo typeDesc, ConnectionContext command)
      : base(typeDesc, command)
    {
      _attrValueCache = new Hashtable();
    }

    internal ObjectHandle(HandleRef envRef, IntPtr svcCtx, ObjectTypeInfo typeDesc, ConnectionContext command, bool ownsHandle, bool isReference)
      : base(envRef, svcCtx, typeDesc, command, ownsHandle, isReference)
    {
      _attrValueCache = new Hashtable();
    }

    public object this[ColumnInfo3 attrib]
    {
      get
      {
        return ObjectHandleBase.GetValue(GetAttribute(attrib), attrib);
      }
    }

    object IObjectAccessor.GetAttribute(ColumnInfo3 attrib)
    {
      return GetAttribute(attrib);
    }

    public void SetAttribute(ColumnInfo3 attrib, object value)
    {
      SetAttributeValue(value, attrib);
    }

    public override bool IsReadOnly()
    {
      return base.IsReadOnly();
    }

    bool IObjectInstance.IsReadOnly()
    {
      return IsReadOnly();
    }
    
    public override void SetNull(bool value)
    {
      // Does nothing when the requested state equals what base.IsReadOnly reports.
      if (value == base.IsReadOnly())
        return;
      base.SetNull(value);      
      // On becoming non-null, every attribute is first set to null. Then the owner, if any, clears
      // its indicator slot for this object so the parent no longer treats it as null.
      if (!value)
      {
        foreach (ColumnInfo3 attrib in GetTypeInfo())
          SetAttributeValue(null, attrib);
        if (_owner != null)
          _owner.UpdateNullIndicator(false, this);
      }
    }

    void IObjectInstance.SetNull(bool value)
    {
      SetNull(value);
    }

    internal ObjectFieldCollection GetTypeInfo()
    {
      return TypeDesc.Attributes;
    }

    public object GetAttribute(ColumnInfo3 attrib)
    {
      // A Hashtable returns null for a missing key, so null here means not cached. Only values of
      // nested-schema attributes are stored.
      object value = _attrValueCache[attrib];
      if (value == null)
      {
        value = GetAttributeValue(attrib);
        if (attrib.nestedSchema != null)
          _attrValueCache.Add(attrib, value);
      }
      return value;
    }

    public object GetAttributeByName(String attribName)
    {
      return GetAttribute(GetTypeInfo().GetByName(attribName));
    }

    protected internal override void UpdateNullIndicator(bool isNull, object value)
    {
      ColumnInfo3 attrib = null;
      // Finds the attribute by the reference identity of the cached wrapper. A child that was not
      // obtained through GetAttribute is not in the cache, which causes InvalidOperationException.
      foreach (DictionaryEntry entry in _attrValueCache)
      {
        if (entry.Value == value)
        {
          attrib = (ColumnInfo3)entry.Key;
          break;
        }
      }
      if (attrib == null)
        throw new InvalidOperationException();
      // Each attribute's 16-bit indicator sits at byte offset 2 + attrib.flags in the indicator
      // buffer; for example, flags 4 gives offset 6. A value of -1 marks null and 0 marks not
      // null.
      if (isNull)
        Marshal.WriteInt16(IndHandle, 2 + attrib.flags, -1);
      else
        Marshal.WriteInt16(IndHandle, 2 + attrib.flags, 0);
    }

    #region OraObject implementation
    public void SaveAttribute(ColumnInfo3 attrib)
    {
      // Calls OCIObjectSetAttr with the attribute name and zero value and indicator pointers, then
      // marks the attribute not null in this object's indicator buffer.
      byte[] propertyName = Conn.EncodingEngine.GetBytes(attrib.GetName());
      int[] len = new int[] { propertyName.Length };
      Conn.CheckError(Conn.OCI.OCIObjectSetAttr(Conn.EnvHandle, Conn.ErrorHandle, _typeHandle, _typeIndHandle,
        OCI.TYPECODE.OTYPE, ref propertyName, len, 1, 0, 0, 0, IntPtr.Zero, IntPtr.Zero));

      Marshal.WriteInt16(IntPtrHelper.Add(IndHandle, 2 + attrib.flags), 0);
    }

    void IObjectAccessor.SaveAttribute(ColumnInfo3 attrib)
    {
      SaveAttribute(attrib);
    }

    private object GetAttributeValue(ColumnInfo3 attrib)
    {
      if (IsReadOnly())
        return DBNull.Value;      

      // The attribute value lives at byte offset attrib.direction from Handle, and its indicator
      // at offset 2 + attrib.flags from IndHandle.
      IntPtr pHandle = IntPtrHelper.Add(Handle, (int)attrib.direction);
      IntPtr pInd = IntPtrHelper.Add(IndHandle, 2 + attrib.flags);
      bool isNull = Marshal.ReadInt16(pInd) != 0 || IsReadOnly();
      if (isNull)
        return DBNull.Value;

      switch (attrib.position)
      {
        case 108:
          return new ObjectHandle(new HandleRef(this, pHandle), pInd, attrib.nestedSchema, Command, isNull, false);
        case 122:
        case 247:
          // When the nested type code is 247 or 248, the slot holds a pointer to the collection,
          // so it is dereferenced before wrapping. Other collections are wrapped in place.
          if (attrib.GetNestedSchema().TypeCode == 247 || attrib.GetNestedSchema().TypeCode == 248)
            pHandle = Marshal.ReadIntPtr(pHandle);
          if (attrib.dbType == OracleDbType.Table)
            return new TableHandle(new HandleRef(this, pHandle), pInd, attrib.nestedSchema, Command, isNull, false);
          return new CollectionHandle(new HandleRef(this, pHandle), pInd, attrib.nestedSchema, Command, isNull, false);
        case 248:
          return new TableHandle(new HandleRef(this, pHandle), pInd, attrib.nestedSchema, Command, isNull, false);
        default:
          return base.GetElement(attrib, pHandle);
      }
    }

    private void SetAttributeValue(object value, ColumnInfo3 attrib)
    {      
      // Null sets the indicator to -1 and drops any cached wrapper, so the next GetAttribute reads
      // the null state again.
      if (value == null || value == DBNull.Value)
      {
        Marshal.WriteInt16(IndHandle, 2 + attrib.flags, -1);
        if (attrib.nestedSchema != null)
          _attrValueCache.Remove(attrib);
        return;
      }
      // SetNull(false) must come first, because when it changes the object's state it resets every
      // attribute indicator to -1. This attribute's indicator is set to 0 only after that.
      SetNull(false);
      Marshal.WriteInt16(IndHandle, 2 + attrib.flags, 0);

      byte[] propertyName = Conn.EncodingEngine.GetBytes(attrib.GetName());
      int[] len = new int[] { propertyName.Length };
      switch (attrib.position)
      {
        case 58:
        case 108:
        case 122:
        case 247:
        case 248:
          if (attrib.nestedSchema != null)
            _attrValueCache.Remove(attrib);
          if (!(value is ObjectHandleBase))
            throw new InvalidOperationException();
          ObjectHandleBase resValue = (ObjectHandleBase)value;

          // From server version 11000000, or when IsNetManaged is false, the nested value is
          // assigned through OCIObjectSetAttr with the source's indicator and value pointers.
          // Otherwise it is written straight into this object's buffers.
          if (Conn.ServerVersion >= 11000000 || !Conn.IsNetManaged)
          {
            Conn.CheckError(
              Lib.OCI.OCIObjectSetAttr(
                Conn.EnvHandle,
                Conn.ErrorHandle,
                _typeHandle, _typeIndHandle, OCI.TYPECODE.OTYPE,
                ref propertyName,
                len,
                1,
                0, 0, 0,
                resValue.IndHandle,
                resValue.Handle
              )
            );
            return;
          }

          IntPtr ptr = IntPtrHelper.Add(Handle, (int)attrib.direction);
          // For code 108 with a Shadow nested schema, the value is copied inline one byte at a
          // time: attrib.rank bytes of data into the value slot, and ShadowLen bytes into this
          // attribute's indicator area.
          if (attrib.position == 108 && attrib.GetNestedSchema().Shadow)
          {
            IntPtr ptrSrc = resValue.Handle;
            int cbValue = attrib.rank;
            int cbInd = attrib.GetNestedSchema().ShadowLen;
            IntPtr ptrSrcInd = resValue.IndHandle;
            IntPtr ptrInd = IntPtrHelper.Add(IndHandle, 2 + attrib.flags);
            for (int i = 0; i < cbValue; i++)
            {
              Marshal.WriteByte(ptr, Marshal.ReadByte(ptrSrc));
              ptr = IntPtrHelper.Add(ptr, 1);
              ptrSrc = IntPtrHelper.Add(ptrSrc, 1);
            }
            for (int i = 0; i < cbInd; i++)
            {
              Marshal.WriteByte(ptrInd, Marshal.ReadByte(ptrSrcInd));
              ptrSrcInd = IntPtrHelper.Add(ptrSrcInd, 1);
              ptrInd = IntPtrHelper.Add(ptrInd, 1);
            }
          }
          else
          {
            // Other nested values are stored as a pointer to the source handle.
            Marshal.WriteIntPtr(ptr, resValue.Handle);
          }
          return;
        default:
          {
            IntPtr ptrTypeHandle = IntPtrHelper.Add(Handle, (int)attrib.direction);
            // Scalar attributes are written by SetElement at their offset in the value buffer.
            SetElement(value, attrib, ptrTypeHandle);
          }
          break;
      }
    }
    #endregion
  }

  /// <summary>
  /// A collection that allows deleting elements by index, through OCITableDelete.
  /// </summary>
  internal class TableHandle : CollectionHandle 
  {
    public TableHandle(String typeServerName, ConnectionContext command)
      : this(ObjectTypeInfo.GetTypeDesc(typeServerName, (IConnectionInfo)command), command) { }

    public TableHandle(ObjectTypeInfo typeDesc, ConnectionContext command)
      : base(typeDesc, command) { }

    internal TableHandle(HandleRef envRef, IntPtr svcCtx, ObjectTypeInfo typeDesc, ConnectionContext command, bool ownsHandle, bool isReference)
      : base(envRef, svcCtx, typeDesc, command, ownsHandle, isReference) { }

    /// <summary>
    /// After OCITableDelete the indexes can have gaps, so the last index comes from OCITableLast
    /// rather than Count - 1.
    /// </summary>
    protected override int GetLastIndex()
    {
      int lastIndex;
      Conn.CheckError(Lib.OCI.OCITableLast(_conn.EnvHandle, _conn.ErrorHandle, _typeHandle, out lastIndex));
      return lastIndex;
    }

    protected override void DeleteElement(int index)
    {
      Conn.CheckError(Lib.OCI.OCITableDelete(_conn.EnvHandle, _conn.ErrorHandle, index, _typeHandle));
    }
  }
}
