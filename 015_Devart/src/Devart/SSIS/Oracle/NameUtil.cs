using System;
using System.Collections;
using System.IO;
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

    /// <summary>
    /// Reads the net service names once from tnsnames.ora (under TNS_ADMIN, or ORACLE_HOME's
    /// network/admin); later calls return the same list.
    /// </summary>
    public static ArrayList FindServers()
    {
      if (servers == null)
      {
        ArrayList list = new ArrayList();
        string dir = Environment.GetEnvironmentVariable("TNS_ADMIN");
        if (string.IsNullOrEmpty(dir) && !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ORACLE_HOME")))
          dir = Path.Combine(Environment.GetEnvironmentVariable("ORACLE_HOME"), "network", "admin");
        string file = string.IsNullOrEmpty(dir) ? null : Path.Combine(dir, "tnsnames.ora");
        if (file != null && File.Exists(file))
          foreach (string line in File.ReadAllLines(file))
          {
            // An entry starts at column 0 as "ALIAS =" (or "A1, A2 ="); continuation lines are indented.
            int eq = line.IndexOf('=');
            if (eq > 0 && line.Length > 0 && !char.IsWhiteSpace(line[0]) && line[0] != '#' && line[0] != '(')
              foreach (string name in line.Substring(0, eq).Split(','))
                list.Add(name.Trim());
          }
        servers = list;
      }
      return servers;
    }
  }
}
