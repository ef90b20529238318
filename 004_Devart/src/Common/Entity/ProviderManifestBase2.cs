/*
 * Base Entity Framework provider manifest that serves embedded store schema definitions and
 * mappings, maps EDM type usages to store type usages and type names, and escapes LIKE arguments.
 * GetDbInformation dispatches on the information type. Schema definitions are loaded from
 * resources named from NamespaceName and ManifestTypeName, then rewritten in memory so the Schema
 * element carries the wrapped ProviderManifestBase's token text. Derived classes supply
 * CreateStoreTypeUsage, which GetStoreType and GetStoreTypeName both call after resolving the
 * primitive kind, and BuildStoreTypeName turns a store usage into text with length or precision
 * suffixes. The nested ManifestPruner removes subclass-chosen Type and Function elements from a
 * manifest document and returns a fresh reader.
 */
using System;
using System.Text;
using System.Data.Entity.Core.Metadata.Edm;
using System.Collections.ObjectModel;
using System.Xml;
using System.Globalization;
using System.IO;
using EdmPrimitiveTypeKind = System.Data.Entity.Core.Metadata.Edm.PrimitiveTypeKind;

namespace Devart.Common.Entity
{
	internal abstract class ProviderManifestBase2 : System.Data.Entity.Core.Common.DbXmlEnabledProviderManifest
	{
		private const string StoreSchemaDefinitionVersion3Type = "StoreSchemaDefinitionVersion3";
		private const string StoreSchemaMappingVersion3Type = "StoreSchemaMappingVersion3";
		private const string ConceptualSchemaDefinitionVersion3Type = "ConceptualSchemaDefinitionVersion3";

		/// <summary>
		/// Wrapped manifest whose Text becomes the ProviderManifestToken; assigned once in the
		/// constructor and never null after it.
		/// </summary>
		private ProviderManifestBase storage;

		/// <summary>
		/// Derived classes map a primitive kind to a store TypeUsage; GetStoreType passes null for
		/// edmPrimitiveTypeName.
		/// </summary>
		internal abstract TypeUsage CreateStoreTypeUsage(TypeUsage edmTypeUsage, EdmPrimitiveTypeKind primitiveTypeKind, string edmPrimitiveTypeName);

		public ProviderManifestBase2(ProviderManifestBase storage, XmlReader reader)
			: base(reader)
		{
			ArgumentGuard.RequireNotNull(storage, "storage");

			this.storage = storage;
		}

		/// <summary>
		/// A resource name that matches nothing yields a null stream, which XmlReader.Create
		/// rejects with ArgumentNullException.
		/// </summary>
		protected static XmlReader OpenManifestResource(string name)
		{
			Stream stream = typeof(ProviderManifestBase2).Assembly.GetManifestResourceStream(name);
			return XmlReader.Create(stream);
		}

		/// <summary>
		/// Version3 names load version 3 resources and unversioned names load version 1; conceptual
		/// definitions are not served and return null, and any other string throws.
		/// </summary>
		protected override XmlReader GetDbInformation(string informationType)
		{
			if (informationType == "StoreSchemaDefinitionVersion3")
				return this.GetStoreSchemaDefinition(3);
			else if (informationType == "StoreSchemaMappingVersion3")
				return this.GetStoreSchemaMappingReader(3);
			else if (informationType == "ConceptualSchemaDefinitionVersion3")
				return null;
			else if (informationType == "StoreSchemaDefinition")
				return this.GetStoreSchemaDefinition(1);
			else if (informationType == "StoreSchemaMapping")
				return this.GetStoreSchemaMappingReader(1);
			else if (informationType == "ConceptualSchemaDefinition")
				return null;
			else
				throw new ArgumentException(string.Format("Unexpected InformationType '{0}'.", informationType));
		}

		/// <summary>
		/// Only schema definitions get the token rewrite; mapping readers are returned exactly as
		/// loaded.
		/// </summary>
		private XmlReader GetStoreSchemaDefinition(int version)
		{
			XmlReader reader = this.GetStoreSchemaDefinitionReader(version);
			reader = this.TransformResult(reader);
			return reader;
		}

