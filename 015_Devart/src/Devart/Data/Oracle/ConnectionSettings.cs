namespace Devart.Data.Oracle
{
  /// <summary>The parsed settings a session opens with, fixed when Open starts.</summary>
  internal class ConnectionSettings
  {
    public ConnectionSettings(string connectionString) : this(new OracleConnectionStringBuilder(connectionString), null)
    {
    }

    internal ConnectionSettings(OracleConnectionStringBuilder builder, string clientId)
    {
      Server = builder.Server;
      Port = builder.Port;
      Sid = builder.Sid;
      ServiceName = builder.ServiceName;
      UserId = builder.UserId;
      Password = builder.Password;
      ConnectMode = builder.ConnectMode;
      Home = builder.Home;
      Direct = builder.Direct;
      Pooling = builder.Pooling;
      Unicode = builder.Unicode;
      ConnectionTimeout = builder.ConnectionTimeout;
      ClientId = clientId;
    }

    public string Server { get; private set; }
    public int Port { get; private set; }
    public string Sid { get; private set; }
    public string ServiceName { get; private set; }
    public string UserId { get; private set; }
    public string Password { get; private set; }
    public OracleConnectMode ConnectMode { get; private set; }
    public string Home { get; private set; }
    public bool Direct { get; private set; }
    public bool Pooling { get; private set; }
    public bool Unicode { get; private set; }
    public int ConnectionTimeout { get; private set; }
    public string ClientId { get; private set; }
  }
}
