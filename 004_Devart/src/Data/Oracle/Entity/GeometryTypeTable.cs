/*
 * Maps an Oracle geometry type value to a SpatialGeometryType, and that type to an Oracle name, an
 * OpenGIS-style name and a type code. CreateTable builds the three tables on first use. It takes
 * its values in point-first order but stores the unknown entry at index 0, so the enum value from
 * ToGeometryType indexes each array directly.
 */
#nullable disable
using System;
using System.Globalization;

namespace Devart.Data.Oracle.Entity
{
  internal static class GeometryTypeTable
  {
    private static string[] oracleTypeNames;
    private static string[] gisTypeNames;
    private static int[] typeCodes;

    internal static SpatialGeometryType ToGeometryType(int gtype)
    {
      // Only the last decimal digit of the type value is read. For example, 2003 % 10 gives 3, which is
      // Polygon. A negative type value gives a negative result, which is rejected.
      int typeValue = gtype % 10;
      if (typeValue < 0 || typeValue > 9)
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unexpected GTYPE value '{0}'.", gtype));
      // The digit becomes the enum value as is: 0 selects the unknown entry, and 1 to 9 run from
      // point to multi-solid in table order.
      return (SpatialGeometryType) typeValue;
    }

    internal static string GetOracleTypeName(SpatialGeometryType type) => GeometryTypeTable.OracleTypeNames()[(int) type];

    internal static string GetGisTypeName(SpatialGeometryType type) => GeometryTypeTable.GisTypeNames()[(int) type];

    /// <summary>
    /// Wraps the name in single quotes as a SQL string literal; for example, type 3 gives 'POLYGON'
    /// or 'Polygon'.
    /// </summary>
    internal static string GetQuotedTypeName(SpatialGeometryType type, bool useGisName)
    {
      string str = useGisName ? GeometryTypeTable.GetGisTypeName(type) : GeometryTypeTable.GetOracleTypeName(type);
      return "'" + str + "'";
    }

    internal static int GetTypeCode(SpatialGeometryType type) => GeometryTypeTable.TypeCodes()[(int) type];

    /// <summary>
    /// The invariant culture makes a code of -1 always read "-1".
    /// </summary>
    internal static string GetTypeCodeText(SpatialGeometryType type) => GeometryTypeTable.GetTypeCode(type).ToString(CultureInfo.InvariantCulture);

    private static string[] OracleTypeNames()
    {
      if (oracleTypeNames == null)
        oracleTypeNames = GeometryTypeTable.CreateTable<string>("POINT", "LINE", "POLYGON", "COLLECTION", "MULTIPOINT", "MULTILINE", "MULTIPOLYGON", "SOLID", "MULTISOLID", "UNKNOWN_GEOMETRY");
      return oracleTypeNames;
    }

    private static string[] GisTypeNames()
    {
      if (gisTypeNames == null)
        gisTypeNames = GeometryTypeTable.CreateTable<string>("Point", "LineString", "Polygon", "GeometryCollection", "MultiPoint", "MultiLineString", "MultiPolygon", "Solid", "MultiSolid", "UnknownGeometry");
      return gisTypeNames;
    }

    private static int[] TypeCodes()
    {
      // Point kinds give 0, line kinds 1 and polygon kinds 2; collection, solid, multi-solid and
      // unknown give -1.
      if (typeCodes == null)
        typeCodes = GeometryTypeTable.CreateTable<int>(0, 1, 2, -1, 0, 1, 2, -1, -1, -1);
      return typeCodes;
    }

    private static T[] CreateTable<T>(
      T point,
      T line,
      T polygon,
      T collection,
      T multiPoint,
      T multiLine,
      T multiPolygon,
      T solid,
      T multiSolid,
      T unknown)
    {
      // The slot order differs from the parameter order: unknown moves to slot 0, and every other
      // value shifts up by one.
      return new T[10]
      {
        unknown,
        point,
        line,
        polygon,
        collection,
        multiPoint,
        multiLine,
        multiPolygon,
        solid,
        multiSolid
      };
    }
  }
}
