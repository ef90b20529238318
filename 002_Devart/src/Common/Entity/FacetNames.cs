/*
 * Gathers type facet names as static read-only strings; each value equals its field name without
 * the Facet suffix.
 */
namespace Devart.Common.Entity
{
    internal static class FacetNames
    {
        public static readonly string FixedLengthFacet = "FixedLength";
        public static readonly string MaxLengthFacet = "MaxLength";
        public static readonly string NullableFacet = "Nullable";
        public static readonly string PrecisionFacet = "Precision";
        public static readonly string ScaleFacet = "Scale";
        public static readonly string UnicodeFacet = "Unicode";
    }
}
