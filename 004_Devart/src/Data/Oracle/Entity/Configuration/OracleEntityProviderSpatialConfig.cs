/*
 * Exposes the provider's spatial options as properties. SpatialServiceType replaces the default
 * EntitySpatialServices implementation and remembers the choice in a field of this object. Every
 * other property reads and writes through ProviderSettings.GetInstance(), so those values are not
 * held in this object at all. Creating an instance writes default values into ProviderSettings,
 * replacing tolerances, comparison method, type-name representation and engine set earlier.
 */
#nullable disable
using System;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Public spatial settings for the provider. All but the service type are kept in ProviderSettings,
  /// where the spatial SQL translator reads them.
  /// </summary>
  public class OracleEntityProviderSpatialConfig : DbEntityProviderConfig
  {
    /// <summary>
    /// This field is the only per-object state. If SpatialServiceType.Default equals the field's
    /// zero value, the constructor's assignment returns early and RestoreDefault is not called, so
    /// a service installed earlier stays in place.
    /// </summary>
    private SpatialServiceType spatialServiceType;

    internal OracleEntityProviderSpatialConfig()
    {
      this.SpatialServiceType = SpatialServiceType.Default;
      this.GeometryTolerance = 0.005;
      this.GeographyTolerance = 0.005;
      this.ComparisonMethod = SpatialComparisonMethod.Default;
      this.SpatialTypeNameRepresentation = SpatialTypeNameRepresentation.OpenGisCompatibleName;
      this.OracleSpatialEngine = OracleSpatialEngine.Default;
    }

    /// <summary>
    /// The SRID properties and flags get no value in the constructor; they keep whatever
    /// ProviderSettings already holds.
    /// </summary>
    public int GeometryDefaultSrid
    {
      get => ProviderSettings.GetInstance().GetGeometryDefaultSrid();
      set => ProviderSettings.GetInstance().SetGeometryDefaultSrid(value);
    }

    public int GeographyDefaultSrid
    {
      get => ProviderSettings.GetInstance().GetGeographyDefaultSrid();
      set => ProviderSettings.GetInstance().SetGeographyDefaultSrid(value);
    }

    public bool AlwaysUseGeometryDefaultSrid
    {
      get => ProviderSettings.GetInstance().UseGeometryDefaultSrid();
      set => ProviderSettings.GetInstance().SetUseGeometryDefaultSrid(value);
    }

    public bool AlwaysUseGeographyDefaultSrid
    {
      get => ProviderSettings.GetInstance().UseGeographyDefaultSrid();
      set => ProviderSettings.GetInstance().SetUseGeographyDefaultSrid(value);
    }

    public double PrecisionModel
    {
      get => ProviderSettings.GetInstance().GetPrecisionModel();
      set => ProviderSettings.GetInstance().SetPrecisionModel(value);
    }

    public SpatialServiceType SpatialServiceType
    {
      get => this.spatialServiceType;
      set
      {
        // Assigning the current value does nothing, so choosing the same service again does not
        // reinstall it.
        if (this.spatialServiceType == value)
          return;
        // Each case installs one EntitySpatialServices as the default before the field is updated.
        // If a loader throws, the field keeps its old value.
        switch (value)
        {
          case SpatialServiceType.Default:
            EntitySpatialServices.RestoreDefault();
            break;
          case SpatialServiceType.WellKnownBinary:
            EntitySpatialServices.SetDefault((EntitySpatialServices) Spatials.OracleWkbSpatialServices.Instance);
            break;
          case SpatialServiceType.WellKnownText:
            EntitySpatialServices.SetDefault((EntitySpatialServices) Spatials.OracleWktSpatialServices.Instance);
            break;
          case SpatialServiceType.ExtendedWellKnownText:
            EntitySpatialServices.SetDefault((EntitySpatialServices) Spatials.OracleExtendedWktSpatialServices.Instance);
            break;
          case SpatialServiceType.OracleObject:
            EntitySpatialServices.SetDefault((EntitySpatialServices) Spatials.OracleObjectSpatialServices.Instance);
            break;
          case SpatialServiceType.SharpMap:
            // SharpMap services come from an assembly that SharpMapServiceLoader loads at run time
            // and then caches.
            EntitySpatialServices.SetDefault(SharpMapServiceLoader.GetSharpMapSpatialServices());
            break;
          // NetTopologySuite and NetTopologySuiteUnsigned look up the services type by reflection.
          // NetTopologySuiteSigned reads OracleNetTopologySuiteSpatialServices.Instance directly.
          case SpatialServiceType.NetTopologySuite:
          case SpatialServiceType.NetTopologySuiteUnsigned:
            EntitySpatialServices.SetDefault(NetTopologySuiteServiceLoader.LoadNetTopologySuiteServices());
            break;
          case SpatialServiceType.NetTopologySuiteSigned:
            EntitySpatialServices.SetDefault(NetTopologySuiteServiceLoader.GetNetTopologySuiteInstance());
            break;
          // A value outside the listed cases throws before anything is installed or recorded.
          default:
            throw new InvalidOperationException();
        }
        this.spatialServiceType = value;
      }
    }

    /// <summary>
    /// From here on, each property passes values straight to ProviderSettings. This class adds no
    /// range check, so any double is handed on as given.
    /// </summary>
    public double GeometryTolerance
    {
      get => ProviderSettings.GetInstance().GeometryTolerance;
      set => ProviderSettings.GetInstance().GeometryTolerance = value;
    }

    public double GeographyTolerance
    {
      get => ProviderSettings.GetInstance().GeographyTolerance;
      set => ProviderSettings.GetInstance().GeographyTolerance = value;
    }

    public bool PreferSpatialOperators
    {
      get => ProviderSettings.GetInstance().PreferSpatialOperators;
      set => ProviderSettings.GetInstance().PreferSpatialOperators = value;
    }

    public SpatialComparisonMethod ComparisonMethod
    {
      get => ProviderSettings.GetInstance().ComparisonMethod;
      set => ProviderSettings.GetInstance().ComparisonMethod = value;
    }

    public SpatialTypeNameRepresentation SpatialTypeNameRepresentation
    {
      get => ProviderSettings.GetInstance().SpatialTypeNameRepresentation;
      set => ProviderSettings.GetInstance().SpatialTypeNameRepresentation = value;
    }

    public OracleSpatialEngine OracleSpatialEngine
    {
      get => ProviderSettings.GetInstance().OracleSpatialEngine;
      set => ProviderSettings.GetInstance().OracleSpatialEngine = value;
    }

    public DistanceMeasurementUnit GeometryDistanceUnit
    {
      get => ProviderSettings.GetInstance().GeometryDistanceUnit;
      set => ProviderSettings.GetInstance().GeometryDistanceUnit = value;
    }

    public DistanceMeasurementUnit GeographyDistanceUnit
    {
      get => ProviderSettings.GetInstance().GeographyDistanceUnit;
      set => ProviderSettings.GetInstance().GeographyDistanceUnit = value;
    }

    public AreaMeasurementUnit GeometryAreaUnit
    {
      get => ProviderSettings.GetInstance().GeometryAreaUnit;
      set => ProviderSettings.GetInstance().GeometryAreaUnit = value;
    }

    public AreaMeasurementUnit GeographyAreaUnit
    {
      get => ProviderSettings.GetInstance().GeographyAreaUnit;
      set => ProviderSettings.GetInstance().GeographyAreaUnit = value;
    }

    public bool ReadAs2D
    {
      get => ProviderSettings.GetInstance().ReadAs2D;
      set => ProviderSettings.GetInstance().ReadAs2D = value;
    }
  }
}
