/*
 * Supplies Entity Framework provider manifest data: it loads embedded SSDL and MSL resources, maps
 * EDM type usages to store type usages, and formats store type names with length, precision and
 * scale suffixes. GetDbInformation answers the base manifest's requests. For the store schema
 * definition it loads the resource, writes the storage object's Name into the
 * ProviderManifestToken attribute, and returns a fresh reader over the edited document. Subclasses
 * supply the EDM-to-store mapping through the abstract GetStoreType, and may rename resources or
 * use ManifestFilter to drop type and function entries from a manifest reader.
 */
namespace Devart.Common.Entity
{
	using System;
	using System.Collections.ObjectModel;
	using System.Data.Metadata.Edm;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using System.Xml;
	using System.Data.Common;

	internal abstract class ProviderInfo : DbXmlEnabledProviderManifest
	{
		/// <summary>
		/// Set once by the constructor; GetManifestToken reads its Name on every call.
		/// </summary>
		private ProviderVersionBase storage;

		public ProviderInfo(ProviderVersionBase storage, XmlReader reader) : base(reader)
		{
			ArgumentValidator.ThrowIfNull(storage, "storage");
			this.SetStorage(storage);
		}

		/// <summary>
		/// Reads from the assembly that declares ProviderInfo, not from a subclass's assembly, so
		/// every manifest resource must be embedded there.
		/// </summary>
		protected static XmlReader LoadManifestResource(string resourcePath)
		{
			return XmlReader.Create(typeof(ProviderInfo).Assembly.GetManifestResourceStream(resourcePath));
		}

		/// <summary>
		/// Only schema version 1 is requested here; the version 3 resources are never asked for by
		/// this method. Only the store schema definition has its manifest token rewritten; the
		/// mapping is returned exactly as stored.
		/// </summary>
		protected override XmlReader GetDbInformation(string informationType)
		{
			if (informationType == System.Data.Common.DbProviderManifest.StoreSchemaDefinition)
			{
				return this.GetStoreSchemaDefinition(1);
			}
			if (informationType == System.Data.Common.DbProviderManifest.StoreSchemaMapping)
			{
				return this.GetSchemaMappingResource(1);
			}
			if (informationType == System.Data.Common.DbProviderManifest.ConceptualSchemaDefinition)
			{
				// No conceptual schema is supplied, and null is returned instead of an exception.
				return null;
			}
			// Any other information type string ends here, including null, since null equals none
			// of the constants.
			throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unexpected InformationType '{0}'.", new object[] { informationType }));
		}

		/// <summary>
		/// Both this and GetDatabaseSpecificType return ValueNodeBase.DefaultFlags unless
		/// overridden; the base version ignores typeName.
		/// </summary>
		internal virtual int GetDefaultSize()
		{
			return ValueNodeBase.DefaultFlags;
		}

		internal virtual int GetDatabaseSpecificType(string typeName)
		{
			return ValueNodeBase.DefaultFlags;
		}

		/// <summary>
		/// Kind defaults to None, and the type code comes from GetDatabaseSpecificType, so
		/// overriding that one method changes both.
		/// </summary>
		internal virtual int GetDatabaseSpecificTypeAndKind(string typeName, out PrimitiveKind kind)
		{
			kind = PrimitiveKind.None;
			return this.GetDatabaseSpecificType(typeName);
		}

		internal ProviderVersionBase GetStorage()
		{
			return this.storage;
		}

		private void SetStorage(ProviderVersionBase value)
		{
			this.storage = value;
		}

		internal string GetManifestToken()
		{
			return this.GetStorage().Name;
		}

		/// <summary>
		/// The resource is loaded first and edited afterwards, so a subclass that overrides
		/// GetSchemaDefinitionResource still gets the token written into its document.
		/// </summary>
		private XmlReader GetStoreSchemaDefinition(int version)
		{
			XmlReader reader = this.GetSchemaDefinitionResource(version);
			reader = this.SetProviderManifestToken(reader);
			return reader;
		}

