/*
 * Singleton NetTopologySuite spatial services for Oracle, with helpers that wrap NetTopologySuite
 * Geometry objects as Entity Framework DbGeometry or DbGeography values. The constructor is
 * private, and the static constructor creates the single instance before Instance or either helper
 * is first used.
 */
#nullable disable
using Devart.Common.Entity;
using System.Data.Entity.Spatial;
using NetTopologySuite.Geometries;

namespace Devart.Data.Oracle.Entity.Spatials
{
  public class OracleNetTopologySuiteSpatialServices : EntityNetTopologySuiteSpatialServices
  {
    private static OracleNetTopologySuiteSpatialServices instance;

    private OracleNetTopologySuiteSpatialServices()
    {
    }

    static OracleNetTopologySuiteSpatialServices() => OracleNetTopologySuiteSpatialServices.Instance = new OracleNetTopologySuiteSpatialServices();

    public static OracleNetTopologySuiteSpatialServices Instance
    {
      get => OracleNetTopologySuiteSpatialServices.instance;
      private set => OracleNetTopologySuiteSpatialServices.instance = value;
    }

    /// <summary>
    /// DbSpatialServices.CreateGeometry binds the value to these services, so spatial operations on
    /// the result run through this instance; CreateGeography does the same for geography.
    /// </summary>
    public static DbGeometry CreateGeometry(Geometry providerValue) => DbSpatialServices.CreateGeometry((DbSpatialServices) OracleNetTopologySuiteSpatialServices.Instance, (object) providerValue);

    public static DbGeography CreateGeography(Geometry providerValue) => DbSpatialServices.CreateGeography((DbSpatialServices) OracleNetTopologySuiteSpatialServices.Instance, (object) providerValue);
  }
}
