/*
 * Gives the limits, prefix and version check for the TimesTen server type. It always passes false
 * for the catalog metadata view option, and every limit is a fixed constant.
 */
using System;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class TimesTenProviderManifest : CommandContext
  {
    public TimesTenProviderManifest(Version version, bool? allowSpatialFeatures)
      : base(version, allowSpatialFeatures, false)
    {
    }

    public override OracleServerType ServerType
    {
      get { return OracleServerType.TimesTen; }
    }

    protected override string ProviderPrefix
    {
      get { return "TimesTen"; }
    }

    protected override void ValidateServerVersion(Version version)
    {
      // Only the major number is checked, so any 11.x or later version passes and 10.2 throws.
      if (version.Major < 11)
        throw ProviderManifestBase.CreateNotSupportedException("TimesTen Database version 11g Release 1 or higher");
    }

    #region SQL Language

    #region Literal length ranges
    public override int MaxVarcharLength
    {
      get { return 8300; }
    }

    public override int MaxNVarcharLength
    {
      get { return 4150; }
    }

    public override int MaxStringLength
    {
      get { return 4194304; }
    }

    public override int MaxBinaryLength
    {
      get { return 2097152; }
    }

    public override int MaxNCharLength
    {
      // Equals the binary limit of 2097152, which is half the 4194304 string limit, just as 4150
      // is half the 8300 varchar limit.
      get { return this.MaxBinaryLength; }
    }

    public override int MaxRawLength
    {
      get { return 8300; }
    }
    #endregion

    #endregion
  }
}
