/*
 * Describes an Oracle or TimesTen server. Subclasses supply the server type and the numeric,
 * length and precision limits, and this base holds two optional casing switches. The version
 * checks read the inherited Version and return false for the other server type. FormatVersion
 * builds a display string from the server type, the version and one casing switch.
 */
namespace Devart.Data.Oracle.Entity
{
  using System;
  using System.Data.Metadata.Edm;
  using System.Runtime.CompilerServices;
  using System.Text;
  using Devart.Common.Entity;

  internal abstract class OracleServerVersionBase : ProviderVersionBase
  {
    private bool? columnTypeCasingCompatibility;
    private bool? legacyCasing;

    public OracleServerVersionBase(Version serverVersion, bool? columnTypeCasingCompatibility, bool? legacyCasing)
      : base(serverVersion)
    {
      this.SetColumnTypeCasingCompatibility(columnTypeCasingCompatibility);
      this.SetLegacyCasing(legacyCasing);
    }

    public bool? ColumnTypeCasingCompatibility
    {
      get
      {
        return this.columnTypeCasingCompatibility;
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetColumnTypeCasingCompatibility(bool? value)
    {
      this.columnTypeCasingCompatibility = value;
    }

    public bool? LegacyCasing
    {
      get
      {
        return this.legacyCasing;
      }
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetLegacyCasing(bool? value)
    {
      this.legacyCasing = value;
    }

    /// <summary>
    /// Minor 999 returns ORA at once. Otherwise the text names the server type, adds the version
    /// unless Major is 999, and appends the casing flag when it has a value. For example, Oracle
    /// 11.2 with the flag false gives "Oracle, 11.2;
    /// CodeFirstOptions.ColumnTypeCasingConventionCompatibility=False".
    /// </summary>
    protected override string FormatVersion(Version serverVersion)
    {
      if (serverVersion.Minor == 999)
        return "ORA";

      StringBuilder stringBuilder = new StringBuilder();
      if (this.ServerType ==  OracleServerType.Oracle)
      {
        stringBuilder.Append("Oracle");
      }
      else if (this.ServerType ==  OracleServerType.TimesTen)
      {
        stringBuilder.Append("TimesTen");
      }
      else
      {
        throw ExceptionFactory.CreateUnexpectedServerTypeException(this.ServerType);
      }

      if (serverVersion.Major != 999)
      {
        stringBuilder.Append(", ");
        stringBuilder.Append(serverVersion.ToString());
      }

      if (this.ColumnTypeCasingCompatibility.HasValue)
      {
        stringBuilder.Append("; CodeFirstOptions.ColumnTypeCasingConventionCompatibility=");
        stringBuilder.Append(this.ColumnTypeCasingCompatibility.Value.ToString());
      }
      return stringBuilder.ToString();
    }

    public bool IsOracle10OrLater
    {
      get
      {
        // Each Oracle check returns false for TimesTen, whatever the version number.
        if (this.ServerType != OracleServerType.Oracle) return false;
        return !(this.Version.Major < 10);
      }
    }

    public bool IsOracle12OrLater
    {
      get
      {
        if (this.ServerType != OracleServerType.Oracle) return false;
        return !(this.Version.Major < 12);
      }
    }

    public bool IsOracle12R2OrLater
    {
      get
      {
        if (this.ServerType != OracleServerType.Oracle) return false;
        // True for any major version above 12, or for 12 with minor 2 or more, so 12.1 gives
        // false.
        return this.Version.Major > 12 || (this.Version.Major == 12 && !(this.Version.Minor < 2));
      }
    }

    public bool IsTimesTenAtLeast11_2_2
    {
      get
      {
        // The comparison uses every version part: 11.2 with no build part and 11.2.1 fail, while
        // 11.2.2 and 11.3 pass.
        Version minVersion = new Version(11, 2, 2);
        if (this.ServerType != OracleServerType.TimesTen) return false;
        return (this.Version >= minVersion);
      }
    }

    public abstract OracleServerType ServerType { get; }

    public abstract int NumberPrecision { get; }

    public abstract int NumericScale { get; }

    public abstract int MaxVarcharLength { get; }

    public abstract int DateScale { get; }

    public abstract int TimestampPrecision { get; }

    public abstract int MaxBinaryLength { get; }

    /// <summary>
    /// FormatVersion tests Major and Minor against the literal 999, which equals this value.
    /// </summary>
    internal const int UnknownVersionPart = 999;
  }
}
