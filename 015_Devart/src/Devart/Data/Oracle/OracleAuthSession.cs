/*
 * Runs the network-services negotiation for a new connection. It builds four service handlers,
 * sends one request packet that lists them, reads the server's reply and turns reported error
 * numbers into exceptions, then may send a second packet with authentication data or adapter
 * bytes. Every handler receives this object and writes and reads through the reader and writer
 * taken from the command context, so handshake bytes travel through the same packet buffers as
 * ordinary traffic. The cipher, hasher, nonce and dirty-flag values kept here match what
 * PacketStream reads through the session's SessionInfo when it signs and verifies packets.
 */
using Devart.Common;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Net;
using System.Net.Security;
using System.Security.Principal;
using System.IO;
using System.Net.Sockets;

namespace Devart.Data.Oracle
{
  internal class OracleAuthSession
  {
    /// <summary>
    /// The Layer constants below repeat these values, except LayerTls (3) and LayerTcp (2), which
    /// are not in the array.
    /// </summary>
    public static readonly byte[] ServiceTypes = {(byte) 0, (byte) 1, (byte) 8, (byte) 10, (byte) 6, (byte) 11, (byte) 12, (byte) 15, (byte) 16, (byte) 17};
    public const byte LayerNone = (byte) 0;
    public const byte LayerBasic = (byte) 1;
    public const byte LayerCrypto = (byte) 8;
    public const byte LayerSigning = (byte) 10;
    public const byte LayerCompression = (byte) 6;
    public const byte LayerTls = (byte) 3;
    public const byte LayerTcp = (byte) 2;
    public const byte LayerHeader = (byte) 11;
    public const byte LayerTrailer = (byte) 12;
    public const byte LayerSession = (byte) 15;
    public const byte LayerPadding = (byte) 16;
    public const byte LayerChecksum = (byte) 17;
    public static readonly byte[] AuthMethodCodes = {(byte) 0, (byte) 1, (byte) 3, (byte) 4, (byte) 5, (byte) 6};
    public const byte MethodNone = (byte) 0;
    public const byte MethodNts = (byte) 1;
    public const byte MethodKerberos = (byte) 3;
    public const byte MethodTcps = (byte) 4;
    public const byte MethodFive = (byte) 5;
    public const byte MethodSix = (byte) 6;
    public const byte ModeNone = (byte) 0;
    public const byte ModeNts = (byte) 1;
    public const byte ModeKerberos = (byte) 1;
    /// <summary>
    /// "KERBEROS5" and "NTS" are the same strings Authenticate compares against the chosen adapter
    /// name.
    /// </summary>
    public static readonly string[] AuthMethodNames = new string[4]{"", "NTS", "KERBEROS5", "tcps"};
    public static readonly byte[] ProtocolFlags = {(byte) 0, (byte) 1, (byte) 1, (byte) 2};
    public const byte ProtocolVersion = (byte) 2;
    /// <summary>
    /// Index 0 holds a null placeholder so that service number i sits at index i. The accessors
    /// below, the 1..4 loops in Authenticate and the service index read from the reply all depend
    /// on this order.
    /// </summary>
    private List<ProtocolBase> layers = new List<ProtocolBase>();
    private int layerFlags = 0;
    private byte[] authData;
    private byte[] secretKey;
    private byte[] nonce;
    private ushort sendSequence = 0;
    private ushort receiveSequence = 0;
    /// <summary>
    /// Set when ApplyNonceXor re-seeds a cipher; PacketStream writes IsDirty as the trailing 0/1
    /// byte of each signed packet and rejects incoming packets whose byte disagrees.
    /// </summary>
    private bool isDirty;
    private HashAlgorithm hasher;
    private SessionCipher checksumCipher;
    private SessionCipher encryptionCipher;
    private bool isFirstPacket;
    private bool hasSigning;
    private OracleNetSession session;
    private PacketReader reader;
    private PacketWriter writer;

    /// <summary>
    /// The reader and writer are assigned before InitializeLayers, so they are already set when the
    /// services, which receive this object, are built.
    /// </summary>
    public OracleAuthSession(OracleNetSession netSession)
    {
      this.session = netSession;
      this.reader = netSession.CommandContext.CipherState;
      this.writer = netSession.CommandContext.CipherWriter;
      this.isFirstPacket = true;
      this.InitializeLayers();
    }

