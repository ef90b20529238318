using Devart.Data.Oracle;

namespace Devart.Data.Oracle.Vs
{
  internal static class OracleVsGuids
  {
    /// <summary>
    /// The string constant and the static Guid hold different values.
    /// </summary>
    public const string PackageGuidString = "7A24CFC5-F408-4574-8B07-078DFE413305";
    public static readonly System.Guid PackageGuid = new System.Guid("96F2727F-B6AC-24EA-1D4D-FEAA14DE530B");
    /// <summary>The command set of the package's menu commands (VsPackageBase's command IDs).</summary>
    public static readonly System.Guid CommandSetGuid = new System.Guid("5F8D3B3C-53C0-49EF-AE90-CE5C91C71749");
  }
}