		protected virtual XmlReader GetSchemaDefinitionResource(int version)
		{
			switch (version)
			{
				case 1:
					// With the default ProviderNameForResourceName this is NamespaceName +
					// ".Entity.ProviderManifest.StoreSchemaDefinition.ssdl"; only versions 1 and 3
					// have resource names.
					return LoadManifestResource(NamespaceName + ".Entity." + this.ProviderNameForResourceName + ".StoreSchemaDefinition.ssdl");

				case 3:
					return LoadManifestResource(NamespaceName + ".Entity." + this.ProviderNameForResourceName + ".StoreSchemaDefinitionVersion3.ssdl");

				default:
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unexpected version '{0}' of StoreSchemaDefinition.", new object[] { version }));
			}
		}

		/// <summary>
		/// Load consumes the incoming reader, and the edited document is saved into a MemoryStream
		/// with an initial 64K capacity. The stream is rewound to position 0 before it is wrapped,
		/// because a reader created at the end of the stream would see no content.
		/// </summary>
		private XmlReader SetProviderManifestToken(XmlReader reader)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(reader);
			SetManifestToken(doc);
			MemoryStream stream = new MemoryStream(64 * 1024);  // initial capacity 64K
			doc.Save(stream);
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			reader = XmlReader.Create(stream);
			return reader;
		}

		/// <summary>
		/// Requires a root element named Schema that carries a ProviderManifestToken attribute; if
		/// either is absent the indexer yields null and the assignment throws.
		/// </summary>
		protected virtual void SetManifestToken(XmlDocument doc)
		{
			doc["Schema"].Attributes["ProviderManifestToken"].Value = this.GetManifestToken();
		}

		protected virtual XmlReader GetSchemaMappingResource(int version)
		{
			switch (version)
			{
				case 1:
					return LoadManifestResource(NamespaceName + ".Entity." + this.ProviderNameForResourceName + ".StoreSchemaMapping.msl");

				case 3:
					return LoadManifestResource(NamespaceName + ".Entity." + this.ProviderNameForResourceName + ".StoreSchemaMappingVersion3.msl");

				default:
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unexpected version '{0}' of StoreSchemaMapping.", new object[] { version }));
			}
		}

		/// <summary>
		/// Inserted between ".Entity." and the file name in every resource path, so overriding it
		/// selects a different set of embedded files.
		/// </summary>
		protected virtual string ProviderNameForResourceName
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
		/// A non-primitive EDM type throws NotSupportedException in GetPrimitiveTypeKind before the
		/// abstract mapping is reached. No parameter name is passed to the mapping.
		/// </summary>
		public override TypeUsage GetStoreType(TypeUsage edmTypeUsage)
		{
			PrimitiveTypeKind primitiveTypeKind = GetPrimitiveTypeKind(edmTypeUsage);
			return this.GetStoreType(edmTypeUsage, primitiveTypeKind, null);
		}

		/// <summary>
		/// Uses the same mapping as GetStoreType, but parameterName goes to both the mapping and
		/// the name builder. In the name builder a non-empty value replaces the store type's own
		/// name.
		/// </summary>
		internal string GetStoreTypeName(TypeUsage edmTypeUsage, bool isParamOrProp, string parameterName)
		{
			PrimitiveTypeKind primitiveTypeKind = GetPrimitiveTypeKind(edmTypeUsage);
			TypeUsage type = this.GetStoreType(edmTypeUsage, primitiveTypeKind, parameterName);
			return BuildStoreTypeName(type, isParamOrProp, parameterName);
		}

		internal abstract System.Data.Metadata.Edm.TypeUsage GetStoreType(System.Data.Metadata.Edm.TypeUsage edmTypeUsage, System.Data.Metadata.Edm.PrimitiveTypeKind primitiveTypeKind, string parameterName);

		private static PrimitiveTypeKind GetPrimitiveTypeKind(TypeUsage edmTypeUsage)
		{
			ArgumentValidator.ThrowIfNull(edmTypeUsage, "edmTypeUsage");
			PrimitiveType edmType = edmTypeUsage.EdmType as PrimitiveType;
			if (edmType == null)
			{
				throw CreateUnsupportedTypeException(edmTypeUsage.ToString());
			}
			return edmType.PrimitiveTypeKind;
		}

