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
      SshHost = builder.GetString("SSH Host", "");
      SshPort = builder.GetInt("SSH Port", SshOptions.DefaultPort);
      SshUser = builder.GetString("SSH User", "");
      SshPassword = builder.GetString("SSH Password", "");
      SshCipherList = builder.GetString("SSH Cipher List", "");
      SshPrivateKey = builder.GetString("SSH Private Key", "");
      SshPassphrase = builder.GetString("SSH Passphrase", "");
      SshAuthenticationType = (SshAuthenticationType)System.Enum.Parse(typeof(SshAuthenticationType), builder.GetString("SSH Authentication Type", "Password"), true);
      SshHostKey = builder.GetString("SSH Host Key", "");
      SshStrictHostKeyChecking = builder.GetBool("SSH Strict Host Key Checking", false);
      SslCert = builder.GetString("SSL Cert", "");
      SslKey = builder.GetString("SSL Key", "");
      SslServerCertDn = builder.GetString("SSL ServerCertDN", "");
      SslWalletPath = builder.GetString("SSL WalletPath", "");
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
    public string SshHost { get; private set; }
    public int SshPort { get; private set; }
    public string SshUser { get; private set; }
    public string SshPassword { get; private set; }
    public string SshCipherList { get; private set; }
    public string SshPrivateKey { get; private set; }
    public string SshPassphrase { get; private set; }
    public SshAuthenticationType SshAuthenticationType { get; private set; }
    public string SshHostKey { get; private set; }
    public bool SshStrictHostKeyChecking { get; private set; }
    public string SslCert { get; private set; }
    public string SslKey { get; private set; }
    public string SslServerCertDn { get; private set; }
    public string SslWalletPath { get; private set; }
  }
}
