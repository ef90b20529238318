using Devart.Data.Oracle;

namespace Devart.Data.Oracle.Vs
{
  internal static class OracleVsGuids
  {
    /// <summary>
    /// The static Guid holds the same value as the string constant.
    /// </summary>
    public const string PackageGuidString = "7A24CFC5-F408-4574-8B07-078DFE413305";
    public static readonly System.Guid PackageGuid = new System.Guid(PackageGuidString);
    /// <summary>The command set of the package's menu commands (VsPackageBase's command IDs).</summary>
    public static readonly System.Guid CommandSetGuid = new System.Guid("5F8D3B3C-53C0-49EF-AE90-CE5C91C71749");
  }
}
