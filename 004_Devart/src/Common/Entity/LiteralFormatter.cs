/*
 * Turns constant values from a command tree into SQL literal text. FormatValue picks a per-kind
 * virtual formatter from the PrimitiveTypeKind and passes the constant's size facet along as an
 * integer type code, which derived formatters may read as a store-specific type. The base
 * formatters cover numbers, strings, booleans and guids. Date-time and time are abstract, and
 * DateTimeOffset and binary throw NotSupportedException unless a derived class overrides them.
 * Spatial values go through the spatial converters and are then quoted like strings.
 */
using System;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Text;
using System.Globalization;

namespace Devart.Common.Entity
{
  internal abstract class LiteralFormatter
  {
    internal string FormatValue(ConstantExpression constant)
    {
      // GetSize() supplies the type code handed to every formatter.
      return FormatValue(constant.Value, constant.GetTypeKind(), constant.GetSize());
    }

    internal string FormatValue(object value, PrimitiveTypeKind typeKind, int typeSpecificFacets)
    {
      string literal;
      switch (typeKind)
      {
        case PrimitiveTypeKind.String:
          literal = FormatString(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Int32:
          literal = FormatInt32(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Int64:
          literal = FormatInt64(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Double:
          literal = FormatDouble(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Decimal:
          literal = FormatDecimal(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.DateTime:
          literal = FormatDateTime(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Int16:
          literal = FormatInt16(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.SByte:
          literal = FormatSByte(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Byte:
          literal = FormatByte(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Single:
          literal = FormatSingle(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.DateTimeOffset:
          literal = FormatDateTimeOffset(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Time:
          literal = FormatTime(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Binary:
          literal = FormatBinary(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Boolean:
          literal = FormatBoolean(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Guid:
          literal = FormatGuid(value, typeSpecificFacets);
          break;

        case PrimitiveTypeKind.Geometry:
        case PrimitiveTypeKind.Geography:
          literal = SpatialLiteral(value, typeSpecificFacets);
          break;

        // Any kind not listed ends in the exception built by ErrorFactory.Unexpected.
        default:
          throw ErrorFactory.Unexpected(typeKind);
      }

      return literal;
    }

    /// <summary>
    /// Uppercase hex digits, indexed by nibble value.
    /// </summary>
    static readonly char[] HexConversionMap = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

    /// <summary>
    /// Writes two uppercase hex digits per byte, high nibble first, with no prefix. For 0x3C the
    /// high nibble (0x3C &amp; 0xF0) &gt;&gt; 4 is 3 and the low nibble 0x3C &amp; 0x0F is 12,
    /// giving "3C". An empty array gives an empty string.
    /// </summary>
    internal static string ToHexString(byte[] value)
    {
      StringBuilder hexBuilder = new StringBuilder(value.Length * 2);

      for (int i = 0; i < value.Length; i++)
      {
        hexBuilder.Append(HexConversionMap[(value[i] & 0xF0) >> 4]);
        hexBuilder.Append(HexConversionMap[value[i] & 0x0F]);
      }

      return hexBuilder.ToString();
    }

    /// <summary>
    /// Integral kinds use the value's own ToString with no culture argument.
    /// </summary>
    internal virtual string FormatInt16(object value, int typeCode)
    {
      return value.ToString();
    }

    internal virtual string FormatByte(object value, int typeCode)
    {
      return value.ToString();
    }

    internal virtual string FormatSByte(object value, int typeCode)
    {
      return value.ToString();
    }

    internal virtual string FormatInt32(object value, int typeCode)
    {
      return value.ToString();
    }

    internal virtual string FormatInt64(object value, int typeCode)
    {
      return value.ToString();
    }

    /// <summary>
    /// Accepts float, double or decimal whatever the declared kind, formatting with the invariant
    /// culture so the decimal separator is a period; any other type falls back to plain ToString.
    /// </summary>
    internal virtual string FormatSingle(object value, int typeCode)
    {
      if (value is float)
        return ((float)value).ToString(CultureInfo.InvariantCulture);
      else if (value is double)
        return ((double)value).ToString(CultureInfo.InvariantCulture);
      else if (value is decimal)
        return ((decimal)value).ToString(CultureInfo.InvariantCulture);
      else
        return value.ToString();
    }

    /// <summary>
    /// Same rules as FormatSingle, but checks for double first.
    /// </summary>
    internal virtual string FormatDouble(object value, int typeCode)
    {
      if (value is double)
        return ((double)value).ToString(CultureInfo.InvariantCulture);
      else if (value is float)
        return ((float)value).ToString(CultureInfo.InvariantCulture);
      else if (value is decimal)
        return ((decimal)value).ToString(CultureInfo.InvariantCulture);
      else
        return value.ToString();
    }

    /// <summary>
    /// Same rules as FormatSingle, but checks for decimal first.
    /// </summary>
    internal virtual string FormatDecimal(object value, int typeCode)
    {
      if (value is decimal)
        return ((decimal)value).ToString(CultureInfo.InvariantCulture);
      else if (value is double)
        return ((double)value).ToString(CultureInfo.InvariantCulture);
      else if (value is float)
        return ((float)value).ToString(CultureInfo.InvariantCulture);
      else
        return value.ToString();
    }

    /// <summary>
    /// Every derived formatter must supply its own date-time and time literals.
    /// </summary>
    internal abstract string FormatDateTime(object value, int typeCode);

    internal virtual string FormatDateTimeOffset(object value, int typeCode)
    {
      throw CreateUnsupportedException(PrimitiveTypeKind.DateTimeOffset);
    }

    internal abstract string FormatTime(object value, int typeCode);

    internal virtual string FormatString(object value, int typeCode)
    {
      return QuoteString(value as string);
    }

    internal virtual string FormatBinary(object value, int typeCode)
    {
      throw CreateUnsupportedException(PrimitiveTypeKind.Binary);
    }

    /// <summary>
    /// Writes 1 or 0; the value must be a bool or the cast throws.
    /// </summary>
    internal virtual string FormatBoolean(object value, int typeCode)
    {
      return (bool)value == true ? "1" : "0";
    }

    /// <summary>
    /// Quotes the Guid's default hyphenated string form.
    /// </summary>
    internal virtual string FormatGuid(object value, int typeCode)
    {
      return QuoteString(((Guid)value).ToString());
    }

    /// <summary>
    /// Converts the value to its provider form, then to a database value that must be a string, and
    /// quotes it; a non-string result fails the cast.
    /// </summary>
    private string SpatialLiteral(object value, int typeCode)
    {
      value = SpatialValueConverter.ToProviderValue(value);
      var escapedGeo = (String)EntitySpatialServices.Default.ConvertToDbValue(value);
      return QuoteString(escapedGeo);
    }

    /// <summary>
    /// All quoting goes through SqlGenerator.QuoteString, so every derived formatter shares its
    /// rules.
    /// </summary>
    protected string QuoteString(string str)
    {
      return SqlGenerator.QuoteString(str);
    }

    protected NotSupportedException CreateUnsupportedException(PrimitiveTypeKind typeKind)
    {
      return new NotSupportedException(String.Format("Unsupported literal primitive type kind '{0}'.", typeKind));
    }
  }
}
