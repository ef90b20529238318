/*
 * Builds a request with function code 96, sends it, and reads the replies back. Write puts out the
 * base header, then presence flags and lengths for the data slice, key bytes, flags, row cursor,
 * extended flag and extra values, and then the bodies in a matching order. Where timestamp,
 * sequence and row cursor go depends on ProtocolVersion. Read loops over one-byte reply codes
 * until code 9, or until code 4 passes control to ServerResponse. Set options before Write,
 * because Read uses the same fields to decide which values the server sends back.
 */
namespace Devart.Data.Oracle
{
    /// <summary>
    /// Request carrying an optional data payload, optional key bytes and version-dependent header
    /// fields; Read consumes reply packets until a terminating code 9 arrives.
    /// </summary>
    internal class ExecuteRequest2 : OracleMessage
    {
        /// <summary>
        /// Only the data slice and options come from the caller. Every optional field starts
        /// cleared, so a bare request sends false for each presence flag. dataLength is both the
        /// length announced in the header and the byte count used by CommandContext in Write and
        /// Read.
        /// </summary>
        public ExecuteRequest2(int options, byte[] data, int dataOffset, int dataLength, OracleNetSession session) : base(session)
        {
            base.SetFunctionCode(96);
            this.options = options;
            this.data = data;
            this.dataOffset = dataOffset;
            this.dataLength = dataLength;
            this.keyData = null;
            this.keyLength = 0;
            this.timestamp = 0L;
            this.sequence = 0;
            this.hasLongOffset = false;
            this.extendedFlag = false;
            this.flags = 0;
            this.rowCursor = 0L;
            this.extraValues = null;
            this.extendedResult = 0;
        }
        /// <summary>
        /// Marker 14 is the same code that Read treats as a buffer reply. The slice written is the
        /// one stored by SetBuffer.
        /// </summary>
        public void WriteBuffer()
        {
            OutputWriter.WriteByte((byte)14);
            OutputWriter.WriteSegment(this.buffer, this.bufferOffset, this.bufferCount);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetRowCursor(long value)
        {
            this.rowCursor = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetKeyLength(int value)
        {
            this.keyLength = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetSequence(int value)
        {
            this.sequence = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetFlags(short value)
        {
            this.flags = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetHasLongOffset(bool value)
        {
            this.hasLongOffset = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetTimestamp(long value)
        {
            this.timestamp = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetExtendedFlag(bool value)
        {
            this.extendedFlag = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public long GetRowCursor()
        {
            return this.rowCursor;
        }
        /// <summary>
        /// With a non-null buffer, a code-14 reply is read into this slice instead of a new array.
        /// bufferCount is then replaced by the value that ReadInto returns.
        /// </summary>
        public void SetBuffer(byte[] buffer, int offset, int count)
        {
            this.buffer = buffer;
            this.bufferOffset = offset;
            this.bufferCount = count;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int GetBufferCount()
        {
            return this.bufferCount;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public byte[] GetBuffer()
        {
            return this.buffer;
        }
        public override void Read()
        {
            bool flag = false;
            while (!flag)
            {
                 // Any code other than 14, 8, 4 or 9 goes to ThrowUnknownError.
                 switch (InputReader.ReadRawByte())
                {
                    case 14:
                        // The byte after the code is read and discarded.
                        InputReader.ReadSByte();
                        if (this.buffer != null)
                        {
                            this.bufferCount = InputReader.ReadInto(this.buffer, this.bufferOffset, this.bufferCount);
                            break;
                        }
                        // Without a caller buffer, the bytes are allocated by ReadChunkedBytes. A
                        // null result gives count 0 and offset 0.
                        this.buffer = InputReader.ReadChunkedBytes();
                        this.bufferCount = ((this.buffer == null) ? 0 : this.buffer.Length);
                        this.bufferOffset = 0;
                        break;
                    case 8:
                        InputReader.ReadSByte();
                        // Bodies come back in the order Write sent them: data, key, flags, row
                        // cursor, extended result. Each is read only if this request announced it.
                        if (this.data != null)
                        {
                            ProtocolInfo.CommandContext.ReadBytes(this.data, this.dataOffset, this.dataLength);
                        }
                        if (this.keyData != null)
                        {
                            ProtocolInfo.CommandContext.ReadBytes(this.keyData, 0, this.keyData.Length);
                        }
                        if (this.flags != 0)
                        {
                            // flags is overwritten with the server value. If the server returns 0,
                            // a later Read on this object no longer expects the field.
                            this.flags = InputReader.ReadInt16();
                        }
                        if (this.hasLongOffset)
                        {
                            this.rowCursor = InputReader.ReadLong();
                        }
                        if (this.extendedFlag)
                        {
                            this.extendedResult = InputReader.ReadInt16();
                        }
                        break;
                    case 4:
                        // ServerResponse consumes the rest of the reply, and Read returns without
                        // waiting for code 9.
                        new ServerResponse(ProtocolInfo).Read();
                        return;
                    case 9:
                        InputReader.ReadSByte();
                        flag = true;
                        break;
                    default:
                        OracleHelper.ThrowUnknownError(1);
                        break;
                }
            }
        }
        public override void Write()
        {
            base.Write();
            if (this.data != null)
            {
                // Non-null data sends true only when dataLength > 0, followed by an Int32 length.
                // Null data sends false and a single zero byte instead of an Int32.
                OutputWriter.WriteBoolean((this.dataLength > 0));
                OutputWriter.WriteInt32(this.dataLength);
            }
            else
            {
                OutputWriter.WriteBoolean(false);
                OutputWriter.WriteByte((byte)0);
            }
            if (this.keyData != null)
            {
                OutputWriter.WriteBoolean(this.keyData.Length != 0);
                // When keyData is present, keyLength is taken from its length. The value from
                // SetKeyLength is sent only when keyData is null, and then with a false presence
                // flag.
                this.keyLength = this.keyData.Length;
            }
            else
            {
                OutputWriter.WriteBoolean(false);
            }
            OutputWriter.WriteInt32(this.keyLength);
            // Below version 9, the timestamp (cut to 32 bits) and the sequence go here. From
            // version 9, two zero Int32 values fill these slots and the real values follow the
            // extra values.
            if (ProtocolInfo.ProtocolVersion >= 9)
            {
                OutputWriter.WriteInt32(0);
                OutputWriter.WriteInt32(0);
            }
            else
            {
                OutputWriter.WriteUInt32((uint)this.timestamp);
                OutputWriter.WriteInt32(this.sequence);
            }
            OutputWriter.WriteBoolean(this.flags != 0);
            // Below version 9, the row-cursor presence flag goes here. From version 9 it is false
            // here, and hasLongOffset is written again after the sequence.
            OutputWriter.WriteBoolean(this.hasLongOffset && ProtocolInfo.ProtocolVersion < 9);
            OutputWriter.WriteBoolean(this.extendedFlag);
            OutputWriter.WriteInt32(this.options);
            if (this.extraValues != null)
            {
                OutputWriter.WriteBoolean(this.extraValues.Length != 0);
                OutputWriter.WriteInt32(this.extraValues.Length);
            }
            else
            {
                OutputWriter.WriteBoolean(false);
                OutputWriter.WriteByte((byte)0);
            }
            if (ProtocolInfo.ProtocolVersion >= 9)
            {
                OutputWriter.WriteUInt32((uint)this.timestamp);
                OutputWriter.WriteInt32(this.sequence);
                OutputWriter.WriteBoolean(this.hasLongOffset);
                if (ProtocolInfo.ProtocolVersion >= 10)
                {
                    // These six padding bytes are added only from protocol version 10.
                    OutputWriter.WritePadding(6);
                }
            }
            if (this.data != null)
            {
                ProtocolInfo.CommandContext.WriteBytes(this.data, this.dataOffset, this.dataLength);
            }
            if (this.keyData != null)
            {
                OutputWriter.WriteRawBytes(this.keyData);
            }
            if (this.flags != 0)
            {
                // The flags body goes out as an Int32, widened from short, while Read takes it
                // back as Int16.
                OutputWriter.WriteInt32((int)this.flags);
            }
            if (this.hasLongOffset && ProtocolInfo.ProtocolVersion < 9)
            {
                // The row cursor is cut to 32 bits, so 0x1_0000_0005 goes out as 5. Below version
                // 9 it comes before the extra values.
                OutputWriter.WriteUInt32((uint)this.rowCursor);
            }
            if (this.extraValues != null)
            {
                for (int i = 0; i < this.extraValues.Length; i++)
                {
                    OutputWriter.WriteInt32(this.extraValues[i]);
                }
            }
            if (this.hasLongOffset && ProtocolInfo.ProtocolVersion >= 9)
            {
                // From version 9, the row cursor is the last field written, after the extra
                // values.
                OutputWriter.WriteUInt32((uint)this.rowCursor);
            }
        }

        private bool extendedFlag;
        private bool hasLongOffset;
        private short flags;
        private int keyLength;
        private byte[] keyData;
        private int sequence;
        private short extendedResult;
        /// <summary>
        /// Written as 32 bits but read back by Read as a 64-bit long.
        /// </summary>
        private long rowCursor;
        private int options;
        private int[] extraValues;
        private byte[] data;
        private int dataLength;
        private int dataOffset;
        private long timestamp;
        /// <summary>
        /// Either supplied by the caller through SetBuffer or allocated by Read when a code-14
        /// reply arrives.
        /// </summary>
        private byte[] buffer;
        private int bufferOffset;
        private int bufferCount;
    }
}
