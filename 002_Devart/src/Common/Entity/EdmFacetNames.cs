/*
 * Holds facet name strings such as MaxLength, Precision and Scale as static readonly fields, so
 * code can refer to them by field instead of repeating the literals.
 */
namespace Devart.Common.Entity
{
  internal class EdmFacetNames
  {
    public static readonly string MaxLengthFacet = "MaxLength";
    public static readonly string FixedLengthFacet = "FixedLength";
    public static readonly string UnicodeFacet = "Unicode";
    public static readonly string PrecisionFacet = "Precision";
    public static readonly string ScaleFacet = "Scale";
    public static readonly string DefaultValueFacet = "DefaultValue";
    public static readonly string MaximumFacet = "Maximum";
    public static readonly string StoreGeneratedPatternFacet = "StoreGeneratedPattern";
  }
}
