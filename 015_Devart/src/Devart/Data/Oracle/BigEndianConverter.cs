using System;

namespace Devart.Data.Oracle
{
  /// <summary>Numbers to and from bytes in network (big-endian) order, as the wire formats hold them.</summary>
  internal static class BigEndianConverter
  {
    private static byte[] Ordered(byte[] bytes)
    {
      if (BitConverter.IsLittleEndian)
        Array.Reverse(bytes);
      return bytes;
    }

    private static byte[] Slice(byte[] buffer, int offset, int count)
    {
      byte[] bytes = new byte[count];
      Buffer.BlockCopy(buffer, offset, bytes, 0, count);
      return Ordered(bytes);
    }

    public static byte[] a(short value) { return Ordered(BitConverter.GetBytes(value)); }
    public static byte[] a(ushort value) { return Ordered(BitConverter.GetBytes(value)); }
    public static byte[] a(int value) { return Ordered(BitConverter.GetBytes(value)); }
    public static byte[] a(uint value) { return Ordered(BitConverter.GetBytes(value)); }
    public static byte[] a(long value) { return Ordered(BitConverter.GetBytes(value)); }
    public static byte[] a(ulong value) { return Ordered(BitConverter.GetBytes(value)); }
    public static byte[] a(float value) { return Ordered(BitConverter.GetBytes(value)); }
    public static byte[] a(double value) { return Ordered(BitConverter.GetBytes(value)); }

    /// <summary>The 8 bytes at offset as an unsigned number.</summary>
    public static ulong a(byte[] buffer, int offset) { return BitConverter.ToUInt64(Slice(buffer, offset, 8), 0); }

    /// <summary>The 4 bytes at offset as an unsigned number.</summary>
    public static uint b(byte[] buffer, int offset) { return BitConverter.ToUInt32(Slice(buffer, offset, 4), 0); }

    /// <summary>The 2 bytes at offset as an unsigned number.</summary>
    public static ushort c(byte[] buffer, int offset) { return BitConverter.ToUInt16(Slice(buffer, offset, 2), 0); }

    public static short ToInt16(byte[] buffer, int offset) { return BitConverter.ToInt16(Slice(buffer, offset, 2), 0); }
    public static long ToInt64(byte[] buffer, int offset) { return BitConverter.ToInt64(Slice(buffer, offset, 8), 0); }
    public static int ToInt32(byte[] buffer, int offset) { return BitConverter.ToInt32(Slice(buffer, offset, 4), 0); }
    public static float ToSingle(byte[] buffer, int offset) { return BitConverter.ToSingle(Slice(buffer, offset, 4), 0); }
    public static double ToDouble(byte[] buffer, int offset) { return BitConverter.ToDouble(Slice(buffer, offset, 8), 0); }
  }
}
