/*
 * Names the storage schema extension attributes as fully qualified strings. Each constant after
 * NamespaceUri is that namespace text, which ends in a colon, followed by a local name; for
 * example, ReturnType is NamespaceUri plus "ReturnType". Being const, the values are compiled into
 * callers.
 */
using System.Linq;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Defines constants from EDMX StorageSchemaExtensions section.
	/// </summary>
	internal class StorageSchemaExtensionNames
	{
		internal const string NamespaceUri = "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:";

		internal const string ResultSetParameterName = "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:ResultSetParameterName";

		internal const string IsConcealedFunction = "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:IsConcealedFunction";

		internal const string ReturnType = "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:ReturnType";

		internal const string DefaultValue = "http://devart.com/schemas/edml/StorageSchemaExtensions/1.0:DefaultValue";
	}
}
