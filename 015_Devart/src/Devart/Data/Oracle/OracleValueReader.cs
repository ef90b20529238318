/*
 * Moves values between raw bind/define buffers and .NET objects for one Oracle connection. Field
 * kinds whose buffer slot holds a native pointer (LOB locators, timestamp and interval
 * descriptors, object, collection, XML, ref and raw handles) get their own handling, and every
 * other kind goes to the base converter. FieldKind, fixed at construction, picks the branch in
 * each method. The environment handle, error handle and OCI entry points are cached in the
 * constructor, and Check raises any nonzero OCI status through the environment. Descriptors that
 * WriteValue allocates stay referenced by the buffer until FreeDescriptor releases them with the
 * matching descriptor type.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal sealed partial class OracleValueReader : OracleValueConverter
  {
    public OracleValueReader(ConnectionContext connection, int dataType, int dataSize,
      Type clrType, ObjectTypeInfo objectType)
      : base(connection, dataType, dataSize, clrType, connection.Environment.Encoding, objectType)
    {
      // These three handles are cached once, and every OCI call below (number conversion,
      // descriptor allocation and free, raw access) passes them.
      environmentHandle = connection.Environment.EnvironmentHandle;
      errorHandle = connection.Environment.ErrorHandle;
      oci = connection.Environment.Oci;
      // Only the field kinds listed keep the custom paths; any other kind sets
      // useDefaultConversion, which makes ReadDateTime and ReadString go straight to the base
      // code. For example, kind 2 sets the flag, so ReadString calls ReadStringCore.
      int fieldKind = FieldKind;
      switch (fieldKind)
      {
        case 58:
        case 108:
        case 110:
        case 112:
        case 113:
        case 114:
        case 115:
        case 116:
        case 122:
        case 187:
        case 188:
        case 232:
        case 247:
        case 248:
          break;
        default:
          useDefaultConversion = true;
          break;
      }
    }
    public ConnectionContext Connection
    {
      // The base class stores the connection as ConnectionInfo; the cast assumes it was built from
      // the ConnectionContext passed to the constructor.
      get { return (ConnectionContext)ConnectionInfo; }
    }
    public override byte ReadByte(byte[] bufferData, int bufferOffset, int size)
    {
      return base.ReadByte(bufferData, bufferOffset, size);
    }
    public override DateTime ReadDateTime(byte[] bufferData, int bufferOffset, int size)
    {
      if (!useDefaultConversion)
      {
        int fieldKind = base.FieldKind;
        // For kinds 187, 188 and 232 the slot holds a descriptor pointer rather than inline bytes,
        // so the DateTime is built from that handle; other kinds decode inline data in the base
        // class.
        if (fieldKind == 187 || fieldKind == 188 || fieldKind == 232)
        {
          return OracleTimeStamp.DateTimeFromHandle(MemoryUtils.ReadPointer(bufferData, bufferOffset), Connection);
        }
      }
      return base.ReadDateTime(bufferData, bufferOffset, size);
    }
    public override TimeSpan ReadTimeSpan(byte[] bufferData, int bufferOffset, int size)
    {
      return base.ReadTimeSpan(bufferData, bufferOffset, size);
    }
    public override decimal ReadDecimal(byte[] bufferData, int bufferOffset, int size)
    {
      return base.ReadDecimal(bufferData, bufferOffset, size);
    }
    public override double ReadDouble(byte[] bufferData, int bufferOffset, int size)
    {
      // Applies only to defined columns whose SQL type maps to decimal and whose kind is 2 or 6.
      // The bytes are decoded as a decimal by OracleNumber2 and narrowed to double, and any
      // exception during decoding falls back to the base reader.
      if (!IsBindType && (object)SqlType == typeof(decimal))
      {
        int fieldKind = base.FieldKind;
        if (fieldKind == 2 || fieldKind == 6)
        {
          try
          {
            return (double)OracleNumber2.ToDecimal(bufferData, bufferOffset);
          }
          catch
          {
            return base.ReadDouble(bufferData, bufferOffset, size);
          }
        }
      }
      return base.ReadDouble(bufferData, bufferOffset, size);
    }
    public override float ReadSingle(byte[] bufferData, int bufferOffset, int size)
    {
      // Same route as ReadDouble, with the decimal narrowed to float.
      if (!IsBindType && (object)SqlType == typeof(decimal))
      {
        int fieldKind = base.FieldKind;
        if (fieldKind == 2 || fieldKind == 6)
        {
          try
          {
            return (float)OracleNumber2.ToDecimal(bufferData, bufferOffset);
          }
          catch
          {
            return base.ReadSingle(bufferData, bufferOffset, size);
          }
        }
      }
      return base.ReadSingle(bufferData, bufferOffset, size);
    }
    public override short ReadInt16(byte[] bufferData, int bufferOffset, int size)
    {
      int fieldKind = base.FieldKind;
      // Kind 189 is read through ReadIntervalDaySecond, converted with ToInt64, then narrowed by a
      // cast; ReadInt32 and ReadInt64 follow the same route.
      if (fieldKind == 189)
      {
        return (short)ReadIntervalDaySecond(bufferData, bufferOffset, size).ToInt64();
      }
      return base.ReadInt16(bufferData, bufferOffset, size);
    }
    public override int ReadInt32(byte[] bufferData, int bufferOffset, int size)
    {
      int fieldKind = base.FieldKind;
      if (fieldKind == 189)
      {
        return (int)ReadIntervalDaySecond(bufferData, bufferOffset, size).ToInt64();
      }
      return base.ReadInt32(bufferData, bufferOffset, size);
    }
    public override long ReadInt64(byte[] bufferData, int bufferOffset, int size)
    {
      int fieldKind = base.FieldKind;
      if (fieldKind == 189)
      {
        return ReadIntervalDaySecond(bufferData, bufferOffset, size).ToInt64();
      }
      return base.ReadInt64(bufferData, bufferOffset, size);
    }
    public override StringValue ReadString(byte[] bufferData, int bufferOffset, bool isNullable)
    {
      if (useDefaultConversion)
      {
        return base.ReadStringCore(bufferData, bufferOffset, isNullable);
      }
      int fieldKind = base.FieldKind;
      if (fieldKind == 116)
      {
        bool hasValue = true;
        // For nullable slots the byte just before bufferOffset is the null flag: zero means no
        // value. The flag is cleared after it is read, so the next read of this slot sees zero
        // unless the flag is set again.
        if (isNullable)
        {
          if (bufferData[bufferOffset - 1] == 0)
          {
            hasValue = false;
          }
          bufferData[bufferOffset - 1] = 0;
        }
        // Kind 116 stores a native handle in the slot, and the returned CharValue wraps that
        // pointer together with the flag that was read.
        IntPtr handle = MemoryUtils.ReadPointer(bufferData, bufferOffset);
        return new CharValue(Connection, handle, hasValue);
      }
      return base.ReadStringCore(bufferData, bufferOffset, isNullable);
    }
    public override BinaryValue ReadBytesValue(byte[] bufferData, int bufferOffset, int size)
    {
      return base.ReadBytesValue(bufferData, bufferOffset, size);
    }
    public override ObjectRefValue ReadRawValue(byte[] bufferData, int bufferOffset, int size)
    {
      return base.ReadRawValue(bufferData, bufferOffset, size);
    }
    public override OracleTimeStamp ReadTimestamp(byte[] bufferData, int bufferOffset, int size)
    {
      int fieldKind = base.FieldKind;
      if (fieldKind == 187 || fieldKind == 188 || fieldKind == 232)
      {
        return new OracleTimeStamp(MemoryUtils.ReadPointer(bufferData, bufferOffset), DbType, Connection);
      }
      return base.ReadTimestamp(bufferData, bufferOffset, size);
    }
    public override IntervalYearMonthValue ReadIntervalYearMonth(byte[] bufferData, int bufferOffset, int size)
    {
      int fieldKind = base.FieldKind;
      if (fieldKind == 190)
      {
        return new IntervalYearMonthValue(MemoryUtils.ReadPointer(bufferData, bufferOffset), Connection);
      }
      return base.ReadIntervalYearMonth(bufferData, bufferOffset, size);
    }
    public override IntervalDaySecondValue ReadIntervalDaySecond(byte[] bufferData, int bufferOffset, int size)
    {
      int fieldKind = base.FieldKind;
      if (fieldKind == 189)
      {
        return new IntervalDaySecondValue(MemoryUtils.ReadPointer(bufferData, bufferOffset), Connection);
      }
      return base.ReadIntervalDaySecond(bufferData, bufferOffset, size);
    }
    public override LobStream ReadLob(byte[] bufferData, int bufferOffset, bool isNullable, bool notNull)
    {
      int fieldKind = base.FieldKind;
      switch (fieldKind)
      {
        case 112:
        case 113:
        case 114:
        case 115:
          // Non-nullable slots take their presence from the caller's notNull argument; nullable
          // slots read the flag byte before the offset and then clear it, as ReadString does.
          bool hasValue = notNull;
          if (isNullable)
          {
            hasValue = bufferData[bufferOffset - 1] != 0;
            bufferData[bufferOffset - 1] = 0;
          }
          IntPtr locator = MemoryUtils.ReadPointer(bufferData, bufferOffset);
          short charsetId = 0;
          // Kinds 112 and 115 get charset id 1000 when the environment is Unicode or
          // NameUtil.UseUtf16 is set; kinds 113 and 114, and every non-Unicode case, pass 0.
          if ((Connection.Environment.IsUnicode || NameUtil.UseUtf16) && (FieldKind == 112 || FieldKind == 115))
          {
            charsetId = 1000;
          }
          return new LobLocator(Connection, locator, charsetId, CharsetForm, hasValue);
        default:
          return base.ReadLobCore(bufferData, bufferOffset, isNullable, notNull);
      }
    }
    public override NumberValue ReadNumber(byte[] bufferData, int bufferOffset, int size)
    {
      int fieldKind = base.FieldKind;
      switch (fieldKind)
      {
        // Binary float, double and integer kinds arrive big-endian in the buffer and are converted
        // through OCI into a 22-byte number array wrapped by NumberValue; other kinds use the base
        // decoding.
        case 4:
        case 22:
        case 101:
          double num = BigEndianConverter.ToDouble(bufferData, bufferOffset);
          byte[] array = new byte[22];
          // Marshal.SizeOf(typeof(double)) is 8, so OCI reads all eight bytes of num; the float
          // branch passes 4.
          Check(oci.OCINumberFromReal(errorHandle, ref num, Marshal.SizeOf(typeof(double)), array));
          return new NumberValue(array);
        case 21:
        case 100:
          float num2 = BigEndianConverter.ToSingle(bufferData, bufferOffset);
          byte[] array2 = new byte[22];
          Check(oci.OCINumberFromReal(errorHandle, ref num2, Marshal.SizeOf(typeof(float)), array2));
          return new NumberValue(array2);
        case 3:
        case 246:
          int num3 = BigEndianConverter.ToInt32(bufferData, bufferOffset);
          byte[] array3 = new byte[22];
          Check(oci.OCINumberFromInt(errorHandle, ref num3, Marshal.SizeOf(typeof(int)), 2, array3));
          return new NumberValue(array3);
        default:
          return base.ReadNumber(bufferData, bufferOffset, size);
      }
    }
    public override CursorValue ReadCursor(byte[] bufferData, int bufferOffset, int size)
    {
      return base.ReadCursor(bufferData, bufferOffset, size);
    }
    public override IObjectAccessor ReadObjectValue(byte[] bufferData, int bufferOffset, bool isNullable, IObjectAccessor current)
    {
      // Only an OracleDbType.Object reader goes through ReadHandle; the collection, XML and
      // AnyData readers below do the same for their own DbType, casting current to the matching
      // handle class.
      if (DbType == OracleDbType.Object)
      {
        return (IObjectAccessor)ReadHandle(bufferData, bufferOffset, isNullable, (ObjectHandle)current);
      }
      return base.ReadObjectValueCore(bufferData, bufferOffset, isNullable, current);
    }
    public override CollectionValue ReadCollectionValue(byte[] bufferData, int bufferOffset, bool isNullable, CollectionValue current)
    {
      OracleDbType dbType = DbType;
      if (dbType == OracleDbType.Array || dbType == OracleDbType.Table)
      {
        return (CollectionValue)ReadHandle(bufferData, bufferOffset, isNullable, (CollectionHandle)current);
      }
      return base.ReadCollectionValueCore(bufferData, bufferOffset, isNullable, current);
    }
    public override IXmlValue ReadXmlValue(byte[] bufferData, int bufferOffset, bool isNullable, IXmlValue current)
    {
      if (DbType == OracleDbType.Xml)
      {
        return (IXmlValue)ReadHandle(bufferData, bufferOffset, isNullable, (XmlHandle)current);
      }
      return base.ReadXmlValueCore(bufferData, bufferOffset, isNullable, current);
    }
    public override AnyDataValue ReadAnyDataValue(byte[] bufferData, int bufferOffset, bool isNullable, AnyDataValue current)
    {
      if (DbType == OracleDbType.AnyData)
      {
        return (AnyDataValue)ReadHandle(bufferData, bufferOffset, isNullable, (AnyDataHandle)current);
      }
      return base.ReadAnyDataValueCore(bufferData, bufferOffset, isNullable, current);
    }
    public override RefValue ReadRefValue(byte[] bufferData, int bufferOffset, bool isNullable, RefValue current)
    {
      if (DbType == OracleDbType.Ref)
      {
        IntPtr handle = MemoryUtils.ReadPointer(bufferData, bufferOffset);
        // When the slot still holds the same pointer as the current RefHandle, that instance is
        // returned instead of a new wrapper; otherwise the new handle gets !isNullable as its last
        // argument.
        if (current != null && ((RefHandle)current).OciHandle.Handle == handle)
        {
          return current;
        }
        return new RefHandle(handle, ObjectType, Connection, !isNullable);
      }
      return base.ReadRefValueCore(bufferData, bufferOffset, isNullable, current);
    }
    public override void WriteValue(byte[] bufferData, int bufferOffset, object value)
    {
      // Mirrors the read side: pointer-based kinds store a handle, descriptor or pointer pair at
      // bufferOffset, and any kind not listed goes to WriteValueCore.
      int fieldKind = FieldKind;
      switch (fieldKind)
      {
        case 112:
        case 113:
        case 114:
        case 115:
        {
          // A LOB value may be a LobLocator, whose Handle is stored, or anything else that unboxes
          // to IntPtr; null and DBNull clear the slot.
          if (value != null && value != DBNull.Value)
          {
            LobLocator locator = value as LobLocator;
            if (locator != null)
            {
              MemoryUtils.WritePointer(bufferData, bufferOffset, locator.Handle);
              return;
            }
            MemoryUtils.WritePointer(bufferData, bufferOffset, (IntPtr)value);
            return;
          }
          MemoryUtils.ClearPointer(bufferData, bufferOffset);
          return;
        }
        case 116:
        {
          // Kind 116 expects a CharValue and stores its handle; null clears the slot.
          if (value != null)
          {
            CharValue charValue = (CharValue)value;
            MemoryUtils.WritePointer(bufferData, bufferOffset, charValue.Handle);
            return;
          }
          MemoryUtils.ClearPointer(bufferData, bufferOffset);
          return;
        }
        case 189:
        {
          // The server version is checked before any descriptor is allocated, so a server version
          // below 9000000 throws OracleException 3115 and nothing is left to free.
          if (Connection.Environment.ServerVersion < 9000000)
          {
            throw new OracleException(3115, ErrorMessages.GetString("UnsupportedDataType"));
          }
          if (value != null)
          {
            IntervalDaySecondValue interval = (IntervalDaySecondValue)value;
            IntPtr descriptor;
            // The descriptor allocated here is owned by the buffer slot once its pointer is
            // written; FreeDescriptor releases it later using the same type, 62, that it maps for
            // kind 189.
            Check(oci.OCIDescriptorAlloc(environmentHandle, out descriptor, 62, 0u, 0u));
            int zero = 0;
            byte[] number = new byte[22];
            // An OCI number holding zero is built first, and the interval descriptor is
            // initialised from it before its fields are set.
            Check(oci.OCINumberFromInt(errorHandle, ref zero, 4, 0, number));
            Check(oci.OCIIntervalFromNumber(environmentHandle, errorHandle, descriptor, number));
            Check(oci.OCIIntervalSetYearMonth(environmentHandle, errorHandle, interval.Years, interval.Months, descriptor));
            MemoryUtils.WritePointer(bufferData, bufferOffset, descriptor);
            return;
          }
          MemoryUtils.ClearPointer(bufferData, bufferOffset);
          return;
        }
        case 190:
        {
          if (Connection.Environment.ServerVersion < 9000000)
          {
            throw new OracleException(3115, ErrorMessages.GetString("UnsupportedDataType"));
          }
          if (value != null)
          {
            IntervalYearMonthValue interval = (IntervalYearMonthValue)value;
            IntPtr descriptor;
            // Type 63 matches what FreeDescriptor maps for kind 190, so the descriptor allocated
            // here is the one it releases.
            Check(oci.OCIDescriptorAlloc(environmentHandle, out descriptor, 63, 0u, 0u));
            int zero = 0;
            byte[] number = new byte[22];
            Check(oci.OCINumberFromInt(errorHandle, ref zero, 4, 0, number));
            Check(oci.OCIIntervalFromNumber(environmentHandle, errorHandle, descriptor, number));
            Check(oci.OCIIntervalSetDaySecond(environmentHandle, errorHandle, interval.Days, interval.Hours, interval.Minutes, interval.Seconds, interval.Nanoseconds, descriptor));
            MemoryUtils.WritePointer(bufferData, bufferOffset, descriptor);
            return;
          }
          MemoryUtils.ClearPointer(bufferData, bufferOffset);
          return;
        }
        case 187:
        case 188:
        case 232:
        {
          if (Connection.Environment.ServerVersion < 9000000)
          {
            throw new OracleException(3115, ErrorMessages.GetString("UnsupportedDataType"));
          }
          if (value != null)
          {
            OracleTimeStamp timeStamp = (OracleTimeStamp)value;
            // The descriptor type follows the field kind: 187 gives 68, 188 gives 69, 232 gives
            // 70. FreeDescriptor uses the same mapping to release it.
            int descriptorType = 0;
            switch (FieldKind)
            {
              case 187:
                descriptorType = 68;
                break;
              case 188:
                descriptorType = 69;
                break;
              case 232:
                descriptorType = 70;
                break;
            }
            IntPtr descriptor;
            Check(oci.OCIDescriptorAlloc(environmentHandle, out descriptor, descriptorType, 0u, 0u));
            byte[] timeZone = null;
            int timeZoneLength = 0;
            // Only TimeStampTZ values pass a time zone, encoded with the environment's encoding;
            // every other timestamp passes null with length 0.
            if (timeStamp.DbType == OracleDbType.TimeStampTZ)
            {
              timeZone = Connection.Environment.Encoding.GetBytes(timeStamp.TimeZone);
              timeZoneLength = timeZone.Length;
            }
            // Year is passed as a short and the other date parts as bytes, so each component must
            // fit those ranges before the call.
            Check(oci.OCIDateTimeConstruct(environmentHandle, errorHandle, descriptor, (short)timeStamp.Year, (byte)timeStamp.Month, (byte)timeStamp.Day,
              (byte)timeStamp.Hour, (byte)timeStamp.Minute, (byte)timeStamp.Second, (uint)timeStamp.Nanosecond, timeZone, (uint)timeZoneLength));
            MemoryUtils.WritePointer(bufferData, bufferOffset, descriptor);
            return;
          }
          MemoryUtils.ClearPointer(bufferData, bufferOffset);
          return;
        }
        case 58:
        case 108:
        case 122:
        case 247:
        case 248:
        {
          // Object-like kinds use two pointer-sized cells: the instance pointer at bufferOffset
          // and the indicator pointer at bufferOffset + IntPtr.Size, which is the layout
          // ReadHandle reads back. A null value writes a zero instance and
          // ObjectHandleBase.NullIndicator.
          if (value == null || value == DBNull.Value)
          {
            MemoryUtils.WritePointer(bufferData, bufferOffset, IntPtr.Zero);
            MemoryUtils.WritePointer(bufferData, bufferOffset + IntPtr.Size, ObjectHandleBase.NullIndicator);
            return;
          }
          ObjectHandleBase handle = (ObjectHandleBase)value;
          MemoryUtils.WritePointer(bufferData, bufferOffset, handle.InstanceHandle.Handle);
          MemoryUtils.WritePointer(bufferData, bufferOffset + IntPtr.Size, handle.IndicatorHandle.Handle);
          return;
        }
        case 110:
        {
          // Kind 110 uses a single pointer cell; null or DBNull stores IntPtr.Zero.
          if (value == null || value == DBNull.Value)
          {
            MemoryUtils.WritePointer(bufferData, bufferOffset, IntPtr.Zero);
            return;
          }
          RefHandle refHandle = (RefHandle)value;
          MemoryUtils.WritePointer(bufferData, bufferOffset, refHandle.OciHandle.Handle);
          return;
        }
        default:
          base.WriteValueCore(bufferData, bufferOffset, value);
          return;
      }
    }
    public override object ReadTimesTenValue(byte[] bufferData, int bufferOffset, int size)
    {
      // Applies only to TimesTen connections whose field kind is 3; TimesTenType picks the width,
      // so 32002 returns a boxed short from base.ReadInt16. Other type codes fall through to the
      // base method.
      if (Connection.ServerType == OracleServerType.TimesTen && base.FieldKind == 3)
      {
        int timesTenType = TimesTenType;
        switch (timesTenType)
        {
          case 32001:
            return base.ReadByte(bufferData, bufferOffset, size);
          case 32002:
            return base.ReadInt16(bufferData, bufferOffset, size);
          case 32003:
            return base.ReadInt32(bufferData, bufferOffset, size);
          case 32004:
            return base.ReadInt64(bufferData, bufferOffset, size);
        }
      }
      return base.ReadTimesTenValue(bufferData, bufferOffset, size);
    }
    protected override object ReadRawObject(byte[] bufferData, int bufferOffset)
    {
      int fieldKind = base.FieldKind;
      // Kind 95 holds a pointer to an OCI raw value, whose size comes from OCIRawSize and whose
      // bytes are copied into a new managed array.
      if (fieldKind == 95)
      {
        IntPtr value = MemoryUtils.ReadPointer(bufferData, bufferOffset);
        byte[] array = new byte[oci.OCIRawSize(environmentHandle, value)];
        Marshal.Copy(oci.OCIRawPtr(environmentHandle, value), array, 0, array.Length);
        return new BinaryValue(array);
      }
      return base.ReadRawObjectCore(bufferData, bufferOffset);
    }
    private ObjectHandleBase ReadHandle(byte[] bufferData, int bufferOffset, bool isNullable, ObjectHandleBase current)
    {
      // A zero instance pointer yields null before the indicator or flag byte is touched.
      IntPtr handle = MemoryUtils.ReadPointer(bufferData, bufferOffset);
      if (handle == IntPtr.Zero)
      {
        return null;
      }
      // Reusing current when the pointer is unchanged keeps the existing wrapper for repeated
      // reads of the same slot.
      if (current != null && current.Handle == handle)
      {
        return current;
      }
      // The indicator pointer sits in the second pointer-sized cell, matching the layout
      // WriteValue writes.
      IntPtr indicator = MemoryUtils.ReadPointer(bufferData, bufferOffset + IntPtr.Size);
      ObjectHandleBase result = null;
      bool notNull = true;
      // For nullable slots, Array, Object and Table types always get notNull false and the flag
      // byte is not consulted; other types are not-null only when the flag byte before the offset
      // is nonzero. Non-nullable slots stay not-null.
      if (isNullable)
      {
        OracleDbType kind = ObjectType.DbType;
        if (kind == OracleDbType.Array || kind == OracleDbType.Object || kind == OracleDbType.Table)
        {
          notNull = false;
        }
        else if (bufferData[bufferOffset - 1] == 0)
        {
          notNull = false;
        }
      }
      // The wrapper class follows ObjectType.DbType, not the reader's own DbType; any type outside
      // these five returns null.
      switch (ObjectType.DbType)
      {
        case OracleDbType.Array:
          result = new CollectionHandle(new HandleRef(ObjectType, handle), indicator, ObjectType, Connection, false, notNull);
          break;
        case OracleDbType.Object:
          result = new ObjectHandle(new HandleRef(ObjectType, handle), indicator, ObjectType, Connection, false, notNull);
          break;
        case OracleDbType.Table:
          result = new TableHandle(new HandleRef(ObjectType, handle), indicator, ObjectType, Connection, false, notNull);
          break;
        case OracleDbType.Xml:
          result = new XmlHandle(new HandleRef(ObjectType, handle), indicator, Connection, notNull);
          break;
        case OracleDbType.AnyData:
          result = new AnyDataHandle(new HandleRef(ObjectType, handle), indicator, Connection, false, notNull);
          break;
        default:
          return null;
      }
      // The flag byte is cleared only when a value was found present, so a slot read as null keeps
      // its flag byte as it was.
      if (isNullable && notNull && result != null)
      {
        bufferData[bufferOffset - 1] = 0;
      }
      return result;
    }
    private void Check(int result)
    {
      // OCI reports success as 0; any other status is passed to the environment's RaiseError.
      if (result != 0)
      {
        Connection.Environment.RaiseError(result);
      }
    }
    public override string GetTypeName()
    {
      // On TimesTen, known TimesTenType codes map to fixed type names before the field kind is
      // considered.
      if (Connection.ServerType == OracleServerType.TimesTen)
      {
        switch (TimesTenType)
        {
          case 32001:
            return "TT_TINYINT";
          case 32002:
            return "TT_SMALLINT";
          case 32003:
            return "TT_INTEGER";
          case 32004:
            return "TT_BIGINT";
          case 32005:
            return "BINARY";
          case 32006:
            return "VARBINARY";
        }
      }
      // Object, ref and collection kinds report the user-defined type's full name; kind 58,
      // although handled as an object in WriteValue, is not in this list and falls through to the
      // base name.
      switch (FieldKind)
      {
        case 108:
        case 110:
        case 122:
        case 247:
        case 248:
          return ObjectType.GetFullName();
      }
      return base.GetTypeName();
    }
    internal void FreeDescriptor(byte[] bufferData, int bufferOffset)
    {
      // Only the timestamp and interval kinds own descriptors; every other kind returns without
      // reading the slot.
      int descriptorType;
      switch (FieldKind)
      {
        case 187:
          descriptorType = 68;
          break;
        case 188:
          descriptorType = 69;
          break;
        case 232:
          descriptorType = 70;
          break;
        case 190:
          descriptorType = 63;
          break;
        case 189:
          descriptorType = 62;
          break;
        default:
          return;
      }
      IntPtr descriptor = MemoryUtils.ReadPointer(bufferData, bufferOffset);
      // A cleared slot holds IntPtr.Zero and is skipped. Freeing does not zero the pointer, so a
      // second call on the same slot would pass the same descriptor to OCIDescriptorFree again.
      if (descriptor != IntPtr.Zero)
      {
        Check(oci.OCIDescriptorFree(descriptor, descriptorType));
      }
    }
  }
}
