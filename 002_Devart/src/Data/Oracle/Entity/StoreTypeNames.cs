/*
 * Store type names for the provider. Each name is held both as a constant and in
 * PrimitiveStoreTypeNames, and a separate list holds the store types named as unsupported.
 */
using System;
using System.Data.Common;
using System.Data.Metadata.Edm;
using Devart.Common;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Store type names used by the provider.
  /// </summary>
  internal static class StoreTypeNames
  {
    #region Entity Data Model Type Names

    public const string TtTinyIntType = "tt_tinyint";

    public const string TtSmallIntType = "tt_smallint";

    public const string TtIntegerType = "tt_integer";

    public const string TtBigIntType = "tt_bigint";

    public const string TtDecimalType = "tt_decimal";

    public const string TtCharType = "tt_char";

    public const string TtNCharType = "tt_nchar";

    public const string TtVarcharType = "tt_varchar";

    public const string TtNVarcharType = "tt_nvarchar";

    public const string BinaryType = "binary";

    public const string VarbinaryType = "varbinary";

    public const string TtDateType = "tt_date";

    public const string TtTimestampType = "tt_timestamp";

    public const string TimeType = "time";

    /// <summary>
    /// Repeats the fourteen constant values as literals in the same order, so a renamed constant
    /// must be changed here as well.
    /// </summary>
    public static string[] PrimitiveStoreTypeNames = new string[]
    { "tt_tinyint", "tt_smallint", "tt_integer", "tt_bigint", "tt_decimal", "tt_char", "tt_nchar", "tt_varchar", "tt_nvarchar", "binary", "varbinary", "tt_date", "tt_timestamp", "time" };

    /// <summary>
    /// Holds four names whose casing differs from the lowercase primitive names.
    /// </summary>
    public static string[] UnsupportedStoreTypeNames = new string[]
    { "sdo_geometry", "sdo_geography", "INTERVAL YEAR TO MONTH", "XMLTYPE" };

    #endregion

  }
}
