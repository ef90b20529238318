/*
 * Sends an execute request (function code 98) carrying a cursor id and an optional payload, then
 * parses the reply stream. Read dispatches on marker bytes. A column-description marker fills the
 * column array through ReadColumns, marker 4 hands over to ServerResponse and stops, and marker 9
 * ends normally. ReadDescribe is a separate entry point that parses a describe block through the
 * same ReadColumns, with an extra prefix byte. Each column's type metadata is decoded by
 * OracleBindMessage.ReadBind before the name, schema, type name and nullability follow.
 */
using System.Text;
using Devart.Data.Oracle;
namespace Devart.Data.Oracle
{
    internal class ExecuteRequest : OracleMessage
    {
        /// <summary>
        /// Payload bytes written at the end of Write; may be null.
        /// </summary>
        private byte[] data;
        private short cursorId;
        /// <summary>
        /// Replaced each time ReadColumns runs and exposed through Columns.
        /// </summary>
        private BindParameterInfo[] columns;
        public ExecuteRequest(short cursorId, byte[] data, OracleNetSession session) : base(session)
        {
            this.SetFunctionCode(98);
            this.data = data;
            this.cursorId = cursorId;
        }

        /// <summary>
        /// The header is a fixed byte 7, the cursor id, the payload presence flag and length, the
        /// value 2 and two true flags. The payload bytes follow last, so the order must stay as
        /// written.
        /// </summary>
        public override void Write()
        {
            base.Write();
            OutputWriter.WriteByte((byte) 7);
            OutputWriter.WriteInt32((int) this.cursorId);
            // A null or empty payload is announced as a false flag with length 0. Otherwise a true
            // flag is sent with the byte count.
            if (this.data == null || this.data.Length == 0)
            {
                OutputWriter.WriteFalse();
                OutputWriter.WriteInt32(0);
            }
            else
            {
                OutputWriter.WriteTrue();
                OutputWriter.WriteInt32(this.data.Length);
            }
            OutputWriter.WriteUInt32((uint) 2);
            OutputWriter.WriteBoolean(true);
            OutputWriter.WriteBoolean(true);
            OutputWriter.WriteBytes(this.data);
        }

        public override void Read()
        {
            bool done = false;
            while (!done)
            {
                switch (InputReader.ReadRawByte())
                {
                    // A column-description marker may arrive more than once. Each occurrence
                    // replaces the whole columns array, so only the last description remains.
                    case 8:
                        {
                            InputReader.ReadByte();
                            this.ReadColumns(false);
                            break;
                        }

                    // Marker 4 means ServerResponse parses the remainder of the reply. Read
                    // returns at once, without waiting for marker 9.
                    case 4:
                        {
                            ServerResponse response = new ServerResponse(this.ProtocolInfo);
                            response.Read();
                            return;
                        }

                    case 9:
                        {
                            InputReader.ReadByte();
                            done = true;
                            break;
                        }

                    default:
                        {
                            OracleHelper.ThrowUnknownError(1);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Skips a leading UInt32, reads the column list with its prefix byte, then skips a blob
        /// and version-gated trailers. For example, version 10 skips four UInt32 values but not the
        /// final blob, which starts at version 11.
        /// </summary>
        public void ReadDescribe(bool flag)
        {
            InputReader.ReadUInt32();
            this.ReadColumns(true);
            InputReader.ReadBlob();
            if (this.ProtocolInfo.ProtocolVersion >= 9)
            {
                InputReader.ReadUInt32();
                InputReader.ReadUInt32();
                if (this.ProtocolInfo.ProtocolVersion >= 10)
                {
                    InputReader.ReadUInt32();
                    InputReader.ReadUInt32();
                    if (this.ProtocolInfo.ProtocolVersion >= 11)
                    {
                        InputReader.ReadBlob();
                    }
                }
            }
        }

        public void ReadColumns(bool hasPrefix)
        {
            // The prefix byte is consumed only when hasPrefix is true and count is positive. A
            // zero count reads no extra byte and leaves columns as an empty array.
            ushort count = InputReader.ReadUInt16();
            if (hasPrefix && count > 0)
            {
                InputReader.ReadByte();
            }
            this.columns = new BindParameterInfo[(int) count];
            for (int index = 0; index < count; index++)
            {
                OracleBindMessage bind = new OracleBindMessage(this.ProtocolInfo);
                // ReadBind writes the type code, length, precision, scale, charset form and
                // prefetch size straight into the array slot by ref. The per-column fields below
                // must be read in exactly this order after it.
                bind.ReadBind(ref this.columns[index]);
                byte nullable = InputReader.ReadByte();
                InputReader.ReadByte();
                // The name is always decoded with ClientNEncoding. The schema and type name stay
                // null when their blobs are null.
                byte[] nameBytes = InputReader.ReadBlob();
                this.columns[index].Name = this.ProtocolInfo.ClientNEncoding.GetString(nameBytes, 0, nameBytes.Length);
                byte[] schemaBytes = InputReader.ReadBlob();
                string schema = null;
                if (schemaBytes != null)
                {
                    schema = this.ProtocolInfo.ClientNEncoding.GetString(schemaBytes, 0, schemaBytes.Length);
                }
                byte[] typeNameBytes = InputReader.ReadBlob();
                string typeName = null;
                if (typeNameBytes != null)
                {
                    typeName = this.ProtocolInfo.ClientNEncoding.GetString(typeNameBytes, 0, typeNameBytes.Length);
                }
                // The qualified type name is set only when a schema is present. The type name may
                // still be null, in which case it is passed to OracleUtils.QuoteIfNeed as null.
                if (schema != null)
                {
                    this.columns[index].ObjectTypeName = OracleUtils.QuoteIfNeed(schema) + "." + OracleUtils.QuoteIfNeed(typeName);
                }
                // Any nonzero byte marks the column as nullable.
                this.columns[index].IsNullable = nullable != 0;
                // From version 9 one UInt16 per column is skipped. Below version 12,
                // ColumnDataType is not assigned here.
                if (this.ProtocolInfo.ProtocolVersion >= 9)
                {
                    InputReader.ReadUInt16();
                    if (this.ProtocolInfo.ProtocolVersion >= 12)
                    {
                        // From protocol version 12 a code selects the column data kind. Unknown
                        // codes fall back to ColumnDataType.Type0.
                        switch (InputReader.ReadUInt32())
                        {
                            case 16:
                                {
                                    this.columns[index].ColumnDataType = ColumnDataType.Type1;
                                    break;
                                }

                            case 48:
                                {
                                    this.columns[index].ColumnDataType = ColumnDataType.Type3;
                                    break;
                                }

                            case 80:
                                {
                                    this.columns[index].ColumnDataType = ColumnDataType.Type2;
                                    break;
                                }

                            default:
                                {
                                    this.columns[index].ColumnDataType = ColumnDataType.Type0;
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Holds the array from the most recent ReadColumns call, or null if none has run.
        /// </summary>
        public BindParameterInfo[] Columns
        {
            get
            {
                return this.columns;
            }
        }
    }
}
