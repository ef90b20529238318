/*
 * Gathers Oracle size limits, small enums for spatial mode, privileges and LOB storage, and the
 * CTX_DDL procedure names, all as compile-time constants.
 */
#pragma warning disable 1591  // Missing XML comment for publicly visible type or member
#pragma warning disable 1592  // Badly formed XML in included comments file

namespace Devart.Data.Oracle.Entity
{
  // Oracle limits constants declaration
  internal static class LobSizeLimits
  {
    /// <summary>
    /// LobBufferLarge is exactly twice LobBufferSmall: 8300 = 2 × 4150.
    /// </summary>
    public const int LobBufferSmall = 4150;
    public const int LobBufferLarge = 8300;
    /// <summary>
    /// Both the raw and the long limits are powers of two, 2^21 and 2^22, so the long limit is
    /// twice the raw one.
    /// </summary>
    public const int MaxRawBufferSize = 2097152;
    public const int MaxLongBufferSize = 4194304;
  }

  /// <summary>
  /// None = 0 is what an unset field reads as. Geography is 1 and GeometryMetadata is 2.
  /// </summary>
  internal enum SpatialMode
  {
    None,
    Geography,
    GeometryMetadata
  }

  /// <summary>
  /// The privilege bits 1, 2, 4, 8 and 16 combine with |, and all five together give 31. Test a
  /// single privilege by masking, as (flags &amp; SelectOnViews) != 0.
  /// </summary>
  [System.Flags]
  internal enum PrivilegeFlags
  {
    None = 0,
    SelectAnyTable = 1,
    ExecuteAnyProcedure = 1 << 1,
    SelectOnTables = 1 << 2,
    SelectOnViews = 1 << 3,
    /// <summary>
    /// ExecuteOnProcedures = 16 is the highest bit, so a new flag would take 1 &lt;&lt; 5 = 32.
    /// </summary>
    ExecuteOnProcedures = 1 << 4
  }

  /// <summary>
  /// None = 0 comes before the storage modes Basic, Secure and Compressed, numbered 1 to 3.
  /// </summary>
  internal enum LobStorageMode
  {
    None,
    Basic,
    Secure,
    Compressed
  }

  internal static class CtxDdlProcedureNames
  {
    /// <summary>
    /// Procedure names are stored without the package name. Prefixing CtxDdlPrefix gives the
    /// qualified call, as CTX_DDL. + SYNC_INDEX = CTX_DDL.SYNC_INDEX.
    /// </summary>
    public const string CtxDdlPrefix = "CTX_DDL.";
    public const string AddAttrSection = "ADD_ATTR_SECTION";
    public const string AddFieldSection = "ADD_FIELD_SECTION";
    public const string AddIndex = "ADD_INDEX";
    public const string AddMdata = "ADD_MDATA";
    public const string AddMdataColumn = "ADD_MDATA_COLUMN";
    public const string AddMdataSection = "ADD_MDATA_SECTION";
    public const string AddSdataColumn = "ADD_SDATA_COLUMN";
    public const string AddSdataSection = "ADD_SDATA_SECTION";
    public const string AddSpecialSection = "ADD_SPECIAL_SECTION";
    public const string AddStopclass = "ADD_STOPCLASS";
    public const string AddStopSection = "ADD_STOP_SECTION";
    public const string AddStopTheme = "ADD_STOPTHEME";
    public const string AddStopword = "ADD_STOPWORD";
    public const string AddSubLexer = "ADD_SUB_LEXER";
    public const string AddZoneSection = "ADD_ZONE_SECTION";
    public const string CopyPolicy = "COPY_POLICY";
    public const string CreateIndexSet = "CREATE_INDEX_SET";
    public const string CreatePolicy = "CREATE_POLICY";
    public const string CreatePreference = "CREATE_PREFERENCE";
    public const string CreateSectionGroup = "CREATE_SECTION_GROUP";
    public const string CreateShadowIndex = "CREATE_SHADOW_INDEX";
    public const string CreateStoplist = "CREATE_STOPLIST";
    public const string DropIndexSet = "DROP_INDEX_SET";
    public const string DropPolicy = "DROP_POLICY";
    public const string DropPreference = "DROP_PREFERENCE";
    public const string DropSectionGroup = "DROP_SECTION_GROUP";
    public const string DropShadowIndex = "DROP_SHADOW_INDEX";
    public const string DropStoplist = "DROP_STOPLIST";
    public const string ExchangeShadowIndex = "EXCHANGE_SHADOW_INDEX";
    public const string OptimizeIndex = "OPTIMIZE_INDEX";
    public const string PopulatePending = "POPULATE_PENDING";
    public const string RecreateIndexOnline = "RECREATE_INDEX_ONLINE";
    public const string RemoveIndex = "REMOVE_INDEX";
    public const string RemoveMdata = "REMOVE_MDATA";
    public const string RemoveSection = "REMOVE_SECTION";
    public const string RemoveStopclass = "REMOVE_STOPCLASS";
    public const string RemoveStopTheme = "REMOVE_STOPTHEME";
    public const string RemoveStopword = "REMOVE_STOPWORD";
    public const string RemoveSubLexer = "REMOVE_SUB_LEXER";
    public const string ReplaceIndexMetadata = "REPLACE_INDEX_METADATA";
    public const string SetAttribute = "SET_ATTRIBUTE";
    public const string SyncIndex = "SYNC_INDEX";
    public const string UnsetAttribute = "UNSET_ATTRIBUTE";
    public const string UpdatePolicy = "UPDATE_POLICY";
  }
}

#pragma warning restore 1591
#pragma warning restore 1592
