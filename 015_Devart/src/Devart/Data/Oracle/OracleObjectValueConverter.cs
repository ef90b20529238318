/*
 * Converts column and parameter values between a row byte buffer and .NET objects, branching on
 * the code g() returns or on the OracleDbType f() returns and otherwise deferring to the base
 * converter. Some kinds are stored inline in the byte array: the codes 112 to 115, timestamps,
 * intervals and two-byte cursor handles. Strings, serialized objects and UDT bytes are kept out of
 * the byte array in a shared Hashtable keyed by the value's offset. That table must be handed in
 * through a(Hashtable) before any of those kinds are read or written, or EnsureObjectBuffer
 * throws.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using Devart.Common;

namespace Devart.Data.Oracle
{

  internal class OracleObjectValueConverter : OracleValueConverter
  {
    /// <summary>
    /// The encoding passed to the base is Unicode when the connection's converter reports
    /// UseUnicode, and otherwise the session's client encoding.
    /// </summary>
    public OracleObjectValueConverter(OracleConnectionCore connection, int index, int size, Type type, ObjectTypeInfo typeInfo)
      : base(connection, index, size, type, connection.GetConverter().UseUnicode() ? Encoding.Unicode : connection.NetSession.ClientEncoding, typeInfo)
    {
    }

    public override OracleTimeStamp ReadIntervalValue(byte[] data, int offset, int length)
    {
      int typeCode = this.g();
      if (typeCode == 187 || typeCode == 188 || typeCode == 232)
      {
        // A zero leading byte marks a null timestamp; any other leading byte is passed to
        // ReadTimeStamp along with the bytes that follow it.
        if (data[offset] == 0)
          return OracleTimeStamp.Null;
        return DataValueConverter.ReadTimeStamp(data, offset + 1, data[offset], this.f());
      }
      return base.ReadIntervalValue(data, offset, length);
    }

    public override OracleIntervalDS ReadRefValue(byte[] data, int offset, int length)
    {
      int typeCode = this.g();
      if (typeCode == 190)
        return DataValueConverter.ReadIntervalDS(data, offset);
      return base.ReadRefValue(data, offset, length);
    }

    public override OracleIntervalYM ReadObjectValue(byte[] data, int offset, int length)
    {
      try
      {
        int typeCode = this.g();
        if (typeCode == 189)
          return DataValueConverter.ReadIntervalYM(data, offset);
        return base.ReadObjectValue(data, offset, length);
      }
      catch
      {
        // Any failure in the read is reported as a single InvalidOperationException built from the
        // ConvertFailed message.
        throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), q(), typeof(OracleIntervalYM)));
      }
    }

    public override LobStream a(byte[] data, int offset, bool option, bool secondOption)
    {
      try
      {
        switch (g())
        {
          case 112:
          case 113:
          case 114:
          case 115:
            {
              // Layout read here and written by a(byte[], int, object): a big-endian short, a
              // big-endian 16-bit length, then that many bytes. For example, a 3-byte id spans
              // offset+4 to offset+6.
              short connId = BigEndianConverter.ToInt16(data, offset);
              int length = BigEndianConverter.ToInt16(data, offset + 2);
              byte[] transactionID = new byte[length];
              Buffer.BlockCopy(data, offset + 4, transactionID, 0, length);
              // The matching objectBuffer entry is looked up only when a buffer has been set, and
              // null is passed otherwise.
              return new ByteBufferWriter((OracleConnectionCore)j(), connId, transactionID, objectBuffer != null ? (OracleBufferEntry)objectBuffer[offset] : null, i());
            }
          default:
            return base.b(data, offset, option, secondOption);
        }
      }
      catch
      {
        throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), q(), typeof(OracleIntervalYM)));
      }
    }

    public override StringValue ReadNumberValue(byte[] data, int offset, bool option)
    {
      // The handle is stored low byte first, so the bytes 0x02, 0x01 rebuild 0x0102. Two zero
      // bytes give a statement built with only the connection.
      if (data[offset] != 0 || data[offset + 1] != 0)
        return new OracleStatement((OracleConnectionCore)j(), (short)((data[offset + 1] << 8) | data[offset]), 3, RowDescriptor.Kind2);
      return new OracleStatement((OracleConnectionCore)j());
    }

    public override void a(byte[] data, int offset, object value)
    {
      try
      {
        switch (g())
        {
          case 112:
          case 113:
          case 114:
          case 115:
            {
              // Null or DBNull leaves the bytes at offset untouched, for this case and for each
              // inline case below.
              if (value == null || value == DBNull.Value)
                return;
              ByteBufferWriter localXid = (ByteBufferWriter)value;
              // Writes the same four-byte header plus payload that the reader at the top of this
              // class expects.
              Buffer.BlockCopy(BigEndianConverter.a(localXid.v()), 0, data, offset, 2);
              byte[] tt = localXid.t();
              Buffer.BlockCopy(BigEndianConverter.a((short)tt.Length), 0, data, offset + 2, 2);
              Buffer.BlockCopy(localXid.t(), 0, data, offset + 4, tt.Length);
              break;
            }
          case 187:
          case 188:
          case 232:
            {
              if (value == null || value == DBNull.Value)
                return;
              OracleTimeStamp npLob = (OracleTimeStamp)value;
              // The first byte holds what GetTimeStampType returns, and the timestamp body starts
              // one byte later. The read side treats a zero in that first byte as null.
              data[offset] = DataValueConverter.GetTimeStampType(npLob, g());
              DataValueConverter.WriteTimeStamp(data, offset + 1, npLob, g(), ((OracleConnectionCore)j()).NetSession.SizeLimits);
              break;
            }
          case 190:
            {
              if (value == null || value == DBNull.Value)
                return;
              OracleIntervalDS npTimeStamp = (OracleIntervalDS)value;
              DataValueConverter.WriteIntervalDS(data, offset, npTimeStamp);
              break;
            }
          case 189:
            {
              if (value == null || value == DBNull.Value)
                return;
              OracleIntervalYM npTimeStampTZ = (OracleIntervalYM)value;
              DataValueConverter.WriteIntervalYM(data, offset, npTimeStampTZ);
              break;
            }
          case 102:
          case 116:
            {
              if (value == null || value == DBNull.Value)
                return;
              OracleStatement intervalYM = (OracleStatement)value;
              // A zero handle is written as two zero bytes, which the reader turns back into a
              // statement without a handle.
              if (intervalYM.GetCursorHandle() == 0)
              {
                data[offset] = 0;
                data[offset + 1] = 0;
              }
              else
              {
                // Low byte first, then high byte, which matches how ReadNumberValue reassembles
                // it.
                data[offset] = (byte)intervalYM.GetCursorHandle();
                data[offset + 1] = (byte)(intervalYM.GetCursorHandle() >> 8);
              }
              break;
            }
          case 96:
          case 97:
          case 9:
          case 5:
          case 1:
            {
              EnsureObjectBuffer();
              // Only null is cleared here. DBNull falls through to ToString and is stored as an
              // empty string, which the string readers also return.
              if (value == null)
              {
                objectBuffer[offset] = null;
                break;
              }
              string s = value.ToString();
              objectBuffer[offset] = s;
              break;
            }
          case 108:
          case 58:
          case 122:
          case 247:
          case 248:
            {
              EnsureObjectBuffer();
              if ((value == null) || (value is DBNull))
              {
                objectBuffer[offset] = null;
                break;
              }
              // The serializer comes from the object type that GetOrCreateObject returns for l(),
              // and ReadObject builds its deserializer the same way, so the two paths stay
              // symmetric.
              ObjectTypeInfo2 type = (ObjectTypeInfo2)j().GetOrCreateObject(l());
              objectBuffer[offset] = type.CreateSerializer(m()).Serialize(value);
              break;
            }
          case 110:
            {
              EnsureObjectBuffer();
              if ((value == null) || (value is DBNull))
              {
                objectBuffer[offset] = null;
                break;
              }
              // The bytes from c() are what a(byte[], int, bool, RefValue) later wraps back into
              // an OracleUdtValue.
              objectBuffer[offset] = ((OracleUdtValue)value).c();
              break;
            }
          // Codes with no branch here go to the base writer.
          default:
            base.b(data, offset, value);
            break;
        }
      }
      catch
      {
        // Every failure inside the switch, including invalid casts of value, surfaces as this one
        // exception.
        throw new InvalidOperationException(string.Format(ErrorMessages.GetString("ConvertFailed"), typeof(object), q()));
      }
    }

    /// <summary>
    /// The data and length arguments are ignored, because the string lives in objectBuffer. A
    /// missing entry yields an empty string and trailing spaces are trimmed.
    /// </summary>
    protected override string a(byte[] data, int offset, int length, Encoding encoding)
    {
      EnsureObjectBuffer();
      string t = (string)objectBuffer[offset];
      if (t == null)
        return "";
      return t.TrimEnd(' ');
    }

    protected override string ReadTrimmedString(byte[] data, int offset, int length)
    {
      EnsureObjectBuffer();
      string t = (string)objectBuffer[offset];
      if (t == null)
        return "";
      return t.TrimEnd(' ');
    }

    /// <summary>
    /// Unlike the two readers above, this one returns the stored string without trimming.
    /// </summary>
    protected override string ReadString(byte[] data, int offset, int length)
    {
      EnsureObjectBuffer();
      string t = (string)objectBuffer[offset];
      if (t == null)
        return "";
      return t;
    }

    public override char ReadCharValue(byte[] data, int offset, int length)
    {
      // For string DbTypes the value comes from objectBuffer, and an empty or missing string gives
      // the null character. Every other DbType uses the base reader.
      switch (baq)
      {
        case DbType.AnsiString:
        case DbType.String:
        case DbType.StringFixedLength:
        case DbType.AnsiStringFixedLength:
          EnsureObjectBuffer();
          string v = (string)objectBuffer[offset];
          if (v == null || v == "")
            return '\x0';
          return v[0];
        default:
          return base.ReadCharValue(data, offset, length);
      }
    }

    public override byte[] ReadBytesValue(byte[] data, int offset, int length)
    {
      switch (baq)
      {
        case DbType.AnsiString:
        case DbType.String:
        case DbType.AnsiStringFixedLength:
        case DbType.StringFixedLength:
          EnsureObjectBuffer();
          string v = (string)objectBuffer[offset];
          if (v == null || v == "")
            return new byte[0];
          // The stored string is encoded with bar, and an empty or missing entry gives an empty
          // array.
          return bar.GetBytes(v);
        default:
          return base.ReadBytesValue(data, offset, length);
      }
    }

    public override IObjectAccessor a(byte[] data, int offset, bool option, IObjectAccessor previous)
    {
      OracleDbType oracleDbType = f();
      if (oracleDbType == OracleDbType.Object)
        return (IObjectAccessor)ReadObject(data, offset, option);
      return base.b(data, offset, option, previous);
    }

    public override CollectionValue a(byte[] data, int offset, bool option, CollectionValue previous)
    {
      OracleDbType oracleDbType = f();
      if (oracleDbType == OracleDbType.Array || oracleDbType == OracleDbType.Table)
        return (CollectionValue)ReadObject(data, offset, option);
      return base.b(data, offset, option, previous);
    }

    public override IXmlValue a(byte[] data, int offset, bool option, IXmlValue previous)
    {
      OracleDbType oracleDbType = f();
      switch (oracleDbType)
      {
        case OracleDbType.Xml:
          XmlValue value = (XmlValue)ReadObject(data, offset, option);
          if (value == null)
            return null;
          // When previous is set and StringUtil.a returns true for the two value byte arrays, the
          // earlier instance is returned in place of the new one.
          if (previous != null && StringUtil.a(value.GetValueBytes(), ((XmlValue)previous).GetValueBytes()))
            return previous;
          return value;
        default:
          return base.b(data, offset, option, previous);
      }
    }

    public override AnyDataValue a(byte[] data, int offset, bool option, AnyDataValue previous)
    {
      OracleDbType oracleDbType = f();
      if (oracleDbType == OracleDbType.AnyData)
        return (OracleParameterValue)ReadObject(data, offset, option);
      return base.b(data, offset, option, previous);
    }

    /// <summary>
    /// Shared by the object, collection, XML and AnyData readers. Without an l() value, or for any
    /// other OracleDbType, it falls back to f(data, offset, option). Otherwise it deserializes the
    /// byte array kept in objectBuffer at this offset.
    /// </summary>
    private object ReadObject(byte[] data, int offset, bool option)
    {
      if (l() == null)
        return f(data, offset, option);
      OracleDbType oracleDbType = f();
      switch (oracleDbType)
      {
        case OracleDbType.Object:
        case OracleDbType.Array:
        case OracleDbType.Table:
        case OracleDbType.Xml:
        case OracleDbType.AnyData:
          EnsureObjectBuffer();
          byte[] numArray = (byte[])objectBuffer[offset];
          var objectType = ((ObjectTypeInfo2)j().GetOrCreateObject(l())).CreateSerializer(m());
          return objectType.Deserialize(numArray);
        default:
          return f(data, offset, option);
      }
    }

    public override RefValue a(byte[] data, int offset, bool option, RefValue previous)
    {
      int oracleDbType = g();
      // Only code 110 is read from objectBuffer. A missing entry returns null rather than an empty
      // value.
      if (oracleDbType == 110)
      {
        EnsureObjectBuffer();
        byte[] rowidBytes = (byte[])objectBuffer[offset];
        if (rowidBytes == null)
          return null;
        return new OracleUdtValue(rowidBytes, l(), (OracleConnectionCore)j());
      }
      return base.b(data, offset, option, previous);
    }

    /// <summary>
    /// Called by every path that touches objectBuffer, so a missing buffer fails at once instead of
    /// causing a null dereference later.
    /// </summary>
    private void EnsureObjectBuffer()
    {
      if (objectBuffer == null)
        throw new ArgumentNullException("objectBuffer");
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void a(Hashtable buffer)
    {
      // Replaces the offset-keyed table shared by all reads and writes. This must happen before
      // any string, object or UDT conversion.
      objectBuffer = buffer;
    }
  }
}
