/*
 * Names the Oracle-specific configuration settings as string constants in one static class,
 * together with the dotted namespace under which they are grouped.
 */
using System.Configuration;
using Devart.Data.Oracle.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Configuration
{
  internal static class OracleSettingNames
  {
    /// <summary>
    /// Namespace holds a dotted assembly-style name rather than a setting key, unlike every other
    /// constant here.
    /// </summary>
    internal const string Namespace = "Devart.Data.Oracle.Entity";
    internal const string UseReturningClause = "UseReturningClause";
    internal const string UseNonUnicodeStrings = "UseNonUnicodeStrings";
    internal const string UseNonLobStrings = "UseNonLobStrings";
    internal const string UseDateTimeAsDate = "UseDateTimeAsDate";
    internal const string ColumnTypeCasingConventionCompatibility = "ColumnTypeCasingConventionCompatibility";
    internal const string AdvancedMetadataQuery = "AdvancedMetadataQuery";
    /// <summary>
    /// Only the identifiers carry the Setting suffix: TrueValueNumberSetting holds
    /// "TrueValueNumber", and the same holds for the other Setting-suffixed names.
    /// </summary>
    internal const string TrueValueNumberSetting = "TrueValueNumber";
    internal const string OrderByNullBehaviorSetting = "OrderByNullBehavior";
    internal const string OracleSpatialEngineSetting = "OracleSpatialEngine";
    internal const string GeometryTolerance = "GeometryTolerance";
    internal const string GeographyTolerance = "GeographyTolerance";
    internal const string ComparisonMethod = "ComparisonMethod";
    internal const string SpatialTypeNameRepresentationSetting = "SpatialTypeNameRepresentation";
    internal const string ReadAs2D = "ReadAs2D";
    internal const string DefaultTablespace = "DefaultTablespace";
    internal const string TemporaryTablespace = "TemporaryTablespace";
    internal const string Profile = "Profile";
    /// <summary>
    /// Grants and Grant differ only by the trailing s, so mixing them up names a different setting.
    /// </summary>
    internal const string Grants = "Grants";
    internal const string Grant = "Grant";
    internal const string IndexTablespace = "IndexTablespace";
    internal const string NumericIdentityBehaviorSetting = "NumericIdentityBehavior";
    internal const string MaxStringSize = "MaxStringSize";
  }
}
