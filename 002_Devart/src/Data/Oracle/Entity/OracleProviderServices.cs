/*
 * A single shared resolver that builds an Oracle or TimesTen storage manifest, either from a live
 * connection or from a manifest token string. In both paths a configured ExplicitStorage is
 * returned first. The connection path opens a closed connection, reads the version string, server
 * type and Direct flag, and then closes it again. The token path parses
 * "Name[,version][;option=value...]". Both paths turn version text into a System.Version through
 * ParseServerVersion and then build the manifest in CreateStorageModel.
 */
using System;
using System.Data.Common;

using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  class OracleProviderServices : ServerVersionResolver
  {
    #region Instance

    /// <summary>
    /// The constructor is private, so callers reach the resolver through this field.
    /// </summary>
    public static OracleProviderServices Instance = new OracleProviderServices();
    private OracleProviderServices() { }
    #endregion

    #region Helpers

    public OracleServerVersionBase GetProviderManifest(DbConnection connection)
    {
      var explicitStorage = Configuration.OracleEntityProviderConfig.Instance.Workarounds.ExplicitStorage;
      if (explicitStorage != null)
        return explicitStorage;

      var storageInfo = GetStoreModelCore(connection);
      return CreateStorageModel(storageInfo.ServerType, storageInfo.ServerVersion, null, storageInfo.IsDirect);
    }

    private ServerInfo GetStoreModelCore(DbConnection connection)
    {
      return GetDefaultStorageInfo(connection);
    }

    private ServerInfo GetDefaultStorageInfo(DbConnection connection)
    {
      ServerInfo storageInfo = new ServerInfo();
      storageInfo.ServerType = default(OracleServerType);
      storageInfo.IsDirect = null;

      // Only a connection opened here is closed in the finally block; a connection that was
      // already open is left open.
      bool wasClosed = (connection.State == System.Data.ConnectionState.Closed);
      if (wasClosed)
      {
        try
        {
          connection.Open();
        }
        catch
        {
          // When opening fails and the delete behaviour is Database, the default version is
          // returned with the default server type and a null Direct flag. In every other case the
          // original exception is rethrown.
          if (ComponentRegistry.DatabaseScript.DeleteOptions.DeleteBehaviour() == DeleteDatabaseBehaviour.Database)
          {
            storageInfo.ServerVersion = DefaultServerVersion();
            return storageInfo;
          }

          throw;
        }
      }

      string serverVersion = null;
      try
      {
        serverVersion = connection.ServerVersion;
        var oracleConnection = GetOracleConnection(connection);
        storageInfo.ServerType = oracleConnection.ServerType;
        storageInfo.IsDirect = oracleConnection.Direct;
      }
      finally
      {
        if (wasClosed)
          connection.Close();
      }

      // Parsing happens after the connection is closed, and an unreadable version raises an error
      // that carries the raw string.
      storageInfo.ServerVersion = ParseServerVersion(serverVersion);
      if (storageInfo.ServerVersion == null)
        throw UnexpectedServerVersionError(serverVersion);

      return storageInfo;
    }

    private OracleConnection GetOracleConnection(DbConnection connection)
    {
      // A connection that is not an OracleConnection makes this cast throw InvalidCastException.
      return (OracleConnection)connection;
    }

    #endregion

    #region Implementation

    public OracleServerVersionBase GetProviderManifest(string manifestToken)
    {
      var explicitStorage = Configuration.OracleEntityProviderConfig.Instance.Workarounds.ExplicitStorage;
      if (explicitStorage != null)
        return explicitStorage;

      if (string.IsNullOrEmpty(manifestToken))
        throw ServerVersionResolver.UnexpectedManifestTokenError(manifestToken);

      // Examples: "Ora11g" gives 11.1; "Oracle,11.2.0.1.0" takes its version from the text;
      // "Oracle;CodeFirstOptions.ColumnTypeCasingConventionCompatibility=true" sets the flag.
      string[] tokenParts = manifestToken.Split(';');
      var secondParts = tokenParts[0].Split(',');
      // More than one comma before the first semicolon is rejected.
      if (secondParts.Length > 2)
        throw ServerVersionResolver.UnexpectedManifestTokenError(manifestToken);

      Version version;
      OracleServerType serverType = OracleServerType.Oracle;
      // Names must match exactly, including case. Named releases fix the version, while "Oracle"
      // and "TimesTen" leave it open.
      switch (secondParts[0])
      {
        case "Oracle":
          version = null;
          break;
        case "TimesTen":
          serverType = OracleServerType.TimesTen;
          version = null;
          break;
        case "Ora92":
          version = new Version(9, 2);
          break;
        case "Ora10g":
          version = new Version(10, 1);
          break;
        case "Ora10gR2":
          version = new Version(10, 2);
          break;
        case "Ora11g":
          version = new Version(11, 1);
          break;
        case "ORA":
          version = new Version(11, 999);
          break;
        default:
          throw ServerVersionResolver.UnexpectedManifestTokenError(manifestToken);
      }

      if (secondParts.Length == 2)
      {
        // A name that already fixes a version cannot take an explicit one too, so "Ora10g,11.2" is
        // rejected.
        if (version != null)
          throw ServerVersionResolver.UnexpectedManifestTokenError(manifestToken);

        var versionString = secondParts[1];
        version = ParseServerVersion(versionString);
        if (version == null)
          throw ServerVersionResolver.UnexpectedManifestTokenError(manifestToken);
      }

      // "Oracle" or "TimesTen" without a version falls back to the default version.
      if (version == null)
        version = DefaultServerVersion();

      bool? allowCodeFirstCasingConventionCompatibilityFlag = null;
      if (tokenParts.Length > 1)
      {
        for (int i = 1; i < tokenParts.Length; i++)
        {
          var token = tokenParts[i].Trim();

          // Empty segments, such as one left by a trailing semicolon, are skipped.
          if (string.IsNullOrEmpty(token))
            continue;

          var parts = token.Split('=');
          if (parts.Length != 2)
            throw CreateUnexpectedTokenError(manifestToken, token);

          // An empty char array makes TrimEnd and TrimStart strip white space, so "a = b" yields
          // "a" and "b".
          var name = parts[0].TrimEnd(new char[0]);
          var value = parts[1].TrimStart(new char[0]);

          // The "config." prefix is optional and is removed before the name is matched.
          if (name.StartsWith("config."))
            name = name.Remove(0, "config.".Length);

          switch (name)
          {
            case "CodeFirstOptions.ColumnTypeCasingConventionCompatibility":
              bool flag;
              // bool.TryParse accepts "true" or "false" in any case; any other value is rejected.
              if (!bool.TryParse(value, out flag))
                throw CreateUnexpectedTokenError(manifestToken, token);
              allowCodeFirstCasingConventionCompatibilityFlag = flag;
              break;
            default:
              throw CreateUnexpectedTokenError(manifestToken, token);
          }
        }
      }

      // The token path has no connection, so the Direct flag is passed as null.
      return CreateStorageModel(serverType, version, allowCodeFirstCasingConventionCompatibilityFlag, null);
    }

    protected override Version ParseServerVersion(string versionHint)
    {
      string checkedServerVersion = OracleUtils.NormalizeServerVersion(versionHint);
      // An Oracle release has five numbers (11.2.0.1.0); System.Version takes four at most.
      string[] parts = checkedServerVersion == null ? null : checkedServerVersion.Split('.');
      if (parts != null && parts.Length > 4)
        checkedServerVersion = string.Join(".", parts, 0, 4);
      return base.ParseServerVersion(checkedServerVersion);
    }

    private OracleServerVersionBase CreateStorageModel(OracleServerType serverType, Version version, bool? allowCodeFirstCasingConventionCompatibilityFlag, bool? direct)
    {
      // Only the Oracle manifest receives the Direct flag.
      if (serverType == OracleServerType.Oracle)
        return new OracleStorageManifest(version, allowCodeFirstCasingConventionCompatibilityFlag, direct);
      else if (serverType == OracleServerType.TimesTen)
        return new TimesTenStorageManifest(version, allowCodeFirstCasingConventionCompatibilityFlag);
      else
        throw ExceptionFactory.CreateUnexpectedServerTypeException(serverType);
    }

    protected static Exception CreateUnexpectedTokenError(string manifestToken, string token)
    {
      return new InvalidOperationException(string.Format("Unexpected provider manifest token '{0}'. Could not recognize configuration option '{1}'; a valid provider manifest token is required.", manifestToken, token));
    }

    #endregion

    /// <summary>
    /// Holds what GetDefaultStorageInfo reads from the connection until CreateStorageModel uses it.
    /// </summary>
    private class ServerInfo
    {
      public OracleServerType ServerType;
      public Version ServerVersion;
      public bool? IsDirect;
    }
  }
}
