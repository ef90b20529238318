namespace Devart.Data.Oracle.Entity
{
  using System;
  using System.Data.Metadata.Edm;
  using System.Runtime.CompilerServices;
  using System.Text;
  using Devart.Common.Entity;

  /// <summary>
  /// Server version description that also keeps two optional casing flags; null means the flag was
  /// not given.
  /// </summary>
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

    [System.Runtime.CompilerServices.SpecialName]
    public bool? ColumnTypeCasingCompatibility()
    {
      return this.columnTypeCasingCompatibility;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetColumnTypeCasingCompatibility(bool? value)
    {
      this.columnTypeCasingCompatibility = value;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool? LegacyCasing()
    {
      return this.legacyCasing;
    }

    [System.Runtime.CompilerServices.SpecialName]
    private void SetLegacyCasing(bool? value)
    {
      this.legacyCasing = value;
    }

    protected override string FormatVersion(Version serverVersion)
    {
      // Minor 999 (UnknownVersionPart) short-circuits to "ORA" before the server type is checked,
      // so no type exception can occur.
      if (serverVersion.Minor == 999)
        return "ORA";

      StringBuilder stringBuilder = new StringBuilder();
      if (this.ServerType() ==  OracleServerType.Database)
      {
        stringBuilder.Append("Oracle");
      }
      else if (this.ServerType() ==  OracleServerType.TimesTen)
      {
        stringBuilder.Append("TimesTen");
      }
      else
      {
        // Only Database and TimesTen produce a label; any other server type throws.
        throw ExceptionFactory.CreateUnexpectedServerTypeException(this.ServerType());
      }

      // A major of 999 marks an unknown version, so no version number is written.
      if (serverVersion.Major != 999)
      {
        stringBuilder.Append(", ");
        stringBuilder.Append(serverVersion.ToString());
      }

      // LegacyCasing is not part of the label; only the column type casing flag is appended.
      if (this.ColumnTypeCasingCompatibility().HasValue)
      {
        stringBuilder.Append("; CodeFirstOptions.ColumnTypeCasingConventionCompatibility=");
        stringBuilder.Append(this.ColumnTypeCasingCompatibility().Value.ToString());
      }
      return stringBuilder.ToString();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsOracle10OrLater()
    {
      // Always false for TimesTen, whatever its version number.
      if (this.ServerType() != OracleServerType.Database) return false;
      return !(this.Version().Major < 10);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsOracle12OrLater()
    {
      if (this.ServerType() != OracleServerType.Database) return false;
      return !(this.Version().Major < 12);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsOracle12R2OrLater()
    {
      if (this.ServerType() != OracleServerType.Database) return false;
      // True for 12.2 and above or any major above 12; 12.1 gives false.
      return this.Version().Major > 12 || (this.Version().Major == 12 && !(this.Version().Minor < 2));
    }

    [System.Runtime.CompilerServices.SpecialName]
    public bool IsTimesTenAtLeast11_2_2()
    {
      Version minVersion = new Version(11, 2, 2);
      if (this.ServerType() != OracleServerType.TimesTen) return false;
      return (this.Version() >= minVersion);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public abstract OracleServerType ServerType();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract int NumberPrecision();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract int NumericScale();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract int MaxVarcharLength();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract int DateScale();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract int TimestampPrecision();

    [System.Runtime.CompilerServices.SpecialName]
    public abstract int MaxBinaryLength();

    internal const int UnknownVersionPart = 999;
  }
}
