/*
 * Holds the shared names, enum values and small descriptor classes that the entity query and
 * schema code refers to instead of writing string literals and numbers inline. Most types are
 * static classes of string constants or enums whose members are matched by exact value, so
 * changing a constant's text changes every lookup that uses it. Several interfaces describe
 * function calls, named references, SQL nodes and command value setters, and most of them expose
 * each value through a paired get and set method. The descriptor classes near the end get a fixed
 * ActionKind from their protected constructors and pass themselves to a SchemaVisitor from
 * Execute. Their static Create methods carry an Obsolete attribute, so each direct call draws a
 * compiler warning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.Common.Entity;

/// <summary>
/// Sits in the global namespace, outside the namespaces declared below; being const, the string is
/// fixed into each caller at the time that caller is compiled.
/// </summary>
internal static class VersionInfo
{
	public const string Version = "10.0.0.0";
}
namespace Devart.Common.Entity
{
/// <summary>
/// EditorBrowsable(Never) hides this public enum from editor completion lists, but code can still
/// use it. Members count up from 0, so Schema is 2 and Database is 3; the configuration enum of the
/// same name further down stops at Schema, so Database has no counterpart there.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public enum DeleteDatabaseBehaviour
{
	ModelObjectsOnly,
	AllSchemaObjects,
	Schema,
	Database
}
/// <summary>
/// Same members in the same order as the configuration InsertNullBehaviour further down, so the two
/// agree value for value, InsertNull 0 through Omit 3.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public enum InsertNullBehaviour
{
	InsertNull,
	InsertDefaultOrNull,
	InsertDefaultOrOmit,
	Omit
}
/// <summary>
/// Each name is the matching StringFunctionKind member name followed by "Condition", e.g.
/// StartsWith gives "StartsWithCondition".
/// </summary>
internal static class LikeConditionNames
{
	public const string ContainsConditionName = "ContainsCondition";
	public const string EndsWithConditionName = "EndsWithCondition";
	public const string StartsWithConditionName = "StartsWithCondition";
}
/// <summary>
/// A function call node: on top of the name and argument list from NamedFunctionBase, it carries a
/// qualifier, a read-only qualified name and four flags, each read by an Is method and written by
/// the matching Set method.
/// </summary>
internal interface NamedFunctionCall : NamedFunctionBase
{
	[System.Runtime.CompilerServices.SpecialName]
	string GetQualifier();

	[System.Runtime.CompilerServices.SpecialName]
	void SetQualifier(string value);

	/// <summary>
	/// Only a getter is declared, so the qualified name cannot be set through this interface.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	string GetQualifiedName();

	[System.Runtime.CompilerServices.SpecialName]
	bool IsBuiltIn();

	[System.Runtime.CompilerServices.SpecialName]
	void SetBuiltIn(bool value);

	[System.Runtime.CompilerServices.SpecialName]
	bool IsNiladic();

	[System.Runtime.CompilerServices.SpecialName]
	void SetNiladic(bool value);

	[System.Runtime.CompilerServices.SpecialName]
	bool IsAggregate();

	[System.Runtime.CompilerServices.SpecialName]
	void SetAggregate(bool value);

	[System.Runtime.CompilerServices.SpecialName]
	bool IsDistinct();

	[System.Runtime.CompilerServices.SpecialName]
	void SetDistinct(bool value);
}
internal enum LikeOperatorKind
{
	/// <summary>
	/// Values run 0, 1, 2, so default(LikeOperatorKind) is Disabled; Default and Like reuse 0 and
	/// 1, so a switch cannot list Default beside Disabled or Like beside Enabled, because those
	/// would be duplicate case labels.
	/// </summary>
	Disabled,
	Enabled,
	Shared,
	/// <summary>
	/// The names the LIKE node and the translator use: a plain LIKE, and a LIKE a function call
	/// stands for.
	/// </summary>
	Default = Disabled,
	Like = Enabled
}
/// <summary>
/// Extends IValueSetter, so an implementer must also supply Apply and Reset; Create takes a
/// connection and returns another IValueSetter, which is applied to an EntityCommand in its turn.
/// </summary>
internal interface IConnectionFactory : IValueSetter
{
	IValueSetter Create(DbConnectionBase connection);
}
internal static class SqlOptionNames
{
	internal const string SqlFormatting = "SqlFormatting";
	internal const string ExtraSpaces = "ExtraSpaces";
	internal const string MultilineStatements = "MultilineStatements";
	internal const string Indenting = "Indenting";
	internal const string Identation = "Identation";
	internal const string ColumnListStacking = "ColumnListStacking";
	internal const string QueryOptions = "QueryOptions";
	internal const string NoEscapeLike = "NoEscapeLike";
	internal const string CaseInsensitiveLike = "CaseInsensitiveLike";
	internal const string CaseInsensitiveComparison = "CaseInsensitiveComparison";
	internal const string UseCSharpNullComparisonBehavior = "UseCSharpNullComparisonBehavior";
	internal const string DmlOptions = "DmlOptions";
	internal const string EmptyUpdates = "EmptyUpdates";
	/// <summary>
	/// Same text as the enum type names InsertNullBehaviour and DeleteDatabaseBehaviour declared in
	/// this file.
	/// </summary>
	internal const string InsertNullBehaviour = "InsertNullBehaviour";
	internal const string ParametersAsLiterals = "ParametersAsLiterals";
	internal const string ReuseParameters = "ReuseParameters";
	internal const string BatchUpdates = "BatchUpdates";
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
	internal const string Schema = "Schema";
	internal const string DeleteDatabaseBehaviour = "DeleteDatabaseBehaviour";
	internal const string PrimaryKey = "PrimaryKey";
	internal const string ForeignKey = "ForeignKey";
	internal const string IndexCreation = "IndexCreation";
	internal const string Table = "Table";
	internal const string Tablespace = "Tablespace";
	internal const string Column = "Column";
	internal const string Index = "Index";
	internal const string Add = "Add";
	internal const string Remove = "Remove";
	internal const string Clear = "Clear";
	/// <summary>
	/// Lower case, unlike the other names here, because xmlns is the XML attribute that declares a
	/// namespace and XML names are case-sensitive.
	/// </summary>
	internal const string Xmlns = "xmlns";
}
/// <summary>
/// In is 0, so an unset ParameterMode field reads as In.
/// </summary>
internal enum ParameterMode
{
	In,
	Out,
	InOut,
	ReturnValue
}
/// <summary>
/// Members are numbered 0 to 3 in order, so Both (3) equals Primary | Secondary (1 | 2) and
/// HasFlag(Both) is true only when both bits are set; None is 0, and HasFlag(None) is true for
/// every value.
/// </summary>
[Flags]
internal enum OptionFlags
{
	None,
	Primary,
	Secondary,
	Both,
	/// <summary>
	/// The names QueryOptimizations and the query translator give Primary.
	/// </summary>
	SubQueryElimination = Primary,
	SimplifyDistinctProjection = Primary,
	Default = Primary
}
/// <summary>
/// Apply works on a command passed in each time, while Reset takes no argument, so whatever Reset
/// clears is state held by the implementer itself.
/// </summary>
internal interface IValueSetter
{
	void Apply(EntityCommand command);

	void Reset();
}
/// <summary>
/// Contains is 0, so an unset value reads as Contains, not None; a test for "no string function"
/// must compare with None explicitly.
/// </summary>
internal enum StringFunctionKind
{
	Contains,
	StartsWith,
	EndsWith,
	Like,
	/// <summary>
	/// Not a string-matching function.
	/// </summary>
	None
}
/// <summary>
/// None is 0 and is the default; NoResult is 5, and Delete and Deferred both share it, so the value
/// alone cannot tell a delete from a deferred command.
/// </summary>
internal enum ReturnMode
{
	None,
	RowCount,
	RowIdentity,
	OutputParameters,
	ResultSet,
	NoResult,
	/// <summary>
	/// The names the command builders give the kinds above: a query reads a result set, a function
	/// call its output parameters, a delete returns nothing (the command batch holds deletes back
	/// as Deferred to merge them).
	/// </summary>
	Query = ResultSet,
	Function = OutputParameters,
	Delete = NoResult,
	Deferred = NoResult
}
/// <summary>
/// Restrict is 0 and Unspecified is 5, so an unset DeleteRule reads as Restrict rather than
/// Unspecified.
/// </summary>
internal enum DeleteRule
{
	Restrict,
	NoAction,
	Cascade,
	SetNull,
	SetDefault,
	Unspecified
}
/// <summary>
/// Base of NamedFunctionCall and IEntityOptionsExtended, and itself extends ColumnMapping; the
/// argument list has only a getter, so this interface changes arguments only through the
/// List&lt;DbExpression2&gt; that Arguments returns.
/// </summary>
internal interface NamedFunctionBase : ColumnMapping
{
	[System.Runtime.CompilerServices.SpecialName]
	string GetName();

	[System.Runtime.CompilerServices.SpecialName]
	void SetName(string value);

	[System.Runtime.CompilerServices.SpecialName]
	List<DbExpression2> Arguments();
}
/// <summary>
/// Each constant's text equals its field name, e.g. AggregateNames.StDevP is "StDevP".
/// </summary>
internal static class AggregateNames
{
	public const string Sum = "Sum";
	public const string Min = "Min";
	public const string Max = "Max";
	public const string Avg = "Avg";
	public const string Count = "Count";
	public const string BigCount = "BigCount";
	public const string StDev = "StDev";
	public const string StDevP = "StDevP";
	public const string Var = "Var";
	public const string VarP = "VarP";
}
/// <summary>
/// EdmNamespace holds the namespace name, and every other constant's text equals its field name,
/// e.g. AddNanoseconds is "AddNanoseconds".
/// </summary>
internal static class FunctionNames
{
	public const string EdmNamespace = "Edm";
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
}
/// <summary>
/// Renders the node as SQL through the indented writer, using the metadata context the caller
/// passes on each call.
/// </summary>
internal interface ISqlNode
{
	void WriteTo(IndentedSqlWriter writer, IMetadataContext context);
}
/// <summary>
/// Method names grouped by the type they come from; some carry a type prefix (Math.Max,
/// Dictionary.AddRange, IPAddress.Parse) and others are bare (Sqrt, DayOfWeek), so a lookup must
/// use the exact string stored here.
/// </summary>
internal static class ProviderMethodNames
{
	/// <summary>
	/// Max and Min include "Math." but the trigonometric and logarithm names do not, so a bare
	/// "Max" matches neither constant.
	/// </summary>
	internal static class MathMethods
	{
		public const string Max = "Math.Max";
		public const string Min = "Math.Min";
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

	internal static class DateMethods
	{
		public const string DayOfWeek = "DayOfWeek";
		public const string Ticks = "Ticks";
		public const string Today = "Today";
	}

	internal static class NetworkMethods
	{
		public const string IPAddressParse = "IPAddress.Parse";
	}

	/// <summary>
	/// Every name is "Dictionary." plus the member, Contains and Count included, e.g.
	/// "Dictionary.ContainsKey".
	/// </summary>
	internal static class CollectionMethods
	{
		public const string AddRange = "Dictionary.AddRange";
		public const string Contains = "Dictionary.Contains";
		public const string ContainsKey = "Dictionary.ContainsKey";
		public const string Count = "Dictionary.Count";
		public const string GetItem = "Dictionary.GetItem";
		public const string IsEmpty = "Dictionary.IsEmpty";
	}

	internal static class PhysicalAddressMethods
	{
		public const string Parse = "PhysicalAddress.Parse";
	}

	internal static class StringMethods
	{
		public const string IsNullOrWhiteSpace = "IsNullOrWhiteSpace";
	}
}
/// <summary>
/// Namespace is the bare word and Prefix adds an underscore; each function constant is Prefix
/// followed by the upper-case SQL name, so Prefix + "ACOS" equals Acos, and removing the 10
/// characters of Prefix from CurrentUser leaves "CURRENT_USER".
/// </summary>
internal static class SqlServerFunctionNames
{
	public const string Namespace = "SqlServer";
	public const string Prefix = "SqlServer_";
	public const string Acos = "SqlServer_ACOS";
	public const string Ascii = "SqlServer_ASCII";
	public const string Asin = "SqlServer_ASIN";
	public const string Atan = "SqlServer_ATAN";
	public const string Atn2 = "SqlServer_ATN2";
	public const string Char = "SqlServer_CHAR";
	public const string Cos = "SqlServer_COS";
	public const string CurrentUser = "SqlServer_CURRENT_USER";
	public const string DataLength = "SqlServer_DATALENGTH";
	public const string DatePart = "SqlServer_DATEPART";
	public const string Exp = "SqlServer_EXP";
	public const string Rand = "SqlServer_RAND";
	public const string Sign = "SqlServer_SIGN";
	public const string Sin = "SqlServer_SIN";
	public const string Soundex = "SqlServer_SOUNDEX";
	public const string Sqrt = "SqlServer_SQRT";
	public const string Str = "SqlServer_STR";
	public const string Tan = "SqlServer_TAN";
}
/// <summary>
/// Adds a schema, a store function name, a built-in flag and command text to NamedFunctionBase;
/// IsBuiltIn and SetBuiltIn have the same signatures as in NamedFunctionCall, so a class that
/// implements both interfaces meets both with one public pair of methods.
/// </summary>
internal interface IEntityOptionsExtended : NamedFunctionBase
{
	[System.Runtime.CompilerServices.SpecialName]
	string GetSchemaName();

	[System.Runtime.CompilerServices.SpecialName]
	void SetSchemaName(string value);

	[System.Runtime.CompilerServices.SpecialName]
	string GetStoreFunctionName();

	[System.Runtime.CompilerServices.SpecialName]
	void SetStoreFunctionName(string value);

	[System.Runtime.CompilerServices.SpecialName]
	bool IsBuiltIn();

	[System.Runtime.CompilerServices.SpecialName]
	void SetBuiltIn(bool value);

	[System.Runtime.CompilerServices.SpecialName]
	string GetCommandText();

	[System.Runtime.CompilerServices.SpecialName]
	void SetCommandText(string value);
}
/// <summary>
/// Three independent names, each with a getter and a setter; IndexDescriptor below maps them onto
/// its FirstName, SecondName and ThirdName.
/// </summary>
internal interface INamedReference
{
	[System.Runtime.CompilerServices.SpecialName]
	string GetName();

	[System.Runtime.CompilerServices.SpecialName]
	void SetName(string value);

	[System.Runtime.CompilerServices.SpecialName]
	string GetSchemaName();

	[System.Runtime.CompilerServices.SpecialName]
	void SetSchemaName(string value);

	[System.Runtime.CompilerServices.SpecialName]
	string GetObjectName();

	[System.Runtime.CompilerServices.SpecialName]
	void SetObjectName(string value);
}
}
namespace Devart.Data.Oracle.Entity
{
/// <summary>
/// Unknown is 0, so an unset OracleKind reads as Unknown.
/// </summary>
internal enum OracleKind
{
	Unknown,
	Oracle,
	TimesTen,
	Other
}
/// <summary>
/// The four release names begin with "Ora" but OraPrefix is "ORA", so a prefix test using OraPrefix
/// matches them only when case is ignored.
/// </summary>
internal static class OracleVersions
{
	internal const string Oracle = "Oracle";
	internal const string TimesTen = "TimesTen";
	internal const string OraPrefix = "ORA";
	internal const string Ora92 = "Ora92";
	internal const string Ora10g = "Ora10g";
	internal const string Ora10gR2 = "Ora10gR2";
	internal const string Ora11g = "Ora11g";
}
internal enum OracleLockMode
{
	Default,
	RowShare,
	Share,
	Exclusive
}
/// <summary>
/// Each member is a single bit, so a set of privileges is their OR, e.g. Select | Execute is 1 | 16
/// = 17, and a test reads (flags &amp; Execute) != 0; None is 0 and marks an empty set.
/// </summary>
[Flags]
internal enum PrivilegeFlags
{
	None = 0,
	Select = 1,
	Insert = 2,
	Update = 4,
	Delete = 8,
	Execute = 16,
	// Held by the model wizard's user: the ANY system privileges, and grants on some tables, views, procedures.
	SelectAnyTable = 32,
	ExecuteAnyProcedure = 64,
	SelectTable = 128,
	SelectView = 256,
	ExecuteProcedure = 512
}
/// <summary>
/// Each typed variant is "JSON_VALUE_AS_" followed by an upper-case type name, e.g.
/// JSON_VALUE_AS_INT32, while IsJson does not follow that pattern.
/// </summary>
internal static class JsonFunctionNames
{
	public const string IsJson = "IS_JSON";
	public const string JsonValue = "JSON_VALUE";
	public const string JsonValueAsByte = "JSON_VALUE_AS_BYTE";
	public const string JsonValueAsSByte = "JSON_VALUE_AS_SBYTE";
	public const string JsonValueAsInt16 = "JSON_VALUE_AS_INT16";
	public const string JsonValueAsInt32 = "JSON_VALUE_AS_INT32";
	public const string JsonValueAsInt64 = "JSON_VALUE_AS_INT64";
	public const string JsonValueAsSingle = "JSON_VALUE_AS_SINGLE";
	public const string JsonValueAsDouble = "JSON_VALUE_AS_DOUBLE";
	public const string JsonValueAsDecimal = "JSON_VALUE_AS_DECIMAL";
	public const string JsonValueAsDateTime = "JSON_VALUE_AS_DATETIME";
}
/// <summary>
/// Upper-case Oracle type names; lower-casing any of them gives a value that also appears in
/// OracleTypeKeywords, e.g. "LONG RAW" becomes "long raw".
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
/// <summary>
/// Each byte limit is exactly twice its character limit: 8300 = 2 × 4150 and 4194304 = 2 × 2097152.
/// </summary>
internal static class OracleLengthLimits
{
	public const int CharacterLimit = 4150;
	public const int ByteLimit = 8300;
	public const int LargeCharacterLimit = 2097152;
	public const int LargeByteLimit = 4194304;
}
/// <summary>
/// Standard and extended maximum lengths; each NVarchar2 figure is half the Varchar2 one in integer
/// division, 4000 / 2 = 2000 and 32767 / 2 = 16383.
/// </summary>
internal static class OracleSizeLimits
{
	public const int MaxNVarchar2Length = 2000;
	public const int MaxVarchar2Length = 4000;
	public const int MaxExtendedNVarchar2Length = 16383;
	public const int MaxExtendedVarchar2Length = 32767;
}
/// <summary>
/// Lower-case keywords, some with spaces; besides a lower-case form of every OracleTypeNames value,
/// they include .NET-style names (int16, guid, bool), spatial types, phrases such as "raw guid as
/// string" and cursor forms, and none of these extras has an OracleTypeNames counterpart.
/// </summary>
internal static class OracleTypeKeywords
{
	public const string SByte = "sbyte";
	public const string Byte = "byte";
	public const string Int16 = "int16";
	public const string Int = "int";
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
}
namespace Devart.Data.Oracle.Entity.Configuration
{
/// <summary>
/// Same member names as the Common DeleteDatabaseBehaviour but without Database; values 0 to 2
/// match that enum member for member.
/// </summary>
public enum DeleteDatabaseBehaviour
{
	ModelObjectsOnly,
	AllSchemaObjects,
	Schema
}
public enum InsertNullBehaviour
{
	InsertNull,
	InsertDefaultOrNull,
	InsertDefaultOrOmit,
	Omit
}
/// <summary>
/// Default is 0, so an unset value reads as Default; None is 5, not the zero value.
/// </summary>
public enum NumericIdentityBehavior
{
	Default = 0,
	GeneratedAlwaysAsIdentity = 1,
	GeneratedByDefaultAsIdentity = 2,
	GeneratedByDefaultOnNullAsIdentity = 3,
	/// <summary>
	/// ImplicitSequence reuses 3, the value of GeneratedByDefaultOnNullAsIdentity, so setting
	/// either name stores the same number and a switch cannot list both as separate cases.
	/// </summary>
	[Obsolete("Use GeneratedAlwaysAsIdentity or GeneratedByDefaultAsIdentity or GeneratedByDefaultOnNullAsIdentity.")]
	ImplicitSequence = 3,
	ExplicitTriggerAndSequence = 4,
	None = 5
}
/// <summary>
/// Numbered from 1 with no zero member, so default(OracleMaxStringSize) is 0, which names neither
/// Standard nor Extended.
/// </summary>
public enum OracleMaxStringSize
{
	Standard = 1,
	Extended = 2
}
public enum OrderByNullBehavior
{
	Default,
	NullsFirst,
	NullsLast
}
/// <summary>
/// Default and SubQueryElimination are both 1, so they are the same value at run time; None is 0.
/// </summary>
[Flags]
[EditorBrowsable(EditorBrowsableState.Never)]
public enum QueryOptimizations
{
	None = 0,
	SubQueryElimination = 1,
	Default = 1
}
/// <summary>
/// NotZero is 0 and One is 1, so an unset value reads as NotZero.
/// </summary>
public enum TrueValueNumber
{
	NotZero,
	One
}
/// <summary>
/// SectionName holds the section name; every other constant's text equals its field name, e.g.
/// MaxStringSize is "MaxStringSize".
/// </summary>
internal static class ConfigurationNames
{
	internal const string SectionName = "Devart.Data.Oracle.Entity";
	internal const string UseReturningClause = "UseReturningClause";
	internal const string UseNonUnicodeStrings = "UseNonUnicodeStrings";
	internal const string UseNonLobStrings = "UseNonLobStrings";
	internal const string UseDateTimeAsDate = "UseDateTimeAsDate";
	internal const string ColumnTypeCasingConventionCompatibility = "ColumnTypeCasingConventionCompatibility";
	internal const string AdvancedMetadataQuery = "AdvancedMetadataQuery";
	internal const string TrueValueNumber = "TrueValueNumber";
	internal const string OrderByNullBehavior = "OrderByNullBehavior";
	internal const string DefaultTablespace = "DefaultTablespace";
	internal const string TemporaryTablespace = "TemporaryTablespace";
	internal const string Profile = "Profile";
	internal const string Grants = "Grants";
	internal const string Grant = "Grant";
	internal const string IndexTablespace = "IndexTablespace";
	internal const string NumericIdentityBehavior = "NumericIdentityBehavior";
	internal const string MaxStringSize = "MaxStringSize";
}
}
namespace Devart.Common.Entity
{
/// <summary>
/// An index known by up to three names plus a name list and an enabled flag; the protected
/// constructor fixes ActionKind.Index, so outside the class hierarchy an instance comes only from
/// Create.
/// </summary>
internal class IndexDescriptor : NamedObject, INamedReference
{
	/// <summary>
	/// False until SetEnabled is called.
	/// </summary>
	private bool isEnabled;
	/// <summary>
	/// Null until SetNames is called; the setter keeps the list it is given and Names returns that
	/// same object, so a change made through either reference shows through the other.
	/// </summary>
	private List<string> names;
	private string firstName;
	private string secondName;
	private string thirdName;

	protected IndexDescriptor()
		: base(ActionKind.Index)
	{
	}

	/// <summary>
	/// The Obsolete attribute makes each direct call raise a compiler warning, but the method still
	/// returns a new IndexDescriptor whose kind is Index.
	/// </summary>
	[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
	public static IndexDescriptor Create()
	{
		return new IndexDescriptor();
	}

	/// <summary>
	/// Passes this descriptor to the visitor's VisitDropIndex, so the SQL produced depends on the
	/// visitor, not on this class.
	/// </summary>
	public override void Execute(SchemaVisitor visitor)
	{
		visitor.VisitDropIndex(this);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool IsEnabled()
	{
		return isEnabled;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetEnabled(bool value)
	{
		isEnabled = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public List<string> Names()
	{
		return names;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetNames(List<string> value)
	{
		names = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string FirstName()
	{
		return firstName;
	}

	/// <summary>
	/// Explicit implementations: through an INamedReference, Name maps to FirstName, SchemaName to
	/// SecondName and ObjectName to ThirdName, and they can be called only through the interface
	/// type.
	/// </summary>
	string INamedReference.GetName()
	{
		return FirstName();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetFirstName(string value)
	{
		firstName = value;
	}

	/// <summary>
	/// Writes the same field as SetFirstName, so a later FirstName() returns the value set through
	/// the interface.
	/// </summary>
	void INamedReference.SetName(string value)
	{
		SetFirstName(value);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string SecondName()
	{
		return secondName;
	}

	string INamedReference.GetSchemaName()
	{
		return SecondName();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetSecondName(string value)
	{
		secondName = value;
	}

	void INamedReference.SetSchemaName(string value)
	{
		SetSecondName(value);
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string ThirdName()
	{
		return thirdName;
	}

	string INamedReference.GetObjectName()
	{
		return ThirdName();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetThirdName(string value)
	{
		thirdName = value;
	}

	void INamedReference.SetObjectName(string value)
	{
		SetThirdName(value);
	}
}
}
namespace Devart.Data.Oracle.Entity
{
/// <summary>
/// The base constructor sets ActionKind.Index, so this type reports the index kind and Execute
/// goes to VisitDropIndex.
/// </summary>
internal class OracleIndexDescriptor : IndexDescriptor
{
	/// <summary>
	/// Start as false and null, so a new descriptor has no Oracle options until a setter runs.
	/// </summary>
	private bool isForced;
	private string extraClause;

	/// <summary>
	/// Public, unlike the base constructor, so this subclass can be created with new, while
	/// IndexDescriptor itself cannot be from outside its hierarchy.
	/// </summary>
	public OracleIndexDescriptor()
	{
	}

	[System.Runtime.CompilerServices.SpecialName]
	public bool IsForced()
	{
		return isForced;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetForced(bool value)
	{
		isForced = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string GetExtraClause()
	{
		return extraClause;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetExtraClause(string value)
	{
		extraClause = value;
	}

	/// <summary>
	/// True when the index is forced or has a non-empty extra clause: forced false with a null or
	/// "" clause gives false, but a clause of " " gives true because IsNullOrEmpty does not treat
	/// white space as empty.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public bool HasOracleOptions()
	{
		return IsForced() || !string.IsNullOrEmpty(GetExtraClause());
	}
}
}
namespace Devart.Common.Entity
{
/// <summary>
/// A check constraint descriptor; the protected constructor fixes ActionKind.CheckConstraint, and
/// Create is the shown way to build one from outside a subclass.
/// </summary>
internal class CheckConstraintInfo : NamedObject
{
	protected CheckConstraintInfo()
		: base(ActionKind.CheckConstraint)
	{
	}

	[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
	public static CheckConstraintInfo Create()
	{
		return new CheckConstraintInfo();
	}

	public override void Execute(SchemaVisitor visitor)
	{
		visitor.VisitDropColumn(this);
	}
}
/// <summary>
/// A unique constraint descriptor built on ColumnBase with ActionKind.UniqueConstraint; its label
/// stays null until SetLabel is called.
/// </summary>
internal class UniqueConstraintInfo : ColumnBase
{
	private string label;

	protected UniqueConstraintInfo()
		: base(ActionKind.UniqueConstraint)
	{
	}

	[Obsolete("Do not use this constructor explicitly. Use DbActionFactory for creating an instance of this class.")]
	public static UniqueConstraintInfo Create()
	{
		return new UniqueConstraintInfo();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public string Label()
	{
		return label;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public void SetLabel(string value)
	{
		label = value;
	}

	public override void Execute(SchemaVisitor visitor)
	{
		visitor.VisitRenameColumn(this);
	}
}
}
