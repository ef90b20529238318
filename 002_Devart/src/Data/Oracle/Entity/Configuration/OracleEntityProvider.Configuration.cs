/*
 * Extends four shared configuration sections with provider attributes held on
 * OracleEntityProviderConfig.Instance. Each class works in two layers: the base constructor seeds
 * the shared attributes from ComponentRegistry, then the derived constructor seeds its own from
 * the matching member of OracleEntityProviderConfig.Instance. After loading, each PostDeserialize
 * calls the base first and then copies its own attributes out. The base Assign methods are private
 * static, so an Assign call inside a class binds to that class's own overloads.
 */
using System.ComponentModel;
using System.Configuration;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity.Configuration
{
  /// <summary>
  /// Adds CaseInsensitiveComparison, AdvancedMetadataQuery, TrueValueNumber and OrderByNullBehavior
  /// to the chain that already handles NoEscapeLike, UseCSharpNullComparisonBehavior and
  /// CaseInsensitiveLike.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderQueryConfigurationSection : EntityProviderCaseInsensitiveQueryConfigurationSection
  {
    public OracleEntityProviderQueryConfigurationSection()
    {
      Assign(OracleEntityProviderConfig.Instance.QueryOptions, this);
    }

    protected override void PostDeserialize()
    {
      // The base goes first, so the three GenerationOptions values are applied before the four
      // values reach QueryOptions.
      base.PostDeserialize();
      Assign(this, OracleEntityProviderConfig.Instance.QueryOptions);
    }

    private static void Assign(OracleEntityProviderQueryConfigurationSection source, OracleEntityProviderQueryConfig target)
    {
      // Each member is copied to the member of the same name, with the two enums copied as is; the
      // reverse Assign copies the same four back.
      target.CaseInsensitiveComparison = source.CaseInsensitiveComparison;
      target.AdvancedMetadataQuery = source.AdvancedMetadataQuery;
      target.TrueValueNumber = source.TrueValueNumber;
      target.OrderByNullBehavior = source.OrderByNullBehavior;
    }

    private static void Assign(OracleEntityProviderQueryConfig source, OracleEntityProviderQueryConfigurationSection target)
    {
      target.CaseInsensitiveComparison = source.CaseInsensitiveComparison;
      target.AdvancedMetadataQuery = source.AdvancedMetadataQuery;
      target.TrueValueNumber = source.TrueValueNumber;
      target.OrderByNullBehavior = source.OrderByNullBehavior;
    }

    [ConfigurationProperty("CaseInsensitiveComparison")]
    public bool CaseInsensitiveComparison
    {
      get { return (bool)base["CaseInsensitiveComparison"]; }
      set { base["CaseInsensitiveComparison"] = value; }
    }

    [ConfigurationProperty("AdvancedMetadataQuery")]
    public bool AdvancedMetadataQuery
    {
      get { return (bool)base["AdvancedMetadataQuery"]; }
      set { base["AdvancedMetadataQuery"] = value; }
    }

    [ConfigurationProperty("TrueValueNumber")]
    public TrueValueNumber TrueValueNumber
    {
      get { return (TrueValueNumber)base["TrueValueNumber"]; }
      set { base["TrueValueNumber"] = value; }
    }

    [ConfigurationProperty("OrderByNullBehavior")]
    public OrderByNullBehavior OrderByNullBehavior
    {
      get { return (OrderByNullBehavior)base["OrderByNullBehavior"]; }
      set { base["OrderByNullBehavior"] = value; }
    }
  }

  /// <summary>
  /// Adds UseReturningClause and a nested BatchUpdates element. The nested element seeds itself
  /// from BatchOptions and writes itself back through its own constructor and PostDeserialize, so
  /// the Assign methods here leave it alone.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderDmlConfigurationSection : EntityProviderDmlConfigurationSection
  {
    public OracleEntityProviderDmlConfigurationSection()
    {
      Assign(OracleEntityProviderConfig.Instance.DmlOptions, this);
    }

    protected override void PostDeserialize()
    {
      // The EntityInsertOptions values are applied by the base before UseReturningClause is copied
      // to DmlOptions.
      base.PostDeserialize();
      Assign(this, OracleEntityProviderConfig.Instance.DmlOptions);
    }

    private static void Assign(OracleEntityProviderDmlConfigurationSection source, OracleEntityProviderDmlConfig target)
    {
      target.UseReturningClause = source.UseReturningClause;
    }

    private static void Assign(OracleEntityProviderDmlConfig source, OracleEntityProviderDmlConfigurationSection target)
    {
      target.UseReturningClause = source.UseReturningClause;
    }

    [ConfigurationProperty("UseReturningClause")]
    public bool UseReturningClause
    {
      get { return (bool)base["UseReturningClause"]; }
      set { base["UseReturningClause"] = value; }
    }

    /// <summary>
    /// Typed as the concurrency batch section, so it carries Enabled, BatchSize, AsynchronousBatch
    /// and ConcurrencyCheck.
    /// </summary>
    [ConfigurationProperty("BatchUpdates")]
    public EntityProviderConcurentBatchUpdateConfigurationSection BatchUpdates
    {
      get { return (EntityProviderConcurentBatchUpdateConfigurationSection)base["BatchUpdates"]; }
      set { base["BatchUpdates"] = value; }
    }
  }

  /// <summary>
  /// Adds five boolean attributes bound to CodeFirstOptions on the provider config, on top of the
  /// three ScriptOptions attributes from the base.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderCodeFirstConfigurationSection : EntityProviderCodeFirstConfigurationSection
  {
    public OracleEntityProviderCodeFirstConfigurationSection()
    {
      Assign(OracleEntityProviderConfig.Instance.CodeFirstOptions, this);
    }

    protected override void PostDeserialize()
    {
      base.PostDeserialize();

      Assign(this, OracleEntityProviderConfig.Instance.CodeFirstOptions);
    }

    private static void Assign(OracleEntityProviderCodeFirstConfigurationSection source, OracleEntityProviderCodeFirstConfig target)
    {
      // Each attribute is copied to the config member of the same name, and the reverse Assign
      // lists the same five in the same order. A new attribute needs a line in both plus its own
      // ConfigurationProperty.
      target.TruncateLongDefaultNames = source.TruncateLongDefaultNames;
      target.UseNonUnicodeStrings = source.UseNonUnicodeStrings;
      target.UseNonLobStrings = source.UseNonLobStrings;
      target.UseDateTimeAsDate = source.UseDateTimeAsDate;
      target.ColumnTypeCasingConventionCompatibility = source.ColumnTypeCasingConventionCompatibility;
    }

    private static void Assign(OracleEntityProviderCodeFirstConfig source, OracleEntityProviderCodeFirstConfigurationSection target)
    {
      target.TruncateLongDefaultNames = source.TruncateLongDefaultNames;
      target.UseNonUnicodeStrings = source.UseNonUnicodeStrings;
      target.UseNonLobStrings = source.UseNonLobStrings;
      target.UseDateTimeAsDate = source.UseDateTimeAsDate;
      target.ColumnTypeCasingConventionCompatibility = source.ColumnTypeCasingConventionCompatibility;
    }

    [ConfigurationProperty("TruncateLongDefaultNames")]
    public bool TruncateLongDefaultNames
    {
      get { return (bool)base["TruncateLongDefaultNames"]; }
      set { base["TruncateLongDefaultNames"] = value; }
    }

    [ConfigurationProperty("UseNonUnicodeStrings")]
    public bool UseNonUnicodeStrings
    {
      get { return (bool)base["UseNonUnicodeStrings"]; }
      set { base["UseNonUnicodeStrings"] = value; }
    }

    [ConfigurationProperty("UseNonLobStrings")]
    public bool UseNonLobStrings
    {
      get { return (bool)base["UseNonLobStrings"]; }
      set { base["UseNonLobStrings"] = value; }
    }

    [ConfigurationProperty("UseDateTimeAsDate")]
    public bool UseDateTimeAsDate
    {
      get { return (bool)base["UseDateTimeAsDate"]; }
      set { base["UseDateTimeAsDate"] = value; }
    }

    [ConfigurationProperty("ColumnTypeCasingConventionCompatibility")]
    public bool ColumnTypeCasingConventionCompatibility
    {
      get { return (bool)base["ColumnTypeCasingConventionCompatibility"]; }
      set { base["ColumnTypeCasingConventionCompatibility"] = value; }
    }
  }

  /// <summary>
  /// Adds ProviderManifestToken, the only string-valued attribute among these sections, on top of
  /// the four SchemaOptions flags from the base.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class OracleEntityProviderWorkaroundConfigurationSection : EntityProviderWorkaroundConfigurationSection
  {
    public OracleEntityProviderWorkaroundConfigurationSection()
    {
      // Runs after the base constructor has seeded the four SchemaOptions flags, so the token is
      // the last value filled in.
      Assign(OracleEntityProviderConfig.Instance.Workarounds, this);
    }

    protected override void PostDeserialize()
    {
      base.PostDeserialize();
      Assign(this, OracleEntityProviderConfig.Instance.Workarounds);
    }

    private static void Assign(OracleEntityProviderWorkaroundConfigurationSection source, OracleEntityProviderWorkaroundConfig target)
    {
      // The token string is copied as is in both directions; nothing here checks or trims it.
      target.ProviderManifestToken = source.ProviderManifestToken;
    }

    private static void Assign(OracleEntityProviderWorkaroundConfig source, OracleEntityProviderWorkaroundConfigurationSection target)
    {
      target.ProviderManifestToken = source.ProviderManifestToken;
    }

    [ConfigurationProperty("ProviderManifestToken")]
    public string ProviderManifestToken
    {
      get { return (string)base["ProviderManifestToken"]; }
      set { base["ProviderManifestToken"] = value; }
    }
  }
}
