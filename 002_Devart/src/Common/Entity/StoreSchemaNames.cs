/*
 * Collects names as string constants. All but TypeAttributeUri are bare names; TypeAttributeUri
 * joins a full namespace to Type with a colon, so unlike the others it carries its namespace.
 */
namespace Devart.Common.Entity
{
    internal class StoreSchemaNames
    {
        internal const string SchemaName = "Schema";
        internal const string TableName = "Table";
        internal const string DefiningQueryName = "DefiningQuery";
        internal const string CommandTextAttributeName = "CommandTextAttribute";
        internal const string StoreFunctionNameAttributeName = "StoreFunctionNameAttribute";
        internal const string AggregateAttributeName = "AggregateAttribute";
        internal const string BuiltInAttributeName = "BuiltInAttribute";
        internal const string NiladicFunctionAttributeName = "NiladicFunctionAttribute";
        internal const string AttributeName = "Name";
        internal const string ModeName = "Mode";
        internal const string DefaultValueName = "DefaultValue";
        internal const string TypeName = "Type";
        internal const string TypeAttributeUri = "http://schemas.microsoft.com/ado/2007/12/edm/EntityStoreSchemaGenerator:Type";
    }
}