    public PacketReader GetState()
    {
      return this.reader;
    }

    public PacketWriter GetWriter()
    {
      return this.writer;
    }

    public ushort SendSequence
    {
      get
      {
        return this.sendSequence;
      }
      set
      {
        this.sendSequence = value;
      }
    }

    public ushort ReceiveSequence2
    {
      get
      {
        return this.receiveSequence;
      }
      set
      {
        this.receiveSequence = value;
      }
    }

    public bool IsDirty
    {
      get
      {
        return this.isDirty;
      }
      set
      {
        this.isDirty = value;
      }
    }

    public bool IsFirstPacket2
    {
      get
      {
        return this.isFirstPacket;
      }
      set
      {
        this.isFirstPacket = value;
      }
    }

    /// <summary>
    /// Set only at the end of Authenticate; it is true when an encryption cipher or a hasher has
    /// been installed.
    /// </summary>
    public bool HasSigning2
    {
      get
      {
        return this.hasSigning;
      }
    }

    public byte[] AuthData2
    {
      get
      {
        return this.authData;
      }
    }

    public byte[] SecretKey
    {
      get
      {
        return this.secretKey;
      }
      set
      {
        this.secretKey = value;
      }
    }

    public byte[] Nonce2
    {
      get
      {
        return this.nonce;
      }
    }

    public HashAlgorithm Hasher
    {
      get
      {
        return this.hasher;
      }
      set
      {
        this.hasher = value;
      }
    }

    public SessionCipher ChecksumCipher
    {
      get
      {
        return this.checksumCipher;
      }
      set
      {
        this.checksumCipher = value;
      }
    }

    public SessionCipher EncryptionCipher
    {
      get
      {
        return this.encryptionCipher;
      }
      set
      {
        this.encryptionCipher = value;
      }
    }

    public AuthenticationService AuthLayer
    {
      get
      {
        return this.layers[1] as AuthenticationService;
      }
    }

    public EncryptionService EncryptionServiceLayer
    {
      get
      {
        return this.layers[2] as EncryptionService;
      }
    }

    public DataIntegrityService IntegrityLayer
    {
      get
      {
        return this.layers[3] as DataIntegrityService;
      }
    }

    public SupervisorService SupervisorLayer
    {
      get
      {
        return this.layers[4] as SupervisorService;
      }
    }

    /// <summary>
    /// Fills layers in a fixed order and ORs each service's BeginSession result into layerFlags,
    /// which starts at 1.
    /// </summary>
    protected void InitializeLayers()
    {
      this.layers.Add((ProtocolBase) null);
      this.layerFlags = 1;
      AuthenticationService authLayer = new AuthenticationService(this);
      this.layerFlags |= authLayer.BeginSession();
      this.layers.Add((ProtocolBase) authLayer);
      EncryptionService encryptionServiceLayer = new EncryptionService(this);
      this.layerFlags |= encryptionServiceLayer.BeginSession();
      this.layers.Add((ProtocolBase) encryptionServiceLayer);
      DataIntegrityService integrityLayer = new DataIntegrityService(this);
      this.layerFlags |= integrityLayer.BeginSession();
      this.layers.Add((ProtocolBase) integrityLayer);
      SupervisorService supervisorLayer = new SupervisorService(this);
      this.layerFlags |= supervisorLayer.BeginSession();
      this.layers.Add((ProtocolBase) supervisorLayer);
      // Goes on only when both bit 16 and bit 8 are set, and then clears bit 16 (-17 is every bit
      // but 16), so flags 1|8|16 = 25 become 9.
      if ((this.layerFlags & 16) <= 0 || (this.layerFlags & 8) <= 0)
        return;
      this.layerFlags &= -17;
    }

    protected void OnLayerConnected(AuthenticationService layer, string name, string value)
    {
    }

