/*
 * Extension helpers read store-side facts from Entity Framework metadata: an entity set's schema,
 * table name and defining query, a member's default value, a property's store-generated pattern
 * and whether a function is niladic. Most lookups try a short property name first and then the
 * longer EntityStoreSchemaGenerator-qualified one. When nothing is found they return null, or the
 * set's own name for tables. GetEntitySets and GetAssociationSets walk every EntityContainer in an
 * item collection, and GetEntitySets keeps only the sets that IsTable accepts. Schema lookup also
 * honours two workaround switches read from ComponentRegistry.
 */
using System;
using System.Collections.Generic;
using System.Data.Metadata.Edm;
using System.Linq;
namespace Devart.Common.Entity
{
	internal static class EdmExtensions
	{
		public static string GetSchemaName(this EntitySet entitySet)
		{
			if (entitySet == null)
			{
				throw new ArgumentNullException("entitySet");
			}
			// With the ignore-schema switch on, null is returned before any metadata is read, so
			// callers get no schema.
			if (ComponentRegistry.Workarounds.GetIgnoreSchemaName())
			{
				return null;
			}
			string schema = null;
			MetadataProperty property;
			// The short Schema property wins, and the generator-qualified one is tried only when
			// it is absent. A value that is not a string leaves schema null.
			if (entitySet.MetadataProperties.TryGetValue(SchemaProperty, false, out property) || entitySet.MetadataProperties.TryGetValue(StoreSchemaProperty, false, out property))
			{
				if (property != null && property.Value != null)
				{
					schema = property.Value as string;
				}
			}
			// For example, with the ignore-dbo switch on and schema "dbo"
			// (EntityFrameworkEnvironment.DefaultSchema), null is returned, while any other schema
			// such as "sales" passes through.
			if (ComponentRegistry.Workarounds.GetIgnoreDboSchemaName() && schema == EntityFrameworkEnvironment.DefaultSchema)
			{
				return null;
			}
			return schema;
		}
		public static string GetTableName(this EntitySet entitySet)
		{
			if (entitySet == null)
			{
				throw new ArgumentNullException("entitySet");
			}
			MetadataProperty property;
			if (entitySet.MetadataProperties.TryGetValue(TableProperty, false, out property) || entitySet.MetadataProperties.TryGetValue(StoreNameProperty, false, out property))
			{
				if (property != null && property.Value != null)
				{
					string tableName = property.Value as string;
					// An empty table name counts as missing, so the set's own Name is used
					// instead.
					if (!string.IsNullOrEmpty(tableName))
					{
						return tableName;
					}
				}
			}
			return entitySet.Name;
		}
		public static string GetDefiningQuery(this EntitySet entitySet)
		{
			if (entitySet == null)
			{
				throw new ArgumentNullException("entitySet");
			}
			MetadataProperty property = FindMetadataProperty((MetadataItem)entitySet, "DefiningQuery");
			if (property == null)
			{
				return null;
			}
			return property.Value as string;
		}
		public static List<EntitySet> GetEntitySets(this ItemCollection itemCollection)
		{
			List<EntitySet> entitySets = new List<EntitySet>();
			foreach (EntityContainer container in itemCollection.GetItems<EntityContainer>().ToList())
			{
				// Only EntitySet entries that IsTable accepts are kept. Association sets in the
				// same containers are gathered by GetAssociationSets.
				entitySets.AddRange(container.BaseEntitySets.OfType<EntitySet>().Where(entitySet => entitySet.IsTable()));
			}
			return entitySets;
		}
		public static bool IsTable(this MetadataItem item)
		{
			MetadataProperty typeProperty = FindMetadataProperty(item, "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator:Type");
			// An item the store schema generator marked with any Type other than "Tables" is
			// rejected. An item with no Type mark passes this check.
			if (typeProperty != null && typeProperty.Value as string != "Tables")
			{
				return false;
			}
			MetadataProperty queryProperty = FindMetadataProperty(item, "DefiningQuery");
			// An item without a string DefiningQuery is a table. A string defining query makes it
			// a query-backed set instead.
			if (queryProperty == null || queryProperty.Value == null || !(queryProperty.Value is string))
			{
				return true;
			}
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
			List<AssociationSet> associationSets = new List<AssociationSet>();
			foreach (EntityContainer container in itemCollection.GetItems<EntityContainer>().ToList())
			{
				associationSets.AddRange(container.BaseEntitySets.OfType<AssociationSet>());
			}
			return associationSets;
		}
		public static StoreGeneratedPattern GetStoreGeneratedPattern(this EdmProperty property)
		{
			Facet facet = null;
			if (property.TypeUsage.Facets.TryGetValue(EdmFacetNames.StoreGeneratedPatternFacet, false, out facet))
			{
				// The facet value is cast straight to StoreGeneratedPattern. With no facet the
				// result is None.
				return (StoreGeneratedPattern)facet.Value;
			}
			return StoreGeneratedPattern.None;
		}
		internal static string GetDefaultValue(this EdmMember member)
		{
			// Lookup order: the namespace-qualified DefaultValue extension property, then
			// EdmProperty.DefaultValue through ToString, then a plain DefaultValue metadata
			// property. If none is found the result is null.
			MetadataProperty property = FindMetadataProperty((MetadataItem)member, "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:DefaultValue");
			if (property == null && member is EdmProperty)
			{
				EdmProperty edmProperty = (EdmProperty)member;
				if (edmProperty.DefaultValue != null)
				{
					return edmProperty.DefaultValue.ToString();
				}
			}
			if (property == null)
			{
				property = FindMetadataProperty((MetadataItem)member, "DefaultValue");
			}
			if (property == null)
			{
				return null;
			}
			return property.Value as string;
		}
		private static MetadataProperty FindMetadataProperty(this MetadataItem item, string propertyName)
		{
			// Matches the name exactly and case-sensitively, and returns the first match or null.
			return item.MetadataProperties.Where(property => property.Name == propertyName).FirstOrDefault();
		}
		internal static bool IsNiladic(this EdmFunction function)
		{
			MetadataProperty property = FindMetadataProperty((MetadataItem)function, "NiladicFunctionAttribute");
			if (property == null)
			{
				return false;
			}
			// The property value is unboxed directly as bool. A missing property means not
			// niladic.
			return (bool)property.Value;
		}
		/// <summary>
		/// Short and generator-qualified names, tried in pairs by GetSchemaName and GetTableName.
		/// </summary>
		private static string SchemaProperty = "Schema";
		private static string StoreSchemaProperty = "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator:Schema";
		private static string TableProperty = "Table";
		private static string StoreNameProperty = "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator:Name";
	}
}
