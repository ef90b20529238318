/*
 * Reads WKT spatial columns by fetching the column with DataReader.GetString and passing that
 * string as the provider value for DbGeometry or DbGeography.
 */
#region Using Directives

using System.Data;
using System.Data.Entity.Spatial;

#endregion

namespace Devart.Common.Entity
{
  internal class WktSpatialDataReader : EntitySpatialDataReader
  {
    public WktSpatialDataReader(System.Data.Common.DbDataReader fromReader, EntitySpatialServices spatialService, string manifestToken) :
      base(fromReader, spatialService, manifestToken)
    {
    }

    public override DbGeometry GetGeometry(int ordinal)
    {
      object value = DataReader.GetString(ordinal);
      return spatialServices.GeometryFromProviderValue(value);
    }

    public override DbGeography GetGeography(int ordinal)
    {
      object value = DataReader.GetString(ordinal);
      return spatialServices.GeographyFromProviderValue(value);
    }
  }
}
