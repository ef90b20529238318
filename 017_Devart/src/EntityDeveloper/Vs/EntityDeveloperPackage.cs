/*
 * Hosts a model designer as an asynchronously loaded Visual Studio package. Construction installs
 * assembly resolvers. InitializeAsync then switches to the UI thread, starts the designer shell,
 * registers services, command names, editor factories and a priority command target, and skips the
 * last group when the IDE was started with the setup switch. After that, menu commands reach the
 * package's IOleCommandTarget methods, which handle two ids directly and pass the rest to the
 * scaffolding service and then to the shell's command service. Dispose releases whatever
 * initialization managed to create. Many members read the static ServiceManager registry that the
 * shell fills, so they depend on InitializeAsync having run first.
 */
namespace Devart.EntityDeveloper.Vs
{
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Reflection;
using System.Threading;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Devart.Shell;
using Devart.Shell.Vs;
using EnvDTE;

using PackageAutoLoadFlags = Microsoft.VisualStudio.Shell.PackageAutoLoadFlags;
using IVsCmdTarget = Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget;
using Task = System.Threading.Tasks.Task;

using Devart.Common;
using global::EntityDeveloper;
using global::EntityDeveloper.NetShell;
using global::EntityDeveloper.SourceControl;

using OleCommand = Microsoft.VisualStudio.OLE.Interop.OLECMD;

// Registers the tool windows, two editor logical views, the option pages under the Environment,
// Diagram and Servers Options categories, and the menu resource. It also asks for background
// auto-load both when no solution is open and when one exists, so the package loads without a user
// action. Only the model explorer window is transient, and its visibility is tied to a UI context
// GUID.
[Guid("F768FF79-B6CD-4d64-9D7D-0A44615D6DB3")]
[ComVisible(true)]
[ProvideToolWindowVisibility(typeof(ModelExplorerToolWindow), "2A12025C-5BC0-4136-86BB-572417BE9233")]
[ProvideToolWindow(typeof(DatabaseExplorerToolWindow))]
[ProvideToolWindow(typeof(ModelExplorerToolWindow), Transient = true)]
[ProvideToolWindow(typeof(DiagramOverviewToolWindow))]
[ProvideToolWindow(typeof(FindInModelToolWindow))]
[ProvideToolWindow(typeof(FindResultsToolWindow))]
[ProvideEditorLogicalView(typeof(EditorFactory), "{67C5C46C-989C-4a46-AA33-0797337BCAAC}")]
[ProvideEditorLogicalView(typeof(ViewEditorFactory), "{014EA6D8-2AE8-4a59-9B41-D25AFC1057D8}")]
[ProvideOptionPage(typeof(VsGeneralOptionsPage), "Environment", "General", 142, 150, false)]
[ProvideOptionPage(typeof(VsNhibernateOptionsPage), "Environment", "NHibernate", 142, 155, false)]
[ProvideOptionPage(typeof(VsDiagramGeneralOptionsPage), "Diagram", "General", 142, 150, false)]
[ProvideOptionPage(typeof(VsDiagramNotationOptionsPage), "Diagram", "Notation", 142, 151, false)]
[ProvideOptionPage(typeof(VsDiagramPageOptionsPage), "Diagram", "Page", 142, 152, false)]
[ProvideOptionPage(typeof(VsDiagramPrintOptionsPage), "Diagram", "Print", 142, 153, false)]
[ProvideOptionPage(typeof(VsDB2OptionsPage), "Servers Options", "DB2", 142, 157, false)]
[ProvideOptionPage(typeof(VsFirebirdOptionsPage), "Servers Options", "Firebird", 142, 156, false)]
[ProvideOptionPage(typeof(VsOracleOptionsPage), "Servers Options", "Oracle", 142, 144, false)]
[ProvideOptionPage(typeof(VsSqlServerOptionsPage), "Servers Options", "SQL Server", 142, 145, false)]
[ProvideOptionPage(typeof(VsMySqlOptionsPage), "Servers Options", "MySQL", 142, 146, false)]
[ProvideOptionPage(typeof(VsPgSqlOptionsPage), "Servers Options", "PostgreSQL", 142, 147, false)]
[ProvideOptionPage(typeof(VsSQLiteOptionsPage), "Servers Options", "SQLite", 142, 148, false)]
[ProvideOptionPage(typeof(VsSalesforceOptionsPage), "Servers Options", "Salesforce", 142, 154, false)]
[ProvideOptionPage(typeof(VsZohoOptionsPage), "Servers Options", "Zoho", 142, 158, false)]
[ProvideOptionPage(typeof(VsSugarOptionsPage), "Servers Options", "Sugar", 142, 159, false)]
[ProvideOptionPage(typeof(VsDynamicsOptionsPage), "Servers Options", "Dynamics", 142, 160, false)]
[ProvideOptionPage(typeof(VsMailChimpOptionsPage), "Servers Options", "MailChimp", 142, 161, false)]
[ProvideOptionPage(typeof(VsMagentoOptionsPage), "Servers Options", "Magento", 142, 162, false)]
[ProvideOptionPage(typeof(VsExactTargetOptionsPage), "Servers Options", "ExactTarget", 142, 163, false)]
[ProvideOptionPage(typeof(VsFreshBooksOptionsPage), "Servers Options", "FreshBooks", 142, 164, false)]
[ProvideOptionPage(typeof(VsQuickBooksOptionsPage), "Servers Options", "QuickBooks", 142, 165, false)]
[ProvideOptionPage(typeof(VsBigcommerceOptionsPage), "Servers Options", "Bigcommerce", 142, 166, false)]
[ProvideOptionPage(typeof(VsBigQueryOptionsPage), "Servers Options", "BigQuery", 142, 167, false)]
[ProvideAutoLoad(UIContextGuids80.NoSolution, PackageAutoLoadFlags.BackgroundLoad)]
[ProvideAutoLoad(UIContextGuids80.SolutionExists, PackageAutoLoadFlags.BackgroundLoad)]
[PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
[ProvideMenuResource(1000, 1)]
public sealed class EntityDeveloperPackage : AsyncPackage, IVsInstalledProduct, IVsCmdTarget
{
  // Exec handles this id itself by opening the diagram general options page; QueryStatus has no
  // branch for it, so its status comes from the scaffolding or command service.
  private const uint cmdidOptions = 0x2005;
  // Both Exec and QueryStatus handle this id before any delegation: Exec runs the custom tools of
  // every model item, and QueryStatus shows the command only while such items exist.
  private const uint cmdidGenerateAll = 0x2009;

  #region InstalledProduct Members
  
  // Returns a fixed splash bitmap resource id and always succeeds.
  public int IdBmpSplash(out uint pIdBmp)
  {
    pIdBmp = 300;
    return VSConstants.S_OK;
  }

  // _isVs2012 is set only in F_InitializeVsShell, so a call made before initialization gets the
  // 400 icon id even on a newer IDE.
  public int IdIcoLogoForAboutbox(out uint pIdIco)
  {
    if (_isVs2012)
      pIdIco = 1400;
    else
      pIdIco = 400;
    return VSConstants.S_OK;
  }

  // Resolves the display name through GetResourceString, which blocks on the resource manager
  // service and throws if the service or the string cannot be loaded.
  public int OfficialName(out string pbstrName)
  {
    pbstrName = GetResourceString("@100");
    return VSConstants.S_OK;
  }

  // Returns a fixed multi-line text with CRLF line breaks, shown as product details.
  public int ProductDetails(out string pbstrProductDetails)
  {
    pbstrProductDetails = "Devart Entity Developer\r\nCopyright © 2008-2022 Devart. All rights reserved.\r\nWeb: www.modeltools.example/entitydeveloper \r\nSupport: support@modeltools.example";
    return VSConstants.S_OK;
  }

  // Returns a hard-coded version string that is not read from the assembly.
  public int ProductID(out string pbstrPID)
  {
    pbstrPID = "7.0.0.0";
    return VSConstants.S_OK;
  }

  #endregion
  #region Internal Properties

  // Holds the managed wrapper created in InitializeAsync; it stays null until that step has run.
  internal static System.IServiceProvider DefaultServiceProvider
  {
    get
    {
      return _mDefaultServiceProvider;
    }
  }
  // Always true, so F_InitVsShell always creates and registers the theme service.
  internal static bool UseThemes
  {
    get
    {
      return true;
    }
  }
  #endregion

  // Created and started in F_InitializeVsShell; it supplies the ProductInfo used for the update
  // check and is disposed in Dispose.
  private VsShell _mVsShell;

  // Static, so every caller of DefaultServiceProvider shares the provider of the last package
  // instance that initialized.
  private static System.IServiceProvider _mDefaultServiceProvider;

  // Created only when the IDE is not in setup mode; otherwise it stays null, which Dispose allows
  // for.
  private VsPriorityCommandTarget _priorityCommandTarget;

  // workaround to re-create tool windows in designing state
  private ToolWindowsVisibilityHelper _mToolWindowsVisibilityHelper;

  // Registered as the theme service in F_InitVsShell and disposed with the package.
  private VsThemeService _vsThemeService;

  // Consulted first for commands that neither Exec nor QueryStatus handles itself; it is null
  // until F_InitVsShell runs, hence the null checks there.
  private VsScaffoldingService _scaffoldingService;

  // True for IDE major version 11 and above; chooses the About box icon id.
  private bool _isVs2012;

  /// <summary>
	/// Default constructor of the package.
	/// Inside this method you can place any initialization code that does not require 
	/// any Visual Studio service because at this point the package object is created but 
	/// not sited yet inside Visual Studio environment.
	/// </summary>
	public EntityDeveloperPackage()
  {
    // Both resolvers are installed here, before InitializeAsync, so assembly loads triggered
    // during initialization can already be resolved; Dispose removes them again.
    global::EntityDeveloper.AssemblyResolver.Subcribe(GetType().Assembly, false);
    ReferencedAssemblyResolver.Initialize();
  }

	#region Package Members

	/// <summary>
  /// Initialization of the package; this method is called right after the package is sited, so this is the place
  /// where you can put all the initialization code that rely on services provided by VisualStudio.
  /// </summary>
  [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
  protected override async System.Threading.Tasks.Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
  {
    // Lets the base class finish its own asynchronous setup before the package's services are
    // requested.
    await base.InitializeAsync(cancellationToken, progress);

    // When initialized asynchronously, the current thread may be a background thread at this point.
    // Do any initialization that requires the UI thread after switching to the UI thread.
    await this.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);

    // Any exception thrown below ends the remaining steps without reaching the caller, so later
    // steps can find earlier state missing. The null checks in Dispose and in the command methods
    // cover that case.
    try
    {
      // Installs the request handler before the shell starts, so requests raised during shell
      // startup have a handler.
      RequestManager.Initialize(new VsRequestHandler(this));

      var serviceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)await GetServiceAsync(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider));

      // Wraps the raw OLE provider in the managed ServiceProvider so that code which only has
      // DefaultServiceProvider can request services by type.
      _mDefaultServiceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(serviceProvider);
      // Sets the startup information before the shell is created, because F_InitializeVsShell
      // starts the shell right after.
      EnsureStartupInfo();
      // Must run before F_InitVsShell, because that method reads ServiceManager.Shell and the
      // services that starting the shell registers.
      await F_InitializeVsShell();

      // Puts back the culture that ServiceManager recorded as original on the current thread after
      // the shell has started.
      System.Threading.Thread.CurrentThread.CurrentCulture = ServiceManager.OriginalCulture;
      // A zero handle means the shell found no owner window, so the IDE's dialog owner handle is
      // used instead and dialogs get a parent.
      if (ServiceManager.MainWindow.Handle == IntPtr.Zero)
      {
        var serviceInstance = await this.GetServiceAsync(typeof(SVsUIShell)) as IVsUIShell;
        if (serviceInstance != null)
        {
          IntPtr hwnd;
          serviceInstance.GetDialogOwnerHwnd(out hwnd);
          ServiceManager.MainWindow = new Win32Window(hwnd);
        }
      }

      // Registers the services and editor controllers that the editor factories and command
      // handling below rely on.
      await F_InitVsShell();
      F_InitCommands();
      // When the IDE runs with the setup switch, only the shell and commands are initialized; no
      // project, editor factories or command target are created.
      bool isSetup = await F_IsSetup();
      if (!isSetup)
      {
        global::EntityDeveloper.Project.EdModelProject.CurrentProject.Initialize();
        VsModelProjectManager.Current.Initialize();
        RegisterEditorFactory(EditorFactory.Current);
        RegisterEditorFactory(ViewEditorFactory.Current);
        // Reading Instance forces the environment singleton to be created now; the value itself is
        // discarded.
        _ = global::EntityDeveloper.EdEnvironment.Instance;
        // The visibility helper is created only for IDE major version 9; for all other versions
        // the field stays null.
        if (ServiceManager.Shell.IdeVersion.Major == 9)
          _mToolWindowsVisibilityHelper = new ToolWindowsVisibilityHelper(this);
        _priorityCommandTarget = new VsPriorityCommandTarget(this);
      }
    }
    catch
    {
    }
  }

