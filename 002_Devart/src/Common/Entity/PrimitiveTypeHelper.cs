/*
 * Maps CLR types to the provider's PrimitiveKind values and back, and classifies types as numeric
 * or integral. Each classifying method first unwraps Nullable<T>, so int? is treated like int, and
 * then switches on the TypeCode. Types that have no dedicated TypeCode are matched by identity
 * afterwards.
 */
using System;

namespace Devart.Common.Entity
{
  internal static class PrimitiveTypeHelper
  {
    /// <summary>
    /// Returns T for Nullable&lt;T&gt; and the type itself otherwise; for example, int? gives int
    /// and string gives string.
    /// </summary>
    public static Type GetUnderlyingType(Type type)
    {
      Type underlyingType = Nullable.GetUnderlyingType(type);
      if (underlyingType != null)
        return underlyingType;
      else
        return type;
    }

    public static TypeCode GetTypeCodeOf(Type type)
    {
      return Type.GetTypeCode(type);
    }

    /// <summary>
    /// True for the eleven numeric TypeCodes: the signed and unsigned integers plus Single, Double
    /// and Decimal. Char and Boolean count as non-numeric.
    /// </summary>
    public static bool IsNumeric(Type type)
    {
      TypeCode code = GetTypeCodeOf(GetUnderlyingType(type));
      switch (code)
      {
        case TypeCode.SByte:
        case TypeCode.Byte:
        case TypeCode.Int16:
        case TypeCode.UInt16:
        case TypeCode.Int32:
        case TypeCode.UInt32:
        case TypeCode.Int64:
        case TypeCode.UInt64:
        case TypeCode.Single:
        case TypeCode.Double:
        case TypeCode.Decimal:
          return true;

        default:
          return false;
      }
    }

    /// <summary>
    /// Same as IsNumeric without Single, Double and Decimal, so decimal? returns false while ushort
    /// returns true.
    /// </summary>
    public static bool IsIntegral(Type type)
    {
      TypeCode code = GetTypeCodeOf(GetUnderlyingType(type));
      switch (code)
      {
        case TypeCode.SByte:
        case TypeCode.Byte:
        case TypeCode.Int16:
        case TypeCode.UInt16:
        case TypeCode.Int32:
        case TypeCode.UInt32:
        case TypeCode.Int64:
        case TypeCode.UInt64:
          return true;

        default:
          return false;
      }
    }

    /// <summary>
    /// Char is folded into String. The unsigned UInt16, UInt32 and UInt64 have no case, so they
    /// fall through to Unknown. An enum yields the kind of its underlying integer type, because
    /// GetTypeCode reports that type.
    /// </summary>
    public static PrimitiveKind ToPrimitiveTypeKind(Type clrType)
    {
      clrType = GetUnderlyingType(clrType);
      switch (Type.GetTypeCode(clrType))
      {
        case TypeCode.String:
          return PrimitiveKind.String;
        case TypeCode.SByte:
          return PrimitiveKind.SByte;
        case TypeCode.Byte:
          return PrimitiveKind.Byte;
        case TypeCode.Int16:
          return PrimitiveKind.Int16;
        case TypeCode.Int32:
          return PrimitiveKind.Int32;
        case TypeCode.Int64:
          return PrimitiveKind.Int64;
        case TypeCode.Single:
          return PrimitiveKind.Single;
        case TypeCode.Double:
          return PrimitiveKind.Double;
        case TypeCode.Decimal:
          return PrimitiveKind.Decimal;
        case TypeCode.DateTime:
          return PrimitiveKind.DateTime;
        case TypeCode.Boolean:
          return PrimitiveKind.Boolean;
        case TypeCode.Char:
          return PrimitiveKind.String;
      }

      // TimeSpan, DateTimeOffset, Guid and byte[] report TypeCode.Object, so they are matched by
      // identity after the switch; any other type ends as Unknown.
      if (clrType == typeof(TimeSpan))
        return PrimitiveKind.Time;

      if (clrType == typeof(DateTimeOffset))
        return PrimitiveKind.DateTimeOffset;

      if (clrType == typeof(Guid))
        return PrimitiveKind.Guid;

      if (clrType == typeof(Byte[]))
        return PrimitiveKind.Binary;

      return PrimitiveKind.Unknown;
    }

    /// <summary>
    /// Inverse of ToPrimitiveTypeKind for the kinds listed here; any other kind, Unknown included,
    /// reaches the throw. A round trip is lossy for char, which comes back as string.
    /// </summary>
    public static Type ToClrType(PrimitiveKind kind)
    {
      switch (kind)
      {
        case PrimitiveKind.String:
          return typeof(String);
        case PrimitiveKind.Int32:
          return typeof(Int32);
        case PrimitiveKind.Int64:
          return typeof(Int64);
        case PrimitiveKind.Double:
          return typeof(Double);
        case PrimitiveKind.Decimal:
          return typeof(Decimal);
        case PrimitiveKind.DateTime:
          return typeof(DateTime);
        case PrimitiveKind.Int16:
          return typeof(Int16);
        case PrimitiveKind.SByte:
          return typeof(SByte);
        case PrimitiveKind.Byte:
          return typeof(Byte);
        case PrimitiveKind.Single:
          return typeof(Single);
        case PrimitiveKind.DateTimeOffset:
          return typeof(DateTimeOffset);
        case PrimitiveKind.Time:
          return typeof(TimeSpan);
        case PrimitiveKind.Binary:
          return typeof(Byte[]);
        case PrimitiveKind.Boolean:
          return typeof(Boolean);
        case PrimitiveKind.Guid:
          return typeof(Guid);
      }

      throw ErrorFactory.UnexpectedPrimitiveTypeKindError(kind);
    }
  }
}