    public void Authenticate()
    {
      // The announced length is the 13-byte header written by WriteHeader (4+2+4+2+1) plus each
      // service's own length; service lengths 20, 30, 25 and 15 give 103.
      int bodyLength = 0;
      for (int index = 1; index <= 4; ++index)
        bodyLength += this.layers[index].GetPacketLength();
      ushort length = (ushort) (13 + bodyLength);
      this.WriteHeader(length, (ushort) 4, (byte) 0);
      // The supervisor service is written first and the others follow in index order; this is the
      // body layout the server receives.
      this.layers[4].Execute();
      this.layers[1].Execute();
      this.layers[2].Execute();
      this.layers[3].Execute();
      this.session.CommandContext.SendPacket();
      // Element 2 of the reply header is the number of service entries that follow.
      uint[] header = this.ReadHandshakeBytes();
      for (int index = 0; (long) index < (long) header[2]; ++index)
      {
        // Each entry has three numbers: the service index, a code passed to that service's
        // HandleError, and an error number where 0 means no error.
        uint[] serviceInfo = ProtocolBase.ReadSessionInfo(this.reader);
        // Six error numbers become an OracleException with the matching localized message. Any
        // other nonzero number goes to OracleHelper.ThrowNetworkError, and only a zero lets the
        // indexed service handle its code.
        switch (serviceInfo[2])
        {
          case 12648:
            throw new OracleException(12648, ErrorMessages.GetString("ORA12648"));
          case 12649:
            throw new OracleException(12649, ErrorMessages.GetString("ORA12649"));
          case 12650:
            throw new OracleException(12650, ErrorMessages.GetString("ORA12650"));
          case 12651:
            throw new OracleException(12651, ErrorMessages.GetString("ORA12651"));
          case 12657:
            throw new OracleException(12657, ErrorMessages.GetString("ORA12657"));
          case 12660:
            throw new OracleException(12660, ErrorMessages.GetString("ORA12660"));
          default:
            if (serviceInfo[2] != 0U)
              OracleHelper.ThrowNetworkError((int) serviceInfo[2]);
            this.layers[(int) serviceInfo[0]].HandleError((int) serviceInfo[1]);
            continue;
        }
      }
      for (int index = 1; index <= 4; ++index)
        this.layers[index].Reset();
      AuthenticationService authLayer = (AuthenticationService) this.layers[1];
      bool isKerberos = false;
      bool isNts = false;
      if (authLayer.HasChosenAdapter())
      {
        if (authLayer.ChosenAdapterName() == "KERBEROS5")
          isKerberos = true;
        else if (authLayer.ChosenAdapterName() == "NTS")
          isNts = true;
      }
      // The second packet's body is counted part by part: 12 bytes plus the data for
      // authentication data, a fixed 37 for Kerberos, or 130 for NTS. With 20 bytes of data and
      // Kerberos chosen, the body is 32 + 37 = 69 bytes in 2 parts, and the header announces 82.
      ushort extraLength = 0;
      ushort serviceCount = 0;
      if (this.authData != null && this.authData.Length != 0)
      {
        extraLength += (ushort) (12 + this.authData.Length);
        ++serviceCount;
      }
      if (isKerberos)
      {
        extraLength += (ushort) 37;
        ++serviceCount;
      }
      else if (isNts)
      {
        extraLength += (ushort) 130;
        ++serviceCount;
      }
      // Nothing is sent when there is neither authentication data nor a Kerberos or NTS adapter.
      if ((int) extraLength > 0)
      {
        ushort packetLength = (ushort) ((uint) extraLength + 13U);
        this.WriteHeader(packetLength, serviceCount, (byte) 0);
        if (this.authData != null && this.authData.Length != 0)
        {
          // The authentication-data part begins with a trailer written by the integrity service at
          // index 3, followed by the raw bytes written by the authentication service.
          this.layers[3].WriteTrailer(1);
          authLayer.WriteBytes(this.authData);
        }
        if (isKerberos)
        {
          authLayer.WriteTrailer(4);
          authLayer.WriteProtocolVersion();
          authLayer.WriteUInt32(9U);
          authLayer.WriteUInt32(2U);
          authLayer.WriteByte((byte) 1);
        }
        else if (isNts)
        {
          // NTS runs a Negotiate exchange over a stream that wraps the session, with the
          // leave-open flag set. It uses the current user's default network credentials, an empty
          // target name, no message protection and identification-level impersonation.
          NegotiateStream negotiateStream = new NegotiateStream((Stream) new SessionDataStream(this.session), true);
          negotiateStream.AuthenticateAsClient(CredentialCache.DefaultNetworkCredentials, "", ProtectionLevel.None, TokenImpersonationLevel.Identification);
        }
        this.session.CommandContext.SendPacket();
      }
      this.hasSigning = this.encryptionCipher != null || this.hasher != null;
      // The usable SDU starts from the default and shrinks when signing is on. One byte is
      // reserved for the dirty flag PacketStream appends, and then the hasher's HashSize is
      // subtracted; HashAlgorithm reports that value in bits.
      this.session.CurrentSduSize = this.session.DefaultSduSize;
      if (this.encryptionCipher != null || this.hasher != null)
        --this.session.CurrentSduSize;
      if (this.hasher != null)
        this.session.CurrentSduSize -= this.hasher.HashSize;
      // With encryption and no hasher, 8192 becomes 8191, then 8180, is rounded down to 8176, and
      // ends at 8186. This leaves 8176 payload bytes after PacketStream's 10-byte header, a whole
      // number of 16-byte blocks.
      if (this.encryptionCipher != null)
      {
        this.session.CurrentSduSize -= 11;
        this.session.CurrentSduSize &= -16;
        this.session.CurrentSduSize += 10;
      }
    }