  // Passes false to SetStartupInfo; the effect of that flag is defined in StartupInfo itself.
  private static void EnsureStartupInfo()
  {
    StartupInfo.SetStartupInfo(false);
  }

  // Maps each numeric id of the package's command set, plus a few standard command ids, to a name
  // and category in the shell's command service. Exec and QueryStatus later hand these ids to that
  // service for dispatch. It casts ServiceManager.Commands, so it must run after the shell has
  // started.
  private void F_InitCommands()
  {
    var commandService = (IVsCommandService)ServiceManager.Commands;
    commandService.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 227, "PageSetup", "Standard");

    Guid edCmdSet = Guids.guidEd_VsCmdSet;

    commandService.AddCommand(edCmdSet, 0x2000, "DatabaseExplorer", "EdViewCommands");
    commandService.AddCommand(edCmdSet, 0x2001, "ModelExplorer", "EdViewCommands");
    commandService.AddCommand(edCmdSet, 0x2002, "DiagramOverview", "EdViewCommands");
    commandService.AddCommand(edCmdSet, 0x2003, "Find", "EdEditCommands");
    commandService.AddCommand(edCmdSet, 0x2004, "FindResults", "EdViewCommands");

    commandService.AddCommand(edCmdSet, 0x2103, "AddClass", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2104, "AddAssociation", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x215E, "AddComplexTypeAssociation", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2105, "AddInheritance", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2107, "AddComplexType", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2108, "AddEnumType", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2109, "AddNote", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x210A, "AddStamp", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x210B, "AddDiagram", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x210C, "AddTemplate", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2164, "AddBlankTemplate", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2165, "AddTemplateFromFile", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x210C, "AddTemplate", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2106, "AddMethod", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2100, "UpdateFromDatabase", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2101, "UpdateToDatabase", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2102, "GenerateDatabaseScript", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2110, "RegenerateStorage", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x210D, "Validate", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x210E, "ModelSettings", "EdModelCommands");

