using System;
using System.Data.Entity.Spatial;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Spatials;
using Xunit;

namespace Security.Tests.P004
{
  public class SpatialServicesTests
  {
    [Fact]
    public void ExtendedWktGeometryRoundTripsWithItsSrid()
    {
      DbGeometry point = OracleExtendedWktSpatialServices.Instance.GeometryFromText("POINT (10 20)", 8307);
      Assert.Equal("SRID=8307;POINT (10 20)", point.ProviderValue);
      Assert.Equal(8307, point.CoordinateSystemId);

      DbGeometryWellKnownValue known = OracleExtendedWktSpatialServices.Instance.CreateWellKnownValue(point);
      Assert.Equal("POINT (10 20)", known.WellKnownText);
      Assert.Equal(8307, known.CoordinateSystemId);
      Assert.Equal(point.ProviderValue, OracleExtendedWktSpatialServices.Instance.CreateProviderValue(known));
      // What goes to the server is the plain text, the SRID travels inside the value.
      Assert.Equal("POINT (10 20)", OracleExtendedWktSpatialServices.Instance.ConvertToDbValue(point.ProviderValue));
    }

    [Fact]
    public void WktServicesTakeTheConfiguredDefaultSrid()
    {
      DbGeography place = OracleWktSpatialServices.CreateGeography("POINT (30 40)");
      Assert.Equal(ProviderSettings.GetInstance().GetGeographyDefaultSrid(), place.CoordinateSystemId);
      Assert.Equal("POINT (30 40)", place.AsText());
      Assert.Throws<InvalidOperationException>(() => OracleWktSpatialServices.Instance.CreateProviderValue(new DbGeographyWellKnownValue { CoordinateSystemId = 1234, WellKnownText = "POINT (1 1)" }));
    }

    [Fact]
    public void NetTopologySuiteGeometryConvertsAndComputes()
    {
      var services = OracleNetTopologySuiteSpatialServices.Instance;
      DbGeometry square = services.GeometryFromText("POLYGON ((0 0, 4 0, 4 4, 0 4, 0 0))", 8307);
      Assert.IsAssignableFrom<NetTopologySuite.Geometries.Geometry>(square.ProviderValue);
      Assert.Equal(8307, square.CoordinateSystemId);
      Assert.Equal(16, square.Area);
      DbGeometry point = OracleNetTopologySuiteSpatialServices.CreateGeometry(new NetTopologySuite.Geometries.Point(7, 4) { SRID = 8307 });
      Assert.Equal(3, square.Distance(point));
      Assert.False(square.Intersects(point));
      // Round trip through the well-known value EF uses for serialization.
      DbGeometry back = services.GeometryFromProviderValue(services.CreateProviderValue(point.WellKnownValue));
      Assert.True(back.SpatialEquals(point));
      Assert.Equal(8307, back.CoordinateSystemId);
      // The value written to the database is plain text: this provider takes no extended text.
      Assert.Equal("POINT (7 4)", services.ConvertToDbValue(point.ProviderValue));
    }
  }
}
