using System;
using System.Collections;
using Devart.Data.Oracle;

namespace Devart.SSIS.Oracle
{
  /// <summary>
  /// Oracle name quoting for the SSIS components and the server list of the connection editor.
  /// </summary>
  internal static class NameUtil
  {
    private static ArrayList servers;

    /// <summary>Always quotes, doubling inner quotes, so "emp" and "EMP" stay distinct.</summary>
    public static string QuoteName(string name)
    {
      return "\"" + name.Replace("\"", "\"\"") + "\"";
    }

    public static string QuoteIdentifier(string identifier)
    {
      return QuoteName(identifier);
    }

    public static string UnquoteIdentifier(string identifier)
    {
      return OracleUtils.UnQuote(identifier);
    }

    /// <summary>True once FindServers has finished a scan, so the list can be shown at once.</summary>
    public static bool GetServers()
    {
      return servers != null;
    }

    /// <summary>The net service names of the default Oracle home, read once; later calls return the same list.</summary>
    public static ArrayList FindServers()
    {
      if (servers == null)
        servers = new ArrayList(OracleConnection.GetServerList(null));
      return servers;
    }
  }
}
