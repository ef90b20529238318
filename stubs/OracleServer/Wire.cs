// Stand-in for the Oracle server (part of stubs/OracleServer): the TNS packet framing and the
// TTC value encodings, written as the server-side mirror of 015's PacketStream, PacketReader and
// PacketWriter (Devart.Data.Oracle).
using System;
using System.IO;
using System.Text;

namespace OracleServer
{
  /// <summary>TNS packet types the client's OracleNetSession reads and writes.</summary>
  internal static class Tns
  {
    public const byte Connect = 1, Accept = 2, Refuse = 4, Redirect = 5, Data = 6, Resend = 11, Marker = 12;
    public const int Sdu = 8192;
  }

  /// <summary>
  /// Reads the client's messages: bytes come from the payload of TNS data packets (after the
  /// 8-byte header and the 2 data-flag bytes). Numbers follow the client's type flags: before the
  /// data-type exchange ends, 16-bit values are 2 bytes little-endian; afterwards all 16/32-bit
  /// values are compressed (a length byte, high bit for negative, then big-endian bytes).
  /// </summary>
  internal sealed class WireReader
  {
    private readonly Stream stream;
    private byte[] packet = new byte[0];
    private int offset, length;
    public bool Compressed16;
    public byte LastPacketType;
    public int LastDataFlags;

    public WireReader(Stream stream) { this.stream = stream; }

    /// <summary>Reads one whole TNS packet (header included) and returns its type.</summary>
    public byte ReadPacket()
    {
      byte[] header = ReadExact(8);
      int len = header[0] << 8 | header[1];
      if (len < 8) throw new IOException("bad packet length");
      byte[] body = ReadExact(len - 8);
      packet = new byte[len];
      Buffer.BlockCopy(header, 0, packet, 0, 8);
      Buffer.BlockCopy(body, 0, packet, 8, body.Length);
      LastPacketType = header[4];
      offset = LastPacketType == Tns.Data ? 10 : 8;
      length = len;
      LastDataFlags = LastPacketType == Tns.Data && len >= 10 ? packet[8] << 8 | packet[9] : 0;
      return LastPacketType;
    }

    public byte[] Packet { get { return packet; } }

    private byte[] ReadExact(int count)
    {
      byte[] buffer = new byte[count];
      int total = 0;
      while (total < count)
      {
        int read = stream.Read(buffer, total, count - total);
        if (read <= 0) throw new EndOfStreamException();
        total += read;
      }
      return buffer;
    }

    /// <summary>True when the current data packet has unread bytes.</summary>
    public bool HasData { get { return offset < length; } }

    /// <summary>Waits for the next data packet, skipping markers (a break from the client).</summary>
    public void NextData()
    {
      while (true)
      {
        byte type = ReadPacket();
        if (type == Tns.Data)
        {
          if ((LastDataFlags & 0x40) != 0) throw new EndOfStreamException(); // end of session
          if (HasData) return;
          continue;
        }
        if (type == Tns.Marker) continue;
        throw new IOException("unexpected packet type " + type);
      }
    }

    public byte Byte()
    {
      if (!HasData) NextData();
      return packet[offset++];
    }

    public byte Peek()
    {
      if (!HasData) NextData();
      return packet[offset];
    }

    public byte[] Bytes(int count)
    {
      byte[] result = new byte[count];
      for (int i = 0; i < count; i++) result[i] = Byte();
      return result;
    }

    /// <summary>A compressed (or, before negotiation, fixed little-endian) 16-bit value.</summary>
    public int UB2()
    {
      if (!Compressed16) return Byte() | Byte() << 8;
      return Compressed();
    }

    public int UB4() { return Compressed(); }

    private int Compressed()
    {
      int count = Byte();
      bool negative = (count & 0x80) != 0;
      count &= 0x7f;
      int value = 0;
      for (int i = 0; i < count; i++) value = value << 8 | Byte();
      return negative ? -value : value;
    }

    /// <summary>The client's WriteSegment: a length byte (or 254, chunks and a closing 0).</summary>
    public byte[] Segment()
    {
      int len = Byte();
      if (len == 0 || len == 255) return null;
      if (len != 254) return Bytes(len);
      MemoryStream ms = new MemoryStream();
      for (int chunk = Byte(); chunk > 0; chunk = Byte())
        ms.Write(Bytes(chunk), 0, chunk);
      return ms.ToArray();
    }

