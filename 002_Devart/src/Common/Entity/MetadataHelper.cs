/*
 * Static helpers read function attributes and type facets from Entity Framework metadata. Function
 * lookups go through GetMetadataProperty, which returns the type's default when a property is
 * missing or holds another type. Facet helpers first check that the type is a primitive kind the
 * facet applies to. They then read the facet through a typed TryGetFacetValue overload, returning
 * false with zero or false when the kind does not match or the facet is missing. The numeric
 * overloads also return false when the facet is null or unbounded.
 */
using System.Data.Metadata.Edm;
namespace Devart.Common.Entity
{
	internal class MetadataHelper
	{
		internal static string GetStoreFunctionName(EdmFunction function)
		{
			return GetMetadataProperty<string>(function, "StoreFunctionNameAttribute");
		}
		internal static string GetSchema(EdmFunction function)
		{
			return GetMetadataProperty<string>(function, "Schema");
		}
		internal static string GetCommandText(EdmFunction function)
		{
			return GetMetadataProperty<string>(function, "CommandTextAttribute");
		}
		internal static bool IsBuiltIn(EdmFunction function)
		{
			MetadataProperty property;
			// The true argument makes the name lookup case-insensitive. A value that is not a bool
			// counts as false.
			if (function.MetadataProperties.TryGetValue("BuiltInAttribute", true, out property) && property.Value is bool)
			{
				return (bool)property.Value;
			}
			return false;
		}
		internal static bool IsNiladic(EdmFunction function)
		{
			return EdmExtensions.IsNiladic(function);
		}
		internal static bool IsAggregate(EdmFunction function)
		{
			MetadataProperty property;
			if (function.MetadataProperties.TryGetValue("AggregateAttribute", true, out property) && property.Value is bool)
			{
				return (bool)property.Value;
			}
			return false;
		}
		internal static T GetMetadataProperty<T>(MetadataItem item, string propertyName)
		{
			MetadataProperty property;
			// For example, asking for a string from a property holding a bool yields null rather
			// than throwing.
			if (!item.MetadataProperties.TryGetValue(propertyName, true, out property) || !(property.Value is T))
			{
				return default(T);
			}
			return (T)property.Value;
		}
		internal static bool IsOfPrimitiveKind(TypeUsage typeUsage, PrimitiveTypeKind primitiveTypeKind)
		{
			PrimitiveTypeKind kind;
			return TryGetPrimitiveKind(typeUsage, out kind) && kind == primitiveTypeKind;
		}
		internal static bool TryGetPrimitiveKind(TypeUsage typeUsage, out PrimitiveTypeKind primitiveTypeKind)
		{
			if (typeUsage != null && typeUsage.EdmType != null && typeUsage.EdmType.BuiltInTypeKind == BuiltInTypeKind.PrimitiveType)
			{
				primitiveTypeKind = ((PrimitiveType)typeUsage.EdmType).PrimitiveTypeKind;
				return true;
			}
			// On this path the out value is set to Binary only because out parameters must be
			// assigned. IsOfPrimitiveKind ignores it because it checks the return value first.
			primitiveTypeKind = PrimitiveTypeKind.Binary;
			return false;
		}
		internal static bool IsNullable(TypeUsage typeUsage)
		{
			Facet facet;
			// A missing Nullable facet counts as not nullable. A present facet is unboxed as bool.
			return typeUsage.Facets.TryGetValue(FacetNames.NullableFacet, false, out facet) && (bool)facet.Value;
		}
		internal static bool TryGetMaxLength(TypeUsage typeUsage, out int maxLength)
		{
			// Only string and binary types carry a max length. Every other kind returns false with
			// 0.
			if (!IsOfPrimitiveKind(typeUsage, PrimitiveTypeKind.String) && !IsOfPrimitiveKind(typeUsage, PrimitiveTypeKind.Binary))
			{
				maxLength = 0;
				return false;
			}
			return TryGetFacetValue(typeUsage, FacetNames.MaxLengthFacet, out maxLength);
		}
		internal static bool TryGetFixedLength(TypeUsage typeUsage, out bool value)
		{
			if (!IsOfPrimitiveKind(typeUsage, PrimitiveTypeKind.String) && !IsOfPrimitiveKind(typeUsage, PrimitiveTypeKind.Binary))
			{
				value = false;
				return false;
			}
			return TryGetFacetValue(typeUsage, FacetNames.FixedLengthFacet, out value);
		}
		internal static bool TryGetUnicode(TypeUsage typeUsage, out bool value)
		{
			if (!IsOfPrimitiveKind(typeUsage, PrimitiveTypeKind.String))
			{
				value = false;
				return false;
			}
			return TryGetFacetValue(typeUsage, FacetNames.UnicodeFacet, out value);
		}
		internal static bool TryGetPrecision(TypeUsage typeUsage, out byte precision)
		{
			// Precision is read for decimal and the date and time kinds, while scale is read only
			// for decimal.
			if (!IsOfPrimitiveKind(typeUsage, PrimitiveTypeKind.Decimal) && !IsOfPrimitiveKind(typeUsage, PrimitiveTypeKind.DateTime) && !IsOfPrimitiveKind(typeUsage, PrimitiveTypeKind.DateTimeOffset) && !IsOfPrimitiveKind(typeUsage, PrimitiveTypeKind.Time))
			{
				precision = 0;
				return false;
			}
			return TryGetFacetValue(typeUsage, FacetNames.PrecisionFacet, out precision);
		}
		internal static bool TryGetScale(TypeUsage typeUsage, out byte scale)
		{
			if (!IsOfPrimitiveKind(typeUsage, PrimitiveTypeKind.Decimal))
			{
				scale = 0;
				return false;
			}
			return TryGetFacetValue(typeUsage, FacetNames.ScaleFacet, out scale);
		}
		private static bool TryGetFacetValue(TypeUsage typeUsage, string facetName, out bool value)
		{
			value = false;
			Facet facet;
			if (typeUsage.Facets.TryGetValue(facetName, false, out facet))
			{
				// A facet that is present but null still returns true, with the value left false.
				if (facet.Value != null)
				{
					value = (bool)facet.Value;
				}
				return true;
			}
			return false;
		}
		private static bool TryGetFacetValue(TypeUsage typeUsage, string facetName, out byte value)
		{
			value = 0;
			Facet facet;
			// An unbounded facet returns false and 0, so by the result alone it looks the same as
			// a missing facet.
			if (typeUsage.Facets.TryGetValue(facetName, false, out facet) && facet.Value != null && !facet.IsUnbounded)
			{
				value = (byte)facet.Value;
				return true;
			}
			return false;
		}
		private static bool TryGetFacetValue(TypeUsage typeUsage, string facetName, out int value)
		{
			value = 0;
			Facet facet;
			if (typeUsage.Facets.TryGetValue(facetName, false, out facet) && facet.Value != null && !facet.IsUnbounded)
			{
				// The value is unboxed as int, so the facet must hold an int.
				value = (int)facet.Value;
				return true;
			}
			return false;
		}
	}
}
