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

    /// <summary>
    /// Oracle's DATE/TIMESTAMP form of length bytes: century and year + 100, month, day, hour,
    /// minute and second + 1 (7 bytes), then the nanoseconds (4 bytes, big-endian), then the time
    /// zone's hour + 20 and minute + 60 (TIMESTAMP WITH TIME ZONE, 13 bytes).
    /// </summary>
    public static OracleTimeStamp ReadTimeStamp(byte[] data, int offset, int length, OracleDbType type)
    {
      System.DateTime value = new System.DateTime((data[offset] - 100) * 100 + data[offset + 1] - 100, data[offset + 2], data[offset + 3], data[offset + 4] - 1, data[offset + 5] - 1, data[offset + 6] - 1);
      if (length >= 11)
        value = value.AddTicks((long)(uint)((data[offset + 7] << 24) | (data[offset + 8] << 16) | (data[offset + 9] << 8) | data[offset + 10]) / 100);
      if (length < 13)
        return new OracleTimeStamp(value);
      int hours;
      int minutes;
      ReadTimeZoneOffset(data, offset + 11, out hours, out minutes);
      return new OracleTimeStamp(new System.DateTimeOffset(value, new System.TimeSpan(hours, minutes, 0)));
    }

    /// <summary>The length of the form WriteTimeStamp writes for the type code: 13 with a time zone, 7 for DATE, else 11.</summary>
    public static byte GetTimeStampType(OracleTimeStamp value, int typeCode)
    {
      return (byte)(typeCode == 188 ? 13 : typeCode == 12 ? 7 : 11);
    }

    /// <summary>Writes ReadTimeStamp's form; a local time zone value (232) is already in the session's zone, sessionZone.</summary>
    public static void WriteTimeStamp(byte[] data, int offset, OracleTimeStamp value, int typeCode, byte[] sessionZone)
    {
      System.DateTime time = value.Value;
      data[offset] = (byte)(time.Year / 100 + 100);
      data[offset + 1] = (byte)(time.Year % 100 + 100);
      data[offset + 2] = (byte)time.Month;
      data[offset + 3] = (byte)time.Day;
      data[offset + 4] = (byte)(time.Hour + 1);
      data[offset + 5] = (byte)(time.Minute + 1);
      data[offset + 6] = (byte)(time.Second + 1);
      if (typeCode == 12)
        return;
      int nanoseconds = (int)(time.Ticks % System.TimeSpan.TicksPerSecond) * 100;
      data[offset + 7] = (byte)(nanoseconds >> 24);
      data[offset + 8] = (byte)(nanoseconds >> 16);
      data[offset + 9] = (byte)(nanoseconds >> 8);
      data[offset + 10] = (byte)nanoseconds;
      if (typeCode != 188)
        return;
      data[offset + 11] = (byte)(value.TimeZoneOffset.Hours + 20);
      data[offset + 12] = (byte)(value.TimeZoneOffset.Minutes + 60);
    }

    /// <summary>INTERVAL DAY TO SECOND, 11 bytes: days (4, big-endian, biased by 2^31), hours, minutes and seconds + 60, nanoseconds (4, biased).</summary>
    public static OracleIntervalDS ReadIntervalDS(byte[] data, int offset)
    {
      long days = (long)BiasedInt32(data, offset);
      long nanoseconds = (long)BiasedInt32(data, offset + 7);
      return new OracleIntervalDS(new System.TimeSpan(days * System.TimeSpan.TicksPerDay + (data[offset + 4] - 60) * System.TimeSpan.TicksPerHour
        + (data[offset + 5] - 60) * System.TimeSpan.TicksPerMinute + (data[offset + 6] - 60) * System.TimeSpan.TicksPerSecond + nanoseconds / 100));
    }

    public static void WriteIntervalDS(byte[] data, int offset, OracleIntervalDS value)
    {
      System.TimeSpan span = value.Value;
      WriteBiasedInt32(data, offset, span.Days);
      data[offset + 4] = (byte)(span.Hours + 60);
      data[offset + 5] = (byte)(span.Minutes + 60);
      data[offset + 6] = (byte)(span.Seconds + 60);
      WriteBiasedInt32(data, offset + 7, (int)(span.Ticks % System.TimeSpan.TicksPerSecond * 100));
    }

    /// <summary>INTERVAL YEAR TO MONTH, 5 bytes: years (4, big-endian, biased by 2^31), months + 60.</summary>
    public static OracleIntervalYM ReadIntervalYM(byte[] data, int offset)
    {
      return new OracleIntervalYM(BiasedInt32(data, offset), data[offset + 4] - 60);
    }

    public static void WriteIntervalYM(byte[] data, int offset, OracleIntervalYM value)
    {
      WriteBiasedInt32(data, offset, value.Years);
      data[offset + 4] = (byte)(value.Months + 60);
    }

    private static int BiasedInt32(byte[] data, int offset)
    {
      return (int)(((uint)data[offset] << 24 | (uint)data[offset + 1] << 16 | (uint)data[offset + 2] << 8 | data[offset + 3]) - 0x80000000u);
    }

    private static void WriteBiasedInt32(byte[] data, int offset, int value)
    {
      uint biased = (uint)value + 0x80000000u;
      data[offset] = (byte)(biased >> 24);
      data[offset + 1] = (byte)(biased >> 16);
      data[offset + 2] = (byte)(biased >> 8);
      data[offset + 3] = (byte)biased;
    }
  }
}
