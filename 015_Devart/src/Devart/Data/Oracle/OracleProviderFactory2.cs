/*
 * Supplies the Oracle-specific hooks of the shared data provider base. It parses connection
 * strings into ConnectionSettings, builds pool keys, and creates sessions and command infos from
 * session handles. It also applies client info and credentials to new connections and checks
 * liveness with a ping. The static constructor creates the single instance, and the private
 * constructor leaves no other way to make one.
 */
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal partial class OracleProviderFactory2 : DataProviderBase
  {
    private OracleProviderFactory2()
    {
    }

    protected override ConnectionOptions2 CreateConnection(string connectionString,
      ConnectionOptions2 options)
    {
      return new ConnectionSettings(connectionString);
    }

    protected override ConnectionKey CreateConnectionKey(ConnectionOptions2 options)
    {
      ConnectionSettings settings = (ConnectionSettings) options;
      // A pool key is built only when pooling is on, there is no proxy user and the connection is
      // not direct; in every other case null is returned.
      if (settings.IsPoolingEnabled() && string.IsNullOrEmpty(settings.ProxyUserId()) && !settings.IsDirect())
      {
        return new ConnectionKey(false, settings.Server(), settings.UserId(), settings.Password(), settings.Home(), false, true);
      }
      return null;
    }

    public override DbProviderFactory ProviderFactory()
    {
      return OracleProviderFactory.Default;
    }

    protected override CommandAdapter CreateCommandInfo(SessionState session)
    {
      OracleConnectionSettings settings = (OracleConnectionSettings) session;
      // The command info gets the session's environment and error handles together with the core's
      // service context and session handle.
      return new OracleCommandInfo(settings.EnvironmentHandle(), settings.ErrorHandle(), settings.Core().ServiceContext(), settings.Core().SessionHandle());
    }

    protected override SessionState CreateSession(ConnectionOptions2 options,
      object owner,
      Devart.Common.ConnectionBase connection)
    {
      OracleConnectionSettings parentSession = null;
      if (connection != null)
      {
        // A connection with a parent passes the parent's session on, so the new session is created
        // with that link.
        OracleConnection parent = ((OracleConnection) connection).parentConnection;
        if (parent != null)
          parentSession = parent.Session();
      }
      return new OracleConnectionSettings((ConnectionSettings) options, parentSession);
    }

    protected override void ConfigureConnection(ConnectionOptions2 options,
      Devart.Common.ConnectionBase connection)
    {
      // Base options are applied first, and then client id, client info and credentials are copied
      // into the settings, but only for an OracleConnection.
      base.ApplyConnectionOptions(options, connection);
      OracleConnection oracleConnection = connection as OracleConnection;
      ConnectionSettings settings = (ConnectionSettings) options;
      if (oracleConnection != null)
      {
        settings.SetClientInfo(oracleConnection.ClientId(), oracleConnection.ClientInfo());
        Credentials credentials = oracleConnection.GetCredentials();
        settings.SetCredentials(credentials);
      }
    }

    protected internal override bool CheckConnection(SessionState session)
    {
      // Any exception, including a failed cast of the session, is reported as a dead connection
      // (false) rather than thrown.
      try
      {
        ((OracleConnectionSettings) session).Ping();
      }
      catch
      {
        return false;
      }
      return true;
    }

    internal override MetaDataProvider GetMetaDataProvider()
    {
      return OracleMonitor.GetCurrent();
    }

    internal override ProviderInfoBase GetTypeMap()
    {
      return OracleProductInfo.Instance;
    }

    static OracleProviderFactory2()
    {
      instance = new OracleProviderFactory2();
    }
  }
}
