/*
 * Carries data packets (type 6). Outgoing bytes are buffered after a 10-byte header, and the
 * packet is flushed whenever the session's current SDU size is reached. Incoming bytes are served
 * from the received buffer, and the next packet is pulled when the buffer runs out. outBuffer and
 * dataLength track what is queued to send, while inBuffer, offset and session.PendingBytes track
 * what has been received and consumed. When signing is on, SendPacket appends a keyed digest,
 * encrypts and adds a dirty-flag byte; ReadHeader reverses these steps and rejects mismatches.
 * ReadBytes also answers marker packets (type 12) with a reset marker before reading resumes.
 */
using System;
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal class PacketStream : Packet
  {
    private PacketReader reader = (PacketReader) null;
    private PacketWriter writer = (PacketWriter) null;
    private bool ntsEnabled = false;
    /// <summary>
    /// Sent big-endian in header bytes 8 and 9 and replaced from the same bytes of every received
    /// packet; 258 goes out as bytes 1 and 2.
    /// </summary>
    protected ushort RequestId = 0;

    public bool NtsEnabled
    {
      get
      {
        return this.ntsEnabled;
      }
      set
      {
        this.ntsEnabled = value;
      }
    }

    /// <summary>
    /// dataLength starts at 10 because the first 10 bytes of outBuffer are header, so payload is
    /// appended from index 10.
    /// </summary>
    public PacketStream(OracleNetSession netSession)
      : base(netSession)
    {
      this.packetType = 6;
      this.dataLength = 10;
      this.reader = new PacketReader(netSession, this);
      this.writer = new PacketWriter(netSession, this);
    }

    /// <summary>
    /// Writing is allowed only once every received byte has been consumed (offset equal to
    /// PendingBytes). A full packet is flushed first, which resets dataLength to 10, and then the
    /// byte is written again.
    /// </summary>
    public void WriteByte(byte value)
    {
      if (this.offset != this.session.PendingBytes)
        OracleHelper.ThrowGenericError();
      if (this.session.CurrentSduSize - this.dataLength > 0)
      {
        this.outBuffer[this.dataLength] = value;
        ++this.dataLength;
      }
      else
      {
        this.SendPacket();
        this.WriteByte(value);
      }
    }

    /// <summary>
    /// Copies as much as fits below CurrentSduSize, then flushes and recurses for the rest. With an
    /// SDU of 8186, a dataLength of 8180 and 10 bytes to write, 6 bytes are copied, the packet is
    /// sent, and the last 4 bytes land at offset 10 of the next packet.
    /// </summary>
    public void WriteBytes(byte[] buffer, int index, int count)
    {
      if (this.offset != this.session.PendingBytes)
        OracleHelper.ThrowGenericError();
      int free = this.session.CurrentSduSize - this.dataLength;
      int length;
      if (free >= count)
        length = count;
      else
        length = free;
      byte[] output = this.outBuffer;
      if (length > 0)
      {
        switch (length)
        {
          case 1:
            output[this.dataLength] = buffer[index];
            break;
          case 2:
            output[this.dataLength] = buffer[index];
            output[this.dataLength + 1] = buffer[index + 1];
            break;
          case 4:
            output[this.dataLength] = buffer[index];
            output[this.dataLength + 1] = buffer[index + 1];
            output[this.dataLength + 2] = buffer[index + 2];
            output[this.dataLength + 3] = buffer[index + 3];
            break;
          case 5:
            output[this.dataLength] = buffer[index];
            output[this.dataLength + 1] = buffer[index + 1];
            output[this.dataLength + 2] = buffer[index + 2];
            output[this.dataLength + 3] = buffer[index + 3];
            output[this.dataLength + 4] = buffer[index + 4];
            break;
          default:
            Buffer.BlockCopy((Array) buffer, index, (Array) output, this.dataLength, length);
            break;
        }
        this.dataLength += length;
      }

      if (count <= length)
        return;
      this.SendPacket();
      this.WriteBytes(buffer, index + length, count - length);
    }

    /// <summary>
    /// Reads straight from inBuffer while data remains; otherwise ReadBytes fetches the next
    /// packet, and 0 is returned if it yields nothing.
    /// </summary>
    public byte ReadByte()
    {
      if (this.offset >= this.session.PendingBytes)
      {
        byte[] buffer = new byte[1];
        if (this.ReadBytes(buffer, 0, 1) > 0)
          return buffer[0];
        return (byte) 0;
      }
      else
        return this.inBuffer[this.offset++];
    }

    /// <summary>
    /// Loops until count bytes are copied, fetching packets as each one is used up, and returns the
    /// number copied, or -1.
    /// </summary>
    public int ReadBytes(byte[] buffer, int index, int count)
    {
      int start = index;
      bool resetPending = false;
      while (count > 0)
      {
        int available = this.session.PendingBytes - this.offset;
        if (available <= 0)
        {
          // Queued outgoing payload is sent before waiting, so a request is not left in the buffer
          // while its reply is awaited.
          if (this.dataLength > 10)
            this.SendPacket();
          while (true)
          {
            byte messageType;
            try
            {
              this.session.ReadPacketHeader(out messageType);
            }
            catch (OracleException ex)
            {
              // Error 209 gets one retry: StartSession(0) and a second header read, and the
              // session is logged off if that fails. Before every rethrow, offset is clamped to
              // PendingBytes so it never points past the received data.
              if (ex.ErrorCode != 209)
              {
                if (this.session.PendingBytes < this.offset)
                  this.offset = this.session.PendingBytes;
                throw;
              }
              try
              {
                this.session.StartSession(0);
                this.session.ReadPacketHeader(out messageType);
              }
              catch
              {
                this.session.LogOff();
                if (this.session.PendingBytes < this.offset)
                  this.offset = this.session.PendingBytes;
                throw;
              }
            }
            catch
            {
              if (this.session.PendingBytes < this.offset)
                this.offset = this.session.PendingBytes;
              throw;
            }
            // ReadHeader verifies the data packet and positions offset at 10. Unless a marker was
            // just handled, the payload is returned as it is.
            if ((int) messageType == 6)
            {
              this.offset = 0;
              this.ReadHeader();
              available = this.session.PendingBytes - this.offset;
              if (!resetPending || available <= 0)
                break;
              // After a marker, a first payload byte of 19 starts another round: outgoing state is
              // cleared, a type-2 marker is sent, and the next packet is read.
              if ((int) this.inBuffer[this.offset] == 19)
              {
                this.Reset();
                new MarkerPacket((byte) 2, this.session).SendPacket();
                resetPending = false;
                continue;
              }
              // With NtsEnabled set, a first byte of 4 is parsed past a 32-bit value to a 16-bit
              // code. offset then goes back to 10 so the caller still sees the whole payload, and
              // a code of 1013 goes to ThrowNetworkError(222).
              if ((int) this.inBuffer[this.offset] != 4 || !this.ntsEnabled)
                break;
              ++this.offset;
              this.reader.ReadUInt32();
              ushort errorCode = this.reader.ReadUInt16();
              this.offset = 10;
              if ((int) errorCode != 1013)
                break;
              OracleHelper.ThrowNetworkError(222);
              break;
            }
            // A marker packet marks the session as not logged on, answers with a type-2 marker,
            // and sets resetPending so the next data packet is inspected. It waits for the reset
            // when header byte 8 is 0, or when byte 8 is 1 and byte 10 is not 2, and then clears
            // the ciphers. Any other packet type goes to ThrowNetworkError(205).
            if ((int) messageType == 12)
            {
              this.session.IsLoggedOn = false;
              bool awaitReset = (int) this.inBuffer[8] == 0 || (int) this.inBuffer[8] == 1 && (int) this.inBuffer[10] != 2;
              this.Reset();
              MarkerPacket markerPacket = new MarkerPacket(2, this.session);
              markerPacket.SendPacket();
              resetPending = true;
              if (awaitReset)
                markerPacket.AwaitReset();
              this.session.SessionInfo.CloseLayers();
            }
            else
              OracleHelper.ThrowNetworkError(205);
          }
          if (available < 0)
            return -1;
        }
        // Copies the smaller of the request and what remains; for example, 10 requested with 4
        // left copies 4 and fetches another packet for the other 6.
        int length;
        if (available >= count)
          length = count;
        else
          length = available;
        switch (length)
        {
          case 1:
            buffer[index] = this.inBuffer[this.offset];
            break;
          case 2:
            buffer[index] = this.inBuffer[this.offset];
            buffer[index + 1] = this.inBuffer[this.offset + 1];
            break;
          case 4:
            buffer[index] = this.inBuffer[this.offset];
            buffer[index + 1] = this.inBuffer[this.offset + 1];
            buffer[index + 2] = this.inBuffer[this.offset + 2];
            buffer[index + 3] = this.inBuffer[this.offset + 3];
            break;
          case 5:
            buffer[index] = this.inBuffer[this.offset];
            buffer[index + 1] = this.inBuffer[this.offset + 1];
            buffer[index + 2] = this.inBuffer[this.offset + 2];
            buffer[index + 3] = this.inBuffer[this.offset + 3];
            buffer[index + 4] = this.inBuffer[this.offset + 4];
            break;
          default:
            Buffer.BlockCopy((Array) this.inBuffer, this.offset, (Array) buffer, index, length);
            break;
        }
        this.offset += length;
        index += length;
        count -= length;
      }
      return index - start;
    }

    /// <summary>
    /// Signs and encrypts the queued payload in place and returns the new end of the packet. The
    /// digest covers the payload followed by hashSize bytes from the checksum cipher's send key
    /// stream, and it is appended after the payload. Encrypt may then change the length and replace
    /// outBuffer through ref. A final byte of 1 or 0 carries IsDirty.
    /// </summary>
    private int ApplySecurity()
    {
      int length = this.dataLength - 10;
      if (this.session.SessionInfo.Hasher != null)
      {
        int hashSize = this.session.SessionInfo.Hasher.HashSize / 8;
        this.session.SessionInfo.Hasher.Initialize();
        this.session.SessionInfo.Hasher.TransformBlock(this.outBuffer, 10, length, this.outBuffer, 10);
        byte[] keyStream = this.session.SessionInfo.ChecksumCipher.SendKeyStream(hashSize);
        this.session.SessionInfo.Hasher.TransformFinalBlock(keyStream, 0, hashSize);
        byte[] hash = this.session.SessionInfo.Hasher.Hash;
        Array.Copy((Array) hash, 0, (Array) this.outBuffer, (int) this.dataLength, hash.Length);
        length += hash.Length;
      }
      if (this.session.SessionInfo.EncryptionCipher != null)
        length = this.session.SessionInfo.EncryptionCipher.Encrypt(ref this.outBuffer, 10, length);
      int end = length + 10;
      if (this.session.SessionInfo.Hasher != null || this.session.SessionInfo.EncryptionCipher != null)
      {
        this.outBuffer[end] = !this.session.SessionInfo.IsDirty ? (byte) 0 : (byte) 1;
        ++end;
      }
      return end;
    }

    /// <summary>
    /// Undoes ApplySecurity from the end. It checks the trailing byte against the local IsDirty,
    /// decrypts, then recomputes the digest with the receive key stream and compares it with the
    /// bytes after the payload. A flag mismatch or failed decryption gives ORA-03113, and a short
    /// or wrong digest gives ORA-12656.
    /// </summary>
    private int VerifySecurity()
    {
      int length = this.session.PendingBytes;
      if (this.session.SessionInfo.Hasher != null || this.session.SessionInfo.EncryptionCipher != null)
      {
        --length;
        int dirtyFlag = (int) this.inBuffer[length];
        if (this.session.SessionInfo.IsDirty && dirtyFlag != 1 || !this.session.SessionInfo.IsDirty && dirtyFlag != 0)
          throw new OracleException(3113, ErrorMessages.GetString("ORA03113"));
      }
      length -= 10;
      if (this.session.SessionInfo.EncryptionCipher != null)
      {
        length = this.session.SessionInfo.EncryptionCipher.Decrypt(ref this.inBuffer, 10, length);
        if (length < 0)
          throw new OracleException(3113, ErrorMessages.GetString("ORA03113"));
      }
      if (this.session.SessionInfo.Hasher != null)
      {
        int hashSize = this.session.SessionInfo.Hasher.HashSize / 8;
        length -= hashSize;
        if (length < 0)
          throw new OracleException(12656, ErrorMessages.GetString("ORA12656"));
        this.session.SessionInfo.Hasher.Initialize();
        this.session.SessionInfo.Hasher.TransformBlock(this.inBuffer, 10, length, this.inBuffer, 10);
        byte[] keyStream = this.session.SessionInfo.ChecksumCipher.ReceiveKeyStream(hashSize);
        this.session.SessionInfo.Hasher.TransformFinalBlock(keyStream, 0, keyStream.Length);
        byte[] hash = this.session.SessionInfo.Hasher.Hash;
        for (int index = 0; index < hashSize; ++index)
        {
          if ((int) hash[index] != (int) this.inBuffer[length + 10 + index])
            throw new OracleException(12656, ErrorMessages.GetString("ORA12656"));
        }
      }
      return length + 10;
    }

    /// <summary>
    /// A packet with an empty payload is sent unsigned. dataLength returns to 10 afterwards so the
    /// next write starts a fresh packet.
    /// </summary>
    public override void SendPacket()
    {
      this.outBuffer[8] = (byte) ((uint) this.RequestId / 256U);
      this.outBuffer[9] = (byte) ((uint) this.RequestId % 256U);
      if (this.session.SessionInfo.HasSigning2 && (int) this.dataLength > 10)
        this.dataLength = this.ApplySecurity();
      base.SendPacket();
      this.dataLength = 10;
    }

    /// <summary>
    /// Shrinking PendingBytes to the end of the verified plaintext keeps the digest and flag byte
    /// out of reach of readers.
    /// </summary>
    public override void ReadHeader()
    {
      base.ReadHeader();
      this.RequestId = (ushort) this.inBuffer[8];
      this.RequestId = (ushort) ((uint) this.RequestId << 8 | (uint) this.inBuffer[9]);
      if (this.session.SessionInfo.HasSigning2 && this.session.PendingBytes > 10)
        this.session.PendingBytes = this.VerifySecurity();
      this.offset = 10;
    }

    public override void Reset()
    {
      base.Reset();
      this.dataLength = 10;
    }

    /// <summary>
    /// When the packet is used up, the next byte is read through ReadBytes and offset steps back so
    /// that the following read returns it again.
    /// </summary>
    public byte PeekByte()
    {
      if (this.offset >= this.session.PendingBytes)
      {
        byte[] buffer = new byte[1];
        this.ReadBytes(buffer, 0, 1);
        --this.offset;
        return buffer[0];
      }
      else
        return this.inBuffer[(int) this.offset];
    }

    public PacketReader CipherState
    {
      get
      {
        return this.reader;
      }
    }

    public PacketWriter CipherWriter
    {
      get
      {
        return this.writer;
      }
    }

    internal bool HasMoreData()
    {
      return this.offset < this.session.PendingBytes;
    }

    /// <summary>
    /// Returns only what remains in the current packet, or null when nothing is left.
    /// </summary>
    internal byte[] ReadRemaining()
    {
      byte[] remaining = (byte[]) null;
      if (this.session.PendingBytes - this.offset > 0)
      {
        remaining = new byte[this.session.PendingBytes - this.offset];
        this.ReadBytes(remaining, 0, remaining.Length);
      }
      return remaining;
    }

    /// <summary>
    /// Positions at or beyond dataLength are ignored, so only bytes already queued can be
    /// overwritten.
    /// </summary>
    internal void PatchByte(byte value, int position)
    {
      if (position >= (int) this.dataLength)
        return;
      this.outBuffer[position] = value;
    }
  }
}
