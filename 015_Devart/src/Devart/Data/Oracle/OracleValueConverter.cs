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
  }
}
