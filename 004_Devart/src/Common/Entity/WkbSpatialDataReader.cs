/*
 * Reads WKB spatial columns by passing the raw value from GetColumnValue unchanged to the spatial
 * services, which turn it into DbGeometry or DbGeography.
 */
#region Using Directives

using System.Data.Entity.Spatial;

#endregion

namespace Devart.Common.Entity
{
  internal class WkbSpatialDataReader : EntitySpatialDataReader
  {
    public WkbSpatialDataReader(System.Data.Common.DbDataReader fromReader, EntitySpatialServices spatialService, string manifestToken) :
      base(fromReader, spatialService, manifestToken)
    {
    }

    public override DbGeometry GetGeometry(int ordinal)
    {
      object value = GetColumnValue(ordinal);
      return spatialServices.GeometryFromProviderValue(value);
    }

    public override DbGeography GetGeography(int ordinal)
    {
      object value = GetColumnValue(ordinal);
      return spatialServices.GeographyFromProviderValue(value);
    }
  }
}
