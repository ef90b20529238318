using System;
using System.Data.SqlTypes;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>An Oracle DATE (to the second), or null.</summary>
  public struct OracleDate : IComparable, INullable
  {
    public static readonly OracleDate Null = new OracleDate();
    public static readonly OracleDate MinValue = new OracleDate(new DateTime(1, 1, 1));
    public static readonly OracleDate MaxValue = new OracleDate(new DateTime(9999, 12, 31, 23, 59, 59));

    private readonly DateTime value;
    private readonly bool hasValue;

    /// <summary>The date and time; fractions of a second are dropped, as the DATE type keeps none.</summary>
    public OracleDate(DateTime value)
    {
      this.value = value.AddTicks(-(value.Ticks % TimeSpan.TicksPerSecond));
      hasValue = true;
    }

    public OracleDate(int year, int month, int day, int hour, int minute, int second)
      : this(new DateTime(year, month, day, hour, minute, second))
    {
    }

    public bool IsNull
    {
      get { return !hasValue; }
    }

    public DateTime Value
    {
      get
      {
        if (!hasValue)
          throw new SqlNullValueException();
        return value;
      }
    }

    public int Year { get { return Value.Year; } }
    public int Month { get { return Value.Month; } }
    public int Day { get { return Value.Day; } }
    public int Hour { get { return Value.Hour; } }
    public int Minute { get { return Value.Minute; } }
    public int Second { get { return Value.Second; } }

    public static OracleDate Parse(string text)
    {
      return new OracleDate(DateTime.Parse(text, CultureInfo.CurrentCulture));
    }

    /// <summary>Nulls sort first.</summary>
    public int CompareTo(object obj)
    {
      if (!(obj is OracleDate))
        throw new ArgumentException("Object must be of type OracleDate.");
      OracleDate other = (OracleDate)obj;
      if (IsNull || other.IsNull)
        return IsNull ? (other.IsNull ? 0 : -1) : 1;
      return value.CompareTo(other.value);
    }

    public override bool Equals(object obj)
    {
      return obj is OracleDate && CompareTo(obj) == 0;
    }

    public override int GetHashCode()
    {
      return hasValue ? value.GetHashCode() : 0;
    }

    public override string ToString()
    {
      return hasValue ? value.ToString(CultureInfo.CurrentCulture) : "null";
    }

    public static explicit operator DateTime(OracleDate date)
    {
      return date.Value;
    }

    public static explicit operator OracleDate(DateTime date)
    {
      return new OracleDate(date);
    }
  }

  /// <summary>An Oracle INTERVAL DAY TO SECOND, or null.</summary>
  public struct OracleIntervalDS : IComparable, INullable
  {
    public static readonly OracleIntervalDS Null = new OracleIntervalDS();
    public static readonly OracleIntervalDS Zero = new OracleIntervalDS(TimeSpan.Zero);

    private readonly TimeSpan value;
    private readonly bool hasValue;

    public OracleIntervalDS(TimeSpan value)
    {
      this.value = value;
      hasValue = true;
    }

    public OracleIntervalDS(int days, int hours, int minutes, int seconds, int nanoseconds)
      : this(new TimeSpan(days, hours, minutes, seconds) + TimeSpan.FromTicks(nanoseconds / 100))
    {
    }

    public bool IsNull
    {
      get { return !hasValue; }
    }

    public TimeSpan Value
    {
      get
      {
        if (!hasValue)
          throw new SqlNullValueException();
        return value;
      }
    }

    public int Days { get { return Value.Days; } }
    public int Hours { get { return Value.Hours; } }
    public int Minutes { get { return Value.Minutes; } }
    public int Seconds { get { return Value.Seconds; } }
    public int Nanoseconds { get { return (int)(Value.Ticks % TimeSpan.TicksPerSecond * 100); } }

    public int CompareTo(object obj)
    {
      if (!(obj is OracleIntervalDS))
        throw new ArgumentException("Object must be of type OracleIntervalDS.");
      OracleIntervalDS other = (OracleIntervalDS)obj;
      if (IsNull || other.IsNull)
        return IsNull ? (other.IsNull ? 0 : -1) : 1;
      return value.CompareTo(other.value);
    }

    public override bool Equals(object obj)
    {
      return obj is OracleIntervalDS && CompareTo(obj) == 0;
    }

    public override int GetHashCode()
    {
      return hasValue ? value.GetHashCode() : 0;
    }

    public override string ToString()
    {
      return hasValue ? value.ToString() : "null";
    }
  }

  /// <summary>An Oracle INTERVAL YEAR TO MONTH, or null, held as a count of months.</summary>
  public struct OracleIntervalYM : IComparable, INullable
  {
    public static readonly OracleIntervalYM Null = new OracleIntervalYM();
    public static readonly OracleIntervalYM Zero = new OracleIntervalYM(0);

    private readonly long months;
    private readonly bool hasValue;

    public OracleIntervalYM(long totalMonths)
    {
      months = totalMonths;
      hasValue = true;
    }

    public OracleIntervalYM(int years, int months) : this(years * 12L + months)
    {
    }

    public bool IsNull
    {
      get { return !hasValue; }
    }

    /// <summary>The interval in months.</summary>
    public long Value
    {
      get
      {
        if (!hasValue)
          throw new SqlNullValueException();
        return months;
      }
    }

    public int Years { get { return (int)(Value / 12); } }
    public int Months { get { return (int)(Value % 12); } }

    public int CompareTo(object obj)
    {
      if (!(obj is OracleIntervalYM))
        throw new ArgumentException("Object must be of type OracleIntervalYM.");
      OracleIntervalYM other = (OracleIntervalYM)obj;
      if (IsNull || other.IsNull)
        return IsNull ? (other.IsNull ? 0 : -1) : 1;
      return months.CompareTo(other.months);
    }

    public override bool Equals(object obj)
    {
      return obj is OracleIntervalYM && CompareTo(obj) == 0;
    }

    public override int GetHashCode()
    {
      return hasValue ? months.GetHashCode() : 0;
    }

    /// <summary>As Oracle shows it: [-]years-months.</summary>
    public override string ToString()
    {
      if (!hasValue)
        return "null";
      return (months < 0 ? "-" : "") + Math.Abs(months / 12) + "-" + Math.Abs(months % 12);
    }
  }
}
