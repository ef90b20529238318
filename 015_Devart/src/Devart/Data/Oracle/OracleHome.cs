using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Devart.Data.Oracle
{
  /// <summary>An Oracle client installation (an OCI home): its name and folder.</summary>
  public sealed class OracleHome
  {
    internal OracleHome(string name, string path)
    {
      Name = name;
      Path = path;
    }

    public string Name { get; private set; }

    public string Path { get; private set; }

    /// <summary>The net service names of the home's tnsnames.ora (in TNS_ADMIN, else in its network/admin folder).</summary>
    public string[] GetServerList()
    {
      string dir = Environment.GetEnvironmentVariable("TNS_ADMIN");
      if (string.IsNullOrEmpty(dir) && !string.IsNullOrEmpty(Path))
        dir = System.IO.Path.Combine(System.IO.Path.Combine(Path, "network"), "admin");
      string file = string.IsNullOrEmpty(dir) ? null : System.IO.Path.Combine(dir, "tnsnames.ora");
      if (file == null || !File.Exists(file))
        return new string[0];
      string text = Regex.Replace(File.ReadAllText(file), "#[^\n]*", "");
      List<string> names = new List<string>();
      foreach (Match entry in Regex.Matches(text, @"^([^\s=()]+)\s*=", RegexOptions.Multiline))
        names.Add(entry.Groups[1].Value);
      return names.ToArray();
    }
  }

  /// <summary>
  /// The Oracle client homes of the machine: those the registry lists (SOFTWARE\ORACLE and its
  /// KEY_* keys, with ORACLE_HOME_NAME and ORACLE_HOME) and the one ORACLE_HOME names; the first is
  /// the default.
  /// </summary>
  public sealed class OracleHomeCollection : IEnumerable
  {
    private readonly List<OracleHome> homes = new List<OracleHome>();

    internal OracleHomeCollection()
    {
      using (RegistryKey oracle = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ORACLE"))
      {
        if (oracle != null)
        {
          Add(oracle);
          foreach (string name in oracle.GetSubKeyNames())
            if (name.StartsWith("KEY_", StringComparison.OrdinalIgnoreCase))
              using (RegistryKey key = oracle.OpenSubKey(name))
                Add(key);
        }
      }
      string path = Environment.GetEnvironmentVariable("ORACLE_HOME");
      if (!string.IsNullOrEmpty(path) && homes.Find(h => string.Equals(h.Path, path, StringComparison.OrdinalIgnoreCase)) == null)
        homes.Add(new OracleHome(string.Empty, path));
    }

    private void Add(RegistryKey key)
    {
      string path = key == null ? null : key.GetValue("ORACLE_HOME") as string;
      if (!string.IsNullOrEmpty(path))
        homes.Add(new OracleHome(key.GetValue("ORACLE_HOME_NAME") as string ?? string.Empty, path));
    }

    public int Count
    {
      get { return homes.Count; }
    }

    /// <summary>The home of the name given (case-insensitive); null where none has it.</summary>
    public OracleHome this[string name]
    {
      get { return homes.Find(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase)); }
    }

    public OracleHome DefaultHome
    {
      get { return homes.Count == 0 ? null : homes[0]; }
    }

    public IEnumerator GetEnumerator()
    {
      return homes.GetEnumerator();
    }
  }

  public partial class OracleConnection
  {
    /// <summary>The Oracle client homes of the machine, read anew on each call.</summary>
    public static OracleHomeCollection Homes
    {
      get { return new OracleHomeCollection(); }
    }

    /// <summary>The net service names known to the home of the name given (the default home for an empty name; TNS_ADMIN alone where no home is installed).</summary>
    public static string[] GetServerList(string home)
    {
      OracleHomeCollection homes = Homes;
      OracleHome found = string.IsNullOrEmpty(home) ? homes.DefaultHome ?? new OracleHome(string.Empty, null) : homes[home];
      return found == null ? new string[0] : found.GetServerList();
    }
  }
}
