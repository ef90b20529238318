// Stands for Visual Studio's DDEX connection support and data connection (Microsoft.VisualStudio.Data
// and .AdoDotNet): the provider object behind a Server Explorer connection and its services.
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace Microsoft.VisualStudio.Data
{
  public abstract class DataConnectionSupport : IServiceProvider
  {
    public virtual string ConnectionString { get; set; }

    /// <summary>The DataConnection this support serves.</summary>
    public object Site { get; set; }

    public abstract object ProviderObject { get; }

    /// <summary>Takes the provider object to use; with null the support makes its own when first asked.</summary>
    public abstract void Initialize(object providerObject);

    public abstract bool Open(bool doPromptCheck);

    public abstract void Close();

    public object GetService(Type serviceType)
    {
      return GetServiceImpl(serviceType);
    }

    protected virtual object GetServiceImpl(Type serviceType)
    {
      return null;
    }
  }

  /// <summary>
  /// A connection as Server Explorer holds it: the connection support, the provider object it
  /// opens, and the services the provider gives.
  /// </summary>
  public partial class DataConnection : IServiceProvider
  {
    private readonly DataConnectionSupport support;

    public DataConnection(DataConnectionSupport support, string connectionString)
    {
      this.support = support;
      support.Site = this;
      support.ConnectionString = connectionString;
    }

    public DataConnectionSupport ConnectionSupport { get { return support; } }

    public string DisplayConnectionString
    {
      get
      {
        DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
        builder.ConnectionString = support.ConnectionString;
        builder.Remove("Password");
        builder.Remove("PWD");
        return builder.ConnectionString;
      }
    }

    public DataSourceInformation SourceInformation
    {
      get { return (DataSourceInformation)support.GetService(typeof(DataSourceInformation)); }
    }

    public DataObjectIdentifierConverter ObjectIdentifierConverter
    {
      get { return (DataObjectIdentifierConverter)support.GetService(typeof(DataObjectIdentifierConverter)); }
    }

    public DataObjectItemComparer ObjectItemComparer
    {
      get { return (DataObjectItemComparer)support.GetService(typeof(DataObjectItemComparer)); }
    }

    /// <summary>The provider object, held for this thread until UnlockProviderObject.</summary>
    public object GetLockedProviderObject()
    {
      Monitor.Enter(support);
      return support.ProviderObject;
    }

    public void UnlockProviderObject()
    {
      Monitor.Exit(support);
    }

    public object GetService(Type serviceType)
    {
      return support.GetService(serviceType);
    }
  }
}

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
  /// <summary>Connection support over the provider's DbConnection.</summary>
  public class AdoDotNetConnectionSupport : DataConnectionSupport
  {
    private readonly string providerInvariantName;
    private DbConnection connection;

    public AdoDotNetConnectionSupport(string providerInvariantName)
    {
      this.providerInvariantName = providerInvariantName;
    }

    /// <summary>The provider's connection, made by its factory when first asked for.</summary>
    public override object ProviderObject { get { return Connection; } }

    public override void Initialize(object providerObject)
    {
      connection = (DbConnection)providerObject;
    }

    private DbConnection Connection
    {
      get { return connection ?? (connection = AdoDotNetConnectionProperties.GetProviderFactory(providerInvariantName).CreateConnection()); }
    }

    public override bool Open(bool doPromptCheck)
    {
      if (Connection.State != ConnectionState.Open)
      {
        Connection.ConnectionString = ConnectionString;
        Connection.Open();
      }
      return true;
    }

    public override void Close()
    {
      if (connection != null)
        connection.Close();
    }

    protected override object GetServiceImpl(Type serviceType)
    {
      if (serviceType == typeof(DataSourceInformation))
        return CreateDataSourceInformation();
      if (serviceType == typeof(DataObjectIdentifierConverter))
        return CreateObjectIdentifierConverter();
      return base.GetServiceImpl(serviceType);
    }

    protected virtual DataSourceInformation CreateDataSourceInformation()
    {
      return new AdoDotNetDataSourceInformation(Site as DataConnection);
    }

    protected virtual DataObjectIdentifierConverter CreateObjectIdentifierConverter()
    {
      return new AdoDotNetObjectIdentifierConverter(Site as DataConnection);
    }
  }
}
