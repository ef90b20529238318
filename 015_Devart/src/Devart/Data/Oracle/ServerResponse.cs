/*
 * Parses the server's status reply and turns a nonzero error code into an OracleException. Read
 * consumes a fixed sequence of fields and keeps only some of them in fields. From protocol version
 * 6 it also reads a token, then lists of error positions and row numbers, then per-error messages,
 * and pairs them by index into OracleError entries. The error text follows only when the code is
 * nonzero. The read-only properties expose what the last Read stored.
 */
using System;
using System.Text;
using Devart.Data.Oracle;
namespace Devart.Data.Oracle
{
    internal class ServerResponse : OracleResponse
    {
        private uint handle;
        private short sequence;
        private ushort position;
        private IdFormatter.RawGuid dataType;
        private byte[] token;
        /// <summary>
        /// When false, error code 1403 is recorded without throwing. The single-argument
        /// constructor always sets it to false.
        /// </summary>
        private bool throwOnNoData;
        private ushort errorCode;
        private byte flags;
        private string errorMessage;
        private ushort reserved;
        public ServerResponse(OracleNetSession session, bool throwOnNoData) : base(session)
        {
            this.cwg = 4;
            this.throwOnNoData = throwOnNoData;
        }

        public ServerResponse(OracleNetSession session) : base(session)
        {
            this.cwg = 4;
            this.throwOnNoData = false;
        }

