/*
 * IsIntegerKind accepts exactly Int16, Int32, Int64, Byte and SByte, while IsUnsupported returns
 * false for every kind.
 */
using System;
using Devart.Common;

namespace Devart.Common.Entity
{
  internal static class PrimitiveTypeKindExtensions
  {
    public static bool IsIntegerKind(this PrimitiveKind typeKind)
    {
      return typeKind == PrimitiveKind.Int32 || typeKind == PrimitiveKind.Int64 || typeKind == PrimitiveKind.Int16 || typeKind == PrimitiveKind.Byte || typeKind == PrimitiveKind.SByte;
    }

    public static bool IsUnsupported(this PrimitiveKind typeKind)
    {
      return false;
    }
  }
}
