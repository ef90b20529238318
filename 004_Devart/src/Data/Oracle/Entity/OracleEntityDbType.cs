namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// The Oracle type a value of the entity provider is bound or read as (the DatabaseSpecificType
  /// of a TypedExpression). The plain Oracle types keep the numbers of OracleDbType; the others
  /// describe how an EDM type is kept in an Oracle one. OracleTypedDataReader reads 31 as a GUID
  /// stored in RAW and 34 as a Y/N boolean.
  /// </summary>
  internal enum OracleEntityDbType
  {
    Default = 0,
    Blob = 3,
    Boolean = 4,
    Char = 5,
    Clob = 6,
    Cursor = 7,
    Date = 8,
    Double = 9,
    Float = 10,
    IntervalDS = 12,
    IntervalYM = 13,
    Long = 14,
    LongRaw = 15,
    NChar = 16,
    NClob = 17,
    NVarChar = 18,
    Number = 19,
    Raw = 22,
    RowId = 23,
    Table = 24,
    TimeStamp = 25,
    TimeStampLTZ = 26,
    TimeStampTZ = 27,
    VarChar = 28,
    Xml = 29,
    RawGuidAsString = 31,
    NumberAsBoolean = 32,
    YesNoCharAsBoolean = 34,
    // A ref cursor returned by a function.
    FuncRefCursor,
    // A spatial value whose SRID comes from another column.
    DependentSpatialSrid,
    // A spatial value converted by a SQL function on its way to or from the server.
    TransformedSpatial,
    Unknown
  }
}
