/*
 * Data reader for NetTopologySuite services. For a column it obtains WKT and an SRID, parses the
 * text into a NetTopologySuite Geometry with the service's WKT reader, and passes that object to
 * the spatial services as the provider value.
 */
#region Using Directives

using Devart.Common.Entity;
using NetTopologySuite.Geometries;
using System.Data.Entity.Spatial;

#endregion

namespace Devart.Common.Entity
{
  internal class NetTopologySuiteSpatialDataReader : EntitySpatialDataReader
  {
    private EntityNetTopologySuiteSpatialServices spatialServicesInstance;

    public NetTopologySuiteSpatialDataReader(System.Data.Common.DbDataReader fromReader, EntitySpatialServices spatialService, string manifestToken)
      : base(fromReader, spatialService, manifestToken)
    {
      // Throws InvalidCastException if the services passed in are not
      // EntityNetTopologySuiteSpatialServices.
      spatialServicesInstance = (EntityNetTopologySuiteSpatialServices)spatialService;
    }

    public override DbGeometry GetGeometry(int ordinal)
    {
      object value = GetProviderValueFromWkt(ordinal, isGeometry: true);
      return spatialServices.GeometryFromProviderValue(value);
    }

    public override DbGeography GetGeography(int ordinal)
    {
      object value = GetProviderValueFromWkt(ordinal, isGeometry: false);
      return spatialServices.GeographyFromProviderValue(value);
    }

    /// <summary>
    /// Geometry columns use GetWellKnownText and geography columns use GetWellKnownTextWithSrid;
    /// both yield the text and an SRID.
    /// </summary>
    private object GetProviderValueFromWkt(int ordinal, bool isGeometry)
    {
      string wkt;
      int srid;
      if (isGeometry)
      {
        wkt = GetWellKnownText(ordinal, out srid);
      }
      else
      {
        wkt = GetWellKnownTextWithSrid(ordinal, out srid);
      }

      Geometry geometry = (Geometry)spatialServicesInstance.GetWktReader().Read(wkt);
      // An SRID of 0 or -1 is not assigned, so the geometry keeps the SRID the parser gave it.
      if (srid != 0 && srid != -1)
        geometry.SRID = srid;

      return geometry;
    }
  }
}
