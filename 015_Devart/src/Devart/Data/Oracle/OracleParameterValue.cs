using System;

using Devart.Common;


namespace Devart.Data.Oracle
{
  #region ParameterHelper
  internal partial class OracleParameterValue : AnyDataValue, IDisposable
  {
    private byte[] encodedValue;
    private int typeCode;
    private ObjectTypeInfo2 objectType;
    private readonly OracleConnectionCore connection;

    public OracleParameterValue(OracleConnectionCore connection, OracleDbType dbType, object value, OracleConnection oracleConnection)
    {
      this.connection = connection;
      // Encoding also sets objectType for object-like codes; typeCode is 0 for any OracleDbType
      // not listed in ToTypeCode.
      encodedValue = Encode(oracleConnection, dbType, value, out typeCode);
    }

    public OracleParameterValue(OracleConnectionCore connection, int typeCode, ObjectTypeInfo2 objectType, byte[] encodedValue)
    {
      this.connection = connection;
      this.typeCode = typeCode;
      this.objectType = objectType;
      this.encodedValue = encodedValue;
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// isNational is true only for NChar, NVarChar and NClob. Unlisted types give 0, which Encode
    /// passes to the default converter.
    /// </summary>
    private int ToTypeCode(OracleDbType dbType, out bool isNational)
    {
      isNational = false;
      switch (dbType)
      {
        case OracleDbType.Char:
          return 96;
        case OracleDbType.NChar:
          isNational = true;
          return 286;
        case OracleDbType.VarChar:
          return 9;
        case OracleDbType.NVarChar:
          isNational = true;
          return 287;
        case OracleDbType.Number:
          return 2;
        case OracleDbType.Date:
          return 12;
        case OracleDbType.RowId:
          return 104;
        case OracleDbType.Raw:
          return 95;
        case OracleDbType.Blob:
          return 113;
        case OracleDbType.Clob:
          return 112;
        case OracleDbType.NClob:
          isNational = true;
          return 288;
        case OracleDbType.BFile:
          return 114;
        case OracleDbType.Object:
          return 108;
        case OracleDbType.Array:
          return 247;
        case OracleDbType.Table:
          return 248;
        case OracleDbType.Ref:
          return 110;
        case OracleDbType.TimeStamp:
          return 187;
        case OracleDbType.TimeStampTZ:
          return 188;
        case OracleDbType.TimeStampLTZ:
          return 232;
        case OracleDbType.IntervalDS:
          return 190;
        case OracleDbType.IntervalYM:
          return 189;
        case OracleDbType.Integer:
          return 3;
        case OracleDbType.Double:
          return 101;
        case OracleDbType.Float:
          return 100;
        case OracleDbType.Xml:
          return 58;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Several wire codes collapse onto one type (2 and 7 to Number, 1 and 9 to VarChar), so
    /// ToTypeCode(ToDbType(c)) need not return c. Unknown codes fall back to VarChar.
    /// </summary>
    private OracleDbType ToDbType(int code, out bool isNational)
    {
      isNational = false;
      switch (code)
      {
        case 96:
          return OracleDbType.Char;
        case 286:
          isNational = true;
          return OracleDbType.NChar;
        case 2:
        case 7:
          return OracleDbType.Number;
        case 1:
        case 9:
          return OracleDbType.VarChar;
        case 287:
          isNational = true;
          return OracleDbType.NVarChar;
        case 12:
          return OracleDbType.Date;
        case 104:
          return OracleDbType.RowId;
        case 95:
          return OracleDbType.Raw;
        case 112:
          return OracleDbType.Clob;
        case 288:
          isNational = true;
          return OracleDbType.NClob;
        case 113:
          return OracleDbType.Blob;
        case 114:
          return OracleDbType.BFile;
        case 108:
          return OracleDbType.Object;
        case 247:
          return OracleDbType.Array;
        case 248:
          return OracleDbType.Table;
        case 110:
          return OracleDbType.Ref;
        case 187:
          return OracleDbType.TimeStamp;
        case 188:
          return OracleDbType.TimeStampTZ;
        case 232:
          return OracleDbType.TimeStampLTZ;
        case 190:
          return OracleDbType.IntervalDS;
        case 189:
          return OracleDbType.IntervalYM;
        case 3:
        case 28:
          // Code 3 decodes as Int16 even though Integer encodes as 3.
          return OracleDbType.Int16;
        case 29:
          return OracleDbType.Integer;
        case 22:
          return OracleDbType.Double;
        case 4:
        case 21:
          return OracleDbType.Float;
        case 101:
          return OracleDbType.Double;
        case 100:
          return OracleDbType.Float;
        case 58:
          return OracleDbType.Xml;
        default:
          return OracleDbType.VarChar;
      }
    }

    private byte[] Encode(OracleConnection oracleConnection, OracleDbType dbType, object value, out int code)
    {
      bool isNational;
      code = ToTypeCode(dbType, out isNational);
      switch (code)
      {
        case 58:
        case 108:
        case 247:
        case 248:
          // Object, XML and collection values must implement IObjectInstance; their serialized
          // image comes from the resolved type's own serializer.
          ObjectTypeInfo typeName = ((IObjectInstance)value).GetObjectType();
          objectType = (ObjectTypeInfo2)connection.GetOrCreateObject(typeName);
          return objectType.CreateSerializer(oracleConnection).Serialize(value);
        case 1:
        case 9:
        case 96:
        case 286:
        case 287:
          // Scalar paths clear objectType so a later object encoding on the same instance cannot
          // leak a stale type.
          objectType = null;
          return DataValueConverter.ConvertToBytes((object)ToStringValue(value), code, isNational, connection);
        case 95:
          // Raw values are converted to bytes with the connection's encoding before binary
          // conversion.
          return DataValueConverter.ConvertToBytes((object)ToBinaryValue(value, connection.GetConverter().GetEncoding()), code, isNational, connection);
        default:
          objectType = null;
          return DataValueConverter.ConvertToBytes(value, code, isNational, connection);
      }
    }

    private static string ToStringValue(object value)
    {
      if (value is CursorValue)
        return ((CursorValue)value).Value;
      return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>RAW from bytes, a BinaryValue, or text in the session's encoding.</summary>
    private static byte[] ToBinaryValue(object value, System.Text.Encoding encoding)
    {
      if (value is BinaryValue)
        return ((BinaryValue)value).Value;
      if (value is string)
        return encoding.GetBytes((string)value);
      return (byte[])value;
    }

    public bool IsNull
    {
      get { return encodedValue == null; }
    }

    public byte[] EncodedValue
    {
      get { return encodedValue; }
    }

    public int TypeCode
    {
      get { return typeCode; }
    }

    public ObjectTypeInfo2 ValueType
    {
      get { return objectType; }
    }

    public object DecodeValue(OracleConnection oracleConnection, out OracleDbType dbType)
    {
      bool isNational;
      dbType = ToDbType(typeCode, out isNational);
      // A null encoded value decodes as DBNull, but dbType is still reported from the type code.
      if (encodedValue == null)
        return DBNull.Value;

      switch (typeCode)
      {
        case 58:
        case 108:
        case 247:
        case 248:
          return objectType.CreateSerializer(oracleConnection).Deserialize(encodedValue);
        case 4:
        case 22:
        case 101:
          // Floating codes are wrapped in OracleNumber: double for 4, 22 and 101, float for 21 and
          // 100. The cast requires the converter to return exactly that boxed type.
          return new OracleNumber((double)DataValueConverter.ConvertFromBytes(encodedValue, typeCode, isNational, connection));
        case 21:
        case 100:
          return new OracleNumber((float)DataValueConverter.ConvertFromBytes(encodedValue, typeCode, isNational, connection));
        case 1:
        case 9:
        case 96:
        case 286:
        case 287:
          return new CursorValue((string)DataValueConverter.ConvertFromBytes(encodedValue, typeCode, isNational, connection));
        case 95:
          return new BinaryValue((byte[])DataValueConverter.ConvertFromBytes(encodedValue, typeCode, isNational, connection));
        default:
          return DataValueConverter.ConvertFromBytes(encodedValue, typeCode, isNational, connection);
      }
    }

    IConnectionInfo AnyDataValue.GetConnection()
    {
      return connection;
    }
  }
  #endregion
}
