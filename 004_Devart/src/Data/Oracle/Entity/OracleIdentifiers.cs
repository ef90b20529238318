using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Oracle identifier forms for generated SQL: names and aliases are written in double quotes (so
  /// mixed case and reserved words survive) unless the DisableQuoting workaround is on; FormatName
  /// quotes only where Oracle needs it (lower case, leading non-letter, other characters).
  /// </summary>
  internal static class OracleIdentifiers
  {
    public static string QuoteIdentifier(string name)
    {
      if (ProviderSettings.Workarounds().DisableQuoting())
        return name;
      return "\"" + name.Replace("\"", "\"\"") + "\"";
    }

    public static string FormatName(string name)
    {
      return ProviderSettings.Workarounds().DisableQuoting() ? name : OracleUtils.QuoteIfNeed(name);
    }

    /// <summary>
    /// The name as the server keeps it: unquoted names are upper case.
    /// </summary>
    public static string Normalize(string name)
    {
      return ProviderSettings.Workarounds().DisableQuoting() ? name.ToUpperInvariant() : name;
    }

    public static string ToAliasName(string name)
    {
      return QuoteIdentifier(name);
    }
  }
}
