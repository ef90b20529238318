/*
 * Produces Oracle SQL literals, reading the integer type code as an OracleEntityDbType to choose
 * the form. National and LOB strings get an N prefix or a TO_NCLOB or TO_CLOB wrapper, binaries
 * and guids become TO_BLOB or CAST ... AS RAW hex literals, and booleans may become 'Y' or 'N'.
 * Dates, timestamps, offsets and intervals are wrapped in conversion calls with explicit format
 * masks. Strings stored as guids are parsed and routed through the guid and binary formatters. One
 * shared instance is exposed through Instance, since the constructor is private.
 */
using System;
using System.Text;
using System.Globalization;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleLiteralFormatter : LiteralFormatter
  {
    private OracleLiteralFormatter()
    {
    }

    internal override string FormatString(object value, int typeCode)
    {
      OracleEntityDbType oraDbType = (OracleEntityDbType) typeCode;

      // String constants must carry a store type; Default means none was set and is rejected.
      if (oraDbType == OracleEntityDbType.Default)
        throw new InvalidOperationException(
          "String constant processing failed: Non-empty OracleEntityDbType waiting, but default found.");

      StringBuilder enquotedString = new StringBuilder(200);

      switch (oraDbType)
      {
        case OracleEntityDbType.NChar:
        case OracleEntityDbType.NVarChar:
          enquotedString.Append("N");
          enquotedString.Append(EnquoteSingleQuote(value as string));
          break;
        case OracleEntityDbType.NClob:
          enquotedString.Append("TO_NCLOB(");
          enquotedString.Append(EnquoteSingleQuote(value as string));
          enquotedString.Append(")");
          break;
        case OracleEntityDbType.Clob:
          enquotedString.Append("TO_CLOB(");
          enquotedString.Append(EnquoteSingleQuote(value as string));
          enquotedString.Append(")");
          break;
        // A null or empty string becomes Guid.Empty; any other text must parse as a Guid or the
        // constructor throws. The result is written as a binary literal through FormatGuid.
        case OracleEntityDbType.RawGuidAsString:
          string str = value as string;
          if (string.IsNullOrEmpty(str))
            value = Guid.Empty;
          else
            value = new Guid(str);

          enquotedString.Append(FormatGuid(value, typeCode));
          break;
        default:
          enquotedString.Append(EnquoteSingleQuote(value as string));
          break;
      }

      return enquotedString.ToString();
    }

    internal override string FormatBinary(object value, int typeCode)
    {
      OracleEntityDbType oraDbType = (OracleEntityDbType) typeCode;
      byte[] valueAsBinary = (byte[]) value;
      string hexString = ToHexString(valueAsBinary);
      StringBuilder hexString2;

      // Blob gives TO_BLOB('hex'); every other code gives a sized RAW cast, so bytes 1F A0 become
      // CAST('1FA0' AS RAW(2)). The builder capacities cover the fixed text around the hex digits.
      if (oraDbType == OracleEntityDbType.Blob)
      {
        hexString2 = new StringBuilder(11 + hexString.Length);
        hexString2.Append("TO_BLOB('");
        hexString2.Append(hexString);
        hexString2.Append("')");
      }
      else
      {
        hexString2 = new StringBuilder(20 + hexString.Length);
        hexString2.Append("CAST('");
        hexString2.Append(hexString);
        hexString2.Append("' AS ");
        hexString2.Append("RAW");
        hexString2.Append("(");
        hexString2.Append(valueAsBinary.Length.ToString(CultureInfo.InvariantCulture));
        hexString2.Append("))");
      }

      return hexString2.ToString();
    }

    /// <summary>
    /// Uses Guid.ToByteArray, whose first three groups are little-endian, so the hex differs from
    /// the Guid's text form in those groups; type code 0 is passed on to FormatBinary.
    /// </summary>
    internal override string FormatGuid(object value, int typeCode)
    {
      Guid g = (Guid) value;
      byte[] rawBuffer = g.ToByteArray();
      return FormatBinary(rawBuffer, 0);
    }

    internal override string FormatBoolean(object value, int typeCode)
    {
      OracleEntityDbType oraDbType = (OracleEntityDbType) typeCode;
      // YesNoCharAsBoolean columns get a quoted 'Y' or 'N'; all others fall back to the base 1 or
      // 0.
      if (oraDbType == OracleEntityDbType.YesNoCharAsBoolean)
      {
        if ((bool) value == false)
          return "'N'";
        return "'Y'";
      }

      return base.FormatBoolean(value, typeCode);
    }

    internal override string FormatTime(object value, int typeCode)
    {
      StringBuilder literal = new StringBuilder();
      literal.Append("CAST('");

      TimeSpan ts = (TimeSpan) value;
      // For example, 1 day, 2:03:04.005 is written as '1 2:3:4.005'. Parts are not zero-padded,
      // except milliseconds, which are always written with three digits.
      if (ts.Milliseconds != 0)
      {
        literal.Append(String.Format(CultureInfo.InvariantCulture, "{0} {1}:{2}:{3}.{4:000}",
          ts.Days, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds));
      }
      else
      {
        literal.Append(String.Format(CultureInfo.InvariantCulture, "{0} {1}:{2}:{3}",
          ts.Days, ts.Hours, ts.Minutes, ts.Seconds));
      }

      // The text is cast to an Oracle day-to-second interval.
      literal.Append("' AS INTERVAL DAY TO SECOND)");
      return literal.ToString();
    }

    internal override string FormatDateTime(object value, int typeCode)
    {
      StringBuilder literal = new StringBuilder();

      DateTime dt = (DateTime) value;
      // The form depends on which parts are present. Nonzero milliseconds give TO_TIMESTAMP with
      // seven fractional digits, any nonzero hour, minute or second gives TO_DATE with a 24-hour
      // time, and a bare date gives TO_DATE with the date mask only. For example, a time of
      // 13:05:00.000 takes the middle branch.
      if (dt.Millisecond != 0)
      {
        literal.Append("TO_TIMESTAMP('");
        literal.Append(dt.ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture));
        literal.Append("', 'yyyy-mm-dd hh24:mi:ss.ff')");
      }
      else if (dt.Hour != 0 || dt.Minute != 0 || dt.Second != 0)
      {
        literal.Append("TO_DATE('");
        literal.Append(dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
        literal.Append("', 'yyyy-mm-dd hh24:mi:ss')");
      }
      else
      {
        literal.Append("TO_DATE('");
        literal.Append(dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        literal.Append("', 'yyyy-mm-dd')");
      }

      return literal.ToString();
    }

    internal override string FormatDateTimeOffset(object value, int typeCode)
    {
      StringBuilder literal = new StringBuilder();

      DateTimeOffset dto = (DateTimeOffset) value;
      // Same three-way choice as FormatDateTime, using TO_TIMESTAMP_TZ throughout; the zzz
      // specifier writes the offset as, say, +05:30, which the TZH:TZM mask reads back.
      if (dto.Millisecond != 0)
      {
        literal.Append("TO_TIMESTAMP_TZ('");
        literal.Append(dto.ToString("yyyy-MM-dd HH:mm:ss.fffffff zzz", CultureInfo.InvariantCulture));
        literal.Append("', 'yyyy-mm-dd HH24:MI:SS.FF7 TZH:TZM')");
      }
      else if (dto.Hour != 0 || dto.Minute != 0 || dto.Second != 0)
      {
        literal.Append("TO_TIMESTAMP_TZ('");
        literal.Append(dto.ToString("yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture));
        literal.Append("', 'yyyy-mm-dd HH24:MI:SS TZH:TZM')");
      }
      else
      {
        literal.Append("TO_TIMESTAMP_TZ('");
        literal.Append(dto.ToString("yyyy-MM-dd zzz", CultureInfo.InvariantCulture));
        literal.Append("', 'yyyy-mm-dd TZH:TZM')");
      }

      return literal.ToString();
    }

    /// <summary>
    /// Doubles every fullwidth apostrophe (U+FF07) and then hands the text to QuoteString.
    /// </summary>
    private string EnquoteSingleQuote(string str)
    {
      return QuoteString(str.Replace("＇", "＇＇"));
    }

    /// <summary>
    /// Shared single instance; the private constructor allows no others.
    /// </summary>
    internal static OracleLiteralFormatter Instance = new OracleLiteralFormatter();
  }
}
