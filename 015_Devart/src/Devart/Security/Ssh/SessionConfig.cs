/*
 * Mutable bag of SSH session settings whose defaults are set in the constructor. Each setting is
 * read and written through a pair of overloaded methods, and setters do no validation. Clone
 * copies every field into a new instance. SessionBase keeps such a copy, so later edits don't
 * reach a running session, except through reference members that both copies share.
 */
using Devart.Cryptography.PKI;
using System;

namespace Devart.Security.Ssh
{
  internal class SessionConfig : ICloneable
  {
    /// <summary>
    /// Defaults to Ssh2; SessionBase.Establish refuses Ssh1 with a NotSupportedException.
    /// </summary>
    private SshEncryptionMode encryptionMode;
    /// <summary>
    /// The array setters keep the caller's array rather than a copy, so changing its elements later
    /// affects this config and every clone made from it.
    /// </summary>
    private SshAlgorithm[] ciphers;
    private PublicKeyAlgorithm[] hostKeyAlgorithms;
    private KeyExchangeAlgorithm[] keyExchangeAlgorithms;
    private MacAlgorithm[] macAlgorithms;
    /// <summary>
    /// Defaults to Password. SessionBase still requires a non-null password before connecting,
    /// whichever method is chosen.
    /// </summary>
    private SshAuthenticationMethod authMethod;
    private string userName;
    private string password;
    private string keyFile;
    private HostKeyValidator hostKeyCallback;
    private string terminalType;
    private int terminalWidth;
    private int terminalHeight;
    /// <summary>
    /// The constructor sets neither keepAliveInterval nor connectTimeout, so both start at 0.
    /// </summary>
    private int keepAliveInterval;
    private int connectTimeout;
    /// <summary>
    /// A config and all of its clones share this one Random instance.
    /// </summary>
    private Random randomSource;
    private int bufferSize;
    private bool useSecureDefaults;
    private int maxPacketSize;
    private string lineTerminator;
    private StorageType storage;
    private string host;
    private int port;

    /// <summary>
    /// Getter and setter share a name and differ only in arguments; for example, Port() reads the
    /// value and Port(2222) writes it. Values such as Port(0) or Port(-1) are stored as given.
    /// </summary>
    public SshEncryptionMode EncryptionMode()
    {
      return this.encryptionMode;
    }

    public void EncryptionMode(SshEncryptionMode value)
    {
      this.encryptionMode = value;
    }

    public SshAlgorithm[] Ciphers()
    {
      return this.ciphers;
    }

    public void Ciphers(SshAlgorithm[] value)
    {
      this.ciphers = value;
    }

    public PublicKeyAlgorithm[] HostKeyAlgorithms()
    {
      return this.hostKeyAlgorithms;
    }

    public void HostKeyAlgorithms(PublicKeyAlgorithm[] value)
    {
      this.hostKeyAlgorithms = value;
    }

    public KeyExchangeAlgorithm[] KeyExchangeAlgorithms()
    {
      return this.keyExchangeAlgorithms;
    }

    public void KeyExchangeAlgorithms(KeyExchangeAlgorithm[] value)
    {
      this.keyExchangeAlgorithms = value;
    }

    public MacAlgorithm[] MacAlgorithms()
    {
      return this.macAlgorithms;
    }

    public void MacAlgorithms(MacAlgorithm[] value)
    {
      this.macAlgorithms = value;
    }

    public SshAuthenticationMethod AuthMethod()
    {
      return this.authMethod;
    }

    public void AuthMethod(SshAuthenticationMethod value)
    {
      this.authMethod = value;
    }

    public string UserName()
    {
      return this.userName;
    }

    public void UserName(string value)
    {
      this.userName = value;
    }

    public string Password()
    {
      return this.password;
    }

    public void Password(string value)
    {
      this.password = value;
    }

    public string KeyFile()
    {
      return this.keyFile;
    }

    public void KeyFile(string value)
    {
      this.keyFile = value;
    }

    public HostKeyValidator HostKeyCallback()
    {
      return this.hostKeyCallback;
    }

    public void HostKeyCallback(HostKeyValidator value)
    {
      this.hostKeyCallback = value;
    }

    public string TerminalType()
    {
      return this.terminalType;
    }

    public void TerminalType(string value)
    {
      this.terminalType = value;
    }

    public int TerminalWidth()
    {
      return this.terminalWidth;
    }

    public void TerminalWidth(int value)
    {
      this.terminalWidth = value;
    }

    public int TerminalHeight()
    {
      return this.terminalHeight;
    }

    public void TerminalHeight(int value)
    {
      this.terminalHeight = value;
    }

    public int KeepAliveInterval()
    {
      return this.keepAliveInterval;
    }

    public void KeepAliveInterval(int value)
    {
      this.keepAliveInterval = value;
    }

