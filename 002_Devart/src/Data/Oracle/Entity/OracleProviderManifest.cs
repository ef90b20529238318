/*
 * Maps between Entity Framework model types and Oracle or TimesTen store types, and renders store
 * types as DDL column type names. Construction loads an embedded manifest XML and runs it through
 * the nested OracleManifestXmlRewriter, which drops or re-limits type and function nodes for the
 * configured server and may lowercase type names; the base class is built from the filtered
 * reader. GetEdmType maps store types to model types. GetStoreType and its string, date-time and
 * binary helpers map the other way, and BuildStoreTypeName produces the final column type with any
 * identity clause. Server type, version flags and length limits are read through
 * CurrentOracleOptions, while casing, Unicode, LOB and identity choices come from the global
 * OracleEntityProviderConfig instance, and reflection on private Entity Framework fields renames
 * some loaded store types and functions.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
	/// <summary>
	/// Declares no instance fields of its own: server options and the name-to-type dictionaries are
	/// reached through base-class members.
	/// </summary>
	internal class OracleProviderManifest : ProviderInfo
	{
		/// <summary>
		/// GetManifest loads this embedded resource once per construction and filters it before the
		/// base class reads it.
		/// </summary>
		private const string ManifestResourceName = "Devart.Data.Oracle.Entity.ProviderManifest.ProviderManifest.xml";

		/// <summary>
		/// Sentinel max lengths counting down from int.MaxValue, one distinct value per code.
		/// GetMaxLength returns the same values as ClobSizeCode, NclobSizeCode, XmlTypeSizeCode and
		/// LongSizeCode, and GetEdmType reports RawGuidStringSizeCode as the max length of "raw
		/// guid as string".
		/// </summary>
		internal const int UnboundedSizeCode = 2147483647;
		internal const int NclobSizeCode = 2147483646;
		internal const int LongSizeCode = 2147483645;
		internal const int ReservedSizeCodeA = 2147483644;
		internal const int ClobSizeCode = 2147483643;
		internal const int XmlTypeSizeCode = 2147483642;
		internal const int RawGuidStringSizeCode = 2147483641;
		internal const int ReservedSizeCodeB = 2147483640;
		internal const int ReservedSizeCodeC = 2147483639;

		/// <summary>
		/// A precision of 0 selects DATE: BuildStoreTypeName emits "DATE" on Oracle for it, and
		/// GetEdmType gives "date" and "tt_date" this precision.
		/// </summary>
		internal const byte DatePrecision = 0;
		/// <summary>
		/// Used whenever a precision facet is missing; the store-type helpers omit the precision
		/// facet when the value equals this default.
		/// </summary>
		internal const byte DefaultPrecision = 7;
		/// <summary>
		/// Fixed precision for "tt_timestamp", used whatever precision the model type asks for.
		/// </summary>
		internal const byte TtTimestampPrecision = 6;

		/// <summary>
		/// GetManifest runs as a constructor argument, before any instance exists, so it is static
		/// and takes the server version directly.
		/// </summary>
		public OracleProviderManifest(OracleServerVersionBase serverVersion)
			: base(serverVersion, GetManifest(serverVersion))
		{
		}

		/// <summary>
		/// Chooses whether manifest type names are lowercased, then returns a reader over the
		/// filtered manifest for the base class to parse.
		/// </summary>
		private static XmlReader GetManifest(OracleServerVersionBase serverVersion)
		{
			bool columnTypeCasingConventionDefault;

			// Priority order: an explicit setting on the server version wins, then the
			// thread-level compatibility option forces true, and only otherwise does the
			// stack-trace check in IsMigrationContext decide.
			if (serverVersion.ColumnTypeCasingCompatibility.HasValue)
				columnTypeCasingConventionDefault = serverVersion.ColumnTypeCasingCompatibility.Value;
			else if (OracleEntityProviderConfig.Instance.CodeFirstOptions.ThreadColumnTypeCasingConventionCompatibility)
				columnTypeCasingConventionDefault = true;
			else
				columnTypeCasingConventionDefault = IsMigrationContext();

			var xmlReader = LoadManifestResource(ManifestResourceName);
			// The rewriter keeps the server version so that node removal and facet limits match
			// the server type and its version flags.
			var documentProcessor = new OracleManifestXmlRewriter(serverVersion, columnTypeCasingConventionDefault);
			return documentProcessor.FilterManifest(xmlReader);
		}

		/// <summary>
		/// Returns the base store types, lowercasing their names in place when running under
		/// migrations without the thread compatibility option, so that names agree with a manifest
		/// that was lowercased for the same reason.
		/// </summary>
		public override ReadOnlyCollection<PrimitiveType> GetStoreTypes()
		{
			ReadOnlyCollection<PrimitiveType> storeTypes = base.GetStoreTypes();

			// Both conditions are evaluated per call, so the same manifest may return lowercased
			// names in one call context and unchanged names in another; the renaming itself
			// persists on the shared objects.
			if (!OracleEntityProviderConfig.Instance.CodeFirstOptions.ThreadColumnTypeCasingConventionCompatibility && IsMigrationContext())
			{
				// The private field is looked up lazily, only once a name actually differs, and
				// then reused for the rest of the loop.
				FieldInfo fieldName = null;
				foreach (PrimitiveType primitiveType in storeTypes)
				{
					string storeTypeNameLowerCase = primitiveType.Name.ToLowerInvariant();
					// Names already lowercase are skipped, so a second call makes no further
					// changes.
					if (primitiveType.Name != storeTypeNameLowerCase)
					{
						if (fieldName == null)
						{
							if (primitiveType == null)
								throw new InvalidOperationException("Unexpected EdmType.");
							fieldName = typeof(EdmType).GetField("_name", BindingFlags.NonPublic | BindingFlags.Instance);
						}
						// Writes the private _name field of EdmType directly, since the name has
						// no public setter; for example "VARCHAR2" becomes "varchar2".
						fieldName.SetValue(primitiveType, storeTypeNameLowerCase);
					}
				}
			}
			return storeTypes;
		}

		/// <summary>
		/// Reports true only under Entity Framework 6 or 6.1 hosts, and only when the current call
		/// stack passes through Entity Framework migrations or its cached Code First metadata
		/// workspace.
		/// </summary>
		static internal bool IsMigrationContext()
		{
			bool columnTypeCasingConventionDefault = false;
			if (HostDetector.Current == EfVersionKind.EntityFramework6 || HostDetector.Current == EfVersionKind.EntityFramework61)
			{
				// Environment.StackTrace builds a text of the whole current call stack on each
				// call, so this check costs more than a flag read; the match is a plain substring
				// search on that text.
				string stackTrace = Environment.StackTrace;
				columnTypeCasingConventionDefault = stackTrace.Contains("System.Data.Entity.Migrations") || stackTrace.Contains("System.Data.Entity.Internal.CodeFirstCachedMetadataWorkspace");
			}
			return columnTypeCasingConventionDefault;
		}

		/// <summary>
		/// Maps a store TypeUsage to the model TypeUsage. Each case either returns directly or
		/// fills in kind, length, Unicode and fixed-length values that the second switch turns into
		/// a string or binary type.
		/// </summary>
		public override TypeUsage GetEdmType(TypeUsage storeType)
		{
			if (storeType == null)
				throw new ArgumentNullException("storeType");

			// Lowercasing lets store names from either casing convention match the lowercase
			// dictionary keys and case labels below.
			string storeTypeName = storeType.EdmType.Name.ToLowerInvariant();

			PrimitiveType baseEdmType;
			// Names absent from the manifest mapping throw here, before the switch; the switch
			// default covers names that are mapped but have no case.
			if (!StoreTypeNameToEdmPrimitiveType.TryGetValue(storeTypeName, out baseEdmType))
				throw ProviderInfo.CreateUnsupportedTypeException(storeTypeName);

			// These defaults mean unbounded, Unicode and variable length; a case that breaks
			// without changing isUnbounded keeps the unbounded form.
			int maxLength = 0;
			bool isUnicode = true;
			bool isFixedLength = false;
			bool isUnbounded = true;
			PrimitiveTypeKind primitiveTypeKind;

			switch (storeTypeName)
			{
				case "float":
				case "real":
				case "binary_float":
				case "binary_double":
				case "decimal":
				case "tt_decimal":
				{
					byte precision, scale;
					// Precision and scale are copied only when both facets are present; if either
					// is missing the decimal gets its default facets.
					if (MetadataHelper.TryGetPrecision(storeType, out precision) && MetadataHelper.TryGetScale(storeType, out scale))
						return TypeUsage.CreateDecimalTypeUsage(baseEdmType, precision, scale);
					return TypeUsage.CreateDecimalTypeUsage(baseEdmType);
				}
				case "int16":
				case "int":
				case "int64":
				case "single":
				case "double":
				case "byte":
				case "sbyte":
				case "tt_tinyint":
				case "tt_smallint":
				case "tt_integer":
				case "tt_bigint":
					return TypeUsage.CreateDefaultTypeUsage(baseEdmType);
				// Boolean store types carry no facets, so the default usage is enough.
				case "bool":
				case "pl/sql boolean":
				case "yes no char as boolean":
					return TypeUsage.CreateDefaultTypeUsage(baseEdmType);
				case "char":
				case "tt_char":
					{
						primitiveTypeKind = PrimitiveTypeKind.String;
						isUnbounded = false;
						// Without a MaxLength facet each character type takes a default from the
						// server options; for "char" that default is NumberPrecision, read as a
						// length.
						if (!MetadataHelper.TryGetMaxLength(storeType, out maxLength))
							maxLength = CurrentOracleOptions.NumberPrecision;
						isUnicode = false;
						isFixedLength = true;
						break;
					}
				case "nchar":
				case "tt_nchar":
					{
						primitiveTypeKind = PrimitiveTypeKind.String;
						isUnbounded = false;
						if (!MetadataHelper.TryGetMaxLength(storeType, out maxLength))
							maxLength = CurrentOracleOptions.NumericScale;
						isUnicode = true;
						isFixedLength = true;
						break;
					}
				case "varchar2":
				case "tt_varchar":
					{
						primitiveTypeKind = PrimitiveTypeKind.String;
						isUnbounded = false;
						if (!MetadataHelper.TryGetMaxLength(storeType, out maxLength))
							maxLength = CurrentOracleOptions.MaxVarcharLength;
						isUnicode = false;
						isFixedLength = false;
						break;
					}
				case "nvarchar2":
				case "tt_nvarchar":
					{
						primitiveTypeKind = PrimitiveTypeKind.String;
						isUnbounded = false;
						if (!MetadataHelper.TryGetMaxLength(storeType, out maxLength))
							maxLength = CurrentOracleOptions.DateScale;
						isUnicode = true;
						isFixedLength = false;
						break;
					}
				// LOB, long and XML types get their length from GetMaxLength, which also sets
				// isUnicode: "clob" gives ClobSizeCode and non-Unicode, "nclob" gives
				// NclobSizeCode and Unicode.
				case "nclob":
				case "clob":
				case "long":
				case "xmltype":
					primitiveTypeKind = PrimitiveTypeKind.String;
					isUnbounded = false;
					maxLength = GetMaxLength(storeTypeName, out isUnicode);
					isFixedLength = false;
					break;
				// Both interval day to second and TimesTen time map to a time type with no
				// precision facet.
				case "interval day to second":
				case "time":
					return TypeUsage.CreateTimeTypeUsage(baseEdmType, null);
				// A missing precision facet falls back to DefaultPrecision, so "datetimeoffset"
				// with no facet gets precision 7.
				case "datetimeoffset":
				{
					byte precision;
					if (MetadataHelper.TryGetPrecision(storeType, out precision))
						return TypeUsage.CreateDateTimeOffsetTypeUsage(baseEdmType, precision);
					return TypeUsage.CreateDateTimeOffsetTypeUsage(baseEdmType, DefaultPrecision);
				}
				case "timestamp":
				case "timestamp with time zone":
				case "timestamp with local time zone":
				{
					byte precision;
					if (MetadataHelper.TryGetPrecision(storeType, out precision))
						return TypeUsage.CreateDateTimeTypeUsage(baseEdmType, precision);
					return TypeUsage.CreateDateTimeTypeUsage(baseEdmType, DefaultPrecision);
				}
				case "tt_timestamp":
					return TypeUsage.CreateDateTimeTypeUsage(baseEdmType, TtTimestampPrecision);
				// Dates always carry precision 0 (DatePrecision), whatever facets the store type
				// has.
				case "date":
				case "tt_date":
					return TypeUsage.CreateDateTimeTypeUsage(baseEdmType, DatePrecision);
				// The year-to-month interval is shown to the model as a non-Unicode string of at
				// most 40 characters.
				case "interval year to month":
					{
						primitiveTypeKind = PrimitiveTypeKind.String;
						isUnbounded = false;
						maxLength = 40;
						isUnicode = false;
						isFixedLength = false;
						break;
					}
				// BLOB leaves isUnbounded true, so the second switch creates a binary type with no
				// max length.
				case "blob":
					primitiveTypeKind = PrimitiveTypeKind.Binary;
					isUnbounded = true;
					isFixedLength = false;
					break;
				case "raw":
					{
						primitiveTypeKind = PrimitiveTypeKind.Binary;
						isUnbounded = false;
						if (!MetadataHelper.TryGetMaxLength(storeType, out maxLength))
							maxLength = CurrentOracleOptions.MaxBinaryLength;
						isFixedLength = false;
						break;
					}
				// LONG RAW is given an explicit max length of int.MaxValue instead of being
				// unbounded.
				case "long raw":
					{
						primitiveTypeKind = PrimitiveTypeKind.Binary;
						isUnbounded = false;
						maxLength = int.MaxValue;
						isFixedLength = false;
						break;
					}
				case "binary":
					{
						primitiveTypeKind = PrimitiveTypeKind.Binary;
						isUnbounded = false;
						if (!MetadataHelper.TryGetMaxLength(storeType, out maxLength))
							maxLength = CurrentOracleOptions.MaxBinaryLength;
						isFixedLength = false;
						break;
					}
				// Without a MaxLength facet, varbinary defaults to 4194304, the same cap
				// GetEdmBinaryType applies to it.
				case "varbinary":
					{
						primitiveTypeKind = PrimitiveTypeKind.Binary;
						isUnbounded = false;
						if (!MetadataHelper.TryGetMaxLength(storeType, out maxLength))
							maxLength = 4194304;
						isFixedLength = false;
						break;
					}
				// ROWID maps to a fixed-length non-Unicode string of 18; UROWID to a fixed-length
				// Unicode string of 4000.
				case "rowid":
					{
						primitiveTypeKind = PrimitiveTypeKind.String;
						isUnbounded = false;
						maxLength = 18;
						isUnicode = false;
						isFixedLength = true;
						break;
					}
				case "urowid":
					{
						primitiveTypeKind = PrimitiveTypeKind.String;
						isUnbounded = false;
						maxLength = 4000;
						isUnicode = true;
						isFixedLength = true;
						break;
					}
				case "guid":
					return TypeUsage.CreateDefaultTypeUsage(baseEdmType);
				// The max length is the RawGuidStringSizeCode sentinel, not a real character
				// count.
				case "raw guid as string":
					{
						primitiveTypeKind = PrimitiveTypeKind.String;
						isUnbounded = false;
						maxLength = RawGuidStringSizeCode;
						isUnicode = false;
						isFixedLength = false;
						break;
					}
				// Cursor types map to a fixed-length binary of 1000 with no facets read from the
				// store type.
				case "ref cursor":
				case "returning ref cursor":
					return TypeUsage.CreateBinaryTypeUsage(baseEdmType, isFixedLength: true, maxLength: 1000);
				default:
					throw ProviderInfo.CreateUnsupportedTypeException(storeTypeName);
			}

			// Only the cases that break out of the first switch reach here, and each of them sets
			// the kind to String or Binary.
			switch (primitiveTypeKind)
			{
				case PrimitiveTypeKind.String:
					return isUnbounded
						? TypeUsage.CreateStringTypeUsage(baseEdmType, isUnicode, isFixedLength)
						: TypeUsage.CreateStringTypeUsage(baseEdmType, isUnicode, isFixedLength, maxLength);
				case PrimitiveTypeKind.Binary:
					return isUnbounded
						? TypeUsage.CreateBinaryTypeUsage(baseEdmType, isFixedLength)
						: TypeUsage.CreateBinaryTypeUsage(baseEdmType, isFixedLength, maxLength);
			}
			throw ProviderInfo.CreateUnsupportedTypeException(storeTypeName);
		}

		/// <summary>
		/// Maps a model TypeUsage to a store TypeUsage for the given primitive kind. A non-empty
		/// override name wins; otherwise the name comes from the type itself when it belongs to
		/// this provider's namespace, or is null. With a null name, the string, date-time and
		/// binary helpers choose purely from facets and configuration.
		/// </summary>
		internal override TypeUsage GetStoreType(TypeUsage type, PrimitiveTypeKind newPrimitiveTypeKind, string storeTypeNameOverride)
		{
			string storeTypeName = !string.IsNullOrEmpty(storeTypeNameOverride) ? storeTypeNameOverride : GetStoreTypeName(type);
			ReadOnlyMetadataCollection<Facet> typeFacets = type.Facets;

			switch (newPrimitiveTypeKind)
			{
				case PrimitiveTypeKind.Binary:
					return GetEdmBinaryType(type, typeFacets, storeTypeName);
				case PrimitiveTypeKind.Boolean:
					// Only an explicit "yes no char as boolean" name keeps that mapping; every
					// other Boolean, including null names, becomes "bool".
					if (storeTypeName == "yes no char as boolean")
						return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["yes no char as boolean"]);
					return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["bool"]);
				case PrimitiveTypeKind.SByte:
					return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["sbyte"]);
				case PrimitiveTypeKind.Byte:
					// TimesTen-specific integer and decimal names are kept only when the server is
					// TimesTen and the name matches exactly; otherwise the general Oracle name is
					// used.
					if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen && storeTypeName == "tt_tinyint")
						return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["tt_tinyint"]);
					return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["byte"]);
				case PrimitiveTypeKind.DateTime:
					return GetEdmDateTimeType(type, typeFacets, storeTypeName);
				case PrimitiveTypeKind.DateTimeOffset:
					return GetEdmDateTimeOffsetType(type, typeFacets, storeTypeName);
				case PrimitiveTypeKind.Time:
					// Time maps to "interval day to second" on Oracle and "time" on TimesTen; any
					// other server type throws.
					if (CurrentOracleOptions.ServerType == OracleServerType.Oracle)
						return TypeUsage.CreateTimeTypeUsage(StoreTypeNameToStorePrimitiveType["interval day to second"], null);
					if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen)
						return TypeUsage.CreateTimeTypeUsage(StoreTypeNameToStorePrimitiveType["time"], null);
					throw ExceptionFactory.CreateUnexpectedServerTypeException(CurrentOracleOptions.ServerType);
				case PrimitiveTypeKind.Decimal:
				{
					byte precision;
					// Missing facets default to precision 18 and scale 0, so an unfaceted decimal
					// becomes decimal(18,0).
					if (!MetadataHelper.TryGetPrecision(type, out precision))
						precision = 18;
					byte scale;
					if (!MetadataHelper.TryGetScale(type, out scale))
						scale = 0;

					if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen && storeTypeName == "tt_decimal")
						return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["tt_decimal"], precision, scale);
					return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType["decimal"], precision, scale);
				}
				case PrimitiveTypeKind.Double:
					return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["double"]);
				case PrimitiveTypeKind.Single:
					return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["single"]);
				case PrimitiveTypeKind.Guid:
					return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["guid"]);
				case PrimitiveTypeKind.Int16:
					if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen && storeTypeName == "tt_smallint")
						return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["tt_smallint"]);
					return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["int16"]);
				case PrimitiveTypeKind.Int32:
					if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen && storeTypeName == "tt_integer")
						return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["tt_integer"]);
					return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["int"]);
				case PrimitiveTypeKind.Int64:
					if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen && storeTypeName == "tt_bigint")
						return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["tt_bigint"]);
					return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["int64"]);
				case PrimitiveTypeKind.String:
					return GetEdmStringType(type, typeFacets, storeTypeName);
				default:
					throw ProviderInfo.CreateNoStoreTypeException(type, newPrimitiveTypeKind);
			}
		}

		/// <summary>
		/// Looks up a store primitive type by exact name in the same dictionary that GetStoreType
		/// uses.
		/// </summary>
		internal PrimitiveType GetStorePrimitiveType(string storeTypeName)
		{
			return StoreTypeNameToStorePrimitiveType[storeTypeName];
		}

		/// <summary>
		/// Returns null for types from another namespace, such as model types, so callers fall back
		/// to facet-based selection.
		/// </summary>
		private string GetStoreTypeName(TypeUsage type)
		{
			if (type.EdmType.NamespaceName != NamespaceName)
				return null;
			string storeTypeName = type.EdmType.Name;
			// Lowercasing matches the lowercase names tested by the helpers; with the thread
			// compatibility option on, the name is returned unchanged.
			if (!OracleEntityProviderConfig.Instance.CodeFirstOptions.ThreadColumnTypeCasingConventionCompatibility)
				storeTypeName = storeTypeName.ToLowerInvariant();
			return storeTypeName;
		}

		/// <summary>
		/// Renames functions loaded under a "SqlServer_" prefix into the "SqlServer" namespace by
		/// writing private fields, because those members have no public setters.
		/// </summary>
		public override ReadOnlyCollection<EdmFunction> GetStoreFunctions()
		{
			var functions = base.GetStoreFunctions();

			Type edmFunc = typeof(EdmFunction);
			var baseType = edmFunc.BaseType;
			// _namespace, _name and _identity are declared on EdmFunction's base type, while
			// _fullName is on EdmFunction itself.
			var _namespace = baseType.GetField("_namespace", BindingFlags.Instance | BindingFlags.NonPublic);
			var _name = baseType.GetField("_name", BindingFlags.Instance | BindingFlags.NonPublic);
			var _additionalNamingKey = baseType.GetField("_identity", BindingFlags.Instance | BindingFlags.NonPublic);
			var _fullName = edmFunc.GetField("_fullName", BindingFlags.Instance | BindingFlags.NonPublic);
			// Every field is checked before any function is changed, so a missing field throws
			// without leaving some functions renamed.
			if (_fullName == null)
				throw new InvalidOperationException("Unexpected EdmFunction implementation.");
			if (_namespace == null || _name == null || _additionalNamingKey == null)
				throw new InvalidOperationException("Unexpected EdmFunction implementation.");

			foreach (EdmFunction function in functions)
			{
				// For example "SqlServer_ABS" gets namespace "SqlServer", name "ABS" and full name
				// "SqlServer.ABS", and its _identity field is set to null.
				if (function.Name.StartsWith("SqlServer_"))
				{
					_namespace.SetValue(function, "SqlServer");

					string name = function.Name.Remove(0, "SqlServer_".Length);
					_name.SetValue(function, name);

					string fullName = "SqlServer." + name;
					_fullName.SetValue(function, fullName);

					_additionalNamingKey.SetValue(function, null);
				}
			}
			return functions;
		}

		protected override string ProviderNameForResourceName
		{
			get { return "EdmWizard"; }
		}

		/// <summary>
		/// GetStoreTypeName compares a type's namespace with this value to decide whether the
		/// type's own name can be used.
		/// </summary>
		public override string NamespaceName
		{
			get { return "Devart.Data.Oracle"; }
		}

		/// <summary>
		/// Builds the DDL column type. Date-time kinds are rendered directly from their precision;
		/// all others start from the base class's name and are rewritten into Oracle syntax, with
		/// an identity clause added for integer primary keys.
		/// </summary>
		protected internal override string BuildStoreTypeName(TypeUsage type, bool isPrimaryKeyColumn, string defaultSchemaName)
		{
			PrimitiveType storeEdmType = (PrimitiveType)type.EdmType;
			PrimitiveTypeKind storePrimitiveTypeKind = storeEdmType.PrimitiveTypeKind;
			string storeTypeName = storeEdmType.Name;

			if (storePrimitiveTypeKind == PrimitiveTypeKind.DateTime || storePrimitiveTypeKind == PrimitiveTypeKind.DateTimeOffset)
			{
				byte scale = DefaultPrecision;

				Facet scaleFacet;
				// Precision is read only from a facet that is present, non-constant and has a
				// value; otherwise 7 is used, so the facet decides between, for example,
				// "TIMESTAMP(3)" and "TIMESTAMP(7)".
				if (type.Facets.TryGetValue(EdmFacetNames.PrecisionFacet, false, out scaleFacet) && scaleFacet != null && !scaleFacet.Description.IsConstant && scaleFacet.Value != null)
					scale = (byte)scaleFacet.Value;

				if (storePrimitiveTypeKind == PrimitiveTypeKind.DateTimeOffset)
				{
					if (CurrentOracleOptions.ServerType == OracleServerType.Oracle)
						return "TIMESTAMP(" + scale.ToString(CultureInfo.InvariantCulture) + ") WITH TIME ZONE";
					if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen)
						return "TIMESTAMP(" + scale.ToString(CultureInfo.InvariantCulture) + ")";
					throw ExceptionFactory.CreateUnexpectedServerTypeException(CurrentOracleOptions.ServerType);
				}
				else
				{
					// On Oracle a precision of 0 gives "DATE" regardless of the store name;
					// TimesTen continues to the name switch.
					if (CurrentOracleOptions.ServerType == OracleServerType.Oracle && scale == DatePrecision)
						return "DATE";
					switch (storeTypeName.ToLowerInvariant())
					{
						case "timestamp":
							return "TIMESTAMP(" + scale.ToString(CultureInfo.InvariantCulture) + ")";
						case "timestamp with time zone":
							return "TIMESTAMP(" + scale.ToString(CultureInfo.InvariantCulture) + ") WITH TIME ZONE";
						case "timestamp with local time zone":
							return "TIMESTAMP(" + scale.ToString(CultureInfo.InvariantCulture) + ") WITH LOCAL TIME ZONE";
						case "date":
							return "DATE";
						case "tt_date":
							return "TT_DATE";
						// TimesTen names are rendered without any precision.
						case "tt_timestamp":
							return "TT_TIMESTAMP";
						default:
							throw new InvalidOperationException(string.Format("Can't detect corresponding server data type for EdmType '{0}'.", storeTypeName));
					}
				}
			}

			// The switches below match this result against lowercase names, and against "decimal("
			// forms that carry precision and scale.
			string storeType = base.BuildStoreTypeName(type, isPrimaryKeyColumn, defaultSchemaName);

			var identityBehavior = string.Empty;
			NumericIdentityBehavior identityBehaviorOverride = NumericIdentityBehavior.None;
			if (isPrimaryKeyColumn)
			{
				// The configured identity behavior is resolved into the concrete clause to emit,
				// or None. Default picks the on-null identity form on Oracle 12 or later and None
				// otherwise. ExplicitTriggerAndSequence also gives None, so no inline clause is
				// added.
				identityBehaviorOverride = OracleEntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior;
				switch (identityBehaviorOverride)
				{
					case NumericIdentityBehavior.Default:
						identityBehaviorOverride = CurrentOracleOptions.IsOracle12OrLater
							? NumericIdentityBehavior.GeneratedByDefaultOnNullAsIdentity
							: NumericIdentityBehavior.None;
						break;
					case NumericIdentityBehavior.ExplicitTriggerAndSequence:
						identityBehaviorOverride = NumericIdentityBehavior.None;
						break;
					case NumericIdentityBehavior.GeneratedAlwaysAsIdentity:
					case NumericIdentityBehavior.GeneratedByDefaultAsIdentity:
					case NumericIdentityBehavior.GeneratedByDefaultOnNullAsIdentity:
						// Explicit identity forms are kept on Oracle 12 or later, throw on older
						// Oracle, and always throw on TimesTen.
						if (CurrentOracleOptions.ServerType == OracleServerType.Oracle)
						{
							if (!CurrentOracleOptions.IsOracle12OrLater)
								throw CreateUnsupportedIdentityBehaviorException(identityBehaviorOverride);
						}
						else if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen)
						{
							throw ExceptionFactory2.CreateNotSupported(OracleDdlGenerator.GetIdentityClause(identityBehaviorOverride), identityBehaviorOverride);
						}
						else
						{
							throw ExceptionFactory.CreateUnexpectedServerTypeException(CurrentOracleOptions.ServerType);
						}
						break;
				}

				if (identityBehaviorOverride != NumericIdentityBehavior.None)
				{
					// The clause is attached only to "int" and "int64"; other key types get no
					// identity text even when a behavior is resolved.
					switch (storeType)
					{
						case "int":
						case "int64":
							identityBehavior = " " + OracleDdlGenerator.GetIdentityClause(identityBehaviorOverride);
							break;
					}
				}
			}
			else
			{
				identityBehaviorOverride = NumericIdentityBehavior.None;
			}

			// Fixed mappings; for example an int primary key on Oracle 12 with the Default setting
			// becomes "NUMBER(10) " followed by the on-null identity clause.
			switch(storeType)
			{
				case "bool":
					return "NUMBER(1)";
				case "byte":
				case "sbyte":
					return "NUMBER(3)";
				case "int16":
					return "NUMBER(5)";
				case "int":
					return "NUMBER(10)" + identityBehavior;
				case "int64":
					return "NUMBER(19)" + identityBehavior;
				case "decimal":
					return "NUMBER";
				case "double":
					// BINARY_DOUBLE and BINARY_FLOAT are used only when IsOracle10OrLater;
					// otherwise both fall back to unconstrained NUMBER.
					if (CurrentOracleOptions.IsOracle10OrLater)
						return "BINARY_DOUBLE";
					return "NUMBER";
				case "single":
					if (CurrentOracleOptions.IsOracle10OrLater)
						return "BINARY_FLOAT";
					return "NUMBER";
				case "guid":
					if (CurrentOracleOptions.ServerType == OracleServerType.Oracle)
						return "RAW(16)";
					if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen)
						return "BINARY(16)";
					throw ExceptionFactory.CreateUnexpectedServerTypeException(CurrentOracleOptions.ServerType);
				case "yes no char as boolean":
					return "CHAR(1)";
			}

			//fix precision/scale
			if (storeType.StartsWith("decimal("))
			{
				// "decimal(29,0)" becomes unconstrained "NUMBER"; any other, such as
				// "decimal(10,2)", becomes "NUMBER(10,2)". TimesTen's tt_decimal follows the same
				// rule in upper case.
				if (storeType == "decimal(29,0)")
					return "NUMBER";
				else
					return storeType.Replace("decimal(", "NUMBER(");
			}
			else if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen && storeType.StartsWith("tt_decimal("))
			{
				if (storeType == "tt_decimal(29,0)")
					return "TT_DECIMAL";
				else
					return storeType.ToUpperInvariant();
			}
			else
			{
				string storeTypeNameToUpper = storeType.ToUpperInvariant();
				// Precision suffixes on binary floating types are dropped, so "binary_double(…)"
				// is rendered as plain "BINARY_DOUBLE".
				if (storeTypeNameToUpper.StartsWith("BINARY_"))
				{
					if (storeTypeNameToUpper.StartsWith("BINARY_DOUBLE("))
						return "BINARY_DOUBLE";
					else if (storeTypeNameToUpper.StartsWith("BINARY_FLOAT("))
						return "BINARY_FLOAT";
				}
				if (storePrimitiveTypeKind == PrimitiveTypeKind.String)
				{
					if (storeTypeNameToUpper.StartsWith("VARCHAR2(") || storeTypeNameToUpper.StartsWith("CHAR(") ||
						(CurrentOracleOptions.ServerType == OracleServerType.TimesTen && (storeTypeNameToUpper.StartsWith("TT_VARCHAR(") || storeTypeNameToUpper.StartsWith("TT_CHAR("))))
					{
						// Inserts " CHAR" before the closing parenthesis to request
						// character-length semantics; for example "VARCHAR2(100)" becomes
						// "VARCHAR2(100 CHAR)".
						return storeTypeNameToUpper.Insert(storeTypeNameToUpper.Length - 1, " CHAR");
					}
				}

				return storeTypeNameToUpper;
			}
		}

		/// <summary>
		/// The message names the identity clause and the enum value, and points to the config
		/// option that selects a different behavior.
		/// </summary>
		private static Exception CreateUnsupportedIdentityBehaviorException(NumericIdentityBehavior identityBehaviorOverride)
		{
			string clause = OracleDdlGenerator.GetIdentityClause(identityBehaviorOverride);
			return new NotSupportedException(string.Format("{0} clause is not supported by Oracle Database 11g and lower. Oracle 12c or higher is required to run this DDL statement correctly. If you need to run this DDL script with Oracle Database 11g or lower, change the Devart.Data.Oracle.Entity.Configuration.OracleEntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior option from NumericIdentityBehavior.{1} to another value, supported by the version of Oracle you use.", clause, identityBehaviorOverride));
		}

		/// <summary>
		/// Maps a lowercase store type name to the integer value of its OracleStoreType. Names not
		/// listed, including the "tt_" names, throw InvalidOperationException.
		/// </summary>
		internal override int GetDatabaseSpecificType(string storeType)
		{
			switch (storeType)
			{
				case "ref cursor":
					return (int)OracleStoreType.RefCursor;
				case "returning ref cursor":
					return (int)OracleStoreType.SubRefCursor;
				case "decimal":
				case "bool":
				case "byte":
				case "sbyte":
				case "int16":
				case "int":
				case "int64":
				case "double":
				case "real":
				case "float":
					return (int)OracleStoreType.Number;
				case "binary_float":
				case "single":
					return (int)OracleStoreType.Float;
				case "binary_double":
					return (int)OracleStoreType.Double;
				case "char":
					return (int)OracleStoreType.Char;
				case "nchar":
					return (int)OracleStoreType.NChar;
				case "varchar2":
					return (int)OracleStoreType.VarChar;
				case "nvarchar2":
					return (int)OracleStoreType.NVarChar;
				case "clob":
					return (int)OracleStoreType.Clob;
				case "nclob":
					return (int)OracleStoreType.NClob;
				case "long":
					return (int)OracleStoreType.Long;
				case "date":
					return (int)OracleStoreType.Date;
				case "timestamp":
					return (int)OracleStoreType.TimeStamp;
				case "timestamp with time zone":
				case "datetimeoffset":
					return (int)OracleStoreType.TimeStampWithTimeZone;
				case "timestamp with local time zone":
					return (int)OracleStoreType.TimeStampLocal;
				case "interval year to month":
					return (int)OracleStoreType.IntervalYM;
				case "interval day to second":
					return (int)OracleStoreType.IntervalDS;
				case "blob":
					return (int)OracleStoreType.Blob;
				case "raw":
				case "guid":
					return (int)OracleStoreType.Raw;
				case "pl/sql boolean":
					return (int)OracleStoreType.Boolean;
				case "long raw":
					return (int)OracleStoreType.LongRaw;
				case "rowid":
				case "urowid":
					return (int)OracleStoreType.RowId;
				case "xmltype":
					return (int)OracleStoreType.XmlType;
				case "raw guid as string":
					return (int)OracleStoreType.Guid;
				case "table":
					return (int)OracleStoreType.Table;
				case "yes no char as boolean":
					return (int)OracleStoreType.YesNoBoolean;
				default:
					throw new InvalidOperationException(string.Format("Unexpected store type '{0}'.", storeType));
			}
		} 

		/// <summary>
		/// Chooses the string store type. A named type is kept with its length clamped to that
		/// type's limit; an unnamed one is chosen from Unicode, fixed-length and length facets. An
		/// unbounded or valueless MaxLength counts as int.MaxValue.
		/// </summary>
		private TypeUsage GetEdmStringType(TypeUsage type, ReadOnlyMetadataCollection<Facet> typeFacets, string storeTypeName)
		{
			int maxlength = int.MaxValue;
			Facet maxLengthFacet = typeFacets[EdmFacetNames.MaxLengthFacet];

			if (!maxLengthFacet.IsUnbounded && maxLengthFacet.Value != null)
				maxlength = (int)maxLengthFacet.Value;
			OracleStoreType oracleStoreType = OracleStoreType.Unknown;
			bool isTTOracleLite = false;
			if (storeTypeName != null)
			{
				switch (storeTypeName)
				{
					case "nclob":
						oracleStoreType = OracleStoreType.NClob;
						break;
					case "clob":
						oracleStoreType = OracleStoreType.Clob;
						break;
					case "nvarchar2":
						oracleStoreType = OracleStoreType.NVarChar;
						// For "nvarchar2", a length above DateScale is replaced by
						// TimestampPrecision.
						if (maxlength > CurrentOracleOptions.DateScale)
							maxlength = CurrentOracleOptions.TimestampPrecision;
						break;
					case "varchar2":
						oracleStoreType = OracleStoreType.VarChar;
						if (maxlength > CurrentOracleOptions.MaxVarcharLength)
							maxlength = CurrentOracleOptions.MaxVarcharLength;
						break;
					case "nchar":
						oracleStoreType = OracleStoreType.NChar;
						if (maxlength > CurrentOracleOptions.NumericScale)
							maxlength = CurrentOracleOptions.NumericScale;
						break;
					case "char":
						oracleStoreType = OracleStoreType.Char;
						if (maxlength > CurrentOracleOptions.NumberPrecision)
							maxlength = CurrentOracleOptions.NumberPrecision;
						break;
					case "xmltype":
						oracleStoreType = OracleStoreType.XmlType;
						break;
					// TimesTen string names set the store kind but keep the requested length, and
					// are marked so that the tt_ name is emitted below.
					case "tt_nvarchar":
						oracleStoreType = OracleStoreType.NVarChar;
						isTTOracleLite = true;
						break;
					case "tt_varchar":
						oracleStoreType = OracleStoreType.VarChar;
						isTTOracleLite = true;
						break;
					case "tt_nchar":
						oracleStoreType = OracleStoreType.NChar;
						isTTOracleLite = true;
						break;
					case "tt_char":
						oracleStoreType = OracleStoreType.Char;
						isTTOracleLite = true;
						break;
				}
			}
			if (oracleStoreType == OracleStoreType.Unknown)
			{
				bool isFixedLength = false;
				isFixedLength = typeFacets[EdmFacetNames.FixedLengthFacet].Value != null && (bool)typeFacets[EdmFacetNames.FixedLengthFacet].Value;
				bool isUnicode = true;
				// UseNonUnicodeStrings overrides the facet; otherwise a null Unicode facet counts
				// as Unicode.
				if (OracleEntityProviderConfig.Instance.CodeFirstOptions.UseNonUnicodeStrings)
					isUnicode = false;
				else
					isUnicode = typeFacets[EdmFacetNames.UnicodeFacet].Value == null || (bool)typeFacets[EdmFacetNames.UnicodeFacet].Value;
				
				if (isUnicode)
				{
					// When non-LOB strings are required, by configuration or because the server is
					// TimesTen without IsTimesTenAtLeast11_2_2, the length is clamped first so the
					// limit test below can never pick NCLOB or CLOB.
					if (OracleEntityProviderConfig.Instance.CodeFirstOptions.UseNonLobStrings ||
						(CurrentOracleOptions.ServerType == OracleServerType.TimesTen && !CurrentOracleOptions.IsTimesTenAtLeast11_2_2))
					{
						if (maxlength > CurrentOracleOptions.DateScale)
							maxlength = CurrentOracleOptions.TimestampPrecision;
					}
					// An unbounded Unicode string (int.MaxValue) without the non-LOB option
					// exceeds DateScale and becomes NCLOB; a shorter one becomes NCHAR if
					// fixed-length, else NVARCHAR2.
					if (maxlength > CurrentOracleOptions.DateScale)
						oracleStoreType = OracleStoreType.NClob;
					else
						if (isFixedLength)
						oracleStoreType = OracleStoreType.NChar;
					else
						oracleStoreType = OracleStoreType.NVarChar;
				}
				else
				{
					if (OracleEntityProviderConfig.Instance.CodeFirstOptions.UseNonLobStrings ||
						(CurrentOracleOptions.ServerType == OracleServerType.TimesTen && !CurrentOracleOptions.IsTimesTenAtLeast11_2_2))
					{
						if (maxlength > CurrentOracleOptions.MaxVarcharLength)
							maxlength = CurrentOracleOptions.MaxVarcharLength;
					}
					if (maxlength > CurrentOracleOptions.MaxVarcharLength)
						oracleStoreType = OracleStoreType.Clob;
					else
						if (isFixedLength)
						oracleStoreType = OracleStoreType.Char;
					else
						oracleStoreType = OracleStoreType.VarChar;
				}
			}
			TypeUsage result;
			switch (oracleStoreType)
			{
				case OracleStoreType.NClob:
					// LOB and XML types are created without a max length; the others carry the
					// clamped length.
					result = CreateStringType("nclob", true, false, null, (int)oracleStoreType);
					break;
				case OracleStoreType.Clob:
					result = CreateStringType("clob", false, false, null, (int)oracleStoreType);
					break;
				case OracleStoreType.NVarChar:
					if (isTTOracleLite)
					{
						result = CreateStringType("tt_nvarchar", true, false, new int?(maxlength), (int)oracleStoreType);
					}
					else
					{
						result = CreateStringType("nvarchar2", true, false, new int?(maxlength), (int)oracleStoreType);
					}
					break;
				case OracleStoreType.VarChar:
					if (isTTOracleLite)
					{
						result = CreateStringType("tt_varchar", true, false, new int?(maxlength), (int)oracleStoreType);
					}
					else
					{
						result = CreateStringType("varchar2", false, false, new int?(maxlength), (int)oracleStoreType);
					}
					break;
				case OracleStoreType.NChar:
					if (isTTOracleLite)
					{
						result = CreateStringType("tt_nchar", true, false, new int?(maxlength), (int)oracleStoreType);
					}
					else
					{
						result = CreateStringType("nchar", true, true, new int?(maxlength), (int)oracleStoreType);
					}
					break;
				case OracleStoreType.Char:
					if (isTTOracleLite)
					{
						result = CreateStringType("tt_char", true, false, new int?(maxlength), (int)oracleStoreType);
					}
					else
					{
						result = CreateStringType("char", false, true, new int?(maxlength), (int)oracleStoreType);
					}
					break;
				case OracleStoreType.XmlType:
					result = CreateStringType("xmltype", true, false, null, (int)oracleStoreType);
					break;
				default:
					throw new InvalidOperationException();
			}
			return result;
		}

		/// <summary>
		/// Chooses "date" or "timestamp", or the tt_ forms. A known name decides the kind;
		/// otherwise configuration and an explicit precision of 0 select DATE.
		/// </summary>
		private TypeUsage GetEdmDateTimeType(TypeUsage type, ReadOnlyMetadataCollection<Facet> typeFacets, string storeTypeName)
		{
			byte scale = DefaultPrecision;
			// scaleSpecified is kept separately because an explicit precision of 0 selects DATE
			// below, while a missing facet must not.
			bool scaleSpecified = MetadataHelper.TryGetPrecision(type, out scale);
			if (!scaleSpecified)
				scale = DefaultPrecision;
			bool isTTOracleLite = false;
			OracleStoreType oracleStoreType = OracleStoreType.Unknown;
			if (storeTypeName != null)
			{
				switch (storeTypeName)
				{
					case "timestamp":
						oracleStoreType = OracleStoreType.TimeStamp;
						break;
					case "date":
						oracleStoreType = OracleStoreType.Date;
						break;
					case "tt_timestamp":
						oracleStoreType = OracleStoreType.TimeStamp;
						isTTOracleLite = true;
						break;
					case "tt_date":
						oracleStoreType = OracleStoreType.Date;
						isTTOracleLite = true;
						break;
				}
			}
			if (oracleStoreType == OracleStoreType.Unknown)
			{
				// For unnamed types the TimesTen forms follow the server type, so the same model
				// type gives "tt_timestamp" on TimesTen and "timestamp" on Oracle.
				isTTOracleLite = CurrentOracleOptions.ServerType == OracleServerType.TimesTen;
				if (OracleEntityProviderConfig.Instance.CodeFirstOptions.UseDateTimeAsDate)
					oracleStoreType = OracleStoreType.Date;
				else if (scaleSpecified && scale == 0)
					oracleStoreType = OracleStoreType.Date;
				else
					oracleStoreType = OracleStoreType.TimeStamp;
			}

			switch (oracleStoreType)
			{
				case OracleStoreType.Date:
					if (isTTOracleLite)
						return CreateDateTimeType("tt_date", null, (int)oracleStoreType);
					return CreateDateTimeType("date", null, (int)oracleStoreType);
				case OracleStoreType.TimeStamp:
					if (isTTOracleLite)
						return CreateDateTimeType("tt_timestamp", TtTimestampPrecision, (int)oracleStoreType);
					// Precision 3 gives "timestamp" with precision 3, while the default 7 omits
					// the facet so that the store default applies.
					if (scale != DefaultPrecision)
						return CreateDateTimeType("timestamp", scale, (int)oracleStoreType);
					return CreateDateTimeType("timestamp", null, (int)oracleStoreType);
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Every DateTimeOffset maps to "datetimeoffset", with a precision facet only when it
		/// differs from DefaultPrecision.
		/// </summary>
		private TypeUsage GetEdmDateTimeOffsetType(TypeUsage type, ReadOnlyMetadataCollection<Facet> typeFacets, string storeTypeName)
		{
			byte scale = DefaultPrecision;
			// A missing facet makes TryGetPrecision write 0, so the default is put back.
			if (!MetadataHelper.TryGetPrecision(type, out scale))
				scale = DefaultPrecision;
			if (scale != DefaultPrecision)
				return CreateDateTimeOffsetType("datetimeoffset", scale, 27);
			return CreateDateTimeOffsetType("datetimeoffset", null, 27);
		}

		/// <summary>
		/// Chooses the binary store type. Named raw and long raw types are honored on any server,
		/// binary and varbinary only on TimesTen, and everything else becomes a BLOB or an
		/// unbounded varbinary depending on the server.
		/// </summary>
		private TypeUsage GetEdmBinaryType(TypeUsage type, ReadOnlyMetadataCollection<Facet> typeFacets, string storeTypeName)
		{
			int maxlength = int.MaxValue;
			bool isFixedLength = typeFacets[EdmFacetNames.FixedLengthFacet].Value != null ? (bool)typeFacets[EdmFacetNames.FixedLengthFacet].Value : false;
			Facet maxLengthFacet = typeFacets[EdmFacetNames.MaxLengthFacet];

			if (!maxLengthFacet.IsUnbounded && maxLengthFacet.Value != null)
				maxlength = (int)maxLengthFacet.Value;
			if (storeTypeName == "raw")
			{
				// A raw longer than MaxBinaryLength, or an unbounded one (int.MaxValue), is
				// created without a max length rather than being clamped.
				if (maxlength > CurrentOracleOptions.MaxBinaryLength)
					return CreateBinaryType("raw", false, null, 22);
				return CreateBinaryType("raw", false, maxlength, 22);
			}
			if (storeTypeName == "long raw")
			{
				return CreateBinaryType("long raw", false, null, 15);
			}
			if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen)
			{
				if (storeTypeName == "binary")
				{
					if (maxlength > CurrentOracleOptions.MaxBinaryLength)
						return CreateBinaryType("binary", false, null, 22);
					return CreateBinaryType("binary", false, maxlength, 22);
				}
				if (storeTypeName == "varbinary")
				{
					if (maxlength > 4194304)
						return CreateBinaryType("varbinary", false, null, 22);
					return CreateBinaryType("varbinary", false, maxlength, 22);
				}
			}

			// BLOB is used on Oracle and on TimesTen when IsTimesTenAtLeast11_2_2; other TimesTen
			// servers get unbounded varbinary, and any other server type throws.
			if (CurrentOracleOptions.ServerType == OracleServerType.Oracle || CurrentOracleOptions.IsTimesTenAtLeast11_2_2)
				return CreateBinaryType("blob", false, null, 3);
			if (CurrentOracleOptions.ServerType == OracleServerType.TimesTen)
				return CreateBinaryType("varbinary", false, null, 22);
			throw ExceptionFactory.CreateUnexpectedServerTypeException(CurrentOracleOptions.ServerType);
		}

		internal int MaxTypeNameLength
		{
			get
			{
				return 28;
			}
		}

		/// <summary>
		/// Returns length of max type.
		/// </summary>
		/// <param name="storeTypeName">Type name.</param>
		/// <param name="isUnicode">true for Unicode type, false otherwise.</param>
		/// <returns>length of max type.</returns>
		internal static int GetMaxLength(string storeTypeName, out bool isUnicode)
		{
			switch (storeTypeName)
			{
				case "clob":
					isUnicode = false;
					return 2147483643;
				case "nclob":
					isUnicode = true;
					return 2147483646;
				case "xmltype":
					isUnicode = true;
					return 2147483642;
				case "long":
					isUnicode = false;
					return 2147483645;
				default:
					throw new ArgumentException(string.Format("Unexpected storeTypeName '{0}'.", storeTypeName));
			}
		}

		/// <summary>
		/// Every server-type, version and length-limit check in this class reads through this cast
		/// of the base storage.
		/// </summary>
		internal OracleServerVersionBase CurrentOracleOptions
		{
			get { return (OracleServerVersionBase)base.GetStorage(); }
		}

		/// <summary>
		/// Applied once per construction by GetManifest: it edits or drops type nodes for the
		/// server type and drops spatial function nodes before the base class parses the manifest.
		/// </summary>
		private class OracleManifestXmlRewriter : ManifestFilter
		{
			private OracleServerVersionBase serverVersion;
			private bool columnTypeCasingConventionDefault;

			public OracleManifestXmlRewriter(OracleServerVersionBase serverVersion, bool columnTypeCasingConventionDefault)
			{
				this.serverVersion = serverVersion;
				this.columnTypeCasingConventionDefault = columnTypeCasingConventionDefault;
			}

			/// <summary>
			/// The attribute holds the type's name. Setting drop and returning skips all later
			/// edits, including the lowercasing at the end.
			/// </summary>
			protected override void ShouldRemoveTypeNode(XmlNode node, XmlAttribute attribute, ref bool drop)
			{
				String dataTypeValue = attribute.Value;
				if (serverVersion.ServerType == OracleServerType.Oracle)
				{
					// Spatial types and names in PrimitiveStoreTypeNames are removed from the
					// Oracle manifest.
					if (dataTypeValue == "sdo_geometry" || dataTypeValue == "sdo_geography")
					{
						drop = true;
						return;
					}

					if (StoreTypeNames.PrimitiveStoreTypeNames.Contains(dataTypeValue))
					{
						drop = true;
						return;
					}

					// Oracle (12c) supports VARCHAR2, NVARCHAR2, RAW up to 32 767 Bytes
					if (serverVersion.IsOracle12OrLater && (dataTypeValue == "VARCHAR2" || dataTypeValue == "NVARCHAR2" || dataTypeValue == "RAW"))
					{
						XmlNode maxLengthFacetDescription = node["FacetDescriptions"][EdmFacetNames.MaxLengthFacet];
						maxLengthFacetDescription.Attributes[EdmFacetNames.MaximumFacet].Value = "32767";

						// With extended string size, the default length also rises: 16383 for
						// NVARCHAR2 and 32767 for VARCHAR2 and RAW.
						if (OracleEntityProviderConfig.Instance.DatabaseScript.Column.MaxStringSize == OracleMaxStringSize.Extended)
						{
							XmlAttribute maxValueAttr = maxLengthFacetDescription.Attributes[EdmFacetNames.DefaultValueFacet];
							if (dataTypeValue == "NVARCHAR2")
								maxValueAttr.Value = "16383";
							else
								maxValueAttr.Value = "32767";
						}

					}
				}
				else if (serverVersion.ServerType == OracleServerType.TimesTen)
				{
					if (StoreTypeNames.UnsupportedStoreTypeNames.Contains(dataTypeValue))
					{
						drop = true;
						return;
					}

					// Only the four character types get a limit here; others keep -1 and their
					// maximum facet is left unchanged.
					int maxLength = -1;

					switch (dataTypeValue)
					{
						case "VARCHAR2":
							maxLength = serverVersion.MaxVarcharLength;
							break;
						case "NVARCHAR2":
							maxLength = serverVersion.DateScale;
							break;
						case "CHAR":
							maxLength = serverVersion.NumberPrecision;
							break;
						case "NCHAR":
							maxLength = serverVersion.NumericScale;
							break;
					}

					if (maxLength > 0)
					{
						XmlAttribute maxValueAttr = node["FacetDescriptions"][EdmFacetNames.MaxLengthFacet].Attributes[EdmFacetNames.MaximumFacet];
						maxValueAttr.Value = maxLength.ToString(CultureInfo.InvariantCulture);
					}
				}
				else
				{
					throw ExceptionFactory.CreateUnexpectedServerTypeException(serverVersion.ServerType);
				}

				// Lowercasing runs last, after the name comparisons above, which therefore always
				// see the manifest's original casing.
				if (columnTypeCasingConventionDefault)
					attribute.Value = attribute.Value.ToLowerInvariant();
			}

			/// <summary>
			/// Removes every function whose name starts with "SDO_", on all server types.
			/// </summary>
			protected override void ShouldRemoveFunctionNode(XmlAttribute attribute, ref bool drop)
			{
				if (attribute.Value.StartsWith("SDO_"))
				{
					drop = true;
					return;
				}
			}
		}
	}
}
