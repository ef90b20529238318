using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Devart.Cryptography;
using Devart.Cryptography.PKI;

namespace Devart.Security.Ssh
{
  /// <summary>The kind of a channel: what SSH_MSG_CHANNEL_OPEN asked for.</summary>
  internal enum SshChannelType
  {
    Session,
    DirectTcpip,
    ForwardedTcpip,
    Exec,
  }

  /// <summary>The state of user authentication.</summary>
  internal enum AuthenticationState
  {
    Success,
    Failure,
    MoreData,
  }

  /// <summary>Asked whether the server's host key (in the connection info) is accepted.</summary>
  internal delegate bool HostKeyValidator(SshKeyDescriptor connectionInfo);

  internal enum MacAlgorithm
  {
    HmacSha1,
    HmacSha256,
    HmacSha512,
    HmacMd5,
  }

  internal enum SshProtocolVersion
  {
    Ssh1,
    Ssh2,
  }

  /// <summary>What the session tells its owner (SshChannelStream.ChannelBuffer).</summary>
  internal interface SshChannelBase
  {
    SshOpenResult OpenChannel(string host, int port, string originatorHost, int originatorPort);
    void Initialize(IChannelSink sink, ChannelBase channel);
    void SendRequest(string requestType, string command, string[] names, string[] values);
    void Close();
    void OnRequestReply(bool success, byte[] data);
    void Abort(Exception exception, string message);
    void OnData(byte[] data);
    void OnSignal(byte code, byte[] data);
  }

  /// <summary>Takes what arrives on one channel.</summary>
  internal interface IChannelSink
  {
    void OnData(byte[] buffer, int offset, int count);
    void OnExtendedData(int dataType, byte[] data);
    void OnEof();
    void OnClose();
    void OnRequest(byte packetType, byte[] data, int offset, int length);
    void MarkReady();
    void RaiseError(Exception exception, string message);
  }

  /// <summary>Reads the fields of an SSH message (RFC 4251, 5), big-endian.</summary>
  internal class PacketReader
  {
    private byte[] buffer;
    private int position;

    public PacketReader(byte[] buffer)
    {
      this.buffer = buffer;
    }

    public byte[] Data { get { return buffer; } }
    public int Offset { get { return position; } }
    /// <summary>The bytes not read yet.</summary>
    public int Length { get { return buffer.Length - position; } }

    public byte[] GetBuffer() { return buffer; }
    public int GetPosition() { return position; }

    public byte ReadByte()
    {
      if (position >= buffer.Length)
        throw new SshProtocolException("unexpected end of packet");
      return buffer[position++];
    }

    public byte PeekByte()
    {
      return buffer[position];
    }

    public bool ReadBoolean()
    {
      return ReadByte() != 0;
    }

    public int ReadInt32()
    {
      byte[] value = Read(4);
      return SshWire.DecodeInt32(value, 0);
    }

    public int ReadUInt16()
    {
      byte[] value = Read(2);
      return (value[0] << 8) | value[1];
    }

    public byte[] Read(int count)
    {
      if (count < 0 || count > buffer.Length - position)
        throw new SshProtocolException("unexpected end of packet");
      byte[] result = new byte[count];
      Buffer.BlockCopy(buffer, position, result, 0, count);
      position += count;
      return result;
    }

    public byte[] ReadBytes(int count)
    {
      return Read(count);
    }

    public byte[] ReadToEnd()
    {
      return Read(buffer.Length - position);
    }

    /// <summary>A string field: uint32 length and the bytes.</summary>
    public byte[] ReadString()
    {
      return Read(ReadInt32());
    }

    public byte[] ReadBlob()
    {
      return ReadString();
    }

    public BigNumber ReadMpint()
    {
      return new BigNumber(ReadString());
    }

    public virtual BigNumber ReadRemaining()
    {
      return new BigNumber(ReadToEnd());
    }
  }

  /// <summary>SSH names of the host key, key exchange and MAC algorithms.</summary>
  internal static class SshAlgorithmNames
  {
    public static string ToSshName(PublicKeyAlgorithm algorithm)
    {
      switch (algorithm)
      {
        case PublicKeyAlgorithm.RSA: return "ssh-rsa";
        case PublicKeyAlgorithm.DSA: return "ssh-dss";
        default: return "ssh-ed25519";
      }
    }

    public static string GetKeyExchangeName(KeyExchangeAlgorithm algorithm)
    {
      switch (algorithm)
      {
        case KeyExchangeAlgorithm.DiffieHellmanGroup1Sha1: return "diffie-hellman-group1-sha1";
        case KeyExchangeAlgorithm.DiffieHellmanGroup14Sha1: return "diffie-hellman-group14-sha1";
        case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha1: return "diffie-hellman-group-exchange-sha1";
        case KeyExchangeAlgorithm.DiffieHellmanGroupExchangeSha256: return "diffie-hellman-group-exchange-sha256";
        default: return "curve25519-sha256";
      }
    }

