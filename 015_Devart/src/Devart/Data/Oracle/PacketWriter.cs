/*
 * Encodes values onto a PacketStream using the same per-session typeFlags rules that PacketReader
 * decodes. Index 1 governs 16-bit and index 2 governs 32-bit integers; bit 1 selects the
 * compressed length-prefixed form, and bit 2 selects least-significant-byte-first order. Byte
 * arrays go through WriteSegment, whose framing ReadChunkedBytes, ReadInto and ReadChunk read
 * back. Strings are encoded with the session's ClientNEncoding. Several methods write nothing at
 * all for null or empty input, so callers decide how an absent value appears on the wire.
 */
using System;
using System.Text;
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal class PacketWriter
  {
    private PacketStream stream;
    private OracleNetSession session;
    private byte[] numberBuffer;
    private byte[] typeFlags;

    public PacketWriter(OracleNetSession session, PacketStream stream)
    {
      this.stream = stream;
      this.session = session;
      // Five bytes cover a fixed four-byte integer, and also the compressed form's count byte plus
      // four value bytes.
      this.numberBuffer = new byte[5];
      this.typeFlags = session.GetPacketHeader();
    }

    public void SetTypeFlags(byte[] flags)
    {
      this.typeFlags[0] = flags[0];
      this.typeFlags[1] = flags[1];
      this.typeFlags[2] = flags[2];
      this.typeFlags[3] = flags[3];
    }

    public void WriteZeros(int count)
    {
      for (int index = 0; index < count; ++index)
        this.WriteByte((byte) 0);
    }

    public void WriteByte(byte value)
    {
      this.stream.WriteByte(value);
    }

    public void WriteSByte(sbyte value)
    {
      this.WriteByte((byte) value);
    }

    public void WriteUInt16(ushort value)
    {
      this.WriteInt16((short) value);
    }

    public void WriteInt16(short value)
    {
      // Without bit 1, the two bytes go out least significant first when bit 2 is set, otherwise
      // most significant first: 0x1234 becomes 34 12 or 12 34.
      byte flags = this.typeFlags[1];
      if (((int) flags & 1) != 0)
      {
        this.WriteCompressedInt((int) value, (byte) 1);
      }
      else
      {
        if (((int) flags & 2) != 0)
        {
          this.numberBuffer[0] = (byte) ((uint) value & (uint) byte.MaxValue);
          this.numberBuffer[1] = (byte) ((int) value >> 8 & (int) byte.MaxValue);
        }
        else
        {
          this.numberBuffer[1] = (byte) ((uint) value & (uint) byte.MaxValue);
          this.numberBuffer[0] = (byte) ((int) value >> 8 & (int) byte.MaxValue);
        }
        this.stream.WriteBytes(this.numberBuffer, 0, 2);
      }
    }

    public void WriteUInt32(uint value)
    {
      this.WriteInt32((int) value);
    }

    public void WriteInt32(int value)
    {
      // Works like WriteInt16 but with four bytes: 0x01020304 becomes 04 03 02 01 with bit 2 and
      // 01 02 03 04 without it.
      byte flags = this.typeFlags[2];
      if (((int) flags & 1) != 0)
      {
        this.WriteCompressedInt(value, (byte) 2);
      }
      else
      {
        if (((int) flags & 2) != 0)
        {
          this.numberBuffer[0] = (byte) ((uint) value & (uint) byte.MaxValue);
          this.numberBuffer[1] = (byte) (value >> 8 & (int) byte.MaxValue);
          this.numberBuffer[2] = (byte) (value >> 16 & (int) byte.MaxValue);
          this.numberBuffer[3] = (byte) (value >> 24 & (int) byte.MaxValue);
        }
        else
        {
          this.numberBuffer[3] = (byte) ((uint) value & (uint) byte.MaxValue);
          this.numberBuffer[2] = (byte) (value >> 8 & (int) byte.MaxValue);
          this.numberBuffer[1] = (byte) (value >> 16 & (int) byte.MaxValue);
          this.numberBuffer[0] = (byte) (value >> 24 & (int) byte.MaxValue);
        }
        this.stream.WriteBytes(this.numberBuffer, 0, 4);
      }
    }

    /// <summary>
    /// Writes the value as a byte count followed by its big-endian significant bytes, e.g. 0x1234
    /// becomes 02 12 34 and zero becomes a single 00. The value is shifted as unsigned, so a
    /// negative value is written as its four two's-complement bytes.
    /// </summary>
    private void WriteCompressedInt(int value, byte kind)
    {
      int position = 4;
      while (value != 0)
      {
        this.numberBuffer[position] = (byte) ((uint) value & (uint) byte.MaxValue);
        value = (int) ((uint) value >> 8);
        --position;
      }
      this.numberBuffer[position] = (byte) (4 - position);
      this.stream.WriteBytes(this.numberBuffer, position, 5 - position);
    }

    public void WriteBoolean(bool value)
    {
      byte flag;
      if (value)
        flag = (byte) 1;
      else
        flag = (byte) 0;
      this.WriteByte(flag);
    }

    public void WriteBytes(byte[] value)
    {
      if (value == null || value.Length == 0)
        return;
      this.WriteSegment(value, 0, value.Length);
    }

    public void WriteRawString(string value)
    {
      if (value == null || value.Length <= 0)
        return;
      byte[] bytes = this.session.ClientNEncoding.GetBytes(value);
      this.WriteBytes(bytes);
    }

    /// <summary>
    /// value must not be null. The length goes out through WriteUInt32, so its form follows
    /// typeFlags[2], and a zero length writes only that count.
    /// </summary>
    public void WriteLengthPrefixedBytes(byte[] value)
    {
      int length = value.Length;
      this.WriteUInt32((uint) length);
      if (length <= 0)
        return;
      this.WriteSegment(value, 0, length);
    }

    /// <summary>
    /// A null or empty string writes nothing, not even a zero count.
    /// </summary>
    public void WriteString(string value)
    {
      if (value == null || value.Length <= 0)
        return;
      byte[] bytes = this.session.ClientNEncoding.GetBytes(value);
      this.WriteLengthPrefixedBytes(bytes);
    }

    /// <summary>
    /// A value over 252 bytes becomes a 254 marker, then chunks of at most 255 bytes each led by
    /// its length, then a zero terminator. For example, 600 bytes go out as FE, FF plus 255 bytes,
    /// FF plus 255 bytes, 5A plus 90 bytes, then 00. Shorter values carry a length byte only when
    /// session.ServerVersion is 2, matching ReadByteArray.
    /// </summary>
    public void WriteSegment(byte[] buffer, int offset, int count)
    {
      if (count > 252)
      {
        this.WriteByte((byte) 254);
        do
        {
          int chunkLength;
          if (count > (int) byte.MaxValue)
            chunkLength = (int) byte.MaxValue;
          else
            chunkLength = count;
          this.WriteByte((byte) chunkLength);
          this.stream.WriteBytes(buffer, offset, chunkLength);
          offset += chunkLength;
          count -= chunkLength;
        }
        while (count != 0);
        this.WriteByte((byte) 0);
      }
      else
      {
        if ((int) this.session.ServerVersion == 2)
          this.WriteByte((byte) count);
        this.stream.WriteBytes(buffer, offset, count);
      }
    }

    public void WriteRawBytes(byte[] value)
    {
      if (value == null)
        return;
      this.stream.WriteBytes(value, 0, value.Length);
    }

    /// <summary>
    /// Copies the signed bytes bit for bit into a byte array and writes them with no length or
    /// framing; null or empty input writes nothing.
    /// </summary>
    public void WriteSBytes(sbyte[] value)
    {
      int length;
      if (value == null)
        length = 0;
      else
        length = value.Length;
      if (length <= 0)
        return;
      byte[] destinationArray = new byte[length];
      Buffer.BlockCopy((Array) value, 0, (Array) destinationArray, 0, length);
      this.stream.WriteBytes(destinationArray, 0, length);
    }

    public void WriteUInt32Array(uint[] values)
    {
      for (int index = 0; values != null && index < values.Length; ++index)
        this.WriteInt32((int) values[index]);
    }

    /// <summary>
    /// A null or empty value becomes one zero byte; otherwise the length, written through
    /// WriteInt32, precedes the framed bytes.
    /// </summary>
    public void WriteSizedBytes(byte[] value)
    {
      int length;
      if (value == null)
        length = 0;
      else
        length = value.Length;
      if (length > 0)
      {
        this.WriteInt32(length);
        this.WriteSegment(value, 0, length);
      }
      else
        this.WriteByte((byte) 0);
    }

    public void WriteTrue()
    {
      this.WriteByte((byte) 1);
    }

    public void WriteFalse()
    {
      this.WriteByte((byte) 0);
    }

    /// <summary>
    /// Fills buffer with value most significant byte first, one byte per element, and returns how
    /// many bytes were kept. With bit 1 of typeFlags[kind], leading zero bytes are dropped and the
    /// count is written as a prefix byte; with bit 2, the kept bytes are reversed in place. Only
    /// the count byte is written here, so the caller must write the first count bytes of buffer.
    /// Example: a 4-byte buffer, value 0x0102 and bit 1 only write 02 and leave 01 02 at the start
    /// of buffer.
    /// </summary>
    public byte WriteIntegerWithFlags(int value, ref byte[] buffer, byte kind)
    {
      byte flags = this.typeFlags[(int) kind];
      bool leadingZeros = true;
      byte count = 0;
      for (int index = buffer.Length - 1; index >= 0; --index)
      {
        buffer[(int) count] = (byte) (value >> 8 * index);
        if (((int) flags & 1) > 0)
        {
          if (!leadingZeros || (int) buffer[(int) count] != 0)
          {
            leadingZeros = false;
            ++count;
          }
        }
        else
          ++count;
      }
      if (((int) flags & 1) > 0)
        this.WriteByte(count);
      if (((int) flags & 2) > 0)
        this.ReverseBytes(buffer, count);
      return count;
    }

    private void ReverseBytes(byte[] buffer, byte count)
    {
      for (int index = 0; index < (int) count / 2; ++index)
      {
        byte temp = buffer[index];
        buffer[index] = buffer[(int) count - 1 - index];
        buffer[(int) count - 1 - index] = temp;
      }
    }

    internal void WritePadding(int count)
    {
      for (int index = 0; index < count; ++index)
        this.WriteByte((byte) 0);
    }

    internal void WriteByteRepeated(byte value, int count)
    {
      this.stream.PatchByte(value, count);
    }
  }
}
