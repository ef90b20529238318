/*
 * Holds facet name strings as static readonly fields rather than constants, so their values are
 * read at run time instead of being copied into calling code. Seven of them are assigned in the
 * static constructor, and two get field initializers.
 */
using System.Data.Common;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Determines constant names of EntityFacet.
	/// </summary>
	internal static class FacetNames
	{
		public static readonly string FixedLength;

		public static readonly string MaxLength;

		public static readonly string Nullable;

		public static readonly string Precision;

		public static readonly string Scale;

		public static readonly string Unicode;

		public static readonly string StoreGeneratedPattern;

		// Attributes of a facet description in the provider manifest.
		public static readonly string Maximum = "Maximum";

		public static readonly string DefaultValue = "DefaultValue";
		/// <summary>
		/// The initializers for Maximum and DefaultValue run before this body, so every field is
		/// set before the class is first used.
		/// </summary>
		static FacetNames()
		{
            FacetNames.FixedLength = "FixedLength";
            FacetNames.MaxLength = "MaxLength";
            FacetNames.Nullable = "Nullable";
            FacetNames.Precision = "Precision";
            FacetNames.Scale = "Scale";
            FacetNames.Unicode = "Unicode";
            FacetNames.StoreGeneratedPattern = "StoreGeneratedPattern";
		}
	}
}
