/*
 * Holds one fixed set of connection settings, together with the logger and transport factory that
 * go with them. The settings are the target host and port, credentials, key file and passphrase,
 * cipher list, authentication method, two storage kinds, terminal type, compression flag and
 * timeout. Every field is private and is only read back through a getter of the same name, so no
 * field can be reassigned after the constructor runs. Nothing in the class connects anywhere or
 * checks the values.
 */
namespace Devart.Common
{
  internal class ConnectionOptions
  {
    private SessionLogger logger;
    private TransportFactory factory;
    private string host;
    private int port;
    private string userName;
    private string password;
    private global::Devart.Security.Ssh.SshAlgorithm[] ciphers;
    private string keyFile;
    private string passphrase;
    private global::Devart.Security.Ssh.SshAuthenticationMethod authMethod;
    /// <summary>
    /// storage and keyStorage share one enum type and are separate constructor arguments, before
    /// terminalType and after useCompression, so passing them in swapped order still compiles.
    /// </summary>
    private global::Devart.Security.StorageType storage;
    private string terminalType;
    private bool useCompression;
    private global::Devart.Security.StorageType keyStorage;
    private int timeout;

    /// <summary>
    /// Stores each argument exactly as given with no validation: null strings, a null cipher array,
    /// and a port or timeout of zero or below are all kept unchanged.
    /// </summary>
    public ConnectionOptions(SessionLogger logger, TransportFactory factory, string host, int port, string userName, string password, global::Devart.Security.Ssh.SshAlgorithm[] ciphers, string keyFile, string passphrase, global::Devart.Security.Ssh.SshAuthenticationMethod authMethod, global::Devart.Security.StorageType storage, string terminalType, bool useCompression, global::Devart.Security.StorageType keyStorage, int timeout)
    {
      this.logger = logger;
      this.factory = factory;
      this.host = host;
      this.port = port;
      this.userName = userName;
      this.password = password;
      this.ciphers = ciphers;
      this.keyFile = keyFile;
      this.passphrase = passphrase;
      this.authMethod = authMethod;
      this.storage = storage;
      this.terminalType = terminalType;
      this.useCompression = useCompression;
      this.keyStorage = keyStorage;
      this.timeout = timeout;
    }

    public TransportFactory Factory()
    {
      return this.factory;
    }

    public SessionLogger Logger()
    {
      return this.logger;
    }

    public string Host()
    {
      return this.host;
    }

    public int Port()
    {
      return this.port;
    }

    public string UserName()
    {
      return this.userName;
    }

    public string Password()
    {
      return this.password;
    }

    /// <summary>
    /// Returns the stored array itself, the same reference the constructor received, so an element
    /// changed by any caller is seen by every other reader of this instance.
    /// </summary>
    public global::Devart.Security.Ssh.SshAlgorithm[] Ciphers()
    {
      return this.ciphers;
    }

    public string KeyFile()
    {
      return this.keyFile;
    }

    public string Passphrase()
    {
      return this.passphrase;
    }

    public global::Devart.Security.Ssh.SshAuthenticationMethod AuthMethod()
    {
      return this.authMethod;
    }

    public global::Devart.Security.StorageType Storage()
    {
      return this.storage;
    }

    public string TerminalType()
    {
      return this.terminalType;
    }

    public bool UseCompression()
    {
      return this.useCompression;
    }

    public global::Devart.Security.StorageType KeyStorage()
    {
      return this.keyStorage;
    }

    public int Timeout()
    {
      return this.timeout;
    }
  }
}
