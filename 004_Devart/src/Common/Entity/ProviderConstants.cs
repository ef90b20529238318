/*
 * Holds the shared vocabulary of the entity provider as compile-time constants. The enums cover
 * command tree kinds, primitive types, LIKE escaping, configuration flags, spatial handling and
 * parameter shapes. The static classes name provider options and aggregate, canonical, spatial and
 * SQL Server functions, plus .NET members. None of these types has behavior, and every value is
 * fixed at compile time and copied into the code that uses it. An identifier can be renamed
 * freely, but editing a string value changes the text that every user of the constant receives.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591  // Missing XML comment for publicly visible type or member
#pragma warning disable 1592  // Badly formed XML in included comments file

/// <summary>
/// Sits outside any namespace, so any namespace in the assembly can reach it as plain ProviderInfo.
/// Being internal, it is not visible to other assemblies.
/// </summary>
internal static class ProviderInfo
{
  /// <summary>
  /// A const string, so its text is copied into each use. It holds a dotted four-part version and
  /// is not parsed here.
  /// </summary>
  public const string Version = "10.0.0.0";
}

namespace Devart.Common.Entity
{
  /// <summary>
  /// Has no explicit values, so the members number from Query = 0 to Function = 4 in declaration
  /// order. Inserting a member in the middle shifts every later number.
  /// </summary>
  internal enum DbCommandTreeKind
  {
    Query,
    Update,
    Insert,
    Delete,
    Function,
  }

  /// <summary>
  /// Public but hidden from editor completion by EditorBrowsable(Never). The attribute affects only
  /// the IDE, and code can still name the type. Its type name matches the text of
  /// ProviderOptionNames.DeleteDatabaseBehaviourName, and its members run from ModelObjectsOnly = 0
  /// to Database = 3.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public enum DeleteDatabaseBehaviour
  {
    ModelObjectsOnly,
    AllSchemaObjects,
    Schema,
    Database
  }

  /// <summary>
  /// Another public enum hidden from the editor, whose type name matches
  /// ProviderOptionNames.InsertNullBehaviourName. InsertNull is 0 and Omit is 3, so a
  /// zero-initialized field of this type reads InsertNull.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public enum InsertNullBehaviour
  {
    InsertNull,
    InsertDefaultOrNull,
    InsertDefaultOrOmit,
    Omit,
  }

  /// <summary>
  /// Implicit numbering gives Default = 0 and Binary = 1, and so on through DateTimeOffset = 15,
  /// Geometry = 16 and Geography = 17. CollectionType is pinned at 1001, well apart from the scalar
  /// kinds.
  /// </summary>
  internal enum PrimitiveTypeKind
  {
    /// <summary>
    /// Default is 0, so a zero-initialized PrimitiveTypeKind field reads as Default rather than as
    /// a real type.
    /// </summary>
    Default,
    Binary,
    Boolean,
    Byte,
    DateTime,
    Decimal,
    Double,
    Guid,
    Single,
    SByte,
    Int16,
    Int32,
    Int64,
    String,
    Time,
    DateTimeOffset,
    Geometry,
    Geography,
    /// <summary>
    /// Because this value is explicit, a member added directly after CollectionType without an
    /// initializer would become 1002, not 18.
    /// </summary>
    CollectionType = 1001,
  }

  /// <summary>
  /// Escaping modes numbered None = 0 to Default = 3. The member named Default is the last value,
  /// not zero, so default(LikeEscapeKind) is None.
  /// </summary>
  internal enum LikeEscapeKind
  {
    None,
    Compact,
    Full,
    Default
  }

  /// <summary>
  /// Each single flag takes its own bit (1, 2, 4), so values combine with |. A test for one flag
  /// should mask, as (value &amp; Cached) != 0, rather than compare with ==.
  /// </summary>
  [Flags]
  internal enum ConfigurationFlags
  {
    None = 0,
    Enabled = 1,
    Cached = 1 << 1,
    /// <summary>
    /// Both is the union Enabled | Cached = 3. It does not include HoldInUse, so Both | HoldInUse =
    /// 7 sets all three bits.
    /// </summary>
    Both = Enabled | Cached,
    /// <summary>
    /// HoldInUse = 4 sits above Both. For example, Enabled | HoldInUse = 5 is enabled and held but
    /// not Cached.
    /// </summary>
    HoldInUse = 1 << 2,
  }

  /// <summary>
  /// Holds option and section names as literal text, and several values differ from their
  /// identifiers. For example, InsertNullBehaviourName holds "InsertNullBehaviour" and SchemaOption
  /// holds "Schema".
  /// </summary>
  internal static class ProviderOptionNames
  {
    internal const string SqlFormatting = "SqlFormatting";
    internal const string ExtraSpaces = "ExtraSpaces";
    internal const string MultilineStatements = "MultilineStatements";
    internal const string Indenting = "Indenting";
    internal const string Indentation = "Identation";
    internal const string ColumnListStacking = "ColumnListStacking";
    /// <summary>
    /// QueryOptions, DmlOptions, BatchUpdates, CodeFirstOptions, Workarounds, DatabaseScript and
    /// SpatialOptions each head a run of the names that follow them. That order only groups the
    /// names and carries no value.
    /// </summary>
    internal const string QueryOptions = "QueryOptions";
    internal const string NoEscapeLike = "NoEscapeLike";
    internal const string CaseInsensitiveLike = "CaseInsensitiveLike";
    internal const string CaseInsensitiveComparison = "CaseInsensitiveComparison";
    internal const string UseCSharpNullComparisonBehavior = "UseCSharpNullComparisonBehavior";
    internal const string DmlOptions = "DmlOptions";
    internal const string EmptyUpdates = "EmptyUpdates";
    internal const string InsertNullBehaviourName = "InsertNullBehaviour";
    internal const string ParametersAsLiterals = "ParametersAsLiterals";
    internal const string ReuseParameters = "ReuseParameters";
    internal const string BatchUpdates = "BatchUpdates";
    /// <summary>
    /// Enabled and BatchSize are plain names with no section prefix, so the same text can appear
    /// under more than one section.
    /// </summary>
    internal const string Enabled = "Enabled";
    internal const string BatchSize = "BatchSize";
    internal const string AsynchronousBatch = "AsynchronousBatch";
    internal const string ConcurrencyCheck = "ConcurrencyCheck";
    internal const string CodeFirstOptions = "CodeFirstOptions";
    internal const string AddTableNameInDefaultIndexName = "AddTableNameInDefaultIndexName";
    internal const string DisableIndexQuoting = "DisableIndexQuoting";
    internal const string RemoveSchemaFromDefaultConstraintName = "RemoveSchemaFromDefaultConstraintName";
    internal const string TruncateLongDefaultNames = "TruncateLongDefaultNames";
    internal const string Workarounds = "Workarounds";
    internal const string IgnoreSchemaName = "IgnoreSchemaName";
    internal const string IgnoreDboSchemaName = "IgnoreDboSchemaName";
    internal const string DisableQuoting = "DisableQuoting";
    internal const string UseInvariantProviderManifestToken = "UseInvariantProviderManifestToken";
    internal const string ProviderManifestToken = "ProviderManifestToken";
    internal const string DatabaseScript = "DatabaseScript";
    /// <summary>
    /// Only the identifiers carry the Option suffix: SchemaOption, TableOption, ColumnOption and
    /// IndexOption hold the bare words Schema, Table, Column and Index.
    /// </summary>
    internal const string SchemaOption = "Schema";
    internal const string DeleteDatabaseBehaviourName = "DeleteDatabaseBehaviour";
    internal const string PrimaryKey = "PrimaryKey";
    internal const string ForeignKey = "ForeignKey";
    internal const string IndexCreation = "IndexCreation";
    internal const string TableOption = "Table";
    internal const string Tablespace = "Tablespace";
    internal const string ColumnOption = "Column";
    internal const string IndexOption = "Index";
    internal const string Add = "Add";
    internal const string Remove = "Remove";
    internal const string Clear = "Clear";
    internal const string SpatialOptions = "SpatialOptions";
    internal const string SpatialServiceType = "SpatialServiceType";
    internal const string GeometryDefaultSrid = "GeometryDefaultSrid";
    internal const string GeographyDefaultSrid = "GeographyDefaultSrid";
    internal const string AlwaysUseGeometryDefaultSrid = "AlwaysUseGeometryDefaultSrid";
    internal const string AlwaysUseGeographyDefaultSrid = "AlwaysUseGeographyDefaultSrid";
    internal const string GeometryDistanceUnit = "GeometryDistanceUnit";
    internal const string GeographyDistanceUnit = "GeographyDistanceUnit";
    internal const string GeometryAreaUnit = "GeometryAreaUnit";
    internal const string GeographyAreaUnit = "GeographyAreaUnit";
    internal const string PrecisionModel = "PrecisionModel";
    /// <summary>
    /// Unlike the other entries, Xmlns is lower case, "xmlns", the attribute name XML uses for
    /// namespace declarations.
    /// </summary>
    internal const string Xmlns = "xmlns";
  }

  /// <summary>
  /// Numbers Unknown = 0 through Identity = 5. Because Unknown is zero, an unset field reads as
  /// Unknown.
  /// </summary>
  internal enum ColumnKind
  {
    Unknown,
    Key,
    Index,
    Nullable,
    Computed,
    Identity
  }

  /// <summary>
  /// Mixes two sets in one enum. The coordinate layouts run from Xy = 1 to Xyzm = 4, and the SRID
  /// transport members continue the count without initializers: ProviderObject = 5,
  /// ExplicitParameter = 6, EmbeddedInText = 7 and NativeExtended = 8. No member is 0, so
  /// default(SpatialHandling) matches no named member.
  /// </summary>
  internal enum SpatialHandling
  {
    Xy = 1,
    Xyz = 2,
    Xym = 3,
    Xyzm = 4,
    // How the SRID of a spatial value travels to and from the provider: inside the provider's own
    // object, as a separate parameter, written into the text, or in the provider's extended form.
    ProviderObject,
    ExplicitParameter,
    EmbeddedInText,
    NativeExtended
  }

  internal static class SpatialConstants
  {
    /// <summary>
    /// Unspecified is 0, the same value default(int) gives. An SRID that was never set therefore
    /// cannot be told apart from one set to Unspecified.
    /// </summary>
    public const int Unspecified = 0;
    /// <summary>
    /// 4326 is the EPSG code for the WGS 84 geographic coordinate system.
    /// </summary>
    public const int Wgs84Srid = 4326;
    /// <summary>
    /// AnySrid is negative, outside the positive range of EPSG codes, so it cannot clash with
    /// Unspecified = 0 or with Wgs84Srid.
    /// </summary>
    public const int AnySrid = -1;
  }

  /// <summary>
  /// Aggregate names in mixed case, each value the same text as its identifier. BigCount is a
  /// separate name beside Count.
  /// </summary>
  internal static class AggregateFunctionNames
  {
    public const string Count = "Count";
    public const string BigCount = "BigCount";
    public const string Sum = "Sum";
    public const string Max = "Max";
    public const string Min = "Min";
    public const string Avg = "Avg";
    public const string StDev = "StDev";
    public const string StDevP = "StDevP";
    public const string Var = "Var";
    public const string VarP = "VarP";
  }

  /// <summary>
  /// Each name is the matching CanonicalFunctionNames entry with Condition appended, so Contains
  /// becomes ContainsCondition.
  /// </summary>
  internal static class SearchConditionNames
  {
    public const string ContainsCondition = "ContainsCondition";
    public const string EndsWithCondition = "EndsWithCondition";
    public const string StartsWithCondition = "StartsWithCondition";
  }

  /// <summary>
  /// Each value is the same text as its identifier, so a name can be found either way. The order is
  /// mostly alphabetical and has no meaning.
  /// </summary>
  internal static class CanonicalFunctionNames
  {
    public const string Abs = "Abs";
    public const string AddDays = "AddDays";
    public const string AddHours = "AddHours";
    public const string AddMilliseconds = "AddMilliseconds";
    public const string AddMicroseconds = "AddMicroseconds";
    public const string AddMinutes = "AddMinutes";
    public const string AddMonths = "AddMonths";
    public const string AddNanoseconds = "AddNanoseconds";
    public const string AddSeconds = "AddSeconds";
    public const string AddYears = "AddYears";
    public const string BitwiseAnd = "BitwiseAnd";
    public const string BitwiseNot = "BitwiseNot";
    public const string BitwiseOr = "BitwiseOr";
    public const string BitwiseXor = "BitwiseXor";
    public const string Ceiling = "Ceiling";
    public const string Concat = "Concat";
    public const string Contains = "Contains";
    public const string CreateDateTime = "CreateDateTime";
    public const string CreateDateTimeOffset = "CreateDateTimeOffset";
    public const string CreateTime = "CreateTime";
    public const string CurrentDateTime = "CurrentDateTime";
    public const string CurrentUtcDateTime = "CurrentUtcDateTime";
    public const string CurrentDateTimeOffset = "CurrentDateTimeOffset";
    public const string Day = "Day";
    public const string DayOfYear = "DayOfYear";
    public const string DiffDays = "DiffDays";
    public const string DiffHours = "DiffHours";
    public const string DiffMicroseconds = "DiffMicroseconds";
    public const string DiffMilliseconds = "DiffMilliseconds";
    public const string DiffMinutes = "DiffMinutes";
    public const string DiffMonths = "DiffMonths";
    public const string DiffNanoseconds = "DiffNanoseconds";
    public const string DiffSeconds = "DiffSeconds";
    public const string DiffYears = "DiffYears";
    public const string EndsWith = "EndsWith";
    public const string StringEquals = "StringEquals";
    public const string Floor = "Floor";
    public const string GetTotalOffsetMinutes = "GetTotalOffsetMinutes";
    public const string Hour = "Hour";
    public const string IndexOf = "IndexOf";
    public const string Left = "Left";
    public const string Length = "Length";
    public const string LTrim = "LTrim";
    public const string Millisecond = "Millisecond";
    public const string Minute = "Minute";
    public const string Month = "Month";
    public const string NewGuid = "NewGuid";
    public const string Power = "Power";
    public const string Replace = "Replace";
    public const string Reverse = "Reverse";
    public const string Round = "Round";
    public const string RTrim = "RTrim";
    public const string Right = "Right";
    public const string Second = "Second";
    public const string Substring = "Substring";
    public const string ToLower = "ToLower";
    public const string ToUpper = "ToUpper";
    public const string Trim = "Trim";
    public const string Truncate = "Truncate";
    public const string TruncateTime = "TruncateTime";
    public const string StartsWith = "StartsWith";
    public const string Year = "Year";
    public const string Edm = "Edm";
  }

  /// <summary>
  /// Geometry and Geography constructors mirror each other. Each family pairs a FromBinary and a
  /// FromText name per shape, and FromGml exists only for the whole-value form.
  /// </summary>
  internal static class SpatialFunctionNames
  {
    public const string AsText = "AsText";
    public const string AsBinary = "AsBinary";
    public const string AsGml = "AsGml";
    public const string GeometryFromBinary = "GeometryFromBinary";
    public const string GeometryFromText = "GeometryFromText";
    public const string GeometryFromGml = "GeometryFromGml";
    public const string GeometryPointFromBinary = "GeometryPointFromBinary";
    public const string GeometryPointFromText = "GeometryPointFromText";
    public const string GeometryLineFromBinary = "GeometryLineFromBinary";
    public const string GeometryLineFromText = "GeometryLineFromText";
    public const string GeometryPolygonFromBinary = "GeometryPolygonFromBinary";
    public const string GeometryPolygonFromText = "GeometryPolygonFromText";
    public const string GeometryMultiPointFromBinary = "GeometryMultiPointFromBinary";
    public const string GeometryMultiPointFromText = "GeometryMultiPointFromText";
    public const string GeometryMultiLineFromBinary = "GeometryMultiLineFromBinary";
    public const string GeometryMultiLineFromText = "GeometryMultiLineFromText";
    public const string GeometryMultiPolygonFromBinary = "GeometryMultiPolygonFromBinary";
    public const string GeometryMultiPolygonFromText = "GeometryMultiPolygonFromText";
    public const string GeometryCollectionFromBinary = "GeometryCollectionFromBinary";
    public const string GeometryCollectionFromText = "GeometryCollectionFromText";
    public const string GeographyFromBinary = "GeographyFromBinary";
    public const string GeographyFromText = "GeographyFromText";
    public const string GeographyFromGml = "GeographyFromGml";
    public const string GeographyPointFromBinary = "GeographyPointFromBinary";
    public const string GeographyPointFromText = "GeographyPointFromText";
    public const string GeographyLineFromBinary = "GeographyLineFromBinary";
    public const string GeographyLineFromText = "GeographyLineFromText";
    public const string GeographyPolygonFromBinary = "GeographyPolygonFromBinary";
    public const string GeographyPolygonFromText = "GeographyPolygonFromText";
    public const string GeographyMultiPointFromBinary = "GeographyMultiPointFromBinary";
    public const string GeographyMultiPointFromText = "GeographyMultiPointFromText";
    public const string GeographyMultiLineFromBinary = "GeographyMultiLineFromBinary";
    public const string GeographyMultiLineFromText = "GeographyMultiLineFromText";
    public const string GeographyMultiPolygonFromBinary = "GeographyMultiPolygonFromBinary";
    public const string GeographyMultiPolygonFromText = "GeographyMultiPolygonFromText";
    public const string GeographyCollectionFromBinary = "GeographyCollectionFromBinary";
    public const string GeographyCollectionFromText = "GeographyCollectionFromText";
    /// <summary>
    /// These accessor and predicate names carry no Geometry or Geography prefix, unlike the
    /// constructor names above.
    /// </summary>
    public const string CoordinateSystemId = "CoordinateSystemId";
    public const string SpatialTypeName = "SpatialTypeName";
    public const string SpatialDimension = "SpatialDimension";
    public const string XCoordinate = "XCoordinate";
    public const string YCoordinate = "YCoordinate";
    public const string Measure = "Measure";
    public const string Elevation = "Elevation";
    public const string Latitude = "Latitude";
    public const string Longitude = "Longitude";
    public const string IsValidGeometry = "IsValidGeometry";
    public const string IsSimpleGeometry = "IsSimpleGeometry";
    public const string IsClosedSpatial = "IsClosedSpatial";
    public const string IsEmptySpatial = "IsEmptySpatial";
    public const string IsRing = "IsRing";
    public const string Area = "Area";
    public const string Distance = "Distance";
    public const string SpatialLength = "SpatialLength";
    public const string SpatialEnvelope = "SpatialEnvelope";
    public const string SpatialElementAt = "SpatialElementAt";
    public const string SpatialElementCount = "SpatialElementCount";
    public const string PointAt = "PointAt";
    public const string PointCount = "PointCount";
    public const string StartPoint = "StartPoint";
    public const string EndPoint = "EndPoint";
    public const string Centroid = "Centroid";
    public const string PointOnSurface = "PointOnSurface";
    public const string SpatialBuffer = "SpatialBuffer";
    public const string SpatialConvexHull = "SpatialConvexHull";
    public const string SpatialBoundary = "SpatialBoundary";
    public const string ExteriorRing = "ExteriorRing";
    public const string InteriorRingCount = "InteriorRingCount";
    public const string InteriorRingAt = "InteriorRingAt";
    public const string SpatialIntersection = "SpatialIntersection";
    public const string SpatialIntersects = "SpatialIntersects";
    public const string SpatialUnion = "SpatialUnion";
    public const string SpatialDifference = "SpatialDifference";
    public const string SpatialSymmetricDifference = "SpatialSymmetricDifference";
    public const string SpatialEquals = "SpatialEquals";
    public const string SpatialDisjoint = "SpatialDisjoint";
    public const string SpatialContains = "SpatialContains";
    public const string SpatialRelate = "SpatialRelate";
    public const string SpatialTouches = "SpatialTouches";
    public const string SpatialCrosses = "SpatialCrosses";
    public const string SpatialOverlaps = "SpatialOverlaps";
    public const string SpatialWithin = "SpatialWithin";
    /// <summary>
    /// AsExtendedText and SpatialFromExtendedText pair up for the extended text form, apart from
    /// AsText and the FromText names.
    /// </summary>
    public const string AsExtendedText = "AsExtendedText";
    public const string SpatialFromExtendedText = "SpatialFromExtendedText";
  }

  /// <summary>
  /// Every constant except SqlServer starts with SqlServerPrefix followed by the upper-case
  /// function name, so SqlServerPrefix + "ACOS" gives SqlServerAcos. SqlServer itself is the prefix
  /// without its underscore.
  /// </summary>
  internal static class SqlServerFunctionNames
  {
    public const string SqlServer = "SqlServer";
    public const string SqlServerPrefix = "SqlServer_";
    public const string SqlServerAcos = "SqlServer_ACOS";
    public const string SqlServerAscii = "SqlServer_ASCII";
    public const string SqlServerAsin = "SqlServer_ASIN";
    public const string SqlServerAtan = "SqlServer_ATAN";
    public const string SqlServerAtn2 = "SqlServer_ATN2";
    public const string SqlServerChar = "SqlServer_CHAR";
    public const string SqlServerCos = "SqlServer_COS";
    public const string SqlServerCurrentUser = "SqlServer_CURRENT_USER";
    public const string SqlServerDataLength = "SqlServer_DATALENGTH";
    public const string SqlServerDatePart = "SqlServer_DATEPART";
    public const string SqlServerExp = "SqlServer_EXP";
    public const string SqlServerRand = "SqlServer_RAND";
    public const string SqlServerSign = "SqlServer_SIGN";
    public const string SqlServerSin = "SqlServer_SIN";
    public const string SqlServerSoundex = "SqlServer_SOUNDEX";
    public const string SqlServerSqrt = "SqlServer_SQRT";
    public const string SqlServerStr = "SqlServer_STR";
    public const string SqlServerTan = "SqlServer_TAN";
  }

  /// <summary>
  /// Names of .NET members, grouped by declaring type in nested classes. Some values are bare
  /// member names and others are dotted Type.Member strings.
  /// </summary>
  internal static class CanonicalMemberNames
  {
    internal static class StringMemberNames
    {
      public const string IsNullOrWhiteSpace = "IsNullOrWhiteSpace";
    }

    /// <summary>
    /// DayOfWeek, Ticks and Today are bare names with no type qualifier.
    /// </summary>
    internal static class DateMemberNames
    {
      public const string DayOfWeek = "DayOfWeek";
      public const string Ticks = "Ticks";
      public const string Today = "Today";
    }

    internal static class MathFunctionNames
    {
      /// <summary>
      /// MathMax and MathMin are qualified as Math.Max and Math.Min, while the rest of this class
      /// are bare names such as Sqrt.
      /// </summary>
      public const string MathMax = "Math.Max";
      public const string MathMin = "Math.Min";
      public const string Sqrt = "Sqrt";
      public const string Log = "Log";
      public const string Log2 = "Log2";
      public const string Log10 = "Log10";
      public const string Sin = "Sin";
      public const string Cos = "Cos";
      public const string Tan = "Tan";
      public const string Asin = "Asin";
      public const string Acos = "Acos";
      public const string Atan = "Atan";
      public const string Atan2 = "Atan2";
      public const string SinH = "SinH";
      public const string CosH = "CosH";
      public const string TanH = "TanH";
    }

    /// <summary>
    /// IPAddress.Parse and PhysicalAddress.Parse keep the declaring type in the value, as do all
    /// the Dictionary entries below.
    /// </summary>
    internal static class IPAddressMemberNames
    {
      public const string IPAddressParse = "IPAddress.Parse";
    }

    internal static class PhysicalAddressMemberNames
    {
      public const string PhysicalAddressParse = "PhysicalAddress.Parse";
    }

    /// <summary>
    /// Each value is "Dictionary." followed by a member name. Names such as AddRange, GetItem and
    /// IsEmpty belong to this vocabulary and are not methods of the .NET Dictionary class.
    /// </summary>
    internal static class DictionaryMemberNames
    {
      public const string DictionaryAddRange = "Dictionary.AddRange";
      public const string DictionaryContains = "Dictionary.Contains";
      public const string DictionaryContainsKey = "Dictionary.ContainsKey";
      public const string DictionaryCount = "Dictionary.Count";
      public const string DictionaryGetItem = "Dictionary.GetItem";
      public const string DictionaryIsEmpty = "Dictionary.IsEmpty";
    }
  }

  /// <summary>
  /// Numbered Leaf = 0 to Call = 3 in declaration order, so Leaf is the value an unset field holds.
  /// </summary>
  internal enum ParameterMode
  {
    Leaf,
    Unary,
    Binary,
    Call
  }

  /// <summary>
  /// None = 0 is the unset value. StartsWith, Contains and EndsWith take 1 to 3 and share their
  /// text with the CanonicalFunctionNames entries of the same names.
  /// </summary>
  internal enum LikeType
  {
    None,
    StartsWith,
    Contains,
    EndsWith
  }

#pragma warning restore 1591
#pragma warning restore 1592
}