    /// <summary>The client's WriteLengthPrefixedBytes / WriteString: a 32-bit length, then a segment.</summary>
    public byte[] LengthBytes()
    {
      return UB4() == 0 ? null : Segment();
    }

    public string LengthString()
    {
      byte[] b = LengthBytes();
      return b == null ? null : Encoding.UTF8.GetString(b);
    }

    /// <summary>The client's WriteSizedBytes: 0 for none, else a 32-bit length and a segment.</summary>
    public byte[] SizedBytes()
    {
      return UB4() == 0 ? null : Segment();
    }

    /// <summary>Drops what is left of the current packet.</summary>
    public void SkipRest() { offset = length; }
  }

  /// <summary>
  /// Builds the server's reply and sends it in TNS data packets of at most the SDU size.
  /// </summary>
  internal sealed class WireWriter
  {
    private readonly Stream stream;
    private readonly MemoryStream body = new MemoryStream();
    public bool Compressed16;

    public WireWriter(Stream stream) { this.stream = stream; }

    public void Byte(int value) { body.WriteByte((byte) value); }

    public void Raw(byte[] value) { if (value != null) body.Write(value, 0, value.Length); }

    public void UB2(int value)
    {
      if (!Compressed16) { Byte(value & 0xff); Byte(value >> 8 & 0xff); }
      else Compressed(value);
    }

    public void UB4(long value) { Compressed(value); }

    /// <summary>What the client's PacketReader.ReadNumber reads for kinds 1 and 2.</summary>
    public void Compressed(long value)
    {
      bool negative = value < 0;
      ulong v = (ulong) (negative ? -value : value);
      byte[] tmp = new byte[8];
      int n = 0;
      while (v != 0) { tmp[n++] = (byte) v; v >>= 8; }
      Byte(n | (negative ? 0x80 : 0));
      for (int i = n - 1; i >= 0; i--) Byte(tmp[i]);
    }

    /// <summary>A value as the client's ReadChunkedBytes reads it; null and empty go out as 0.</summary>
    public void Clr(byte[] value)
    {
      if (value == null || value.Length == 0) { Byte(0); return; }
      if (value.Length <= 252) { Byte(value.Length); Raw(value); return; }
      Byte(254);
      for (int pos = 0; pos < value.Length; pos += 252)
      {
        int chunk = Math.Min(252, value.Length - pos);
        Byte(chunk);
        body.Write(value, pos, chunk);
      }
      Byte(0);
    }

    /// <summary>What ReadBlob / ReadLengthBytes read: a 32-bit length, then the value.</summary>
    public void LengthBytes(byte[] value)
    {
      if (value == null || value.Length == 0) { UB4(0); return; }
      UB4(value.Length);
      Clr(value);
    }

    public void LengthString(string value)
    {
      LengthBytes(value == null ? null : Encoding.UTF8.GetBytes(value));
    }

    public void CString(string value) { Raw(Encoding.ASCII.GetBytes(value)); Byte(0); }

    /// <summary>Sends the reply built so far as one or more data packets.</summary>
    public void Flush()
    {
      byte[] data = body.ToArray();
      body.SetLength(0);
      int max = Tns.Sdu - 10;
      int pos = 0;
      do
      {
        int count = Math.Min(max, data.Length - pos);
        byte[] packet = new byte[count + 10];
        packet[0] = (byte) (packet.Length >> 8);
        packet[1] = (byte) packet.Length;
        packet[4] = Tns.Data;
        Buffer.BlockCopy(data, pos, packet, 10, count);
        stream.Write(packet, 0, packet.Length);
        pos += count;
      }
      while (pos < data.Length);
      stream.Flush();
    }

    /// <summary>Sends a non-data packet with the given body after the 8-byte header.</summary>
    public void SendPacket(byte type, byte[] payload)
    {
      byte[] packet = new byte[8 + payload.Length];
      packet[0] = (byte) (packet.Length >> 8);
      packet[1] = (byte) packet.Length;
      packet[4] = type;
      Buffer.BlockCopy(payload, 0, packet, 8, payload.Length);
      stream.Write(packet, 0, packet.Length);
      stream.Flush();
    }
  }
}
