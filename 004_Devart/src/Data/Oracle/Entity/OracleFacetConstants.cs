/*
 * Defines Oracle column length limits and two tables of type names, all as compile-time constants.
 * One table holds lower-case names that include .NET-style entries such as int and guid. The other
 * holds the upper-case Oracle SQL type spellings.
 */
#pragma warning disable 1591  // Missing XML comment for publicly visible type or member
#pragma warning disable 1592  // Badly formed XML in included comments file

namespace Devart.Data.Oracle.Entity
{
  internal static class ColumnLengthLimits
  {
    /// <summary>
    /// Varchar2ExtendedLength is twice Varchar2StandardLength. The two limits line up by name with
    /// OracleMaxStringSize.Standard and OracleMaxStringSize.Extended.
    /// </summary>
    public const int Varchar2StandardLength = 2000;
    public const int Varchar2ExtendedLength = 4000;
    /// <summary>
    /// 16383 is 2^14 − 1 and 32767 is 2^15 − 1, the largest short value, so MaxVarcharLength still
    /// fits in a signed 16-bit field.
    /// </summary>
    public const int LargeRawLength = 16383;
    public const int MaxVarcharLength = 32767;
  }

  /// <summary>
  /// Most entries are the lower-case form of an OracleTypeNames entry, as varchar2 is for VARCHAR2.
  /// Entries such as int, guid, bool and raw guid as string have no upper-case counterpart.
  /// </summary>
  internal static class OracleDataTypeNames
  {
    public const string SByte = "sbyte";
    public const string Byte = "byte";
    public const string Int16 = "int16";
    /// <summary>
    /// The identifier Int32 maps to the text "int", while Int16 and Int64 keep their digits, so
    /// look names up by value, not by identifier pattern.
    /// </summary>
    public const string Int32 = "int";
    public const string Int64 = "int64";
    public const string Double = "double";
    public const string Single = "single";

    public const string Float = "float";
    public const string Real = "real";
    public const string BinaryFloat = "binary_float";
    public const string BinaryDouble = "binary_double";
    public const string Decimal = "decimal";

    public const string Char = "char";
    public const string NChar = "nchar";
    public const string Varchar2 = "varchar2";
    public const string NVarchar2 = "nvarchar2";
    public const string Clob = "clob";
    public const string NClob = "nclob";
    public const string Long = "long";
    public const string XmlType = "xmltype";
    public const string Raw = "raw";
    public const string Blob = "blob";
    public const string LongRaw = "long raw";
    public const string Date = "date";
    public const string Timestamp = "timestamp";
    public const string TimestampWithTimeZone = "timestamp with time zone";
    public const string TimestampWithLocalTimeZone = "timestamp with local time zone";
    public const string DateTimeOffset = "datetimeoffset";
    public const string IntervalDayToSecond = "interval day to second";
    public const string IntervalYearToMonth = "interval year to month";
    public const string RowId = "rowid";
    public const string URowId = "urowid";
    public const string SdoGeometry = "sdo_geometry";
    public const string SdoGeography = "sdo_geography";
    public const string Guid = "guid";
    public const string RawGuidAsString = "raw guid as string";
    public const string Bool = "bool";
    public const string YesNoCharAsBoolean = "yes no char as boolean";
    public const string PlSqlBoolean = "pl/sql boolean";
    public const string Table = "table";
    public const string RefCursor = "ref cursor";
    public const string ReturningRefCursor = "returning ref cursor";
  }

  /// <summary>
  /// Upper-case Oracle SQL type spellings. Multi-word types keep their single spaces, as in
  /// TIMESTAMP WITH TIME ZONE, so the text must match exactly, spacing included.
  /// </summary>
  internal static class OracleTypeNames
  {
    public const string Float = "FLOAT";
    public const string Real = "REAL";
    public const string BinaryFloat = "BINARY_FLOAT";
    public const string BinaryDouble = "BINARY_DOUBLE";
    public const string Char = "CHAR";
    public const string NChar = "NCHAR";
    public const string Varchar2 = "VARCHAR2";
    public const string NVarchar2 = "NVARCHAR2";
    public const string Clob = "CLOB";
    public const string NClob = "NCLOB";
    public const string Long = "LONG";
    public const string XmlType = "XMLTYPE";
    public const string Raw = "RAW";
    public const string Blob = "BLOB";
    public const string LongRaw = "LONG RAW";
    public const string Date = "DATE";
    public const string Timestamp = "TIMESTAMP";
    public const string TimestampWithTimeZone = "TIMESTAMP WITH TIME ZONE";
    public const string TimestampWithLocalTimeZone = "TIMESTAMP WITH LOCAL TIME ZONE";
    public const string IntervalDayToSecond = "INTERVAL DAY TO SECOND";
    public const string IntervalYearToMonth = "INTERVAL YEAR TO MONTH";
    public const string RowId = "ROWID";
    public const string URowId = "UROWID";
    public const string PlSqlBoolean = "PL/SQL BOOLEAN";
  }
}

#pragma warning restore 1591
#pragma warning restore 1592
