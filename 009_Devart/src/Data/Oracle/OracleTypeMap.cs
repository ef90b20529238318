using System.Collections;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The OracleDbType of each fixed Oracle type name, keyed upper-case. Names with variable parts
  /// (TIMESTAMP(6) WITH TIME ZONE, INTERVAL ..., REF ...) are left to the callers' prefix rules.
  /// </summary>
  internal static class OracleTypeMap
  {
    public static readonly Hashtable FromNativeType = CreateFromNativeType();

    private static Hashtable CreateFromNativeType()
    {
      Hashtable map = new Hashtable();
      map["VARCHAR2"] = OracleDbType.VarChar;
      map["VARCHAR"] = OracleDbType.VarChar;
      map["NVARCHAR2"] = OracleDbType.NVarChar;
      map["CHAR"] = OracleDbType.Char;
      map["NCHAR"] = OracleDbType.NChar;
      map["NUMBER"] = OracleDbType.Number;
      map["DECIMAL"] = OracleDbType.Number;
      map["INTEGER"] = OracleDbType.Integer;
      map["INT"] = OracleDbType.Integer;
      map["SMALLINT"] = OracleDbType.Integer;
      map["FLOAT"] = OracleDbType.Number;
      map["BINARY_FLOAT"] = OracleDbType.Float;
      map["BINARY_DOUBLE"] = OracleDbType.Double;
      map["DATE"] = OracleDbType.Date;
      map["TIMESTAMP"] = OracleDbType.TimeStamp;
      map["LONG"] = OracleDbType.Long;
      map["LONG RAW"] = OracleDbType.LongRaw;
      map["RAW"] = OracleDbType.Raw;
      map["BLOB"] = OracleDbType.Blob;
      map["CLOB"] = OracleDbType.Clob;
      map["NCLOB"] = OracleDbType.NClob;
      map["BFILE"] = OracleDbType.BFile;
      map["ROWID"] = OracleDbType.RowId;
      map["UROWID"] = OracleDbType.RowId;
      map["BOOLEAN"] = OracleDbType.Boolean;
      map["PL/SQL BOOLEAN"] = OracleDbType.Boolean;
      map["XMLTYPE"] = OracleDbType.Xml;
      map["ANYDATA"] = OracleDbType.AnyData;
      return map;
    }
  }
}
