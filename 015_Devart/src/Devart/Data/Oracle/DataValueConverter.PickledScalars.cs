using System;
using System.Text;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The scalar forms inside a pickled object or ANYDATA image (no length, no indicator): text in
  /// the session's character set (AL16UTF16 for the national set), NUMBER, DATE, TIMESTAMP, RAW,
  /// BINARY_FLOAT/DOUBLE.
  /// </summary>
  internal static partial class DataValueConverter
  {
    public static byte[] ConvertToBytes(object value, int typeCode, bool national, IConnectionInfo connection)
    {
      switch (typeCode)
      {
        case 1:
        case 5:
        case 9:
        case 96:
        case 286:
        case 287:
          return TextEncoding(national, connection).GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        case 2:
        case 3:
        case 6:
        case 4:
        case 21:
        case 22:
        {
          byte[] number = new byte[22];
          int length = OracleNumber2.FromDecimal(Convert.ToDecimal(value is OracleNumber ? ((OracleNumber)value).Value : value), number, 0);
          byte[] result = new byte[length];
          Buffer.BlockCopy(number, 0, result, 0, length);
          return result;
        }
        case 100:
        {
          byte[] result = new byte[4];
          WriteBinaryFloat(result, 0, Convert.ToSingle(value));
          return result;
        }
        case 101:
        {
          byte[] result = new byte[8];
          WriteBinaryDouble(result, 0, Convert.ToDouble(value));
          return result;
        }
        case 12:
          return DateBytes(value is OracleDate ? ((OracleDate)value).Value : Convert.ToDateTime(value), 7);
        case 180:
        case 187:
          return DateBytes(Convert.ToDateTime(value), 11);
        case 23:
        case 95:
          return (byte[])value;
        case 110:
          return ((RefValue)value).a();
        default:
          throw new NotSupportedException(string.Format("Data type {0} is not supported in object attributes.", typeCode));
      }
    }

    public static object ConvertFromBytes(byte[] data, int typeCode, bool national, IConnectionInfo connection)
    {
      switch (typeCode)
      {
        case 1:
        case 5:
        case 9:
        case 96:
        case 286:
        case 287:
          return TextEncoding(national, connection).GetString(data);
        case 2:
        case 3:
        case 6:
          return OracleNumber2.ToDecimal(data, 0, data.Length);
        case 4:
        case 22:
          return (double)OracleNumber2.ToDecimal(data, 0, data.Length);
        case 21:
          return (float)OracleNumber2.ToDecimal(data, 0, data.Length);
        case 100:
          return ReadBinaryFloat(data, 0);
        case 101:
          return ReadBinaryDouble(data, 0);
        case 12:
        case 180:
        case 187:
          return DateFromBytes(data);
        case 23:
        case 95:
          return data;
        case 110:
          // A REF attribute: its bytes, typed by the attribute (UdtSerializer.ReadAttribute wraps it as OracleRef).
          return connection.GetConverter().CreateRawValue(connection, null, data);
        default:
          throw new NotSupportedException(string.Format("Data type {0} is not supported in object attributes.", typeCode));
      }
    }

    private static Encoding TextEncoding(bool national, IConnectionInfo connection)
    {
      if (national)
        return Encoding.BigEndianUnicode;
      // As the session's converter gives it: UTF-8 on a Unicode session, else the default code page.
      return connection == null || (connection.Settings != null && connection.Settings.Unicode) ? Encoding.UTF8 : CharsetMapper.GetDefaultEncoding();
    }

    /// <summary>DATE: century and year biased by 100, month, day, hour, minute and second biased by 1; TIMESTAMP adds the nanoseconds big-endian.</summary>
    private static byte[] DateBytes(DateTime value, int length)
    {
      byte[] data = new byte[length];
      data[0] = (byte)(value.Year / 100 + 100);
      data[1] = (byte)(value.Year % 100 + 100);
      data[2] = (byte)value.Month;
      data[3] = (byte)value.Day;
      data[4] = (byte)(value.Hour + 1);
      data[5] = (byte)(value.Minute + 1);
      data[6] = (byte)(value.Second + 1);
      if (length == 11)
        Buffer.BlockCopy(BigEndianConverter.a((int)(value.Ticks % TimeSpan.TicksPerSecond * 100)), 0, data, 7, 4);
      return data;
    }

    private static DateTime DateFromBytes(byte[] data)
    {
      DateTime value = new DateTime((data[0] - 100) * 100 + data[1] - 100, data[2], data[3], data[4] - 1, data[5] - 1, data[6] - 1);
      if (data.Length >= 11)
        value = value.AddTicks(BigEndianConverter.ToInt32(data, 7) / 100);
      return value;
    }
  }
}
