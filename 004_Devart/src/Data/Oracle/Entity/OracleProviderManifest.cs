/*
 * Gives the server type, provider prefix, lowest accepted server version and literal length limits
 * for the regular server kind, on top of CommandContext. The string, binary and raw limits rise to
 * 32767 only when the base class reports extended string size support and the global entity
 * configuration asks for extended column sizes.
 */
using System;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleProviderManifest : CommandContext
  {
    private static Version MIN_SUPPORTED_SERVER_VERSION = new Version(9, 2, 0, 4);

    public OracleProviderManifest(Version version, bool? allowSpatialFeatures, bool? useCatalogMetadataView)
      : base(version, allowSpatialFeatures, useCatalogMetadataView)
    {
    }

    public override OracleServerType ServerType
    {
      get { return OracleServerType.Oracle; }
    }
    
    protected override string ProviderPrefix
    {
      get { return "ORA"; }
    }

    protected override void ValidateServerVersion(Version version)
    {
      if (version >= MIN_SUPPORTED_SERVER_VERSION)
        return;
      throw ProviderManifestBase.CreateNotSupportedException("Oracle Database version 9.2.0.4 or higher");
    }

    #region SQL Language

    #region Literal length ranges
    public override int MaxVarcharLength
    {
      get { return 2000; }
    }

    public override int MaxNVarcharLength
    {
      get { return 2000; }
    }

    public override int MaxStringLength
    {
      get
      {
        if (this.ExtendedStringSizeSupported && this.IsMaxStringSizeExtended)
          return 32767;
        return 4000;
      }
    }

    public override int MaxBinaryLength
    {
      get { return this.MaxStringLength; }
    }

    public override int MaxNCharLength
    {
      // This is half the string limit, using integer division: 4000 gives 2000, and 32767 gives
      // 16383.
      get { return this.MaxStringLength / 2; }
    }

    public override int MaxRawLength
    {
      get
      {
        if (this.ExtendedStringSizeSupported && this.IsMaxStringSizeExtended)
          return 32767;
        return 2000;
      }
    }

    private bool IsMaxStringSizeExtended
    {
      get
      {
        // Reads the shared configuration singleton on each call, so a change to its MaxStringSize
        // setting affects every later limit read.
        return Devart.Data.Oracle.Entity.Configuration.OracleEntityProviderConfig.Instance.DatabaseScript.Column.MaxStringSize == Devart.Data.Oracle.Entity.Configuration.OracleMaxStringSize.Extended;
      }
    }
    #endregion
    #endregion
  }
}
