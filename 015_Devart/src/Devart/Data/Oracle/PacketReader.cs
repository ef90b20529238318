/*
 * Decodes values from a PacketStream according to per-session wire rules. Integer width and byte
 * order come from the typeFlags bytes taken from session.GetPacketHeader(): index 1 governs 16-bit
 * and index 2 governs 32-bit values. In those bytes, bit 1 selects a length-prefixed compressed
 * form with a sign bit, and bit 2 selects least-significant-byte-first order. Byte arrays use the
 * length-byte framing that PacketWriter.WriteSegment produces: 0 is empty, 1 to 252 is that many
 * inline bytes, 254 starts a run of length-prefixed chunks ended by a zero length, and 253 raises
 * an error. Strings are decoded with the session's ClientNEncoding, and empty results come back as
 * null.
 */
using System;
using System.Text;
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal class PacketReader
  {
    private PacketStream stream;
    private OracleNetSession session;
    private byte[] numberBuffer;
    private byte[] typeFlags;

    public PacketReader(OracleNetSession session, PacketStream stream)
    {
      this.session = session;
      this.stream = stream;
      this.numberBuffer = new byte[256];
      this.typeFlags = session.GetPacketHeader();
    }

    /// <summary>
    /// Copies the first four bytes of flags over the current flags, so flags must hold at least
    /// four elements; later 16-bit and 32-bit reads follow the new settings.
    /// </summary>
    public void SetTypeFlags(byte[] flags)
    {
      this.typeFlags[0] = flags[0];
      this.typeFlags[1] = flags[1];
      this.typeFlags[2] = flags[2];
      this.typeFlags[3] = flags[3];
    }

    /// <summary>
    /// Reads and discards count bytes and returns the count the stream reports; ReadInto uses it to
    /// skip the part of a value that does not fit the caller's buffer.
    /// </summary>
    public int ReadRaw(int count)
    {
      byte[] skipped = new byte[count];
      return this.stream.ReadBytes(skipped, 0, count);
    }

    public byte ReadByte()
    {
      return this.stream.ReadByte();
    }

    public sbyte ReadSByte()
    {
      return (sbyte) this.ReadByte();
    }

    public ushort ReadUInt16()
    {
      return (ushort) this.ReadNumber((byte) 1);
    }

    public short ReadInt16()
    {
      return (short) this.ReadNumber((byte) 1);
    }

    public uint ReadUInt32()
    {
      return (uint) this.ReadNumber((byte) 2);
    }

    public int ReadInt32()
    {
      return this.ReadNumber((byte) 2);
    }

    /// <summary>
    /// The length comes from a leading byte only when session.ServerVersion is 2; otherwise the
    /// caller's length is used as is. A zero length returns null without reading.
    /// </summary>
    public byte[] ReadByteArray(int length)
    {
      int nBytes;
      if ((int) this.session.ServerVersion == 2)
        nBytes = (int) this.ReadByte();
      else
        nBytes = length;
      if (nBytes < 0)
        OracleHelper.ThrowUnknownError(1);
      if (nBytes == 0)
        return (byte[]) null;
      byte[] numArray = new byte[nBytes];
      this.stream.ReadBytes(numArray, 0, nBytes);
      return numArray;
    }

    public string ReadString(int length)
    {
      byte[] numArray = this.ReadByteArray(length);
      if (numArray != null && numArray.Length != 0)
      {
        return this.session.ClientNEncoding.GetString(numArray, 0, numArray.Length);
      }
      return (string) null;
    }

    /// <summary>
    /// A zero count means there is no value, and nothing more is read. Any other count only signals
    /// presence; the bytes and their size come from ReadChunkedBytes.
    /// </summary>
    public byte[] ReadLengthBytes()
    {
      if ((int) this.ReadUInt32() != 0)
        return this.ReadChunkedBytes();
      return (byte[]) null;
    }

    public string ReadLengthString()
    {
      byte[] numArray = this.ReadLengthBytes();
      if (numArray != null && numArray.Length != 0)
      {
        return this.session.ClientNEncoding.GetString(numArray, 0, numArray.Length);
      }
      return (string) null;
    }

    /// <summary>
    /// Decodes one framed byte array. It returns null for an empty value, an empty chunk run, or a
    /// first byte of 255.
    /// </summary>
    public byte[] ReadChunkedBytes()
    {
      byte length = this.ReadByte();
      if ((int) length == 0)
        return (byte[]) null;
      if ((int) length < 253)
      {
        byte[] numArray = new byte[(int) length];
        this.stream.ReadBytes(numArray, 0, (int) length);
        return numArray;
      }
      if ((int) length == 253)
        OracleHelper.ThrowUnknownError(1);
      if ((int) length == 254)
      {
        length = this.ReadByte();
        int skipLength;
        // With ProtocolVersion 9 or lower and a first chunk length up to 252, chunk lengths of
        // exactly 254 are skipped without reading data. Otherwise no length is skipped, since a
        // length of 0 ends the loop.
        if (this.session.ProtocolVersion <= 9 && (int) length <= 252)
          skipLength = 254;
        else
          skipLength = 0;
        byte[] chunk = (byte[]) null;
        // Data collects in a 4096-byte block. When a chunk overflows the block, the block is
        // filled and handed to lobBuffer, and the rest of the chunk starts a new block of 65536
        // bytes, or of 1048576 bytes once lobBuffer.l() reaches 16. Example: with 255-byte chunks,
        // the first 16 fill 4080 bytes, and the 17th puts 16 bytes into the first block and 239
        // into the next.
        byte[] numArray1 = new byte[4096];
        int destinationOffset = 0;
        LobBuffer lobBuffer = (LobBuffer) null;
        for (; (int) length > 0; length = this.ReadByte())
        {
          if ((int) length != skipLength)
          {
            if (chunk == null || chunk.Length != (int) length)
              chunk = new byte[(int) length];
            this.stream.ReadBytes(chunk, 0, (int) length);
            if (destinationOffset + (int) length <= numArray1.Length)
            {
              Buffer.BlockCopy((Array) chunk, 0, (Array) numArray1, destinationOffset, (int) length);
              destinationOffset += (int) length;
            }
            else
            {
              int firstPart = numArray1.Length - destinationOffset;
              Buffer.BlockCopy((Array) chunk, 0, (Array) numArray1, destinationOffset, firstPart);
              if (lobBuffer == null)
                lobBuffer = new LobBuffer(numArray1, true);
              else
                lobBuffer.a(numArray1);
              if (lobBuffer.l() < 16)
                numArray1 = new byte[65536];
              else
                numArray1 = new byte[1048576];
              // Chunks are at most 255 bytes, so the leftover part always fits at the start of the
              // fresh block.
              destinationOffset = (int) length - firstPart;
              Buffer.BlockCopy((Array) chunk, firstPart, (Array) numArray1, 0, destinationOffset);
            }
          }
        }
        if (lobBuffer == null)
        {
          if (destinationOffset > 0)
          {
            // The last block is trimmed to the bytes actually used. Without a lobBuffer, this
            // block is the result; otherwise it is passed to lobBuffer, and lobBuffer.f() supplies
            // the result.
            if (destinationOffset != numArray1.Length)
              numArray1 = Devart.Common.ByteUtils.ResizeBytes(numArray1, destinationOffset);
            return numArray1;
          }
          return (byte[]) null;
        }
        if (destinationOffset > 0)
        {
          if (destinationOffset != numArray1.Length)
            numArray1 = Devart.Common.ByteUtils.ResizeBytes(numArray1, destinationOffset);
          lobBuffer.a(numArray1);
        }
        return lobBuffer.f();
      }
      return (byte[]) null;
    }

    /// <summary>
    /// Uses the same framing as ReadChunkedBytes but copies into buffer at offset and stores at
    /// most count bytes. The excess is still read from the stream and dropped, so the next read
    /// starts at the right place. Example: a 15-byte value with count 10 stores 10 bytes, skips 5
    /// and returns 10.
    /// </summary>
    public int ReadInto(byte[] buffer, int offset, int count)
    {
      int length = (int) this.ReadByte();
      if (length == 0)
        return 0;
      if (length < 253)
      {
        if (count < length)
        {
          this.stream.ReadBytes(buffer, offset, count);
          this.ReadRaw(length - count);
          return count;
        }
        this.stream.ReadBytes(buffer, offset, length);
        return length;
      }
      if (length == 253)
      {
        OracleHelper.ThrowUnknownError(1);
        return 0;
      }
      if (length == 254)
      {
        int remaining = count;
        length = (int) this.ReadByte();
        int skipLength;
        if (this.session.ProtocolVersion <= 9 && length <= 252)
          skipLength = 254;
        else
          skipLength = 0;
        for (; length > 0; length = (int) this.ReadByte())
        {
          if (length != skipLength)
          {
            // remaining is the space left in buffer. A chunk larger than that fills what is left
            // and discards the rest; the excess is computed before remaining is reduced. Once the
            // buffer is full, later chunks are skipped whole.
            if (remaining < length)
            {
              int num2 = remaining;
              if (num2 > 0)
              {
                this.stream.ReadBytes(buffer, offset, num2);
                this.ReadRaw(length - remaining);
                remaining -= num2;
                offset += num2;
              }
              else
                this.ReadRaw(length);
            }
            else
            {
              this.stream.ReadBytes(buffer, offset, length);
              remaining -= length;
              offset += length;
            }
          }
        }
        return count - remaining;
      }
      return 0;
    }

    /// <summary>
    /// Reads a framed value in pieces: state and pendingLength carry the position between calls, so
    /// a caller can fetch a long value into a fixed-size buffer. State 0 reads the first length
    /// byte, 1 handles a single inline value, 2 and 3 loop over chunks, and -1 marks completion.
    /// When a piece does not fit in count, its length is saved in pendingLength and the call
    /// returns the bytes already copied. The next call then resumes at that same piece.
    /// </summary>
    public int ReadChunk(byte[] buffer, int offset, int count, ref int state, ref int pendingLength)
    {
      int length = pendingLength;
      while (true)
      {
        // With state -1 no case matches, and the increment below makes it 0, so calling again
        // after completion starts reading a new value.
        switch (state)
        {
          case 0:
            length = (int) this.ReadByte();
            // A length byte of 0 or 255 ends the value with nothing read.
            if (length == 0 || length == (int) byte.MaxValue)
            {
              state = -1;
              return 0;
            }
            break;
          case 1:
            if (length < 253)
            {
              // An inline value longer than count is not read at all. The call returns 0 with
              // state 1, so it can be retried with a larger count.
              if (count < length)
              {
                pendingLength = length;
                state = 1;
                return 0;
              }
              this.stream.ReadBytes(buffer, offset, length);
              state = -1;
              return length;
            }
            if (length == 253)
            {
              OracleHelper.ThrowUnknownError(1);
              state = -1;
              return 0;
            }
            length = (int) this.ReadByte();
            break;
          case 2:
          case 3:
            // A first chunk length above 252 switches to state 3, where chunks of length 254 are
            // copied as data; in state 2 such chunks are skipped.
            if (length > 252)
              state = 3;
            int remaining = count;
            for (; length > 0; length = (int) this.ReadByte())
            {
              if (length != 254 || state == 3)
              {
                if (remaining < length)
                {
                  pendingLength = length;
                  return count - remaining;
                }
                this.stream.ReadBytes(buffer, offset, length);
                remaining -= length;
                offset += length;
              }
            }
            state = -1;
            return count - remaining;
        }
        ++state;
      }
    }

    /// <summary>
    /// Reads a UInt32 presence count and, when it is positive, the framed bytes; otherwise returns
    /// null. ReadOptionalBlob behaves the same way.
    /// </summary>
    public byte[] ReadBlob()
    {
      if ((int) this.ReadUInt32() > 0)
        return this.ReadChunkedBytes();
      return (byte[]) null;
    }

    public byte[] ReadOptionalBlob()
    {
      if ((int) this.ReadUInt32() > 0)
        return this.ReadChunkedBytes();
      return (byte[]) null;
    }

    public byte[] ReadFixedBytes(int count)
    {
      byte[] numArray = new byte[count];
      this.stream.ReadBytes(numArray, 0, count);
      return numArray;
    }

    /// <summary>
    /// Reads single bytes until a zero byte or maxLength bytes, mapping each byte to the char with
    /// the same code. The zero terminator is consumed but not added.
    /// </summary>
    public string ReadCString(int maxLength)
    {
      string str = "";
      for (int index = 0; index < maxLength; ++index)
      {
        byte ch = this.ReadByte();
        if (ch == 0)
          break;
        str += ((char) ch).ToString();
      }
      return str;
    }

    /// <summary>
    /// Decodes an integer of the given kind (1 for 16-bit, 2 for 32-bit) using typeFlags[kind].
    /// With bit 1 set, a length byte precedes the value, and its 0x80 bit marks a negative number;
    /// otherwise the width is fixed at 2 or 4 bytes, and any other kind returns 0 without reading.
    /// Example with bit 1 and no bit 2: bytes 82 01 2C give length 2, negative, 0x012C = 300, so
    /// -300. With bit 2 set, the same value arrives as 82 2C 01.
    /// </summary>
    public int ReadNumber(byte kind)
    {
      int num1 = 0;
      bool flag = false;
      byte nBytes;
      if (((int) this.typeFlags[(int) kind] & 1) > 0)
      {
        nBytes = this.ReadByte();
        if (((int) nBytes & 128) > 0)
        {
          nBytes = (byte) ((uint) nBytes & 127U);
          flag = true;
        }
      }
      else if ((int) kind == 1)
        nBytes = (byte) 2;
      else if ((int) kind == 2)
        nBytes = (byte) 4;
      else
        nBytes = (byte) 0;
      if (nBytes == (byte) 0)
        return 0;
      this.stream.ReadBytes(this.numberBuffer, 0, (int) nBytes);
      // Bit 2 selects least-significant-first order, so this loop builds the value starting from
      // the last byte.
      if (((int) this.typeFlags[(int) kind] & 2) > 0)
      {
        num1 = (int) this.numberBuffer[(int) nBytes - 1];
        for (int index = (int) nBytes - 2; index >= 0; --index)
        {
          num1 <<= 8;
          num1 |= (int) this.numberBuffer[index];
        }
      }
      else
      {
        num1 = (int) this.numberBuffer[0];
        for (int index = 1; index <= (int) nBytes - 1; ++index)
        {
          num1 <<= 8;
          num1 |= (int) this.numberBuffer[index];
        }
      }
      if (flag)
        num1 = -num1;
      return num1;
    }

    /// <summary>
    /// Reports whether the stream has more data; nothing is consumed.
    /// </summary>
    public bool ReadBoolean()
    {
      return this.stream.HasMoreData();
    }

    /// <summary>
    /// Peeks only: the byte stays in the stream for the next read.
    /// </summary>
    public byte ReadRawByte()
    {
      return this.stream.PeekByte();
    }

    /// <summary>
    /// The first byte gives the magnitude's length from 0 to 4, or 128 plus the length for a
    /// negative value; the magnitude follows, most significant byte first. C# evaluates operands
    /// left to right, so the reads happen in stream order. Example: 02 01 2C gives 300, and 82 01
    /// 2C gives -300. Any other first byte throws.
    /// </summary>
    internal long ReadLong()
    {
      switch (this.stream.ReadByte())
      {
        case 0:
          return 0L;
        case 1:
          return (long) this.stream.ReadByte();
        case 2:
          return ((long) this.stream.ReadByte() << 8) + (long) this.stream.ReadByte();
        case 3:
          return ((long) this.stream.ReadByte() << 16) + ((long) this.stream.ReadByte() << 8) + (long) this.stream.ReadByte();
        case 4:
          return (long) ((this.stream.ReadByte() << 24) + (this.stream.ReadByte() << 16) + (this.stream.ReadByte() << 8) + this.stream.ReadByte());
        case 129:
          return (long) -this.stream.ReadByte();
        case 130:
          return (long) -(((long) this.stream.ReadByte() << 8) + (long) this.stream.ReadByte());
        case 131:
          return (long) -(((long) this.stream.ReadByte() << 16) + ((long) this.stream.ReadByte() << 8) + (long) this.stream.ReadByte());
        case 132:
          return (long) -((this.stream.ReadByte() << 24) + (this.stream.ReadByte() << 16) + (this.stream.ReadByte() << 8) + this.stream.ReadByte());
        default:
          OracleHelper.ThrowUnknownError(1);
          return 0L;
      }
    }

    /// <summary>
    /// Fields are read in this fixed order, and each integer passes through the byte-swap helpers
    /// in OracleHelper.
    /// </summary>
    public IdFormatter.RawGuid ReadDescriptor()
    {
      return new IdFormatter.RawGuid()
      {
        High = (uint) OracleHelper.SwapUInt32Bytes(this.ReadUInt32()),
        Mid = (ushort) OracleHelper.SwapUInt16Bytes((int) this.ReadUInt16()),
        Tag = this.ReadByte(),
        Low = (uint) OracleHelper.SwapUInt32Bytes(this.ReadUInt32()),
        Sequence = (ushort) OracleHelper.SwapUInt16Bytes((int) this.ReadUInt16())
      };
    }

    /// <summary>
    /// If the first byte is 2, the rest of the array is shifted left by one, the last byte is
    /// zeroed, and the array is returned with descriptor untouched. If the first byte is 1 and the
    /// array holds exactly 13 bytes, bytes 1 to 12 fill descriptor's fields least significant byte
    /// first, Tag becomes 0, and null is returned. Anything else returns null and leaves descriptor
    /// as it was.
    /// </summary>
    public byte[] ReadDescriptorInto(ref IdFormatter.RawGuid descriptor)
    {
      byte[] numArray = this.ReadBlob();
      if (numArray != null && numArray.Length != 0)
      {
        if (numArray[0] == (byte) 2)
        {
          Array.Copy((Array) numArray, 1, (Array) numArray, 0, numArray.Length - 1);
          numArray[numArray.Length - 1] = (byte) 0;
          return numArray;
        }
        if (numArray[0] == (byte) 1 && numArray.Length == 13)
        {
          descriptor.High = ((uint) ((int) numArray[4] << 24) | (uint) ((int) numArray[3] << 16) | (uint) ((int) numArray[2] << 8) | (uint) numArray[1]);
          descriptor.Mid = (ushort) ((int) numArray[6] << 8 | (int) numArray[5]);
          descriptor.Tag = 0;
          descriptor.Low = ((uint) ((int) numArray[10] << 24) | (uint) ((int) numArray[9] << 16) | (uint) ((int) numArray[8] << 8) | (uint) numArray[7]);
          descriptor.Sequence = (ushort) ((int) numArray[12] << 8 | (int) numArray[11]);
        }
      }
      return (byte[]) null;
    }

    public byte[] ReadRemaining()
    {
      return this.stream.ReadRemaining();
    }

    private class BufferNode
    {
      private byte[] data;
      private PacketReader.BufferNode next;

      public BufferNode()
      {
        this.data = new byte[256];
      }

      public byte[] Data
      {
        get { return this.data; }
      }

      public PacketReader.BufferNode Next
      {
        get { return this.next; }
        set { this.next = value; }
      }
    }
  }
}
