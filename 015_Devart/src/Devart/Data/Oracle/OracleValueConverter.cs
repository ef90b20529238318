using System;
using System.Collections;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The base of the converters that read and write one Oracle type between the wire and .NET
  /// values (OracleValueReader, OracleObjectValueConverter, ArrayListDataReader).
  /// </summary>
  internal abstract class OracleValueConverter
  {
    private readonly object connection;
    private readonly int typeCode;
    private readonly int charsetForm;
    private readonly Type clrType;
    private readonly Encoding encoding;
    private readonly ObjectTypeInfo typeInfo;

    /// <summary>Values kept beside the buffer (strings, objects), keyed by their buffer offset.</summary>
    protected Hashtable objectBuffer;

    /// <summary>charsetForm 2 is the national character set (NCHAR, NVARCHAR2, NCLOB).</summary>
    protected OracleValueConverter(object connection, int typeCode, int charsetForm, Type clrType, Encoding encoding, ObjectTypeInfo typeInfo)
    {
      this.connection = connection;
      this.typeCode = typeCode;
      this.charsetForm = charsetForm;
      this.clrType = clrType;
      this.encoding = encoding;
      this.typeInfo = typeInfo;
    }

    public object ConnectionInfo
    {
      get { return connection; }
    }

    /// <summary>The Oracle type code of the values.</summary>
    public int FieldKind
    {
      get { return typeCode; }
    }

    public int g()
    {
      return typeCode;
    }

    /// <summary>The provider type of the values, from the type code and the charset form.</summary>
    public OracleDbType f()
    {
      return ToOracleDbType(typeCode, charsetForm, typeInfo);
    }

    internal static OracleDbType ToOracleDbType(int typeCode, int charsetForm, ObjectTypeInfo typeInfo)
    {
      bool national = charsetForm == 2;
      switch (typeCode)
      {
        case 1: case 5: case 9: return national ? OracleDbType.NVarChar : OracleDbType.VarChar;
        case 96: return national ? OracleDbType.NChar : OracleDbType.Char;
        case 112: return national ? OracleDbType.NClob : OracleDbType.Clob;
        case 2: case 3: case 4: case 6: return OracleDbType.Number;
        case 8: return OracleDbType.Long;
        case 12: return OracleDbType.Date;
        case 23: case 95: return OracleDbType.Raw;
        case 24: return OracleDbType.LongRaw;
        case 100: return OracleDbType.Float;
        case 101: return OracleDbType.Double;
        case 102: case 116: return OracleDbType.Cursor;
        case 104: case 208: return OracleDbType.RowId;
        case 58: case 108: return typeInfo != null ? typeInfo.g() : OracleDbType.Object;
        case 110: case 111: return OracleDbType.Ref;
        case 113: return OracleDbType.Blob;
        case 114: return OracleDbType.BFile;
        case 122: case 247: return OracleDbType.Array;
        case 248: return OracleDbType.Table;
        case 180: case 187: return OracleDbType.TimeStamp;
        case 181: case 188: return OracleDbType.TimeStampTZ;
        case 231: case 232: return OracleDbType.TimeStampLTZ;
        case 182: case 189: return OracleDbType.IntervalYM;
        case 183: case 190: return OracleDbType.IntervalDS;
        case 252: return OracleDbType.Boolean;
        default: return OracleDbType.VarChar;
      }
    }

    /// <summary>Hands the converter the side table of the buffer it reads.</summary>
    public virtual void a(Hashtable buffer)
    {
      objectBuffer = buffer;
    }

    /// <summary>The text at offset, trailing blanks dropped; length is the most bytes it holds.</summary>
    public string a4(byte[] data, int offset, int length)
    {
      return ReadTrimmedString(data, offset, length);
    }

    protected virtual string ReadTrimmedString(byte[] data, int offset, int length)
    {
      return encoding.GetString(data, offset, length).TrimEnd(' ', '\0');
    }

    /// <summary>The session the values belong to.</summary>
    protected IConnectionInfo j()
    {
      return connection as IConnectionInfo;
    }

    /// <summary>The charset form: 2 national.</summary>
    public int i()
    {
      return charsetForm;
    }

    /// <summary>The object type of object, collection and REF values, else null.</summary>
    protected ObjectTypeInfo l()
    {
      return typeInfo;
    }

    private OracleConnection owner;

    /// <summary>The application's connection that values made here (LOBs, objects) are bound to; null until one is set.</summary>
    protected OracleConnection m()
    {
      return owner;
    }

    internal void a(OracleConnection connection)
    {
      owner = connection;
    }

    /// <summary>The .NET type the values are read as.</summary>
    protected Type q()
    {
      return clrType;
    }

    /// <summary>The DbType of the values' provider type.</summary>
    protected System.Data.DbType baq
    {
      get { return OracleUtils.OracleDbTypeToDbType(f()); }
    }

    /// <summary>The text encoding of the values.</summary>
    protected Encoding bar
    {
      get { return encoding; }
    }

    /// <summary>The error for a value of this converter's type read or written as another.</summary>
    protected InvalidCastException ConvertError(Type from, Type to)
    {
      return new InvalidCastException(string.Format(ErrorMessages.GetString("ConvertFailed"), from, to));
    }

    /// <summary>A DATE (7 bytes) or TIMESTAMP (11) value at offset as a timestamp.</summary>
    public virtual OracleTimeStamp ReadIntervalValue(byte[] data, int offset, int length)
    {
      if (typeCode == 12 || typeCode == 180)
        return DataValueConverter.ReadTimeStamp(data, offset, typeCode == 12 ? 7 : length, OracleDbType.TimeStamp);
      throw ConvertError(clrType, typeof(OracleTimeStamp));
    }

    public virtual OracleIntervalDS ReadRefValue(byte[] data, int offset, int length)
    {
      throw ConvertError(clrType, typeof(OracleIntervalDS));
    }

    public virtual OracleIntervalYM ReadObjectValue(byte[] data, int offset, int length)
    {
      throw ConvertError(clrType, typeof(OracleIntervalYM));
    }

    public virtual LobStream a(byte[] data, int offset, bool isNullable, bool notNull)
    {
      return b(data, offset, isNullable, notNull);
    }

    protected LobStream b(byte[] data, int offset, bool isNullable, bool notNull)
    {
      throw ConvertError(clrType, typeof(LobStream));
    }

    /// <summary>A REF CURSOR value: the statement on the cursor.</summary>
    public virtual StringValue ReadNumberValue(byte[] data, int offset, bool isNullable)
    {
      throw ConvertError(clrType, typeof(StringValue));
    }

    /// <summary>Puts value in the buffer at offset in this converter's form.</summary>
    public virtual void a(byte[] data, int offset, object value)
    {
      b(data, offset, value);
    }

    /// <summary>
    /// The forms every converter writes: NUMBER as its length byte then Oracle's digits, DATE as
    /// 7 bytes, BINARY_FLOAT/DOUBLE in their wire form. Null writes nothing (the indicator says it).
    /// </summary>
    protected void b(byte[] data, int offset, object value)
    {
      if (value == null || value is DBNull)
        return;
      switch (typeCode)
      {
        case 2:
        case 6:
          data[offset] = (byte)(value is double || value is float
            ? OracleNumber2.a(Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture), data, offset + 1)
            : OracleNumber2.FromDecimal(Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture), data, offset + 1));
          break;
        case 12:
          DataValueConverter.WriteTimeStamp(data, offset, value is OracleTimeStamp ? (OracleTimeStamp)value : new OracleTimeStamp(Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture)), 12, null);
          break;
        case 100:
          DataValueConverter.WriteBinaryFloat(data, offset, Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture));
          break;
        case 101:
          DataValueConverter.WriteBinaryDouble(data, offset, Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture));
          break;
        default:
          throw ConvertError(value.GetType(), clrType);
      }
    }

    /// <summary>The text of length bytes at offset in the given encoding.</summary>
    protected virtual string a(byte[] data, int offset, int length, Encoding encoding)
    {
      return encoding.GetString(data, offset, length);
    }

    /// <summary>The text of length bytes at offset, trailing blanks kept.</summary>
    protected virtual string ReadString(byte[] data, int offset, int length)
    {
      return encoding.GetString(data, offset, length);
    }

    public virtual char ReadCharValue(byte[] data, int offset, int length)
    {
      throw ConvertError(clrType, typeof(char));
    }

    public virtual byte[] ReadBytesValue(byte[] data, int offset, int length)
    {
      byte[] bytes = new byte[length];
      Buffer.BlockCopy(data, offset, bytes, 0, length);
      return bytes;
    }

    public virtual IObjectAccessor a(byte[] data, int offset, bool isNullable, IObjectAccessor previous)
    {
      return b(data, offset, isNullable, previous);
    }

    protected IObjectAccessor b(byte[] data, int offset, bool isNullable, IObjectAccessor previous)
    {
      throw ConvertError(clrType, typeof(IObjectAccessor));
    }

    public virtual CollectionValue a(byte[] data, int offset, bool isNullable, CollectionValue previous)
    {
      return b(data, offset, isNullable, previous);
    }

    protected CollectionValue b(byte[] data, int offset, bool isNullable, CollectionValue previous)
    {
      throw ConvertError(clrType, typeof(CollectionValue));
    }

    public virtual IXmlValue a(byte[] data, int offset, bool isNullable, IXmlValue previous)
    {
      return b(data, offset, isNullable, previous);
    }

    protected IXmlValue b(byte[] data, int offset, bool isNullable, IXmlValue previous)
    {
      throw ConvertError(clrType, typeof(IXmlValue));
    }

    public virtual AnyDataValue a(byte[] data, int offset, bool isNullable, AnyDataValue previous)
    {
      return b(data, offset, isNullable, previous);
    }

    protected AnyDataValue b(byte[] data, int offset, bool isNullable, AnyDataValue previous)
    {
      throw ConvertError(clrType, typeof(AnyDataValue));
    }

    public virtual RefValue a(byte[] data, int offset, bool isNullable, RefValue previous)
    {
      return b(data, offset, isNullable, previous);
    }

    protected RefValue b(byte[] data, int offset, bool isNullable, RefValue previous)
    {
      throw ConvertError(clrType, typeof(RefValue));
    }

    /// <summary>The value kept beside the buffer at offset (objects, strings), null when none.</summary>
    protected object f(byte[] data, int offset, bool isNullable)
    {
      return objectBuffer == null ? null : objectBuffer[offset];
    }
  }
}
