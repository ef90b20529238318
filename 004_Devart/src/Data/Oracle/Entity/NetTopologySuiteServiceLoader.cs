#nullable disable
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Spatials;
using System.Reflection;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Loads the NetTopologySuite spatial services from a separate assembly through reflection, so
  /// that assembly is needed only when this mode is chosen.
  /// </summary>
  internal static class NetTopologySuiteServiceLoader
  {
    private static EntitySpatialServices loadedServices;

    public static EntitySpatialServices LoadNetTopologySuiteServices()
    {
      // The cache check has no lock. Concurrent first calls may each load the services, and the
      // last assignment wins.
      if (loadedServices == null)
      {
        // The spatial services are built into this assembly (there is no separate
        // Devart.Data.Oracle.Entity.Spatials.EF6). Throws if the type or the Instance property is
        // missing, because GetType is called with throwOnError set to true.
        loadedServices = (EntitySpatialServices) typeof(NetTopologySuiteServiceLoader).Assembly.GetType("Devart.Data.Oracle.Entity.Spatials.OracleNetTopologySuiteSpatialServices", true).GetProperty("Instance", BindingFlags.Static | BindingFlags.Public).GetValue((object) null, (object[]) null);
      }
      return loadedServices;
    }

    public static EntitySpatialServices GetNetTopologySuiteInstance() => (EntitySpatialServices) OracleNetTopologySuiteSpatialServices.Instance;
  }
}
