/*
 * Base for a message exchange in which each value travels as a frame: a UInt16 length, a UInt16
 * kind, then the body. Each Write method checks its header with ValidateFrame before writing, and
 * each Read method requires the incoming kind to match through ValidateFrameMatch. Kinds used: 0
 * string, 1 byte block or UInt16 array, 2 byte, 3 UInt16, 4 UInt32, 5 protocol version, 6 flags.
 * Subclasses supply GetBodySize, Execute and ReadResponse, and HandleError runs ReadResponse and
 * then FailValidation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Devart.Data.Oracle
{
    internal abstract class ProtocolBase
    {
        private PacketReader reader;
        private PacketWriter writer;

        protected OracleAuthSession channel;
        protected ushort packetId;
        protected uint sessionId;

        protected CharsetInfo state;
        protected List<byte> pendingBytes = new List<byte>();
        protected int lastError;

        protected abstract int GetBodySize();
        public abstract void Execute();
        public abstract void ReadResponse(int code);

        /// <summary>
        /// The reader and writer are taken from the session once, so every frame of this instance
        /// goes through the same pair.
        /// </summary>
        public ProtocolBase(OracleAuthSession session)
        {
            this.channel = session;
            this.reader = session.GetState();
            this.writer = session.GetWriter();
        }

        /// <summary>
        /// The match is case-sensitive, so "Accepted" or any unknown text gives -1. The codes do
        /// not follow the order of the cases: REJECTED is 1 and REQUESTED is 2.
        /// </summary>
        protected int ParseStatus(string status)
        {
            switch (status)
            {
                case "ACCEPTED":
                    return 0;

                case "REQUESTED":
                    return 2;

                case "REQUIRED":
                    return 3;

                case "REJECTED":
                    return 1;

                default:
                    return -1;
            }
        }

        /// <summary>
        /// Kinds 0 and 1 accept any length. Kinds 2 to 6 cap the length at their body size (1, 2 or
        /// 4 bytes), kind 7 needs at least 10, and any other kind fails with -6313. Example: a
        /// header of length 4 and kind 3 fails because 4 &gt; 2.
        /// </summary>
        protected void ValidateFrame(ushort length, ushort kind)
        {
            switch (kind)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    if (length > 1)
                    {
                        OracleHelper.ThrowNetworkError(-6312);
                    }
                    break;
                case 3:
                case 6:
                    if (length > 2)
                    {
                        OracleHelper.ThrowNetworkError(-6312);
                    }
                    break;
                case 4:
                case 5:
                    if (length > 4)
                    {
                        OracleHelper.ThrowNetworkError(-6312);
                    }
                    break;
                case 7:
                    if (length < 10)
                    {
                        OracleHelper.ThrowNetworkError(-6312);
                    }
                    break;
                default:
                    OracleHelper.ThrowNetworkError(-6313);
                    break;
            }
        }

        /// <summary>
        /// A kind mismatch reports -6314 before any length check, so ReadHeader(3) meeting kind 4
        /// reports the kind rather than the length.
        /// </summary>
        protected void ValidateFrameMatch(ushort length, ushort kind, ushort expectedKind)
        {
            if (kind != expectedKind)
            {
                OracleHelper.ThrowNetworkError(-6314);
            }
            else
            {
                this.ValidateFrame(length, expectedKind);
            }
        }

        /// <summary>
        /// Returns the position of the first exact match, narrowed to a byte. With no match it
        /// raises -6309, and the return after that call gives the method a value on every path, as
        /// C# requires.
        /// </summary>
        protected byte IndexOfName(string[] names, string name)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (name == names[i])
                {
                    return (byte)i;
                }
            }
            OracleHelper.ThrowNetworkError(-6309);
            return 0;
        }

        /// <summary>
        /// Throws by default. An override that returns normally makes HandleError return normally
        /// too.
        /// </summary>
        protected virtual void FailValidation()
        {
            throw new Exception("ValidateResponse");
        }


        public static uint GetProtocolVersion()
        {
            return 0xA200000;
        }

		public virtual int BeginSession()
		{
            state = CharsetInfo.Kind0;
			return 1;
		}

        /// <summary>
        /// The 8 added bytes match the UInt16, UInt16, UInt32 sequence that WriteTrailer writes and
        /// ReadSessionInfo reads.
        /// </summary>
        public int GetPacketLength()
        {
            return 8 + this.GetBodySize();
        }

        public virtual void Reset()
        {
        }

        public void WriteByte(byte value)
        {
            this.WriteHeader((ushort)1, 2);
            writer.WriteByte(value);
        }

        public byte ReadByte()
        {
            this.ReadHeader(2);
            return reader.ReadByte();
        }

        public void WriteUInt16(ushort value)
        {
            this.WriteHeader(2, 3);
            writer.WriteUInt16(value);
        }

        public ushort ReadUInt16()
        {
            this.ReadHeader(3);
            return reader.ReadUInt16();
        }

        public void WriteUInt32(uint value)
        {
            this.WriteHeader(4, 4);
            writer.WriteUInt32(value);
        }

        public uint ReadUInt32()
        {
            this.ReadHeader(4);
            return reader.ReadUInt32();
        }

        public void WriteString(string value)
        {
            // The header length is the UTF-8 byte count, not the character count: "é" is 1
            // character but 2 bytes.
            var bytes = System.Text.Encoding.UTF8.GetBytes(value);
            this.WriteHeader((ushort)bytes.Length, 0);
            writer.WriteRawBytes(bytes);
        }

        public string ReadString()
        {
            var length = this.ReadHeader(0);
            return reader.ReadString(length);
        }

        public void WriteUInt16Array(ushort[] values)
        {
            // The body is 10 fixed bytes (marker, element kind 3, count) plus 2 per value, the
            // same shape ReadUInt16Array checks. The length is narrowed to ushort, so callers keep
            // values to at most 32762 elements.
            this.WriteHeader((ushort)(10 + values.Length * 2), 1);
            writer.WriteUInt32(0xDEADBEEF);
            writer.WriteUInt16((ushort)3);
            writer.WriteUInt32((uint)values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                writer.WriteUInt16(values[i]);
            }
        }

        public ushort[] ReadUInt16Array()
        {
            var length = this.ReadHeader(1);
            var marker = reader.ReadUInt32();
            var kind = reader.ReadUInt16();
            if ((marker != 0xDEADBEEF) || (kind != 3))
            {
                OracleHelper.ThrowNetworkError(-6310);
            }
            var rows = reader.ReadUInt32();
            // Rejects a count the frame cannot hold. With length 16, (16 - 10) / 2 = 3, so up to 3
            // rows pass and 4 fail. The length < 10 test comes first so that length - 10 is not
            // negative.
            if ((length < 10) || (rows > (uint)(length - 10) / 2))
            {
                OracleHelper.ThrowNetworkError(-6310);
                return new ushort[0];
            }
            ushort[] values = new ushort[rows];
            for (long i = 0L; i < rows; i += 1L)
            {
                values[(int)i] = reader.ReadUInt16();
            }
            return values;
        }

        public void WriteProtocolVersion()
        {
            this.WriteHeader(4, 5);
            this.writer.WriteUInt32(GetProtocolVersion());
        }

        public uint ReadVersionInfo()
        {
            this.ReadHeader(5);
            return this.reader.ReadUInt32();
        }

        public void WriteBytes(byte[] value)
        {
            this.WriteHeader((ushort)value.Length, 1);
            this.writer.WriteRawBytes(value);
        }

        public void WriteByteList(List<byte> value)
        {
            this.WriteHeader((ushort)value.Count, 1);
            for (int i = 0; i < value.Count; i++)
            {
                this.writer.WriteByte(value[i]);
            }
        }

        public byte[] ReadBytes()
        {
            var length = this.ReadHeader(1);
            return this.reader.ReadFixedBytes(length);
        }

        public void WriteFlags(ushort value)
        {
            this.WriteHeader((ushort)2, 6);
            this.writer.WriteUInt16(value);
        }

        public ushort ReadFlags()
        {
            this.ReadHeader(6);
            return this.reader.ReadUInt16();
        }

        public void WriteHeader(ushort length, ushort kind)
        {
            this.ValidateFrame(length, kind);
            this.writer.WriteUInt16(length);
            this.writer.WriteUInt16(kind);
        }

        /// <summary>
        /// Returns the body length from the header; ReadString and ReadBytes use it as the number
        /// of bytes to read.
        /// </summary>
        public ushort ReadHeader(ushort expectedKind)
        {
            var length = this.reader.ReadUInt16();
            var kind = this.reader.ReadUInt16();
            this.ValidateFrameMatch(length, kind, expectedKind);
            return length;
        }

        /// <summary>
        /// Writes packetId, the given value and a zero UInt32 with no frame header, 8 bytes in all.
        /// </summary>
        public void WriteTrailer(ushort value)
        {
            this.writer.WriteUInt16(this.packetId);
            this.writer.WriteUInt16(value);
            this.writer.WriteUInt32(0u);
        }

        /// <summary>
        /// Reads the same 2 + 2 + 4 byte shape that WriteTrailer writes and returns the three
        /// values widened to uint.
        /// </summary>
        public static uint[] ReadSessionInfo(PacketReader source)
        {
            return new uint[]
            {
                source.ReadUInt16(),
                source.ReadUInt16(),
                source.ReadUInt32()
            };
        }

        /// <summary>
        /// The response is read first, and FailValidation then runs regardless of what ReadResponse
        /// found.
        /// </summary>
        public void HandleError(int code)
        {
            this.ReadResponse(code);
            this.FailValidation();
        }
    }
}
