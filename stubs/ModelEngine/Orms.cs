// Stand-in for the model designer engine's NHibernate and Telerik Data Access models (their settings, as the
// package writes them into a configuration file), the solution structure the designer asks the host for, the
// NuGet package cache, the designer's dialogs the package opens and its resource strings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace EntityDeveloper.NHibernate
{
  public enum HibernateConfigurationProxyFactory { Castle, Linfu, Spring }

  public enum HibernateEntityMode { Poco, Map }

  /// <summary>The session-factory settings of an NHibernate model, written into the application's configuration.</summary>
  public class HibernateConfigurationSettings
  {
    public bool EnableSaveConfiguration { get; set; }
    public bool SeparateConfigFile { get; set; }
    public string CacheProviderClass { get; set; }
    public string CacheQueryCacheFactory { get; set; }
    public string CacheRegionPrefix { get; set; }
    public bool? CacheUseMinimalPuts { get; set; }
    public bool? CacheUseQueryCache { get; set; }
    public int? DefaultBatchFetchSize { get; set; }
    public string DefaultCatalog { get; set; }
    public HibernateEntityMode? DefaultEntityMode { get; set; }
    public string DefaultSchema { get; set; }
    public string DialectClass { get; set; }
    public string DriverClass { get; set; }
    public bool? FormatSQL { get; set; }
    public bool? GenerateStatistics { get; set; }
    public int? MaxFetchDepth { get; set; }
    public HibernateConfigurationProxyFactory? ProxyFactory { get; set; }
    public string QuerySubstitutions { get; set; }
    public bool? ShowSQL { get; set; }
    public string TransactionFactoryClass { get; set; }
    public bool? UseOuterJoin { get; set; }
    public bool? UseProxyValidator { get; set; }
    public bool? UseSQLComments { get; set; }
    public bool? UseSecondLevelCache { get; set; }
  }

  public class HibernateModelSettings : ModelSettings
  {
    public HibernateConfigurationSettings ConfigurationSettings { get; } = new HibernateConfigurationSettings();
  }

  /// <summary>An NHibernate model: its mapping goes into the default assembly.</summary>
  public class HibernateContextModel : ContextModel
  {
    public HibernateContextModel(ModelDescriptor descriptor) : base(descriptor) { }
    protected override ModelSettings CreateSettings() => new HibernateModelSettings();
    public new HibernateModelSettings Settings => (HibernateModelSettings)base.Settings;
    public string DefaultAssembly { get; set; }
  }
}

namespace EntityDeveloper.DataAccess
{
  public enum DataAccessType { Geometry, Geography, HierarchyId }

  public enum DataAccessConnectionPoolType { Integrated, Ado, AdoManaged }

