namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Oracle store type of a column or parameter. The codes are the ones that
  /// OracleProviderManifest.GetDatabaseSpecificType returns for each store type name and that the
  /// manifest keeps as a type's database-specific type; the ones that stand in OracleDbType have its
  /// values.
  /// </summary>
  internal enum OracleStoreType
  {
    Unknown = -1,
    Default = 0,
    None = Default,
    Bfile = 2,
    Blob = 3,
    Boolean = 4,
    Char = 5,
    Clob = 6,
    RefCursor = 7,
    Date = 8,
    Double = 9,
    Float = 10,
    Integer = 11,
    IntervalDS = 12,
    IntervalYM = 13,
    Long = 14,
    LongRaw = 15,
    NChar = 16,
    NClob = 17,
    NVarChar = 18,
    NVarchar2 = NVarChar,
    Number = 19,
    Raw = 22,
    RowId = 23,
    Table = 24,
    TimeStamp = 25,
    TimeStampLocal = 26,
    TimeStampWithTimeZone = 27,
    VarChar = 28,
    Varchar2 = VarChar,
    XmlType = 29,
    Xml = XmlType,
    /// <summary>raw guid as string</summary>
    Guid = 31,
    /// <summary>returning ref cursor</summary>
    SubRefCursor = 33,
    /// <summary>yes no char as boolean</summary>
    YesNoBoolean = 34,
    TrueFalseBoolean = 35,
    PLS_Integer = 36,
    LongVarChar = 37
  }
}
