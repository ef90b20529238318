// Stand-in for the model designer's application shell (Devart.Shell.*): options, start-up flags, the
// shell object and assembly probing in the NuGet cache. Options are kept in a local XML file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Devart.Shell.Services;

namespace Devart
{
  public static class ProductInfo
  {
    // Registry key under HKLM whose subkeys (one per installed product) hold UninstallPath.
    public const string InstalledProductsNet2RegKey = @"SOFTWARE\Devart\";

    /// <summary>The designer's configuration: the engine assembly's .config file (empty when there is none).</summary>
    public static System.Configuration.Configuration OpenConfiguration() =>
      System.Configuration.ConfigurationManager.OpenExeConfiguration(typeof(ProductInfo).Assembly.Location);
  }
}

namespace Devart.Shell
{
  public static partial class ServiceManager
  {
    public static ShellBase Shell { get; set; }
    public static OptionsService Options { get; set; } = new OptionsService(OptionsService.DefaultFile);
  }
}

namespace Devart.Shell.Services
{
  /// <summary>Option values by page and name, read from an XML file
  /// (&lt;Options&gt;&lt;Page Name="value"/&gt;&lt;/Options&gt;), with the defaults below where the file has none.</summary>
  public partial class OptionsService
  {
    static readonly Dictionary<string, object> Defaults = new Dictionary<string, object>
    {
      { "GeneralOptions.AutomaticallySendUsageStatistics", true },
      // No update server is known here, so the check at start is off unless the user turns it on.
      { "GeneralOptions.CheckUpdatesOnStartup", false },
      { "GeneralOptions.RefactoringRenamedObjects", true },
      { "GeneralOptions.ShowDesignerOnOpen", true },
    };

    public static string DataFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EntityDeveloper");
    public static string DefaultFile => Path.Combine(DataFolder, "Options.xml");

    readonly Dictionary<string, object> values = new Dictionary<string, object>(Defaults);

    public OptionsService(string file)
    {
      if (file == null || !File.Exists(file))
        return;
      foreach (XElement page in XDocument.Load(file).Root.Elements())
        foreach (XAttribute a in page.Attributes())
        {
          string key = page.Name.LocalName + "." + a.Name.LocalName;
          object def;
          values[key] = Defaults.TryGetValue(key, out def) && def is bool ? (object)bool.Parse(a.Value) : a.Value;
        }
    }

    public object GetValue(string page, string name)
    {
      object value;
      return values.TryGetValue(page + "." + name, out value) ? value : null;
    }
  }
}

namespace Devart.Shell.Studio
{
  public class StudioInitParameters
  {
    public StudioInitParameters(object productInfo) { ProductInfo = productInfo; }
    public object ProductInfo { get; }
  }

  /// <summary>Resolves assemblies that normal binding misses from the NuGet package cache
  /// (~/.nuget/packages/name/version/lib/net4*/name.dll), highest version first.</summary>
  public static class NuGetCacheAssemblyResolver
  {
    static bool subscribed;

    public static void Subscribe()
    {
      if (subscribed)
        return;
      subscribed = true;
      AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
      {
        string name = new AssemblyName(args.Name).Name;
        string root = Environment.GetEnvironmentVariable("NUGET_PACKAGES")
          ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");
        string dir = Path.Combine(root, name.ToLowerInvariant());
        if (!Directory.Exists(dir))
          return null;
        string path = Directory.GetDirectories(dir).OrderByDescending(d => d, StringComparer.Ordinal)
          .SelectMany(v => Directory.Exists(Path.Combine(v, "lib")) ? Directory.GetDirectories(Path.Combine(v, "lib"), "net4*") : new string[0])
          .Select(lib => Path.Combine(lib, name + ".dll")).FirstOrDefault(File.Exists);
        return path == null ? null : Assembly.LoadFrom(path);
      };
    }
  }
}

namespace EntityDeveloper
{
  /// <summary>How the designer was started: for a personal (miscellaneous) file, as the console program, silently.</summary>
  public static class StartupInfo
  {
    public static bool IsPersonal { get; private set; }
    public static bool IsConsole { get; private set; }
    public static bool IsSilent { get; private set; }
    /// <summary>True while the designer's shell runs inside Visual Studio.</summary>
    public static bool IsUnderVs => Devart.Shell.ServiceManager.Shell is Devart.Shell.Vs.VsShell;
    /// <summary>True when the model belongs to a web site project.</summary>
    public static bool IsWebProject { get; set; }

    public static void SetStartupInfo(bool isPersonal, bool isConsole = false, bool isSilent = false)
    {
      IsPersonal = isPersonal;
      IsConsole = isConsole;
      IsSilent = isSilent;
    }
  }
}

namespace Devart.Shell.Studio.ED
{
  using EntityDeveloper;

  public class EdAppShell : ShellBase
  {
    public EdAppShell(StudioInitParameters initParameters) { InitParameters = initParameters; }
    public StudioInitParameters InitParameters { get; }
    public override IProductInfo ProductInfo => InitParameters.ProductInfo as EdProductInfo;

    /// <summary>Makes this the current shell and loads the user's options.</summary>
    public void InitializeCoreSettings()
    {
      ServiceManager.Shell = this;
      ServiceManager.Options = new OptionsService(OptionsService.DefaultFile);
    }
  }
}