  /// <summary>The runtime settings of a Data Access model, written into the application's configuration.</summary>
  public class DataAccessConfigurationSettings
  {
    public bool EnableSaveConfiguration { get; set; }
    public bool GenerateXmlConfiguration { get; set; }
    public bool? AllowReadAfterDelete { get; set; }
    public bool? AllowReadAfterDispose { get; set; }
    public bool? CacheEnabled { get; set; }
    public int? CacheNumberOfObjects { get; set; }
    public int? CacheNumberOfObjectsPerQueryResults { get; set; }
    public int? CacheNumberOfQueryResults { get; set; }
    public bool? CacheQueryResults { get; set; }
    public string CacheReferenceType { get; set; }
    public string CacheStrategy { get; set; }
    public bool? CheckObjectConsistencyOnCommit { get; set; }
    public bool? CheckSchemaConsistencyOnStartup { get; set; }
    public string ClassBehavior { get; set; }
    public bool? CloseDatabaseWithActiveTransactions { get; set; }
    public bool? CloseScopesWithActiveTransaction { get; set; }
    public bool? CompiledQueryCacheSize { get; set; }
    public string Concurrency { get; set; }
    public int? ConnectionPoolActiveConnectionTimeout { get; set; }
    public bool? ConnectionPoolBlockWhenFull { get; set; }
    public string ConnectionPoolInitSQL { get; set; }
    public string ConnectionPoolIsolationLevel { get; set; }
    public int? ConnectionPoolMaxActive { get; set; }
    public bool? ConnectionPoolReserved { get; set; }
    public DataAccessConnectionPoolType? ConnectionPoolType { get; set; }
    public bool? DownloaderAppend { get; set; }
    public string DownloaderDateFormat { get; set; }
    public bool? DownloaderEventBinary { get; set; }
    public int? DownloaderEventPollSeconds { get; set; }
    public bool? DownloaderEventText { get; set; }
    public string DownloaderFilename { get; set; }
    public int? DownloaderMaxFileSizeKB { get; set; }
    public bool? DownloaderMetricBinary { get; set; }
    public int? DownloaderMetricPollSeconds { get; set; }
    public int? DownloaderNumberOfBackups { get; set; }
    public string Driver { get; set; }
    public int? EventStoreCapacity { get; set; }
    public int? HighLowGeneratorGrabSize { get; set; }
    public bool? HighLowGeneratorIgnoreMissingTables { get; set; }
    public int? HighLowGeneratorStart { get; set; }
    public int? IntegratedPoolConnectRetryCount { get; set; }
    public int? IntegratedPoolConnectRetryIntervalMSec { get; set; }
    public int? IntegratedPoolMaxConnectionAge { get; set; }
    public int? IntegratedPoolMaxIdle { get; set; }
    public int? IntegratedPoolMinIdle { get; set; }
    public bool? IntegratedPoolPreparedStatementCacheEnabled { get; set; }
    public int? IntegratedPoolPreparedStatementCacheMax { get; set; }
    public int? IntegratedPoolTestInterval { get; set; }
    public bool? IntegratedPoolTestOnAlloc { get; set; }
    public bool? IntegratedPoolTestOnException { get; set; }
    public bool? IntegratedPoolTestOnRelease { get; set; }
    public bool? IntegratedPoolTestWhenIdle { get; set; }
    public string IntegratedPoolValidateSQL { get; set; }
    public bool? InterceptDefaultFetchGroupFieldAccess { get; set; }
    public bool? LikeWithEscape { get; set; }
    public string LockSqlSuffix { get; set; }
    public int? LockTimeoutMSec { get; set; }
    public bool? LogErrorsToWindowsEventLog { get; set; }
    public bool? LogEvents { get; set; }
    public bool? LogEventsToSysOut { get; set; }
    public bool? LogEventsToTrace { get; set; }
    public bool? MediumTrust { get; set; }
    public int? MetricStoreCapacity { get; set; }
    public int? MetricStoreSnapshotInterval { get; set; }
    public bool? NullsFirst { get; set; }
    public bool? OnlyMetadata { get; set; }
    public bool? ParallelFetchingEnabled { get; set; }
    public bool? PerformanceCounter { get; set; }
    public string PerformanceCounterName { get; set; }
    public bool? ReadOnly { get; set; }
    public bool? RequirePersistentClasses { get; set; }
    public bool? RetainConnectionInOptimisticTransaction { get; set; }
    public bool? ReturnNullForRowNotFound { get; set; }
    public bool? ScopeImplementationPoolEnabled { get; set; }
    public int? ScopeImplementationPoolMaxIdle { get; set; }
    public bool? StackTrace { get; set; }
    public bool? StatementBatchingEnabled { get; set; }
    public bool? SupportConcurrentThreadsInScope { get; set; }
    public bool? UseUTCForAutoSetValues { get; set; }
    public bool? UseUTCForReadValues { get; set; }
  }

  public class DataAccessModelSettings : ModelSettings
  {
    public DataAccessConfigurationSettings ConfigurationSettings { get; } = new DataAccessConfigurationSettings();
  }

  public class DataAccessContextModel : ContextModel
  {
    public DataAccessContextModel(ModelDescriptor descriptor) : base(descriptor) { }
    protected override ModelSettings CreateSettings() => new DataAccessModelSettings();
    public new DataAccessModelSettings Settings => (DataAccessModelSettings)base.Settings;

    /// <summary>The Data Access backend of the model's database, named from its provider (e.g. Oracle, MsSql).</summary>
    public string GetBackend()
    {
      string provider = (Connection.ProviderName ?? Settings.ModelFirstSettings.TargetProviderName ?? "").ToLowerInvariant();
      if (provider.Contains("oracle")) return "Oracle";
      if (provider.Contains("mysql")) return "MySql";
      if (provider.Contains("postgre") || provider.Contains("npgsql")) return "PostgreSql";
      if (provider.Contains("sqlite")) return "SQLite";
      if (provider.Contains("firebird")) return "Firebird";
      if (provider.Contains("sqlserverce")) return "SqlCE";
      return "MsSql";
    }
  }
}