    public void SetAuthData(byte[] value)
    {
      this.authData = value;
    }

    public void SetSecretKey(byte[] value)
    {
      this.secretKey = value;
    }

    public void SetNonce(byte[] value)
    {
      this.nonce = value;
    }

    /// <summary>
    /// XORs the argument into the nonce array in place, over the shorter of the two lengths, so a
    /// holder of the array returned by GetNonce sees the change. For example, nonce {0x0F, 0xF0}
    /// with value {0xFF} becomes {0xF0, 0xF0}. Nothing changes when either array is null or empty.
    /// </summary>
    public void ApplyNonceXor(byte[] value)
    {
      if (value == null || value.Length == 0 || this.nonce == null || this.nonce.Length == 0)
        return;
      int length;
      if (value.Length < this.nonce.Length)
        length = value.Length;
      else
        length = this.nonce.Length;
      for (int index = 0; index < length; ++index)
        this.nonce[index] = (byte) ((uint) this.nonce[index] ^ (uint) value[index]);
      if (this.encryptionCipher != null)
      {
        this.encryptionCipher.ResetIv(this.nonce);
        this.isDirty = true;
      }
      // The checksum cipher is re-seeded whenever a hasher exists, so ChecksumCipher must be set
      // whenever Hasher is.
      if (this.hasher == null)
        return;
      this.checksumCipher.ResetIv(this.nonce);
      this.isDirty = true;
    }

    public byte[] GetSecretKey()
    {
      return this.secretKey;
    }

    public byte[] GetNonce()
    {
      return this.nonce;
    }

    /// <summary>
    /// Writes the 13-byte header: a fixed 32-bit marker, the total packet length including these 13
    /// bytes, the protocol version, the number of service entries, and an error-flag byte.
    /// </summary>
    public void WriteHeader(ushort length, ushort serviceCount, byte errorFlags)
    {
      this.writer.WriteUInt32(3735928559U);
      this.writer.WriteUInt16(length);
      this.writer.WriteUInt32(ProtocolBase.GetProtocolVersion());
      this.writer.WriteUInt16(serviceCount);
      this.writer.WriteByte(errorFlags);
    }

    /// <summary>
    /// Reads the same layout back. A different marker goes to OracleHelper.ThrowNetworkError(2514),
    /// and the result holds length, version, service count and error flags in that order.
    /// </summary>
    public uint[] ReadHandshakeBytes()
    {
      if (this.reader.ReadUInt32() != 3735928559U)
        OracleHelper.ThrowNetworkError(2514);
      uint length = this.reader.ReadUInt16();
      uint version = this.reader.ReadUInt32();
      uint serviceCount = this.reader.ReadUInt16();
      uint errorFlags = this.reader.ReadByte();
      return new uint[4]{length, version, serviceCount, errorFlags};
    }

    /// <summary>
    /// Returns 0 without touching the buffer; WritePayload does the same.
    /// </summary>
    public int ReadPayload(byte[] buffer, int count)
    {
      return 0;
    }

    public int WritePayload(byte[] buffer, int count)
    {
      return 0;
    }

    /// <summary>
    /// PacketStream.ReadBytes calls CloseLayers through the session's SessionInfo after a marker
    /// packet; the hasher and IsDirty are left as they are.
    /// </summary>
    public void CloseLayers()
    {
      if (this.encryptionCipher != null)
        this.encryptionCipher.Clear();
      if (this.checksumCipher == null)
        return;
      this.checksumCipher.Clear();
    }
  }
}
