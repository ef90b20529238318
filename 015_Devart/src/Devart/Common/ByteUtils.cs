/*
 * Helpers that pack and unpack unsigned integers in either byte order, XOR, compare and resize
 * byte arrays, generate random bytes and decode ASCII. No method checks bounds itself, so a bad
 * offset or count surfaces as the array's own IndexOutOfRangeException.
 */
namespace Devart.Common
{
internal sealed class ByteUtils
{
    public static uint ReadUInt32LittleEndian(byte[] buffer, int offset)
    {
        // Bytes 01 02 03 04 read as 0x04030201; the top byte shifted by 24 can make the int
        // negative, but the cast to uint keeps the bit pattern.
        return (uint) (buffer[offset] | (buffer[offset + 1] << 8) | (buffer[offset + 2] << 16) | (buffer[offset + 3] << 24));
    }
    public static void WriteUInt32LittleEndian(uint value, byte[] buffer, int offset)
    {
        buffer[offset] = (byte) (value & 255);
        buffer[offset + 1] = (byte) ((value >> 8) & 255);
        buffer[offset + 2] = (byte) ((value >> 16) & 255);
        buffer[offset + 3] = (byte) ((value >> 24) & 255);
    }
    public static uint ReadUInt32BigEndian(byte[] buffer, int offset)
    {
        // The same four bytes read here give 0x01020304.
        return (uint) ((buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3]);
    }
    public static void WriteUInt32BigEndian(uint value, byte[] buffer, int offset)
    {
        buffer[offset] = (byte) ((value >> 24) & 255);
        buffer[offset + 1] = (byte) ((value >> 16) & 255);
        buffer[offset + 2] = (byte) ((value >> 8) & 255);
        buffer[offset + 3] = (byte) (value & 255);
    }
    public static ulong ReadUInt64BigEndian(byte[] buffer)
    {
        // Always reads the first eight bytes, high word first; there is no offset parameter.
        return ((ulong) ReadUInt32BigEndian(buffer, 0) << 32) | ReadUInt32BigEndian(buffer, 4);
    }
    public static void XorBytes(byte[] source, int sourceOffset, int count, byte[] target, int targetOffset)
    {
        for (; count > 0; count--)
        {
            // Target is modified in place; source is only read.
            target[targetOffset++] ^= source[sourceOffset++];
        }
    }
    public static int CompareBytesAt(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
    {
        for (int index = 0; index < count; index++)
            if (first[firstOffset + index] != second[secondOffset + index])
                return second[secondOffset + index] - first[firstOffset + index];
        return 0;
    }
    public static int CompareBytes(byte[] first, byte[] second)
    {
        // Length decides before content: a shorter second array always gives a negative result.
        if (first.Length != second.Length)
            return second.Length - first.Length;
        return CompareBytesAt(first, 0, second, 0, first.Length);
    }
    public static int CompareBytesToValue(byte[] buffer, int offset, int count, byte value)
    {
        for (int end = offset + count, index = offset; index < end; index++)
            if (buffer[index] != value)
                return value - buffer[index];
        return 0;
    }
    public static byte[] ResizeBytes(byte[] source, int length)
    {
        byte[] result = new byte[length];
        // Copies the shorter of the two lengths, so growing pads with zeros and shrinking
        // truncates.
        System.Buffer.BlockCopy(source, 0, result, 0, System.Math.Min(source.Length, result.Length));
        return result;
    }
    public static byte[] GenerateRandomBytes(int count)
    {
        byte[] result = new byte[count];
        new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(result);
        return result;
    }
    public static byte[] ToBigEndianBytes(uint[] values)
    {
        int length = values.Length;
        byte[] result = new byte[length * 4];
        int position = 0;
        for (int index = 0; index < length; index++)
        {
            uint value = values[index];
            // Each element takes four bytes, most significant first.
            result[position + 3] = (byte) value;
            result[position + 2] = (byte) (value >> 8);
            result[position + 1] = (byte) (value >> 16);
            result[position] = (byte) (value >> 24);
            position += 4;
        }
        return result;
    }
    public static string BytesToAsciiString(byte[] bytes)
    {
        // Bytes above 0x7F have no ASCII character and are replaced in the result.
        return System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length);
    }
}
}
