using System;
using System.Text;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Entity;

namespace Devart.Common.Entity
{
  /// <summary>
  /// The provider manifest of one Oracle server kind and version: what its token says, which
  /// versions it accepts and the length limits of its types. OracleProviderManifest and
  /// TimesTenProviderManifest fill it in.
  /// </summary>
  internal abstract class CommandContext : ProviderManifestBase
  {
    /// <summary>
    /// A major version of 999 marks a token that names no version (e.g. "ORA").
    /// </summary>
    internal const int UnknownVersionPart = 999;

    private readonly bool? allowSpatialFeatures;
    private readonly bool? useCatalogMetadataView;

    protected CommandContext(Version version, bool? allowSpatialFeatures, bool? useCatalogMetadataView)
      : base(version)
    {
      this.allowSpatialFeatures = allowSpatialFeatures;
      this.useCatalogMetadataView = useCatalogMetadataView;
    }

    public abstract OracleServerType ServerType { get; }

    /// <summary>
    /// The short token used when the workaround asks for an invariant manifest token.
    /// </summary>
    protected abstract string ProviderPrefix { get; }

    protected abstract void ValidateServerVersion(Version version);

    public abstract int MaxVarcharLength { get; }
    public abstract int MaxNVarcharLength { get; }
    public abstract int MaxStringLength { get; }
    public abstract int MaxBinaryLength { get; }
    public abstract int MaxNCharLength { get; }
    public abstract int MaxRawLength { get; }

    public bool? AllowSpatialFeatures { get { return allowSpatialFeatures; } }

    public bool? UseCatalogMetadataView { get { return useCatalogMetadataView; } }

    /// <summary>
    /// MAX_STRING_SIZE = EXTENDED exists from Oracle 12c on.
    /// </summary>
    protected bool ExtendedStringSizeSupported
    {
      get { return ServerType == OracleServerType.Oracle && Version.Major >= 12 && Version.Major != UnknownVersionPart; }
    }

    /// <summary>
    /// The SQL dialect the generator writes casts for: Oracle8I before 9i (TO_CHAR/TO_NUMBER),
    /// otherwise the server type itself (CAST ... AS).
    /// </summary>
    public OracleServerType VersionTypesEnum
    {
      get { return ServerType == OracleServerType.Oracle && Version.Major < 9 ? OracleServerType.Oracle8I : ServerType; }
    }

    /// <summary>
    /// OFFSET/FETCH row limiting exists from Oracle 12c on.
    /// </summary>
    public bool SupportsWindowFunctions
    {
      get { return ServerType == OracleServerType.Oracle && Version.Major >= 12 && Version.Major != UnknownVersionPart; }
    }

    /// <summary>
    /// Oracle 10g and later keep dropped tables in the recycle bin (DROPPED = 'YES' in the
    /// dictionary views).
    /// </summary>
    public bool SupportsRecycleBin
    {
      get { return ServerType == OracleServerType.Oracle && Version.Major >= 10; }
    }

    /// <summary>
    /// BINARY_FLOAT and BINARY_DOUBLE exist from Oracle 10g on; code-first float and double columns
    /// take them there.
    /// </summary>
    public bool UseBinaryFloatingPointTypes
    {
      get { return ServerType == OracleServerType.Oracle && Version.Major >= 10; }
    }

    /// <summary>
    /// LOB columns exist on Oracle and on TimesTen from 11.2.1 on.
    /// </summary>
    public bool SupportsLobTypes
    {
      get { return ServerType == OracleServerType.Oracle || Version >= new Version(11, 2, 1); }
    }

    /// <summary>
    /// The column type casing convention chosen for this server, when one was stored; null leaves
    /// the choice to the configuration.
    /// </summary>
    public bool? ThreadColumnTypeCasingConventionCompatibilityServer { get; set; }

    /// <summary>
    /// Dropping all schema objects leaves the sequences of identity columns (ISEQ$$_...), which
    /// go with their tables from Oracle 12 on.
    /// </summary>
    internal bool IsFullDropMode()
    {
      return IsVersion12OrHigher;
    }

    public bool IsVersion12OrHigher
    {
      get { return ServerType == OracleServerType.Oracle && Version.Major >= 12; }
    }

    /// <summary>
    /// Identifiers of up to 128 bytes exist from Oracle 12.2 on; before, 30.
    /// </summary>
    public bool SupportsLongIdentifiers
    {
      get { return ServerType == OracleServerType.Oracle && Version.Major != UnknownVersionPart && Version >= new Version(12, 2); }
    }

    protected override void ValidateVersion(Version version)
    {
      if (version.Major != UnknownVersionPart)
        ValidateServerVersion(version);
    }

    protected override string GetFallbackText
    {
      get { return ProviderPrefix; }
    }

    /// <summary>
    /// "Oracle, 11.2.0.2" or "TimesTen, 11.2.2"; an unknown version gives the server name alone.
    /// </summary>
    protected override string BuildVersionText(Version version)
    {
      StringBuilder text = new StringBuilder(ServerName(ServerType));
      if (version.Major != UnknownVersionPart)
        text.Append(", ").Append(version);
      return text.ToString();
    }

    internal static string ServerName(OracleServerType serverType)
    {
      switch (serverType)
      {
        case OracleServerType.Oracle:
          return "Oracle";
        case OracleServerType.TimesTen:
          return "TimesTen";
        default:
          throw OracleErrorFactory.NotSupported(serverType);
      }
    }
  }
}
