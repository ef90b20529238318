namespace Devart.Data.Oracle
{
  /// <summary>Reads and writes the server's date and time value forms.</summary>
  internal static class DataValueConverter
  {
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
