using System;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Reads a provider manifest token ("Oracle, 11.2.0.2", "TimesTen, 11.2.2", or the invariant
  /// "ORA") into the manifest of that server and version.
  /// </summary>
  internal static class ProviderManifestTokens
  {
    internal static CommandContext Parse(string token)
    {
      if (string.IsNullOrEmpty(token))
        throw new ArgumentException("The provider manifest token is empty.", "token");
      string[] parts = token.Split(',');
      string server = parts[0].Trim();
      Version version;
      if (parts.Length == 1)
        version = new Version(CommandContext.UnknownVersionPart, 0);
      else if (parts.Length > 2 || !Version.TryParse(parts[1].Trim(), out version))
        throw new ArgumentException("Invalid provider manifest token '" + token + "'.", "token");
      if (string.Equals(server, "Oracle", StringComparison.OrdinalIgnoreCase) || (parts.Length == 1 && server == "ORA"))
        return new OracleProviderManifest(version, null, null);
      if (string.Equals(server, "TimesTen", StringComparison.OrdinalIgnoreCase))
        return new TimesTenProviderManifest(version, null);
      throw new ArgumentException("Invalid provider manifest token '" + token + "'.", "token");
    }
  }
}