namespace EntityDeveloper.Addin
{
  public enum OutputProjectItemType { SolutionFolder, Project, ProjectFolder }

  /// <summary>A node of the solution tree the user picks a template's output place from.</summary>
  public class OutputProjectItem
  {
    public string Name { get; set; }
    public OutputProjectItemType Type { get; set; }
    public OutputProjectItem Parent { get; set; }
    public List<OutputProjectItem> SubItems { get; } = new List<OutputProjectItem>();
  }
}

namespace EntityDeveloper
{
  /// <summary>What the designer asks the host about the solution: output places, referenced assemblies, the project kind.</summary>
  [System.Runtime.InteropServices.Guid("0A000AB4-9D32-416C-83B4-710202BDEE24")]
  public interface ISolutionStructureProvider
  {
    bool GetSolution(TemplateEngine.OutputInfo outputInfo);
    Assembly ResolveReferencedAssembly(string assemblyName);
    string GetReferencedAssemblyPath(string assemblyName);
    string[] GetReferencedAssemblyPaths();
    string GetModelProjectDirectory(string fullModelFileName);
    string GetConfigurationFile();
    bool IsNetCoreProject();
    bool IsNetCoreOldProjectJsonProject();
    bool IsNetCoreSdkBasedProject();
    bool IsNullableReferenceTypes();
  }

  public class NuGetAssemblyInfo
  {
    public string AssemblyPath { get; set; }
    public Version Version { get; set; }
  }

  /// <summary>A package of the NuGet cache (~/.nuget/packages/NAME/VERSION) and the assemblies of its lib folders.</summary>
  public class NuGetCachePackage
  {
    readonly string folder;
    readonly string assemblyName;
    public NuGetCachePackage(string folder, string assemblyName) { this.folder = folder; this.assemblyName = assemblyName; }

    IEnumerable<NuGetAssemblyInfo> Assemblies(bool netFramework) =>
      Directory.GetDirectories(folder)
        .SelectMany(v => Directory.Exists(Path.Combine(v, "lib")) ? Directory.GetDirectories(Path.Combine(v, "lib"), netFramework ? "net4*" : "*") : new string[0])
        .Select(lib => Path.Combine(lib, assemblyName + ".dll")).Where(File.Exists)
        .Select(p => new NuGetAssemblyInfo { AssemblyPath = p, Version = SafeAssemblyLoader.GetAssemblyVersion(p) })
        .OrderByDescending(a => a.Version);

    /// <summary>The highest version of the assembly in the package; an empty info when it has none.</summary>
    public NuGetAssemblyInfo GetLatestAssembly(bool netFramework) => Assemblies(netFramework).FirstOrDefault() ?? new NuGetAssemblyInfo();

    /// <summary>The latest file of the package whose assembly version is the given one; an empty info when none is.</summary>
    public NuGetAssemblyInfo GetLatestAssemblyByAssemblyVersion(Version version, bool netFramework) =>
      Assemblies(netFramework).FirstOrDefault(a => a.Version == version) ?? new NuGetAssemblyInfo();
  }

  public static class NuGetCache
  {
    public static string Root => Environment.GetEnvironmentVariable("NUGET_PACKAGES")
      ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages");

    /// <summary>The cached package named like the assembly, or null.</summary>
    public static NuGetCachePackage GetPackageByAssemblyName(string assemblyName)
    {
      string dir = Path.Combine(Root, assemblyName.ToLowerInvariant());
      return Directory.Exists(dir) ? new NuGetCachePackage(dir, assemblyName) : null;
    }
  }

  public static class SafeAssemblyLoader
  {
    /// <summary>The assembly version of a file, read without loading it; null when it is no assembly.</summary>
    public static Version GetAssemblyVersion(string path)
    {
      try
      {
        return AssemblyName.GetAssemblyName(path).Version;
      }
      catch (BadImageFormatException)
      {
        return null;
      }
    }
  }
}

namespace EntityDeveloper.Dialogs
{
  using EntityDeveloper.Addin;

  /// <summary>Lets the user pick a project or project folder of the solution.</summary>
  public class SelectProjectFolderForm : Form
  {
    readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };

