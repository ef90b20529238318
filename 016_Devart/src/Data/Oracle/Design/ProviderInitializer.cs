using System;
using System.Reflection;

namespace Devart.Data.Oracle.Design
{
  /// <summary>
  /// Prepares the design-time process for the provider, once: the designers are loaded from the
  /// IDE's folders, where the provider and design assemblies may not be found by name, so requests
  /// for them resolve to the ones already loaded.
  /// </summary>
  internal static class ProviderInitializer
  {
    private static bool initialized;

    public static void Initialize()
    {
      lock (typeof(ProviderInitializer))
      {
        if (initialized)
          return;
        AppDomain.CurrentDomain.AssemblyResolve += ResolveProviderAssembly;
        initialized = true;
      }
    }

    private static Assembly ResolveProviderAssembly(object sender, ResolveEventArgs args)
    {
      string name = new AssemblyName(args.Name).Name;
      if (name == typeof(OracleConnection).Assembly.GetName().Name)
        return typeof(OracleConnection).Assembly;
      if (name == typeof(ProviderInitializer).Assembly.GetName().Name)
        return typeof(ProviderInitializer).Assembly;
      return null;
    }
  }
}
