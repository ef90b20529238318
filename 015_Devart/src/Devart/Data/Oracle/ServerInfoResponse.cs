/*
 * Writes a fixed byte table and a NUL-terminated text identifier, then parses the server's reply
 * field by field. The reply gives a version byte and session flags, and skips a string and a table
 * of 5-byte entries. From version 5 on, a length-prefixed block is read from which a 16-bit column
 * offset is taken. From version 6 on, two charset byte arrays follow. The getters return these
 * values after Read.
 */
namespace Devart.Data.Oracle
{
    internal class ServerInfoResponse : OracleResponse
    {
        public ServerInfoResponse(OracleNetSession session) : base(session)
        {
            this.cwg = 1;
        }
        public override void Read()
        {
			base.Read();
			
			if (this.cwg != 1)
			{
                OracleHelper.ThrowUnknownError(1);
			}
			
            this.responseVersion = (byte)InputReader.ReadSByte();
            InputReader.ReadSByte();
			
            // A string is read with limit 50 and discarded.
            InputReader.ReadCString(50);
            this.sessionFlags = InputReader.ReadUInt16();
			
            InputReader.ReadByte();
            ushort num = InputReader.ReadUInt16();
			
            if (num > 0)
            {
                   // Each entry is skipped as 5 bytes, so 3 entries skip 15 bytes.
                   InputReader.ReadRaw((int)num * 5);
            }
			
            if (this.responseVersion >= 5)
            {
                // The block length is assembled big-endian from two single bytes.
                ushort num2 = (ushort)(InputReader.ReadByte() << 8);
                num2 |= (ushort)InputReader.ReadByte();
				
                byte[] b = InputReader.ReadFixedBytes((int)num2);
                // The position is built from bytes 5 and 6 plus 9. With b[5]=2 and b[6]=3, num3 is
                // 14 and columnOffset is b[14]<<8 | b[15]. The block must reach that far.
                int num3 = (int)b[5] + (int)b[6] + 9;
                this.columnOffset = (ushort)((int)b[num3++] << 8 | (int)b[num3]);
				
                if (this.responseVersion >= 6)
                {
                    // Each charset array has a one-byte length prefix, so it holds at most 255
                    // bytes.
                    ushort num4 = InputReader.ReadByte();
					this.serverCharsetData = InputReader.ReadFixedBytes((int)num4);
                    num4 = InputReader.ReadByte();
					this.nationalCharsetData = InputReader.ReadFixedBytes((int)num4);
                }
            }
        }
        public override void Write()
        {
            base.Write();
            byte[] buffer = new byte[]
            {
                6,
                5,
                4,
                3,
                2,
                1,
                0
            };
            byte[] bytes = new byte[]
            {
				 (byte)'N',
				 (byte)'E',
				 (byte)'T',
				 (byte)'_',
				 (byte)'T',
				 (byte)'T',
				 (byte)'C',
				 (byte)'-',
				 (byte)'8',
				 (byte)'.',
				 (byte)'1',
				 (byte)'.',
				 (byte)'0',
				 0
            };
            // Both tables are written raw after the base header, with no length prefix.
            OutputWriter.WriteRawBytes(buffer);
            OutputWriter.WriteRawBytes(bytes);
        }
        public byte GetResponseVersion()
        {
            return this.responseVersion;
        }
        public ushort GetSessionFlags()
        {
            return this.sessionFlags;
        }
        public ushort GetColumnOffset()
        {
            return this.columnOffset;
        }
        public byte[] GetServerCharsetData()
        {
            return this.serverCharsetData;
        }
        public byte[] GetNationalCharsetData()
        {
            return this.nationalCharsetData;
        }

        private byte responseVersion;
        private ushort sessionFlags;
        private ushort columnOffset;
        private byte[] serverCharsetData;
        private byte[] nationalCharsetData;
    }
}
