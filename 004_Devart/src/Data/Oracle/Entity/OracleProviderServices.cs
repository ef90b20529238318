/*
 * Maps Entity Framework primitive types to Oracle and TimesTen store types, in both directions,
 * and turns store types into DDL column type text. The constructor loads the embedded manifest XML
 * and passes it through ManifestRewriter. The rewriter drops store types the server cannot use,
 * adjusts MaxLength limits, and can lowercase type names. GetEdmType maps a store type to an EDM
 * usage by its lowercase name. CreateStoreTypeUsage maps the other way by PrimitiveTypeKind,
 * handing strings, binaries and dates to private helpers. BuildStoreTypeName produces the final
 * column text, including an identity suffix for integer keys. GetStoreTypes and GetStoreFunctions
 * rename EF metadata objects in place through reflection on non-public members. Server facts such
 * as type, version, length limits and LOB support come from GetServerInfo.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Devart.Common.Entity;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  using PrimitiveTypeKind = System.Data.Entity.Core.Metadata.Edm.PrimitiveTypeKind;

  internal partial class OracleProviderServices : ProviderManifestBase2
  {
    /// <summary>
    /// GetProviderManifest is a static call inside the base initializer, so the manifest is pruned
    /// and rewritten before the base constructor receives it.
    /// </summary>
    public OracleProviderServices(CommandContext storeConnectionInfo)
      : base(storeConnectionInfo, GetProviderManifest(storeConnectionInfo))
    {
    }

    private static XmlReader GetProviderManifest(CommandContext storeConnectionInfo)
    {
      // The casing decision has three steps. A bool supplied by the connection context wins.
      // Otherwise a true config flag gives true. Otherwise the result is true only when a
      // migrations stack is detected. Example: context value null, config flag false, called from
      // EF migrations under Visual Studio, gives true, so the rewriter lowercases every kept store
      // type name.
      bool threadColumnTypeCasingConventionCompatibility =
        (storeConnectionInfo.ThreadColumnTypeCasingConventionCompatibilityServer is bool)
        ? (bool)storeConnectionInfo.ThreadColumnTypeCasingConventionCompatibilityServer
        : OracleEntityProviderConfig.Instance.CodeFirstOptions.ThreadColumnTypeCasingConventionCompatibility
          ? true
          : IsRunningMigrations();

      // The manifest is an embedded resource opened by the base class; it is read once per
      // construction.
      var xmlReader = ProviderManifestBase2.OpenManifestResource("Devart.Data.Oracle.Entity.ProviderManifest.ProviderManifest.xml");
      var transformXmlReader = new ManifestRewriter(storeConnectionInfo,
        threadColumnTypeCasingConventionCompatibility);

      // The rewriter's overrides below decide per type and per function what is dropped or edited,
      // and the pruned reader is what the base manifest is built from.
      return transformXmlReader.PruneManifest(xmlReader);
    }

    /// <summary>
    /// When casing compatibility is off in config and migrations are running, each store type whose
    /// name has upper-case letters is renamed in place to lower case. The returned collection is
    /// the base one, with its elements mutated.
    /// </summary>
    public override ReadOnlyCollection<PrimitiveType> GetStoreTypes()
    {
      var storeTypes = base.GetStoreTypes();
      if (!OracleEntityProviderConfig.Instance.CodeFirstOptions.ThreadColumnTypeCasingConventionCompatibility
          && IsRunningMigrations())
      {
        // Reflection handles are looked up lazily, on the first type that needs renaming, and
        // reused for the rest. If no name needs changing, no reflection is done.
        FieldInfo fi_Name = null;
        PropertyInfo pi_CacheIdentity = null;
        foreach (var storeType in storeTypes)
        {
          var lowerName = storeType.Name.ToLowerInvariant();
          // Only names that change when lowercased are touched. Example: "VARCHAR2" becomes
          // "varchar2", while "raw" is left as it is.
          if (storeType.Name != lowerName)
          {
            if (fi_Name == null)
            {
              if (storeType == null)
                throw new InvalidOperationException("Unexpected EdmType.");

              fi_Name = typeof(EdmType)
                .GetField("_name", BindingFlags.Instance | BindingFlags.NonPublic);
            }

            // Writes the non-public _name field of EdmType directly, because the public Name
            // cannot be set.
            fi_Name.SetValue(storeType, lowerName);

            if (pi_CacheIdentity == null)
            {
              pi_CacheIdentity = typeof(EdmType)
                .GetProperty("CacheIdentity", BindingFlags.Instance | BindingFlags.NonPublic);
            }

            // The non-public CacheIdentity property is set to null together with the rename.
            pi_CacheIdentity.SetValue(storeType, null, null);
          }
        }
      }
      return storeTypes;
    }

    /// <summary>
    /// Returns true only when the host tool is Visual Studio or EF6 and the current stack trace
    /// text contains the migrations namespace or CodeFirstCachedMetadataWorkspace. Under any other
    /// host it returns false without reading the stack.
    /// </summary>
    internal static bool IsRunningMigrations()
    {
      bool executedFromVsEfDesignTimeCode = false;

      if (HostToolDetector.Current == HostToolKind.VisualStudio ||
          HostToolDetector.Current == HostToolKind.EntityFramework6)
      {
        // Environment.StackTrace builds the whole trace as a string on each call, so this check
        // costs more than a flag lookup.
        var stackTrace = Environment.StackTrace;
        executedFromVsEfDesignTimeCode =
          stackTrace.Contains("System.Data.Entity.Migrations")
          || stackTrace.Contains("System.Data.Entity.Internal.CodeFirstCachedMetadataWorkspace");
      }

      return executedFromVsEfDesignTimeCode;
    }

    /// <summary>
    /// Maps a store type usage to a conceptual usage. Numeric, bool, time, date, guid, cursor and
    /// spatial cases return straight from the switch. String and binary cases only collect a
    /// length, fixed-length flag and unicode flag, and then fall to the shared tail that builds the
    /// usage.
    /// </summary>
    public override TypeUsage GetEdmType(TypeUsage storeType)
    {
      if (storeType == null)
        throw new ArgumentNullException(nameof(storeType));

      // Lowering the name makes the lookup and the switch case-insensitive. "VARCHAR2" and
      // "varchar2" both reach the varchar2 case. A name missing from the map throws before the
      // switch is reached.
      var name = storeType.EdmType.Name.ToLowerInvariant();
      PrimitiveType primitiveType;
      if (!StoreTypeNameToEdmPrimitiveType.TryGetValue(name, out primitiveType))
        throw ProviderManifestBase2.CreateUnsupportedTypeException(name);

      // p is the max length passed to the string or binary factory. isFl is its fixed-length
      // argument. isStoreTypeFixedSize picks the factory overload that takes no max length at all.
      var p = 0;

      var isFl = true;

      var isUnicode = false;

      var isStoreTypeFixedSize = true;

      PrimitiveTypeKind primitiveTypeKind;
      switch (name)
      {
        #region numeric

        // Precision and scale facets are copied only when both are present. Example: a decimal
        // with precision 10 but no scale facet gets the default decimal usage, not (10, 0).
        case "float":
        case "real":
        case "binary_float":
        case "binary_double":
        case "decimal":
        case "tt_decimal":
          byte precision, scale;

          if (EdmMetadataHelper.TryGetPrecision(storeType, out precision) && EdmMetadataHelper.TryGetScale(storeType, out scale))
            return TypeUsage.CreateDecimalTypeUsage(primitiveType, precision, scale);

          return TypeUsage.CreateDecimalTypeUsage(primitiveType);
        // Integer and floating kinds carry no facets, so the default usage of the mapped primitive
        // type is enough.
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
          return TypeUsage.CreateDefaultTypeUsage(primitiveType);

        #endregion

        #region bool

        case "bool":
        case "pl/sql boolean":
        case "yes no char as boolean":
          
          return TypeUsage.CreateDefaultTypeUsage(primitiveType);

        #endregion

        #region string

        // isStoreTypeFixedSize is cleared so the tail passes p. Fixed-length semantics are carried
        // by isFl = true instead.
        case "char":
        case "tt_char":
          primitiveTypeKind = PrimitiveTypeKind.String;
          isStoreTypeFixedSize = false;

          // If storeTypeName == "Char" and the store type facet for MaxLength is present,
          // let p be the public (client) value of the MaxLength facet of storeType,
          // otherwise let p = ConnInfo._maxAnsiStringSize.
          if (!EdmMetadataHelper.TryGetMaxLength(storeType, out p))
            p = GetServerInfo.MaxVarcharLength;

          isFl = true;
          isUnicode = false;
          
          break;

        case "nchar":
        case "tt_nchar":
          primitiveTypeKind = PrimitiveTypeKind.String;
          isStoreTypeFixedSize = false;

          // If storeTypeName == "NChar" and the store type facet for MaxLength is present,
          // let p the public (client) value of the MaxLength facet of storeType,
          // otherwise let p = ConnInfo._maxNationalStringSize.
          if (!EdmMetadataHelper.TryGetMaxLength(storeType, out p))
            p = GetServerInfo.MaxNVarcharLength;
          
          isFl = true;
          isUnicode = true;
          break;

        // varchar2 differs from char only in isFl being false. The length fallback is the server's
        // MaxStringLength.
        case "varchar2":
        case "tt_varchar":
          primitiveTypeKind = PrimitiveTypeKind.String;
          isStoreTypeFixedSize = false;

          // If storeTypeName == "VarChar" and the storeType facet for MaxLength is present,
          // let p be the public (client) value of the MaxLength facet of storeType,
          // otherwise let p = ConnInfo._maxAnsiVarcharSize.
          if (!EdmMetadataHelper.TryGetMaxLength(storeType, out p))
            p = GetServerInfo.MaxStringLength;
          
          isFl = false;
          isUnicode = false;
          break;

        case "nvarchar2":
        case "tt_nvarchar":
          primitiveTypeKind = PrimitiveTypeKind.String;
          isStoreTypeFixedSize = false;

          // If storeTypeName == "NVarchar" and the store type facet for MaxLength is present,
          // let p be the public (client) value of the MaxLength facet of storeType,
          // otherwise let p = ConnInfo._maxNationalVarcharSize.
          if (!EdmMetadataHelper.TryGetMaxLength(storeType, out p))
            p = GetServerInfo.MaxNCharLength;
          
          isFl = false;
          isUnicode = true;
          break;

        // long
        case "nclob":
        case "clob":
        case "long":
        case "xmltype":
          primitiveTypeKind = PrimitiveTypeKind.String;
          isStoreTypeFixedSize = false;

          p = GetLobMaxLength(name, out isUnicode);
          isFl = false;
          break;

        #endregion

        #region DbInterval

        // Both interval day to second and time map to a time usage with no precision.
        case "interval day to second":
        case "time":
          
          // no facets
          return TypeUsage.CreateTimeTypeUsage(primitiveType, null);

        #endregion

        #region DbDateTime

        // The precision facet of the store type becomes the offset usage's precision. Without it,
        // 7 is used.
        case "datetimeoffset":
          
          byte datetimeOffsetStoreScale;
          
          if (EdmMetadataHelper.TryGetPrecision(storeType, out datetimeOffsetStoreScale))
            return TypeUsage.CreateDateTimeOffsetTypeUsage(primitiveType, datetimeOffsetStoreScale);

          return TypeUsage.CreateDateTimeOffsetTypeUsage(primitiveType, 7);

        // The timestamp family uses the precision facet when present, else 7. Example: "timestamp"
        // with precision 3 gives a DateTime usage of precision 3.
        case "timestamp":
        case "timestamp with time zone":
        case "timestamp with local time zone":
 
          byte timestampStoreScale;
          
          if (EdmMetadataHelper.TryGetPrecision(storeType, out timestampStoreScale))
            return TypeUsage.CreateDateTimeTypeUsage(primitiveType, timestampStoreScale);

          return TypeUsage.CreateDateTimeTypeUsage(primitiveType, 7);
        
        // TimesTen timestamps always get precision 6, whatever facets the store type has.
        case "tt_timestamp":
          
          return TypeUsage.CreateDateTimeTypeUsage(primitiveType, 6);

        // Oracle and TimesTen date carry no fractional seconds, so precision 0 is fixed.
        case "date":
        case "tt_date":
          
          // no precision in server date data type
          return TypeUsage.CreateDateTimeTypeUsage(primitiveType, 0);

        // Year-to-month intervals surface as non-unicode variable strings with a fixed length of
        // 40.
        case "interval year to month":
          
          primitiveTypeKind = PrimitiveTypeKind.String;
          isStoreTypeFixedSize = false;
          
          // 'storeInfo.kMaxLengthForIntervalYMStringRepresentation';
          p = 40;
          
          isFl = false;
          isUnicode = false;
          break;

        #endregion

        #region binary

        // blob keeps isStoreTypeFixedSize true, so the tail uses the binary overload without a max
        // length.
        case "blob":

          primitiveTypeKind = PrimitiveTypeKind.Binary;

          isStoreTypeFixedSize = true;
          
          isFl = false;
          break;

        // raw takes MaxLength from the facet, else from the server's MaxRawLength. It is
        // non-fixed, so the tail passes that length.
        case "raw":

          primitiveTypeKind = PrimitiveTypeKind.Binary;

          // If storeTypeName == "RAW" and the store type facet for MaxLength is present,
          // let p the public (client) value of the MaxLength facet of storeType,
          // otherwise let p = ConnInfo._maxRawSize 
          if (!EdmMetadataHelper.TryGetMaxLength(storeType, out p))
            p = GetServerInfo.MaxRawLength; 
          
          isStoreTypeFixedSize = false;
          isFl = false;
          break;

        // long raw has no length facet; it always reports Int32.MaxValue.
        case "long raw":

          primitiveTypeKind = PrimitiveTypeKind.Binary;

          // If storeTypeName == "LongRaw", let p = Int32.MaxValue.        
          p = Int32.MaxValue;

          isStoreTypeFixedSize = false;
          isFl = false; 
          break;

        // TimesTen binary follows the same length rule as raw, including the MaxRawLength
        // fallback.
        case "binary":

          primitiveTypeKind = PrimitiveTypeKind.Binary;

          // If storeTypeName == "Binary" and the store type facet for MaxLength is present,
          // let p the public (client) value of the MaxLength facet of storeType,
          // otherwise let p = ConnInfo._maxRawSize 
          if (!EdmMetadataHelper.TryGetMaxLength(storeType, out p))
            p = GetServerInfo.MaxRawLength; 
          
          isStoreTypeFixedSize = false;
          isFl = false; 
          break;

        // varbinary falls back to 4194304. GetBinaryUsageType uses the same limit when choosing
        // whether to keep a length.
        case "varbinary":

          primitiveTypeKind = PrimitiveTypeKind.Binary;

          // If storeTypeName == "VarBinary" and the store type facet for MaxLength is present,
          // let p the public (client) value of the MaxLength facet of storeType,
          // otherwise let p = 4194304            
          if (!EdmMetadataHelper.TryGetMaxLength(storeType, out p))
            p = 4194304; 

          isStoreTypeFixedSize = false;
          isFl = false;  
          break;

        #endregion
     
        #region string

        // rowid is a non-unicode fixed-length string of 18. urowid below is a unicode fixed-length
        // string of 4000.
        case "rowid":

          primitiveTypeKind = PrimitiveTypeKind.String;

          // If storeTypeName == "RowId", let p = 18.
          p = 18;
          
          isStoreTypeFixedSize = false;
          isFl = true;
          isUnicode = false;
          break;

        case "urowid":

          primitiveTypeKind = PrimitiveTypeKind.String;

          // If storeTypeName == "URowId", let p = 4000.
          p = 4000;

          isStoreTypeFixedSize = false;
          isFl = true;
          isUnicode = true;
          break;

        #endregion
       
        #region guid

        case "guid":

          return TypeUsage.CreateDefaultTypeUsage(primitiveType);

        #endregion

        #region string

        // The length is MaxLength_RawGuidAsString, the marker size code, rather than a real
        // character count.
        case "raw guid as string":
          
          primitiveTypeKind = PrimitiveTypeKind.String;
          isStoreTypeFixedSize = false;

          p = MaxLength_RawGuidAsString;

          isFl = false;
          isUnicode = false;
          break;

        #endregion

        #region refcursor

        // Both cursor kinds surface as a fixed-length binary usage of length 1000.
        case "ref cursor":
        case "returning ref cursor":
          return TypeUsage.CreateBinaryTypeUsage(primitiveType, true, 1000);

        #endregion


        #region spatial

        case "sdo_geometry":
        case "sdo_geography":

          return TypeUsage.CreateDefaultTypeUsage(primitiveType);

        #endregion

        // A name that is in the lookup map but has no case here also ends as an unsupported type.
        default:

          throw ProviderManifestBase2.CreateUnsupportedTypeException(name);
      }

      // Every case that breaks out of the switch sets primitiveTypeKind to String or Binary. The
      // final throw is reached only if a breaking case sets some other kind.
      if (primitiveTypeKind == PrimitiveTypeKind.Binary)
      {
        if (isStoreTypeFixedSize)
        {
          return TypeUsage.CreateBinaryTypeUsage(primitiveType, isFl);        
        }

        return TypeUsage.CreateBinaryTypeUsage(primitiveType, isFl, p);
      }
      
      if (primitiveTypeKind == PrimitiveTypeKind.String)
      {
        if (isStoreTypeFixedSize)
        {
          return TypeUsage.CreateStringTypeUsage(primitiveType, isUnicode, isFl);
        }

        return TypeUsage.CreateStringTypeUsage(primitiveType, isUnicode, isFl, p);
      }

      throw ProviderManifestBase2.CreateUnsupportedTypeException(name);
    }

    /// <summary>
    /// Picks the store type for a conceptual usage. An explicit store type name wins; otherwise the
    /// name is derived from edmType and may be null. TimesTen-specific names are chosen only when
    /// the server is TimesTen and the derived name matches exactly. In all other cases the Oracle
    /// default for the kind is used.
    /// </summary>
    internal override TypeUsage CreateStoreTypeUsage(TypeUsage edmType, PrimitiveTypeKind primitiveTypeKind, string storeTypeName)
    {
      // Example: storeTypeName "" or null with edmType in this provider's namespace gives the
      // lowercased EdmType name. For an EdmType from another namespace it gives null, so the
      // helpers fall back to facet-based choices.
      string typeName = !String.IsNullOrEmpty(storeTypeName)
        ? storeTypeName
        : GetStoreTypeName(edmType);

      var facets = edmType.Facets;


      switch (primitiveTypeKind)
      {
        case PrimitiveTypeKind.Binary:
          return GetBinaryUsageType(edmType, facets, typeName);

        // Boolean maps to "bool" unless the name asks for the char-based boolean form.
        case PrimitiveTypeKind.Boolean:
          if (typeName == "yes no char as boolean")
            return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["yes no char as boolean"]);

          return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["bool"]);

        case PrimitiveTypeKind.SByte:
          return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["sbyte"]);
        case PrimitiveTypeKind.Byte:
          // "tt_tinyint" is honoured only on TimesTen. On Oracle the same name falls through to
          // "byte".
          if (GetServerInfo.ServerType == OracleServerType.TimesTen && typeName == "tt_tinyint")
            return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["tt_tinyint"]);
            
          return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["byte"]);

        case PrimitiveTypeKind.DateTime:
          return GetDateTimeUsageType(edmType, facets, typeName);

        case PrimitiveTypeKind.DateTimeOffset:
          return GetDateTimeOffsetUsageType(edmType, facets, typeName);

        // Time maps to interval day to second on Oracle and to time on TimesTen. Any other server
        // type throws NotSupported.
        case PrimitiveTypeKind.Time:
          if (GetServerInfo.ServerType == OracleServerType.Oracle)
            return TypeUsage.CreateTimeTypeUsage(StoreTypeNameToStorePrimitiveType["interval day to second"], null);

          if (GetServerInfo.ServerType == OracleServerType.TimesTen)
            return TypeUsage.CreateTimeTypeUsage(StoreTypeNameToStorePrimitiveType["time"], null);        

          throw OracleErrorFactory.NotSupported(GetServerInfo.ServerType);

        case PrimitiveTypeKind.Decimal:
          // "decimal", "tt_decimal"
          
          byte decimalPrecision, decimalScale;
          // Missing facets default to precision 18 and scale 0. Example: a decimal with no facets
          // becomes decimal(18, 0). One with precision 10 and scale 2 keeps (10, 2).
          if (!EdmMetadataHelper.TryGetPrecision(edmType, out decimalPrecision))
            decimalPrecision = 18;

          if (!EdmMetadataHelper.TryGetScale(edmType, out decimalScale))
            decimalScale = 0;


          if (GetServerInfo.ServerType == OracleServerType.TimesTen && typeName == "tt_decimal")
            return             
              TypeUsage.CreateDecimalTypeUsage(
                (PrimitiveType) StoreTypeNameToStorePrimitiveType["tt_decimal"],
                decimalPrecision,
                decimalScale);

          return
            TypeUsage.CreateDecimalTypeUsage(
              (PrimitiveType) StoreTypeNameToStorePrimitiveType["decimal"],
              decimalPrecision,
              decimalScale);

        case PrimitiveTypeKind.Double:
          return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["double"]);
        case PrimitiveTypeKind.Single:
          return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["single"]);
        case PrimitiveTypeKind.Guid:
          return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["guid"]);
        case PrimitiveTypeKind.Int16:
          if (GetServerInfo.ServerType == OracleServerType.TimesTen && typeName == "tt_smallint")
            return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["tt_smallint"]);

          return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["int16"]);
        case PrimitiveTypeKind.Int32:
          if (GetServerInfo.ServerType == OracleServerType.TimesTen && typeName == "tt_integer")
            return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["tt_integer"]);

          return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["int"]);
        case PrimitiveTypeKind.Int64:
          if (GetServerInfo.ServerType == OracleServerType.TimesTen && typeName == "tt_bigint")
            return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["tt_bigint"]);

          return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["int64"]);
        
        case PrimitiveTypeKind.String:
          return GetStringTypeUsage(edmType, facets, typeName);
        
        // All geometry subkinds share sdo_geometry, and all geography subkinds share
        // sdo_geography, so the subkind is not kept in the store type.
        case PrimitiveTypeKind.Geometry:
        case PrimitiveTypeKind.GeometryPoint:
        case PrimitiveTypeKind.GeometryLineString:
        case PrimitiveTypeKind.GeometryPolygon:
        case PrimitiveTypeKind.GeometryMultiPoint:
        case PrimitiveTypeKind.GeometryMultiLineString:
        case PrimitiveTypeKind.GeometryMultiPolygon:
        case PrimitiveTypeKind.GeometryCollection:
          return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["sdo_geometry"]);
        case PrimitiveTypeKind.Geography:
        case PrimitiveTypeKind.GeographyPoint:
        case PrimitiveTypeKind.GeographyLineString:
        case PrimitiveTypeKind.GeographyPolygon:
        case PrimitiveTypeKind.GeographyMultiPoint:
        case PrimitiveTypeKind.GeographyMultiLineString:
        case PrimitiveTypeKind.GeographyMultiPolygon:
        case PrimitiveTypeKind.GeographyCollection:
          return TypeUsage.CreateDefaultTypeUsage((PrimitiveType)StoreTypeNameToStorePrimitiveType["sdo_geography"]);

        default:
          throw ProviderManifestBase2.CreateNotSupportedTypeException(edmType, primitiveTypeKind);        
      }

    }

    /// <summary>
    /// Returns the store primitive type registered under storeTypeName in the store type map.
    /// </summary>
    internal PrimitiveType CreateUnsupportedTypeException(string storeTypeName)
    {
      return StoreTypeNameToStorePrimitiveType[storeTypeName];
    }

    /// <summary>
    /// Returns null for types outside NamespaceName. Otherwise it returns the EdmType name,
    /// lowercased unless the config casing-compatibility flag is set. Example: flag off, "VARCHAR2"
    /// gives "varchar2", matching the lowercase case labels in the helpers.
    /// </summary>
    string GetStoreTypeName(TypeUsage storeType)
    {
      if (storeType.EdmType.NamespaceName != NamespaceName)
        return null;
    
      var result = storeType.EdmType.Name;
      if (!OracleEntityProviderConfig.Instance.CodeFirstOptions.ThreadColumnTypeCasingConventionCompatibility)
      {
        result = result.ToLowerInvariant();
      }
      return result;
    }

    /// <summary>
    /// Store functions whose names start with "SqlServer_" are moved into the "SqlServer" namespace
    /// with the prefix removed. Example: "SqlServer_Abs" becomes namespace "SqlServer", name "Abs".
    /// All other functions are left untouched.
    /// </summary>
    public override ReadOnlyCollection<EdmFunction> GetStoreFunctions()
    {
      var storeFunctions = base.GetStoreFunctions();

      var edmFunctionType = typeof(EdmFunction);
      // The fields are looked up on the base type of EdmFunction, because that is where the name,
      // namespace and cache identity are stored.
      Type base_edmFunctionType = edmFunctionType.BaseType;
      {
        FieldInfo fi_NamespaceName = base_edmFunctionType.GetField("_namespace",
          BindingFlags.Instance | BindingFlags.NonPublic);
        FieldInfo fi_Name = base_edmFunctionType.GetField("_name", BindingFlags.Instance | BindingFlags.NonPublic);

        FieldInfo fi_CacheIdentity =
          base_edmFunctionType.GetField("<CacheIdentity>k__BackingField",
            BindingFlags.Instance | BindingFlags.NonPublic);

        // All three fields are checked before the loop, so an unexpected layout throws before any
        // function has been changed.
        if (fi_NamespaceName == null ||
            fi_Name == null ||
            fi_CacheIdentity == null)
        {
          // EF library is changed, but this library cannot manage it!
          throw new InvalidOperationException("Unexpected EdmFunction implementation.");
        }

        foreach (var storeFunction in storeFunctions)
        {
          if (storeFunction.Name.StartsWith("SqlServer_"))
          {
            fi_NamespaceName.SetValue(storeFunction, "SqlServer");

            string edmName = storeFunction.Name
              .Remove(0, "SqlServer_".Length);
            fi_Name.SetValue(storeFunction, edmName);

            // The CacheIdentity backing field is set to null together with the namespace and name
            // changes.
            fi_CacheIdentity.SetValue(storeFunction, null);
          }
        }
      }

      return storeFunctions;
    }


    protected override string ManifestTypeName
    {
      get { return "EdmWizard"; }
    }

    public override string NamespaceName
    {
      // GetStoreTypeName compares against this value to decide whether an EdmType belongs to this
      // provider.
      get { return "Devart.Data.Oracle"; }
    }

    /// <summary>
    /// Turns a store type usage into DDL column type text. DateTime and DateTimeOffset are
    /// formatted here with a precision. Every other kind starts from the base class's name and is
    /// rewritten by a fixed table, prefix rules and upper-casing. Integer primary keys can get an
    /// identity suffix.
    /// </summary>
    protected override string BuildStoreTypeName(
      TypeUsage edmType, bool isPrimaryKeyColumn, string databaseName)
    {
      // use precision for datetime store types if set
      PrimitiveType primitiveType = (PrimitiveType)edmType.EdmType;
      PrimitiveTypeKind primitiveTypeKind = primitiveType.PrimitiveTypeKind;
      string sPrimitiveTypeName = primitiveType.Name;

      if (primitiveTypeKind == PrimitiveTypeKind.DateTime ||
          primitiveTypeKind == PrimitiveTypeKind.DateTimeOffset)
      {
        // if Precision property was changed -> use this value,
        // else -> use maximum possible value (7)

        byte precision = 7;

        Facet facet;
        // Facet lookup is case-sensitive (ignoreCase false). A missing Precision facet keeps the
        // default 7.
        if (edmType.Facets.TryGetValue(FacetNames.Precision, false, out facet))
        {
          // Only a non-constant facet with a value replaces 7. A constant facet fixed by the
          // manifest never changes the precision.
          if (facet != null && !facet.Description.IsConstant && facet.Value != null)
            precision = (byte) facet.Value;
        }

        // Offsets ignore the primitive type name. Example: precision 3 gives "TIMESTAMP(3) WITH
        // TIME ZONE" on Oracle and "TIMESTAMP(3)" on TimesTen.
        if (primitiveTypeKind == PrimitiveTypeKind.DateTimeOffset)
        {
          if (GetServerInfo.ServerType == OracleServerType.Oracle)
          {
            return String.Format(CultureInfo.InvariantCulture,
                                 "TIMESTAMP({0}) WITH TIME ZONE", precision);
          }
          if (GetServerInfo.ServerType == OracleServerType.TimesTen)
          {
            return String.Format(CultureInfo.InvariantCulture,
              "TIMESTAMP({0})", precision);
          }

          throw OracleErrorFactory.NotSupported(GetServerInfo.ServerType);            
        }

        // On Oracle, precision 0 forces DATE for any DateTime store type, before the name switch
        // is reached.
        if (GetServerInfo.ServerType == OracleServerType.Oracle &&
            precision == 0)
        {
          return "DATE";
        }

        // Example: "timestamp with local time zone" with precision 4 gives "TIMESTAMP(4) WITH
        // LOCAL TIME ZONE". TimesTen date and timestamp names ignore precision.
        switch(sPrimitiveTypeName.ToLowerInvariant())
        {
          case "timestamp" :
            return String.Format(CultureInfo.InvariantCulture,
              "TIMESTAMP({0})", precision);
            
          case "timestamp with time zone" :
            return String.Format(CultureInfo.InvariantCulture,
              "TIMESTAMP({0}) WITH TIME ZONE", precision);

          case "timestamp with local time zone" :
            return String.Format(CultureInfo.InvariantCulture,
              "TIMESTAMP({0}) WITH LOCAL TIME ZONE", precision);

          case "date" :
            return "DATE";

          case "tt_date":
            return "TT_DATE";
          case "tt_timestamp":
            return "TT_TIMESTAMP";

          default:
            throw new InvalidOperationException(
              string.Format("Can't detect corresponding server data type for EdmType '{0}'.", sPrimitiveTypeName));
        }
      }

      // The rules below expect the base result in lowercase with parenthesised facets, such as
      // "int" or "decimal(10,2)".
      string typeName = base.BuildStoreTypeName(edmType, isPrimaryKeyColumn, databaseName);

      string sIdentitySuffix = string.Empty;

      // Only a primary key whose base name is exactly "int" or "int64" can get a suffix. The
      // server checks below still run for any primary key column and may throw.
      if (isPrimaryKeyColumn)
      {
        var primaryKeyNumericTypes = new[] 
        {
          "int", "int64"
        };

        var numericIdentityBehavior = OracleEntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior;

        // check Default value
        switch (numericIdentityBehavior)
        {
          // Default resolves to GeneratedByDefaultOnNullAsIdentity on version 12 or higher and to
          // None below that. ExplicitTriggerAndSequence also resolves to None, so no identity text
          // goes into the column type.
          case NumericIdentityBehavior.Default:
            // set default value, supported by this database
            numericIdentityBehavior = GetServerInfo.IsVersion12OrHigher
              ? NumericIdentityBehavior.GeneratedByDefaultOnNullAsIdentity
              : NumericIdentityBehavior.None;
            break;
          case NumericIdentityBehavior.ExplicitTriggerAndSequence:
            numericIdentityBehavior = NumericIdentityBehavior.None;
            break;

          case NumericIdentityBehavior.GeneratedAlwaysAsIdentity:
          case NumericIdentityBehavior.GeneratedByDefaultAsIdentity:
          // The explicit identity kinds need Oracle 12 or higher. Older Oracle gets the
          // explanatory NotSupportedException, TimesTen gets a syntax error for the clause, and
          // any other server type gets NotSupported.
          case NumericIdentityBehavior.GeneratedByDefaultOnNullAsIdentity:

            var serverType = GetServerInfo.ServerType;
            if (serverType == OracleServerType.Oracle)
            {
              if (GetServerInfo.IsVersion12OrHigher == false)
                throw GetNotSupportedIdentityException(numericIdentityBehavior);
            }
            else if (serverType == OracleServerType.TimesTen)
              throw BackendErrorWrapper.GetSyntaxErrorException(
                NumericIdentityBehaviorUtils.GetAttributeValue(numericIdentityBehavior), numericIdentityBehavior);
            else
              throw OracleErrorFactory.NotSupported(GetServerInfo.ServerType);                  
            
            break;
        }

        // Example: an int primary key with Default on Oracle 12 gives "NUMBER(10)" followed by a
        // space and the attribute text of GeneratedByDefaultOnNullAsIdentity.
        if (numericIdentityBehavior != NumericIdentityBehavior.None
            && primaryKeyNumericTypes.Contains(typeName))
        {

          sIdentitySuffix = " " + NumericIdentityBehaviorUtils.GetAttributeValue(numericIdentityBehavior);
        }
      }


      // Fixed mappings sized to hold each integer range in decimal digits. Example: int16 gives
      // NUMBER(5) and int64 gives NUMBER(19). Only int and int64 append the identity suffix.
      switch (typeName)
      {
        // bool
        case "bool":
          return "NUMBER(1)";
        
        // signed integer (one byte)
        case "byte":
        case "sbyte":
          return "NUMBER(3)";

        // short integer (2 bytes)
        case "int16":
          return "NUMBER(5)";
        
        // integer (4 bytes)
        case "int":
          return "NUMBER(10)" + sIdentitySuffix;
        
        // long integer (8 bytes)
        case "int64":
          return "NUMBER(19)" + sIdentitySuffix;

        // decimal
        case "decimal":
          return "NUMBER";
        case "double":
          // Double and single become binary floating types only when the server info enables them.
          // Otherwise both become plain NUMBER.
          return GetServerInfo.UseBinaryFloatingPointTypes
            ? "BINARY_DOUBLE"
            : "NUMBER";
        case "single":
          return GetServerInfo.UseBinaryFloatingPointTypes
            ? "BINARY_FLOAT"
            : "NUMBER";
        
        // Guids are 16-byte binary columns: RAW(16) on Oracle and BINARY(16) on TimesTen.
        case "guid":
          if (GetServerInfo.ServerType == OracleServerType.Oracle)
            return "RAW(16)";
          if (GetServerInfo.ServerType == OracleServerType.TimesTen)
            return "BINARY(16)";       
          
          throw OracleErrorFactory.NotSupported(GetServerInfo.ServerType);

        case "sdo_geometry":
        case "sdo_geography":
          return "SDO_GEOMETRY";
        
        // string
        case "yes no char as boolean":
          return "CHAR(1)";
      }

      // Example: "decimal(10,2)" gives "NUMBER(10,2)". "decimal(29,0)" is special-cased to
      // unconstrained NUMBER.
      if (typeName.StartsWith("decimal("))
      {
        if (typeName == "decimal(29,0)")
        {
          return "NUMBER";
        }

        return typeName.Replace("decimal(", "NUMBER(");
      }

      // The TimesTen decimal follows the same pattern but keeps its own name in upper case.
      // "tt_decimal(29,0)" gives plain TT_DECIMAL.
      if (GetServerInfo.ServerType == OracleServerType.TimesTen &&
        typeName.StartsWith("tt_decimal("))
      {
        if (typeName == "tt_decimal(29,0)")
        {
          return "TT_DECIMAL";
        }

        return typeName.ToUpperInvariant();
      }

      string sTypeNameUpper = typeName.ToUpperInvariant();

      // Any parenthesised facets on binary floating types are dropped, because the DDL is emitted
      // without them.
      if (sTypeNameUpper.StartsWith("BINARY_"))
      {
        if (sTypeNameUpper.StartsWith("BINARY_DOUBLE("))
        {
          return "BINARY_DOUBLE";
        }

        if (sTypeNameUpper.StartsWith("BINARY_FLOAT("))
        {
          return "BINARY_FLOAT";
        }
      }

      // Sized non-national strings get character length semantics by inserting " CHAR" before the
      // closing parenthesis. Example: "varchar2(50)" gives "VARCHAR2(50 CHAR)". NVARCHAR2 and
      // NCHAR do not start with these prefixes and stay unchanged.
      if (primitiveTypeKind == PrimitiveTypeKind.String &&
          (sTypeNameUpper.StartsWith("VARCHAR2(") ||
           sTypeNameUpper.StartsWith("CHAR(") ||
           (GetServerInfo.ServerType == OracleServerType.TimesTen
            && (sTypeNameUpper.StartsWith("TT_VARCHAR(")
                || sTypeNameUpper.StartsWith("TT_CHAR(")
               )
           )))
      {
        return sTypeNameUpper.Insert(sTypeNameUpper.Length - 1, " CHAR");
      }

      // Any other name is emitted as the upper-cased base name.
      return sTypeNameUpper;
    }

    /// <summary>
    /// The message names the identity clause text and the enum value so the config option can be
    /// changed to a value the server supports.
    /// </summary>
    static Exception GetNotSupportedIdentityException(NumericIdentityBehavior identityBehavior)
    {
      string sIdentityBehavior = NumericIdentityBehaviorUtils.GetAttributeValue(identityBehavior);
      string message =
        string.Format(@"{0} clause is not supported by Oracle Database 11g and lower. Oracle 12c or higher is required to run this DDL statement correctly. If you need to run this DDL script with Oracle Database 11g or lower, change the Devart.Data.Oracle.Entity.Configuration.OracleEntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior option from NumericIdentityBehavior.{1} to another value, supported by the version of Oracle you use."
          , sIdentityBehavior, identityBehavior);

      return
        new NotSupportedException(message);      

    }

    /// <summary>
    /// Maps a lowercase store type name to an OracleEntityDbType code cast to int. Several names
    /// share a code; for example, all integer, bool, decimal and float names give Number. A name
    /// not listed throws InvalidOperationException.
    /// </summary>
    internal override int GetDatabaseSpecificType(string storeTypeName)
    {
      switch (storeTypeName)
      {
        case "ref cursor":
          return (int)OracleEntityDbType.Cursor;
        case "returning ref cursor":
          return 33;
          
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
          return (int)OracleEntityDbType.Number;

        case "binary_float":
        case "single":
          return (int)OracleEntityDbType.Float;
        
        case "binary_double":
          return (int)OracleEntityDbType.Double;
        
        case "char":
          return (int)OracleEntityDbType.Char;
        
        case "nchar":
          return (int)OracleEntityDbType.NChar;
        
        case "varchar2":
          return (int)OracleEntityDbType.VarChar;
        
        case "nvarchar2":
          return (int)OracleEntityDbType.NVarChar;
        
        case "clob":
          return (int)OracleEntityDbType.Clob;
        
        case "nclob":
          return (int)OracleEntityDbType.NClob;

        case "long":
          return (int)OracleEntityDbType.Long;
        
        case "date":
          return (int)OracleEntityDbType.Date;
        
        case "timestamp":
          return (int)OracleEntityDbType.TimeStamp;
        
        case "timestamp with time zone":
        case "datetimeoffset":
          return (int)OracleEntityDbType.TimeStampTZ;

        case "timestamp with local time zone":
          return (int)OracleEntityDbType.TimeStampLTZ;

        case "interval year to month":
          return (int)OracleEntityDbType.IntervalYM;

        case "interval day to second":
          return (int)OracleEntityDbType.IntervalDS;

        case "blob":
          return (int)OracleEntityDbType.Blob;

        case "raw":
        case "guid":
          return (int)OracleEntityDbType.Raw;
        
        case "pl/sql boolean":
          return (int)OracleEntityDbType.Boolean;
        
        case "long raw":
          return (int)OracleEntityDbType.LongRaw;
        
        case "rowid":
        case "urowid":
          return (int)OracleEntityDbType.RowId;
        
        case "xmltype":
          return (int)OracleEntityDbType.Xml;
        
        case "raw guid as string":
          return (int)OracleEntityDbType.RawGuidAsString;
        
        case "table":
          return (int)OracleEntityDbType.Table;
        
        case "yes no char as boolean":
          return (int)OracleEntityDbType.YesNoCharAsBoolean;
        
        default:
          throw new InvalidOperationException(
            string.Format("Unexpected store type '{0}'.", storeTypeName));        
      }
    }

    // create string TypeUsage
    TypeUsage GetStringTypeUsage(TypeUsage edmType, ReadOnlyMetadataCollection<Facet> facets, string storeTypeName)
    {
      // Starting at int.MaxValue means an unbounded or missing MaxLength counts as longer than any
      // server limit, which pushes the inferred path toward a LOB type.
      int maxLength = int.MaxValue;
      Facet item = facets[FacetNames.MaxLength];
      if (!item.IsUnbounded && (item.Value != null))
      {
        maxLength = (int)item.Value;
      }
      // nchar holds the chosen db type. Default means no explicit store name fixed it, so it must
      // be inferred from facets.
      OracleEntityDbType nchar = OracleEntityDbType.Default;
      bool IS_TIMESTEN = false;
      if (storeTypeName != null)
      {
        // Explicit Oracle names return at once, with the length clamped to the server limit.
        // Example: varchar2 with MaxLength 10000 and MaxStringLength 4000 gives varchar2 of 4000.
        // The tt_ names only record the type and TimesTen flag, then continue to the final switch.
        switch (storeTypeName)
        {
          case "nclob":
            nchar = OracleEntityDbType.NClob;
            return this.CreateStringType("nclob", true, false, null, (int)nchar);

          case "clob":
            nchar = OracleEntityDbType.Clob;
            return this.CreateStringType("clob", false, false, null, (int)nchar);

          case "nvarchar2":
            nchar = OracleEntityDbType.NVarChar;
            if (maxLength > this.GetServerInfo.MaxNCharLength)
            {
              maxLength = this.GetServerInfo.MaxNCharLength;
            }
            return this.CreateStringType("nvarchar2", true, false, maxLength, (int)nchar);

          case "varchar2":
            nchar = OracleEntityDbType.VarChar;
            if (maxLength > this.GetServerInfo.MaxStringLength)
            {
              maxLength = this.GetServerInfo.MaxStringLength;
            }
            return this.CreateStringType("varchar2", false, false, maxLength, (int)nchar);

          case "nchar":
            nchar = OracleEntityDbType.NChar;
            if (maxLength > this.GetServerInfo.MaxNVarcharLength)
            {
              maxLength = this.GetServerInfo.MaxNVarcharLength;
            }
            return this.CreateStringType("nchar", true, true, maxLength, (int)nchar);

          case "char":
            nchar = OracleEntityDbType.Char;
            if (maxLength > this.GetServerInfo.MaxVarcharLength)
            {
              maxLength = this.GetServerInfo.MaxVarcharLength;
            }
            return this.CreateStringType("char", false, true, maxLength, (int)nchar);

          case "xmltype":
            nchar = OracleEntityDbType.Xml;
            return this.CreateStringType("xmltype", true, false, null, (int)nchar);

          case "tt_nvarchar":
            nchar = OracleEntityDbType.NVarChar;
            IS_TIMESTEN = true;
            break;

          case "tt_varchar":
            nchar = OracleEntityDbType.VarChar;
            IS_TIMESTEN = true;
            break;

          case "tt_nchar":
            nchar = OracleEntityDbType.NChar;
            IS_TIMESTEN = true;
            break;

          case "tt_char":
            nchar = OracleEntityDbType.Char;
            IS_TIMESTEN = true;
            break;
        }
      }

      // The inferred path is taken when storeTypeName is null or unrecognised. A null FixedLength
      // facet means not fixed. The unicode flag is forced off by UseNonUnicodeStrings; otherwise a
      // null Unicode facet means unicode.
      if (nchar == OracleEntityDbType.Default)
      {

        bool isFixedLength = false;
        isFixedLength = (((facets[FacetNames.FixedLength].Value != null))
          ? ((bool)(facets[FacetNames.FixedLength].Value))
          : false);
        bool isUnicode = true;
        if (OracleEntityProviderConfig.Instance.CodeFirstOptions.UseNonUnicodeStrings)
          isUnicode = false;
        else
        {
          isUnicode = ((facets[FacetNames.Unicode].Value == null)
            || ((bool)(facets[FacetNames.Unicode].Value)));
        }

        if (isUnicode)
        {
          // When LOBs are unwanted (config) or unavailable (TimesTen without LOB support), the
          // length is clamped first so the check below can never pick NClob. Example: unbounded
          // unicode with UseNonLobStrings gives NVarChar of MaxNCharLength.
          if (OracleEntityProviderConfig.Instance.CodeFirstOptions.UseNonLobStrings ||
              (this.GetServerInfo.ServerType == OracleServerType.TimesTen
               && !this.GetServerInfo.SupportsLobTypes))
          {
            if (maxLength > GetServerInfo.MaxNCharLength)
              maxLength = GetServerInfo.MaxNCharLength;
          }

          // Over the limit gives NClob, then fixed gives NChar, else NVarChar. Example: unicode,
          // MaxLength 100, fixed gives NChar of 100.
          if (maxLength > GetServerInfo.MaxNCharLength)
            nchar = OracleEntityDbType.NClob;
          else if (isFixedLength)
            nchar = OracleEntityDbType.NChar;
          else
            nchar = OracleEntityDbType.NVarChar;
        }
        else
        {
          // Non-unicode strings use the same rules, measured against MaxStringLength and choosing
          // among Clob, Char and VarChar.
          if (OracleEntityProviderConfig.Instance.CodeFirstOptions.UseNonLobStrings ||
              (this.GetServerInfo.ServerType == OracleServerType.TimesTen
               && !this.GetServerInfo.SupportsLobTypes))
          {
            if (maxLength > GetServerInfo.MaxStringLength)
              maxLength = GetServerInfo.MaxStringLength;
          }

          if (maxLength > GetServerInfo.MaxStringLength)
            nchar = OracleEntityDbType.Clob;
          else if (isFixedLength)
            nchar = OracleEntityDbType.Char;
          else
            nchar = OracleEntityDbType.VarChar;          
        }
      }

      // Builds the usage for the chosen type. LOB and xml types get no length. IS_TIMESTEN is set
      // only by an explicit tt_ name, so inferred types always get the Oracle names here.
      switch (nchar)
      {
        case OracleEntityDbType.NClob :
          return CreateStringType("nclob", true, false, null, (int) nchar);

        case OracleEntityDbType.Clob :
          return CreateStringType("clob", false, false, null, (int) nchar);
        
        case OracleEntityDbType.NVarChar :
          if (IS_TIMESTEN)
            return CreateStringType("tt_nvarchar", true, false, maxLength, (int) nchar);
          
          return CreateStringType("nvarchar2", true, false, maxLength, (int) nchar);
        
        case OracleEntityDbType.VarChar :
          if (IS_TIMESTEN)
            return CreateStringType("tt_varchar", true, false, maxLength, (int) nchar);

          return CreateStringType("varchar2", false, false, maxLength, (int) nchar);

        case OracleEntityDbType.NChar :
          if (IS_TIMESTEN)
            return CreateStringType("tt_nchar", true, false, maxLength, (int) nchar);
          
          return CreateStringType("nchar", true, true, maxLength, (int) nchar);

        case OracleEntityDbType.Char :
          if (IS_TIMESTEN)
            return CreateStringType("tt_char", true, false, maxLength, (int) nchar);

          return CreateStringType("char", false, true, maxLength, (int) nchar);
        
        case OracleEntityDbType.Xml :
          return CreateStringType("xmltype", true, false, null, (int) nchar);

        default :
          throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// Chooses between date and timestamp store types. Explicit names decide directly and mark
    /// TimesTen names. Otherwise the server type sets the TimesTen flag, and the choice is Date
    /// when UseDateTimeAsDate is on or the precision facet is exactly 0, else TimeStamp.
    /// </summary>
    TypeUsage GetDateTimeUsageType(TypeUsage edmType, ReadOnlyMetadataCollection<Facet> facets, string storeTypeName)
    {
      byte precision = 7;

      // When the precision facet is missing, the default of 7 is kept.
      bool HAS_TIMESTAMP_PRECISION = EdmMetadataHelper.TryGetPrecision(edmType, out precision);
      // Resetting to 7 after a failed lookup keeps the default, so a missing facet is treated like
      // precision 7 below.
      if (!HAS_TIMESTAMP_PRECISION)
        precision = 7;
      bool IS_TIMESTEN = false;
      OracleEntityDbType nDT = OracleEntityDbType.Default;
      if (storeTypeName != null)
      {
        switch (storeTypeName)
        {
          case "timestamp":
            nDT = OracleEntityDbType.TimeStamp;
            break;
          case "date":
            nDT = OracleEntityDbType.Date;
            break;
          case "tt_timestamp":
            nDT = OracleEntityDbType.TimeStamp;
            IS_TIMESTEN = true;
            break;
          case "tt_date":
            nDT = OracleEntityDbType.Date;
            IS_TIMESTEN = true;
            break;
        }
      }

      if (nDT == OracleEntityDbType.Default)
      {
        // On the inferred path, TimesTen names come from the server type rather than from the
        // requested store name.
        IS_TIMESTEN = GetServerInfo.ServerType == OracleServerType.TimesTen;

        if (OracleEntityProviderConfig.Instance.CodeFirstOptions.UseDateTimeAsDate)
        {
          nDT = OracleEntityDbType.Date;
        }
        else if (HAS_TIMESTAMP_PRECISION && (precision == 0))
        {
          nDT = OracleEntityDbType.Date;
        }
        else
        {
          nDT = OracleEntityDbType.TimeStamp;
        }
      }

      // Date never carries precision, and TimesTen timestamps are fixed at 6. An Oracle timestamp
      // passes its precision only when it is not 7. Example: precision 3 gives timestamp(3); a
      // missing facet gives timestamp with null precision.
      switch (nDT)
      {
        case OracleEntityDbType.Date:
          if (IS_TIMESTEN)
            return CreateDateTimeType("tt_date", null, (int)nDT);

          return CreateDateTimeType("date", null, (int)nDT);

        case OracleEntityDbType.TimeStamp:
          if (IS_TIMESTEN)
            return CreateDateTimeType("tt_timestamp", 6, (int)nDT);

          if (precision != 7)
            return CreateDateTimeType("timestamp", precision, (int)nDT);

          return CreateDateTimeType("timestamp", null, (int)nDT);

        default:
          throw new InvalidOperationException();
      }
    }

    // Create DateTimeOffset TypeUsage
    TypeUsage GetDateTimeOffsetUsageType(TypeUsage edmType, ReadOnlyMetadataCollection<Facet> facets, string storeTypeName)
    {
      // Always builds a datetimeoffset usage. The precision facet becomes the scale and is passed
      // only when it differs from 7; otherwise null is passed.
      byte scale = 7;
      // A missing precision facet makes TryGetPrecision write 0, so the default of 7 is put back.
      if (!EdmMetadataHelper.TryGetPrecision(edmType, out scale))
        scale = 7;
      if (scale != 7)
        return CreateDateTimeOffsetType("datetimeoffset", scale, 27);
      return CreateDateTimeOffsetType("datetimeoffset", null, 27);
    }

    /// <summary>
    /// Chooses a binary store type. raw and TimesTen binary keep their length only up to
    /// MaxRawLength, and TimesTen varbinary only up to 4194304; beyond those limits the length is
    /// dropped. long raw never has a length. Anything else becomes blob on Oracle or on servers
    /// with LOB support, varbinary without length on other TimesTen servers, and throws otherwise.
    /// </summary>
    TypeUsage GetBinaryUsageType(TypeUsage edmType, ReadOnlyMetadataCollection<Facet> facets, string storeTypeName)
    {
      int maxLength = int.MaxValue;
      bool IS_FIXED_LENGTH = (((facets[FacetNames.FixedLength].Value != null))
        ? ((bool) (facets[FacetNames.FixedLength].Value))
        : false);
      Facet item = facets[FacetNames.MaxLength];
      // An unbounded or missing MaxLength keeps int.MaxValue. Example: raw with no MaxLength
      // exceeds MaxRawLength, so raw is built with null length.
      if (!item.IsUnbounded && (item.Value != null))
      {
        maxLength = (int)item.Value;
      }
      if (storeTypeName == "raw")
      {
        if (maxLength > this.GetServerInfo.MaxRawLength)
          return CreateBinaryType("raw", false, null, 22);
        
        return CreateBinaryType("raw", false, maxLength, 22);
      }

      if (storeTypeName == "long raw")
        return CreateBinaryType("long raw", false, null, 15);

      if (GetServerInfo.ServerType == OracleServerType.TimesTen)
      {
        if (storeTypeName == "binary")
        {
          if (maxLength > this.GetServerInfo.MaxRawLength)
            return CreateBinaryType("binary", false, null, 22);

          return CreateBinaryType("binary", false, maxLength, 22);
        }
        else if (storeTypeName == "varbinary")
        {
          if (maxLength > 4194304)
            return CreateBinaryType("varbinary", false, null, 22);

          return CreateBinaryType("varbinary", false, maxLength, 22);
        }
      }


      // On Oracle, any other name, including null or TimesTen names such as "binary", ends up as
      // blob.
      if (GetServerInfo.ServerType == OracleServerType.Oracle ||
        GetServerInfo.SupportsLobTypes)
      {
        return CreateBinaryType("blob", false, null, 3);
      }

      if (GetServerInfo.ServerType == OracleServerType.TimesTen)
      {
        // varbinary
        return CreateBinaryType("varbinary", false, null, 22);
      }

      throw OracleErrorFactory.NotSupported(GetServerInfo.ServerType);
    }

    TypeUsage GetDecimalUsageType(TypeUsage edmType, ReadOnlyMetadataCollection<Facet> facets, string storeTypeName)
    {
      // Passes the given store type name with null precision and null scale.
      return CreateDecimalType(storeTypeName, null, null, 19);
    }

    internal override int DefaultSize
    {
      get { return 28; }
    }

    /// <summary>
    /// Gives each LOB-like type a distinct length just below Int32.MaxValue, together with its
    /// unicode flag. These differ from each other and from MaxLength_RawGuidAsString. Any other
    /// name throws ArgumentException.
    /// </summary>
    internal static int GetLobMaxLength(string storeTypeName, out bool isUnicode)
    {
      switch (storeTypeName)
      {
        case "clob":
          isUnicode = false;
          return Int32.MaxValue - 4;
          
        case "nclob":
          isUnicode = true;
          return Int32.MaxValue - 1;
          
        // xmltype is always unicode
        case "xmltype":
          isUnicode = true;
          return Int32.MaxValue - 5;
          
        case "long":
          isUnicode = false;
          return Int32.MaxValue - 2;
          
        default:
          throw new ArgumentException(
            String.Format("Unexpected storeTypeName '{0}'.", storeTypeName));
      }
    }

    /// <summary>
    /// The size code that marks a "raw guid as string" column (RawGuidAsString in the type mappers).
    /// </summary>
    private const int MaxLength_RawGuidAsString = Int32.MaxValue - 6;

    /// <summary>
    /// Every server fact read in this class (type, version, limits, LOB and binary-float support)
    /// comes from this cast of the base storage object.
    /// </summary>
    internal CommandContext GetServerInfo
    {
      get { return (CommandContext)GetStorage(); }
    }

    private partial class ManifestRewriter : ProviderManifestBase2.ManifestPruner
    {
      /// <summary>
      /// Supplies the server type, version and length limits used while editing manifest entries.
      /// </summary>
      private readonly CommandContext serverInfo;
      /// <summary>
      /// Carries the constructor's casing decision. When true, every kept store type name is
      /// lowercased in the XML.
      /// </summary>
      private readonly bool lowerCaseTypeNames;

      public ManifestRewriter(
        CommandContext storeConnectionInfo,
        bool threadColumnTypeCasingConventionCompatibility)
      {
        serverInfo = storeConnectionInfo;
        lowerCaseTypeNames = threadColumnTypeCasingConventionCompatibility;
      }

      /// <summary>
      /// Edits one manifest type entry. Oracle drops its unsupported types and raises MaxLength
      /// maximums to 32767 on version 12 or higher. TimesTen drops its unsupported types and sets
      /// maximums from server limits. Other server types throw. Name comparisons use the manifest's
      /// upper-case names and run before any lowercasing.
      /// </summary>
      protected override void ShouldRemoveType(XmlNode primitiveTypeXmlNode, XmlAttribute storeTypeNameXmlAttribute, ref bool removed)
      {
        string storeTypeName = storeTypeNameXmlAttribute.Value;

        if (serverInfo.ServerType == OracleServerType.Oracle)
        {
          if (OraProviderTypes.UnsupportedStoreTypes.Contains(storeTypeName))
          {
            // Returning early means removed entries are never lowercased.
            removed = true;
            return;
          }

          // Only these three types are widened. The comparison is case-sensitive, so it relies on
          // the manifest names still being upper case at this point.
          if (serverInfo.IsVersion12OrHigher
              && (storeTypeName == "VARCHAR2"
                  || storeTypeName == "NVARCHAR2"
                  || storeTypeName == "RAW"
              ))
          {
            // The entry must contain a FacetDescriptions element with a MaxLength child carrying a
            // Maximum attribute (and DefaultValue for the extended case). The XmlNode indexer
            // gives null for a missing child.
            XmlNode maxLengthFacetXmlNode = primitiveTypeXmlNode["FacetDescriptions"][FacetNames.MaxLength];
            maxLengthFacetXmlNode.Attributes[FacetNames.Maximum].Value = "32767";

            if (OracleEntityProviderConfig.Instance.DatabaseScript.Column.MaxStringSize ==
                OracleMaxStringSize.Extended)
            {
              // With Extended max string size, the default length is also raised: 16383 for
              // NVARCHAR2 and 32767 for VARCHAR2 and RAW.
              var defaultValueXmlAttr = maxLengthFacetXmlNode.Attributes[FacetNames.DefaultValue];
              // default value is supposed to be 4000, expanded to 32767
              if (storeTypeName == "NVARCHAR2")
                defaultValueXmlAttr.Value = "16383";
              else
                defaultValueXmlAttr.Value = "32767";
            }
          }
        }
        else if (serverInfo.ServerType == OracleServerType.TimesTen)
        {
          if (OraProviderTypes.TimesTenUnsupportedStoreTypes.Contains(storeTypeName))
          {
            removed = true;
            return;
          }

          // -1 marks types without a server limit. Their manifest maximum is left unchanged by the
          // check below.
          int maximumStringSize = -1;

          if (storeTypeName == "VARCHAR2")
            maximumStringSize = serverInfo.MaxStringLength;
          else if (storeTypeName == "NVARCHAR2")
            maximumStringSize = serverInfo.MaxNCharLength;
          else if (storeTypeName == "CHAR")
            maximumStringSize = serverInfo.MaxVarcharLength;
          else if (storeTypeName == "NCHAR")
            maximumStringSize = serverInfo.MaxNVarcharLength;

          // update max length facet value
          if (maximumStringSize > 0)
          {
            XmlNode maxLengthFacetXmlNode = primitiveTypeXmlNode["FacetDescriptions"][FacetNames.MaxLength];
            maxLengthFacetXmlNode.Attributes[FacetNames.Maximum].Value = maximumStringSize.ToString(CultureInfo.InvariantCulture);
          }
        }
        else
          throw OracleErrorFactory.NotSupported(serverInfo.ServerType);

        
        // Lowercasing runs last, after all name comparisons, and only for entries that were not
        // removed.
        if (lowerCaseTypeNames)
          storeTypeNameXmlAttribute.Value = storeTypeNameXmlAttribute.Value.ToLowerInvariant();

      }

      /// <summary>
      /// Leaves removed unchanged, so this rewriter never drops a function entry.
      /// </summary>
      protected override void ShouldRemoveFunction(XmlAttribute nameXmlAttribute, ref bool removed)
      {
      }
    }
  }
}
