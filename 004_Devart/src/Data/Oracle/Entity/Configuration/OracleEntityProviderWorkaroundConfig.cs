/*
 * Exposes Oracle provider workaround switches as properties. Most read and write through
 * ProviderSettings.Workarounds() and keep no state of their own, while ProviderManifestToken keeps
 * a parsed CommandContext in this object.
 */
using System;
using System.ComponentModel;
using Devart.Common.Entity;

#pragma warning disable 1591

namespace Devart.Data.Oracle.Entity.Configuration
{
  public class OracleEntityProviderWorkaroundConfig : DbEntityProviderConfig
  {
    internal OracleEntityProviderWorkaroundConfig()
    {
    }

    public bool IgnoreSchemaName
    {
      get { return ProviderSettings.Workarounds().IgnoreSchemaName(); }
      set { ProviderSettings.Workarounds().IgnoreSchemaName(value); }
    }

    public bool IgnoreDboSchemaName
    {
      get { return ProviderSettings.Workarounds().IgnoreDboSchemaName(); }
      set { ProviderSettings.Workarounds().IgnoreDboSchemaName(value); }
    }

    public bool DisableQuoting
    {
      get { return ProviderSettings.Workarounds().DisableQuoting(); }
      set {ProviderSettings.Workarounds().DisableQuoting(value);}
    }

    public bool UseInvariantProviderManifestToken
    {
      get { return ProviderSettings.Workarounds().UseInvariantProviderManifestToken(); }
      set { ProviderSettings.Workarounds().UseInvariantProviderManifestToken(value); }
    }

    /// <summary>
    /// Null or empty clears the explicit storage and reads back as an empty string; the same text
    /// as the current token is not parsed again.
    /// </summary>
    public string ProviderManifestToken
    {
      get { return (ExplicitStorage == null) ? String.Empty : ExplicitStorage.Text; }
      set
      {
        if (String.IsNullOrEmpty(value))
        {
          ExplicitStorage = null;
        }
        else if (ExplicitStorage == null || ExplicitStorage.Text != value)
        {
          // Cleared first so that, if Parse throws, the old token does not stay in effect.
          ExplicitStorage = null;
          ExplicitStorage = ProviderManifestTokens.Parse(value);
        }
      }
    }

    private CommandContext explicitStorage;
    internal CommandContext ExplicitStorage
    {
      get { return explicitStorage; }
      set { explicitStorage = value; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ColumnTypeCasingConventionCompatibility
    {
      // Stored in the Code First options of OracleEntityProviderConfig.Instance rather than in the
      // workaround settings.
      get { return OracleEntityProviderConfig.Instance.CodeFirstOptions.ColumnTypeCasingConventionCompatibility; }
      set { OracleEntityProviderConfig.Instance.CodeFirstOptions.ColumnTypeCasingConventionCompatibility = value;}
    }
  }
}

#pragma warning restore 1591
