namespace Devart.Common.Addin
{
  /// <summary>
  /// The product facts an add-in fills in CreateSettings. AddInBase reads several of them under
  /// the names of its own uses: the registry path is RegKey, the toolbox components are the
  /// provider assembly names, the help book title is CHMFilePath.
  /// </summary>
  internal class AddInSettings
  {
    public string FeedbackUrl { get; set; }
    public string DllName { get; set; }
    public string ProductName { get; set; }
    public string ProductVersion { get; set; }
    public string CHMFilePath { get; set; }
    public string ProviderFullName { get; set; }
    public string RegKey { get; set; }
    public string ProviderTabName { get; set; }
    public string ProviderGalleryCategoryName { get; set; }
    public string[] ProviderAssemblyNames { get; set; }
    public string BuyOnlineLink { get; set; }
    public string HomePageLink { get; set; }
    public string VSFullVersion { get; set; }
    public string AddInHelpUrlExamples { get; set; }

    public string ProviderShortDescription { get { return ProviderFullName; } }
    public string RegistryPath { get { return RegKey; } }
    public string ToolBoxCategory { get { return ProviderGalleryCategoryName; } }
    public string[] ToolBoxComponents { get { return ProviderAssemblyNames ?? new string[0]; } }
    public string EasyStartSite { get { return HomePageLink; } }
    public string AddInHelpUrlOrderNow { get { return BuyOnlineLink; } }
    public string AddInHelpUrlRelNotes { get { return FeedbackUrl; } }
    /// <summary>The product's help keyword part, as in "devart.dotconnect.Oracle".</summary>
    public string VSVersion { get { return ProductName; } }
    /// <summary>The display name of the installed help book.</summary>
    public string ProvHelpMajorVer { get { return CHMFilePath; } }
  }
}