        /// <summary>
        /// Fields are consumed positionally, and many are read and discarded, so every read must
        /// stay even where its value is unused.
        /// </summary>
        public override void Read()
        {
            base.Read();
            this.handle = InputReader.ReadUInt32();
            this.errorCode = InputReader.ReadUInt16();
            InputReader.ReadUInt16();
            InputReader.ReadUInt16();
            this.reserved = InputReader.ReadUInt16();
            this.sequence = InputReader.ReadInt16();
            this.position = InputReader.ReadByte();
            InputReader.ReadSByte();
            InputReader.ReadInt16();
            InputReader.ReadInt16();
            InputReader.ReadByte();
            this.flags = InputReader.ReadByte();
            // The descriptor is read here. From version 6, ReadDescriptorInto may update it by ref
            // and returns the token.
            this.dataType = InputReader.ReadDescriptor();
            InputReader.ReadInt32();
            InputReader.ReadByte();
            InputReader.ReadByte();
            InputReader.ReadUInt16();
            InputReader.ReadUInt32();
            this.token = null;
            OracleError[] errors = null;
            if (this.ProtocolInfo.ProtocolVersion >= 6)
            {
                this.token = InputReader.ReadDescriptorInto(ref this.dataType);
                // The position list starts with a count. If the next raw byte is not 254, a single
                // UInt16 fills slot 0. Otherwise one byte is skipped and entries are read while
                // ReadRawByte returns nonzero, keeping at most count values and discarding the
                // rest. One closing byte follows. For example, count 2 with three entries keeps
                // the first two.
                int count = InputReader.ReadUInt16();
                ushort[] positions = null;
                if (count > 0)
                {
                    positions = new ushort[count];
                    if (count > 0)
                    {
                        if (InputReader.ReadRawByte() != 254)
                        {
                            positions[0] = InputReader.ReadUInt16();
                        }
                        else
                        {
                            InputReader.ReadByte();
                            for (int i = 0; InputReader.ReadRawByte() != 0; i++)
                            {
                                if (i < count)
                                {
                                    positions[i] = InputReader.ReadUInt16();
                                }
                                else
                                {
                                    InputReader.ReadUInt16();
                                }
                            }
                            InputReader.ReadByte();
                        }
                    }
                }
                // Row numbers use the same encoding as positions.
                count = InputReader.ReadUInt16();
                int[] rowNumbers = null;
                if (count > 0)
                {
                    rowNumbers = new int[count];
                    if (InputReader.ReadRawByte() != 254)
                    {
                        rowNumbers[0] = InputReader.ReadUInt16();
                    }
                    else
                    {
                        InputReader.ReadByte();
                        for (int j = 0; InputReader.ReadRawByte() != 0; j++)
                        {
                            if (j < count)
                            {
                                rowNumbers[j] = InputReader.ReadUInt16();
                            }
                            else
                            {
                                InputReader.ReadUInt16();
                            }
                        }
                        InputReader.ReadByte();
                    }
                }
                // The number of errors is a UInt32. One byte is skipped before the entries, and
                // each message is decoded with ClientNEncoding, followed by two skipped bytes.
                count = (int) InputReader.ReadUInt32();
                if (count > 0)
                {
                    errors = new OracleError[count];
                    InputReader.ReadByte();
                    for (int k = 0; k < count; k++)
                    {
                        byte[] messageBytes = InputReader.ReadBlob();
                        string message = this.ProtocolInfo.ClientNEncoding.GetString(messageBytes, 0, messageBytes.Length);
                        InputReader.ReadByte();
                        InputReader.ReadByte();
                        int rowNumber = 0;
                        // rowNumber and errorPosition are taken from the parsed lists, and are
                        // set only when a matching entry exists. rowNumber is 1-based, while the
                        // server sends 0-based row offsets.
                        if (rowNumbers != null && k < rowNumbers.Length)
                        {
                            rowNumber = rowNumbers[k] + 1;
                        }
                        int errorPosition = 0;
                        if (positions != null && k < positions.Length)
                        {
                            errorPosition = positions[k];
                        }
                        OracleError error = new OracleError(rowNumber, errorPosition, message, ArgumentDirection.Unknown, (string) null, (string) null);
                        errors[k] = error;
                    }
                }
            }
            // The error text is scanned up to its first zero byte, then trailing LF and CR bytes
            // are stripped, never touching index 0. For example, "abc\r\n" followed by 0 stops the
            // scan at 5, steps back to 4, clears 4 and 3, and decodes the three bytes "abc".
            if (this.errorCode != 0)
            {
                byte[] textBytes = InputReader.ReadChunkedBytes();
                int end;
                for (end = 0; end < textBytes.Length && textBytes[end] != 0; end++)
                {
                }
                end--;
                for (; end > 0 && (textBytes[end] == 10 || textBytes[end] == 13); end--)
                {
                    textBytes[end] = 0;
                }
                this.errorMessage = this.ProtocolInfo.ClientNEncoding.GetString(textBytes, 0, end + 1);
                // In this case errorCode and errorMessage stay set and Read returns normally.
                if (!this.throwOnNoData && this.errorCode == 1403)
                {
                    return;
                }
                // The exception carries the code and trimmed message, with sequence as
                // ErrorOffset. The parsed per-error list is attached only when version 6 or later
                // supplied entries.
                OracleException exception = new OracleException((int) this.errorCode, this.errorMessage);
                exception.ErrorOffset = (int) this.sequence;
                if (errors != null)
                {
                    exception.Errors = new OracleErrorCollection(errors);
                }
                throw exception;
            }
            else
            {
                // With a zero error code, flags having both bit 1 and bit 32 set makes ErrorCode
                // report 24344, and nothing is thrown.
                if ((this.flags & 1) == 1 && (this.flags & 32) != 0)
                {
                    this.errorCode = 24344;
                }
            }
        }

        /// <summary>
        /// These properties return what the last Read stored, or default values before any Read.
        /// </summary>
        public uint Handle
        {
            get
            {
                return this.handle;
            }
        }

        public short Sequence
        {
            get
            {
                return this.sequence;
            }
        }

        public ushort Position
        {
            get
            {
                return this.position;
            }
        }

        public IdFormatter.RawGuid DataType
        {
            get
            {
                return this.dataType;
            }
        }

        public byte[] Token
        {
            get
            {
                return this.token;
            }
        }

        public ushort ErrorCode
        {
            get
            {
                return this.errorCode;
            }
        }

        public byte Flags
        {
            get
            {
                return this.flags;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }
        }

        public ushort Reserved
        {
            get
            {
                return this.reserved;
            }
        }
    }
}