    public SelectProjectFolderForm()
    {
      Text = "Select Project Folder";
      var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
      Controls.Add(tree);
      Controls.Add(ok);
      AcceptButton = ok;
    }

    public OutputProjectItem RootItem
    {
      get { return tree.Nodes.Count == 0 ? null : (OutputProjectItem)tree.Nodes[0].Tag; }
      set
      {
        tree.Nodes.Clear();
        if (value != null)
          tree.Nodes.Add(Node(value));
        tree.ExpandAll();
      }
    }

    public OutputProjectItem SelectedItem => (OutputProjectItem)tree.SelectedNode?.Tag ?? RootItem;

    static TreeNode Node(OutputProjectItem item)
    {
      var node = new TreeNode(item.Name) { Tag = item };
      foreach (OutputProjectItem sub in item.SubItems)
        node.Nodes.Add(Node(sub));
      return node;
    }
  }
}

namespace Devart.Shell.Dialogs
{
  /// <summary>Tells the user that a newer version of the product is out.</summary>
  public class CheckProductVersionsForm : Form
  {
    public CheckProductVersionsForm()
    {
      Text = "Check for Updates";
      Controls.Add(new Label { Dock = DockStyle.Fill, Text = "A newer version of " + ServiceManager.Shell?.ProductInfo.GetString(ProductInfoString.ProductShortName) + " is available." });
      Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom });
    }
  }
}

namespace Devart.Common
{
  /// <summary>The designer's resource strings by key.</summary>
  public class CommonResourceManager
  {
    public static CommonResourceManager Instance { get; } = new CommonResourceManager();

    readonly Dictionary<string, string> strings = new Dictionary<string, string>
    {
      { "GetResourceManagerFailed", "Visual Studio's resource manager service is not available." },
      { "LanguageNotSupported", "The language of the project is not supported." },
      { "WizardExpectedValidItem", "The wizard expects a valid project item." },
      { "UnableLocateEntityDeveloper", "Unable to locate the model designer's installation folder." },
    };

    public string GetString(string key)
    {
      string s;
      return strings.TryGetValue(key, out s) ? s : key;
    }
  }

  /// <summary>The base of resource key classes; the texts are CommonResourceManager's.</summary>
  public class EdRes { }
}

namespace EntityDeveloper
{
  /// <summary>A NuGet package a model needs: its id, default version, source, whether a pre-release may be
  /// taken and whether it is the model's main package (its install re-runs the code generation).</summary>
  public class NetPackageDescriptor
  {
    string id, version, source;
    bool prerelease, main;

    public string GetPackageId() => id;
    public void SetPackageId(string value) => id = value;
    public string GetPackageDefaultVersion() => version;
    public void SetPackageDefaultVersion(string value) => version = value;
    public string GetPackageSource() => source;
    public void SetPackageSource(string value) => source = value;
    public bool GetIsPrerelease() => prerelease;
    public void SetIsPrerelease(bool value) => prerelease = value;
    public bool GetIsMainPackage() => main;
    public void SetIsMainPackage(bool value) => main = value;
  }
}

namespace Devart.Shell
{
  /// <summary>The shell's output window: inside Visual Studio, the IDE's Output tool window.</summary>
  public class OutputService
  {
    public static readonly Guid ToolWindowId = new Guid("34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3");
    public IToolWindow Window => ServiceManager.Windows.FindToolWindow(ToolWindowId) ?? new VsOutputWindow();

    class VsOutputWindow : IToolWindow
    {
      static Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame Frame
      {
        get
        {
          var shell = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell)) as Microsoft.VisualStudio.Shell.Interop.IVsUIShell;
          Guid id = ToolWindowId;
          Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame frame = null;
          shell?.FindToolWindow((uint)Microsoft.VisualStudio.Shell.Interop.__VSFINDTOOLWIN.FTW_fForceCreate, ref id, out frame);
          return frame;
        }
      }
      public Guid Id => ToolWindowId;
      public bool Visible => Frame?.IsVisible() == 0;
      public bool AutoHides => false;
      public void Activate() => Frame?.Show();
      public void ShowNoActivate() => Frame?.ShowNoActivate();
      public void Close() => Frame?.Hide();
    }
  }

  public static partial class ServiceManager
  {
    public static OutputService Output { get; } = new OutputService();
  }
}
