/*
 * Holds two small request messages and one character encoding. HandshakeRequest sends a true flag
 * and a zero UInt32, then reads code-8 replies for a result until code 9, or until code 4 passes
 * control to ServerResponse. VersionRequest sends fixed flags and the value 256, then decodes each
 * code-8 blob with ClientNEncoding into a server version string until code 4 arrives.
 * TaggedCharEncoding writes each char as a tag byte followed by one byte (chars below 256) or two
 * big-endian bytes, and reads tag 0 as a NUL char.
 */
using System;
using System.Text;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// The result is the value from the last code-8 reply, narrowed to short.
    /// </summary>
    internal class HandshakeRequest : OracleMessage
    {
        public HandshakeRequest(OracleNetSession session) : base(session)
        {
            this.SetFunctionCode(2);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public short GetResult()
        {
            return this.result;
        }
        public override void Read()
        {
            bool flag = false;
            while (!flag)
            {
                 switch (InputReader.ReadRawByte())
                {
                    case 8:
                        InputReader.ReadSByte();
                        // The Int32 is cast to short, so only the low 16 bits are kept: 65537
                        // becomes 1.
                        this.result = (short)InputReader.ReadInt32();
                        break;
                    case 4:
                        new ServerResponse(ProtocolInfo).Read();
                        return;
                    case 9:
                        // The rest of the command context input is consumed before the loop ends.
                        ProtocolInfo.CommandContext.ReadRemaining();
                        flag = true;
                        break;
                    default:
                        // Unknown codes here raise a network error, not the unknown error used by
                        // the other requests.
                        OracleHelper.ThrowNetworkError(0);
                        break;
                }
            }
        }
        public override void Write()
        {
            base.Write();
            // After the base header, this writes a true flag followed by a UInt32 zero.
            OutputWriter.WriteBoolean(true);
            OutputWriter.WriteUInt32(0u);
        }

        private short result;
    }
    /// <summary>
    /// Tag 1 means one byte follows, tag 2 means two bytes follow, and tag 0 stands alone for NUL.
    /// </summary>
    internal class TaggedCharEncoding : Encoding
    {
        /// <summary>
        /// The constructor is private, so the static constructor creates the only instance.
        /// </summary>
        internal static TaggedCharEncoding Instance;
        public override int GetByteCount(char[] chars, int index, int count)
        {
            // A char whose high byte is 0 costs 2 bytes, any other costs 3. For "A" plus U+0100
            // the count is 2 + 3 = 5.
            int num = 0;
            for (int i = index + count; index < i; )
            {
                char c = chars[index++];
                if (((byte)(c >> 8)) != 0)
                {
                    num += 3;
                }
                else
                {
                    num += 2;
                }
            }
            return num;
        }
        public override int GetBytes(char[] chars, int index, int count, byte[] bytes, int index2)
        {
            int num = index2;
            for (int i = index + count; index < i; )
            {
                char c = chars[index++];
                // The char is split into low and high bytes. U+0100 gives 02 01 00 and 'A' gives
                // 01 41. The return value is the number of bytes written.
                byte b = (byte)(c & 255);
                byte b2 = (byte)(c >> 8);
                if (b2 != 0)
                {
                    bytes[index2++] = 2;
                    if (this.bigEndian)
                    {
                        bytes[index2++] = b2;
                        bytes[index2++] = b;
                    }
                    else
                    {
                        bytes[index2++] = b;
                        bytes[index2++] = b2;
                    }
                }
                else
                {
                    bytes[index2++] = 1;
                    bytes[index2++] = b;
                }
            }
            return index2 - num;
        }
        public override int GetMaxByteCount(int charCount)
        {
            if (charCount != 0)
            {
                // This assumes the 3-byte worst case for every char, and returns 3 even for zero
                // chars.
                return charCount * 3;
            }
            return 3;
        }
        public override int GetMaxCharCount(int byteCount)
        {
            // Half the byte count rounded up, so 5 bytes gives 2 + 1 = 3.
            return byteCount / 2 + byteCount % 2;
        }
        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            int num = 0;
            for (int i = index + count; index < i; )
            {
                // Tag 1 skips one data byte and tag 2 skips two. Each tag counts one char, and any
                // other tag throws a plain Exception.
                switch (bytes[index++])
                {
                    case 0:
                        num++;
                        break;
                    case 1:
                        index++;
                        num++;
                        break;
                    case 2:
                        index += 2;
                        num++;
                        break;
                    default:
                        throw new Exception();
                }
            }
            return num;
        }
        public override int GetChars(byte[] bytes, int index, int count, char[] chars, int index2)
        {
            int num = index2;
            for (int i = index + count; index < i; )
            {
                byte b = bytes[index++];
                switch (b)
                {
                    case 0:
                        chars[index2++] = '\0';
                        continue;
                    case 1:
                         chars[index2++] = (char)bytes[index++];
                        continue;
                    case 2:
                    {
                         int num3;
                        if (this.bigEndian)
                        {
                            // Big-endian puts the high byte first, so 01 00 decodes to U+0100.
                            num3 = (int)((int)bytes[index] << 8) + (int)bytes[index + 1];
                        }
                        else
                        {
                            num3 = (int)((int)bytes[index + 1] << 8) + (int)bytes[index];
                        }
                        chars[index2++] = (char)num3;
                        index += 2;
                        continue;
                    }
                    default:
                        throw new Exception();
                }
            }
            return index2 - num;
        }
        static TaggedCharEncoding()
        {
            TaggedCharEncoding.Instance = new TaggedCharEncoding();
        }

        private TaggedCharEncoding() : base()
        {
            // The byte order is fixed to big-endian here, and the field is readonly.
            this.bigEndian = true;
        }
        private readonly bool bigEndian;
    }

    internal class VersionRequest : OracleMessage
    {
        public VersionRequest(OracleNetSession session) : base(session)
        {
            this.SetFunctionCode(59);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public string GetServerVersion()
        {
            return this.serverVersion;
        }
        public override void Read()
        {
            while (true)
            {
                // This loop ends only on code 4, which drains the command context instead of
                // parsing a ServerResponse. Each code-8 reply replaces the version found so far.
                byte b = InputReader.ReadRawByte();
                switch (b)
                {
                    case 4:
                        ProtocolInfo.CommandContext.ReadRemaining();
                        return;
                    case 8:
                    {
                        InputReader.ReadByte();
                        byte[] versionBytes = InputReader.ReadBlob();
                        this.serverVersion = ProtocolInfo.ClientNEncoding.GetString(versionBytes, 0, versionBytes.Length);
                        continue;
                    }
                    default:
                        OracleHelper.ThrowUnknownError(1);
                        break;
                }
            }
        }
        public override void Write()
        {
            base.Write();
            OutputWriter.WriteBoolean(true);
            // After the base header, this writes true, an Int32 256, and then two more true flags.
            OutputWriter.WriteInt32(256);
            OutputWriter.WriteBoolean(true);
            OutputWriter.WriteBoolean(true);
        }

        private string serverVersion;
    }
}
