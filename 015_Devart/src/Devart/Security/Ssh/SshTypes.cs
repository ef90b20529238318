using System;

namespace Devart.Security.Ssh
{
  /// <summary>SSH-2 message numbers (RFC 4250, 4.1).</summary>
  internal enum PacketTypeSsh2 : byte
  {
    DISCONNECT = 1,
    IGNORE = 2,
    UNIMPLEMENTED = 3,
    DEBUG = 4,
    SERVICE_REQUEST = 5,
    SERVICE_ACCEPT = 6,
    KEXINIT = 20,
    NEWKEYS = 21,
    KEXDH_INIT = 30,
    KEXDH_REPLY = 31,
    KEXDH_GEX_INIT = 32,
    KEXDH_GEX_REPLY = 33,
    KEXDH_GEX_REQUEST = 34,
    USERAUTH_REQUEST = 50,
    USERAUTH_FAILURE = 51,
    USERAUTH_SUCCESS = 52,
    USERAUTH_BANNER = 53,
    USERAUTH_INFO_REQUEST = 60,
    USERAUTH_INFO_RESPONSE = 61,
    GLOBAL_REQUEST = 80,
    REQUEST_SUCCESS = 81,
    REQUEST_FAILURE = 82,
    CHANNEL_OPEN = 90,
    CHANNEL_OPEN_CONFIRMATION = 91,
    CHANNEL_OPEN_FAILURE = 92,
    CHANNEL_WINDOW_ADJUST = 93,
    CHANNEL_DATA = 94,
    CHANNEL_EXTENDED_DATA = 95,
    CHANNEL_EOF = 96,
    CHANNEL_CLOSE = 97,
    CHANNEL_REQUEST = 98,
    CHANNEL_SUCCESS = 99,
    CHANNEL_FAILURE = 100,
  }

  /// <summary>Key exchange methods the client offers.</summary>
  internal enum KeyExchangeAlgorithm
  {
    DiffieHellmanGroup1Sha1,
    DiffieHellmanGroup14Sha1,
    DiffieHellmanGroupExchangeSha1,
    DiffieHellmanGroupExchangeSha256,
    Curve25519Sha256,
  }

  /// <summary>Session ciphers, named as the cipher list option names them.</summary>
  internal enum SshAlgorithm
  {
    TripleDES_168_CBC,
    AES_128_CBC,
    AES_192_CBC,
    AES_256_CBC,
    AES_128_CTR,
    AES_192_CTR,
    AES_256_CTR,
    BlowfishCBC,
  }

  /// <summary>How the client signs in to the SSH server.</summary>
  internal enum SshAuthenticationMethod
  {
    Password,
    KeyboardInteractive,
    PublicKey,
  }

  /// <summary>A fault in the SSH exchange: a bad packet, a refused request or a lost connection.</summary>
  internal class SshProtocolException : Exception
  {
    public SshProtocolException(string message)
      : base(message)
    {
    }

    public SshProtocolException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }

  /// <summary>Takes the packets that a decoder has read.</summary>
  internal interface IPacketSink
  {
    void Deliver(SshPacket packet);
  }

  /// <summary>Hears of read errors and of the end of the input.</summary>
  internal interface IPacketErrorSink
  {
    void HandleError(Exception error, string message);
    void Close();
  }

  /// <summary>
  /// Reads packets out of received bytes; missing tells how many more bytes the next packet needs.
  /// </summary>
  internal interface IReceiveHandler
  {
    void ProcessReceived(ReceiveBuffer buffer, out int missing);
  }

  /// <summary>The connection a packet is written to.</summary>
  internal abstract class TransportBase
  {
    /// <summary>Reads the received bytes: first the version reader, then the session's decoder.</summary>
    internal IReceiveHandler EventSource;

    protected TransportBase(IReceiveHandler eventSource)
    {
      EventSource = eventSource;
    }

    internal void SetEventSource(IReceiveHandler eventSource)
    {
      EventSource = eventSource;
    }

    internal abstract bool HasData { get; }
    internal abstract void WriteByte(byte value);
    internal abstract void Write(byte[] buffer, int offset, int count);
    internal abstract void Flush();
    internal abstract void Close();
  }
}
