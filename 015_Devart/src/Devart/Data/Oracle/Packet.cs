using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A TNS packet in the session's buffers. The 8-byte header holds the length (big-endian,
  /// header included), two zero bytes, the packet type, the flags and two zero bytes; the body
  /// follows. Sending writes outBuffer[0, dataLength); reading parses the packet that
  /// OracleNetSession.ReadPacketHeader has put in inBuffer.
  /// </summary>
  internal class Packet
  {
    protected const int HeaderSize = 8;
    protected OracleNetSession session;
    protected byte[] inBuffer;
    protected byte[] outBuffer;
    protected int offset;
    protected int dataLength;
    protected byte packetType;
    protected byte flags;

    public Packet(OracleNetSession session)
    {
      this.session = session;
      inBuffer = session.ReceiveBuffer;
      outBuffer = session.SendBuffer;
      dataLength = HeaderSize;
    }

    protected void PutUInt16(int position, int value)
    {
      outBuffer[position] = (byte)(value >> 8);
      outBuffer[position + 1] = (byte)value;
    }

    protected int GetUInt16(int position)
    {
      return inBuffer[position] << 8 | inBuffer[position + 1];
    }

    public virtual void SendPacket()
    {
      PutUInt16(0, dataLength);
      outBuffer[2] = 0;
      outBuffer[3] = 0;
      outBuffer[4] = packetType;
      outBuffer[5] = flags;
      outBuffer[6] = 0;
      outBuffer[7] = 0;
      session.SendBytes(outBuffer, dataLength);
    }

    public virtual void ReadHeader()
    {
      packetType = inBuffer[4];
      flags = inBuffer[5];
      offset = HeaderSize;
    }

    public virtual void Reset()
    {
      offset = 0;
      session.PendingBytes = 0;
      dataLength = HeaderSize;
    }

    /// <summary>The text of the body bytes at position, count long.</summary>
    protected string GetText(int position, int count)
    {
      if (count <= 0 || position + count > session.PendingBytes)
        return string.Empty;
      return Encoding.ASCII.GetString(inBuffer, position, count);
    }
  }

  /// <summary>
  /// The CONNECT packet (type 1): protocol versions, service options, SDU and TDU, then the connect
  /// descriptor text at offset 34.
  /// </summary>
  internal class ConnectPacket : Packet
  {
    private const int DataOffset = 34;
    private readonly byte[] descriptor;

    public ConnectPacket(OracleNetSession session, bool keepAlive, string host, int port, string sid, string serviceName, string server, string certificateName)
      : this(session, keepAlive, BuildDescriptor(keepAlive, host, port, sid, serviceName, server))
    {
    }

    public ConnectPacket(OracleNetSession session, bool keepAlive, string descriptorText)
      : base(session)
    {
      packetType = 1;
      descriptor = Encoding.ASCII.GetBytes(descriptorText);
    }

    private static string BuildDescriptor(bool keepAlive, string host, int port, string sid, string serviceName, string server)
    {
      StringBuilder text = new StringBuilder("(DESCRIPTION=");
      if (keepAlive)
        text.Append("(ENABLE=BROKEN)");
      text.Append("(CONNECT_DATA=");
      if (!string.IsNullOrEmpty(serviceName))
        text.Append("(SERVICE_NAME=").Append(serviceName).Append(')');
      else
        text.Append("(SID=").Append(sid).Append(')');
      if (!string.IsNullOrEmpty(server))
        text.Append("(SERVER=").Append(server).Append(')');
      Process process = Process.GetCurrentProcess();
      text.Append("(CID=(PROGRAM=").Append(process.ProcessName).Append(")(HOST=").Append(Environment.MachineName)
        .Append(")(USER=").Append(Environment.UserName).Append(")))");
      text.Append("(ADDRESS=(PROTOCOL=TCP)(HOST=").Append(host).Append(")(PORT=")
        .Append(port.ToString(CultureInfo.InvariantCulture)).Append(")))");
      return text.ToString();
    }

    public override void SendPacket()
    {
      PutUInt16(8, 314);                    // version
      PutUInt16(10, 300);                   // lowest version accepted
      PutUInt16(12, 0);                     // service options
      PutUInt16(14, session.DefaultSduSize);
      PutUInt16(16, session.MaxSduSize);
      PutUInt16(18, 0x4F98);                // protocol characteristics
      PutUInt16(20, 0);                     // line turnaround
      PutUInt16(22, 1);                     // byte order marker
      PutUInt16(24, descriptor.Length);
      PutUInt16(26, DataOffset);
      Array.Clear(outBuffer, 28, DataOffset - 28);
      Buffer.BlockCopy(descriptor, 0, outBuffer, DataOffset, descriptor.Length);
      dataLength = DataOffset + descriptor.Length;
      base.SendPacket();
    }
  }

  /// <summary>The ACCEPT packet (type 2): the version, options and unit sizes the listener chose.</summary>
  internal class AcceptPacket : Packet
  {
    public ushort Sdu;
    public ushort Options;
    public int TransportDataUnit;
    public int MaxDataUnit;
    public byte ConnectFlags1;
    public byte ConnectFlags2;

    public AcceptPacket(OracleNetSession session) : base(session)
    {
    }

    public override void ReadHeader()
    {
      base.ReadHeader();
      Sdu = (ushort)GetUInt16(8);
      Options = (ushort)GetUInt16(10);
      TransportDataUnit = GetUInt16(12);
      MaxDataUnit = GetUInt16(14);
      ConnectFlags1 = inBuffer[22];
      ConnectFlags2 = inBuffer[23];
    }
  }

  /// <summary>The REFUSE packet (type 4): reading it throws the listener's (ERR=n) error.</summary>
  internal class RefusePacket : Packet
  {
    public RefusePacket(OracleNetSession session) : base(session)
    {
    }

    public override void ReadHeader()
    {
      base.ReadHeader();
      string text = GetText(12, GetUInt16(10));
      Match match = Regex.Match(text, @"\(\s*ERR\s*=\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
      int code = match.Success ? int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : 12564;
      string key = "ORA" + code.ToString("00000", CultureInfo.InvariantCulture);
      string message = ErrorMessages.GetString(key);
      throw new OracleException(code, message == key ? "ORA-" + code.ToString("00000", CultureInfo.InvariantCulture) + ": TNS:connection refused" : message);
    }
  }

  /// <summary>
  /// The REDIRECT packet (type 5): the address to connect to instead, and the connect descriptor
  /// to send there when the listener gives one after a zero byte.
  /// </summary>
  internal class RedirectResponse : Packet
  {
    public string Host;
    public int Port;
    public string Sid;
    public string ServiceName;
    public string ConnectTail;

    public RedirectResponse(OracleNetSession session) : base(session)
    {
    }

    private static string Value(string text, string key)
    {
      Match match = Regex.Match(text, @"\(\s*" + key + @"\s*=\s*([^)]*?)\s*\)", RegexOptions.IgnoreCase);
      return match.Success ? match.Groups[1].Value : null;
    }

    public void ReadRedirectInfo()
    {
      ReadHeader();
      string text = GetText(10, GetUInt16(8));
      int zero = text.IndexOf('\0');
      string address = zero >= 0 ? text.Substring(0, zero) : text;
      ConnectTail = zero >= 0 ? text.Substring(zero + 1).TrimEnd('\0') : null;
      Host = Value(address, "HOST");
      string port = Value(address, "PORT");
      Port = port != null ? int.Parse(port, CultureInfo.InvariantCulture) : 1521;
      if (!string.IsNullOrEmpty(ConnectTail))
      {
        Sid = Value(ConnectTail, "SID");
        ServiceName = Value(ConnectTail, "SERVICE_NAME");
      }
    }
  }

  /// <summary>A MARKER packet (type 12): kind 1 asks the server to break the call, kind 2 resets.</summary>
  internal class MarkerPacket : Packet
  {
    private readonly byte kind;

    public MarkerPacket(byte kind, OracleNetSession session) : base(session)
    {
      packetType = 12;
      this.kind = kind;
    }

    public override void SendPacket()
    {
      outBuffer[8] = 1;
      outBuffer[9] = 0;
      outBuffer[10] = kind;
      dataLength = 11;
      base.SendPacket();
    }

    /// <summary>Drops what the server sends until its reset marker arrives.</summary>
    public void AwaitReset()
    {
      byte type;
      do
      {
        session.ReadPacketHeader(out type);
      }
      while (type != 12 || inBuffer[10] != 2);
      session.PendingBytes = 0;
    }
  }

  /// <summary>The data packet (type 6) with the end-of-file data flag that ends the session.</summary>
  internal class ResetPacket : Packet
  {
    public ResetPacket(OracleNetSession session) : base(session)
    {
      packetType = 6;
    }

    public override void SendPacket()
    {
      PutUInt16(8, 0x0040);
      dataLength = 10;
      base.SendPacket();
    }
  }
}
