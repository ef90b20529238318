/*
 * Classifies PrimitiveTypeKind values. Int16, Int32, Int64, Byte and SByte are integer kinds, and
 * Geometry and Geography are spatial kinds; every other kind is false for both.
 */
#nullable disable

using Devart.Common.Entity;

namespace Devart.Common.Entity
{
  internal static class PrimitiveTypeKindExtensions
  {
    public static bool IsIntegerKind(this PrimitiveTypeKind kind) => kind == PrimitiveTypeKind.Int32 || kind == PrimitiveTypeKind.Int64 || kind == PrimitiveTypeKind.Int16 || kind == PrimitiveTypeKind.Byte || kind == PrimitiveTypeKind.SByte;

    public static bool IsSpatialKind(this PrimitiveTypeKind kind) => kind == PrimitiveTypeKind.Geometry || kind == PrimitiveTypeKind.Geography;
  }
}
