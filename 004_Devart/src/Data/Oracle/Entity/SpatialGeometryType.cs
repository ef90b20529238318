namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Geometry type of an SDO_GEOMETRY value: the last digit of its SDO_GTYPE (2003 is a polygon),
  /// in the order GeometryTypeTable keeps the Oracle and OpenGIS names.
  /// </summary>
  internal enum SpatialGeometryType
  {
    Unknown = 0,
    Point = 1,
    LineString = 2,
    Polygon = 3,
    GeometryCollection = 4,
    MultiPoint = 5,
    MultiLineString = 6,
    MultiPolygon = 7,
    Solid = 8,
    MultiSolid = 9
  }
}
