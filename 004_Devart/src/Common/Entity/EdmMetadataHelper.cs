using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.Spatial;


namespace Devart.Common.Entity
{
	/// <summary>
	/// Contains helper methods for System.Data.Entity.Core.Metadata.Edm.EdmFunction and System.Data.Entity.Core.Metadata.Edm.TypeUsage types.
	/// </summary>
	internal class EdmMetadataHelper
	{
		/// <summary>
		/// Gets a value of "StoreFunctionNameAttribute" annotation.
		/// </summary>
		/// <param name="edmFunction"></param>
		/// <returns>The value or null.</returns>
		internal static string GetStoreFunctionName(EdmFunction edmFunction)
		{
			return GetMetadata<string>(edmFunction, "StoreFunctionNameAttribute");
		}

		/// <summary>
		/// Gets a value of "Schema" annotation.
		/// </summary>
		/// <param name="edmFunction"></param>
		/// <returns>The value or null.</returns>
		internal static string GetSchema(EdmFunction edmFunction)
		{
			return GetMetadata<string>(edmFunction, "Schema");
		}

		/// <summary>
		/// Gets a value of "CommandTextAttribute" annotation.
		/// </summary>
		/// <param name="edmFunction"></param>
		/// <returns>The value or null.</returns>
		internal static string GetCommandText(EdmFunction edmFunction)
		{
			return GetMetadata<string>(edmFunction, "CommandTextAttribute");
		}

		/// <summary>
		/// Gets a value of "BuiltInAttribute" annotation.
		/// </summary>
		/// <param name="edmFunction"></param>
		/// <returns>True, if function is a built-in function. false otherwise.</returns>
		internal static bool IsBuiltInAttribute(EdmFunction edmFunction)
		{
			MetadataProperty p;
			// The lookup ignores case. A missing annotation, or a value that is not a bool, counts
			// as false.
			if (edmFunction.MetadataProperties.TryGetValue("BuiltInAttribute", true, out p))
			{
				if (p.Value is bool)
				{
					if ((p.Value as bool?).HasValue)
					{
						return (p.Value as bool?).Value;
					}

				}
			}
			return false;
		}

		internal static bool IsBuiltInFunction(EdmFunction edmFunction)
		{
			// This is based on the niladic marker, not on the BuiltInAttribute annotation read by
			// IsBuiltInAttribute.
			return EdmMetadataExtensions.IsNiladicFunction(edmFunction);
		}

		/// <summary>
		/// Gets a value of "AggregateAttribute" annotation.
		/// </summary>
		/// <param name="edmFunction"></param>
		/// <returns>True, if function is an aggregated function. false otherwise.</returns>
		internal static bool IsAggregate(EdmFunction edmFunction)
		{
			MetadataProperty p;
			if (edmFunction.MetadataProperties.TryGetValue("AggregateAttribute", true, out p))
			{
				if (p.Value is bool)
				{
					if ((p.Value as bool?).HasValue)
					{
						return (p.Value as bool?).Value;
					}
				}
			}
			return false;
		}

		internal static T GetMetadata<T>(MetadataItem edmFunction, string propertyName)
		{
			MetadataProperty p;
			// Returns default(T) both when the property is missing and when its value has another
			// type, so null for a string cannot tell these cases apart.
			if (!edmFunction.MetadataProperties.TryGetValue(propertyName, true, out p) || !(p.Value is T))
			{
				return default(T);
			}

			return (T)p.Value;
		}

		internal static bool HasPrimitiveKind(TypeUsage typeUsage, PrimitiveTypeKind type)
		{
			PrimitiveTypeKind actualType;
			return TryGetPrimitiveKind(typeUsage, out actualType) && actualType == type;
		}

		internal static bool TryGetPrimitiveKind(TypeUsage typeUsage, out PrimitiveTypeKind type)
		{
			// Null type usages and non-primitive types, such as entity or collection types, report
			// false instead of throwing.
			if (typeUsage != null && typeUsage.EdmType != null && typeUsage.EdmType.BuiltInTypeKind == BuiltInTypeKind.PrimitiveType)
			{
				type = (PrimitiveTypeKind)((int)((PrimitiveType)typeUsage.EdmType).PrimitiveTypeKind + 1);
				return true;
			}
			// The out value must be set even on failure; zero only means no kind, so callers must
			// check the return value.
			type = 0;
			return false;
		}

		internal static bool IsNullable(TypeUsage typeUsage)
		{
			Facet result;
			// The facet lookup is case-sensitive, unlike the annotation lookups. The value is cast
			// without a null check, so a facet with a null value throws here.
			return typeUsage.Facets.TryGetValue(FacetNames.Nullable, false, out result) && (bool)result.Value;
		}

		#region TryGetters

