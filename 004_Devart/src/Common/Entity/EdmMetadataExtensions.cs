/*
 * Extension methods that read Entity Framework metadata to get store-side facts: schema and table
 * names of entity sets, defining queries, which sets are plain tables, the members of entity
 * types, store-generated patterns, default values and whether a function is niladic. Schema and
 * table lookups try a short property name first and a generator-qualified name second, while most
 * other lookups go through FindMetadataProperty, a linear search by exact name. GetTableSets
 * depends on IsTable to filter sets across every entity container, and provider workaround
 * settings can suppress all schema names or only the default one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Core.Metadata.Edm;

namespace Devart.Common.Entity
{
	internal static class EdmMetadataExtensions
	{
		/// <summary>
		/// Names are used in pairs: the short name is looked up first and the generator-qualified
		/// name only when the short one is absent.
		/// </summary>
		private static string SchemaPropertyName = "Schema";
		private static string GeneratorSchemaPropertyName = "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator:Schema";
		private static string TablePropertyName = "Table";
		private static string GeneratorNamePropertyName = "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator:Name";

		public static string GetSchemaName(this EntitySet entitySet)
		{
			if (entitySet == null)
				throw new ArgumentNullException("entitySet");
			// Under this workaround the method returns null before any metadata is read, so
			// callers never get a schema.
			if (ProviderSettings.Workarounds().IgnoreSchemaName())
				return null;

			string schemaName = null;
			MetadataProperty property;
			// TryGetValue with ignoreCase false needs an exact-case match, and because ||
			// short-circuits, a present "Schema" property with a null value does not fall through
			// to the generator name.
			if (entitySet.MetadataProperties.TryGetValue(SchemaPropertyName, false, out property)
				|| entitySet.MetadataProperties.TryGetValue(GeneratorSchemaPropertyName, false, out property))
			{
				if (property != null && property.Value != null)
					schemaName = property.Value as string;
			}

			// Only a schema equal to MigrationDefaults.DefaultSchema is dropped here; any other
			// schema name is returned even when this workaround is on.
			if (ProviderSettings.Workarounds().IgnoreDboSchemaName() && schemaName == MigrationDefaults.DefaultSchema)
				return null;
			return schemaName;
		}

		public static string GetTableName(this EntitySet entitySet)
		{
			if (entitySet == null)
				throw new ArgumentNullException("entitySet");

			MetadataProperty property;
			if (entitySet.MetadataProperties.TryGetValue(TablePropertyName, false, out property)
				|| entitySet.MetadataProperties.TryGetValue(GeneratorNamePropertyName, false, out property))
			{
				if (property != null && property.Value != null)
				{
					string tableName = property.Value as string;
					// An empty or non-string value is treated as absent, so a set named Orders
					// with Table="" resolves to "Orders".
					if (!string.IsNullOrEmpty(tableName))
						return tableName;
				}
			}
			return entitySet.Name;
		}

		public static string GetDefiningQuery(this EntitySet entitySet)
		{
			if (entitySet == null)
				throw new ArgumentNullException("entitySet");

			MetadataProperty property = FindMetadataProperty(entitySet, "DefiningQuery");
			if (property == null)
				return null;
			return property.Value as string;
		}

		public static List<EntitySet> GetTableSets(this ItemCollection itemCollection)
		{
			List<EntitySet> result = new List<EntitySet>();
			// The container list is materialized first, so the loop runs over a snapshot of the
			// item collection's containers.
			foreach (EntityContainer container in itemCollection.GetItems<EntityContainer>().ToList())
			{
				result.AddRange(container.BaseEntitySets.OfType<EntitySet>().Where(entitySet => IsTable(entitySet)));
			}
			return result;
		}

		/// <summary>
		/// A set counts as a table unless a generator Type annotation exists and is not "Tables",
		/// or it has a string DefiningQuery: Type "Views" gives false, and no Type and no
		/// DefiningQuery gives true.
		/// </summary>
		public static bool IsTable(this MetadataItem item)
		{
			MetadataProperty typeProperty = FindMetadataProperty(item, "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator:Type");
			if (typeProperty != null && typeProperty.Value as string != "Tables")
				return false;

			MetadataProperty definingQueryProperty = FindMetadataProperty(item, "DefiningQuery");
			// A DefiningQuery whose value is null or not a string counts as no defining query.
			if (definingQueryProperty == null || definingQueryProperty.Value == null || !(definingQueryProperty.Value is string))
				return true;
			return false;
		}

		public static IEnumerable<EdmProperty> GetProperties(this EntityType entityType)
		{
			return entityType.Members.OfType<EdmProperty>();
		}

		public static IEnumerable<EdmProperty> GetKeyProperties(this EntityType entityType)
		{
			return entityType.KeyMembers.OfType<EdmProperty>();
		}

		public static List<AssociationSet> GetAssociationSets(this ItemCollection itemCollection)
		{
			List<AssociationSet> result = new List<AssociationSet>();
			foreach (EntityContainer container in itemCollection.GetItems<EntityContainer>().ToList())
			{
				result.AddRange(container.BaseEntitySets.OfType<AssociationSet>());
			}
			return result;
		}

		public static StoreGeneratedPattern GetStoreGeneratedPattern(this EdmProperty property)
		{
			Facet facet = null;
			// Without a StoreGeneratedPattern facet the property reports None; when the facet
			// exists, its value is cast directly.
			if (property.TypeUsage.Facets.TryGetValue(FacetNames.StoreGeneratedPattern, false, out facet))
				return (StoreGeneratedPattern)facet.Value;
			return StoreGeneratedPattern.None;
		}

		/// <summary>
		/// Precedence is the extension DefaultValue annotation, then EdmProperty.DefaultValue, then
		/// a plain DefaultValue annotation; an extension annotation with a non-string value returns
		/// null without trying the others.
		/// </summary>
		internal static string GetDefaultValueText(this EdmMember member)
		{
			MetadataProperty property = FindMetadataProperty(member, "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:DefaultValue");
			if (property == null && member is EdmProperty)
			{
				EdmProperty edmProperty = (EdmProperty)member;
				if (edmProperty.DefaultValue != null)
					return edmProperty.DefaultValue.ToString();
			}

			if (property == null)
				property = FindMetadataProperty(member, "DefaultValue");
			if (property == null)
				return null;
			return property.Value as string;
		}

		private static MetadataProperty FindMetadataProperty(this MetadataItem item, string name)
		{
			// Returns the first property with an exact name match, or null when there is none.
			return item.MetadataProperties.Where(property => property.Name == name).FirstOrDefault();
		}

		internal static bool IsNiladicFunction(this EdmFunction function)
		{
			MetadataProperty property = FindMetadataProperty(function, "NiladicFunctionAttribute");
			if (property == null)
				return false;
			// The value is unboxed to bool, so a NiladicFunctionAttribute holding any other type
			// throws InvalidCastException.
			return (bool)property.Value;
		}
	}
}
