using System;
using Devart.Data.Oracle.Entity.Migrations;
using System.Diagnostics.CodeAnalysis;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Provides options for creating string columns with different maximum lengths in Oracle database.
  /// For more information, see the topic "Increased Maximum Size of VARCHAR2 and NVARCHAR2 Data Types".
  /// </summary>
  public enum OracleMaxStringSize
  {
    /// <summary>
    /// Standard maximum size of the string data types.
    /// </summary>
    Standard = 1,

    /// <summary>
    /// Extended maximum size of the string data types.
    /// </summary>
    Extended
  }

  /// <summary>
  ///  Representation of spatial engine used by Oracle database.
  /// </summary>
  public enum OracleSpatialEngine
  {
    /// <summary>
    /// Default ORACLE spatial engine.
    /// </summary>
    Default = 0,
    /// <summary>
    /// Oracle Locator engine 9i.
    /// </summary>
    OracleLocator9i = 1,
    /// <summary>
    /// Oracle Locator engine 10g.
    /// </summary>
    OracleLocator10g = 2,
    /// <summary>
    /// Oracle Locator engine 10gR2.
    /// </summary>
    OracleLocator10gR2 = 3,
    /// <summary>
    /// Oracle Locator engine 11g.
    /// </summary>
    OracleLocator11g = 4,
    /// <summary>
    /// Oracle Spatial 9i.
    /// </summary>
    OracleSpatial9i = 5,
    /// <summary>
    /// Oracle Spatial 10g.
    /// </summary>
    OracleSpatial10g = 6,
    /// <summary>
    /// Oracle Spatial 10gR2.
    /// </summary>
    OracleSpatial10gR2 = 7,
    /// <summary>
    /// Oracle Spatial 11g.
    /// </summary>
    OracleSpatial11g = 8
  }

  /// <summary>
  /// Represents the spatial name representation.
  /// </summary>
  public enum SpatialTypeNameRepresentation
  {
    /// <summary>
    /// Oracle numeric value.
    /// </summary>
    OracleNumeric,
    /// <summary>
    /// Oracle object type name. 
    /// </summary>
    OracleTypeName,
    /// <summary>
    /// Open GIS compatible name.
    /// </summary>
    OpenGisCompatibleName
  }

  /// <summary>
  /// Represents the comparison method for the Oracle Spatial data types.
  /// </summary>
  public enum SpatialComparisonMethod
  {
    /// <summary>
    /// Default comparison method.
    /// </summary>
    Default = 1,
    /// <summary>
    /// Uses for comparison Parsed and Well Known Value.
    /// </summary>
    WellKnownValue = 2,
    /// <summary>
    /// Uses for comparison Database Well Known Value.
    /// </summary>
    DatabaseWellKnownValue = 3,
    /// <summary>
    /// Uses for comparison SDO_RELATE.
    /// </summary>
    SdoRelate = 4,
    /// <summary>
    /// Uses for comparison SDO_GEOM.RELATE.
    /// </summary>
    SdoGeomRelate = 5
  }

  /// <summary>
  /// Represents the service type used for Spatial functionality.
  /// </summary>
  public enum SpatialServiceType
  {
    /// <summary>
    /// Default spatial service type.
    /// </summary>
    Default = 1,
    /// <summary>
    /// Uses WKB as service type.
    /// </summary>
    WellKnownBinary = 2,
    /// <summary>
    /// Uses WKT as service type.
    /// </summary>
    WellKnownText = 3,
    /// <summary>
    /// Uses extended WKT as service type.
    /// </summary>
    ExtendedWellKnownText = 4,
    /// <summary>
    /// Uses Oracle object as service type.
    /// </summary>
    OracleObject = 5,
    /// <summary>
    /// Uses SharpMap v1.0 and higher to the .NET Spatial services.
    /// </summary>
    [Obsolete("Use 'SpatialServiceType.NetTopologySuite' for SharpMap v1.0 or higher.")]
    SharpMap = 6,
    /// <summary>
    /// Obsolete members still compile, but they produce a warning. SharpMap's message points to
    /// this member, and this member in turn points to the signed (9) and unsigned (8) variants.
    /// Every member has an explicit number, so removing one leaves the values of the others
    /// unchanged.
    /// </summary>
    [Obsolete("Use 'SpatialServiceType.NetTopologySuiteSigned' or 'SpatialServiceType.NetTopologySuiteUnsigned' instead.")]
    NetTopologySuite = 7,
    /// <summary>
    /// Uses NetTopologySuite with unsigned values.
    /// </summary>
    NetTopologySuiteUnsigned = 8,
    /// <summary>
    /// Uses NetTopologySuite with signed values.
    /// </summary>
    NetTopologySuiteSigned = 9
  }

  /// <summary>
  /// Represents the measurement units that are used by NTS spatial functions.
  /// </summary>
  public enum DistanceMeasurementUnit
  {
    /// <summary>
    /// Undefined measurement unit.
    /// </summary>
    Default,
    /// <summary>
    /// Meter measurement unit.
    /// </summary>
    Meter,
    /// <summary>
    /// Kilometer measurement unit.
    /// </summary>
    Kilometer,
    /// <summary>
    /// Centimeter measurement unit.
    /// </summary>
    Centimeter,
    /// <summary>
    /// Millimeter measurement unit.
    /// </summary>
    Millimeter,
    /// <summary>
    /// Mile measurement unit.
    /// </summary>
    Mile,
    /// <summary>
    /// Nautical mile measurement unit.
    /// </summary>
    NauticalMile,
    /// <summary>
    /// Yard measurement unit.
    /// </summary>
    Yard,
    /// <summary>
    /// Foot measurement unit.
    /// </summary>
    Foot,
    /// <summary>
    /// Inch measurement unit.
    /// </summary>
    Inch
  }

  /// <summary>
  /// Represents the measurement units that are used by NTS spatial functions.
  /// </summary>
  public enum AreaMeasurementUnit
  {
    /// <summary>
    /// Undefined measurement unit.
    /// </summary>
    Default,
    /// <summary>
    /// Square meter measurement unit.
    /// </summary>
    SquareMeter,
    /// <summary>
    /// Square kilometer measurement unit.
    /// </summary>
    SquareKilometer,
    /// <summary>
    /// Square centimeter measurement unit.
    /// </summary>
    SquareCentimeter,
    /// <summary>
    /// Square millimeter measurement unit.
    /// </summary>
    SquareMillimeter,
    /// <summary>
    /// Square mile measurement unit.
    /// </summary>
    SquareMile,
    /// <summary>
    /// Square yard measurement unit.
    /// </summary>
    SquareYard,
    /// <summary>
    /// Square foot measurement unit.
    /// </summary>
    SquareFoot,
    /// <summary>
    /// Square inch measurement unit.
    /// </summary>
    SquareInch,
    /// <summary>
    /// Acre measurement unit.
    /// </summary>
    Acre,
    /// <summary>
    /// Hectare measurement unit.
    /// </summary>
    Hectare
  }
}