    public static string GetMacName(MacAlgorithm algorithm)
    {
      switch (algorithm)
      {
        case MacAlgorithm.HmacSha1: return "hmac-sha1";
        case MacAlgorithm.HmacSha256: return "hmac-sha2-256";
        case MacAlgorithm.HmacSha512: return "hmac-sha2-512";
        default: return "hmac-md5";
      }
    }
  }

  /// <summary>The session ciphers over the framework's AES and 3DES; CTR through CounterModeAlgorithm.</summary>
  internal static class CipherFactory
  {
    public static string GetName(SshAlgorithm algorithm)
    {
      switch (algorithm)
      {
        case SshAlgorithm.TripleDES_168_CBC: return "3des-cbc";
        case SshAlgorithm.AES_128_CBC: return "aes128-cbc";
        case SshAlgorithm.AES_192_CBC: return "aes192-cbc";
        case SshAlgorithm.AES_256_CBC: return "aes256-cbc";
        case SshAlgorithm.AES_128_CTR: return "aes128-ctr";
        case SshAlgorithm.AES_192_CTR: return "aes192-ctr";
        case SshAlgorithm.AES_256_CTR: return "aes256-ctr";
        default: return "blowfish-cbc";
      }
    }

    public static int GetKeySize(SshAlgorithm algorithm)
    {
      switch (algorithm)
      {
        case SshAlgorithm.TripleDES_168_CBC:
        case SshAlgorithm.AES_192_CBC:
        case SshAlgorithm.AES_192_CTR: return 24;
        case SshAlgorithm.AES_256_CBC:
        case SshAlgorithm.AES_256_CTR: return 32;
        default: return 16;
      }
    }

    public static int GetIvSize(SshAlgorithm algorithm)
    {
      return algorithm == SshAlgorithm.TripleDES_168_CBC || algorithm == SshAlgorithm.BlowfishCBC ? 8 : 16;
    }

    /// <summary>A block cipher keyed for one direction; its transforms take whole blocks.</summary>
    public static SymmetricAlgorithm Create(SshProtocolVersion version, SshAlgorithm algorithm, byte[] key, byte[] iv)
    {
      SymmetricAlgorithm cipher;
      if (algorithm == SshAlgorithm.TripleDES_168_CBC)
        cipher = TripleDES.Create();
      else if (algorithm == SshAlgorithm.BlowfishCBC)
        throw new SshProtocolException("Blowfish is not supported by this runtime.");
      else
        cipher = Aes.Create();
      cipher.Mode = CipherMode.CBC;
      cipher.Padding = PaddingMode.None;
      if (algorithm == SshAlgorithm.AES_128_CTR || algorithm == SshAlgorithm.AES_192_CTR || algorithm == SshAlgorithm.AES_256_CTR)
        cipher = new CounterModeAlgorithm(cipher, iv);
      cipher.Key = key;
      cipher.IV = iv;
      return cipher;
    }
  }

  internal static class MacFactory
  {
    public static int GetKeyLength(MacAlgorithm algorithm)
    {
      switch (algorithm)
      {
        case MacAlgorithm.HmacSha1: return 20;
        case MacAlgorithm.HmacSha256: return 32;
        case MacAlgorithm.HmacSha512: return 64;
        default: return 16;
      }
    }

    public static MacSettings Create(MacAlgorithm algorithm, byte[] key)
    {
      HMAC hmac;
      switch (algorithm)
      {
        case MacAlgorithm.HmacSha1: hmac = new HMACSHA1(key); break;
        case MacAlgorithm.HmacSha256: hmac = new HMACSHA256(key); break;
        case MacAlgorithm.HmacSha512: hmac = new HMACSHA512(key); break;
        default: hmac = new HMACMD5(key); break;
      }
      return new MacSettings(new HashAlgorithmWrapper(hmac), false);
    }
  }

  /// <summary>
  /// The first processor of a connection: reads the server's version line ("SSH-2.0-...") and
  /// leaves the bytes after it for the packet decoder that follows.
  /// </summary>
  internal class ServerVersionReader : IReceiveHandler, IPacketErrorSink
  {
    private SessionConfig config;
    private ManualResetEvent done = new ManualResetEvent(false);
    private string serverVersion;
    private byte status;
    private string error;

    public ServerVersionReader(SessionConfig config)
    {
      this.config = config;
    }