		/// <summary>
		/// Obtains "MaxLength" facet value of a type usage.
		/// </summary>
		/// <param name="typeUsage"></param>
		/// <param name="length"></param>
		/// <returns>True, if length did found, false otherwise.</returns>
		internal static bool TryGetMaxLength(TypeUsage typeUsage, out int length)
		{
			// Length only applies to string and binary types; other kinds give false and a length
			// of 0.
			if (!HasPrimitiveKind(typeUsage, PrimitiveTypeKind.String) && !HasPrimitiveKind(typeUsage, PrimitiveTypeKind.Binary))
			{
				length = 0;
				return false;
			}
			return TryGetUnlimitedFacetValue(typeUsage, FacetNames.MaxLength, out length);
		}

		/// <summary>
		/// Obtains "FixedLength" facet value of a type usage.
		/// </summary>
		/// <param name="typeUsage"></param>
		/// <param name="fixedLength"></param>
		/// <returns>True, if length did found, false otherwise.</returns>
		internal static bool TryGetUnicode(TypeUsage typeUsage, out bool fixedLength)
		{
			if (!HasPrimitiveKind(typeUsage, PrimitiveTypeKind.String) && !HasPrimitiveKind(typeUsage, PrimitiveTypeKind.Binary))
			{
				fixedLength = false;
				return false;
			}
			// The facet read here is FixedLength, even though the method is named TryGetUnicode.
			return TryGetFacetValue(typeUsage, FacetNames.FixedLength, out fixedLength);
		}

		/// <summary>
		/// Obtains "Unicode" facet value of a type usage.
		/// </summary>
		/// <param name="typeUsage"></param>
		/// <param name="unicode"></param>
		/// <returns>True, if length did found, false otherwise.</returns>
		internal static bool TryGetFixedLength(TypeUsage typeUsage, out bool unicode)
		{
			if (!HasPrimitiveKind(typeUsage, PrimitiveTypeKind.String))
			{
				unicode = false;
				return false;
			}

			// The facet read here is Unicode, even though the method is named TryGetFixedLength,
			// and only string types are accepted.
			return TryGetFacetValue(typeUsage, FacetNames.Unicode, out unicode);
		}

		/// <summary>
		/// Obtains "Precision" facet value of a type usage.
		/// </summary>
		/// <param name="typeUsage"></param>
		/// <param name="precision"></param>
		/// <returns>True, if length did found, false otherwise.</returns>
		internal static bool TryGetPrecision(TypeUsage typeUsage, out byte precision)
		{
			// Precision applies to decimal and to the date and time kinds; scale, below, applies
			// only to decimal.
			if (!HasPrimitiveKind(typeUsage, PrimitiveTypeKind.Decimal) && !HasPrimitiveKind(typeUsage, PrimitiveTypeKind.DateTime) && !HasPrimitiveKind(typeUsage, PrimitiveTypeKind.DateTimeOffset) && !HasPrimitiveKind(typeUsage, PrimitiveTypeKind.Time))
			{
				precision = 0;
				return false;
			}
			return TryGetUnlimitedFacetValue(typeUsage, FacetNames.Precision, out precision);
		}

		/// <summary>
		/// Obtains "Scale" facet value of a type usage.
		/// </summary>
		/// <param name="typeUsage"></param>
		/// <param name="scale"></param>
		/// <returns>True, if length did found, false otherwise.</returns>
		internal static bool TryGetScale(TypeUsage typeUsage, out byte scale)
		{
			if (!HasPrimitiveKind(typeUsage, PrimitiveTypeKind.Decimal))
			{
				scale = 0;
				return false;
			}
			return TryGetUnlimitedFacetValue(typeUsage, FacetNames.Scale, out scale);
		}

		/// <summary>
		/// Obtains a value of specified facet.
		/// </summary>
		/// <param name="typeUsage"></param>
		/// <param name="facetName"></param>
		/// <param name="value"></param>
		/// <returns>True, if facet did exists, false otherwise.</returns>
		private static bool TryGetFacetValue(TypeUsage typeUsage, string facetName, out bool value)
		{
			value = false;
			Facet facet;
			if (typeUsage.Facets.TryGetValue(facetName, false, out facet))
			{
				// A facet that exists but has a null value still returns true, with the value left
				// as false.
				if (facet.Value != null)
				{
					value = (bool)facet.Value;
				}
				return true;
			}
			return false;
		}

		private static bool TryGetUnlimitedFacetValue(TypeUsage typeUsage, string facetName, out byte value)
		{
			value = 0;
			Facet facet;
			// An unbounded facet, such as a max-length string, returns false, so callers cannot
			// tell it apart from a missing facet.
			if (typeUsage.Facets.TryGetValue(facetName, false, out facet) && facet.Value != null && !facet.IsUnbounded)
			{
				// This unboxing cast needs the boxed value to be exactly a byte; any other type
				// throws InvalidCastException.
				value = (byte)facet.Value;
				return true;
			}
			return false;
		}

		private static bool TryGetUnlimitedFacetValue(TypeUsage typeUsage, string facetName, out int value)
		{
			value = 0;
			Facet facet;
			if (typeUsage.Facets.TryGetValue(facetName, false, out facet) && facet.Value != null && !facet.IsUnbounded)
			{
				value = (int)facet.Value;
				return true;
			}
			return false;
		}

		#endregion
	}
}
