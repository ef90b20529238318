using System;

namespace Devart.Common
{
	/// <summary>
	/// Fast static Little and Big endian convertors for unsigned types. No bounds checking is performed.
	/// </summary>
	internal sealed class ByteUtils
	{
        public static uint ReadUInt32LittleEndian(byte[] buffer, int offset)
        {
            // Byte 0 is least significant: bytes 01 02 03 04 read as 0x04030201.
            return (uint)(buffer[offset] | buffer[offset + 1] << 8 | buffer[offset + 2] << 16 | buffer[offset + 3] << 24);
        }

        public static void WriteUInt32LittleEndian(uint value, byte[] buffer, int offset)
        {
            buffer[offset] = (byte)(value & 0xff);
            buffer[offset + 1] = (byte)((value >> 8) & 0xff);
            buffer[offset + 2] = (byte) ((value >> 16) & 0xff);
            buffer[offset + 3] = (byte) ((value >> 24) & 0xff);
        }

        public static uint ReadUInt32BigEndian(byte[] buffer, int offset)
        {
            // Byte 0 is most significant: bytes 01 02 03 04 read as 0x01020304.
            return (uint)buffer[offset] << 24 | (uint)buffer[offset + 1] << 16 | (uint)buffer[offset + 2] << 8 | buffer[offset + 3];
        }

        public static void WriteUInt32BigEndian(uint value, byte[] buffer, int offset)
        {
            buffer[offset] = (byte)((value >> 24) & 0xff);
            buffer[offset + 1] = (byte)((value >> 16) & 0xff);
            buffer[offset + 2] = (byte)((value >> 8) & 0xff);
            buffer[offset + 3] = (byte)(value & 0xff);
        }

        /// <summary>
        /// Reads the first eight bytes only, with no offset; the first four form the high half.
        /// </summary>
        public static ulong ReadUInt64BigEndian(byte[] buffer)
        {
            return (ulong)ReadUInt32BigEndian(buffer, 0) << 32 | ReadUInt32BigEndian(buffer, 4);
        }

        public static void XorBytes(byte[] source, int sourceOffset, int count, byte[] target, int targetOffset)
        {
            // XORs in place into target; a count of zero or less changes nothing.
            while (count > 0)
            {
                target[targetOffset++] ^= source[sourceOffset++];
                count--;
            }
        }

        /// <summary>
        /// Compare of two arrays lexicographically for first count bytes
        /// </summary>
        /// <returns> 0 if arrays is equals, positive if left less than right, negative if left greater than right </returns>
        public static int CompareBytes(byte[] left, int leftOffset, byte[] right, int rightOffset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (left[leftOffset + i] != right[rightOffset + i])
                    return right[rightOffset + i] - left[leftOffset + i];
            }
            return 0;
        }

        /// <summary>
        /// Compare of two arrays lexicographically
        /// </summary>
        /// <returns> 0 if arrays is equals, positive if left less than right, negative if left greater than right </returns>
        public static int CompareArrays(byte[] left, byte[] right)
        {
            // A shorter array counts as greater here because only the lengths are compared:
            // lengths 3 and 5 give 2, whatever the contents.
            if (left.Length != right.Length)
                return right.Length - left.Length;
            return CompareBytes(left, 0, right, 0, left.Length);
        }

        /// <summary>
        /// Compare values in array to the value lexicographically
        /// </summary>
        /// <returns> 0 if values is equals, positive if left less than right, negative if left greater than right </returns>
        public static int CompareToByte(byte[] buffer, int offset, int count, byte value)
        {
            int kk = offset + count;
            for (int i = offset; i < kk; i++)
            {
                if (buffer[i] != value)
                    return value - buffer[i];
            }
            return 0;
        }

        /// <summary>
        /// Make new array and copy content of the source array into it.
        /// </summary>
        public static byte[] ResizeArray(byte[] source, int length)
        {
            byte[] t = new byte[length];
            // Copies as much as fits: shrinking truncates, growing pads the tail with zeros.
            Buffer.BlockCopy(source, 0, t, 0, Math.Min(source.Length, t.Length));
            return t;
        }

        public static byte[] GenerateRandomBytes(int count)
        {
            byte[] t = new byte[count];
            // Draws from the cryptographic generator; the provider is created per call and not
            // disposed.
            System.Security.Cryptography.RandomNumberGenerator generator = new System.Security.Cryptography.RNGCryptoServiceProvider();
            generator.GetBytes(t);
            return t;
        }
		
		public static byte[] ToBigEndianBytes(uint[] values)
		{
			int  count = values.Length;
			// Four bytes per value, most significant first, so { 0x01020304 } becomes 01 02 03 04.
			byte[] res  = new byte[count*4];
					
			int j = 0;
			for (int i = 0; i < count; i++)
			{
				uint iw = (uint)values[i];
				res[j + 3] = (byte)(iw);
				res[j + 2] = (byte)(iw >> 8);
				res[j + 1] = (byte)(iw >> 16);
				res[j] = (byte)(iw >> 24);                
				j+=4;
			}
			return res;        
		}		

        public static string BytesToAsciiString(byte[] bytes)
        {
            // Non-ASCII bytes are replaced by the encoder's fallback character.
            return System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length);
        }
	}
}
