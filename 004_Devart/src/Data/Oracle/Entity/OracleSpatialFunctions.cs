using System;
using System.Data.Entity;
using System.Data.Entity.Spatial;

namespace Devart.Data.Oracle.Entity
{
    /// <summary>
    /// Contains Spatial methods.
    /// </summary>
    public static class OracleSpatialFunctions
    {
        /// <summary>
        /// Used to determine if two geometries satisfy a specified relationship.
        /// </summary>
        public const string True = "TRUE";

        /// <summary>
        /// <para>
        /// Use the SDO_FILTER function within a SELECT statement as a primary filter for the specified query_geom.
        /// The SDO_FILTER function searches based on geometry of a spatial object, not its attributes.
        /// A spatial index is required.
        /// </para>
        /// <para>
        /// For complete queries, Oracle Spatial also supports secondary filtering, which improves performance of a spatial application,
        /// by returning a subset of rows returned by the SDO_FILTER function. The secondary filter evaluates the precise geometry of the target
        /// object and eliminates some objects selected by the primary filter. The SDO_RELATE operator performs both primary and secondary filtering.
        /// Before using SDO_RELATE, you must understand the Oracle Spatial index types SDO_FILTER and SDO_RELATE.
        /// </para>
        /// <para>
        /// SPATIAL_WINDOW is an object identifying the window to search. It must be a spatial object of type MDSYS.SDO_GEOMETRY.
        /// It can be null, in which case, the operator returns FALSE.
        /// querytype is a string value. Valid values are WINDOW (default) or JOIN.
        /// </para>
        /// </summary>
        /// <param name="geometry1">Defines the spatial object in the table that must be searched.</param>
        /// <param name="geometry2">
        /// Defines the geometry that is used to determine what geometries will be returned or tested from query_geom
        /// within the two-dimensional plane.
        /// </param>
        /// <param name="param">SDO_FILTER parameter.</param>
        [DbFunction("Devart.Data.Oracle", "SDO_FILTER")]
        public static string SdoFilter(DbGeometry geometry1, DbGeometry geometry2, string param)
        {
            // Each operator has a DbGeometry overload and a DbGeography overload, both mapped to
            // the same store function name.
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// Use the SDO_FILTER function within a SELECT statement as a primary filter for the specified query_geom.
        /// The SDO_FILTER function searches based on geometry of a spatial object, not its attributes.
        /// A spatial index is required.
        /// </para>
        /// <para>
        /// For complete queries, Oracle Spatial also supports secondary filtering, which improves performance of a spatial application,
        /// by returning a subset of rows returned by the SDO_FILTER function. The secondary filter evaluates the precise geometry of the target
        /// object and eliminates some objects selected by the primary filter. The SDO_RELATE operator performs both primary and secondary filtering.
        /// Before using SDO_RELATE, you must understand the Oracle Spatial index types SDO_FILTER and SDO_RELATE.
        /// </para>
        /// <para>
        /// SPATIAL_WINDOW is an object identifying the window to search. It must be a spatial object of type MDSYS.SDO_GEOMETRY.
        /// It can be null, in which case, the operator returns FALSE.
        /// querytype is a string value. Valid values are WINDOW (default) or JOIN.
        /// </para>
        /// </summary>
        /// <param name="geography1">Defines the spatial object in the table that must be searched.</param>
        /// <param name="geography2">
        /// Defines the geometry that is used to determine what geometries will be returned or tested from query_geom
        /// within the two-dimensional plane.
        /// </param>
        /// <param name="param">SDO_FILTER parameter.</param>
        [DbFunction("Devart.Data.Oracle", "SDO_FILTER")]
        public static string SdoFilter(DbGeography geography1, DbGeography geography2, string param)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// Use the SDO_RELATE function within a SELECT statement as a single filter for geometries in spatial tables in two dimensions.
        /// This filter combines primary and secondary filters, and returns TRUE only if the specified relationship exists.
        /// A spatial index is required.
        /// </para>
        /// <para>
        /// A primary filter operation returns rows that (1) have MBRs that intersect the MBR of the query, and (2) for linear geometries,
        /// are within tolerance of the query.
        /// </para>
        /// <para>
        /// A secondary filter operation returns only those rows specified by the mask and by the definition and use of SDO_RELATE
        /// (see the Oracle Spatial Developer's Guide).
        /// </para>
        /// <para>
        /// SPATIAL_WINDOW is an object identifying the window to search. It must be a spatial object of type MDSYS.SDO_GEOMETRY.
        /// It can be null, in which case, the operator returns FALSE.
        ///  
        /// querytype is a string value. Valid values are WINDOW (default) or JOIN.
        /// </para>
        /// </summary>
        /// <param name="geometry1">Defines the spatial object in the table that must be searched.</param>
        /// <param name="geometry2">
        /// Defines the geometry that is used to determine what geometries will be returned or tested from query_geom
        /// within the two-dimensional plane.
        /// </param>
        /// <param name="param">SDO_RELATE parameter.</param>
        [DbFunction("Devart.Data.Oracle", "SDO_RELATE")]
        public static string SdoRelate(DbGeometry geometry1, DbGeometry geometry2, string param)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// Use the SDO_RELATE function within a SELECT statement as a single filter for geometries in spatial tables in two dimensions.
        /// This filter combines primary and secondary filters, and returns TRUE only if the specified relationship exists.
        /// A spatial index is required.
        /// </para>
        /// <para>
        /// A primary filter operation returns rows that (1) have MBRs that intersect the MBR of the query, and (2) for linear geometries,
        /// are within tolerance of the query.
        /// </para>
        /// <para>
        /// A secondary filter operation returns only those rows specified by the mask and by the definition and use of SDO_RELATE
        /// (see the Oracle Spatial Developer's Guide).
        /// </para>
        /// <para>
        /// SPATIAL_WINDOW is an object identifying the window to search. It must be a spatial object of type MDSYS.SDO_GEOMETRY.
        /// It can be null, in which case, the operator returns FALSE.
        ///  
        /// querytype is a string value. Valid values are WINDOW (default) or JOIN.
        /// </para>
        /// </summary>
        /// <param name="geography1">Defines the spatial object in the table that must be searched.</param>
        /// <param name="geography2">
        /// Defines the geometry that is used to determine what geometries will be returned or tested from query_geom
        /// within the two-dimensional plane.
        /// </param>
        /// <param name="param">SDO_RELATE parameter.</param>
        [DbFunction("Devart.Data.Oracle", "SDO_RELATE")]
        public static string SdoRelate(DbGeography geography1, DbGeography geography2, string param)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// Use the SDO_NN function within the WHERE clause of a SELECT statement to specify a nearest neighbor search in a spatial table.
        /// A wrapper function, SDO_NN, specifies whether to enable the identification of distance when invoked with the SDO_NN_DISTANCE function.
        /// </para>
        /// <para>
        /// SPATIAL_WINDOW is an object identifying the window to search. It must be a spatial object of type MDSYS.SDO_GEOMETRY.
        /// It can be null, in which case, the operator returns FALSE.
        /// numResults is an integer that indicates the desired number of nearest neighbors returned.
        /// paramstring specifies additional information about the parameters of the operation. For SDO_NN, valid values are:
        /// <list type="bullet">
        /// <item>
        /// sdo_batch_size = number of nearest neighbors that are committed in one batch.
        /// </item>
        /// <item>
        /// unit = unit of distance measurement (such as unit=mile)
        /// </item>
        /// </list>
        /// </para>
        /// </summary>
        /// <param name="geometry1">Defines the spatial object in the table that must be searched.</param>
        /// <param name="geometry2">
        /// Defines the geometry that is used to determine what geometries will be returned or tested from query_geom
        /// within the two-dimensional plane.
        /// </param>
        /// <param name="param">SDO_NN parameter.</param>
        [DbFunction("Devart.Data.Oracle", "SDO_NN")]
        public static string SdoNn(DbGeometry geometry1, DbGeometry geometry2, string param)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// Use the SDO_NN function within the WHERE clause of a SELECT statement to specify a nearest neighbor search in a spatial table.
        /// A wrapper function, SDO_NN, specifies whether to enable the identification of distance when invoked with the SDO_NN_DISTANCE function.
        /// </para>
        /// <para>
        /// SPATIAL_WINDOW is an object identifying the window to search. It must be a spatial object of type MDSYS.SDO_GEOMETRY.
        /// It can be null, in which case, the operator returns FALSE.
        /// numResults is an integer that indicates the desired number of nearest neighbors returned.
        /// paramstring specifies additional information about the parameters of the operation. For SDO_NN, valid values are:
        /// <list type="bullet">
        /// <item>
        /// sdo_batch_size = number of nearest neighbors that are committed in one batch.
        /// </item>
        /// <item>
        /// unit = unit of distance measurement (such as unit=mile)
        /// </item>
        /// </list>
        /// </para>
        /// </summary>
        /// <param name="geography1">Defines the spatial object in the table that must be searched.</param>
        /// <param name="geography2">
        /// Defines the geometry that is used to determine what geometries will be returned or tested from query_geom
        /// within the two-dimensional plane.
        /// </param>
        /// <param name="param">SDO_NN parameter.</param>
        [DbFunction("Devart.Data.Oracle", "SDO_NN")]
        public static string SdoNn(DbGeography geography1, DbGeography geography2, string param)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// Use the SDO_WITHIN_DISTANCE function to find geometries that are within a specified distance from another geometry.
        /// The SDO_WITHIN_DISTANCE function uses an operator named SDO_WITHIN_DISTANCE, but the function returns TRUE for geometries that
        /// fall both inside and on the boundary of the within-distance area; that is, the function uses the Oracle Text ABOUT function to
        /// return TRUE for geometries that are within or on the boundary of the area. You can add a GROUPBY value of BOUNDARY to create
        /// groups based on the distance from an object. A spatial index is required.
        /// </para>
        /// <para>
        /// geom is an optional geometry object identifying the search area. This object can be NULL. If it is NULL, it returns no results.
        /// SDO_DISTANCE (parameter required)
        /// unit can be omitted; the DBA can specify a default unit for the layer.
        /// </para>
        /// </summary>
        /// <param name="geometry1">Defines the spatial object in the table that must be searched.</param>
        /// <param name="geometry2">
        /// Defines the geometry that is used to determine what geometries will be returned or tested from query_geom
        /// within the two-dimensional plane.
        /// </param>
        /// <param name="param">SDO_WITHIN_DISTANCE parameter.</param>
        [DbFunction("Devart.Data.Oracle", "SDO_WITHIN_DISTANCE")]
        public static string SdoWithinDistance(DbGeometry geometry1, DbGeometry geometry2, string param)
        {
            throw ThrowException();
        }

        /// <summary>
        /// <para>
        /// Use the SDO_WITHIN_DISTANCE function to find geometries that are within a specified distance from another geometry.
        /// The SDO_WITHIN_DISTANCE function uses an operator named SDO_WITHIN_DISTANCE, but the function returns TRUE for geometries that
        /// fall both inside and on the boundary of the within-distance area; that is, the function uses the Oracle Text ABOUT function to
        /// return TRUE for geometries that are within or on the boundary of the area. You can add a GROUPBY value of BOUNDARY to create
        /// groups based on the distance from an object. A spatial index is required.
        /// </para>
        /// <para>
        /// geom is an optional geometry object identifying the search area. This object can be NULL. If it is NULL, it returns no results.
        /// SDO_DISTANCE (parameter required)
        /// unit can be omitted; the DBA can specify a default unit for the layer.
        /// </para>
        /// </summary>
        /// <param name="geography1">Defines the spatial object in the table that must be searched.</param>
        /// <param name="geography2">
        /// Defines the geometry that is used to determine what geometries will be returned or tested from query_geom
        /// within the two-dimensional plane.
        /// </param>
        /// <param name="param">SDO_WITHIN_DISTANCE parameter.</param>
        [DbFunction("Devart.Data.Oracle", "SDO_WITHIN_DISTANCE")]
        public static string SdoWithinDistance(DbGeography geography1, DbGeography geography2, string param)
        {
            throw ThrowException();
        }

        /// <summary>
        /// Builds the exception without throwing it, so that the call sites can throw it and need
        /// no return value.
        /// </summary>
        private static NotSupportedException ThrowException()
        {
            return new NotSupportedException("This function can only be invoked from LINQ to Entities.");
        }
    }
}
