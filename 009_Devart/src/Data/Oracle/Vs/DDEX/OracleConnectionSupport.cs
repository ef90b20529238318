/*
 * Provides Oracle connection support to Visual Studio data tools. It hands out Oracle-specific
 * view, object, identifier and comparer services on request and sets up the fallback connect
 * dialog. Each service is created on its first request and cached in a field, so later requests
 * for the same type return the same instance. Services that need the connection receive Site cast
 * to DataConnection, which is null when the site is not one.
 */
using System;
using Microsoft.VisualStudio.Data;
using Devart.Common.Vs.DDEX;

namespace Devart.Data.Oracle.Vs.DDEX
{
  internal class OracleConnectionSupport : ConnectionSupportBase
  {
    private DataViewSupport viewSupport;
    private DataObjectSupport objectSupport;
    private DataObjectIdentifierResolver objectIdentifierResolver;
    private DataObjectIdentifierConverter objectIdentifierConverter;
    private OracleDataObjectItemComparer objectIdentifierComparer;

    public OracleConnectionSupport()
      : base("Devart.Data.Oracle")
    {
    }

    protected override void ConfigureConnectForm(ConnectForm form)
    {
      // The dialog gets a fresh, empty properties object rather than this connection's current
      // settings.
      form.Initialize(this, new OracleConnectionUIControl(), new OracleConnectionProperties());
    }

    protected override object GetServiceImpl(Type serviceType)
    {
      if (serviceType == typeof(DataViewSupport))
      {
        if (viewSupport == null)
          viewSupport = new OracleDataViewSupport();
        return viewSupport;
      }

      if (serviceType == typeof(DataObjectSupport))
      {
        if (objectSupport == null)
          objectSupport = new OracleDataObjectSupport();
        return objectSupport;
      }

      // The resolver, converter and comparer capture Site when created, so they keep the
      // connection seen on the first request.
      if (serviceType == typeof(DataObjectIdentifierResolver))
      {
        if (objectIdentifierResolver == null)
          objectIdentifierResolver = new OracleDataObjectIdentifierResolver(Site as DataConnection);
        return objectIdentifierResolver;
      }

      if (serviceType == typeof(DataObjectIdentifierConverter))
      {
        if (objectIdentifierConverter == null)
          objectIdentifierConverter = new OracleDataObjectIdentifierConverter(Site as DataConnection);
        return objectIdentifierConverter;
      }

      // Requested as DataObjectItemComparer but cached under the Oracle type.
      if (serviceType == typeof(DataObjectItemComparer))
      {
        if (objectIdentifierComparer == null)
          objectIdentifierComparer = new OracleDataObjectItemComparer(Site as DataConnection);
        return objectIdentifierComparer;
      }

      // Any other service type goes to the base implementation.
      return base.GetServiceImpl(serviceType);
    }

    /// <summary>
    /// Builds a new data source information object on every call.
    /// </summary>
    protected override DataSourceInformation CreateDataSourceInformation()
    {
      return new OracleDataSourceInformation(Site as DataConnection);
    }

    /// <summary>
    /// Unlike GetServiceImpl, this creates a new converter on each call and does not use the cached
    /// objectIdentifierConverter.
    /// </summary>
    protected override DataObjectIdentifierConverter CreateObjectIdentifierConverter()
    {
      return new OracleDataObjectIdentifierConverter(Site as DataConnection);
    }    
  }
}
