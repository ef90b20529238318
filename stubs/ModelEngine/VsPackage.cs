// Stand-in for the model designer's shell as its Visual Studio package (017's EntityDeveloperPackage) starts
// and drives it: the VS shell object and its init parameters, the services registry, the command service
// (commands by group and id; a view command shows its tool window), the window service (tool windows and the
// editor controllers of document factories), documents by moniker, tool window panes and the editor factory
// base. The designer's diagram windows themselves are not rebuilt here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using OleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Devart.Shell
{
  public enum ErrorCategory { Error, Warning, Message }

  public enum SaveOptions { None, Never, NoSave, Save }

  public enum ProductInfoString { ProductShortName, InstallerRelativeUrl, CheckUpdatesServer, CheckUpdatesProxy }

  public enum LaysenseStatus { Unknown, Trial, Registered }

  public static partial class ServiceManager
  {
    static readonly Dictionary<Guid, object> services = new Dictionary<Guid, object>();

    /// <summary>The thread culture when the shell was first touched; the package puts it back after start.</summary>
    public static CultureInfo OriginalCulture { get; } = System.Threading.Thread.CurrentThread.CurrentCulture;
    public static IWin32Window MainWindow { get; set; } = new Win32Window(IntPtr.Zero);
    public static object Commands { get; set; }
    public static DocumentService Documents { get; } = new DocumentService();
    public static FileChangeService FileChange { get; } = new FileChangeService();
    public static ErrorListService ErrorList { get; set; }
    public static bool IsUnloading { get; set; }
    public static ITextEditorService TextEditors => GetService<ITextEditorService>();

    public static void AddService(Guid id, object service) => services[id] = service;
    public static void UnloadService(Guid id) => services.Remove(id);

    public static object GetService(Guid id)
    {
      object service;
      return services.TryGetValue(id, out service) ? service : null;
    }

    public static T GetService<T>() where T : class => GetService(typeof(T).GUID) as T;
  }

  /// <summary>A window handle given by the host.</summary>
  public class Win32Window : IWin32Window
  {
    public Win32Window(IntPtr handle) { Handle = handle; }
    public IntPtr Handle { get; }
  }

  /// <summary>An entry of the shell's error list.</summary>
  public class Error
  {
    public Error(object owner, ErrorCategory category, string message, string fileName, TextSpan span)
    {
      Owner = owner; Category = category; Message = message; FileName = fileName; Span = span;
    }
    public object Owner { get; }
    public ErrorCategory Category { get; }
    public string Message { get; }
    public string FileName { get; }
    public TextSpan Span { get; }
  }

  public struct TextSpan
  {
    public int Start, Length;
  }

  public class ErrorListService : List<Error> { }

  /// <summary>Files the shell watches for outside changes.</summary>
  public class FileChangeService
  {
    public HashSet<string> Files { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    public void RemoveFile(string file) => Files.Remove(file);
  }

  /// <summary>A document of the shell: a file under a moniker, shown in a window.</summary>
  public interface IDocument
  {
    string Moniker { get; }
    string Name { get; }
    IDocumentWindow Window { get; }
  }

  /// <summary>An editor the shell can save through Visual Studio.</summary>
  public interface IPersistFileFormat
  {
    string FileName { get; }
    void Save(string fileName, uint format, bool remember);
  }

  /// <summary>The shell's text editor service (the embedded syntax editor), registered under its GUID.</summary>
  [System.Runtime.InteropServices.Guid("F0818EFA-F916-449E-87E8-6DE06A2A3ED7")]
  public interface ITextEditorService { }

  /// <summary>The text editor service of the embedded syntax editor; the designer's editor windows are not rebuilt here.</summary>
  public class VelneNoTextEditorService : ITextEditorService
  {
    VelneNoTextEditorService() { }
    public static ITextEditorService CreateInstance() => new VelneNoTextEditorService();
  }

  /// <summary>Makes documents of a kind: factories are found by their type's GUID.</summary>
  public interface IDocumentFactory
  {
    IDocument CreateDocument(string moniker, string physicalView, bool createPhysical, Encoding encoding, object parentHierarchy);
  }

  /// <summary>The open documents by moniker; a document is made by the factory registered under its id.</summary>
  public class DocumentService : IEnumerable<IDocument>
  {
    readonly List<IDocument> documents = new List<IDocument>();
    readonly Dictionary<Guid, IDocumentFactory> factories = new Dictionary<Guid, IDocumentFactory>();

    public IDocument ActiveDocument { get; set; }

    public void RegisterFactory(Guid id, IDocumentFactory factory) => factories[id] = factory;

    public IDocument CreateDocument(string moniker, string physicalView, Guid factoryId, bool createPhysical, Encoding encoding, object parentHierarchy, object node)
    {
      IDocumentFactory factory;
      if (!factories.TryGetValue(factoryId, out factory))
        throw new InvalidOperationException("No document factory is registered for " + factoryId.ToString("B") + ".");
      IDocument doc = factory.CreateDocument(moniker, physicalView, createPhysical, encoding, parentHierarchy);
      if (doc != null)
        Open(doc);
      return doc;
    }

    public void Open(IDocument doc)
    {
      documents.Add(doc);
      ActiveDocument = doc;
    }

    public IDocument FindDocument(string moniker) =>
      documents.FirstOrDefault(d => string.Equals(d.Moniker, moniker, StringComparison.OrdinalIgnoreCase));

    /// <summary>Closes the document; a modified one is saved unless the options say not to.</summary>
    public bool CloseDocument(IDocument doc, SaveOptions options)
    {
      var persist = doc as IPersistFileFormat;
      if (persist != null && options == SaveOptions.Save)
        persist.Save(persist.FileName, 0, true);
      documents.Remove(doc);
      if (ActiveDocument == doc)
        ActiveDocument = documents.LastOrDefault();
      return true;
    }

    public IEnumerator<IDocument> GetEnumerator() => documents.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>A product's named strings, version and build.</summary>
  public partial interface IProductInfo
  {
    string GetString(ProductInfoString name);
    Version Version { get; }
    string BuildType { get; }
  }

  public partial interface ILaysenseInfo
  {
    LaysenseStatus LaysenseStatus { get; }
  }

  /// <summary>A group of options as the shell's option pages show them.</summary>
  public interface IOptionGroup
  {
    string Id { get; }
    IDictionary<string, object> Options { get; }
  }

  /// <summary>The shell's own options ("Shell"), with their defaults.</summary>
  public class ShellOptionGroup : IOptionGroup
  {
    readonly Dictionary<string, object> options = new Dictionary<string, object>();
    public string Id => "Shell";
    public IDictionary<string, object> Options => options;
    protected void AddOption(string name, object defaultValue) => options[name] = defaultValue;
  }

  /// <summary>The shell object: its product, host version and where its settings live.</summary>
  public abstract class ShellBase : IDisposable
  {
    public abstract IProductInfo ProductInfo { get; }
    public virtual Version IdeVersion => new Version(0, 0);
    public virtual string RegistryRoot => @"Software\EntityDeveloper";
    public string LocaleInfo => CultureInfo.CurrentUICulture.Name;
    public string ProductID { get; set; }
    public virtual void Dispose() { }
  }

  /// <summary>Where the shell shows an error: handlers decide how an exception is shown.</summary>
  [System.Runtime.InteropServices.Guid("27BCEDDF-D448-4EFD-9C3F-AFDD34CF1E89")]
  public interface IErrorReportService
  {
    void AddErrorHandler(IErrorHandler handler);
  }

  public class ErrorReportService : IErrorReportService
  {
    public List<IErrorHandler> Handlers { get; } = new List<IErrorHandler>();
    public void AddErrorHandler(IErrorHandler handler) => Handlers.Add(handler);
  }

  public partial class WindowService
  {
    public object ActiveWindow { get; set; }
  }

  public partial interface IToolWindow
  {
    Guid Id { get; }
    bool Visible { get; }
    bool AutoHides { get; }
    void ShowNoActivate();
    void Close();
  }
}

namespace Devart.Shell.Utils
{
  /// <summary>A document of the shell kept in a file.</summary>
  public class Document : IDocument
  {
    public Document(string moniker) { Moniker = moniker; }
    public string Moniker { get; }
    public virtual string Name => Path.GetFileNameWithoutExtension(Moniker);
    public string FileName => Moniker;
    public IDocumentWindow Window { get; set; }
    public Guid EditorFactoryId { get; set; }
    public bool Modified { get; private set; }
    public bool IsNew { get; set; }
    public void SetModified(bool modified) => Modified = modified;
  }

  public static class DocumentUtils
  {
    /// <summary>The name, or the name followed by the first number that no taken name has.</summary>
    public static string GenerateNewName(string name, IEnumerable<string> taken)
    {
      var set = new HashSet<string>(taken, StringComparer.OrdinalIgnoreCase);
      for (int i = 1; ; i++)
        if (!set.Contains(name + i.ToString(CultureInfo.InvariantCulture)))
          return name + i.ToString(CultureInfo.InvariantCulture);
    }
  }

  /// <summary>Asks the update server for the latest version of a product.</summary>
  public class HttpHandler
  {
    public string GetLatestVersion(string subdir, string buildType, string server, string proxy, bool registered, string locale, string version, string productId, string editions)
    {
      if (string.IsNullOrEmpty(server))
        throw new InvalidOperationException("No update server is set for this product.");
      var client = new System.Net.WebClient();
      if (!string.IsNullOrEmpty(proxy))
        client.Proxy = new System.Net.WebProxy(proxy);
      client.QueryString.Add("build", buildType);
      client.QueryString.Add("registered", registered ? "1" : "0");
      client.QueryString.Add("locale", locale);
      client.QueryString.Add("version", version);
      client.QueryString.Add("editions", editions);
      if (productId != null)
        client.QueryString.Add("id", productId);
      return client.DownloadString(server.TrimEnd('/') + "/" + subdir).Trim();
    }
  }
}

namespace Devart.Shell.Vs
{
  using Devart.Shell.Services;

  public class VsFeatures
  {
    public bool ProjectSupport { get; set; } = true;
  }

  /// <summary>What the package gives the shell at start: its product, Visual Studio's services, where settings go.</summary>
  public class VsInitParameters
  {
    public VsInitParameters(IProductInfo productInfo, OleServiceProvider serviceProvider)
    {
      ProductInfo = productInfo;
      var sp = new Microsoft.VisualStudio.Shell.ServiceProvider(serviceProvider);
      object version = null;
      var shell = sp.GetService(typeof(SVsShell)) as IVsShell;
      if (shell != null)
        shell.GetProperty((int)__VSSPROPID5.VSSPROPID_ReleaseVersion, out version);
      if (version == null)
        version = (sp.GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE)?.Version;
      string v = Convert.ToString(version, CultureInfo.InvariantCulture) ?? "";
      Version parsed;
      IdeVersion = Version.TryParse(v.Split(' ')[0], out parsed) ? parsed : new Version(17, 0);
      RegistryRoot = @"Software\EntityDeveloper";
      ConfigFolderName = OptionsService.DataFolder;
    }

    public IProductInfo ProductInfo { get; }
    public Version IdeVersion { get; }
    public string UserSettingsFolder { get; set; }
    public VsFeatures Features { get; } = new VsFeatures();
    public string RegistryRoot { get; set; }
    public string ConfigFolderName { get; set; }
  }

  /// <summary>The shell inside Visual Studio: Start makes it the current shell with its services.</summary>
  public class VsShell : ShellBase
  {
    readonly VsInitParameters parameters;

    public VsShell(VsInitParameters parameters) { this.parameters = parameters; }

    public override IProductInfo ProductInfo => parameters.ProductInfo;
    public override Version IdeVersion => parameters.IdeVersion;
    public override string RegistryRoot => parameters.RegistryRoot;

    /// <summary>The shell's own option group; other groups come from the products.</summary>
    public virtual IOptionGroup CreateOptionGroup(string id) => id == "Shell" ? new ShellOptionGroup() : null;
    public virtual void SetupUI() { }

    public void Start()
    {
      ServiceManager.Shell = this;
      ServiceManager.Options = new OptionsService(Path.Combine(parameters.ConfigFolderName, "Options.xml"));
      foreach (string id in new[] { "Shell", "GeneralOptions" })
      {
        IOptionGroup group = CreateOptionGroup(id);
        if (group == null)
          continue;
        foreach (var o in group.Options)
          if (ServiceManager.Options.GetValue(id, o.Key) == null)
            ServiceManager.Options.SetValue(id, o.Key, o.Value);
      }
      ServiceManager.Commands = new VsCommandService();
      ServiceManager.ErrorList = new ErrorListService();
      ServiceManager.AddService(typeof(IErrorReportService).GUID, new ErrorReportService());
      SetupUI();
    }

    public override void Dispose()
    {
      ServiceManager.IsUnloading = true;
      if (ServiceManager.Shell == this)
        ServiceManager.Shell = null;
    }
  }

  /// <summary>Runs the shell's commands for Visual Studio: each command has a group, an id, a name and a category.</summary>
  public interface IVsCommandService
  {
    void AddCommand(Guid group, uint id, string name, string category);
    int Exec(ref Guid group, uint id, uint options, IntPtr pvaIn, IntPtr pvaOut, object sender, object context);
    int QueryStatus(ref Guid group, uint count, Microsoft.VisualStudio.OLE.Interop.OLECMD[] commands, IntPtr text, object sender, object context);
  }

  public class ShellCommand
  {
    public ShellCommand(string name, string category) { Name = name; Category = category; }
    public string Name { get; }
    public string Category { get; }
  }

  /// <summary>
  /// The commands by group and id. A command of the view category shows the tool window of its name
  /// (ToolWindows); the designer's other commands act on its diagram windows, which are not rebuilt here,
  /// so they are disabled.
  /// </summary>
  public class VsCommandService : IVsCommandService
  {
    readonly Dictionary<Tuple<Guid, uint>, ShellCommand> commands = new Dictionary<Tuple<Guid, uint>, ShellCommand>();

    public void AddCommand(Guid group, uint id, string name, string category) => commands[Tuple.Create(group, id)] = new ShellCommand(name, category);

    public ShellCommand Find(Guid group, uint id) { ShellCommand c; return commands.TryGetValue(Tuple.Create(group, id), out c) ? c : null; }

    Action Handler(ShellCommand command)
    {
      ToolWindows window;
      if (command.Category == "EdViewCommands" && Enum.TryParse(command.Name, out window))
        return () => global::EntityDeveloper.EntityDeveloperModule.ActivateToolWindow(window);
      return null;
    }

    public int Exec(ref Guid group, uint id, uint options, IntPtr pvaIn, IntPtr pvaOut, object sender, object context)
    {
      ShellCommand command = Find(group, id);
      Action handler = command == null ? null : Handler(command);
      if (handler == null)
        return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
      handler();
      return VSConstants.S_OK;
    }

    public int QueryStatus(ref Guid group, uint count, Microsoft.VisualStudio.OLE.Interop.OLECMD[] commands, IntPtr text, object sender, object context)
    {
      ShellCommand command = Find(group, commands[0].cmdID);
      if (command == null)
        return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
      commands[0].cmdf = (uint)Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED
        | (Handler(command) != null ? (uint)Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED : 0);
      return VSConstants.S_OK;
    }
  }

  /// <summary>A document window inside Visual Studio: its editor is the document's view and data.</summary>
  public interface IVsDocumentWindow : IDocumentWindow
  {
    object Editor { get; }
  }

  public interface IVsWindowService
  {
    void RegisterEditorController(Guid documentFactory, IEditorController controller);
    IDocumentWindow CreateDocumentWindow(IDocument doc, IVsHierarchy hierarchy, uint itemId, bool primary);
  }

  /// <summary>A tool window of the shell hosted in a Visual Studio tool window frame.</summary>
  public class VsToolWindowPane : Microsoft.VisualStudio.Shell.ToolWindowPane, IToolWindow
  {
    /// <summary>The frame Visual Studio made for the pane.</summary>
    public new IVsWindowFrame Frame => (IVsWindowFrame)base.Frame;
    public Guid Id => GetType().GUID;
    public bool Visible => Frame != null && Frame.IsVisible() == VSConstants.S_OK;
    public bool AutoHides
    {
      get
      {
        object mode = null;
        Frame?.GetProperty((int)__VSFPROPID.VSFPROPID_FrameMode, out mode);
        return mode is int m && m == (int)VSFRAMEMODE.VSFM_Float;
      }
    }
    public void Activate() => Frame?.Show();
    public void ShowNoActivate() => Frame?.ShowNoActivate();
    public void Close() => Frame?.Hide();

    /// <summary>Registers the pane with the shell's window service once Visual Studio made its frame.</summary>
    public override void OnToolWindowCreated()
    {
      base.OnToolWindowCreated();
      ServiceManager.Windows.RegisterToolWindow(Id, this);
    }
  }

  /// <summary>An editor factory of the shell; it is sited by Visual Studio and maps every logical view to the primary one.</summary>
  public abstract class VsBaseEditorFactory
  {
    protected Microsoft.VisualStudio.Shell.ServiceProvider ServiceProvider { get; private set; }

    public int SetSite(OleServiceProvider psp)
    {
      ServiceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(psp);
      return VSConstants.S_OK;
    }

    public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
    {
      pbstrPhysicalView = null;
      return rguidLogicalView == VSConstants.LOGVIEWID_Primary || rguidLogicalView == VSConstants.LOGVIEWID_Designer
        ? VSConstants.S_OK : VSConstants.E_NOTIMPL;
    }

    /// <summary>The document factory of a file: the ORM whose model extension it has, else the default one.</summary>
    protected Guid GetEditorFactoryId(string fileName)
    {
      string ext = Path.GetExtension(fileName);
      return DocumentFactoryIds.TryGetValue(ext ?? "", out Guid id) ? id : Guid.Empty;
    }

    public static Dictionary<string, Guid> DocumentFactoryIds { get; } = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
  }

  /// <summary>Maps the hierarchy items of Visual Studio to the shell's project tree nodes.</summary>
  public static class VsProjUtil
  {
    public class Node
    {
      public IVsHierarchy ParentHierarchy { get; set; }
      public uint ItemId { get; set; }
    }

    public static Node HierItemId2Node(IVsHierarchy hierarchy, uint itemId) =>
      hierarchy == null ? null : new Node { ParentHierarchy = hierarchy, ItemId = itemId };
  }
}

namespace Devart.Shell
{
  public partial class WindowService : Vs.IVsWindowService
  {
    readonly Dictionary<Guid, Vs.IEditorController> controllers = new Dictionary<Guid, Vs.IEditorController>();

    public void RegisterEditorController(Guid documentFactory, Vs.IEditorController controller) => controllers[documentFactory] = controller;

    /// <summary>The document's window in Visual Studio; a document that has none gets one whose editor is the document.</summary>
    public IDocumentWindow CreateDocumentWindow(IDocument doc, IVsHierarchy hierarchy, uint itemId, bool primary)
    {
      if (!ServiceManager.Documents.Contains(doc))
        ServiceManager.Documents.Open(doc);
      var window = doc.Window ?? new DocumentWindow(doc);
      if (doc is Utils.Document d)
        d.Window = window;
      ActiveWindow = window;
      return window;
    }

    class DocumentWindow : Vs.IVsDocumentWindow
    {
      public DocumentWindow(IDocument doc) { Document = doc; }
      public object Document { get; }
      public object Editor => Document;
      public void Activate() => ServiceManager.Windows.ActiveWindow = this;
    }
  }

  public partial interface IDocumentWindow
  {
    void Activate();
  }
}
