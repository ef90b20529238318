using System;

namespace Devart.Security
{
  /// <summary>
  /// Reads DER elements (tag, length, content) from a byte array at a running offset.
  /// </summary>
  internal static class DerReader
  {
    /// <summary>Skips the tag and returns the length that follows it.</summary>
    public static long ReadLength(byte[] der, ref long offset)
    {
      offset++;
      int first = der[offset++];
      if (first < 0x80)
        return first;
      long length = 0;
      for (int i = 0; i < (first & 0x7f); i++)
        length = (length << 8) | der[offset++];
      return length;
    }

    /// <summary>Reads a one-byte element, such as a key's version number.</summary>
    public static byte ReadByte(byte[] der, ref long offset)
    {
      byte[] content = ReadBytes(der, ref offset);
      return content.Length == 0 ? (byte)0 : content[content.Length - 1];
    }

    /// <summary>Reads a whole element and returns its content; an INTEGER loses its sign byte.</summary>
    public static byte[] ReadBytes(byte[] der, ref long offset)
    {
      byte tag = der[offset];
      long length = ReadLength(der, ref offset);
      if (length > der.Length - offset)
        throw new Exception("Invalid key.");
      long start = offset;
      offset += length;
      if (tag == 0x02 && length > 1 && der[start] == 0)
      {
        start++;
        length--;
      }
      byte[] content = new byte[length];
      Array.Copy(der, start, content, 0, length);
      return content;
    }
  }
}
