using System;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The client character set a new session asks for: the one NLS_LANG names after its '.'
  /// (as AMERICAN_AMERICA.WE8MSWIN1252), or 0 for the session's default when unset or unknown.
  /// </summary>
  internal sealed class CharsetRegistry
  {
    private static readonly CharsetRegistry instance = new CharsetRegistry();

    public static CharsetRegistry Instance()
    {
      return instance;
    }

    public int GetCharsetId(IConnectionInfo connection)
    {
      string nlsLang = Environment.GetEnvironmentVariable("NLS_LANG");
      int dot = nlsLang == null ? -1 : nlsLang.LastIndexOf('.');
      if (dot < 0)
        return 0;
      return OracleNetSession.GetCharsetIdByName(nlsLang.Substring(dot + 1).Trim().ToUpperInvariant());
    }
  }
}
