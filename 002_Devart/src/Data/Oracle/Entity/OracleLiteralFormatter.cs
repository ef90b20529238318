/*
 * Oracle-specific literal formatting that picks SQL functions and casts from the Oracle store type
 * carried in databaseSpecificType. Strings get an N prefix or a CLOB conversion, and binary data
 * and GUIDs become hex RAW or BLOB expressions. Dates and times become TO_DATE, TO_TIMESTAMP,
 * TO_TIMESTAMP_TZ or INTERVAL casts, and booleans may be written as 'Y' or 'N'. Callers use the
 * shared Instance, since the constructor is private.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  class OracleLiteralFormatter : global::Devart.Common.Entity.LiteralFormatter
  {
    private OracleLiteralFormatter()
    {
    }

    internal override string FormatString(object value, int databaseSpecificType)
    {
      // The Default store type is rejected up front, because a string literal needs a specific
      // store type to decide its form.
      OracleStoreType oreType = (OracleStoreType)databaseSpecificType;
      if (oreType == OracleStoreType.Default)
        throw new InvalidOperationException("String constant processing failed: Non-empty OracleEntityDbType waiting, but default found.");

      StringBuilder builder = new StringBuilder(200);
      switch (oreType)
      {
        // National character types get the N prefix, so "abc" becomes N'abc'.
        case OracleStoreType.NVarchar2:
        case OracleStoreType.NChar:
          builder.Append("N");
          builder.Append(this.TrimAndQuote(value as string));
          break;

        case OracleStoreType.NClob:
          builder.Append("TO_NCLOB(");
          builder.Append(this.TrimAndQuote(value as string));
          builder.Append(")");
          break;
        case OracleStoreType.Clob:
          builder.Append("TO_CLOB(");
          builder.Append(this.TrimAndQuote(value as string));
          builder.Append(")");
          break;
        case OracleStoreType.Guid:
          // A Guid column receives text here. The text is parsed into a Guid, with empty or null
          // giving Guid.Empty, and written in the binary form FormatGuid produces. Text that is
          // not valid GUID text makes the Guid constructor throw FormatException.
          string strValue = value as string;
          if (String.IsNullOrEmpty(strValue))
            value = Guid.Empty;
          else
            value = new Guid(strValue);

          builder.Append(this.FormatGuid(value, databaseSpecificType));
          break;
        default:
          builder.Append(this.TrimAndQuote(value as string));
          break;
      }

      return builder.ToString();
    }

    internal override string FormatBinary(object value, int databaseSpecificType)
    {
      OracleStoreType oreType = (OracleStoreType)databaseSpecificType;

      // The value must be a byte array. For example, {0x01, 0xAB} gives TO_BLOB('01AB') for Blob
      // and CAST('01AB' AS RAW(2)) otherwise, where the RAW length is the byte count.
      byte[] data = (byte[])value;
      string hex = ToHexString(data);
      StringBuilder builder;
      if (oreType == OracleStoreType.Blob)
      {
        // 11 is the length of the fixed text TO_BLOB(' plus ').
        builder = new StringBuilder(11 + hex.Length);
        builder.Append("TO_BLOB('");
        builder.Append(hex);
        builder.Append("')");
      }
      else
      {
        builder = new StringBuilder(20 + hex.Length);
        builder.Append("CAST('");
        builder.Append(hex);
        builder.Append("' AS ");
        builder.Append("RAW");
        builder.Append("(");
        builder.Append(data.Length.ToString(CultureInfo.InvariantCulture));
        builder.Append("))");
      }

      return builder.ToString();
    }

    internal override  string FormatDateTime(object value, int databaseSpecificType)
    {
      StringBuilder builder = new StringBuilder();
      DateTime dt = (DateTime)value;

      // Only the millisecond part decides the first branch: nonzero milliseconds give TO_TIMESTAMP
      // with seven fraction digits, so 10:30:00.250 is written as 10:30:00.2500000. Otherwise a
      // nonzero time gives TO_DATE with seconds, and midnight gives a date-only TO_DATE.
      if (dt.Millisecond != 0)
      {
        builder.Append("TO_TIMESTAMP('");
        builder.Append(dt.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture));
        builder.Append("', 'yyyy-mm-dd hh24:mi:ss.ff')");
      }
      else if (dt.Hour != 0 || dt.Minute != 0 || dt.Second != 0)
      {
        builder.Append("TO_DATE('");
        builder.Append(dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        builder.Append("', 'yyyy-mm-dd hh24:mi:ss')");
      }
      else
      {
        builder.Append("TO_DATE('");
        builder.Append(dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        builder.Append("', 'yyyy-mm-dd')");
      }

      return builder.ToString();
    }

    internal override string FormatDateTimeOffset(object value, int databaseSpecificType)
    {
      StringBuilder builder = new StringBuilder();
      DateTimeOffset dt = (DateTimeOffset)value;

      // The same three-way split as FormatDateTime, but every branch uses TO_TIMESTAMP_TZ. The
      // offset written by zzz, such as +02:00, is read back by TZH:TZM.
      if (dt.Millisecond != 0)
      {
        builder.Append("TO_TIMESTAMP_TZ('");
        builder.Append(dt.ToString("yyyy-MM-dd HH:mm:ss.fffffff zzz", CultureInfo.InvariantCulture));
        builder.Append("', 'yyyy-mm-dd HH24:MI:SS.FF7 TZH:TZM')");
      }
      else if (dt.Hour != 0 || dt.Minute != 0 || dt.Second != 0)
      {
        builder.Append("TO_TIMESTAMP_TZ('");
        builder.Append(dt.ToString("yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture));
        builder.Append("', 'yyyy-mm-dd HH24:MI:SS TZH:TZM')");
      }
      else
      {
        builder.Append("TO_TIMESTAMP_TZ('");
        builder.Append(dt.ToString("yyyy-MM-dd zzz", CultureInfo.InvariantCulture));
        builder.Append("', 'yyyy-mm-dd TZH:TZM')");
      }

      return builder.ToString();
    }

    internal override string FormatTimeSpan(object value, int databaseSpecificType)
    {
      StringBuilder builder = new StringBuilder();
      builder.Append("CAST('");
      TimeSpan timespan = (TimeSpan)value;
      // Components are written without padding except milliseconds, so 1 day 2 h 3 min 4.005 s
      // gives CAST('1 2:3:4.005' AS INTERVAL DAY TO SECOND).
      if (timespan.Milliseconds != 0)
      {
        builder.Append(String.Format(CultureInfo.InvariantCulture, "{0} {1}:{2}:{3}.{4:000}", timespan.Days,
        timespan.Hours, timespan.Minutes, timespan.Seconds, timespan.Milliseconds));
      }
      else
      {
        builder.Append(String.Format(CultureInfo.InvariantCulture, "{0} {1}:{2}:{3}", timespan.Days,
        timespan.Hours, timespan.Minutes, timespan.Seconds));
      }
      builder.Append("' AS INTERVAL DAY TO SECOND)");
      return builder.ToString();
    }

    internal override string FormatGuid(object value, int databaseSpecificType)
    {
      Guid guid = (Guid)value;
      // A GUID is written as its 16-byte ToByteArray form through FormatBinary with store type 0,
      // not as the quoted text the base class uses.
      byte[] data = guid.ToByteArray();
      return FormatBinary(data, 0);
    }

    internal override string FormatBoolean(object value, int databaseSpecificType)
    {
      OracleStoreType oreType = (OracleStoreType)databaseSpecificType;
      switch (oreType)
      {
        case OracleStoreType.YesNoBoolean:
          // Only YesNoBoolean changes the form, to a quoted 'Y' or 'N'; every other store type
          // keeps the base 1 or 0.
          return (bool)value ? "'Y'" : "'N'";

        default:
          return base.FormatBoolean(value, databaseSpecificType);
      }
    }

    private string TrimAndQuote(string s)
    {
      // Doubles fullwidth apostrophes (U+FF07) here, and QuoteString then doubles ASCII
      // apostrophes. A null string throws at this Replace.
      return QuoteString(s.Replace("＇", "＇＇"));
    }

    /// <summary>
    /// The shared instance; because the constructor is private, no other instance can be created
    /// outside the class.
    /// </summary>
    internal static OracleLiteralFormatter Instance = new OracleLiteralFormatter();
  }
}
