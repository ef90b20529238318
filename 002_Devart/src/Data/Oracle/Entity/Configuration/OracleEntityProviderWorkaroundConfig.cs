/*
 * Exposes provider workaround switches as a configuration object. The boolean properties read and
 * write shared state in ComponentRegistry.Workarounds or the provider config instance, not fields
 * of this object, so every instance sees the same values. ProviderManifestToken instead maps a
 * token name to a resolved server version kept in ExplicitStorage.
 */
using System.ComponentModel;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity.Configuration
{
  public class OracleEntityProviderWorkaroundConfig : DbEntityProviderConfig
  {
    internal OracleEntityProviderWorkaroundConfig()
    {
    }

    public bool IgnoreSchemaName
    {
      get { return ComponentRegistry.Workarounds.GetIgnoreSchemaName(); }
      set { ComponentRegistry.Workarounds.SetIgnoreSchemaName(value); }
    }

    public bool IgnoreDboSchemaName
    {
      get { return ComponentRegistry.Workarounds.GetIgnoreDboSchemaName(); }
      set { ComponentRegistry.Workarounds.SetIgnoreDboSchemaName(value); }
    }

    public bool DisableQuoting
    {
      get { return ComponentRegistry.Workarounds.GetDisableQuoting(); }
      set { ComponentRegistry.Workarounds.SetDisableQuoting(value); }
    }

    public bool UseInvariantProviderManifestToken
    {
      get { return ComponentRegistry.Workarounds.GetUseInvariantProviderManifestToken(); }
      set { ComponentRegistry.Workarounds.SetUseInvariantProviderManifestToken(value); }
    }

    public string ProviderManifestToken
    {
      get
      {
        // With no explicit version, the token reads as the empty string, never null.
        if (ExplicitStorage == null)
          return string.Empty;

        return ExplicitStorage.Name;
      }
      set
      {
        if (string.IsNullOrEmpty(value))
        {
          ExplicitStorage = null;
          return;
        }

        // Setting the current name again does nothing. The old value is cleared before the lookup,
        // so if GetProviderManifest throws, no explicit version remains.
        if (ExplicitStorage == null || ExplicitStorage.Name != value)
        {
          ExplicitStorage = null;
          ExplicitStorage = OracleProviderServices.Instance.GetProviderManifest(value);
        }
      }
    }

    private OracleServerVersionBase storageVersion;
    internal OracleServerVersionBase ExplicitStorage
    {
      get { return storageVersion; }
      set { storageVersion = value; }
    }

    /// <summary>
    /// Hidden from code completion by EditorBrowsable, yet still readable and settable, forwarding
    /// to the provider config's CodeFirstOptions.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ColumnTypeCasingConventionCompatibility
    {
      get { return OracleEntityProviderConfig.Instance.CodeFirstOptions.ColumnTypeCasingConventionCompatibility; }
      set { OracleEntityProviderConfig.Instance.CodeFirstOptions.ColumnTypeCasingConventionCompatibility = value; }
    }
  }
}
