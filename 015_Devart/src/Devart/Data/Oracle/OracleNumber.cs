using System;
using System.Data.SqlTypes;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// An Oracle NUMBER value, held as a decimal (28 significant digits); Null is the SQL NULL. The
  /// byte form is the 22-byte native one: a length byte, then the NUMBER (see OracleNumber2).
  /// </summary>
  [Serializable]
  public struct OracleNumber : INullable, IComparable
  {
    public static readonly OracleNumber Null = new OracleNumber(true);

    private readonly bool isNull;
    private readonly decimal value;

    private OracleNumber(bool isNull)
    {
      this.isNull = isNull;
      value = 0;
    }

    public OracleNumber(decimal value)
    {
      isNull = false;
      this.value = value;
    }

    public OracleNumber(int value) : this((decimal)value)
    {
    }

    public OracleNumber(long value) : this((decimal)value)
    {
    }

    public OracleNumber(double value) : this((decimal)value)
    {
    }

    public OracleNumber(float value) : this((decimal)value)
    {
    }

    /// <summary>From the 22-byte native form.</summary>
    public OracleNumber(byte[] bytes) : this(OracleNumber2.ToDecimal(bytes, 0))
    {
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    public decimal Value
    {
      get
      {
        if (isNull)
          throw new SqlNullValueException();
        return value;
      }
    }

    public static OracleNumber Parse(string text)
    {
      return new OracleNumber(decimal.Parse(text, NumberStyles.Float, CultureInfo.CurrentCulture));
    }

    public static OracleNumber BuildFromInvariantString(string text)
    {
      return new OracleNumber(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
    }

    public static OracleNumber FromInt(int value)
    {
      return new OracleNumber(value);
    }

    public static int ToInt32(OracleNumber number)
    {
      return decimal.ToInt32(decimal.Truncate(number.Value));
    }

    public static bool Equal(OracleNumber x, OracleNumber y)
    {
      return !x.isNull && !y.isNull && x.value == y.value;
    }

    public static bool NotEqual(OracleNumber x, OracleNumber y)
    {
      return !x.isNull && !y.isNull && x.value != y.value;
    }

    public static bool operator ==(OracleNumber x, OracleNumber y) { return Equal(x, y); }
    public static bool operator !=(OracleNumber x, OracleNumber y) { return NotEqual(x, y); }
    public static explicit operator OracleNumber(int value) { return FromInt(value); }
    public static explicit operator int(OracleNumber value) { return ToInt32(value); }
    public static explicit operator decimal(OracleNumber value) { return value.Value; }

    public int CompareTo(object obj)
    {
      OracleNumber other = (OracleNumber)obj;
      if (isNull || other.isNull)
        return isNull == other.isNull ? 0 : (isNull ? -1 : 1);
      return value.CompareTo(other.value);
    }

    public override bool Equals(object obj)
    {
      return obj is OracleNumber && CompareTo(obj) == 0;
    }

    public override int GetHashCode()
    {
      return isNull ? 0 : value.GetHashCode();
    }

    public override string ToString()
    {
      return isNull ? "null" : value.ToString(CultureInfo.CurrentCulture);
    }
  }
}
