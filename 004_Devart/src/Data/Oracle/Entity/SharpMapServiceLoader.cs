/*
 * Loads the SharpMap spatial services by reflection from a separate assembly on the first request
 * and caches the instance in a static field. Assembly.Load, or GetType with throwOnError set,
 * throws when the assembly or type cannot be found. Nothing is cached then, so the next call tries
 * again.
 */
#nullable disable
using Devart.Common.Entity;
using System.Reflection;

namespace Devart.Data.Oracle.Entity
{
  internal static class SharpMapServiceLoader
  {
    private static EntitySpatialServices loadedServices;

    public static EntitySpatialServices GetSharpMapSpatialServices()
    {
      if (loadedServices == null)
      {
        string frameworkSuffix = "EF6";
        loadedServices = (EntitySpatialServices) Assembly.Load("Devart.Data.Oracle.Entity.Spatials." + frameworkSuffix + ", Version=10.0.0.0, Culture=neutral").GetType("Devart.Data.Oracle.Entity.Spatials.OracleSharpMapSpatialServices", true).GetProperty("Instance", BindingFlags.Static | BindingFlags.Public).GetValue((object) null, (object[]) null);
      }
      return loadedServices;
    }
  }
}
