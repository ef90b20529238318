/*
 * Holds upper-case names for an IS_JSON test and for JSON_VALUE with its typed variants.
 */
namespace Devart.Data.Oracle.Entity
{
  internal static class JsonFunctionNames
  {
    public const string IsJson = "IS_JSON";

    // json_value
    public const string JsonValue = "JSON_VALUE";
    /// <summary>
    /// Each typed variant is JsonValue plus _AS_ and a .NET type name, as in JSON_VALUE_AS_INT32.
    /// </summary>
    public const string JsonValueAsByte = "JSON_VALUE_AS_BYTE";
    public const string JsonValueAsSByte = "JSON_VALUE_AS_SBYTE";
    public const string JsonValueAsInt16 = "JSON_VALUE_AS_INT16";
    public const string JsonValueAsInt32 = "JSON_VALUE_AS_INT32";
    public const string JsonValueAsInt64 = "JSON_VALUE_AS_INT64";
    public const string JsonValueAsSingle = "JSON_VALUE_AS_SINGLE";
    public const string JsonValueAsDouble = "JSON_VALUE_AS_DOUBLE";
    public const string JsonValueAsDecimal = "JSON_VALUE_AS_DECIMAL";
    public const string JsonValueAsDateTime = "JSON_VALUE_AS_DATETIME";
  }
}
