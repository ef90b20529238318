using System;
using System.Data.Common;
using System.Globalization;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// What the SQL generation objects know of a server: its type (8i dictionary or the later
  /// one), whether the 10g recycle bin must be filtered (AgentMode24) and whether it has identity
  /// columns (12c).
  /// </summary>
  internal class OracleStorage
  {
    public OracleStorage(OracleServerType serverType, int majorVersion)
    {
      ServerType = serverType;
      MajorVersion = majorVersion;
    }

    public OracleServerType ServerType { get; private set; }

    public int MajorVersion { get; private set; }

    /// <summary>The dictionary views list dropped tables (10g and later).</summary>
    public bool AgentMode24 { get { return MajorVersion >= 10; } }

    /// <summary>The server has identity columns (12c and later).</summary>
    public bool UseIdentityColumns { get { return MajorVersion >= 12; } }

    /// <summary>The storage for a server version text such as "Oracle Database 12c ... Release 12.2.0.1.0" or "12.2.0.1".</summary>
    public static OracleStorage FromServerVersion(string serverVersion)
    {
      int major = 0;
      if (!string.IsNullOrEmpty(serverVersion))
      {
        int release = serverVersion.IndexOf("Release ", StringComparison.OrdinalIgnoreCase);
        string text = release >= 0 ? serverVersion.Substring(release + 8) : serverVersion;
        int end = 0;
        while (end < text.Length && char.IsDigit(text[end]))
          end++;
        int.TryParse(text.Substring(0, end), NumberStyles.None, CultureInfo.InvariantCulture, out major);
      }
      if (major == 0)
        throw new NotSupportedException(string.Format("Unknown Oracle server version '{0}'.", serverVersion));
      return new OracleStorage(major <= 8 ? OracleServerType.Oracle8I : OracleServerType.Oracle, major);
    }
  }

  /// <summary>The providers the design-time services know, and the storage of a connection's server.</summary>
  internal class ProviderCatalog
  {
    public static readonly ProviderCatalog Instance = new ProviderCatalog();

    public static ProviderCatalog Default { get { return Instance; } }

    /// <summary>The storage for the server of an opened connection.</summary>
    public OracleStorage GetIdentifier(DbConnection connection)
    {
      if (!(connection is OracleConnection))
        throw new ArgumentException("The connection is not an Oracle connection.", "connection");
      return OracleStorage.FromServerVersion(connection.ServerVersion);
    }

    /// <summary>The storage a provider assumes before any connection: the current server generation.</summary>
    public OracleStorage GetProvider(string name)
    {
      if (!string.Equals(name, "Oracle", StringComparison.OrdinalIgnoreCase))
        throw new ArgumentException(string.Format("Unknown provider '{0}'.", name), "name");
      return new OracleStorage(OracleServerType.Oracle, 12);
    }
  }

  internal static class OracleErrors
  {
    public static Exception GetInvalidOracleVersionError(OracleServerType serverType)
    {
      return new NotSupportedException(string.Format("The server type '{0}' is not supported.", serverType));
    }
  }

  /// <summary>A schema object the user holds a grant on.</summary>
  internal class SelectTable
  {
    public SelectTable(string schema, string name, string type)
    {
      Schema = schema;
      Name = name;
      Type = type;
    }

    public string Schema { get; private set; }
    public string Name { get; private set; }
    public string Type { get; private set; }
  }
}