		protected virtual XmlReader GetStoreSchemaDefinitionReader(int version)
		{
			switch (version)
			{
				case 1:
					// With NamespaceName "X" and the default ManifestTypeName this opens
					// "X.Entity.ProviderManifest.StoreSchemaDefinition.ssdl".
					return OpenManifestResource(this.NamespaceName + ".Entity." + this.ManifestTypeName + ".StoreSchemaDefinition.ssdl");
				case 3:
					return OpenManifestResource(this.NamespaceName + ".Entity." + this.ManifestTypeName + ".StoreSchemaDefinitionVersion3.ssdl");
				default:
					throw new InvalidOperationException(string.Format("Unexpected version '{0}' of StoreSchemaDefinition.", version));
			}
		}

		/// <summary>
		/// The whole document is loaded into memory, edited, saved to a new stream and rewound;
		/// without the Seek the new reader would start at the end and read nothing.
		/// </summary>
		private XmlReader TransformResult(XmlReader reader)
		{
			XmlDocument document = new XmlDocument();
			document.Load(reader);

			this.SetManifestTokenAttribute(document);

			MemoryStream outStream = new MemoryStream(64 * 1024);
			document.Save(outStream);
			outStream.Seek(0, SeekOrigin.Begin);
			reader = XmlReader.Create(outStream);
			return reader;
		}

		protected virtual void SetManifestTokenAttribute(XmlDocument document)
		{
			// Expects a root Schema element that already has a ProviderManifestToken attribute; if
			// either is missing, the indexer yields null and this line throws
			// NullReferenceException.
			document["Schema"].Attributes["ProviderManifestToken"].Value = this.GetManifestToken();
		}

		protected virtual XmlReader GetStoreSchemaMappingReader(int version)
		{
			switch (version)
			{
				case 1:
					return OpenManifestResource(this.NamespaceName + ".Entity." + this.ManifestTypeName + ".StoreSchemaMapping.msl");
				case 3:
					return OpenManifestResource(this.NamespaceName + ".Entity." + this.ManifestTypeName + ".StoreSchemaMappingVersion3.msl");
				default:
					throw new InvalidOperationException(string.Format("Unexpected version '{0}' of StoreSchemaMapping.", version));
			}
		}

		/// <summary>
		/// Overriding this changes the middle segment of every schema and mapping resource name.
		/// </summary>
		protected virtual string ManifestTypeName
		{
			get
			{
				return "ProviderManifest";
			}
		}

		public override ReadOnlyCollection<PrimitiveType> GetStoreTypes()
		{
			return base.GetStoreTypes();
		}

		public override ReadOnlyCollection<FacetDescription> GetFacetDescriptions(EdmType edmType)
		{
			return base.GetFacetDescriptions(edmType);
		}

		public override ReadOnlyCollection<EdmFunction> GetStoreFunctions()
		{
			return base.GetStoreFunctions();
		}

		/// <summary>
		/// Non-primitive EDM types throw NotSupportedException from GetPrimitiveTypeKind before the
		/// derived mapping runs.
		/// </summary>
		public override TypeUsage GetStoreType(TypeUsage edmTypeUsage)
		{
			EdmPrimitiveTypeKind primitiveTypeKind = GetPrimitiveTypeKind(edmTypeUsage);
			return CreateStoreTypeUsage(edmTypeUsage, primitiveTypeKind, null);
		}

		internal string GetStoreTypeName(TypeUsage edmTypeUsage, bool allowDefaultTypeName, string edmPrimitiveTypeName)
		{
			EdmPrimitiveTypeKind primitiveTypeKind = GetPrimitiveTypeKind(edmTypeUsage);
			TypeUsage storeTypeUsage = CreateStoreTypeUsage(edmTypeUsage, primitiveTypeKind, edmPrimitiveTypeName);
			// allowDefaultTypeName only reaches BuildStoreTypeName, and this class's
			// implementation does not read it.
			return BuildStoreTypeName(storeTypeUsage, allowDefaultTypeName, edmPrimitiveTypeName);
		}

