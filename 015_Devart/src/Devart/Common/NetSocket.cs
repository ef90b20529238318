namespace Devart.Common
{
  using System;
  using global::Devart.Data.Oracle;
  using global::Devart.Security;
  using global::Devart.Security.Ssh;


  internal partial class NetSocket : BufferedChannel
  {
    /// <summary>
    /// targetHost and targetPort are the endpoint reached through the tunnel; the ssh fields
    /// describe the SSH server itself.
    /// </summary>
    private string targetHost;
    private int targetPort;
    private string sshHost;
    private int sshPort;
    private string publicKeyUrl;
    private string sshUser;
    private string sshPassword;
    private string cipherList;
    private string keyFile;
    private string keyPassphrase;
    private SshAuthenticationMethod authentications;
    private bool compressionEnabled;
    private int timeout;
    private SessionLogger logger;
    private TransportFactory transportFactory;
    private int keepAliveInterval;
    private bool strictHostKeyChecking;

    /// <summary>
    /// Defaults are an SSH server on localhost at SessionContext.DefaultPort with password
    /// authentication; every other field keeps its type default until a setter runs.
    /// </summary>
    public NetSocket(string host, int port) {
      targetHost = host;
      targetPort = port;
      sshHost = "localhost";
      sshPort = SessionContext.DefaultPort;
      authentications = SshAuthenticationMethod.Password;
    }

    public override int GetTimeout() {
      return timeout;
    }

    /// <summary>
    /// Only records the timeout. A live channel gets it at once; otherwise OpenConnection applies
    /// it when the channel opens. Setting the same value again does nothing.
    /// </summary>
    public override void OpenWithTimeout(int value) {
      if (timeout != value) {
        timeout = value;
        if (channel != null) {
          channel.SetReadTimeout(value);
        }
      }
    }

    /// <summary>
    /// Opens a SSH connection.
    /// </summary>
    protected override void OpenConnection() {
      // A port of 0 falls back to SessionContext.DefaultPort.
      sshPort = sshPort != 0 ? sshPort : SessionContext.DefaultPort;
      SshAlgorithm[] algs = convertStringsToAlgs(cipherList);

      StorageType keyStorageType;
      string keyStorageString;
      // The key file and the public key location are parsed by the same scheme rules.
      convertFullNameToPassphraseStorageTypeAndString(keyFile, out keyStorageType, out keyStorageString);

      StorageType publicKeyStorageType;
      string publicKeyStorageString;
      convertFullNameToPassphraseStorageTypeAndString(publicKeyUrl, out publicKeyStorageType, out publicKeyStorageString);

      // The host key reaches the session only with strict checking; with none given it then matches no server.
      ConnectionOptions options = new ConnectionOptions(logger, transportFactory, sshHost, sshPort, sshUser, sshPassword, algs,
        keyStorageString, keyPassphrase, authentications, keyStorageType, strictHostKeyChecking ? publicKeyStorageString : null, compressionEnabled, publicKeyStorageType, keepAliveInterval);

      // serverInfo names the current stage, so a failure in AcquireConnection or OpenChannel
      // leaves that stage set; it is cleared only after the channel connects.
      serverInfo = "ConnectoToSSHServer";

      SessionContext context = SessionCache.AcquireConnection(options);
      serverInfo = "ConnectoToMySqlServer";

      channel = context.OpenChannel(targetHost, targetPort);
      channel.SetReadTimeout(timeout);
      // Polls every 50 ms against a budget of timeout + 1, less 50 per pass. With timeout 120 the
      // budget goes 121, 71, 21, -29: three sleeps, about 150 ms, before the final check. A
      // timeout of 0 resets the budget to 50 on each pass, so the loop waits until the channel
      // connects.
      int waitTime = timeout + 1;
      while (!channel.IsOpen() && channel.OpenError() == null && waitTime > 0) {
        System.Threading.Thread.Sleep(50);
        if (timeout == 0) { //infinity
          waitTime = 50;
        } else {
          waitTime -= 50;
        }
      }
      if (channel.OpenError() != null) {
        string error = channel.OpenError();
        channel.Close();
        channel = null;
        throw new SshProtocolException(error);
      }
      if (!channel.IsOpen()) {
        throw new System.Exception("Connection timeout expired.");
      }

      // The password is dropped after a successful open, so a later OpenConnection passes null
      // unless SetPassword is called again.
      sshPassword = null;
      serverInfo = string.Empty;
    }

    /// <summary>
    /// Closes the SSH connection.
    /// </summary>
    protected override void CloseConnection() {
      if (channel != null) {
        channel.Close();
      }
      // With channel null, ReadBytes returns 0 and WriteBytes sends nothing.
      channel = null;
    }

    /// <summary>
    /// Reads a stream of bytes from the current connection.
    /// </summary>
    /// <param name="buffer">A buffer to read bytes into.</param>
    /// <param name="offset">An index at which to begin inserting bytes.</param>
    /// <param name="count">The number of requested bytes.</param>
    /// <returns>The amount of read bytes.</returns>
    protected override int ReadBytes(byte[] buffer, int offset, int count) {
      // With no channel the read reports 0 bytes instead of throwing.
      if (channel == null)
        return 0;
      try {
        return channel.Read(buffer, offset, count);
      } catch (System.Exception e) {
        // Exceptions that IsTimeout accepts become a TimeoutException, with the original as the
        // inner exception.
        if (IsTimeout(e)) {
          throw new System.TimeoutException(ErrorMessages.GetString("Timeout_Exception"), e);
        } else {
          throw e;
        }
      }
    }

    /// <summary>
    /// Determines whether the exception is any kind of timeout exception.
    /// </summary>
    /// <param name="e"></param>
    /// <returns>True if there is any kind of timeout exception.</returns>
    protected override bool IsTransientError(System.Exception e) {
      return true;
    }

    /// <summary>
    /// Writes the specified number of bytes to the current connection.
    /// </summary>
    /// <param name="buffer">The data to be written.</param>
    /// <param name="offset">The position in buffer at which to begin copying bytes.</param>
    /// <param name="count">The number of bytes to write.</param>
    protected override void WriteBytes(byte[] buffer, int offset, int count) {
      // Up to three send attempts, 10 ms apart. The loop stops at the first send that returns
      // without throwing; the third failure is thrown to the caller.
      int tryCount = 3;
      int tryTimeoutMs = 10;
      if (channel != null) {
        for (int i = 0; i < tryCount; i++) {
          try {
            channel.Write(buffer, offset, count);
          } catch {
            if (i == tryCount - 1)
              throw;
            System.Threading.Thread.Sleep(tryTimeoutMs);
            continue; // next attempt 
          }

          break;
        }
      }
    }

    /// <summary>
    /// Converts the list of default algorithms that are acceptable for use into the array of SshAlgorithm values.
    /// </summary>
    /// <param name="defaultAlgs">List of default algorithms in the form of a string.</param>
    /// <returns>Array of SshAlgorithm values.</returns>
    private SshAlgorithm[] convertStringsToAlgs(string defaultAlgs) {
      // When the list is unset, every SshAlgorithm value is offered.
      if (StringUtil.isNull(defaultAlgs))
        return (SshAlgorithm[])Enum.GetValues(typeof(SshAlgorithm));
      // Items are separated by colons and applied left to right. "ALL" appends every value, a
      // leading '-' removes that algorithm, and any other item is appended if it is not yet
      // present. For example, "ALL:-Blowfish" gives everything but BlowfishCBC, and "AES:3DES"
      // gives AES_256_CBC then TripleDES_168_CBC.
      string[] algStrings = defaultAlgs.Split(':');
      System.Collections.ArrayList algs = new System.Collections.ArrayList();
      for (int i = 0; i < algStrings.Length; ++i) {
        if (algStrings[i] == "ALL")
          algs.AddRange(Enum.GetValues(typeof(SshAlgorithm)));
        else if (algStrings[i][0] == '-')
          algs.Remove(convertStringToAlg(algStrings[i]));
        else {
          if (!algs.Contains(convertStringToAlg(algStrings[i])))
            algs.Add(convertStringToAlg(algStrings[i]));
        }
      }
      // The array keeps the order in which the items were applied.
      return (SshAlgorithm[])algs.ToArray(typeof(SshAlgorithm));
    }

    /// <summary>
    /// Converts individual string into an SshAlgorithm value.
    /// </summary>
    /// <param name="text">A text representation of ssh-algorithm</param>
    /// <returns>An SshAlgorithm value for appropriate string</returns>
    private SshAlgorithm convertStringToAlg(string text) {
      // A leading '+' or '-' is stripped, so "+AES" and "-AES" name the same algorithm as "AES".
      if (text.StartsWith("+") || text.StartsWith("-"))
        text = text.Substring(1, text.Length - 1);

      // Matching is exact and case-sensitive. Bare "AES" means 256-bit CBC and "AES-CTR" means
      // 256-bit CTR; any other name throws SshProtocolException.
      switch (text) {
        case "3DES":
        case "3DES(168)":
          return SshAlgorithm.TripleDES_168_CBC;
        case "AES(128)":
          return SshAlgorithm.AES_128_CBC;
        case "AES(128)-CTR":
          return SshAlgorithm.AES_128_CTR;
        case "AES(192)":
          return SshAlgorithm.AES_192_CBC;
        case "AES(192)-CTR":
          return SshAlgorithm.AES_192_CTR;
        case "AES":
        case "AES(256)":
          return SshAlgorithm.AES_256_CBC;
        case "AES-CTR":
        case "AES(256)-CTR":
          return SshAlgorithm.AES_256_CTR;
        case "Blowfish":
          return SshAlgorithm.BlowfishCBC;
      }
      throw new SshProtocolException(String.Format("'{0}' algorithm are not supported.", text));
    }

    /// <summary>
    /// Processes the string with information about a key storage.
    /// </summary>
    /// <param name="url">The text representation of a full path of the key.</param>
    /// <param name="keyType">A type of the storage.</param>
    /// <param name="pass">The name of the key.</param>
    private void convertFullNameToPassphraseStorageTypeAndString(string url, out StorageType keyType, out string pass) {
      // An unset key (password authentication, no host key) is an empty file name.
      url = url ?? string.Empty;
      if (url.StartsWith("file://")) {
        keyType = StorageType.File;
        pass = url.Substring(7, url.Length - 7);
        return;
      }

      if (url.StartsWith("resource://")) {
        keyType = StorageType.Resource;
        pass = url.Substring(11, url.Length - 11);
        return;
      }

      if (url.StartsWith("storage://")) {
        keyType = StorageType.WinStorage;
        pass = url.Substring(10, url.Length - 10);
        return;
      }

      if (url.StartsWith("binary://")) {
        keyType = StorageType.Binary;
        pass = url.Substring(9, url.Length - 9);
        // Binary content has its CRLF line ends turned into LF.
        pass = pass.Replace("\r\n", "\n");
        return;
      }

      if (url.StartsWith("memory://")) {
        keyType = StorageType.Memory;
        pass = url.Substring(9, url.Length - 9);
        return;
      }

      // Any other scheme is rejected; a string with no "://" is taken as a plain file path.
      if (url.IndexOf("://") > -1) { 
          throw new System.Exception("Unknown format of key URL string.");
      }

      keyType = StorageType.File;
      pass = url;
    }

    public string SshHost {
      get {
        return sshHost;
      }
      set {
        sshHost = value;
      }
    }

    public int SshPort {
      get {
        return sshPort;
      }
      set {
        sshPort = value;
      }
    }

    public string SshUser {
      get {
        return sshUser;
      }
      set {
        sshUser = value;
      }
    }

    public void SetPassword(string value) {
      sshPassword = value;
    }

    public void SetCipherList(string value) {
      cipherList = value;
    }

    public string KeyFile {
      get {
        return keyFile;
      }
      set {
        keyFile = value;
      }
    }

    public void SetKeyPassphrase(string value) {
      keyPassphrase = value;
    }

    public SshAuthenticationMethod Authentications {
      get {
        return authentications;
      }
      set {
        authentications = value;
      }
    }

    public SessionLogger Logger {
      get {
        return logger;
      }
      set {
        logger = value;
      }
    }

    /// <summary>
    /// Despite its name, this holds the TransportFactory handed to ConnectionOptions.
    /// </summary>
    public TransportFactory ProxyType {
      get {
        return transportFactory;
      }
      set {
        transportFactory = value;
      }
    }

    public string PublicKeyUrl {
      get {
        return publicKeyUrl;
      }
      set {
        publicKeyUrl = value;
      }
    }

    public bool CompressionEnabled {
      get {
        return compressionEnabled;
      }
      set {
        compressionEnabled = value;
      }
    }

    /// <summary>
    /// Whether a server whose host key is not the one PublicKeyUrl names is refused.
    /// </summary>
    public bool StrictHostKeyChecking {
      get {
        return strictHostKeyChecking;
      }
      set {
        strictHostKeyChecking = value;
      }
    }

    public int KeepAliveInterval {
      get {
        return keepAliveInterval;
      }
      set {
        keepAliveInterval = value;
      }
    }
  }
}