    public int ConnectTimeout()
    {
      return this.connectTimeout;
    }

    public void ConnectTimeout(int value)
    {
      this.connectTimeout = value;
    }

    public Random RandomSource()
    {
      return this.randomSource;
    }

    public void RandomSource(Random value)
    {
      this.randomSource = value;
    }

    public bool UseSecureDefaults()
    {
      return this.useSecureDefaults;
    }

    public void UseSecureDefaults(bool value)
    {
      this.useSecureDefaults = value;
    }

    public int BufferSize()
    {
      return this.bufferSize;
    }

    public void BufferSize(int value)
    {
      this.bufferSize = value;
    }

    public int MaxPacketSize()
    {
      return this.maxPacketSize;
    }

    public void MaxPacketSize(int value)
    {
      this.maxPacketSize = value;
    }

    public string LineTerminator()
    {
      return this.lineTerminator;
    }

    public void LineTerminator(string value)
    {
      this.lineTerminator = value;
    }

    public StorageType Storage()
    {
      return this.storage;
    }

    public void Storage(StorageType value)
    {
      this.storage = value;
    }

    public string Host()
    {
      return this.host;
    }

    public void Host(string value)
    {
      this.host = value;
    }

    public int Port()
    {
      return this.port;
    }

    public void Port(int value)
    {
      this.port = value;
    }

    public SessionConfig()
    {
      // userName, password and keyFile start as null, so SessionBase.Open and Create throw until
      // UserName and Password are set.
      this.randomSource = new Random();
      this.authMethod = SshAuthenticationMethod.Password;
      this.terminalType = "vt100";
      this.terminalWidth = 80;
      this.terminalHeight = 25;
      this.encryptionMode = SshEncryptionMode.Ssh2;
      // The default lists are 3 ciphers, 3 host-key, 5 key-exchange and 4 MAC algorithms. Each
      // instance gets fresh arrays here, though Clone replaces them with the source's arrays.
      this.ciphers = new SshAlgorithm[3]
      {
        SshAlgorithm.AES_192_CBC,
        SshAlgorithm.AES_128_CBC,
        SshAlgorithm.TripleDES_168_CBC
      };
      this.hostKeyAlgorithms = new PublicKeyAlgorithm[3]
      {
        PublicKeyAlgorithm.RSA,
        PublicKeyAlgorithm.DSA,
        PublicKeyAlgorithm.ED25519
      };
      this.keyExchangeAlgorithms = new KeyExchangeAlgorithm[5]
      {
        KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha256,
        KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha1,
        KeyExchangeAlgorithm.DiffieHellmanGroup14Sha1,
        KeyExchangeAlgorithm.DiffieHellmanGroup1Sha1,
        KeyExchangeAlgorithm.Curve25519Sha256
      };
      this.macAlgorithms = new MacAlgorithm[4]
      {
        MacAlgorithm.HmacSha1,
        MacAlgorithm.HmacSha256,
        MacAlgorithm.HmacSha512,
        MacAlgorithm.HmacMd5
      };
      // The buffer is 4096 bytes and the maximum packet size is 65536 bytes (64 KiB).
      this.bufferSize = 4096;
      this.maxPacketSize = 65536;
      this.useSecureDefaults = true;
      // SessionBase.SendVersion uses this only for mode SshEncryptionMode.Ssh1. Other modes end the version line in
      // CR LF.
      this.lineTerminator = "\n";
      this.storage = StorageType.File;
      // 22 is the standard SSH port.
      this.host = "localhost";
      this.port = 22;
    }

    public object Clone()
    {
      // new SessionConfig() runs the constructor first, so its fresh Random and arrays are created
      // and then replaced by the copied references. A field added to the class but left out of
      // this list would come back with its constructor default.
      return (object) new SessionConfig()
      {
        authMethod = this.authMethod,
        ciphers = this.ciphers,
        terminalHeight = this.terminalHeight,
        hostKeyAlgorithms = this.hostKeyAlgorithms,
        keyExchangeAlgorithms = this.keyExchangeAlgorithms,
        macAlgorithms = this.macAlgorithms,
        keyFile = this.keyFile,
        hostKeyCallback = this.hostKeyCallback,
        maxPacketSize = this.maxPacketSize,
        password = this.password,
        encryptionMode = this.encryptionMode,
        randomSource = this.randomSource,
        terminalType = this.terminalType,
        userName = this.userName,
        terminalWidth = this.terminalWidth,
        bufferSize = this.bufferSize,
        useSecureDefaults = this.useSecureDefaults,
        keepAliveInterval = this.keepAliveInterval,
        connectTimeout = this.connectTimeout,
        lineTerminator = this.lineTerminator,
        storage = this.storage,
        host = this.host,
        port = this.port
      };
    }
  }
}
