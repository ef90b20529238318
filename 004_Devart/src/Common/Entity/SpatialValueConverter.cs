/*
 * Unwraps Entity Framework spatial values for the provider: a DbGeometry or DbGeography yields its
 * ProviderValue or CoordinateSystemId. Null and DBNull pass through unchanged, or give an SRID of
 * 0. Any other type fails the cast to DbGeography with an InvalidCastException.
 */
#nullable disable
using System;
using System.Data.Entity.Spatial;

namespace Devart.Common.Entity
{
  internal static class SpatialValueConverter
  {
    internal static object ToProviderValue(object value)
    {
      if (value != null && value != DBNull.Value)
        return value is DbGeometry dbGeometry ? dbGeometry.ProviderValue : ((DbGeography) value).ProviderValue;
      return value;
    }

    internal static int GetCoordinateSystemId(object value)
    {
      if (value == null || value == DBNull.Value)
        return 0;
      return value is DbGeometry dbGeometry ? dbGeometry.CoordinateSystemId : ((DbGeography) value).CoordinateSystemId;
    }
  }
}
