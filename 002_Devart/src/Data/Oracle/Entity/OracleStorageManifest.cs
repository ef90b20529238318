using System;
using System.Data.Common;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;

namespace Devart.Data.Oracle.Entity
{
  class OracleStorageManifest : OracleServerVersionBase
  {
    private static System.Version _minSupportedVersion = new System.Version(9, 2, 0, 4);

    public OracleStorageManifest(System.Version storageVersion, bool? isLegacyColumnOrdering, bool? futureCasts) : base(storageVersion, isLegacyColumnOrdering, futureCasts)
    {
    }

    public override OracleServerType ServerType
    {
      get { return OracleServerType.Oracle; }
    }

    protected override string GetProviderName
    {
      get { return "ORA"; }
    }

    protected override void Initialize(Version value)
    {
      if (value < _minSupportedVersion)
        throw ProviderVersionBase.CreateNotSupported("Oracle Database version 9.2.0.4 or higher");
    }

    public override int NumberPrecision
    {
      get { return 2000; }
    }

    public override int NumericScale
    {
      get { return 2000; }
    }

    public override int MaxVarcharLength
    {
      get
      {
        if (IsOracle12OrLater && IsExtendedStringSize)
          return 32767;

        return 4000;
      }
    }

    public override int DateScale
    {
      get { return MaxVarcharLength; }
    }

    public override int TimestampPrecision
    {
      // Half the varchar limit with integer division: 2000 by default, or 16383 when the extended
      // size applies.
      get { return MaxVarcharLength / 2; }
    }

    public override int MaxBinaryLength
    {
      get
      {
        if (IsOracle12OrLater && IsExtendedStringSize)
          return 32767;

        return 2000;
      }
    }

    private bool IsExtendedStringSize
    {
      // Read from the global config on each access, so changing MaxStringSize alters the limits
      // reported afterwards.
      get { return OracleEntityProviderConfig.Instance.DatabaseScript.Column.MaxStringSize == OracleMaxStringSize.Extended; }
    }
  }
}