		private static EdmPrimitiveTypeKind GetPrimitiveTypeKind(TypeUsage edmTypeUsage)
		{
			ArgumentGuard.RequireNotNull(edmTypeUsage, "edmTypeUsage");
			PrimitiveType type = edmTypeUsage.EdmType as PrimitiveType;
			if (type == null)
				throw CreateUnsupportedTypeException(edmTypeUsage.ToString());
			return type.PrimitiveTypeKind;
		}

		protected static NotSupportedException CreateNotSupportedTypeException(TypeUsage edmTypeUsage, EdmPrimitiveTypeKind expectedPrimitiveTypeKind)
		{
			return new NotSupportedException(string.Format("There is no store type corresponding to the EDM type '{0}' of primitive type '{1}'.", edmTypeUsage, expectedPrimitiveTypeKind));
		}

		/// <summary>
		/// With null escape enabled the text is returned unchanged; otherwise text with no %, _ or
		/// escape character skips the builder. With '/', "50%_a/b" becomes "50/%/_a//b".
		/// </summary>
		public override string EscapeLikeArgument(string text)
		{
			if (ProviderSettings.QueryOptions.UseNullEscape())
				return text;
			if (!text.Contains("%") && !text.Contains("_")
				&& !text.Contains(this.EscapeCharacter.ToString() ?? ""))
			{
				return text;
			}
			// Double the length covers the worst case where every character gets an escape prefix.
			StringBuilder sb = new StringBuilder(text.Length * 2);

			foreach (char symbol in text)
			{
				if (symbol == '%' || symbol == '_')
					sb.Append(this.EscapeCharacter);
				else if (symbol == this.EscapeCharacter)
					sb.Append(this.EscapeCharacter);
				sb.Append(symbol);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Always reports escaping as supported, with the same character that EscapeLikeArgument
		/// inserts.
		/// </summary>
		public override bool SupportsEscapingLikeArgument(out char escapeCharacter)
		{
			escapeCharacter = this.EscapeCharacter;
			return true;
		}

		protected virtual char EscapeCharacter
		{
			get
			{
				return '/';
			}
		}

		public override bool SupportsInExpression()
		{
			return true;
		}

		/// <summary>
		/// Empty string for a null usage or type, bare name for non-primitive types; for primitives
		/// edmPrimitiveTypeName, when non-empty, replaces the store type name before any suffix is
		/// added.
		/// </summary>
		protected virtual string BuildStoreTypeName(TypeUsage storeTypeUsage, bool allowDefaultTypeName, string edmPrimitiveTypeName)
		{
			string result = string.Empty;
			if (storeTypeUsage == null)
				return result;
			if (storeTypeUsage.EdmType == null)
				return result;
			result = storeTypeUsage.EdmType.Name;
			PrimitiveType storePrimitiveType = storeTypeUsage.EdmType as PrimitiveType;
			if (storePrimitiveType == null)
				return result;

			EdmPrimitiveTypeKind primitiveTypeKind = storePrimitiveType.PrimitiveTypeKind;

			if (!string.IsNullOrEmpty(edmPrimitiveTypeName))
				result = edmPrimitiveTypeName;

			switch (primitiveTypeKind)
			{
				case EdmPrimitiveTypeKind.String:
				case EdmPrimitiveTypeKind.Binary:
					Facet maxLengthFacet = null;
					if (storeTypeUsage.Facets.TryGetValue(FacetNames.MaxLength, false, out maxLengthFacet))
					{
						// A constant MaxLength is fixed by the type itself and adds no suffix:
						// "varchar" with MaxLength 50 gives "varchar(50)".
						if (maxLengthFacet != null && !maxLengthFacet.Description.IsConstant)
						{
							string sValue;

							if (!maxLengthFacet.IsUnbounded)
							{
								sValue = maxLengthFacet.Value.ToString();
							}
							else
							{
								// An unbounded length falls back to the facet's MaxValue, then its
								// DefaultValue, and otherwise to the bare name.
								if (maxLengthFacet.Description.MaxValue.HasValue)
									sValue = maxLengthFacet.Description.MaxValue.Value.ToString(CultureInfo.InvariantCulture);
								else if (maxLengthFacet.Description.DefaultValue != null)
									sValue = maxLengthFacet.Description.DefaultValue.ToString();
								else
									return result;
							}

							return result + "(" + sValue + ")";
						}
					}
					return result;
				case EdmPrimitiveTypeKind.Decimal:
					Facet precisionFacet = null;
					Facet scaleFacet = null;

					// Both Precision and Scale must be present, but only Precision's IsConstant is
					// checked: "numeric" with 10 and 2 gives "numeric(10,2)".
					if (storeTypeUsage.Facets.TryGetValue(FacetNames.Precision, false, out precisionFacet)
						&& storeTypeUsage.Facets.TryGetValue(FacetNames.Scale, false, out scaleFacet)
						&& scaleFacet != null && precisionFacet != null)
					{
						if (!precisionFacet.Description.IsConstant)
						{
							StringBuilder pView = new StringBuilder(result.Length + 8);
							pView.Append(result);
							pView.Append('(');
							pView.Append(precisionFacet.Value.ToString());
							pView.Append(',');
							pView.Append(scaleFacet.Value.ToString());
							pView.Append(')');
							return pView.ToString();
						}
					}
					break;
				default:
					break;
			}
			return result;
		}

		/// <summary>
		/// Each Create helper looks the name up in StoreTypeNameToStorePrimitiveType, so an unknown
		/// store type name throws KeyNotFoundException; without maxLength the overload that takes
		/// no length is used.
		/// </summary>
		protected TypeUsage CreateStringType(string typeName, bool isUnicode, bool isFixedLength, int? maxLength, int stringMaxLengthDefault)
		{
			if (maxLength.HasValue)
			{
				return TypeUsage.CreateStringTypeUsage(
					this.StoreTypeNameToStorePrimitiveType[typeName], isUnicode, isFixedLength, (int)maxLength);
			}
			else
			{
				return TypeUsage.CreateStringTypeUsage(
					this.StoreTypeNameToStorePrimitiveType[typeName], isUnicode, isFixedLength);
			}
		}

		protected TypeUsage CreateDateTimeType(string typeName, byte? precision, int DateTimeMaxPrecisionDefault)
		{
			return TypeUsage.CreateDateTimeTypeUsage(this.StoreTypeNameToStorePrimitiveType[typeName], precision);
		}

		protected TypeUsage CreateDateTimeOffsetType(string typeName, byte? precision, int DateTimeMaxPrecisionDefault)
		{
			return TypeUsage.CreateDateTimeOffsetTypeUsage(this.StoreTypeNameToStorePrimitiveType[typeName], precision);
		}

		protected TypeUsage CreateBinaryType(string typeName, bool isFixedLength, int? maxLength, int binaryMaxLengthDefault)
		{
			if (maxLength.HasValue)
			{
				return TypeUsage.CreateBinaryTypeUsage(this.StoreTypeNameToStorePrimitiveType[typeName], isFixedLength, (int)maxLength);
			}
			else
			{
				return TypeUsage.CreateBinaryTypeUsage(this.StoreTypeNameToStorePrimitiveType[typeName], isFixedLength);
			}
		}

		protected TypeUsage CreateDecimalType(string typeName, byte? precision, byte? scale, int decimalMaxPrecisionDefault)
		{
			// A precision without scale gets scale 0; without a precision, the default decimal
			// usage is built and scale is ignored.
			if (precision.HasValue)
			{
				if (scale.HasValue)
				{
					return TypeUsage.CreateDecimalTypeUsage(this.StoreTypeNameToStorePrimitiveType[typeName], (byte)precision, (byte)scale);
				}
				else
				{
					return TypeUsage.CreateDecimalTypeUsage(this.StoreTypeNameToStorePrimitiveType[typeName], (byte)precision, (byte)0);
				}
			}

			return TypeUsage.CreateDecimalTypeUsage(this.StoreTypeNameToStorePrimitiveType[typeName]);
		}

		internal virtual int DefaultSize
		{
			get
			{
				return TypedValueExpression.DefaultSize;
			}
		}

		/// <summary>
		/// The base returns the default size for every type name; derived manifests override this
		/// to map names.
		/// </summary>
		internal virtual int GetDatabaseSpecificType(string typeName)
		{
			return TypedValueExpression.DefaultSize;
		}

		internal virtual int GetDatabaseSpecificTypeAndKind(string typeName, out EdmPrimitiveTypeKind typeKind)
		{
			// The base gives the enum's zero value as the kind, whatever the type name.
			typeKind = default(EdmPrimitiveTypeKind);
			return this.GetDatabaseSpecificType(typeName);
		}

		protected static NotSupportedException CreateUnsupportedTypeException(string typeName)
		{
			return new NotSupportedException(string.Format("The underlying provider does not support the type '{0}'.", typeName));
		}

		internal ProviderManifestBase GetStorage()
		{
			return this.storage;
		}

		/// <summary>
		/// The token is the wrapped storage's Text, which also ends up in rewritten schema
		/// definitions.
		/// </summary>
		internal string GetManifestToken()
		{
			return this.GetStorage().Text;
		}

		#region Inner classes

		/// <summary>
		/// Subclasses decide removal through ref bool hooks that start at false, so a hook that
		/// does nothing keeps the node.
		/// </summary>
		protected abstract class ManifestPruner
		{
			protected abstract void ShouldRemoveType(XmlNode typeNode, XmlAttribute nameAttribute, ref bool isRemove);
			protected abstract void ShouldRemoveFunction(XmlAttribute functionNameNode, ref bool isRemove);

			protected ManifestPruner()
			{
			}

			/// <summary>
			/// Requires a ProviderManifest root with Types and Functions children. Each list is
			/// walked backwards so RemoveChild never shifts the indexes of children still to be
			/// visited: removing index 3 of 5 leaves 0 to 2 in place.
			/// </summary>
			public XmlReader PruneManifest(XmlReader reader)
			{
				if (reader == null)
					throw new ArgumentNullException("reader");

				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load(reader);

				XmlNode providerManifestNode = xmlDocument["ProviderManifest"];
				XmlNode typesNode = providerManifestNode["Types"];

				for (int i = typesNode.ChildNodes.Count - 1; i >= 0; i--)
				{
					XmlNode typeNode = typesNode.ChildNodes[i];
					// Comments, whitespace and other non-element nodes are never passed to the
					// hooks and always stay.
					if (typeNode.NodeType == XmlNodeType.Element)
					{
						// A type element without a Name attribute reaches the hook with a null
						// nameAttribute.
						XmlAttribute nameAttribute = typeNode.Attributes["Name"];
						bool isRemove = false;
						this.ShouldRemoveType(typeNode, nameAttribute, ref isRemove);
						if (isRemove)
						{
							typesNode.RemoveChild(typeNode);
						}
					}
				}

				XmlNode functionsNode = providerManifestNode["Functions"];
				for (int i = functionsNode.ChildNodes.Count - 1; i >= 0; i--)
				{
					XmlNode functionsNameNode = functionsNode.ChildNodes[i];
					if (functionsNameNode.NodeType == XmlNodeType.Element)
					{
						XmlAttribute functionNameAttribute = functionsNameNode.Attributes["Name"];

						bool isRemove = false;
						this.ShouldRemoveFunction(functionNameAttribute, ref isRemove);
						if (isRemove)
						{
							functionsNode.RemoveChild(functionsNameNode);
						}
					}
				}

				// The pruned document is re-serialized and rewound, so the caller gets a reader
				// positioned at the start.
				MemoryStream outStream = new MemoryStream(this.InitialBufferSize);
				xmlDocument.Save(outStream);
				outStream.Seek(0, SeekOrigin.Begin);
				reader = XmlReader.Create(outStream);
				return reader;
			}

			/// <summary>
			/// Only the starting capacity of the memory stream; the stream still grows past it for
			/// larger manifests.
			/// </summary>
			protected virtual int InitialBufferSize
			{
				get
				{
					return 160000;
				}
			}
		}
		#endregion
	}
}
