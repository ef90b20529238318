/*
 * TimesTen server version description. It rejects major versions below 11, always passes false as
 * futureCasts, and reports fixed type size limits that do not depend on configuration.
 */
using System;
using System.Data.Common;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  class TimesTenStorageManifest : OracleServerVersionBase
  {
    public TimesTenStorageManifest(System.Version storageVersion, bool? isLegacyColumnOrdering) : base(storageVersion, isLegacyColumnOrdering, false)
    {
    }

    public override OracleServerType ServerType
    {
      get { return OracleServerType.TimesTen; }
    }

    protected override string GetProviderName
    {
      get { return "TimesTen"; }
    }

    protected override void Initialize(Version value)
    {
      // Only the major part is checked, so 10.9 fails while 11.0 and later pass whatever their
      // minor parts.
      if (value.Major < 11)
        throw ProviderVersionBase.CreateNotSupported("TimesTen Database version 11g Release 1 or higher");
    }

    public override int NumberPrecision
    {
      get { return 8300; }
    }

    public override int NumericScale
    {
      get { return 4150; }
    }

    public override int MaxVarcharLength
    {
      get { return 4194304; }
    }

    public override int DateScale
    {
      get { return 2097152; }
    }

    public override int TimestampPrecision
    {
      // Tied to DateScale, so both report 2097152.
      get { return DateScale; }
    }

    public override int MaxBinaryLength
    {
      get { return 8300; }
    }
  }
}