    commandService.AddCommand(edCmdSet, 0x2401, "EditConnection", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2402, "ShowAllObjects", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2403, "RefreshObjects", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2404, "GroupByObjects", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2405, "GroupBySchemas", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2406, "AddToModel", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2408, "AddToModelWithRelatedTables", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2407, "AddToStorageModel", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x210F, "RetrieveData", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x05FF, "DbExplorerViewSubMenu", "EdModelCommands");

    commandService.AddCommand(edCmdSet, 0x2140, "AddProperty", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2141, "AddRelation", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2142, "AddEnumMember", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2143, "Rename", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2144, "EditAttributes", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2145, "AddOnDiagram", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2163, "AddOnDiagramWithRelated", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2146, "FindOnDiagrams", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2147, "MappingDetails", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2148, "ConfigureBehaviour", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2149, "MigrateProperties", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2162, "TransformClasses", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x214A, "SelectAssociation", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x214B, "SelectRelationClass", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x214C, "OpenDiagram", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x214D, "SetAsDefaultDiagram", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x215C, "ShowEditor", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2160, "SelectStorage", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2161, "CreateStorage", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x214E, "OpenTemplate", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2150, "EnableTemplate", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x214F, "DisableTemplate", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2151, "CopyTemplateToModelFolder", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2152, "MakeTemplateShared", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2153, "StoreAddTable", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2154, "StoreAddProcedure", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2155, "StoreAddConstraint", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2156, "StoreAddDefiningQuery", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2157, "StoreAddCommandText", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2158, "StoreAddColumn", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2159, "StoreAddParameter", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x215A, "StoreCreateClass", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x215B, "StoreCreateMethod", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x215D, "ResultMappingDetails", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x0601, "ModelAddSubMenu", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x215F, "AddDiagram2", "EdModelCommands");