		protected static NotSupportedException CreateNoStoreTypeException(TypeUsage edmTypeUsage, PrimitiveTypeKind primitiveTypeKind)
		{
			return new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "There is no store type corresponding to the EDM type '{0}' of primitive type '{1}'.", new object[] { edmTypeUsage, primitiveTypeKind }));
		}

		/// <summary>
		/// Worked example: a String type named varchar with a non-constant MaxLength facet of 50
		/// yields "varchar(50)", and a Decimal named decimal with precision 18 and scale 2 yields
		/// "decimal(18,2)". A null type or a null EdmType gives the empty string, and a
		/// non-primitive type gives its EdmType name unchanged.
		/// </summary>
		protected internal virtual string BuildStoreTypeName(TypeUsage type, bool isParamOrProp, string storeParameterName)
		{
			string typeName = string.Empty;
			if (type == null)
			{
				return typeName;
			}
			EdmType type2 = type.EdmType;
			if (type2 == null)
			{
				return typeName;
			}
			typeName = type2.Name;
			PrimitiveType type3 = type2 as PrimitiveType;
			if (type3 == null)
			{
				return typeName;
			}
			PrimitiveTypeKind primitiveTypeKind = type3.PrimitiveTypeKind;
			// The override name applies only to primitive types, since non-primitive ones have
			// already returned above.
			if (!string.IsNullOrEmpty(storeParameterName))
			{
				typeName = storeParameterName;
			}
			switch (primitiveTypeKind)
			{
				case PrimitiveTypeKind.Binary:
				case PrimitiveTypeKind.String:
					{
						Facet facet = null;
						// A MaxLength facet that is missing, null or constant leaves the bare name
						// with no length suffix.
						if (type.Facets.TryGetValue(EdmFacetNames.MaxLengthFacet, false, out facet) && ((facet != null) && !facet.Description.IsConstant))
						{
							string str2;
							// For unbounded length the description's MaxValue is printed, falling
							// back to its DefaultValue, and to the bare name when neither exists.
							// For example, a MaxValue of 4000 gives "name(4000)".
							if (facet.IsUnbounded)
							{
								int? maxValue;
								if (facet.Description.MaxValue.HasValue)
								{
									maxValue = facet.Description.MaxValue;
									str2 = maxValue.Value.ToString(CultureInfo.InvariantCulture);
								}
								else
								{
									if (facet.Description.DefaultValue == null)
									{
										return typeName;
									}
									str2 = facet.Description.DefaultValue.ToString();
								}
							}
							else
							{
								str2 = facet.Value.ToString();
							}
							return (typeName + "(" + str2 + ")");
						}
						break;
					}

				case PrimitiveTypeKind.Decimal:
					{
						Facet facet2 = null;
						Facet facet3 = null;
						// Precision and Scale facets must both be found and non-null, and
						// Precision must be non-constant; otherwise the name stays without
						// parentheses.
						if ((type.Facets.TryGetValue(EdmFacetNames.PrecisionFacet, false, out facet2) && type.Facets.TryGetValue(EdmFacetNames.ScaleFacet, false, out facet3)) && ((facet3 != null) && ((facet2 != null) && !facet2.Description.IsConstant)))
						{
							StringBuilder sb = new StringBuilder(typeName.Length + 8);
							sb.Append(typeName);
							sb.Append('(');
							sb.Append(facet2.Value.ToString());
							sb.Append(',');
							sb.Append(facet3.Value.ToString());
							sb.Append(')');
							return sb.ToString();
						}
						break;
					}

				default:
					break;
			}
			return typeName;
		}

		/// <summary>
		/// Each Create helper resolves storeTypeName through StoreTypeNameToStorePrimitiveType and
		/// picks the TypeUsage factory overload according to which optional values are present. A
		/// null maxLength selects the overload that takes no length.
		/// </summary>
		protected TypeUsage CreateStringType(string storeTypeName, bool unicode, bool fixedLength, int? maxLength, int iMode)
		{
			if (maxLength.HasValue)
			{
				return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType[storeTypeName], unicode, fixedLength, maxLength.Value);
			}
			return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType[storeTypeName], unicode, fixedLength);
		}

		protected TypeUsage CreateDateTimeType(string storeTypeName, byte? precision, int iMode)
		{
			return TypeUsage.CreateDateTimeTypeUsage(StoreTypeNameToStorePrimitiveType[storeTypeName], precision);
		}

		protected TypeUsage CreateDateTimeOffsetType(string storeTypeName, byte? precision, int iMode)
		{
			return TypeUsage.CreateDateTimeOffsetTypeUsage(StoreTypeNameToStorePrimitiveType[storeTypeName], precision);
		}

		protected TypeUsage CreateBinaryType(string storeTypeName, bool isFixedLength, int? maxLength, int iMode)
		{
			if (maxLength.HasValue)
			{
				return TypeUsage.CreateBinaryTypeUsage(StoreTypeNameToStorePrimitiveType[storeTypeName], isFixedLength, maxLength.Value);
			}
			return TypeUsage.CreateBinaryTypeUsage(StoreTypeNameToStorePrimitiveType[storeTypeName], isFixedLength);
		}

		/// <summary>
		/// Precision 10 with no scale gives (10, 0). With no precision, the overload without
		/// precision and scale is used, and any scale given is ignored.
		/// </summary>
		protected TypeUsage CreateDecimalType(string storeTypeName, byte? precision, byte? scale, int iMode)
		{
			if (precision.HasValue)
			{
				if (scale.HasValue)
				{
					return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType[storeTypeName], precision.Value, scale.Value);
				}
				return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType[storeTypeName], precision.Value, 0);
			}
			return TypeUsage.CreateDecimalTypeUsage(StoreTypeNameToStorePrimitiveType[storeTypeName]);
		}

		protected static NotSupportedException CreateUnsupportedTypeException(string primitiveTypeName)
		{
			return new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "The underlying provider does not support the type '{0}'.", new object[] { primitiveTypeName }));
		}

		/// <summary>
		/// Subclasses decide per node by setting remove. It starts false, so leaving it untouched
		/// keeps the node. nameAttribute is null when a node has no Name attribute.
		/// </summary>
		protected abstract class ManifestFilter
		{
			protected abstract void ShouldRemoveTypeNode(XmlNode typeNode, XmlAttribute nameAttribute, ref bool remove);

			protected abstract void ShouldRemoveFunctionNode(XmlAttribute nameAttribute, ref bool remove);

			/// <summary>
			/// Requires a ProviderManifest root element with Types and Functions children. The
			/// edited document is re-read from a rewound MemoryStream, so the caller gets a fresh
			/// reader positioned at the start.
			/// </summary>
			public XmlReader FilterManifest(XmlReader reader)
			{
				if (reader == null)
				{
					throw new ArgumentNullException("reader");
				}
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);
				XmlNode manifest = doc["ProviderManifest"];

				XmlNode types = manifest["Types"];
				// Walks backwards so that RemoveChild only shifts nodes already visited; a forward
				// walk would skip the sibling that follows each removed node. Non-element nodes
				// such as comments are passed over.
				for (int index = types.ChildNodes.Count - 1; index >= 0; index--)
				{
					XmlNode typeNode = types.ChildNodes[index];
					if (typeNode.NodeType != XmlNodeType.Element)
					{
						continue;
					}
					XmlAttribute nameAttribute = typeNode.Attributes["Name"];
					bool remove = false;
					this.ShouldRemoveTypeNode(typeNode, nameAttribute, ref remove);
					if (remove)
					{
						types.RemoveChild(typeNode);
					}
				}

				XmlNode functions = manifest["Functions"];
				for (int index = functions.ChildNodes.Count - 1; index >= 0; index--)
				{
					XmlNode functionNode = functions.ChildNodes[index];
					if (functionNode.NodeType != XmlNodeType.Element)
					{
						continue;
					}
					XmlAttribute nameAttribute = functionNode.Attributes["Name"];
					bool remove = false;
					this.ShouldRemoveFunctionNode(nameAttribute, ref remove);
					if (remove)
					{
						functions.RemoveChild(functionNode);
					}
				}

				// The value from GetSchemaVersion serves only as the stream's initial capacity;
				// the stream still grows if the document is larger.
				MemoryStream stream = new MemoryStream(this.GetSchemaVersion());
				doc.Save(stream);
				stream.Seek(0, System.IO.SeekOrigin.Begin);
				reader = XmlReader.Create(stream);
				return reader;
			}

			protected virtual int GetSchemaVersion()
			{
				return 160000;
			}
		}
	}
}
