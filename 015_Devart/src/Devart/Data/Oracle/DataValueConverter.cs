namespace Devart.Data.Oracle
{
  /// <summary>Reads and writes the server's date and time value forms.</summary>
  internal static partial class DataValueConverter
  {
    /// <summary>
    /// BINARY_FLOAT on the wire: the IEEE bits big-endian, with the sign bit set for a value
    /// that is not negative and every bit inverted for a negative one, so the bytes sort as the
    /// numbers do.
    /// </summary>
    public static void WriteBinaryFloat(byte[] data, int offset, float value)
    {
      WriteSortable(data, offset, System.BitConverter.GetBytes(value));
    }

    public static void WriteBinaryDouble(byte[] data, int offset, double value)
    {
      WriteSortable(data, offset, System.BitConverter.GetBytes(value));
    }

    public static float ReadBinaryFloat(byte[] data, int offset)
    {
      return System.BitConverter.ToSingle(ReadSortable(data, offset, 4), 0);
    }

    public static double ReadBinaryDouble(byte[] data, int offset)
    {
      return System.BitConverter.ToDouble(ReadSortable(data, offset, 8), 0);
    }

    private static void WriteSortable(byte[] data, int offset, byte[] bits)
    {
      if (System.BitConverter.IsLittleEndian)
        System.Array.Reverse(bits);
      bool negative = (bits[0] & 0x80) != 0;
      for (int i = 0; i < bits.Length; i++)
        data[offset + i] = negative ? (byte)~bits[i] : bits[i];
      if (!negative)
        data[offset] |= 0x80;
    }

    private static byte[] ReadSortable(byte[] data, int offset, int length)
    {
      byte[] bits = new byte[length];
      bool negative = (data[offset] & 0x80) == 0;
      for (int i = 0; i < length; i++)
        bits[i] = negative ? (byte)~data[offset + i] : data[offset + i];
      if (!negative)
        bits[0] &= 0x7F;
      if (System.BitConverter.IsLittleEndian)
        System.Array.Reverse(bits);
      return bits;
    }

    /// <summary>
    /// A time zone offset stored as two bytes, the hour biased by 20 and the minute by 60; the
    /// high bit of the hour byte marks the form and is not part of the value.
    /// </summary>
    public static void ReadTimeZoneOffset(byte[] data, int offset, out int hours, out int minutes)
    {
      hours = (data[offset] & 0x7F) - 20;
      minutes = data[offset + 1] - 60;
    }
  }
}