    // The standard clipboard and delete commands are registered as well, so the shell's command
    // service can handle them for the designer.
    Guid std97CmdSet = typeof(VSConstants.VSStd97CmdID).GUID;
    commandService.AddCommand(std97CmdSet, 16, "Cut", "Standard");
    commandService.AddCommand(std97CmdSet, 15, "Copy", "Standard");
    commandService.AddCommand(std97CmdSet, 26, "Paste", "Standard");
    commandService.AddCommand(std97CmdSet, 17, "Delete", "Standard");

    commandService.AddCommand(edCmdSet, 0x2204, "LayoutDiagram", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2206, "ZoomDiagram", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2200, "ZoomToFitDiagram", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2201, "ActualZoomDiagram", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2202, "ZoomInDiagram", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2203, "ZoomOutDiagram", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2205, "ShowPrintMarkupDiagram", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x061F, "DiagramSubMenu", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x0620, "ShapeSubMenu", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x0628, "ZoomSubMenu", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2207, "ExportAsImage", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2208, "CollapseAll", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2209, "ExpandAll", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x220A, "DiagramOptions", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x220B, "Collapse", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x220C, "Expand", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x220D, "BringToFront", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x220E, "SendToBack", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x220F, "AlignToGrid", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2210, "ChooseColor", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2211, "BestFit", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2212, "SetHyperlink", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2213, "AutoRoute", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2214, "Zoom400", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2215, "Zoom300", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2216, "Zoom200", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2217, "Zoom150", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2218, "Zoom125", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2219, "Zoom100", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x221A, "Zoom75", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x221B, "Zoom66", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x221C, "Zoom50", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x221D, "Zoom33", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x221E, "Zoom25", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x221F, "Zoom10", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2220, "DeleteFromDiagram", "EdDiagramCommands");
    commandService.AddCommand(edCmdSet, 0x2221, "IncludeRelatedToDiagram", "EdDiagramCommands");

