/*
 * Encodes and decodes one row of bind values at a time, moving them between a shared byte buffer
 * and the session's wire stream. Read decodes each selected column from the inherited InputReader
 * into rowBuffer; where a null-bitmap bit is clear, it copies the value from the row it last read
 * instead. Write encodes the same layout to the OutputWriter after a leading byte 7. Fixed-size
 * values live in rowBuffer at each BindParameterInfo's Offset, Indicator and LengthOffset plus a
 * stride times the row or element index, while strings, row ids and byte arrays go into
 * objectValues keyed by their data offset. Read and Write each advance rowIndex by one per call,
 * and only Read records lastRowIndex as the copy source for its next row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Devart.Common;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// One instance is kept across a run of rows: rowIndex and lastRowIndex carry over between
    /// calls, and the setters below let the caller change streaming, column flags, marker and null
    /// bitmap between rows without building a new codec.
    /// </summary>
    internal class OracleRowCodec : OracleResponse
    {
        /// <summary>
        /// Set only through BatchMode. When true, Read takes the batch branches for type codes 102,
        /// 116, 11, 104 and 208. Together with streaming and ProtocolInfo.IsFastAuthAllowed, it
        /// decides whether trailing Int16 fields are read from the stream or derived from the
        /// value.
        /// </summary>
        private bool batchMode;
        /// <summary>
        /// Supplies type code, buffer size, offsets and strides for each column, indexed by column
        /// directly or through parameterMap.
        /// </summary>
        private BindParameterInfo[] parameters;
        /// <summary>
        /// When not null, Read maps column i to parameters[parameterMap[i]], takes
        /// parameterMap.Length as its column count (unless columnFlags is set) and never consults
        /// the null bitmap; Write does not use it at all.
        /// </summary>
        private int[] parameterMap;
        /// <summary>
        /// Shared value buffer: every fixed-size value, indicator slot and length slot is read from
        /// and written to here, at the parameter's base offset plus a stride times rowIndex for
        /// scalar binds or times the element index for array binds.
        /// </summary>
        private byte[] rowBuffer;
        /// <summary>
        /// Side store for values that have no fixed-size slot (strings, row ids, raw byte arrays,
        /// and the ByteBufferWriter.a result for types 112 to 114), keyed by the boxed int data
        /// offset so Read and Write find the same entry for a slot.
        /// </summary>
        private Hashtable objectValues;
        /// <summary>
        /// Row that the next Read or Write fills or sends; each of them adds one after finishing
        /// the row.
        /// </summary>
        private int rowIndex;
        /// <summary>
        /// Per-column flag words; when null every column is processed and the column count comes
        /// from the parameter arrays. Read handles a column only when bit 16 is set, Write only
        /// when bit 32 is set, and the array length sets the column count.
        /// </summary>
        private uint[] columnFlags;
        /// <summary>
        /// Two bytes that Read places at positions 12 and 13 of short type 232 values; the exact
        /// pair (20, 60) switches that padding off.
        /// </summary>
        private byte[] marker;
        /// <summary>
        /// Kind8 and Kind9 make IsDeferred return false for every parameter, so Write then sends
        /// all values in column order.
        /// </summary>
        private BindKind bindKind;
        /// <summary>
        /// Combined with batchMode and IsFastAuthAllowed to decide which trailing Int16 fields Read
        /// expects; under protocol versions below 8 it also turns off the separator-byte tracking.
        /// </summary>
        private bool streaming;
        /// <summary>
        /// When true, Read takes an Int32 element count before every processed column, scalar binds
        /// included.
        /// </summary>
        private bool readElementCount;
        /// <summary>
        /// Passed to ByteBufferWriter.a for types 112 to 114 when it is positive and the protocol
        /// version is at least 11.
        /// </summary>
        private int collectionOption;
        /// <summary>
        /// One bit per column, bit 0 of byte 0 for column 0; a clear bit makes Read copy that
        /// column from lastRowIndex instead of reading it. It is consulted only when parameterMap
        /// is null.
        /// </summary>
        private byte[] nullBitmap;
        /// <summary>
        /// Reused 256-byte work area for number conversion, cursor bytes and LOB bytes that
        /// overflowed a callback buffer; its contents only matter until the next value is
        /// processed.
        /// </summary>
        private byte[] scratch = new byte[256];
        /// <summary>
        /// Row most recently completed by Read; -1 means none yet, in which case copy source
        /// offsets are not recomputed for the next row.
        /// </summary>
        private int lastRowIndex = -1;

        /// <summary>
        /// Stores the buffers and options as given; batchMode stays false, nullBitmap stays null
        /// and lastRowIndex stays -1 until their setters are called.
        /// </summary>
        public OracleRowCodec(OracleNetSession session, BindParameterInfo[] parameters, int[] parameterMap, byte[] rowBuffer, Hashtable objectValues, BindKind bindKind, bool streaming, bool readElementCount, uint[] columnFlags, byte[] marker, int rowIndex, int collectionOption) : base(session)
        {
            this.cwg = 7;
            this.parameters = parameters;
            this.parameterMap = parameterMap;
            this.rowBuffer = rowBuffer;
            this.objectValues = objectValues;
            this.columnFlags = columnFlags;
            this.marker = marker;
            this.rowIndex = rowIndex;
            this.bindKind = bindKind;
            this.streaming = streaming;
            this.readElementCount = readElementCount;
            this.collectionOption = collectionOption;
        }

        public bool BatchMode
        {
            get { return this.batchMode; }
            set { this.batchMode = value; }
        }

        /// <summary>
        /// Lets the caller place the codec on any row; Read and Write use the value for scalar slot
        /// offsets and then add one.
        /// </summary>
        public int RowIndex
        {
            get { return this.rowIndex; }
            set { this.rowIndex = value; }
        }

        /// <summary>
        /// Can change between rows; it affects the separator-byte tracking and which trailing Int16
        /// fields Read expects.
        /// </summary>
        public bool Streaming
        {
            set { this.streaming = value; }
        }

        public uint[] ColumnFlags
        {
            set { this.columnFlags = value; }
        }

        public byte[] Marker
        {
            set { this.marker = value; }
        }

        /// <summary>
        /// Takes effect on the next Read; null makes every column be read from the stream.
        /// </summary>
        public byte[] NullBitmap
        {
            set { this.nullBitmap = value; }
        }

        /// <summary>
        /// Setting -1 stops the next Read from recomputing copy source offsets from a previous row.
        /// </summary>
        public int LastRowIndex
        {
            set { this.lastRowIndex = value; }
        }

        /// <summary>
        /// Gathers the value of a streamed parameter from its BindCallback and writes it to
        /// OutputWriter as one segment, or as a single zero byte when nothing was supplied. Write
        /// calls it for type codes 8 and 24, either at once or after the row's other values when
        /// IsDeferred is true.
        /// </summary>
        private void WriteStreamedValue(BindParameterInfo parameter, int parameterIndex, int row, int element)
        {
            int total = 0;
            byte[] collected = null;
            LobBuffer chunk;
            // The callback is asked once for this parameter index and row. Only a -24200 return
            // together with a non-null chunk whose h() is 0 and c() is true starts collection;
            // every other outcome leaves collected null.
            if (parameter.BindCallback != null && parameter.BindCallback.Invoke(parameter.BindContext, (IntPtr)parameterIndex, row, out chunk) == -24200 && chunk != null && chunk.h() == 0 && chunk.c())
            {
                // Appends the arrays from g() in order for as long as d() returns true; empty
                // arrays add nothing.
                do
                {
                    byte[] part = chunk.g();
                    if (part.Length != 0)
                    {
                        // Grows by reallocation at the running total: parts of 3 and then 5 bytes
                        // give a 3-byte buffer and then an 8-byte one, with the first 3 bytes
                        // copied across before the new 5.
                        byte[] combined = new byte[total + part.Length];
                        if (collected != null)
                        {
                            System.Buffer.BlockCopy(collected, 0, combined, 0, total);
                        }
                        System.Buffer.BlockCopy(chunk.g(), 0, combined, total, part.Length);
                        collected = combined;
                        total += part.Length;
                    }
                }
                while (chunk.d());
            }
            // Only type code 8 is transcoded; an empty or missing result is passed on unchanged.
            if (collected != null && collected.Length != 0 && parameter.TypeCode == 8)
            {
                Encoding sourceEncoding;
                // The collected bytes are taken as UTF-16 little-endian when IsNCharUtf16 is set,
                // otherwise as the process default encoding.
                if (!this.ProtocolInfo.IsNCharUtf16)
                {
                    sourceEncoding = Encoding.Default;
                }
                else
                {
                    sourceEncoding = Encoding.Unicode;
                }
                Encoding targetEncoding = this.ProtocolInfo.ClientNEncoding;
                // Encoding.Convert runs only when source and target encodings differ, so matching
                // encodings pass the bytes through untouched.
                if (sourceEncoding != targetEncoding)
                {
                    collected = Encoding.Convert(sourceEncoding, targetEncoding, collected);
                }
            }
            if (collected != null)
            {
                this.OutputWriter.WriteSegment(collected, 0, collected.Length);
                return;
            }
            // With nothing collected, one zero byte is written so the row still holds an entry for
            // this column.
            this.OutputWriter.WriteByte((byte)0);
        }

        /// <summary>
        /// Decodes one row of bind values from the input stream into rowBuffer and objectValues,
        /// then records the row as lastRowIndex and moves rowIndex on. Each selected column is
        /// processed for its element count. A value is either read according to its type code or,
        /// when its null-bitmap bit is clear, copied from the previous row's slots along with that
        /// row's indicator and length.
        /// </summary>
        public override void Read()
        {
            // Base response handling runs first, so row values are read after whatever base.Read
            // consumes.
            base.Read();
            // Copy source offsets; declared outside the column loop, they are recomputed only for
            // scalar binds being copied while lastRowIndex is not negative.
            int sourceDataOffset = 0;
            int sourceIndicatorOffset = 0;
            int sourceLengthOffset = 0;
            // Tracks the extra byte that old protocols place around a large value: 0 none, 1 after
            // a column whose BufferSize exceeds 4000, 2 on the first smaller column after it.
            int splitState = 0;
            int columnCount;
            // Column count comes from columnFlags when present, else from parameterMap, else from
            // parameters.
            if (this.columnFlags == null)
            {
                if (this.parameterMap != null)
                {
                    columnCount = this.parameterMap.Length;
                }
                else
                {
                    columnCount = this.parameters.Length;
                }
            }
            else
            {
                columnCount = this.columnFlags.Length;
            }
            for (int column = 0; column < columnCount; column++)
            {
                bool copyPrevious = false;
                BindParameterInfo parameter;
                // With a parameter map the null bitmap is not consulted, so every value is read
                // from the stream.
                if (this.parameterMap != null)
                {
                    parameter = this.parameters[this.parameterMap[column]];
                }
                else
                {
                    parameter = this.parameters[column];
                    if (this.nullBitmap != null)
                    {
                        // Column 10 uses byte 1 of the bitmap and mask 1 << 2, that is 4; a zero
                        // byte means copying for all eight columns it covers.
                        byte bits = this.nullBitmap[column >> 3];
                        if (bits == 0 || (bits & 1 << (column & 7)) == 0)
                        {
                            copyPrevious = true;
                        }
                    }
                }
                // Example with buffer sizes 100, 5000, 50, 60: column 1 sets the state to 1 and
                // consumes one byte, column 2 moves it to 2, consumes one byte and resets it to 0,
                // and column 3 reads nothing extra.
                if (this.ProtocolInfo.ProtocolVersion < 8 && !this.streaming)
                {
                    if (parameter.BufferSize > 4000)
                    {
                        splitState = 1;
                    }
                    else if (splitState == 1)
                    {
                        splitState = 2;
                    }
                }
                // A column is decoded only when columnFlags is null or its bit 16 is set; skipped
                // columns consume nothing from the stream and leave their slots as they were.
                if (this.columnFlags == null || (this.columnFlags[column] & 16u) != 0u)
                {
                    int elementCount;
                    // Array binds, or every column when readElementCount is set, carry an Int32
                    // element count in the stream; otherwise exactly one element is read.
                    if (this.readElementCount || parameter.ArrayLength > 0)
                    {
                        elementCount = this.InputReader.ReadInt32();
                        // A non-zero ElementCountOffset receives the first four bytes produced by
                        // BigEndianConverter.a for the count, so the received count is kept in
                        // rowBuffer.
                        if (parameter.ElementCountOffset != 0)
                        {
                            System.Buffer.BlockCopy(BigEndianConverter.a(elementCount), 0, this.rowBuffer, parameter.ElementCountOffset, 4);
                        }
                    }
                    else
                    {
                        elementCount = 1;
                    }
                    // The extra byte precedes this column's elements and is never consumed for
                    // column 0.
                    if (splitState > 0 && column != 0)
                    {
                        this.InputReader.ReadByte();
                        if (splitState == 2)
                        {
                            splitState = 0;
                        }
                    }
                    // A count of zero or less reads no values for this column, and its slots keep
                    // their earlier contents.
                    for (ushort element = 0; element < elementCount; element++)
                    {
                        int dataOffset;
                        int indicatorOffset;
                        int lengthOffset;
                        // Scalar binds index slots by row, array binds by element: Offset 100 with
                        // ValueStride 8 gives data offset 124 for row 3 or for element 3.
                        if (parameter.ArrayLength == 0)
                        {
                            dataOffset = parameter.Offset + this.rowIndex * parameter.ValueStride;
                            indicatorOffset = parameter.Indicator + this.rowIndex * parameter.IndicatorStride;
                            lengthOffset = parameter.LengthOffset + this.rowIndex * parameter.LengthStride;
                            // The copy source is the same parameter's slots in lastRowIndex; for
                            // array binds, or with lastRowIndex at -1, the offsets from before are
                            // kept.
                            if (copyPrevious && this.lastRowIndex >= 0)
                            {
                                sourceDataOffset = parameter.Offset + this.lastRowIndex * parameter.ValueStride;
                                sourceIndicatorOffset = parameter.Indicator + this.lastRowIndex * parameter.IndicatorStride;
                                sourceLengthOffset = parameter.LengthOffset + this.lastRowIndex * parameter.LengthStride;
                            }
                        }
                        else
                        {
                            dataOffset = parameter.Offset + element * parameter.ValueStride;
                            indicatorOffset = parameter.Indicator + element * parameter.IndicatorStride;
                            lengthOffset = parameter.LengthOffset + element * parameter.LengthStride;
                        }
                        short indicator;
                        // A copied value starts from the previous row's indicator, read low byte
                        // first, matching how the indicator slot is written at the end of each
                        // element.
                        if (copyPrevious)
                        {
                            indicator = (short)(this.rowBuffer[sourceIndicatorOffset] + (this.rowBuffer[sourceIndicatorOffset + 1] << 8));
                        }
                        else
                        {
                            indicator = 0;
                        }
                        int length;
                        // A source length offset of 0 means there is no length slot to copy from,
                        // so length starts at 0 and several types then copy BufferSize bytes
                        // instead.
                        if (copyPrevious && sourceLengthOffset != 0)
                        {
                            length = this.rowBuffer[sourceLengthOffset];
                            length += this.rowBuffer[sourceLengthOffset + 1] << 8;
                        }
                        else
                        {
                            length = 0;
                        }
                        // A copied value whose previous indicator is non-zero keeps that indicator
                        // and length, and no data is read or copied for it.
                        if (!copyPrevious || indicator == 0)
                        {
                            bool readsIndicator = false;
                            switch (parameter.TypeCode)
                            {
                                // Types 8 and 24 are not stored in rowBuffer: their bytes are
                                // handed to LobBuffer objects obtained from DefineCallback, and
                                // length counts the total bytes passed.
                                case 8:
                                case 24:
                                    {
                                        length = 0;
                                        if (parameter.DefineCallback != null)
                                        {
                                            int readState = 0;
                                            int chunkState = 0;
                                            // pending counts bytes left in scratch at
                                            // pendingOffset that did not fit the previous callback
                                            // buffer and must open the next one.
                                            int pending = 0;
                                            int pendingOffset = 0;
                                            LobBuffer lob = null;
                                            do
                                            {
                                                // Asks for a fresh buffer each round; any return
                                                // other than -24200, or a null buffer, ends the
                                                // transfer early. The loop otherwise runs until
                                                // readState reaches -1 and no pending bytes remain.
                                                if (parameter.DefineCallback.Invoke(parameter.DefineContext, (IntPtr)column, this.rowIndex, out lob) != -24200 || lob == null)
                                                {
                                                    break;
                                                }
                                                int written;
                                                int available;
                                                // Leftover bytes from the previous round go first,
                                                // and the room left for stream data shrinks by their
                                                // count.
                                                if (pending > 0)
                                                {
                                                    System.Buffer.BlockCopy(this.scratch, pendingOffset, lob.g(), 0, pending);
                                                    written = pending;
                                                    available = lob.g().Length - pending;
                                                    pending = 0;
                                                }
                                                else
                                                {
                                                    written = 0;
                                                    available = lob.g().Length;
                                                }
                                                if (readState != -1)
                                                {
                                                    // ReadChunk appends stream bytes after those already
                                                    // written and sets readState to -1 once the value
                                                    // has been read to its end.
                                                    written += this.InputReader.ReadChunk(lob.g(), written, available, ref readState, ref chunkState);
                                                    if (written > 0)
                                                    {
                                                        lob.b(0);
                                                    }
                                                    if (readState != -1)
                                                    {
                                                        // When the buffer still has room, up to 256 more
                                                        // bytes go into scratch, the room is filled from its
                                                        // start and the rest waits. A 100-byte buffer
                                                        // holding 90 bytes, with 40 bytes read, receives 10
                                                        // of them, and 30 stay pending from scratch offset
                                                        // 10.
                                                        if (lob.g().Length - written > 0)
                                                        {
                                                            pending = this.InputReader.ReadChunk(this.scratch, 0, 256, ref readState, ref chunkState);
                                                            pendingOffset = lob.g().Length - written;
                                                            System.Buffer.BlockCopy(this.scratch, 0, lob.g(), written, pendingOffset);
                                                            pending -= pendingOffset;
                                                            written += pendingOffset;
                                                        }
                                                        else
                                                        {
                                                            pending = 0;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // At the end of the value lob.c is given the byte
                                                        // count of the buffer just filled.
                                                        pending = 0;
                                                        lob.c(written);
                                                    }
                                                }
                                                length += written;
                                            }
                                            while (readState != -1 || pending > 0);
                                            // For type 8 under a Unicode NCHAR character set, the
                                            // final buffer's bytes from f() are decoded as UTF-8
                                            // and re-encoded before going back through b. The
                                            // result is UTF-16 little-endian when IsNCharUtf16 is
                                            // set, and ClientNEncoding otherwise.
                                            if (OracleHelper.IsUnicodeCharsetId((int)this.ProtocolInfo.ClientNCharsetId) && parameter.TypeCode == 8 && lob != null)
                                            {
                                                byte[] utf8Bytes = lob.f();
                                                string text = Encoding.UTF8.GetString(utf8Bytes, 0, utf8Bytes.Length);
                                                byte[] converted;
                                                if (this.ProtocolInfo.IsNCharUtf16)
                                                {
                                                    converted = new byte[text.Length * 2];
                                                    Encoding.Unicode.GetBytes(text, 0, text.Length, converted, 0);
                                                }
                                                else
                                                {
                                                    converted = this.ProtocolInfo.ClientNEncoding.GetBytes(text);
                                                }
                                                lob.b(converted);
                                            }
                                            // The indicator follows the value data; in batch
                                            // streaming mode one more Int16 follows and is
                                            // discarded.
                                            indicator = this.InputReader.ReadInt16();
                                            if (this.batchMode && this.streaming)
                                            {
                                                this.InputReader.ReadInt16();
                                            }
                                            lob.b((int)indicator);
                                        }
                                        else
                                        {
                                            // Without a DefineCallback nothing is read from the
                                            // stream for this value and its indicator becomes -1.
                                            indicator = -1;
                                        }
                                        break;
                                    }
                                // Types 102 and 116 keep a two-byte value in rowBuffer, low byte
                                // at dataOffset; copies take BufferSize bytes or length bytes
                                // depending on whether the parameter has a length slot.
                                case 102:
                                case 116:
                                    {
                                        if (copyPrevious)
                                        {
                                            if (sourceLengthOffset == 0)
                                            {
                                                System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, parameter.BufferSize);
                                            }
                                            else
                                            {
                                                System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, length);
                                            }
                                            break;
                                        }
                                        // In batch mode a description block is skipped first and
                                        // the value arrives as an Int16; length is 1, or 2 when
                                        // the high byte is non-zero.
                                        if (this.BatchMode)
                                        {
                                            this.SkipCursorDescription(this.rowBuffer, dataOffset);
                                            short cursor = this.InputReader.ReadInt16();
                                            this.rowBuffer[dataOffset] = (byte)cursor;
                                            this.rowBuffer[dataOffset + 1] = (byte)(cursor >> 8);
                                            length = 1;
                                            if (this.rowBuffer[dataOffset + 1] != 0)
                                            {
                                                length++;
                                            }
                                            // The indicator is read from the stream unless fast
                                            // auth and streaming are both on; then a positive
                                            // value gives 0 and anything else gives -1.
                                            if (!this.ProtocolInfo.IsFastAuthAllowed || !this.streaming)
                                            {
                                                indicator = this.InputReader.ReadInt16();
                                            }
                                            else if (cursor > 0)
                                            {
                                                indicator = 0;
                                            }
                                            else
                                            {
                                                indicator = -1;
                                            }
                                            // Without fast auth, streaming adds one more Int16
                                            // that is read and dropped.
                                            if (!this.ProtocolInfo.IsFastAuthAllowed && this.streaming)
                                            {
                                                this.InputReader.ReadInt16();
                                            }
                                            break;
                                        }
                                        // Outside batch mode the value arrives as a count byte
                                        // followed by up to two bytes, high byte first, and then
                                        // an Int16 indicator; this is the inverse of Write's
                                        // encoding for these types.
                                        length = this.InputReader.ReadInto(this.scratch, 0, 256);
                                        indicator = this.InputReader.ReadInt16();
                                        // {2, 1, 44} stores 44 and then 1, the value 300, and
                                        // Write turns those bytes back into {2, 1, 44}. A zero
                                        // value sent as one or two zero bytes clears both bytes
                                        // with indicator -1, and any other form throws
                                        // OracleException 1000.
                                        if (this.scratch[0] == 1)
                                        {
                                            this.rowBuffer[dataOffset] = this.scratch[1];
                                            this.rowBuffer[dataOffset + 1] = 0;
                                        }
                                        else if (this.scratch[0] == 2)
                                        {
                                            this.rowBuffer[dataOffset] = this.scratch[2];
                                            this.rowBuffer[dataOffset + 1] = this.scratch[1];
                                        }
                                        else if (length == 2 && this.scratch[0] == 0 && this.scratch[1] == 0 || length == 1 && this.scratch[0] == 0)
                                        {
                                            this.rowBuffer[dataOffset] = 0;
                                            this.rowBuffer[dataOffset + 1] = 0;
                                            indicator = -1;
                                        }
                                        else
                                        {
                                            throw new OracleException(1000, "ORA-01000: maximum open cursors exceeded");
                                        }
                                        break;
                                    }
                                // Types 112 to 114 store a four-byte header at dataOffset, two
                                // bytes from the type code and two from the received length,
                                // followed by up to 512 received bytes at dataOffset + 4.
                                case 112:
                                case 113:
                                case 114:
                                    {
                                        if (copyPrevious)
                                        {
                                            if (sourceLengthOffset == 0)
                                            {
                                                System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, parameter.BufferSize);
                                            }
                                            else
                                            {
                                                System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, length + 4);
                                            }
                                            this.objectValues[dataOffset] = this.objectValues[sourceDataOffset];
                                            break;
                                        }
                                        // A zero UInt32 means no value: length 0 and indicator -1,
                                        // with no payload read.
                                        if (this.InputReader.ReadUInt32() > 0u)
                                        {
                                            // On protocol 11 or later with a positive
                                            // collectionOption, ByteBufferWriter.a reads from the
                                            // stream first and its result is kept in objectValues
                                            // under this data offset.
                                            if (this.ProtocolInfo.ProtocolVersion >= 11 && this.collectionOption > 0)
                                            {
                                                this.objectValues[dataOffset] = ByteBufferWriter.a(this.InputReader, this.collectionOption, parameter.TypeCode);
                                            }
                                            length = this.InputReader.ReadInto(this.rowBuffer, dataOffset + 4, 512);
                                            System.Buffer.BlockCopy(BigEndianConverter.a(parameter.TypeCode), 0, this.rowBuffer, dataOffset, 2);
                                            System.Buffer.BlockCopy(BigEndianConverter.a(length), 0, this.rowBuffer, dataOffset + 2, 2);
                                            // The first two received bytes give a big-endian size,
                                            // plus 2: bytes 0x00 0x10 give 18, and a value of
                                            // length 18 then has dataOffset + 7 to dataOffset + 17
                                            // scanned.
                                            int locatorLength = (this.rowBuffer[dataOffset + 4] << 8) + this.rowBuffer[dataOffset + 5] + 2;
                                            indicator = -1;
                                            // The indicator becomes 0 only when the length lies
                                            // between 4 and that size and at least one scanned
                                            // byte is non-zero; otherwise it stays -1.
                                            if (length > 3 && length <= locatorLength)
                                            {
                                                for (int position = dataOffset + 7; position < dataOffset + locatorLength; position++)
                                                {
                                                    if (this.rowBuffer[position] != 0)
                                                    {
                                                        indicator = 0;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            length = 0;
                                            indicator = -1;
                                        }
                                        // The computed indicator survives only when fast auth,
                                        // batch mode and streaming are all on; otherwise the
                                        // stream's Int16 replaces it.
                                        if (!this.ProtocolInfo.IsFastAuthAllowed || !this.batchMode || !this.streaming)
                                        {
                                            indicator = this.InputReader.ReadInt16();
                                        }
                                        // Without fast auth, batch streaming sends one more Int16
                                        // that is discarded.
                                        if (!this.ProtocolInfo.IsFastAuthAllowed && this.batchMode && this.streaming)
                                        {
                                            this.InputReader.ReadInt16();
                                        }
                                        break;
                                    }
                                // Type 108 skips three blobs and two UInt16 fields around a UInt32
                                // length, then keeps the chunked bytes, or null for length 0, in
                                // objectValues; Write emits the same field order.
                                case 108:
                                    {
                                        if (copyPrevious)
                                        {
                                            this.objectValues[dataOffset] = this.objectValues[sourceDataOffset];
                                            break;
                                        }
                                        this.InputReader.ReadBlob();
                                        this.InputReader.ReadBlob();
                                        this.InputReader.ReadBlob();
                                        this.InputReader.ReadUInt16();
                                        uint valueLength = this.InputReader.ReadUInt32();
                                        this.InputReader.ReadUInt16();
                                        byte[] value;
                                        if (valueLength > 0u)
                                        {
                                            value = this.InputReader.ReadChunkedBytes();
                                        }
                                        else
                                        {
                                            value = null;
                                        }
                                        this.objectValues[dataOffset] = value;
                                        // Length and indicator are fixed at 0 for this type, so
                                        // the trailing Int16 fields are read only to keep the
                                        // stream position right.
                                        length = 0;
                                        indicator = 0;
                                        if (!this.ProtocolInfo.IsFastAuthAllowed || !this.batchMode || !this.streaming)
                                        {
                                            this.InputReader.ReadInt16();
                                        }
                                        if (!this.ProtocolInfo.IsFastAuthAllowed && this.batchMode && this.streaming)
                                        {
                                            this.InputReader.ReadInt16();
                                        }
                                        break;
                                    }
                                // Type 110 keeps its chunked bytes in objectValues with indicator
                                // 0, dropping trailing Int16 fields under the same rules as type
                                // 108.
                                case 110:
                                    {
                                        if (copyPrevious)
                                        {
                                            this.objectValues[dataOffset] = this.objectValues[sourceDataOffset];
                                            break;
                                        }
                                        byte[] value = this.InputReader.ReadChunkedBytes();
                                        this.objectValues[dataOffset] = value;
                                        length = 0;
                                        indicator = 0;
                                        if (!this.ProtocolInfo.IsFastAuthAllowed || !this.batchMode || !this.streaming)
                                        {
                                            this.InputReader.ReadInt16();
                                        }
                                        if (!this.ProtocolInfo.IsFastAuthAllowed && this.batchMode && this.streaming)
                                        {
                                            this.InputReader.ReadInt16();
                                        }
                                        break;
                                    }
                                // Every type handled below gets its indicator from the shared
                                // block after this switch, not from inside its case.
                                default:
                                    readsIndicator = true;
                                    // In batch streaming mode a parameter with CharLength 0 or
                                    // less has no data in the stream; length 0 then yields
                                    // indicator -1 unless the stream's indicator is 3105.
                                    if (this.batchMode && this.streaming && parameter.CharLength <= 0)
                                    {
                                        length = 0;
                                    }
                                    else
                                    {
                                        switch (parameter.TypeCode)
                                        {
                                            // Character types become a string in objectValues, and
                                            // length becomes its character count, not its byte
                                            // count.
                                            case 1:
                                            case 5:
                                            case 96:
                                            case 97:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        this.objectValues[dataOffset] = this.objectValues[sourceDataOffset];
                                                        break;
                                                    }
                                                    byte[] textBytes = this.InputReader.ReadChunkedBytes();
                                                    if (textBytes == null)
                                                    {
                                                        length = 0;
                                                    }
                                                    else
                                                    {
                                                        length = textBytes.Length;
                                                    }
                                                    if (length <= 0)
                                                    {
                                                        break;
                                                    }
                                                    Encoding encoding;
                                                    // CharsetForm 2 decodes with ClientEncoding; any
                                                    // other form uses UTF-8 when IsNCharUtf16 is set and
                                                    // the process default encoding otherwise.
                                                    if (parameter.CharsetForm == 2)
                                                    {
                                                        encoding = this.ProtocolInfo.ClientEncoding;
                                                    }
                                                    else if (!this.ProtocolInfo.IsNCharUtf16)
                                                    {
                                                        encoding = Encoding.Default;
                                                    }
                                                    else
                                                    {
                                                        encoding = Encoding.UTF8;
                                                    }
                                                    string text = encoding.GetString(textBytes, 0, textBytes.Length);
                                                    length = text.Length;
                                                    // Text longer than CharLength is cut: CharLength 5
                                                    // and "abcdefg" store "abcde" with length 5.
                                                    if (length > parameter.CharLength)
                                                    {
                                                        length = parameter.CharLength;
                                                        text = text.Substring(0, length);
                                                    }
                                                    this.objectValues[dataOffset] = text;
                                                    break;
                                                }
                                            // Types 11, 104 and 208 are stored as strings in
                                            // objectValues, with length set to the string length,
                                            // or 0 when no id arrived.
                                            case 11:
                                            case 104:
                                            case 208:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        this.objectValues[dataOffset] = this.objectValues[sourceDataOffset];
                                                        break;
                                                    }
                                                    string rowId = null;
                                                    if (this.batchMode)
                                                    {
                                                        // Types 104 and 208 preset Tag to 255. A returned
                                                        // byte array is formatted with FormatPrefixed, and a
                                                        // Tag of 0 after the call makes the descriptor
                                                        // itself the source for FormatRawGuid.
                                                        if (parameter.TypeCode == 104 || parameter.TypeCode == 208)
                                                        {
                                                            IdFormatter.RawGuid rawId = default(IdFormatter.RawGuid);
                                                            rawId.Tag = 255;
                                                            byte[] rowIdBytes = this.InputReader.ReadDescriptorInto(ref rawId);
                                                            if (rowIdBytes != null)
                                                            {
                                                                rowId = IdFormatter.FormatPrefixed(rowIdBytes, rowIdBytes.Length);
                                                            }
                                                            else if (rawId.Tag == 0)
                                                            {
                                                                rowId = IdFormatter.FormatRawGuid(rawId);
                                                            }
                                                        }
                                                        else if (this.InputReader.ReadByte() > 0)
                                                        {
                                                            // Type 11 in batch mode reads a descriptor only when
                                                            // the flag byte just read is positive.
                                                            rowId = IdFormatter.FormatRawGuid(this.InputReader.ReadDescriptor());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Outside batch mode the id arrives as chunked bytes
                                                        // decoded with the encoding from CharsetMapper.a().
                                                        byte[] rowIdText = this.InputReader.ReadChunkedBytes();
                                                        if (rowIdText != null)
                                                        {
                                                            rowId = CharsetMapper.a().GetString(rowIdText, 0, rowIdText.Length);
                                                        }
                                                    }
                                                    if (rowId != null)
                                                    {
                                                        length = rowId.Length;
                                                    }
                                                    else
                                                    {
                                                        length = 0;
                                                    }
                                                    this.objectValues[dataOffset] = rowId;
                                                    break;
                                                }
                                            // Type 3 stores a signed integer whose width follows
                                            // BufferSize (8, 4, 2 or 1 bytes), least significant
                                            // byte at dataOffset; a magnitude beyond the width's
                                            // positive maximum throws OverflowException.
                                            case 3:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        if (sourceLengthOffset == 0)
                                                        {
                                                            System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, parameter.BufferSize);
                                                        }
                                                        else
                                                        {
                                                            System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, length);
                                                        }
                                                        break;
                                                    }
                                                    length = this.InputReader.ReadInto(this.scratch, 0, 256);
                                                    // An empty value leaves the data bytes as they were,
                                                    // and the shared block below then sets indicator -1
                                                    // unless 3105 arrives.
                                                    if (length <= 0)
                                                    {
                                                        break;
                                                    }
                                                    int sign;
                                                    // Magnitudes up to Int64.MaxValue are accepted, so
                                                    // this width reads values from -(2^63 - 1) to 2^63 -
                                                    // 1.
                                                    if (parameter.BufferSize >= 8)
                                                    {
                                                        ulong magnitude = OracleNumber2.a(this.scratch, 0, length, out sign);
                                                        if (magnitude > 9223372036854775807uL)
                                                        {
                                                            throw new OverflowException("Value was either too large or too small for an Int64.");
                                                        }
                                                        long value;
                                                        if (sign < 0)
                                                        {
                                                            value = -(long)magnitude;
                                                        }
                                                        else
                                                        {
                                                            value = (long)magnitude;
                                                        }
                                                        this.rowBuffer[dataOffset + 7] = (byte)(value >> 56);
                                                        this.rowBuffer[dataOffset + 6] = (byte)(value >> 48);
                                                        this.rowBuffer[dataOffset + 5] = (byte)(value >> 40);
                                                        this.rowBuffer[dataOffset + 4] = (byte)(value >> 32);
                                                        this.rowBuffer[dataOffset + 3] = (byte)(value >> 24);
                                                        this.rowBuffer[dataOffset + 2] = (byte)(value >> 16);
                                                        this.rowBuffer[dataOffset + 1] = (byte)(value >> 8);
                                                        this.rowBuffer[dataOffset] = (byte)value;
                                                    }
                                                    else if (parameter.BufferSize >= 4)
                                                    {
                                                        uint magnitude = OracleNumber2.b(this.scratch, 0, length, out sign);
                                                        if (magnitude > 2147483647u)
                                                        {
                                                            throw new OverflowException("Value was either too large or too small for an Int32.");
                                                        }
                                                        int value;
                                                        if (sign < 0)
                                                        {
                                                            value = -(int)magnitude;
                                                        }
                                                        else
                                                        {
                                                            value = (int)magnitude;
                                                        }
                                                        this.rowBuffer[dataOffset + 3] = (byte)(value >> 24);
                                                        this.rowBuffer[dataOffset + 2] = (byte)(value >> 16);
                                                        this.rowBuffer[dataOffset + 1] = (byte)(value >> 8);
                                                        this.rowBuffer[dataOffset] = (byte)value;
                                                    }
                                                    else if (parameter.BufferSize >= 2)
                                                    {
                                                        // Two-byte example: magnitude 2 with a negative sign
                                                        // gives -2, stored as 0xFE at dataOffset and 0xFF
                                                        // after it.
                                                        uint magnitude = OracleNumber2.b(this.scratch, 0, length, out sign);
                                                        if (magnitude > 32767u)
                                                        {
                                                            throw new OverflowException("Value was either too large or too small for an Int16.");
                                                        }
                                                        int value;
                                                        if (sign < 0)
                                                        {
                                                            value = -(int)magnitude;
                                                        }
                                                        else
                                                        {
                                                            value = (int)magnitude;
                                                        }
                                                        this.rowBuffer[dataOffset + 1] = (byte)(value >> 8);
                                                        this.rowBuffer[dataOffset] = (byte)value;
                                                    }
                                                    else
                                                    {
                                                        // A single byte takes magnitudes up to 127, with
                                                        // negative values stored in two's complement.
                                                        uint magnitude = OracleNumber2.b(this.scratch, 0, length, out sign);
                                                        if (magnitude > 127u)
                                                        {
                                                            throw new OverflowException("Value was either too large or too small for an Int8.");
                                                        }
                                                        int value;
                                                        if (sign < 0)
                                                        {
                                                            value = -(int)magnitude;
                                                        }
                                                        else
                                                        {
                                                            value = (int)magnitude;
                                                        }
                                                        this.rowBuffer[dataOffset] = (byte)value;
                                                    }
                                                    break;
                                                }
                                            // Type 68 stores an unsigned integer in the same
                                            // widths and byte order as type 3; any negative sign
                                            // throws instead of being range-checked.
                                            case 68:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        if (sourceLengthOffset == 0)
                                                        {
                                                            System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, parameter.BufferSize);
                                                        }
                                                        else
                                                        {
                                                            System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, length);
                                                        }
                                                        break;
                                                    }
                                                    length = this.InputReader.ReadInto(this.scratch, 0, 256);
                                                    if (length <= 0)
                                                    {
                                                        break;
                                                    }
                                                    int sign;
                                                    if (parameter.BufferSize >= 8)
                                                    {
                                                        ulong value = OracleNumber2.a(this.scratch, 0, length, out sign);
                                                        if (sign < 0)
                                                        {
                                                            throw new OverflowException("Value can't be negative for UInt64.");
                                                        }
                                                        this.rowBuffer[dataOffset + 7] = (byte)(value >> 56);
                                                        this.rowBuffer[dataOffset + 6] = (byte)(value >> 48);
                                                        this.rowBuffer[dataOffset + 5] = (byte)(value >> 40);
                                                        this.rowBuffer[dataOffset + 4] = (byte)(value >> 32);
                                                        this.rowBuffer[dataOffset + 3] = (byte)(value >> 24);
                                                        this.rowBuffer[dataOffset + 2] = (byte)(value >> 16);
                                                        this.rowBuffer[dataOffset + 1] = (byte)(value >> 8);
                                                        this.rowBuffer[dataOffset] = (byte)value;
                                                    }
                                                    else if (parameter.BufferSize >= 4)
                                                    {
                                                        uint value = OracleNumber2.b(this.scratch, 0, length, out sign);
                                                        if (sign < 0)
                                                        {
                                                            throw new OverflowException("Value can't be negative for UInt32.");
                                                        }
                                                        this.rowBuffer[dataOffset + 3] = (byte)(value >> 24);
                                                        this.rowBuffer[dataOffset + 2] = (byte)(value >> 16);
                                                        this.rowBuffer[dataOffset + 1] = (byte)(value >> 8);
                                                        this.rowBuffer[dataOffset] = (byte)value;
                                                    }
                                                    else if (parameter.BufferSize >= 2)
                                                    {
                                                        uint value = (ushort)OracleNumber2.b(this.scratch, 0, length, out sign);
                                                        if (sign < 0)
                                                        {
                                                            throw new OverflowException("Value can't be negative for UInt16.");
                                                        }
                                                        this.rowBuffer[dataOffset + 1] = (byte)(value >> 8);
                                                        this.rowBuffer[dataOffset] = (byte)value;
                                                    }
                                                    else
                                                    {
                                                        uint value = (ushort)OracleNumber2.b(this.scratch, 0, length, out sign);
                                                        if (sign < 0)
                                                        {
                                                            throw new OverflowException("Value can't be negative for UInt8.");
                                                        }
                                                        this.rowBuffer[dataOffset] = (byte)value;
                                                    }
                                                    break;
                                                }
                                            // Type 4 always occupies 8 bytes, filled from
                                            // BigEndianConverter.a applied to the OracleNumber2.a
                                            // result; copies take 8 bytes whatever the length.
                                            case 4:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, 8);
                                                        break;
                                                    }
                                                    length = this.InputReader.ReadInto(this.scratch, 0, 256);
                                                    if (length <= 0)
                                                    {
                                                        break;
                                                    }
                                                    System.Buffer.BlockCopy(BigEndianConverter.a(OracleNumber2.a(this.scratch, 0, length)), 0, this.rowBuffer, dataOffset, 8);
                                                    break;
                                                }
                                            // Types 2 and 6 keep a length byte at dataOffset with
                                            // the bytes after it, so a copy takes the stored
                                            // length plus one; a zero length leaves the prefix
                                            // byte unchanged.
                                            case 2:
                                            case 6:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        length = this.rowBuffer[sourceDataOffset];
                                                        System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, length + 1);
                                                        break;
                                                    }
                                                    length = this.InputReader.ReadInto(this.rowBuffer, dataOffset + 1, 256);
                                                    if (length > 0)
                                                    {
                                                        this.rowBuffer[dataOffset] = (byte)length;
                                                    }
                                                    break;
                                                }
                                            // Type 21 fills 4 bytes from
                                            // DataValueConverter.ReadBinaryFloat passed through
                                            // BigEndianConverter.a; type 22 below fills 8 bytes
                                            // the same way with ReadBinaryDouble.
                                            case 21:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, 4);
                                                        break;
                                                    }
                                                    length = this.InputReader.ReadInto(this.scratch, 0, 256);
                                                    if (length > 0)
                                                    {
                                                        System.Buffer.BlockCopy(BigEndianConverter.a(DataValueConverter.ReadBinaryFloat(this.scratch, 0)), 0, this.rowBuffer, dataOffset, 4);
                                                    }
                                                    break;
                                                }
                                            case 22:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, 8);
                                                        break;
                                                    }
                                                    length = this.InputReader.ReadInto(this.scratch, 0, 256);
                                                    if (length > 0)
                                                    {
                                                        System.Buffer.BlockCopy(BigEndianConverter.a(DataValueConverter.ReadBinaryDouble(this.scratch, 0)), 0, this.rowBuffer, dataOffset, 8);
                                                    }
                                                    break;
                                                }
                                            // Type 156 is received raw at dataOffset and then
                                            // rewritten. Bytes 0 and 1, each offset by 100, become
                                            // one 16-bit number stored low byte first, and bytes 4
                                            // to 6 are lowered by one. Received 105 and 107 give 5
                                            // * 100 + 7 = 507, stored as 251 then 1; Write
                                            // reverses this.
                                            case 156:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        if (sourceLengthOffset == 0)
                                                        {
                                                            System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, parameter.BufferSize);
                                                        }
                                                        else
                                                        {
                                                            System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, length);
                                                        }
                                                        break;
                                                    }
                                                    length = this.InputReader.ReadInto(this.rowBuffer, dataOffset, 256);
                                                    if (length > 0)
                                                    {
                                                        int year = (this.rowBuffer[dataOffset] - 100) * 100 + this.rowBuffer[dataOffset + 1] - 100;
                                                        this.rowBuffer[dataOffset] = (byte)year;
                                                        this.rowBuffer[dataOffset + 1] = (byte)(year >> 8);
                                                        this.rowBuffer[dataOffset + 4] = (byte)(this.rowBuffer[dataOffset + 4] - 1);
                                                        this.rowBuffer[dataOffset + 5] = (byte)(this.rowBuffer[dataOffset + 5] - 1);
                                                        this.rowBuffer[dataOffset + 6] = (byte)(this.rowBuffer[dataOffset + 6] - 1);
                                                    }
                                                    break;
                                                }
                                            // Types 187, 188 and 232 keep a length prefix at
                                            // dataOffset with the received bytes after it.
                                            case 187:
                                            case 188:
                                            case 232:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        length = this.rowBuffer[sourceDataOffset];
                                                        System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, length + 1);
                                                        break;
                                                    }
                                                    length = this.InputReader.ReadInto(this.rowBuffer, dataOffset + 1, 256);
                                                    if (length > 0)
                                                    {
                                                        // A type 232 value of 11 bytes or fewer is
                                                        // zero-filled up to position 11 and given the two
                                                        // marker bytes at 12 and 13, making its length 13. A
                                                        // length of 7 zeroes positions 8 to 11; a marker of
                                                        // exactly (20, 60) skips this.
                                                        if (parameter.TypeCode == 232 && length <= 11)
                                                        {
                                                            if (this.marker[0] != 20 || this.marker[1] != 60)
                                                            {
                                                                for (int position = length + 1; position <= 11; position++)
                                                                {
                                                                    this.rowBuffer[dataOffset + position] = 0;
                                                                }
                                                                this.rowBuffer[dataOffset + 12] = this.marker[0];
                                                                this.rowBuffer[dataOffset + 13] = this.marker[1];
                                                                length = 13;
                                                            }
                                                        }
                                                        this.rowBuffer[dataOffset] = (byte)length;
                                                    }
                                                    break;
                                                }
                                            // Types 189 and 190 are received directly at
                                            // dataOffset with no prefix, so only the length slot
                                            // records their size.
                                            case 189:
                                            case 190:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        if (sourceLengthOffset == 0)
                                                        {
                                                            System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, parameter.BufferSize);
                                                        }
                                                        else
                                                        {
                                                            System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, length);
                                                        }
                                                        break;
                                                    }
                                                    length = this.InputReader.ReadInto(this.rowBuffer, dataOffset, 256);
                                                    break;
                                                }
                                            // Other types are copied raw into rowBuffer, cut to
                                            // BufferSize: 300 received bytes with BufferSize 256
                                            // store 256 bytes and set length 256.
                                            default:
                                                {
                                                    if (copyPrevious)
                                                    {
                                                        if (sourceLengthOffset == 0)
                                                        {
                                                            System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, parameter.BufferSize);
                                                        }
                                                        else
                                                        {
                                                            System.Buffer.BlockCopy(this.rowBuffer, sourceDataOffset, this.rowBuffer, dataOffset, length);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        byte[] raw = this.InputReader.ReadChunkedBytes();
                                                        if (raw == null)
                                                        {
                                                            length = 0;
                                                        }
                                                        else
                                                        {
                                                            length = raw.Length;
                                                        }
                                                        if (length >= parameter.BufferSize)
                                                        {
                                                            length = parameter.BufferSize;
                                                        }
                                                        if (raw != null)
                                                        {
                                                            System.Buffer.BlockCopy(raw, 0, this.rowBuffer, dataOffset, length);
                                                        }
                                                    }
                                                    break;
                                                }
                                        }
                                    }
                                    break;
                            }
                            // The indicator is read from the stream unless fast auth, batch mode
                            // and streaming are all on; then a non-zero length gives 0 and a zero
                            // length gives -1.
                            if (readsIndicator && !copyPrevious)
                            {
                                if (!this.ProtocolInfo.IsFastAuthAllowed || !this.batchMode || !this.streaming)
                                {
                                    indicator = this.InputReader.ReadInt16();
                                }
                                else if (length > 0)
                                {
                                    indicator = 0;
                                }
                                else
                                {
                                    indicator = -1;
                                }
                                // Without fast auth, batch streaming adds one more Int16 that is
                                // dropped.
                                if (!this.ProtocolInfo.IsFastAuthAllowed && this.batchMode && this.streaming)
                                {
                                    this.InputReader.ReadInt16();
                                }
                                // An empty value always ends with indicator -1 unless the stream
                                // sent 3105.
                                if (indicator != 3105 && length == 0)
                                {
                                    indicator = -1;
                                }
                            }
                        }
                        // Indicator 3105 leaves both the indicator slot and the length slot
                        // unwritten. Otherwise each is stored low byte first when the parameter
                        // has it (Indicator not negative, LengthOffset positive), with length cut
                        // to 16 bits.
                        if (indicator != 3105)
                        {
                            if (parameter.Indicator >= 0)
                            {
                                this.rowBuffer[indicatorOffset] = (byte)indicator;
                                this.rowBuffer[indicatorOffset + 1] = (byte)(indicator >> 8);
                            }
                            if (parameter.LengthOffset > 0)
                            {
                                this.rowBuffer[lengthOffset] = (byte)length;
                                this.rowBuffer[lengthOffset + 1] = (byte)(length >> 8);
                            }
                        }
                    }
                }
            }
            // lastRowIndex is taken before the increment so the next Read copies from the row just
            // filled.
            this.lastRowIndex = this.rowIndex;
            this.rowIndex++;
        }

        /// <summary>
        /// Reads a description block from the stream and drops every field, leaving the reader at
        /// the Int16 that Read's batch cursor path takes next. The layout follows
        /// ProtocolInfo.ProtocolVersion: per-column fields grow at versions 9 and 12, and the
        /// trailing fields at 9, 10 and 11.
        /// </summary>
        private void SkipCursorDescription(byte[] target, int offset)
        {
            this.InputReader.ReadSByte();
            this.InputReader.ReadUInt16();
            // The column count decides how many descriptors follow; zero or a negative count skips
            // the per-column part, including the byte before it.
            short columnCount = this.InputReader.ReadInt16();
            if (columnCount > 0)
            {
                this.InputReader.ReadSByte();
                for (short index = 0; index < columnCount; index++)
                {
                    // Each column descriptor is parsed by OracleBindMessage.ReadBind into a fresh
                    // local struct that is then thrown away, only to move the stream past it.
                    BindParameterInfo fieldDescriptor = default(BindParameterInfo);
                    OracleBindMessage message = new OracleBindMessage(this.ProtocolInfo);
                    message.ReadBind(ref fieldDescriptor);
                    this.InputReader.ReadByte();
                    this.InputReader.ReadByte();
                    this.InputReader.ReadOptionalBlob();
                    this.InputReader.ReadBlob();
                    this.InputReader.ReadBlob();
                    if (this.ProtocolInfo.ProtocolVersion >= 9)
                    {
                        this.InputReader.ReadUInt16();
                        if (this.ProtocolInfo.ProtocolVersion >= 12)
                        {
                            this.InputReader.ReadUInt32();
                        }
                    }
                }
            }
            this.InputReader.ReadBlob();
            if (this.ProtocolInfo.ProtocolVersion >= 9)
            {
                this.InputReader.ReadInt32();
                this.InputReader.ReadInt32();
                if (this.ProtocolInfo.ProtocolVersion >= 10)
                {
                    this.InputReader.ReadInt32();
                    this.InputReader.ReadInt32();
                    if (this.ProtocolInfo.ProtocolVersion >= 11)
                    {
                        this.InputReader.ReadBlob();
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether BufferSize, or BufferSize times the server character set's maximum
        /// character width, goes over limit. The width check applies only when CharsetForm is not 2
        /// and ClientNCharsetId differs from ServerCharsetId, with the width capped at 3.
        /// BufferSize 2000 with a width of 4 and limit 4000 gives 2000 * 3 = 6000, so true.
        /// </summary>
        private bool ExceedsLimit(ref BindParameterInfo parameter, int limit)
        {
            if (parameter.BufferSize > limit)
            {
                return true;
            }
            if (parameter.CharsetForm != 2 && this.ProtocolInfo.ClientNCharsetId != this.ProtocolInfo.ServerCharsetId)
            {
                int maxCharLength = OracleHelper.GetMaxCharLength(this.ProtocolInfo.ServerCharsetId);
                if (maxCharLength > 3)
                {
                    maxCharLength = 3;
                }
                if (parameter.BufferSize * maxCharLength > limit)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether Write holds a value back until every other value of the row has been
        /// written. Only type codes 1, 5, 96, 97, 8 and 24 can be deferred, and never under
        /// BindKind Kind8 or Kind9.
        /// </summary>
        private bool IsDeferred(ref BindParameterInfo parameter)
        {
            if (this.bindKind == BindKind.Kind9 || this.bindKind == BindKind.Kind8)
            {
                return false;
            }
            switch (parameter.TypeCode)
            {
                case 1:
                case 5:
                case 96:
                case 97:
                    {
                        // Protocol 15 and later compare BufferSize alone against
                        // ProtocolInfo.SerialNumber; earlier versions also apply ExceedsLimit's
                        // character-width check.
                        if (this.ProtocolInfo.ProtocolVersion >= 15)
                        {
                            return parameter.BufferSize > this.ProtocolInfo.SerialNumber;
                        }
                        return this.ExceedsLimit(ref parameter, this.ProtocolInfo.SerialNumber);
                    }
                case 8:
                    {
                        // Type 8 uses ProtocolInfo.SessionId as its limit, with the width check
                        // only when BufferSize equals CharLength; type 24 compares BufferSize
                        // alone.
                        if (parameter.BufferSize == parameter.CharLength)
                        {
                            return this.ExceedsLimit(ref parameter, this.ProtocolInfo.SessionId);
                        }
                        return parameter.BufferSize > this.ProtocolInfo.SessionId;
                    }
                case 24:
                    return parameter.BufferSize > this.ProtocolInfo.SessionId;
            }
            return false;
        }

        /// <summary>
        /// Encodes the current row of rowBuffer and objectValues to OutputWriter, starting with the
        /// byte 7, then advances rowIndex. Columns go out in order, each element encoded by type
        /// code; values for which IsDeferred is true are queued and written after the loop in queue
        /// order.
        /// </summary>
        public override void Write()
        {
            List<DeferredColumn> deferred = new List<DeferredColumn>();
            this.OutputWriter.WriteByte((byte)7);
            int columnCount;
            // Unlike Read, parameterMap plays no part here; columns come from columnFlags or
            // parameters, and a flagged column is sent only when bit 32 is set.
            if (this.columnFlags == null)
            {
                columnCount = this.parameters.Length;
            }
            else
            {
                columnCount = this.columnFlags.Length;
            }
            for (int column = 0; column < columnCount; column++)
            {
                if (this.columnFlags == null || (this.columnFlags[column] & 32u) != 0u)
                {
                    BindParameterInfo parameter = this.parameters[column];
                    int elementCount;
                    // Array binds write ArrayLength and then ElementCount elements; type code 0
                    // sends nothing for the column, and every other type sends one element.
                    if (parameter.ElementCount > 0)
                    {
                        this.OutputWriter.WriteInt32(parameter.ArrayLength);
                        elementCount = parameter.ElementCount;
                    }
                    else if (parameter.TypeCode == 0)
                    {
                        elementCount = 0;
                    }
                    else
                    {
                        elementCount = 1;
                    }
                    for (ushort element = 0; element < elementCount; element++)
                    {
                        int dataOffset;
                        int indicatorOffset;
                        // Slots are found as in Read: scalar binds by rowIndex, array binds by
                        // element.
                        if (parameter.ArrayLength == 0)
                        {
                            dataOffset = parameter.Offset + this.rowIndex * parameter.ValueStride;
                            indicatorOffset = parameter.Indicator + this.rowIndex * parameter.IndicatorStride;
                        }
                        else
                        {
                            dataOffset = parameter.Offset + element * parameter.ValueStride;
                            indicatorOffset = parameter.Indicator + element * parameter.IndicatorStride;
                        }
                        int length = 0;
                        int offset = 0;
                        byte[] data;
                        switch (parameter.TypeCode)
                        {
                            // Types 102 and 116 are sent as a count byte followed by the non-zero
                            // bytes, high byte first: 0 gives {0}, 44 gives {1, 44}, and 300
                            // (bytes 44, 1) gives {2, 1, 44}. Their indicator slot is not
                            // consulted and they are never deferred.
                            case 102:
                            case 116:
                                {
                                    if (this.rowBuffer[dataOffset] == 0 && this.rowBuffer[dataOffset + 1] == 0)
                                    {
                                        data = new byte[1];
                                        data[0] = 0;
                                    }
                                    else if (this.rowBuffer[dataOffset + 1] == 0)
                                    {
                                        data = new byte[2];
                                        data[0] = 1;
                                        data[1] = this.rowBuffer[dataOffset];
                                    }
                                    else
                                    {
                                        data = new byte[3];
                                        data[0] = 2;
                                        data[1] = this.rowBuffer[dataOffset + 1];
                                        data[2] = this.rowBuffer[dataOffset];
                                    }
                                    length = data.Length;
                                    this.OutputWriter.WriteSegment(data, offset, length);
                                    continue;
                                }
                            // Types 8 and 24 come from BindCallback through WriteStreamedValue,
                            // now or after the loop; a deferred entry carries no data and Offset
                            // -1 because the value is fetched only then.
                            case 8:
                            case 24:
                                {
                                    if (!this.IsDeferred(ref parameter))
                                    {
                                        this.WriteStreamedValue(parameter, column, this.rowIndex, (int)element);
                                    }
                                    else
                                    {
                                        DeferredColumn pending = default(DeferredColumn);
                                        pending.ColumnIndex = column;
                                        pending.Data = null;
                                        pending.Offset = -1;
                                        deferred.Add(pending);
                                    }
                                    continue;
                                }
                            // Type 108 mirrors Read's field order: three empty sized byte fields,
                            // UInt16 0, the UInt32 length, UInt16 1, then the bytes from
                            // objectValues when the length is positive. Its indicator slot is
                            // ignored.
                            case 108:
                                {
                                    data = (byte[])this.objectValues[dataOffset];
                                    length = ((data == null) ? 0 : data.Length);
                                    this.OutputWriter.WriteSizedBytes(null);
                                    this.OutputWriter.WriteSizedBytes(null);
                                    this.OutputWriter.WriteSizedBytes(null);
                                    this.OutputWriter.WriteUInt16((ushort)0);
                                    this.OutputWriter.WriteUInt32((uint)length);
                                    this.OutputWriter.WriteUInt16((ushort)1);
                                    if (length > 0)
                                    {
                                        this.OutputWriter.WriteSegment(data, 0, length);
                                    }
                                    continue;
                                }
                        }
                        // Other types are encoded only when there is no indicator slot or the slot
                        // holds 0 in both bytes; any other indicator sends an empty segment with
                        // data null and length 0.
                        if (parameter.Indicator < 0 || (this.rowBuffer[indicatorOffset] == 0 && this.rowBuffer[indicatorOffset + 1] == 0))
                        {
                            switch (parameter.TypeCode)
                            {
                                // Character and row-id types are re-encoded from the string in
                                // objectValues, with ClientEncoding for CharsetForm 2 and
                                // ClientNEncoding otherwise; a missing string sends zero bytes.
                                case 1:
                                case 5:
                                case 11:
                                case 96:
                                case 97:
                                case 104:
                                    {
                                        if (parameter.LengthOffset != 0)
                                        {
                                            int lengthOffset;
                                            if (parameter.ArrayLength == 0)
                                            {
                                                lengthOffset = parameter.LengthOffset + this.rowIndex * parameter.LengthStride;
                                            }
                                            else
                                            {
                                                lengthOffset = parameter.LengthOffset + element * parameter.LengthStride;
                                            }
                                            BigEndianConverter.ToInt16(this.rowBuffer, lengthOffset);
                                        }
                                        Encoding encoding;
                                        if (parameter.CharsetForm == 2)
                                        {
                                            encoding = this.ProtocolInfo.ClientEncoding;
                                        }
                                        else
                                        {
                                            encoding = this.ProtocolInfo.ClientNEncoding;
                                        }
                                        string text = (string)this.objectValues[dataOffset];
                                        if (text == null)
                                        {
                                            text = "";
                                        }
                                        data = encoding.GetBytes(text);
                                        length = data.Length;
                                        break;
                                    }
                                // Type 3 reads a signed integer of the width set by BufferSize,
                                // and OracleNumber2.a writes its magnitude into scratch. The last
                                // argument is true on the non-negative branch and false on the
                                // negative one.
                                case 3:
                                    {
                                        data = this.scratch;
                                        if (parameter.BufferSize < 2)
                                        {
                                            sbyte value = (sbyte)this.rowBuffer[dataOffset];
                                            if (value >= 0)
                                            {
                                                length = OracleNumber2.a((uint)value, data, 0, true);
                                            }
                                            else
                                            {
                                                length = OracleNumber2.a((uint)(-value), data, 0, false);
                                            }
                                        }
                                        else if (parameter.BufferSize < 4)
                                        {
                                            short value = BigEndianConverter.ToInt16(this.rowBuffer, dataOffset);
                                            if (value >= 0)
                                            {
                                                length = OracleNumber2.a((uint)value, data, 0, true);
                                            }
                                            else
                                            {
                                                length = OracleNumber2.a((uint)(-value), data, 0, false);
                                            }
                                        }
                                        else if (parameter.BufferSize < 8)
                                        {
                                            int value = BigEndianConverter.ToInt32(this.rowBuffer, dataOffset);
                                            if (value > 0)
                                            {
                                                length = OracleNumber2.a((uint)value, data, 0, true);
                                            }
                                            else if (value == int.MinValue)
                                            {
                                                // Negating int.MinValue would overflow, so
                                                // Int32.MaxValue is passed with false and byte 5 of
                                                // the result is then overwritten; the long.MinValue
                                                // branch below does the same with byte 10.
                                                length = OracleNumber2.a(2147483647u, data, 0, false);
                                                data[5] = 53;
                                            }
                                            else
                                            {
                                                length = OracleNumber2.a((uint)(-value), data, 0, false);
                                            }
                                        }
                                        else
                                        {
                                            long value = BigEndianConverter.ToInt64(this.rowBuffer, dataOffset);
                                            if (value > 0L)
                                            {
                                                length = OracleNumber2.a((ulong)value, data, 0, true);
                                            }
                                            else if (value == long.MinValue)
                                            {
                                                length = OracleNumber2.a(9223372036854775807uL, data, 0, false);
                                                data[10] = 93;
                                            }
                                            else
                                            {
                                                length = OracleNumber2.a((ulong)(-value), data, 0, false);
                                            }
                                        }
                                        break;
                                    }
                                // Type 68 converts an unsigned integer of the BufferSize width,
                                // always passing true as the last argument.
                                case 68:
                                    {
                                        data = this.scratch;
                                        if (parameter.BufferSize < 2)
                                        {
                                            length = OracleNumber2.a((uint)this.rowBuffer[dataOffset], data, 0, true);
                                        }
                                        else if (parameter.BufferSize < 4)
                                        {
                                            length = OracleNumber2.a((uint)BigEndianConverter.c(this.rowBuffer, dataOffset), data, 0, true);
                                        }
                                        else if (parameter.BufferSize < 8)
                                        {
                                            length = OracleNumber2.a(BigEndianConverter.b(this.rowBuffer, dataOffset), data, 0, true);
                                        }
                                        else
                                        {
                                            length = OracleNumber2.a(BigEndianConverter.a(this.rowBuffer, dataOffset), data, 0, true);
                                        }
                                        break;
                                    }
                                case 4:
                                    {
                                        data = this.scratch;
                                        length = OracleNumber2.a(BigEndianConverter.ToDouble(this.rowBuffer, dataOffset), data, 0);
                                        break;
                                    }
                                // Type 6 sends the bytes after its length prefix, so a prefix of 5
                                // sends dataOffset + 1 to dataOffset + 5.
                                case 6:
                                    {
                                        length = this.rowBuffer[dataOffset];
                                        data = this.rowBuffer;
                                        offset = dataOffset + 1;
                                        break;
                                    }
                                // Types 21 and 22 are written into scratch by DataValueConverter
                                // and always send 4 and 8 bytes respectively.
                                case 21:
                                    {
                                        DataValueConverter.WriteBinaryFloat(this.scratch, 0, BigEndianConverter.ToSingle(this.rowBuffer, dataOffset));
                                        data = this.scratch;
                                        length = 4;
                                        break;
                                    }
                                case 22:
                                    {
                                        DataValueConverter.WriteBinaryDouble(this.scratch, 0, BigEndianConverter.ToDouble(this.rowBuffer, dataOffset));
                                        data = this.scratch;
                                        length = 8;
                                        break;
                                    }
                                // Types 112 to 114 read the length Read stored at dataOffset + 2,
                                // and 0 sends an empty segment. From protocol 6 the length is
                                // recomputed from the first two payload bytes plus 2 and sent as a
                                // UInt32 before the payload: bytes 0x00 0x56 give 88.
                                case 112:
                                case 113:
                                case 114:
                                    {
                                        length = BigEndianConverter.ToInt16(this.rowBuffer, dataOffset + 2);
                                        if (length == 0)
                                        {
                                            data = null;
                                            break;
                                        }
                                        data = this.rowBuffer;
                                        offset = dataOffset + 4;
                                        if (this.ProtocolInfo.ProtocolVersion >= 6)
                                        {
                                            length = this.rowBuffer[offset] * 256 + this.rowBuffer[offset + 1] + 2;
                                            this.OutputWriter.WriteUInt32((uint)length);
                                        }
                                        break;
                                    }
                                // Type 110 sends the byte array kept under this data offset, or an
                                // empty segment when there is none.
                                case 110:
                                    {
                                        data = (byte[])this.objectValues[dataOffset];
                                        length = ((data == null) ? 0 : data.Length);
                                        break;
                                    }
                                // Types 187, 188 and 232 send the bytes after the length prefix,
                                // with 187 and 232 limited to 11. The marker bytes Read places at
                                // positions 12 and 13 of a type 232 value therefore go unsent. A
                                // BufferSize of 0 sends an empty segment.
                                case 187:
                                case 188:
                                case 232:
                                    {
                                        length = parameter.BufferSize;
                                        if (length == 0)
                                        {
                                            data = null;
                                            break;
                                        }
                                        length = this.rowBuffer[dataOffset];
                                        if (parameter.TypeCode != 188 && length > 11)
                                        {
                                            length = 11;
                                        }
                                        data = this.rowBuffer;
                                        offset = dataOffset + 1;
                                        break;
                                    }
                                // Types 189 and 190 send BufferSize bytes from dataOffset, or an
                                // empty segment when BufferSize is 0.
                                case 189:
                                case 190:
                                    {
                                        length = parameter.BufferSize;
                                        if (length == 0)
                                        {
                                            data = null;
                                            break;
                                        }
                                        data = this.rowBuffer;
                                        offset = dataOffset;
                                        break;
                                    }
                                // Type 156 reverses Read's conversion: 507 stored as 251, 1
                                // becomes 105 and 107, bytes 4 to 6 are raised by one, and 7 bytes
                                // are sent. Zero in both number bytes sends an empty segment.
                                case 156:
                                    {
                                        if (this.rowBuffer[dataOffset] == 0 && this.rowBuffer[dataOffset + 1] == 0)
                                        {
                                            data = null;
                                            break;
                                        }
                                        data = this.scratch;
                                        short year = (short)((this.rowBuffer[dataOffset + 1] << 8) + this.rowBuffer[dataOffset]);
                                        data[0] = (byte)(year / 100 + 100);
                                        data[1] = (byte)(year % 100 + 100);
                                        data[2] = this.rowBuffer[dataOffset + 2];
                                        data[3] = this.rowBuffer[dataOffset + 3];
                                        data[4] = (byte)(this.rowBuffer[dataOffset + 4] + 1);
                                        data[5] = (byte)(this.rowBuffer[dataOffset + 5] + 1);
                                        data[6] = (byte)(this.rowBuffer[dataOffset + 6] + 1);
                                        length = 7;
                                        break;
                                    }
                                // Remaining types send raw rowBuffer bytes, as many as the length
                                // slot holds, or BufferSize when the parameter has no length slot.
                                default:
                                    {
                                        if (parameter.LengthOffset != 0)
                                        {
                                            int lengthOffset;
                                            if (parameter.ArrayLength == 0)
                                            {
                                                lengthOffset = parameter.LengthOffset + this.rowIndex * parameter.LengthStride;
                                            }
                                            else
                                            {
                                                lengthOffset = parameter.LengthOffset + element * parameter.LengthStride;
                                            }
                                            length = BigEndianConverter.ToInt16(this.rowBuffer, lengthOffset);
                                        }
                                        else
                                        {
                                            length = parameter.BufferSize;
                                        }
                                        data = this.rowBuffer;
                                        offset = dataOffset;
                                        break;
                                    }
                            }
                        }
                        else
                        {
                            data = null;
                            length = 0;
                        }
                        // Non-deferred values are written at once; deferred ones keep their data
                        // reference and offset for the pass below.
                        if (!this.IsDeferred(ref parameter))
                        {
                            this.OutputWriter.WriteSegment(data, offset, length);
                        }
                        else
                        {
                            DeferredColumn pending = default(DeferredColumn);
                            pending.ColumnIndex = column;
                            pending.Data = data;
                            pending.Offset = offset;
                            deferred.Add(pending);
                        }
                    }
                }
            }
            // Deferred values go out after every column, in the order they were queued. Character
            // types were freshly encoded, so the whole array is sent from entry.Offset, which is 0
            // for them. Types 8 and 24 are fetched through WriteStreamedValue with element 0.
            for (int i = 0; i < deferred.Count; i++)
            {
                DeferredColumn entry = deferred[i];
                switch (this.parameters[entry.ColumnIndex].TypeCode)
                {
                    case 1:
                    case 5:
                    case 96:
                    case 97:
                        this.OutputWriter.WriteSegment(entry.Data, entry.Offset, entry.Data == null ? 0 : entry.Data.Length);
                        break;
                    case 8:
                    case 24:
                        this.WriteStreamedValue(this.parameters[entry.ColumnIndex], entry.ColumnIndex, this.rowIndex, 0);
                        break;
                }
            }
            // Write moves rowIndex on but leaves lastRowIndex alone; only Read sets the copy
            // source.
            this.rowIndex++;
        }

        /// <summary>
        /// A value Write holds back: the column it belongs to and, for character types, the encoded
        /// bytes and their start offset; for types 8 and 24 Data is null and Offset is -1.
        /// </summary>
        internal struct DeferredColumn
        {
            public int ColumnIndex;

            public byte[] Data;

            public int Offset;
        }
    }
}
