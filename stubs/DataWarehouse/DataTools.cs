// Stand-in for the Visual Studio data tools that the BI designers host (Microsoft.VisualStudio.Data,
// .Data.Interop, .DataTools.Interop: DDEX connections and the visual query builder, a COM control;
// not served) and for the BI host's DataSourceUtilities: only the members 019 calls. The query
// builder itself is not rebuilt; a host here registers no DDEX provider, so designers take their
// text path.
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Data
{
  /// <summary>Thrown when the user cancels opening a data connection.</summary>
  public class DataConnectionOpenCanceledException : Exception
  {
  }
}

namespace Microsoft.VisualStudio.Data.Interop
{
  public interface IVsDataConnection
  {
    string DisplayConnectionString { get; }
  }

  public interface IVsDataConnectionManager
  {
    IVsDataConnection GetDataConnection(ref Guid provider, string connectionString, bool encryptedString);
  }

  /// <summary>The DDEX providers registered with the host: provider GUID to ADO.NET invariant name.</summary>
  public interface IVsDataProviderManager
  {
    IDictionary<Guid, string> Providers { get; }
  }
}

namespace Microsoft.VisualStudio.DataTools.Interop
{
  using Microsoft.VisualStudio.Data.Interop;

  public interface IDTQueryBuilder
  {
    string Dml { get; }
    void Initialize();
  }

  public interface IDTQueryBuilderFactory
  {
    IDTQueryBuilder EditQueryDml(string dml, IServiceProvider serviceProvider);
  }

  public interface IDTDocToolFactoryProvider
  {
    object CreateToolFactory(IVsDataConnection connection, ref Guid factoryInterface);
  }

  public interface IDBToolsOptionReaderWriter
  {
    void SetDBToolsOption(int option, ref object value);
  }

  public interface IDBToolsOptionProvider
  {
    IDBToolsOptionReaderWriter GetDBToolsOptionReaderWriter();
  }
}

namespace Microsoft.DataWarehouse.Design
{
  using Microsoft.VisualStudio.Data.Interop;

  public static class DataSourceUtilities
  {
    /// <summary>
    /// The GUID of the DDEX provider registered for an ADO.NET provider invariant name, or
    /// Guid.Empty when the host has none (designers then offer a text editor).
    /// </summary>
    public static Guid GetVSProviderGuid(string providerInvariantName, IServiceProvider serviceProvider)
    {
      var manager = serviceProvider == null ? null : serviceProvider.GetService(typeof(IVsDataProviderManager)) as IVsDataProviderManager;
      if (manager != null && providerInvariantName != null)
        foreach (KeyValuePair<Guid, string> provider in manager.Providers)
          if (string.Equals(provider.Value, providerInvariantName, StringComparison.OrdinalIgnoreCase))
            return provider.Key;
      return Guid.Empty;
    }
  }
}