    /// <summary>Waits for the version line (or the connect timeout, when set).</summary>
    public void WaitForVersion()
    {
      int timeout = config.ConnectTimeout() > 0 ? config.ConnectTimeout() : -1;
      if (!done.WaitOne(timeout, false))
      {
        status = 1;
        error = "Timeout expired while waiting for the SSH server version.";
      }
    }

    public byte Status() { return status; }

    public string Error() { return error; }

    public string ServerVersion() { return serverVersion; }

    void IReceiveHandler.ProcessReceived(ReceiveBuffer buffer, out int missing)
    {
      missing = 0;
      if (serverVersion != null)
        return;
      byte[] data = buffer.Data();
      // Lines before the version line may be sent by the server; they are skipped.
      for (int start = buffer.Position(), i = start; i < buffer.End(); i++)
      {
        if (data[i] != (byte)'\n')
          continue;
        string line = Encoding.ASCII.GetString(data, start, i - start).TrimEnd('\r');
        start = i + 1;
        buffer.SetPosition(start);
        if (line.StartsWith("SSH-"))
        {
          serverVersion = line;
          if (!line.StartsWith("SSH-2.0-") && !line.StartsWith("SSH-1.99-"))
          {
            status = 1;
            error = "Unsupported SSH protocol version: " + line;
          }
          break;
        }
      }
      buffer.Compact();
      if (serverVersion != null)
        done.Set();
    }

    void IPacketErrorSink.HandleError(Exception error, string message)
    {
      status = 1;
      this.error = message;
      done.Set();
    }

    void IPacketErrorSink.Close()
    {
      if (serverVersion == null)
      {
        status = 1;
        error = "The SSH server closed the connection.";
      }
      done.Set();
    }
  }
}

namespace Devart.Security.Ssh
{
  /// <summary>
  /// The user's key pair for publickey authentication, read by PemKeyParser (RSA, PKCS#1 or
  /// PKCS#8 PEM): the public blob the server checks and the ssh-rsa signature.
  /// </summary>
  internal class PublicKey
  {
    private readonly RsaPrivateKey key;

    private PublicKey(RsaPrivateKey key)
    {
      this.key = key;
    }

    public PublicKeyAlgorithm Algorithm
    {
      get { return key.Algorithm; }
    }

    public byte[] Blob
    {
      get
      {
        MpintWriter writer = new MpintWriter();
        writer.Put(SshAlgorithmNames.ToSshName(key.Algorithm));
        key.Parameters.WriteTo(writer);
        return writer.ToArray();
      }
    }

    public byte[] Sign(byte[] data)
    {
      return key.Sign(data);
    }

    private static PublicKey FromParameters(RSAParameters p)
    {
      // RsaPrivateKey's CRT step takes the inverse of its first prime modulo the second, so the
      // primes go in as (Q, P) with InverseQ = Q^-1 mod P.
      return new PublicKey(new RsaPrivateKey(new BigNumber(p.Exponent), new BigNumber(p.D), new BigNumber(p.Modulus),
        new BigNumber(p.InverseQ), new BigNumber(p.Q), new BigNumber(p.P)));
    }

    public static PublicKey PublicPrivatKeyFromBinary(byte[] pem, string passphrase)
    {
      return FromParameters(PemKeyParser.ParsePrivateKey(pem, passphrase));
    }

    public static PublicKey PublicPrivatKeyFromFile(string fileName, string passphrase)
    {
      return PublicPrivatKeyFromBinary(System.IO.File.ReadAllBytes(fileName), passphrase);
    }

    /// <summary>A key embedded as a manifest resource of the program.</summary>
    public static PublicKey PublicPrivatKeyFromResource(string name, string passphrase)
    {
      System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly() ?? typeof(PublicKey).Assembly;
      using (System.IO.Stream stream = assembly.GetManifestResourceStream(name))
      {
        if (stream == null)
          throw new SshProtocolException("Key resource '" + name + "' is not found.");
        byte[] data = new byte[stream.Length];
        SshWire.ReadFully(stream, data, 0, data.Length);
        return PublicPrivatKeyFromBinary(data, passphrase);
      }
    }

    /// <summary>A key kept in the user's key container of this name.</summary>
    public static PublicKey PublicPrivatKeyFromWin(string containerName, string passphrase)
    {
      CspParameters parameters = new CspParameters();
      parameters.KeyContainerName = containerName;
      parameters.Flags = CspProviderFlags.UseExistingKey;
      using (RSACryptoServiceProvider provider = new RSACryptoServiceProvider(parameters))
        return FromParameters(provider.ExportParameters(true));
    }
  }

  /// <summary>Keys handed over in memory ("memory://" + the key bytes in base64).</summary>
  internal static class KeyStorage
  {
    public static byte[] GetBytes(string value)
    {
      return Convert.FromBase64String(value);
    }
  }
}
