using System;
using System.Data.SqlTypes;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// An Oracle TIMESTAMP value, with the time zone offset of TIMESTAMP WITH TIME ZONE (zero
  /// otherwise); Null is the SQL NULL.
  /// </summary>
  [Serializable]
  public struct OracleTimeStamp : INullable, IComparable
  {
    public static readonly OracleTimeStamp Null = new OracleTimeStamp(true);

    private readonly bool isNull;
    private readonly DateTime value;
    private readonly TimeSpan offset;

    private OracleTimeStamp(bool isNull)
    {
      this.isNull = isNull;
      value = DateTime.MinValue;
      offset = TimeSpan.Zero;
    }

    public OracleTimeStamp(DateTime value) : this(value, TimeSpan.Zero)
    {
    }

    /// <summary>timeZone is an offset as "+02:00", "-05:30" or "02:00:00".</summary>
    public OracleTimeStamp(DateTime value, string timeZone) : this(value, ParseOffset(timeZone))
    {
    }

    public OracleTimeStamp(DateTimeOffset value) : this(value.DateTime, value.Offset)
    {
    }

    private OracleTimeStamp(DateTime value, TimeSpan offset)
    {
      isNull = false;
      this.value = value;
      this.offset = offset;
    }

    private static TimeSpan ParseOffset(string timeZone)
    {
      if (string.IsNullOrEmpty(timeZone))
        return TimeSpan.Zero;
      string text = timeZone.Trim();
      bool negative = text.StartsWith("-");
      if (negative || text.StartsWith("+"))
        text = text.Substring(1);
      TimeSpan result = TimeSpan.Parse(text, CultureInfo.InvariantCulture);
      return negative ? result.Negate() : result;
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    private void CheckNull()
    {
      if (isNull)
        throw new SqlNullValueException();
    }

    public DateTime Value
    {
      get { CheckNull(); return value; }
    }

    public TimeSpan TimeZoneOffset
    {
      get { CheckNull(); return offset; }
    }

    /// <summary>The offset as Oracle writes it, "+hh:mm".</summary>
    public string TimeZone
    {
      get { CheckNull(); return (offset < TimeSpan.Zero ? "-" : "+") + offset.Duration().ToString(@"hh\:mm", CultureInfo.InvariantCulture); }
    }

    public int CompareTo(object obj)
    {
      OracleTimeStamp other = (OracleTimeStamp)obj;
      if (isNull || other.isNull)
        return isNull == other.isNull ? 0 : (isNull ? -1 : 1);
      return (value - offset).CompareTo(other.value - other.offset);
    }

    public override bool Equals(object obj)
    {
      return obj is OracleTimeStamp && CompareTo(obj) == 0;
    }

    public override int GetHashCode()
    {
      return isNull ? 0 : (value - offset).GetHashCode();
    }

    public override string ToString()
    {
      if (isNull)
        return "null";
      string text = value.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
      return offset == TimeSpan.Zero ? text : text + " " + TimeZone;
    }
  }
}
