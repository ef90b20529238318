using System;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The Oracle NUMBER wire format: an exponent byte, then base-100 digits. A positive number has
  /// exponent byte 0xC1 + e (value = d1.d2d3... * 100^e) and digits d + 1; a negative number has
  /// exponent byte 0x3E - e, digits 101 - d and, when shorter than 20 digits, a closing 102.
  /// Zero is the single byte 0x80.
  /// </summary>
  internal static class OracleNumber2
  {
    /// <summary>The exponent and base-100 digits of the number in data[offset, offset + length).</summary>
    private static int Digits(byte[] data, int offset, int length, out int sign, out byte[] digits)
    {
      byte head = data[offset];
      if (length == 1 && head == 0x80)
      {
        sign = 0;
        digits = new byte[0];
        return 0;
      }
      bool positive = (head & 0x80) != 0;
      sign = positive ? 1 : -1;
      int exponent = positive ? (head & 0x7F) - 65 : ((~head) & 0x7F) - 65;
      int count = length - 1;
      if (!positive && count > 0 && data[offset + length - 1] == 102)
        count--;
      digits = new byte[count];
      for (int i = 0; i < count; i++)
        digits[i] = (byte)(positive ? data[offset + 1 + i] - 1 : 101 - data[offset + 1 + i]);
      return exponent;
    }

    /// <summary>The magnitude of an integral NUMBER and its sign (-1, 0, 1); a fraction is dropped.</summary>
    public static ulong a(byte[] data, int offset, int length, out int sign)
    {
      byte[] digits;
      int exponent = Digits(data, offset, length, out sign, out digits);
      ulong value = 0;
      for (int i = 0; i <= exponent; i++)
        value = checked(value * 100 + (i < digits.Length ? digits[i] : 0u));
      return value;
    }

    /// <summary>The 32-bit form of a(byte[], int, int, out int).</summary>
    public static uint b(byte[] data, int offset, int length, out int sign)
    {
      return checked((uint)a(data, offset, length, out sign));
    }

    /// <summary>The NUMBER as a double.</summary>
    public static double a(byte[] data, int offset, int length)
    {
      int sign;
      byte[] digits;
      int exponent = Digits(data, offset, length, out sign, out digits);
      double value = 0;
      for (int i = 0; i < digits.Length; i++)
        value += digits[i] * Math.Pow(100, exponent - i);
      return sign * value;
    }

    /// <summary>The NUMBER as a decimal.</summary>
    public static decimal ToDecimal(byte[] data, int offset, int length)
    {
      int sign;
      byte[] digits;
      int exponent = Digits(data, offset, length, out sign, out digits);
      decimal value = 0;
      int last = Math.Max(exponent, digits.Length - 1);
      for (int i = 0; i <= last; i++)
        value = value * 100 + (i < digits.Length ? digits[i] : 0);
      for (int i = last; i > exponent; i--)
        value /= 100;
      return sign < 0 ? -value : value;
    }

    /// <summary>The NUMBER of the 22-byte native form: a length byte, then the number.</summary>
    public static decimal ToDecimal(byte[] data, int offset)
    {
      return ToDecimal(data, offset + 1, data[offset]);
    }

    /// <summary>Writes the NUMBER of an integer's magnitude at data[offset]; returns its length.</summary>
    public static int a(ulong magnitude, byte[] data, int offset, bool positive)
    {
      if (magnitude == 0)
      {
        data[offset] = 0x80;
        return 1;
      }
      byte[] digits = new byte[10];
      int count = 0;
      for (ulong rest = magnitude; rest > 0; rest /= 100)
        digits[count++] = (byte)(rest % 100);
      int exponent = count - 1;
      int low = 0;
      while (digits[low] == 0)
        low++;
      int length = 1;
      data[offset] = (byte)(positive ? 0xC1 + exponent : 0x3E - exponent);
      for (int i = count - 1; i >= low; i--)
        data[offset + length++] = (byte)(positive ? digits[i] + 1 : 101 - digits[i]);
      if (!positive && length < 21)
        data[offset + length++] = 102;
      return length;
    }

    public static int a(uint magnitude, byte[] data, int offset, bool positive)
    {
      return a((ulong)magnitude, data, offset, positive);
    }

    /// <summary>
    /// Writes the NUMBER of a double (kept to the 15 significant digits a double holds, within
    /// decimal's range); returns its length.
    /// </summary>
    public static int a(double value, byte[] data, int offset)
    {
      return FromDecimal((decimal)value, data, offset);
    }

    /// <summary>Writes the NUMBER of value (up to 38 significant digits are kept); returns its length.</summary>
    public static int FromDecimal(decimal value, byte[] data, int offset)
    {
      if (value == 0)
      {
        data[offset] = 0x80;
        return 1;
      }
      bool positive = value > 0;
      string text = Math.Abs(value).ToString(CultureInfo.InvariantCulture);
      int point = text.IndexOf('.');
      string whole = point < 0 ? text : text.Substring(0, point);
      string fraction = point < 0 ? "" : text.Substring(point + 1).TrimEnd('0');
      whole = whole.TrimStart('0');
      if (whole.Length % 2 == 1)
        whole = "0" + whole;
      if (fraction.Length % 2 == 1)
        fraction += "0";
      string all = whole + fraction;
      int exponent = whole.Length / 2 - 1;
      int start = 0;
      while (start + 2 <= all.Length && all.Substring(start, 2) == "00")
      {
        start += 2;
        exponent--;
      }
      all = all.Substring(start);
      while (all.Length >= 2 && all.EndsWith("00"))
        all = all.Substring(0, all.Length - 2);
      int length = 1;
      data[offset] = (byte)(positive ? 0xC1 + exponent : 0x3E - exponent);
      for (int i = 0; i < all.Length; i += 2)
      {
        int digit = int.Parse(all.Substring(i, 2), CultureInfo.InvariantCulture);
        data[offset + length++] = (byte)(positive ? digit + 1 : 101 - digit);
      }
      if (!positive && length < 21)
        data[offset + length++] = 102;
      return length;
    }
  }
}
