/*
 * Builds each extension attribute name by joining one namespace prefix, which ends in a colon,
 * with a local name, so changing the prefix changes every name built from it.
 */
namespace Devart.Common.Entity
{
    internal class StorageSchemaExtensionNames
    {
        internal const string ExtensionNamespacePrefix = "http://vendor.example/schemas/edml/StorageSchemaExtensions/1.0:";
        internal const string ResultSetParameterNameAttribute = ExtensionNamespacePrefix + "ResultSetParameterName";
        internal const string IsConcealedFunctionAttribute = ExtensionNamespacePrefix + "IsConcealedFunction";
        internal const string ReturnTypeAttribute = ExtensionNamespacePrefix + "ReturnType";
        internal const string DefaultValueAttribute = ExtensionNamespacePrefix + "DefaultValue";
    }
}
