/*
 * Lists element and attribute names of the store schema as compile-time constants, which are
 * copied into each caller when it is built. Most values equal their member names, but TypeName
 * holds "Type", and TypeAttributeUri is that same local name qualified by a namespace and a colon.
 */
using System;
using System.Linq;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Defines constants from EDMX's Schema element.
	/// </summary>
	internal class StoreSchemaNames
	{
		internal const string Schema = "Schema";

		internal const string Table = "Table";

		internal const string DefiningQuery = "DefiningQuery";

		internal const string CommandTextAttribute = "CommandTextAttribute";

		internal const string StoreFunctionNameAttribute = "StoreFunctionNameAttribute";

		internal const string AggregateAttribute = "AggregateAttribute";

		internal const string BuiltInAttribute = "BuiltInAttribute";

		internal const string NiladicFunctionAttribute = "NiladicFunctionAttribute";

		internal const string Name = "Name";

		internal const string Mode = "Mode";

		internal const string DefaultValue = "DefaultValue";

		internal const string TypeName = "Type";

		internal const string TypeAttributeUri = "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator:Type";
	}
}