    commandService.AddCommand(edCmdSet, 0x2301, "NewQuery", "EdFileCommands");
    commandService.AddCommand(edCmdSet, 0x2302, "OpenQuery", "EdFileCommands");
    commandService.AddCommand(edCmdSet, 0x2300, "RunQuery", "EdQueryCommands");
    commandService.AddCommand(edCmdSet, 0x2304, "ChangeQueryType", "EdQueryCommands");
    commandService.AddCommand(edCmdSet, 0x2303, "ChangeQuerySource", "EdQueryCommands");

    commandService.AddCommand(edCmdSet, 0x2007, "About", "EdHelpCommands");
    commandService.AddCommand(edCmdSet, 0x2006, "HxHelp", "EdHelpCommands");

    commandService.AddCommand(edCmdSet, 0x2501, "GotoResult", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2502, "GotoPrevResult", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2503, "GotoNextResult", "EdModelCommands");
    commandService.AddCommand(edCmdSet, 0x2504, "ClearResults", "EdModelCommands");
  }

  // Registers the error handler and the template, query, solution-structure, editor, theme and DPI
  // services in ServiceManager, then binds each document factory to a controller that does
  // nothing. Other code then finds these services by interface GUID. OnResolveAssembly, for
  // example, only works once the solution structure provider exists.
  private async Task F_InitVsShell()
  {
    var errorService = ServiceManager.GetService<IErrorReportService>();
    errorService.AddErrorHandler(VsOperationAbortedErrorHandler.Instance);

    var templateService = new VsTemplateDocumentFactoryService(this);
    ServiceManager.AddService(typeof(ITemplateDocumentFactoryService).GUID, templateService);

    var dte = (DTE)await GetServiceAsync(typeof(DTE));
    // The solution structure provider receives DTE and the package's JoinableTaskFactory, so it
    // can reach the solution model and move work onto the UI thread.
    ServiceManager.AddService(typeof(ISolutionStructureProvider).GUID, new SolutionStructureProvider(dte, this.JoinableTaskFactory));

    var queryService = new VsQueryDocumentFactoryService(this);
    ServiceManager.AddService(typeof(IQueryDocumentFactoryService).GUID, queryService);
    ServiceManager.AddService(typeof(IModelEditorFactoryService).GUID, EditorFactory.Current);

    _scaffoldingService = new VsScaffoldingService();

    Version ideVersion = ServiceManager.Shell.IdeVersion;
    if (UseThemes)
      _vsThemeService = new VsThemeService(this, ideVersion.Major);
    ServiceManager.AddService(typeof(global::EntityDeveloper.NetShell.IVsThemeService).GUID, _vsThemeService);

    var windowService = (IVsWindowService)ServiceManager.Windows;
    windowService.RegisterEditorController(typeof(EntityDocumentFactory).GUID, EmptyEditorController.Instance);
    windowService.RegisterEditorController(typeof(LinqDocumentFactory).GUID, EmptyEditorController.Instance);
    windowService.RegisterEditorController(typeof(HibernateDocumentFactory).GUID, EmptyEditorController.Instance);
    windowService.RegisterEditorController(typeof(DataAccessDocumentFactory).GUID, EmptyEditorController.Instance);
    windowService.RegisterEditorController(typeof(ViewEditorFactory).GUID, EmptyEditorController.Instance);

    // The DPI awareness service is added globally only for IDE major version 16 and above.
    if (ideVersion.Major >= 16)
      global::EntityDeveloper.Services.AddGlobalService(typeof(IDpiAwarenessService), new DpiAwarenessService());
  }

  // Builds the init parameters from the product info and the IDE's service provider, derives
  // version-specific registry and config locations, then starts the shell and replaces its text
  // editor service. Because the config folder name depends on the IDE version, settings are kept
  // apart per IDE.
  private async Task F_InitializeVsShell()
  {
    var serviceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)await GetServiceAsync(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider));
    var initParameters = new VsInitParameters(EdProductInfo.Instance, serviceProvider);
    initParameters.UserSettingsFolder = "EntityDeveloper";
    initParameters.Features.ProjectSupport = false;
    // Example: major 10 gives "Visual Studio 2010", while major 16 matches no branch and stays
    // "Visual Studio".
    string namePostfix = "Visual Studio";
    if (initParameters.IdeVersion.Major == 9)
      namePostfix += " 2008";
    else if (initParameters.IdeVersion.Major == 10)
      namePostfix += " 2010";
    else if (initParameters.IdeVersion.Major == 11)
      namePostfix += " 2012";

    // Computed here and read later by IdIcoLogoForAboutbox.
    _isVs2012 = initParameters.IdeVersion.Major >= 11;

    // Appends a subkey to the default registry root, so the designer's keys sit below it.
    initParameters.RegistryRoot += "\\Visual Studio\\";
    // The trailing backslash keeps the combined value marked as a folder; for major 10 the result
    // ends in "Visual Studio 2010\".
    initParameters.ConfigFolderName = Path.Combine(initParameters.ConfigFolderName, namePostfix + "\\");

    // The subclass swaps in its own Shell option group and adds designer UI setup, so it must be
    // the type created here and not a plain VsShell.
    _mVsShell = new VsShellWithChmHelp(initParameters);
    _mVsShell.Start();
    var textEditors = ServiceManager.TextEditors;

    // Clearing textEditors cache 
    ServiceManager.UnloadService(typeof(ITextEditorService).GUID);
    // The replacement text editor service comes from a factory method and is registered under the
    // same GUID that was just unloaded.
    ITextEditorService textEditorService = VelneNoTextEditorService.CreateInstance();
    ServiceManager.AddService(typeof(ITextEditorService).GUID, textEditorService);


    // The option value is cast straight to bool, so the option must exist and hold a boolean by
    // the time the shell has started.
    if ((bool)ServiceManager.Options.GetValue("GeneralOptions", "CheckUpdatesOnStartup"))
      EdUpdateHelper.CheckUpdatesStartup(this._mVsShell.ProductInfo);
  }

  // Asks the IDE command line for the setup switch; GetOption sets a nonzero flag when the switch
  // is present.
  private async System.Threading.Tasks.Task<bool> F_IsSetup()
  {
    var cmdline = (IVsAppCommandLine) await GetServiceAsync(typeof(SVsAppCommandLine));
    int setup;
    string name;
    cmdline.GetOption("setup", out setup, out name);
    bool isSetup = (setup != 0);
    return isSetup;
  }

  // Base disposal runs first, then the resolvers are removed. Each member that InitializeAsync may
  // not have created is checked for null, because setup mode or an early exception leaves some of
  // them unset.
  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);
    global::EntityDeveloper.AssemblyResolver.Unsubscribe();
    ReferencedAssemblyResolver.Uninitialize();
    if (_priorityCommandTarget != null)
      _priorityCommandTarget.Dispose();
    if (_mVsShell != null)
      _mVsShell.Dispose();

    if (_mToolWindowsVisibilityHelper != null)
      _mToolWindowsVisibilityHelper.Dispose();

    if (_vsThemeService != null)
      _vsThemeService.Dispose();
	}

  // Loads a string from the package's own resources, identified by the package GUID. It blocks on
  // the asynchronous service lookup. A missing resource manager throws InvalidOperationException
  // with a localized message, and a failing HRESULT is turned into an exception.
  public string GetResourceString(string resourceName)
  {
    IVsResourceManager resourceManager = (IVsResourceManager)GetServiceAsync(typeof(SVsResourceManager)).Result;
    if(resourceManager == null)
    {
      throw new InvalidOperationException(CommonResourceManager.Instance.GetString("GetResourceManagerFailed"));
    }
    string result;
    Guid packageGuid = GetType().GUID;
    ErrorHandler.ThrowOnFailure(resourceManager.LoadResourceString(ref packageGuid, -1, resourceName, out result));
    return result;
  }

  // Handles the package's command set in a fixed order: the two ids held as constants, then the
  // scaffolding service, then the shell command service. The first handler that claims a command
  // ends the search. Commands from other groups are reported as not supported, so the IDE passes
  // them on.
  int IVsCmdTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
  {
    if (pguidCmdGroup == Guids.guidEd_VsCmdSet)
    {
      if (nCmdID == cmdidGenerateAll)
      {
        F_RunCustomTools();
        return VSConstants.S_OK;
      }
      if (nCmdID == cmdidOptions)
      {
        ShowOptionPage(typeof(VsDiagramGeneralOptionsPage));
        return VSConstants.S_OK;
      }
      // The scaffolding service claims a command only by returning S_OK; any other result lets the
      // command service try.
      if (_scaffoldingService != null && _scaffoldingService.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut) == VSConstants.S_OK)
        return VSConstants.S_OK;
      if (ServiceManager.Commands != null)
        return ((IVsCommandService)ServiceManager.Commands).Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut, null, null);
    }

    return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
  }

  // Looks only at the first entry of prgCmds, even when cCmds is greater than one.
  int IVsCmdTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OleCommand[] prgCmds, IntPtr pCmdText)
  {
    if (pguidCmdGroup == Guids.guidEd_VsCmdSet)
    {
      if (prgCmds[0].cmdID == cmdidGenerateAll)
      {
        // SUPPORTED is always set. ENABLED is added when some project holds model items, and
        // INVISIBLE otherwise, so the command hides in solutions without models.
        prgCmds[0].cmdf = (uint)Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED;
        if (F_HasModelProjects())
          prgCmds[0].cmdf |= (uint)Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
        else
          prgCmds[0].cmdf |= (uint)Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_INVISIBLE;
        return VSConstants.S_OK;
      }
      if (_scaffoldingService != null && _scaffoldingService.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText) == VSConstants.S_OK)
        return VSConstants.S_OK;
      if (ServiceManager.Commands != null)
        return ((IVsCommandService)ServiceManager.Commands).QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText, null, null);
    }

    // Unlike Exec, a command group other than the package's own is reported as unknown.
    return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
  }

  // Walks every project of the open solution and reruns the custom tool of each model item. A
  // failure on one item is shown in an error dialog, and the loop then moves on to the next item.
  private void F_RunCustomTools()
  {
    Solution solution = ((DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DTE))).Solution;
    if (solution == null)
      return;

    foreach (EnvDTE.Project project in SolutionExtensions.GetProjects(solution))
    {
      foreach (ProjectItem item in ProjectExtensions.GetModelProjectItems(project))
      {
        try
        {
          ProjectItemExtensions.RunCustomTool(item);
        }
        catch (Exception ex)
        {
          ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, ex);
        }
      }
    }
  }

  // True as soon as one project has at least one model item; false when no solution is open.
  private bool F_HasModelProjects()
  {
    Solution solution = ((DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DTE))).Solution;
    if (solution != null && SolutionExtensions.GetProjects(solution).Exists(project => ProjectExtensions.GetModelProjectItems(project).Count > 0))
      return true;
    return false;
  }

  #endregion

  #region VsShellWithChmHelp

  // Shell option group whose constructor sets a DefaultHelpType default.
  private class ShellWithChmHelpOptionGroup : ShellOptionGroup
  {
    public ShellWithChmHelpOptionGroup()
    {
      AddOption("DefaultHelpType", 2);
    }
  }

  // Shell subclass that returns ShellWithChmHelpOptionGroup for the "Shell" group id and leaves
  // every other id to the base class.
  private class VsShellWithChmHelp : VsShell
  {
    public VsShellWithChmHelp(VsInitParameters parameters)
      : base(parameters)
    {
    }

    public override IOptionGroup CreateOptionGroup(string id)
    {
      if (id == "Shell")
        return new ShellWithChmHelpOptionGroup();
      return base.CreateOptionGroup(id);
    }

    /// <summary>
    /// Base UI setup runs first, then the designer's own UI setup is added on top of it.
    /// </summary>
    public override void SetupUI()
    {
      base.SetupUI();
      EntityDeveloperUI.Setup();
    }
  }

  #endregion

  #region VsPriorityCommandTarget

  // Registered with the IDE ahead of normal command routing, so it sees the standard File Close
  // command before other targets. Everything else is passed on by returning not supported or
  // unknown group.
  private sealed class VsPriorityCommandTarget : IVsCmdTarget, IDisposable
  {
    /// <summary>
    /// The standard command id that this target intercepts.
    /// </summary>
    private const uint cmdidFileClose = 223;

    /// <summary>
    /// Holds the cookie that RegisterPriorityCommandTarget returns; Dispose needs it to unregister.
    /// </summary>
    private uint _priority;
    private IVsRegisterPriorityCommandTarget _priorityCmdTargetReg;

    /// <summary>
    /// The field's initial zero is passed as the first argument, and the cookie returned by the
    /// call overwrites the same field.
    /// </summary>
    internal VsPriorityCommandTarget(System.IServiceProvider serviceProvider)
    {
      _priorityCmdTargetReg = (IVsRegisterPriorityCommandTarget)serviceProvider.GetService(typeof(IVsRegisterPriorityCommandTarget));
      _priorityCmdTargetReg.RegisterPriorityCommandTarget(_priority, this, out _priority);
    }

    /// <summary>
    /// Intercepts File Close only when the current model project has an IDE hierarchy and the
    /// active document is a model document that is modified or new. That document is then closed
    /// without saving and 0 is returned. In every other case not supported is returned, so the
    /// normal close command runs.
    /// </summary>
    int IVsCmdTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      if(pguidCmdGroup == typeof(VSConstants.VSStd97CmdID).GUID)
      {
        if(nCmdID == cmdidFileClose)
        {
          if (global::EntityDeveloper.Project.EdModelProject.CurrentProject.GetVsHierarchy() != null)
          {
            EdDocument document = ServiceManager.Documents.ActiveDocument as EdDocument;
            if (document != null && (document.Modified || document.IsNew))
            {
              ServiceManager.Documents.CloseDocument(document, SaveOptions.Never);
              return 0;
            }
          }
        }
      }

      return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
    }

    /// <summary>
    /// Returns 0 for File Close without changing the command flags and reports any other standard
    /// command as an unknown group.
    /// </summary>
    int IVsCmdTarget.QueryStatus(ref Guid pguidCmdGroup, uint nCmdID, OleCommand[] prgCmds, IntPtr pCmdText)
    {
      if(pguidCmdGroup == typeof(VSConstants.VSStd97CmdID).GUID)
      {
        if(prgCmds[0].cmdID == cmdidFileClose)
        {
          return 0;
        }
      }

      return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
    }

    /// <summary>
    /// Sets the registration reference to null after unregistering, so a second call throws
    /// NullReferenceException.
    /// </summary>
    public void Dispose()
    {
      _priorityCmdTargetReg.UnregisterPriorityCommandTarget(_priority);
      _priorityCmdTargetReg = null;
    }

    /// <summary>
    /// Requests the OLE service provider from the managed one and queries it for the service GUID,
    /// without asking for a unique runtime wrapper.
    /// </summary>
    private static T GetService<T>(Guid service, System.IServiceProvider serviceProvider)
    {
      return (T)GetService(serviceProvider.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)) as Microsoft.VisualStudio.OLE.Interop.IServiceProvider, service, false);
    }
    
    /// <summary>
    /// Queries the service as IUnknown and wraps the returned pointer in a runtime object. Unique
    /// gives a separate wrapper, and the default may reuse a cached one. The finally block releases
    /// the reference QueryService added in every case, including when wrapping throws. It returns
    /// null on a failing HRESULT or a zero pointer.
    /// </summary>
    private static object GetService(Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider, Guid guidService, bool unique)
    {
      Guid IUnknownGuid = VSConstants.IID_IUnknown;
      IntPtr service = IntPtr.Zero;
      object obj = null;
      if ((serviceProvider.QueryService(ref guidService, ref IUnknownGuid, out service) >= 0) && (service != IntPtr.Zero))
      {
        try
        {
          if (unique)
          {
            obj = Marshal.GetUniqueObjectForIUnknown(service);
          }
          else
          {
            obj = Marshal.GetObjectForIUnknown(service);
          }
        }
        finally
        {
          Marshal.Release(service);
        }
      }
      return obj;
    }
  }
  #endregion

  #region ReferencedAssemblyResolver
  // Sends failed assembly loads to the solution structure provider, which can find assemblies
  // referenced by the solution's projects.
  private static class ReferencedAssemblyResolver
  {
    /// <summary>
    /// A non-null value means the handler is installed; this makes Initialize and Uninitialize safe
    /// to call again.
    /// </summary>
    static ResolveEventHandler _onResolveAssembly;

    #region Public
    internal static void Initialize()
    {
      if(_onResolveAssembly == null)
      {
        _onResolveAssembly = OnResolveAssembly;
        AppDomain.CurrentDomain.AssemblyResolve += _onResolveAssembly;

        // The handler is attached to the loader's resolve event as well, but only when the
        // configured ORM provider list contains this entry.
        if(EdGenericConfiguration.Instance.GetOrmProviderNames().Contains("Entity Framework"))
        {
          AddLoadingHandler(_onResolveAssembly);
        }
      }
    }

    internal static void Uninitialize()
    {
      if(_onResolveAssembly != null)
      {
        AppDomain.CurrentDomain.AssemblyResolve -= _onResolveAssembly;
        // The configuration is read again here, so the loader handler is removed only if the
        // provider list still contains the entry.
        if(EdGenericConfiguration.Instance.GetOrmProviderNames().Contains("Entity Framework"))
        {
          RemoveLoadingHandler(_onResolveAssembly);
        }

        _onResolveAssembly = null;
      }
    }
    #endregion

    internal static void AddLoadingHandler(ResolveEventHandler handler)
    {
      global::EntityDeveloper.EntityFramework.EntityAssemblyLoader.AssemblyResolve += handler;
    }

    internal static void RemoveLoadingHandler(ResolveEventHandler handler)
    {
      global::EntityDeveloper.EntityFramework.EntityAssemblyLoader.AssemblyResolve -= handler;
    }

    /// <summary>
    /// Returns null until F_InitVsShell has registered the solution structure provider, so loads
    /// before that point fail as they would without this handler.
    /// </summary>
    private static Assembly OnResolveAssembly(Object sender, ResolveEventArgs args)
    {
      string strTemp = args.Name;
      ISolutionStructureProvider provider = ServiceManager.GetService<ISolutionStructureProvider>();
      if(provider != null)
        return provider.ResolveReferencedAssembly(strTemp);
      return null;
    }
  }
  #endregion
}

}
