using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The keys of an OracleConnection's connection string. Keys match case-insensitively and by
  /// their synonyms ("Data Source" for Server, "User ID"/"UID" for User Id, "PWD" for Password);
  /// each is stored under its own name.
  /// </summary>
  public class OracleConnectionStringBuilder : DbConnectionStringBuilder
  {
    private static readonly Dictionary<string, string> synonyms = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
      { "Server", "Server" }, { "Data Source", "Server" }, { "Host", "Server" },
      { "User Id", "User Id" }, { "UID", "User Id" }, { "User", "User Id" }, { "UserId", "User Id" },
      { "Password", "Password" }, { "PWD", "Password" },
      { "Direct", "Direct" }, { "Port", "Port" }, { "SID", "SID" }, { "Service Name", "Service Name" },
      { "Home", "Home" }, { "Pooling", "Pooling" }, { "Connection Timeout", "Connection Timeout" }, { "Connect Timeout", "Connection Timeout" },
      { "Unicode", "Unicode" }, { "Persist Security Info", "Persist Security Info" }, { "Connect Mode", "Connect Mode" },
      { "Min Pool Size", "Min Pool Size" }, { "Max Pool Size", "Max Pool Size" }, { "Default Command Timeout", "Default Command Timeout" },
      // The tunnel and TLS keys, as SshOptions and SslOptions name them.
      { "SSH Host", "SSH Host" }, { "SSH Port", "SSH Port" }, { "SSH User", "SSH User" }, { "SSH Password", "SSH Password" },
      { "SSH Cipher List", "SSH Cipher List" }, { "SSH Private Key", "SSH Private Key" }, { "SSH Passphrase", "SSH Passphrase" },
      { "SSH Authentication Type", "SSH Authentication Type" }, { "SSH Host Key", "SSH Host Key" },
      { "SSH Strict Host Key Checking", "SSH Strict Host Key Checking" },
      { "SSL Cert", "SSL Cert" }, { "SSL Key", "SSL Key" }, { "SSL ServerCertDN", "SSL ServerCertDN" }, { "SSL WalletPath", "SSL WalletPath" },
      // The passwords of a proxy logon and of an OCI session pool (the designers blank them before showing a string).
      { "Proxy Password", "Proxy Password" }, { "Oci Session Pool Password", "Oci Session Pool Password" },
    };

    private readonly OracleNumberMappingCollection numberMappings = new OracleNumberMappingCollection();

    public OracleConnectionStringBuilder()
    {
    }

    public OracleConnectionStringBuilder(string connectionString)
    {
      ConnectionString = connectionString;
    }

    /// <summary>
    /// True where both strings name the same keys with the same values (keys as KeyName names them,
    /// values compared as text without case); the password is left out where ignorePassword is set.
    /// </summary>
    public bool EquivalentTo(DbConnectionStringBuilder other, bool ignorePassword)
    {
      Dictionary<string, string> mine = Canonical(this, ignorePassword), theirs = Canonical(other, ignorePassword);
      if (mine.Count != theirs.Count)
        return false;
      foreach (KeyValuePair<string, string> pair in mine)
      {
        string value;
        if (!theirs.TryGetValue(pair.Key, out value) || string.Compare(value, pair.Value, StringComparison.OrdinalIgnoreCase) != 0)
          return false;
      }
      return true;
    }

    private static Dictionary<string, string> Canonical(DbConnectionStringBuilder builder, bool ignorePassword)
    {
      Dictionary<string, string> result = new Dictionary<string, string>();
      foreach (string key in builder.Keys)
      {
        string name;
        if (!synonyms.TryGetValue(key.Trim(), out name))
          name = key;
        if (!(ignorePassword && name == "Password"))
          result[name] = Convert.ToString(builder[key], CultureInfo.InvariantCulture);
      }
      return result;
    }

    /// <summary>The canonical name of key; an unknown key throws ArgumentException.</summary>
    internal static string KeyName(string key)
    {
      string name;
      if (key == null || !synonyms.TryGetValue(key.Trim(), out name))
        throw new ArgumentException("Unknown connection string parameter '" + key + "'.");
      return name;
    }

    /// <summary>
    /// The value of keyword typed as its property gives it (bool, int, string, OracleConnectMode),
    /// the property's default when not set; the tunnel and TLS keys read as stored, null when not set.
    /// </summary>
    public override object this[string keyword]
    {
      get
      {
        string name = KeyName(keyword);
        switch (name)
        {
          case "Server": return Server;
          case "User Id": return UserId;
          case "Password": return Password;
          case "Direct": return Direct;
          case "Port": return Port;
          case "SID": return Sid;
          case "Service Name": return ServiceName;
          case "Home": return Home;
          case "Pooling": return Pooling;
          case "Min Pool Size": return MinPoolSize;
          case "Max Pool Size": return MaxPoolSize;
          case "Connection Timeout": return ConnectionTimeout;
          case "Default Command Timeout": return DefaultCommandTimeout;
          case "Unicode": return Unicode;
          case "Persist Security Info": return PersistSecurityInfo;
          case "Connect Mode": return ConnectMode;
        }
        return Raw(name);
      }
      set { base[KeyName(keyword)] = value; }
    }

    public override bool ContainsKey(string keyword)
    {
      string name;
      return keyword != null && synonyms.TryGetValue(keyword.Trim(), out name) && base.ContainsKey(name);
    }

    public override bool Remove(string keyword)
    {
      return base.Remove(KeyName(keyword));
    }

    /// <summary>False for a key not set; a set key's value is typed as the indexer reads it.</summary>
    public override bool TryGetValue(string keyword, out object value)
    {
      value = null;
      if (!ContainsKey(keyword))
        return false;
      value = this[keyword];
      return true;
    }

    /// <summary>The value stored under key as set, null when not set.</summary>
    private object Raw(string key)
    {
      object value;
      return base.TryGetValue(KeyName(key), out value) ? value : null;
    }

    internal string GetString(string key, string defaultValue)
    {
      object value = Raw(key);
      return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    internal int GetInt(string key, int defaultValue)
    {
      object value = Raw(key);
      return value == null ? defaultValue : Convert.ToInt32(value, CultureInfo.InvariantCulture);
    }

    internal bool GetBool(string key, bool defaultValue)
    {
      object value = Raw(key);
      if (value == null)
        return defaultValue;
      string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
      return string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(text, "yes", StringComparison.OrdinalIgnoreCase);
    }

    [DisplayName("Server")]
    [Editor("Devart.Data.Oracle.Design.OracleConnectionServerEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public string Server { get { return GetString("Server", ""); } set { this["Server"] = value; } }

    [DisplayName("User Id")]
    public string UserId { get { return GetString("User Id", ""); } set { this["User Id"] = value; } }

    [PasswordPropertyText(true)]
    public string Password { get { return GetString("Password", ""); } set { this["Password"] = value; } }

    public bool Direct { get { return GetBool("Direct", false); } set { this["Direct"] = value; } }

    /// <summary>The listener port of a direct connection; 1521 when not given.</summary>
    public int Port { get { return GetInt("Port", 1521); } set { this["Port"] = value; } }

    public string Sid { get { return GetString("SID", ""); } set { this["SID"] = value; } }

    [DisplayName("Service Name")]
    public string ServiceName { get { return GetString("Service Name", ""); } set { this["Service Name"] = value; } }

    [Editor("Devart.Data.Oracle.Design.OracleConnectionHomeEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public string Home { get { return GetString("Home", ""); } set { this["Home"] = value; } }

    [DisplayName("Proxy Password")]
    [PasswordPropertyText(true)]
    public string ProxyPassword { get { return GetString("Proxy Password", ""); } set { this["Proxy Password"] = value; } }

    [DisplayName("Oci Session Pool Password")]
    [PasswordPropertyText(true)]
    public string OciSessionPoolPassword { get { return GetString("Oci Session Pool Password", ""); } set { this["Oci Session Pool Password"] = value; } }

    /// <summary>The number mappings edited along with the string (a connection keeps its own in OracleConnection.NumberMappings).</summary>
    [Browsable(false)]
    public OracleNumberMappingCollection NumberMappings
    {
      get { return numberMappings; }
    }

    public bool Pooling { get { return GetBool("Pooling", true); } set { this["Pooling"] = value; } }

    [DisplayName("Min Pool Size")]
    public int MinPoolSize { get { return GetInt("Min Pool Size", 0); } set { this["Min Pool Size"] = value; } }

    [DisplayName("Max Pool Size")]
    public int MaxPoolSize { get { return GetInt("Max Pool Size", 100); } set { this["Max Pool Size"] = value; } }

    [DisplayName("Connection Timeout")]
    public int ConnectionTimeout { get { return GetInt("Connection Timeout", 15); } set { this["Connection Timeout"] = value; } }

    [DisplayName("Default Command Timeout")]
    public int DefaultCommandTimeout { get { return GetInt("Default Command Timeout", 0); } set { this["Default Command Timeout"] = value; } }

    public bool Unicode { get { return GetBool("Unicode", false); } set { this["Unicode"] = value; } }

    [DisplayName("Persist Security Info")]
    public bool PersistSecurityInfo { get { return GetBool("Persist Security Info", false); } set { this["Persist Security Info"] = value; } }

    [DisplayName("Connect Mode")]
    public OracleConnectMode ConnectMode
    {
      get { return (OracleConnectMode)Enum.Parse(typeof(OracleConnectMode), GetString("Connect Mode", "Default"), true); }
      set { this["Connect Mode"] = value.ToString(); }
    }
  }
}
