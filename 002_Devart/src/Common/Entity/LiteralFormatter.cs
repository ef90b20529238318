/*
 * Turns a constant value into SQL literal text. FormatValue picks one virtual FormatXxx method by
 * primitive kind and passes it a database-specific type code that subclasses read to choose a
 * store-specific form. The base class writes numbers as plain text, with floating and decimal
 * values in invariant culture, strings and GUIDs as single-quoted text, and booleans as 1 or 0.
 * Date and time formatting is abstract, and DateTimeOffset and binary values throw
 * NotSupportedException unless a subclass overrides them. ToHexString and QuoteString are helpers
 * for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Objects.DataClasses;
using ExecutionFacetDescription = System.Collections.Generic.KeyValuePair<bool, bool>;

namespace Devart.Common.Entity
{
  internal abstract class LiteralFormatter
  {
    internal abstract string FormatDateTime(object value, int databaseSpecificType);

    internal abstract string FormatTimeSpan(object value, int databaseSpecificType);

    protected LiteralFormatter()
    {
    }

    /// <summary>
    /// The constant supplies the value, its primitive kind and its flags, and the flags serve as
    /// the database-specific type.
    /// </summary>
    internal string FormatParameter(ConstantExpression value)
    {
      return FormatValue(value.Value, value.GetValueType(), value.GetFlags());
    }

    /// <summary>
    /// A kind with no case here throws the error built by ErrorFactory instead of returning text.
    /// </summary>
    internal string FormatValue(object value, PrimitiveKind primitiveTypeKind, int databaseSpecificType)
    {
      string literal;
      switch (primitiveTypeKind)
      {
        case PrimitiveKind.Byte:
          literal = this.FormatByte(value, databaseSpecificType);
          break;

        case PrimitiveKind.Int16:
          literal = this.FormatInt16(value, databaseSpecificType);
          break;

        case PrimitiveKind.Int32:
          literal = this.FormatInt32(value, databaseSpecificType);
          break;

        case PrimitiveKind.Int64:
          literal = this.FormatInt64(value, databaseSpecificType);
          break;

        case PrimitiveKind.Decimal:
          literal = this.FormatDecimal(value, databaseSpecificType);
          break;

        case PrimitiveKind.Single:
          literal = this.FormatSingle(value, databaseSpecificType);
          break;

        case PrimitiveKind.Double:
          literal = this.FormatDouble(value, databaseSpecificType);
          break;

        case PrimitiveKind.SByte:
          literal = this.FormatSByte(value, databaseSpecificType);
          break;

        case PrimitiveKind.String:
          literal = this.FormatString(value, databaseSpecificType);
          break;

        case PrimitiveKind.Binary:
          literal = this.FormatBinary(value, databaseSpecificType);
          break;

        case PrimitiveKind.Time:
          literal = this.FormatTimeSpan(value, databaseSpecificType);
          break;

        case PrimitiveKind.DateTime:
          literal = this.FormatDateTime(value, databaseSpecificType);
          break;

        case PrimitiveKind.DateTimeOffset:
          literal = this.FormatDateTimeOffset(value, databaseSpecificType);
          break;

        case PrimitiveKind.Boolean:
          literal = this.FormatBoolean(value, databaseSpecificType);
          break;

        case PrimitiveKind.Guid:
          literal = this.FormatGuid(value, databaseSpecificType);
          break;

        default:
          throw ErrorFactory.UnexpectedPrimitiveTypeKindError(primitiveTypeKind);
      }

      return literal;
    }

    /// <summary>
    /// Integer kinds use the value's own ToString with no culture argument.
    /// </summary>
    internal virtual string FormatSByte(object value, int databaseSpecificType)
    {
      return value.ToString();
    }

    internal virtual string FormatByte(object value, int databaseSpecificType)
    {
      return value.ToString();
    }

    internal virtual string FormatInt16(object value, int databaseSpecificType)
    {
      return value.ToString();
    }

    internal virtual string FormatInt32(object value, int databaseSpecificType)
    {
      return value.ToString();
    }

    internal virtual string FormatInt64(object value, int databaseSpecificType)
    {
      return value.ToString();
    }
    /// <summary>
    /// This tests the runtime type because the boxed value need not match the declared kind. A
    /// Single, Double or Decimal is written in invariant culture, so 1.5 stays "1.5" rather than
    /// "1,5". Any other type falls back to ToString.
    /// </summary>
    internal virtual string FormatDecimal(object value, int databaseSpecificType)
    {
      if (value is Single)
        return ((Single)value).ToString(System.Globalization.CultureInfo.InvariantCulture);

      if (value is Double)
        return ((Double)value).ToString(System.Globalization.CultureInfo.InvariantCulture);

      if (value is Decimal)
        return ((Decimal)value).ToString(System.Globalization.CultureInfo.InvariantCulture);

      return value.ToString();
    }

    internal virtual string FormatSingle(object value, int databaseSpecificType)
    {
      if (value is Double)
        return ((Double)value).ToString(System.Globalization.CultureInfo.InvariantCulture);

      if (value is Single)
        return ((Single)value).ToString(System.Globalization.CultureInfo.InvariantCulture);

      if (value is Decimal)
        return ((Decimal)value).ToString(System.Globalization.CultureInfo.InvariantCulture);

      return value.ToString();
    }

    internal virtual string FormatDouble(object value, int databaseSpecificType)
    {
      if (value is Decimal)
        return ((Decimal)value).ToString(System.Globalization.CultureInfo.InvariantCulture);

      if (value is Double)
        return ((Double)value).ToString(System.Globalization.CultureInfo.InvariantCulture);

      if (value is Single)
        return ((Single)value).ToString(System.Globalization.CultureInfo.InvariantCulture);

      return value.ToString();
    }

    internal virtual string FormatDateTimeOffset(object value, int databaseSpecificType)
    {
      throw CreateNotSupportedException(PrimitiveKind.DateTimeOffset);
    }

    /// <summary>
    /// A value that is not a string becomes null through the as cast and reaches QuoteString as
    /// null.
    /// </summary>
    internal virtual string FormatString(object value, int databaseSpecificType)
    {
      return this.QuoteString(value as string);
    }

    internal virtual string FormatBinary(object value, int databaseSpecificType)
    {
      throw CreateNotSupportedException(PrimitiveKind.Binary);
    }

    internal virtual string FormatBoolean(object value, int databaseSpecificType)
    {
      // The boxed value must be a bool; the unboxing cast throws InvalidCastException otherwise.
      return (bool)value ? "1" : "0";
    }

    /// <summary>
    /// Guid.ToString gives the hyphenated 36-character form, which is then quoted.
    /// </summary>
    internal virtual string FormatGuid(object value, int databaseSpecificType)
    {
      return QuoteString(((Guid)value).ToString());
    }

    #region ToByteArray("X2")
    /// <summary>
    /// Indexed by a 4-bit value from 0 to 15, giving uppercase letters for 10 to 15.
    /// </summary>
    private static readonly char[] hexDigits = new char[]
        {
            '0', '1', '2', '3', '4', '5', '6', '7',
            '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };

    /// <summary>
    /// Writes two uppercase hex digits per byte, high nibble first, so byte 0x3C becomes "3C" and
    /// the result is always twice the array length.
    /// </summary>
    internal static string ToHexString(byte[] buf)
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder(buf.Length * 2);
      for (int i = 0; i < buf.Length; i++)
      {
        sb.Append(hexDigits[(buf[i] & 0xF0) >> 4]);
        sb.Append(hexDigits[buf[i] & 0x0F]);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Wraps the text in single quotes and doubles each embedded quote, so it's becomes 'it''s'.
    /// The value must not be null, because Replace is called on it directly.
    /// </summary>
    protected string QuoteString(string value)
    {
      return "'" + value.Replace("'", "''") + "'";
    }
    #endregion

    /// <summary>
    /// The exception is returned rather than thrown, so callers write throw
    /// CreateNotSupportedException(...).
    /// </summary>
    protected NotSupportedException CreateNotSupportedException(PrimitiveKind primitiveTypeKind)
    {
      return new NotSupportedException(String.Format("Unsupported literal primitive type kind '{0}'.", primitiveTypeKind));
    }
  }
}
