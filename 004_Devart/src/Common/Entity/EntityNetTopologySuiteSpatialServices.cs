#region Using Directives

using System;
using System.ComponentModel;
using System.Data.Entity.Spatial;

using NetTopologySuite;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;

#endregion

namespace Devart.Common.Entity
{
  /// <summary>
  /// Spatial services whose provider values are NetTopologySuite geometries: values are read from
  /// and written to the database as (extended) well-known text, and the spatial operations run in
  /// NetTopologySuite.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class EntityNetTopologySuiteSpatialServices : EntityBaseNetTopologySuiteSpatialServices
  {
    protected EntityNetTopologySuiteSpatialServices()
    {
    }

    #region Readers and writers

    /// <summary>
    /// A reader that builds geometries with the configured precision model; read on every call so
    /// a settings change takes effect at once.
    /// </summary>
    internal WKTReader GetWktReader()
    {
      return new WKTReader(new NtsGeometryServices(CreatePrecisionModel(), GeometryDefaultSrid));
    }

    private PrecisionModel CreatePrecisionModel()
    {
      // A scale of 0 means full floating precision.
      return PrecisionModel == 0 ? new PrecisionModel() : new PrecisionModel(PrecisionModel);
    }

    private Geometry Read(string wkt, int srid)
    {
      Geometry geometry = GetWktReader().Read(wkt);
      geometry.SRID = srid;
      return geometry;
    }

    private Geometry ReadBinary(byte[] wkb, int srid)
    {
      Geometry geometry = new WKBReader(new NtsGeometryServices(CreatePrecisionModel(), srid)).Read(wkb);
      geometry.SRID = srid;
      return geometry;
    }

    private static Geometry Value(DbGeometry geometryValue)
    {
      return (Geometry)geometryValue.ProviderValue;
    }

    private static Geometry Value(DbGeography geographyValue)
    {
      return (Geometry)geographyValue.ProviderValue;
    }

    #endregion

    #region Overrides

    protected override DbSpatialDataReader CreateSpatialDataReader(System.Data.Common.DbDataReader fromReader, string manifestToken)
    {
      return new NetTopologySuiteSpatialDataReader(fromReader, this, manifestToken);
    }

    protected override bool ProviderValueTypeSupported(object providerValue)
    {
      return providerValue is Geometry;
    }

    /// <summary>
    /// The database gets the text of the geometry, with its SRID when the provider takes extended
    /// text.
    /// </summary>
    protected internal override object ConvertToDbValue(object spatialValue)
    {
      if (spatialValue == null)
        return null;
      CheckProviderValueType(spatialValue);
      Geometry geometry = (Geometry)spatialValue;
      return WrapWithSrid(geometry.SRID, geometry.AsText());
    }

    #endregion

    #region Conversions

    public override string AsText(DbGeometry geometryValue) { return Value(geometryValue).AsText(); }
    public override string AsText(DbGeography geographyValue) { return Value(geographyValue).AsText(); }
    public override byte[] AsBinary(DbGeometry geometryValue) { return Value(geometryValue).AsBinary(); }
    public override byte[] AsBinary(DbGeography geographyValue) { return Value(geographyValue).AsBinary(); }

    public override DbGeometry GeometryFromText(string wellKnownText) { return GeometryFromText(wellKnownText, GeometryDefaultSrid); }
    public override DbGeometry GeometryFromText(string wellKnownText, int coordinateSystemId) { return CreateGeometry(this, Read(wellKnownText, coordinateSystemId)); }
    public override DbGeography GeographyFromText(string wellKnownText) { return GeographyFromText(wellKnownText, GeographyDefaultSrid); }
    public override DbGeography GeographyFromText(string wellKnownText, int coordinateSystemId) { return CreateGeography(this, Read(wellKnownText, coordinateSystemId)); }
    public override DbGeometry GeometryFromBinary(byte[] wellKnownBinary) { return GeometryFromBinary(wellKnownBinary, GeometryDefaultSrid); }
    public override DbGeometry GeometryFromBinary(byte[] wellKnownBinary, int coordinateSystemId) { return CreateGeometry(this, ReadBinary(wellKnownBinary, coordinateSystemId)); }
    public override DbGeography GeographyFromBinary(byte[] wellKnownBinary) { return GeographyFromBinary(wellKnownBinary, GeographyDefaultSrid); }
    public override DbGeography GeographyFromBinary(byte[] wellKnownBinary, int coordinateSystemId) { return CreateGeography(this, ReadBinary(wellKnownBinary, coordinateSystemId)); }

    public override int GetCoordinateSystemId(DbGeometry geometryValue) { return Value(geometryValue).SRID; }
    public override int GetCoordinateSystemId(DbGeography geographyValue) { return Value(geographyValue).SRID; }

    public override DbGeometryWellKnownValue CreateWellKnownValue(DbGeometry geometryValue)
    {
      Geometry geometry = Value(geometryValue);
      return new DbGeometryWellKnownValue { CoordinateSystemId = geometry.SRID, WellKnownText = geometry.AsText(), WellKnownBinary = geometry.AsBinary() };
    }

    public override DbGeographyWellKnownValue CreateWellKnownValue(DbGeography geographyValue)
    {
      Geometry geometry = Value(geographyValue);
      return new DbGeographyWellKnownValue { CoordinateSystemId = geometry.SRID, WellKnownText = geometry.AsText(), WellKnownBinary = geometry.AsBinary() };
    }

    public override object CreateProviderValue(DbGeometryWellKnownValue wellKnownValue)
    {
      return CreateProviderValue(wellKnownValue.WellKnownText, wellKnownValue.WellKnownBinary, wellKnownValue.CoordinateSystemId, GeometryDefaultSrid);
    }

    public override object CreateProviderValue(DbGeographyWellKnownValue wellKnownValue)
    {
      return CreateProviderValue(wellKnownValue.WellKnownText, wellKnownValue.WellKnownBinary, wellKnownValue.CoordinateSystemId, GeographyDefaultSrid);
    }

    private Geometry CreateProviderValue(string wkt, byte[] wkb, int? srid, int defaultSrid)
    {
      if (wkt != null)
        return Read(wkt, srid ?? defaultSrid);
      if (wkb != null)
        return ReadBinary(wkb, srid ?? defaultSrid);
      throw new ArgumentException("The well-known value has neither text nor binary.");
    }

    #endregion

    #region Operations

    public override double? GetArea(DbGeometry geometryValue) { return Value(geometryValue).Area; }
    public override double? GetLength(DbGeometry geometryValue) { return Value(geometryValue).Length; }
    public override double Distance(DbGeometry geometryValue, DbGeometry otherGeometry) { return Value(geometryValue).Distance(Value(otherGeometry)); }
    public override bool Intersects(DbGeometry geometryValue, DbGeometry otherGeometry) { return Value(geometryValue).Intersects(Value(otherGeometry)); }
    public override bool Contains(DbGeometry geometryValue, DbGeometry otherGeometry) { return Value(geometryValue).Contains(Value(otherGeometry)); }
    public override bool SpatialEquals(DbGeometry geometryValue, DbGeometry otherGeometry) { return Value(geometryValue).EqualsTopologically(Value(otherGeometry)); }
    public override DbGeometry Buffer(DbGeometry geometryValue, double distance) { return Result(Value(geometryValue).Buffer(distance), geometryValue); }
    public override DbGeometry Intersection(DbGeometry geometryValue, DbGeometry otherGeometry) { return Result(Value(geometryValue).Intersection(Value(otherGeometry)), geometryValue); }
    public override DbGeometry Union(DbGeometry geometryValue, DbGeometry otherGeometry) { return Result(Value(geometryValue).Union(Value(otherGeometry)), geometryValue); }

    /// <summary>
    /// A result keeps the SRID of the value it was computed from.
    /// </summary>
    private DbGeometry Result(Geometry result, DbGeometry source)
    {
      result.SRID = Value(source).SRID;
      return CreateGeometry(this, result);
    }

    #endregion
  }
}
