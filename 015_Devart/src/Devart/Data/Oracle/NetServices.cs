using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A negotiated network service of the session's handshake (the DEADBEEF packet). Its number is
  /// its place in OracleAuthSession's layer list; Execute writes the service header (WriteTrailer)
  /// and its sub-packets, ReadResponse reads the server's answer to it: version, status, then what
  /// the service chose.
  /// </summary>
  internal abstract class NetService : ProtocolBase
  {
    protected uint serverVersion;
    protected ushort serverStatus;

    protected NetService(OracleAuthSession session, ushort serviceType)
      : base(session)
    {
      this.packetId = serviceType;
    }

    /// <summary>The sub-packets Execute writes after the version.</summary>
    protected abstract int GetBodyCount();

    protected abstract int GetBodyBytes();

    protected abstract void WriteBody();

    /// <summary>Reads what the server chose, from the sub-packets after version and status.</summary>
    protected abstract void ReadChoice(int count);

    protected override int GetBodySize()
    {
      return 8 + this.GetBodyBytes();
    }

    public override void Execute()
    {
      this.WriteTrailer((ushort) (1 + this.GetBodyCount()));
      this.WriteProtocolVersion();
      this.WriteBody();
    }

    public override void ReadResponse(int code)
    {
      this.lastError = 0;
      if (code < 2)
      {
        this.lastError = 12660;
        return;
      }
      this.serverVersion = this.ReadVersionInfo();
      this.serverStatus = this.ReadFlags();
      this.ReadChoice(code - 2);
    }

    /// <summary>The answer has been read; a service the server could not agree on fails here.</summary>
    protected override void FailValidation()
    {
      if (this.lastError != 0)
        throw new OracleException(this.lastError, ErrorMessages.GetString("ORA" + this.lastError.ToString()));
    }
  }

  /// <summary>
  /// Authentication service (1): offers the adapters for an OS-authenticated logon (NTS, KERBEROS5)
  /// or none; HasChosenAdapter() tells whether the server chose one, ChosenAdapterName() its name.
  /// </summary>
  internal class AuthenticationService : NetService
  {
    private bool osAuthentication;
    private string chosenName;

    public AuthenticationService(OracleAuthSession session)
      : base(session, 1)
    {
    }

    /// <summary>Whether the logon is OS-authenticated (no user name, or "/").</summary>
    public void SetOsAuthentication(bool osAuthentication)
    {
      this.osAuthentication = osAuthentication;
    }

    public bool HasChosenAdapter()
    {
      return !string.IsNullOrEmpty(this.chosenName);
    }

    public string ChosenAdapterName()
    {
      return this.chosenName;
    }

    private int AdapterCount
    {
      get { return this.osAuthentication ? 2 : 0; }
    }

    protected override int GetBodyCount()
    {
      return 1 + 2 * this.AdapterCount;
    }

    protected override int GetBodyBytes()
    {
      int size = 6;
      for (int index = 1; index <= this.AdapterCount; ++index)
        size += 5 + 4 + OracleAuthSession.AuthMethodNames[index].Length;
      return size;
    }

    protected override void WriteBody()
    {
      this.WriteFlags(0);
      for (int index = 1; index <= this.AdapterCount; ++index)
      {
        this.WriteByte(OracleAuthSession.ProtocolFlags[index]);
        this.WriteString(OracleAuthSession.AuthMethodNames[index]);
      }
    }

    protected override void ReadChoice(int count)
    {
      this.chosenName = null;
      if (count < 2)
        return;
      byte id = this.ReadByte();
      this.chosenName = this.ReadString();
      if (id == 0 || Array.IndexOf(OracleAuthSession.AuthMethodNames, this.chosenName) < 1)
        this.lastError = 12651;
    }
  }

  /// <summary>
  /// A service that offers a list of algorithm ids and reads back the one the server chose. This
  /// client sets up no key exchange, so it offers only 'none' (id 0); the server choosing another
  /// id fails with 12650.
  /// </summary>
  internal abstract class AlgorithmService : NetService
  {
    protected byte chosen;

    protected AlgorithmService(OracleAuthSession session, ushort serviceType)
      : base(session, serviceType)
    {
    }

    protected abstract byte[] Offered { get; }

    protected override int GetBodyCount()
    {
      return 1;
    }

    protected override int GetBodyBytes()
    {
      return 4 + this.Offered.Length;
    }

    protected override void WriteBody()
    {
      this.WriteBytes(this.Offered);
    }

    protected override void ReadChoice(int count)
    {
      this.chosen = 0;
      if (count < 1)
        return;
      this.chosen = this.ReadByte();
      if (Array.IndexOf(this.Offered, this.chosen) < 0)
        this.lastError = 12650;
    }
  }

  /// <summary>Encryption service (2): with 'none' agreed, packets go unencrypted.</summary>
  internal class EncryptionService : AlgorithmService
  {
    private static readonly byte[] offered = new byte[] { OracleAuthSession.LayerNone };

    public EncryptionService(OracleAuthSession session)
      : base(session, 2)
    {
    }

    protected override byte[] Offered
    {
      get { return offered; }
    }

    public override void Reset()
    {
      if (this.chosen == OracleAuthSession.LayerNone)
        this.channel.EncryptionCipher = null;
    }
  }

  /// <summary>Data integrity service (3): with 'none' agreed, packets carry no checksum.</summary>
  internal class DataIntegrityService : AlgorithmService
  {
    private static readonly byte[] offered = new byte[] { OracleAuthSession.MethodNone };

    public DataIntegrityService(OracleAuthSession session)
      : base(session, 3)
    {
    }

    protected override byte[] Offered
    {
      get { return offered; }
    }

    public override void Reset()
    {
      if (this.chosen == OracleAuthSession.MethodNone)
      {
        this.channel.Hasher = null;
        this.channel.ChecksumCipher = null;
      }
    }
  }

  /// <summary>
  /// Supervisor service (4): a connection id and the list of services this client runs.
  /// </summary>
  internal class SupervisorService : NetService
  {
    private static readonly ushort[] services = new ushort[] { 4, 1, 2, 3 };
    private byte[] connectionId = new byte[8];

    public SupervisorService(OracleAuthSession session)
      : base(session, 4)
    {
      using (RandomNumberGenerator random = RandomNumberGenerator.Create())
        random.GetBytes(this.connectionId);
    }

    protected override int GetBodyCount()
    {
      return 2;
    }

    protected override int GetBodyBytes()
    {
      return 4 + this.connectionId.Length + 4 + 10 + 2 * services.Length;
    }

    protected override void WriteBody()
    {
      this.WriteBytes(this.connectionId);
      this.WriteUInt16Array(services);
    }

    protected override void ReadChoice(int count)
    {
      if (count < 1)
        return;
      foreach (ushort service in this.ReadUInt16Array())
      {
        if (Array.IndexOf(services, service) < 0)
          this.lastError = 12660;
      }
    }
  }

  /// <summary>
  /// The cipher of an encrypted or checksummed session: AES-CBC over the data of a packet (the
  /// last byte of the last block holds the pad count), and two key streams (SendKeyStream(n),
  /// ReceiveKeyStream(n)) that the data integrity checksum mixes in. ResetIv(nonce) renews the IV.
  /// </summary>
  internal class SessionCipher
  {
    private Aes aes = Aes.Create();
    private ICryptoTransform sendStream;
    private ICryptoTransform receiveStream;
    private long sendCounter;
    private long receiveCounter;

    public SessionCipher(byte[] key, byte[] iv)
    {
      this.aes.Key = key;
      this.aes.Padding = PaddingMode.None;
      this.ResetIv(iv);
    }

    public void ResetIv(byte[] nonce)
    {
      byte[] iv = new byte[16];
      Array.Copy(nonce, iv, Math.Min(nonce.Length, iv.Length));
      this.aes.IV = iv;
      this.aes.Mode = CipherMode.CBC;
      this.sendCounter = 0;
      this.receiveCounter = 1L << 62;
    }

    public int Encrypt(ref byte[] buffer, int offset, int length)
    {
      int padded = (length / 16 + 1) * 16;
      if (buffer.Length < offset + padded + 1)
        Array.Resize(ref buffer, offset + padded + 1);
      for (int index = offset + length; index < offset + padded; ++index)
        buffer[index] = 0;
      buffer[offset + padded - 1] = (byte) (padded - length);
      using (ICryptoTransform encryptor = this.aes.CreateEncryptor())
        encryptor.TransformBlock(buffer, offset, padded, buffer, offset);
      return padded;
    }

    /// <summary>Returns the plain length, or -1 when the data is no whole number of blocks or its pad count is wrong.</summary>
    public int Decrypt(ref byte[] buffer, int offset, int length)
    {
      if (length <= 0 || length % 16 != 0)
        return -1;
      using (ICryptoTransform decryptor = this.aes.CreateDecryptor())
        decryptor.TransformBlock(buffer, offset, length, buffer, offset);
      int pad = buffer[offset + length - 1];
      if (pad < 1 || pad > 16)
        return -1;
      return length - pad;
    }

    public byte[] SendKeyStream(int count)
    {
      return this.KeyStream(count, ref this.sendCounter);
    }

    public byte[] ReceiveKeyStream(int count)
    {
      return this.KeyStream(count, ref this.receiveCounter);
    }

    private byte[] KeyStream(int count, ref long counter)
    {
      byte[] stream = new byte[(count + 15) / 16 * 16];
      byte[] block = new byte[16];
      using (ICryptoTransform encryptor = this.aes.CreateEncryptor())
      {
        for (int position = 0; position < stream.Length; position += 16)
        {
          Array.Copy(this.aes.IV, block, 16);
          byte[] number = BitConverter.GetBytes(counter++);
          for (int index = 0; index < number.Length; ++index)
            block[8 + index] ^= number[index];
          encryptor.TransformBlock(block, 0, 16, stream, position);
        }
      }
      Array.Resize(ref stream, count);
      return stream;
    }

    public void Clear()
    {
      this.aes.Clear();
    }
  }

  /// <summary>
  /// The session's data packets as a stream, for the NTS handshake of NegotiateStream: writes go
  /// out as one packet each, reads take what the server's packets carry.
  /// </summary>
  internal class SessionDataStream : Stream
  {
    private OracleNetSession session;

    public SessionDataStream(OracleNetSession session)
    {
      this.session = session;
    }

    public override bool CanRead
    {
      get { return true; }
    }

    public override bool CanSeek
    {
      get { return false; }
    }

    public override bool CanWrite
    {
      get { return true; }
    }

    public override long Length
    {
      get { throw new NotSupportedException(); }
    }

    public override long Position
    {
      get { throw new NotSupportedException(); }
      set { throw new NotSupportedException(); }
    }

    public override void Flush()
    {
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      return this.session.CommandContext.ReadBytes(buffer, offset, count);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      this.session.CommandContext.WriteBytes(buffer, offset, count);
      this.session.CommandContext.SendPacket();
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new NotSupportedException();
    }

    public override void SetLength(long value)
    {
      throw new NotSupportedException();
    }
  }
}
