/*
 * Registers a Visual Studio package that hosts the model designers: its attributes declare tool
 * windows, option pages, editor logical views and the menu resource, and Initialize wires up the
 * hosting shell, shared services, editor factories and command names. Startup runs in a fixed
 * order: the constructor hooks assembly resolution, then Initialize saves a service provider,
 * starts the shell, fixes the dialog owner window, registers services and commands, and, outside
 * setup mode, registers editors and a priority command target. Commands in the package's own
 * command set reach the package through IOleCommandTarget; two are handled here and the rest go
 * first to the scaffolding service, then to the shared command service. Dispose undoes the
 * resolver hooks and disposes what Initialize created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Vs;
using EntityDeveloper;
using EntityDeveloper.EntityFramework;
using EntityDeveloper.NetShell;
using EntityDeveloper.Project;
using EntityDeveloper.SourceControl;
using OLE = Microsoft.VisualStudio.OLE.Interop;

namespace Devart.EntityDeveloper.Vs
{
    // In each ProvideOptionPage attribute, 142 is the resource id of the category name, the next
    // number is the resource id of the page name, and false turns off automation support for that
    // page.
    [ProvideToolWindow(typeof(ModelExplorerToolWindow), Transient = true)]
    [ProvideOptionPage(typeof(VsSugarOptionsPage), "Servers Options", "Sugar", 142, 159, false)]
    [ProvideOptionPage(typeof(VsDynamicsOptionsPage), "Servers Options", "Dynamics", 142, 160, false)]
    [ProvideOptionPage(typeof(VsMailChimpOptionsPage), "Servers Options", "MailChimp", 142, 161, false)]
    [ProvideOptionPage(typeof(VsMagentoOptionsPage), "Servers Options", "Magento", 142, 162, false)]
    [ProvideOptionPage(typeof(VsExactTargetOptionsPage), "Servers Options", "ExactTarget", 142, 163, false)]
    [ProvideOptionPage(typeof(VsFreshBooksOptionsPage), "Servers Options", "FreshBooks", 142, 164, false)]
    [ProvideOptionPage(typeof(VsQuickBooksOptionsPage), "Servers Options", "QuickBooks", 142, 165, false)]
    [ProvideOptionPage(typeof(VsBigcommerceOptionsPage), "Servers Options", "Bigcommerce", 142, 166, false)]
    [ProvideOptionPage(typeof(VsBigQueryOptionsPage), "Servers Options", "BigQuery", 142, 167, false)]
    [ComVisible(true)]
    [Guid("F768FF79-B6CD-4d64-9D7D-0A44615D6DB3")]
    [ProvideOptionPage(typeof(VsZohoOptionsPage), "Servers Options", "Zoho", 142, 158, false)]
    [ProvideOptionPage(typeof(VsPgSqlOptionsPage), "Servers Options", "PostgreSQL", 142, 147, false)]
    [ProvideToolWindow(typeof(DatabaseExplorerToolWindow))]
    [ProvideToolWindow(typeof(FindInModelToolWindow))]
    [ProvideToolWindow(typeof(FindResultsToolWindow))]
    [ProvideOptionPage(typeof(VsNhibernateOptionsPage), "Environment", "NHibernate", 142, 155, false)]
    [ProvideOptionPage(typeof(VsDiagramGeneralOptionsPage), "Diagram", "General", 142, 150, false)]
    [ProvideOptionPage(typeof(VsDiagramNotationOptionsPage), "Diagram", "Notation", 142, 151, false)]
    [ProvideOptionPage(typeof(VsDiagramPageOptionsPage), "Diagram", "Page", 142, 152, false)]
    [ProvideOptionPage(typeof(VsDiagramPrintOptionsPage), "Diagram", "Print", 142, 153, false)]
    [ProvideOptionPage(typeof(VsOracleOptionsPage), "Servers Options", "Oracle", 142, 144, false)]
    [ProvideOptionPage(typeof(VsSqlServerOptionsPage), "Servers Options", "SQL Server", 142, 145, false)]
    [ProvideOptionPage(typeof(VsMySqlOptionsPage), "Servers Options", "MySQL", 142, 146, false)]
    [ProvideToolWindow(typeof(DiagramOverviewToolWindow))]
    [ProvideOptionPage(typeof(VsGeneralOptionsPage), "Environment", "General", 142, 150, false)]
    [ProvideOptionPage(typeof(VsSQLiteOptionsPage), "Servers Options", "SQLite", 142, 148, false)]
    [ProvideOptionPage(typeof(VsSalesforceOptionsPage), "Servers Options", "Salesforce", 142, 154, false)]
    [ProvideOptionPage(typeof(VsFirebirdOptionsPage), "Servers Options", "Firebird", 142, 156, false)]
    [ProvideOptionPage(typeof(VsDB2OptionsPage), "Servers Options", "DB2", 142, 157, false)]
    [InstalledProductRegistration(true, null, null, null)]
    [ProvideEditorLogicalView(typeof(ViewEditorFactory), "{014EA6D8-2AE8-4a59-9B41-D25AFC1057D8}")]
    [ProvideMenuResource(1000, 1)]
    [ProvideEditorLogicalView(typeof(EditorFactory), "{67C5C46C-989C-4a46-AA33-0797337BCAAC}")]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideToolWindowVisibility(typeof(ModelExplorerToolWindow), "2A12025C-5BC0-4136-86BB-572417BE9233")]
    public sealed class EntityDeveloperPackage : Package, IVsInstalledProduct, OLE.IOleCommandTarget
    {
        // Set once in Initialize and read through DefaultServiceProvider; it stays null until a
        // package instance has run Initialize, and each later Initialize overwrites it.
        private static IServiceProvider _defaultServiceProvider;
        internal static IServiceProvider DefaultServiceProvider
        {
            get { return _defaultServiceProvider; }
        }

        // Created and started in InitializeShell; Dispose reaches it through an IDisposable cast.
        VsShell shell;
        // Created only outside setup mode, as the last step of Initialize, so it can still be null
        // when Dispose runs.
        private VsPriorityCommandTarget priorityCommandTarget;
        // Created only when the IDE major version is 9; on every other version it stays null.
        private ToolWindowsVisibilityHelper toolWindowsVisibilityHelper;
        // Created in RegisterShellServices because UseThemes returns true, and registered there as
        // the IVsThemeService.
        private VsThemeService vsThemeService;
        // Created in RegisterShellServices; Exec and QueryStatus test it for null because command
        // calls can arrive when Initialize has not reached that step.
        private VsScaffoldingService vsScaffoldingService;

        // Always returns true, so RegisterShellServices always creates the theme service.
        internal static bool UseThemes
        {
            get
            {
                return true;
            }
        }

        // Runs before Initialize, so assembly resolution is hooked before any setup code loads
        // dependent assemblies; Dispose removes both hooks.
        public EntityDeveloperPackage()
        {
            AssemblyResolver.Subcribe(base.GetType().Assembly, false);
            ReferencedAssemblyResolver.Initialize();
        }

        // Summary:
        //     Performs initialization of the EntityDeveloperPackage.
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void Initialize()
        {
            // The base package setup runs before any of the package's own startup steps.
            base.Initialize();
            // Any exception during setup is passed on to the IDE, which reports the failed package
            // load. Later code must tolerate null fields such as priorityCommandTarget,
            // vsScaffoldingService or toolWindowsVisibilityHelper.
            try
            {
                // The request handler is bound to this package before any other service is set up.
                RequestManager.Initialize(new VsRequestHandler(this));

                // Wraps the IDE's COM service provider in the managed ServiceProvider and keeps it
                // in the static field, so code without a package reference can query IDE services.
                _defaultServiceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider((OLE.IServiceProvider)this.GetService(typeof(OLE.IServiceProvider))); // Save service provider instance
                SetupStartupInfo();
                // Starts the shell whose services ServiceManager exposes; the culture line, the
                // main window check and both Register calls below read ServiceManager and depend
                // on this step.
                InitializeShell();
                // Sets the thread culture to ServiceManager.OriginalCulture after the shell has
                // started.
                Thread.CurrentThread.CurrentCulture = ServiceManager.OriginalCulture;

                // Only when no main window handle is known yet does the IDE's dialog owner window
                // become the main window; if the UI shell service is missing, MainWindow is left
                // as it is.
                if (ServiceManager.MainWindow.Handle == IntPtr.Zero)
                {
                    IVsUIShell shell = (IVsUIShell)GetService(typeof(SVsUIShell));
                    if (shell != null)
                    {
                        IntPtr handle;
                        shell.GetDialogOwnerHwnd(out handle);
                        ServiceManager.MainWindow = new Win32Window(handle);
                    }
                }

                // Services are registered before commands, and this call also creates
                // vsScaffoldingService and vsThemeService.
                RegisterShellServices();
                RegisterShellCommands();

                // When the IDE was started with the setup option, project handling, editor
                // factories and the priority command target are skipped, and only services and
                // command names are registered.
                if (!IsSetupMode)
                {
                    ProjectStartupInfo.GetInstance().TryConvertConnectionInfo();
                    VsModelProjectManager.Current.ShellInit();

                    // Both factories are shared instances reached through their Current
                    // properties; EditorFactory.Current is also registered as the template editor
                    // service in RegisterShellServices.
                    base.RegisterEditorFactory(EditorFactory.Current);
                    base.RegisterEditorFactory(ViewEditorFactory.Current);
                    // Reading StorageDatabaseProvider.Instance runs its getter during package
                    // startup; GC.KeepAlive only keeps that read from being treated as unused.
                    GC.KeepAlive(StorageDatabaseProvider.Instance);
                    // A major version of 9 is the release that InitializeShell names 2008; only
                    // there does the package create the tool window visibility helper.
                    if (ServiceManager.Shell.IdeVersion.Major == 9)
                        this.toolWindowsVisibilityHelper = new ToolWindowsVisibilityHelper(this);
                    // Its constructor registers it with the IDE right away, so from this point
                    // File.Close commands pass through it first.
                    this.priorityCommandTarget = new VsPriorityCommandTarget(this);
                }
            }
            catch
            {
                throw;
            }
        }

        // Runs before InitializeShell in Initialize, so startup info is set before the shell
        // starts.
        private static void SetupStartupInfo()
        {
            StartupInfo.SetStartupInfo(false);
        }

        // Maps each pair of command set GUID and numeric command id to a name and a category in
        // the shared command service. Most entries use the package's own command set; PageSetup
        // and the Cut, Copy, Paste and Delete entries use the IDE's standard command sets.
        void RegisterShellCommands()
        {
            // If ServiceManager.Commands is not an IVsCommandService, this cast throws
            // InvalidCastException and Initialize passes the exception on.
            IVsCommandService commands = (IVsCommandService)ServiceManager.Commands;
            commands.AddCommand(VSConstants.GUID_VSStandardCommandSet97, 227, "PageSetup", "Standard");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8192, "DatabaseExplorer", "EdViewCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8193, "ModelExplorer", "EdViewCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8194, "DiagramOverview", "EdViewCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8195, "Find", "EdEditCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8196, "FindResults", "EdViewCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8451, "AddClass", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8452, "AddAssociation", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8542, "AddComplexTypeAssociation", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8453, "AddInheritance", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8455, "AddComplexType", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8456, "AddEnumType", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8457, "AddNote", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8458, "AddStamp", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8459, "AddDiagram", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8460, "AddTemplate", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8548, "AddBlankTemplate", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8549, "AddTemplateFromFile", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8460, "AddTemplate", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8454, "AddMethod", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8448, "UpdateFromDatabase", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8449, "UpdateToDatabase", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8450, "GenerateDatabaseScript", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8464, "RegenerateStorage", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8461, "Validate", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8462, "ModelSettings", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9217, "EditConnection", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9218, "ShowAllObjects", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9219, "RefreshObjects", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9220, "GroupByObjects", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9221, "GroupBySchemas", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9222, "AddToModel", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9224, "AddToModelWithRelatedTables", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9223, "AddToStorageModel", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8463, "RetrieveData", "EdModelCommands");
            // Submenus are registered the same way as commands, with ids in a lower range (1535,
            // 1537, 1567, 1568 and 1576).
            commands.AddCommand(Guids.guidEd_VsCmdSet, 1535, "DbExplorerViewSubMenu", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8512, "AddProperty", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8513, "AddRelation", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8514, "AddEnumMember", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8515, "Rename", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8516, "EditAttributes", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8517, "AddOnDiagram", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8547, "AddOnDiagramWithRelated", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8518, "FindOnDiagrams", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8519, "MappingDetails", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8520, "ConfigureBehaviour", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8521, "MigrateProperties", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8546, "TransformClasses", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8522, "SelectAssociation", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8523, "SelectRelationClass", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8524, "OpenDiagram", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8525, "SetAsDefaultDiagram", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8540, "ShowEditor", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8544, "SelectStorage", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8545, "CreateStorage", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8526, "OpenTemplate", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8528, "EnableTemplate", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8527, "DisableTemplate", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8529, "CopyTemplateToModelFolder", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8530, "MakeTemplateShared", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8531, "StoreAddTable", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8532, "StoreAddProcedure", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8533, "StoreAddConstraint", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8534, "StoreAddDefiningQuery", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8535, "StoreAddCommandText", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8536, "StoreAddColumn", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8537, "StoreAddParameter", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8538, "StoreCreateClass", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8539, "StoreCreateMethod", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8541, "ResultMappingDetails", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 1537, "ModelAddSubMenu", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8543, "AddDiagram2", "EdModelCommands");

            // typeof(VSConstants.VSStd97CmdID).GUID returns the GUID declared on that enum, which
            // is the standard command set the four edit commands below belong to.
            Guid standardCommands = typeof(VSConstants.VSStd97CmdID).GUID;
            commands.AddCommand(standardCommands, 16, "Cut", "Standard");
            commands.AddCommand(standardCommands, 15, "Copy", "Standard");
            commands.AddCommand(standardCommands, 26, "Paste", "Standard");
            commands.AddCommand(standardCommands, 17, "Delete", "Standard");

            // Diagram commands take ids from 8704 through 8737 in the package's command set, all
            // under the EdDiagramCommands category.
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8708, "LayoutDiagram", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8710, "ZoomDiagram", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8704, "ZoomToFitDiagram", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8705, "ActualZoomDiagram", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8706, "ZoomInDiagram", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8707, "ZoomOutDiagram", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8709, "ShowPrintMarkupDiagram", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 1567, "DiagramSubMenu", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 1568, "ShapeSubMenu", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 1576, "ZoomSubMenu", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8711, "ExportAsImage", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8712, "CollapseAll", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8713, "ExpandAll", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8714, "DiagramOptions", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8715, "Collapse", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8716, "Expand", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8717, "BringToFront", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8718, "SendToBack", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8719, "AlignToGrid", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8720, "ChooseColor", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8721, "BestFit", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8722, "SetHyperlink", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8723, "AutoRoute", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8724, "Zoom400", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8725, "Zoom300", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8726, "Zoom200", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8727, "Zoom150", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8728, "Zoom125", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8729, "Zoom100", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8730, "Zoom75", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8731, "Zoom66", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8732, "Zoom50", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8733, "Zoom33", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8734, "Zoom25", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8735, "Zoom10", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8736, "DeleteFromDiagram", "EdDiagramCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8737, "IncludeRelatedToDiagram", "EdDiagramCommands");
            // Query commands use ids 8960 to 8964, help commands 8198 and 8199, and the result
            // navigation commands 9473 to 9476.
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8961, "NewQuery", "EdFileCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8962, "OpenQuery", "EdFileCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8960, "RunQuery", "EdQueryCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8964, "ChangeQueryType", "EdQueryCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8963, "ChangeQuerySource", "EdQueryCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8199, "About", "EdHelpCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 8198, "HxHelp", "EdHelpCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9473, "GotoResult", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9474, "GotoPrevResult", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9475, "GotoNextResult", "EdModelCommands");
            commands.AddCommand(Guids.guidEd_VsCmdSet, 9476, "ClearResults", "EdModelCommands");
        }

        // Each AddService call keys a service by the GUID of its interface, and other code looks
        // it up through ServiceManager.GetService. The ISolutionStructureProvider added here is
        // what ReferencedAssemblyResolver queries, so until this runs that resolver returns null
        // for every request.
        void RegisterShellServices()
        {
            // The operation aborted handler is added to the error report service before any other
            // service is registered.
            ServiceManager.GetService<IErrorReportService>().AddErrorHandler(VsOperationAbortedErrorHandler.Instance);
            VsTemplateDocumentFactoryService templateFactory = new VsTemplateDocumentFactoryService(this);
            ServiceManager.AddService(typeof(ITemplateDocumentFactoryService).GUID, templateFactory);
            // The DTE object comes from the package's GetService; if that returns null,
            // SolutionStructureProvider receives null.
            EnvDTE.DTE dte = (EnvDTE.DTE)GetService(typeof(EnvDTE.DTE));
            ServiceManager.AddService(typeof(ISolutionStructureProvider).GUID, new SolutionStructureProvider(dte));
            VsQueryDocumentFactoryService queryFactory = new VsQueryDocumentFactoryService(this);
            ServiceManager.AddService(typeof(IQueryDocumentFactoryService).GUID, queryFactory);
            ServiceManager.AddService(typeof(ITemplateEditorService).GUID, EditorFactory.Current);

            this.vsScaffoldingService = new VsScaffoldingService();

            Version vsVersion = ServiceManager.Shell.IdeVersion;
            if (UseThemes)
                this.vsThemeService = new VsThemeService(this, vsVersion.Major);
            // Runs after vsThemeService has been assigned, because UseThemes is true.
            ServiceManager.AddService(typeof(IVsThemeService).GUID, this.vsThemeService);

            // Each of the five document factory GUIDs gets the same shared EmptyEditorController
            // instance.
            IVsWindowService windowManager = (IVsWindowService)ServiceManager.Windows;
            windowManager.RegisterEditorController(typeof(EntityDocumentFactory).GUID, EmptyEditorController.Instance);
            windowManager.RegisterEditorController(typeof(LinqDocumentFactory).GUID, EmptyEditorController.Instance);
            windowManager.RegisterEditorController(typeof(HibernateDocumentFactory).GUID, EmptyEditorController.Instance);
            windowManager.RegisterEditorController(typeof(DataAccessDocumentFactory).GUID, EmptyEditorController.Instance);
            windowManager.RegisterEditorController(typeof(ViewEditorFactory).GUID, EmptyEditorController.Instance);
        }

        // The base class is disposed first, then both assembly resolve hooks are removed, then the
        // objects Initialize created. Each field is tested for null because setup mode or a failed
        // Initialize can leave it unset.
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            AssemblyResolver.Unsubscribe();
            ReferencedAssemblyResolver.RemoveHandler();
            if (priorityCommandTarget != null)
                this.priorityCommandTarget.Dispose();
            if (this.shell != null)
                ((IDisposable)this.shell).Dispose();
            if (this.toolWindowsVisibilityHelper != null)
                this.toolWindowsVisibilityHelper.Dispose();
            if (this.vsThemeService != null)
                this.vsThemeService.Dispose();
        }

        // Asks the IDE command line for the setup option; a nonzero state means the option is
        // present. The option's value is not read, and Initialize queries this once.
        private bool IsSetupMode
        {
            get
            {
                int state = 0;
                string parameter = null;
                IVsAppCommandLine commandLine = (IVsAppCommandLine)GetService(typeof(SVsAppCommandLine));
                commandLine.GetOption("setup", out state, out parameter);

                bool register = state != 0;
                return register;
            }
        }

        // Builds shell parameters from the IDE version, appends to the registry root and the
        // config folder, starts the shell, replaces the text editor service and optionally checks
        // for updates. For IDE major version 10, vs becomes "Visual Studio 2010" and the config
        // folder becomes Path.Combine(folder, "Visual Studio 2010\\"); for major version 14 no
        // year is added, giving "Visual Studio\\".
        private void InitializeShell()
        {
            OLE.IServiceProvider serviceProvider = (OLE.IServiceProvider)GetService(typeof(OLE.IServiceProvider));
            VsInitParameters parameters = new VsInitParameters(EdProductInfo.Instance, serviceProvider);
            // User settings go to a folder named EntityDeveloper, and project support is turned
            // off for this shell.
            parameters.UserSettingsFolder = "EntityDeveloper";
            parameters.Features.ProjectSupport = false;

            string vs = "Visual Studio";
            if (parameters.IdeVersion.Major == 9)
                vs += " 2008";
            else if (parameters.IdeVersion.Major == 10)
                vs += " 2010";
            else if (parameters.IdeVersion.Major == 11)
                vs += " 2012";

            // True for major version 11 and every later one, so versions with no year label in the
            // config folder still get the 1400 About box icon.
            this.isVs2012 = parameters.IdeVersion.Major >= 11;

            parameters.RegistryRoot += "\\Visual Studio\\";
            parameters.ConfigFolderName = Path.Combine(parameters.ConfigFolderName, vs + "\\");
            shell = new VsShellWithChmHelp(parameters);
            // Start must run before ServiceManager.TextEditors and ServiceManager.Options are read
            // below.
            shell.Start();

            var editorService = ServiceManager.TextEditors;
            // Unloads the current text editor service and registers the instance from
            // VelneNoTextEditorService.CreateInstance under the same GUID, so later lookups of
            // ITextEditorService return the new instance.
            ServiceManager.UnloadService(typeof(ITextEditorService).GUID);
            ITextEditorService qEditors = VelneNoTextEditorService.CreateInstance();
            ServiceManager.AddService(typeof(ITextEditorService).GUID, qEditors);

            // This cast assumes the option group always holds a bool for this key. A missing or
            // differently typed value throws, and the exception is passed on by the try block in
            // Initialize.
            bool getUpdates = (bool)ServiceManager.Options.GetValue("GeneralOptions", "CheckUpdatesOnStartup");
            // The update check runs only when the CheckUpdatesOnStartup option is true, and it
            // receives the started shell's product info.
            if (getUpdates)
                EdUpdateHelper.CheckUpdatesStartup(this.shell.ProductInfo);
        }

        // Set in InitializeShell; it stays false until then, so IdIcoLogoForAboutbox returns 400
        // if the IDE asks first.
        private bool isVs2012;

        // The IVsInstalledProduct methods below fill their out value and return 0 (S_OK);
        // IdBmpSplash always reports bitmap resource id 300.
        public int IdBmpSplash(out uint pIdBmp)
        {
            pIdBmp = 300U;
            return 0;
        }

        // Reports icon resource id 1400 when isVs2012 is true and 400 otherwise.
        public int IdIcoLogoForAboutbox(out uint pIdIco)
        {
            if (this.isVs2012)
                pIdIco = 1400;
            else
                pIdIco = 400;
            return 0;
        }

        // Loads the string resource named "@100" through GetResourceString, which throws if the
        // resource manager or the resource is unavailable.
        public int OfficialName(out string pbstrName)
        {
            pbstrName = this.GetResourceString("@100");
            return 0;
        }

        // Returns fixed text whose lines are separated by CR LF pairs.
        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = "Devart Entity Developer\r\nCopyright © 2008-2022 Devart. All rights reserved.\r\nWeb: www.vendor.example/entitydeveloper \r\nSupport: support@vendor.example";
            return 0;
        }

        // The product id is a constant string and is not read from the assembly version.
        public int ProductID(out string pbstrPID)
        {
            pbstrPID = "7.0.0.0";
            return 0;
        }

        #region IOleCommandTarget Members

        // Handles only the package's own command set: 8201 runs the custom tool on every model
        // item in the solution, and 8197 opens the Diagram General option page. Every other id
        // goes first to the scaffolding service and then to the shared command service; commands
        // from any other group get OLECMDERR_E_NOTSUPPORTED.
        int OLE.IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (pguidCmdGroup == Guids.guidEd_VsCmdSet)
            {
                if (nCmdID == 8201)
                {
                    RunCustomToolAll();
                    return VSConstants.S_OK;
                } else if (nCmdID == 8197)
                {
                    this.ShowOptionPage(typeof(VsDiagramGeneralOptionsPage));
                    return VSConstants.S_OK;
                }
                // Any result other than S_OK from the scaffolding service passes the command on to
                // the command service, whose result is returned unchanged; if that service is null
                // too, the method falls through to OLECMDERR_E_NOTSUPPORTED.
                if (this.vsScaffoldingService != null && this.vsScaffoldingService.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut) == VSConstants.S_OK)
                    return VSConstants.S_OK;
                else
                {
                    if (ServiceManager.Commands != null)
                        return ((IVsCommandService)ServiceManager.Commands).Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
                }
            }
            return VSConstants.OLECMDERR_E_NOTSUPPORTED;
        }

        // Only prgCmds[0] is examined. Command 8201 is always marked supported, and it is enabled
        // when some project holds a model item and made invisible otherwise. Other ids follow the
        // same chain as Exec, and an unhandled command returns OLECMDERR_E_UNKNOWNGROUP.
        int OLE.IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint nCmdID, OLE.OLECMD[] prgCmds, IntPtr pCmdText)
        {
            if (pguidCmdGroup == Guids.guidEd_VsCmdSet)
            {
                if (prgCmds[0].cmdID == 8201)
                {
                    prgCmds[0].cmdf = (uint)OLE.OLECMDF.OLECMDF_SUPPORTED;
                    // Every status query for 8201 walks all projects of the solution through
                    // ExistsModelFile.
                    if (ExistsModelFile())
                        prgCmds[0].cmdf |= (uint)OLE.OLECMDF.OLECMDF_ENABLED;
                    else
                        prgCmds[0].cmdf |= (uint)OLE.OLECMDF.OLECMDF_INVISIBLE;
                    return VSConstants.S_OK;
                }
                if (this.vsScaffoldingService != null && this.vsScaffoldingService.QueryStatus(ref pguidCmdGroup, nCmdID, prgCmds, pCmdText) == VSConstants.S_OK)
                    return VSConstants.S_OK;
                if (ServiceManager.Commands != null)
                {
                    return ((IVsCommandService)ServiceManager.Commands).QueryStatus(ref pguidCmdGroup, nCmdID, prgCmds, pCmdText);
                }
            }
            return VSConstants.OLECMDERR_E_UNKNOWNGROUP;
        }

        // Runs the custom tool on each model item of each project in the open solution and does
        // nothing when there is no solution. A failing item shows its error in a dialog and the
        // loop moves on, so one broken model does not stop the rest.
        private void RunCustomToolAll()
        {
            EnvDTE.Solution solution = ((EnvDTE._DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE))).Solution;
            if (solution != null)
            {
                foreach (EnvDTE.Project item in solution.GetProjects())
                {
                    foreach (EnvDTE.ProjectItem modelItem in item.GetModelProjectItems())
                    {
                        try
                        {
                            modelItem.RunCustomTool();
                        }
                        catch (Exception ex)
                        {
                            ServiceManager.Messages.ShowError(ServiceManager.Windows.DialogOwner, ex);
                        }
                    }
                }
            }
        }

        // Returns true when at least one project in the solution has one or more model items, and
        // false when there is no solution or no such project.
        private bool ExistsModelFile()
        {
            EnvDTE.Solution solution = ((EnvDTE._DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE))).Solution;
            if (solution != null)
            {
                List<EnvDTE.Project> projects = solution.GetProjects().Where(r => r.GetModelProjectItems().Count > 0).ToList();
                if (projects.Any())
                {
                    return true;
                }
            }
            return false;
        }

        #endregion IOleCommandTarget Members

        // Loads a string resource through the IDE resource manager, keyed by this package's GUID
        // and the resource name, with -1 passed as the locale argument. It throws
        // InvalidOperationException when the resource manager service is missing, and
        // ErrorHandler.ThrowOnFailure turns a failed load into an exception.
        public string GetResourceString(string resourceName)
        {
            IVsResourceManager resourceManager = (IVsResourceManager)this.GetService(typeof(SVsResourceManager));
            if (resourceManager == null)
            {
                throw new InvalidOperationException(SR.GetString("GetResourceManagerFailed"));
            }
            string resource;
            // GetType returns the runtime type, so this GUID is the one from the Guid attribute on
            // this package class.
            Guid packageGuid = base.GetType().GUID;
            ErrorHandler.ThrowOnFailure(resourceManager.LoadResourceString(ref packageGuid, -1, resourceName, out resource));
            return resource;
        }

        // Shell subclass that replaces the "Shell" option group and adds the product's UI setup
        // after the base UI setup.
        private class VsShellWithChmHelp : VsShell
        {
            public VsShellWithChmHelp(VsInitParameters parameters)
                : base(parameters)
            {
            }

            public override IOptionGroup CreateOptionGroup(string id)
            {
                // Only the "Shell" id gets the custom group; every other id goes to the base
                // implementation.
                if (id == "Shell")
                    return new ShellWithChmHelpOptionGroup();
                return base.CreateOptionGroup(id);
            }

            public override void SetupUI()
            {
                // The base UI setup runs before EntityDeveloperUI.Setup.
                base.SetupUI();
                EntityDeveloperUI.Setup();
            }
        }

        // Shell option group that adds a DefaultHelpType option with the value 2.
        private class ShellWithChmHelpOptionGroup : ShellOptionGroup
        {
            public ShellWithChmHelpOptionGroup()
            {
                AddOption("DefaultHelpType", 2);
            }
        }

        // Keeps one resolve handler that is hooked to AppDomain.AssemblyResolve and, when "Entity
        // Framework" is among the configured ORM provider names, also to
        // EntityAssemblyLoader.AssemblyResolve. The null check makes Initialize run its body at
        // most once until RemoveHandler clears the field.
        private static class ReferencedAssemblyResolver
        {
            /// <summary>
            /// Holds the subscribed delegate so the same instance can be removed; non-null means
            /// the handler is hooked.
            /// </summary>
            static ResolveEventHandler eventHandler;

            internal static void Initialize()
            {
                if (eventHandler == null)
                {
                    eventHandler = CurrentDomain_AssemblyResolve;
                    AppDomain.CurrentDomain.AssemblyResolve += eventHandler;
                    if (EdGenericConfiguration.Instance.GetOrmProviderNames().Contains("Entity Framework"))
                    {
                        AddEntityFrameworkHandler(eventHandler);
                    }
                }
            }

            internal static void RemoveHandler()
            {
                if (eventHandler != null)
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= eventHandler;
                    if (EdGenericConfiguration.Instance.GetOrmProviderNames().Contains("Entity Framework"))
                    {
                        RemoveEntityFrameworkHandler(eventHandler);
                    }
                    eventHandler = null;
                }
            }

            internal static void AddEntityFrameworkHandler(ResolveEventHandler handler)
            {
                EntityAssemblyLoader.AssemblyResolve += handler;
            }

            internal static void RemoveEntityFrameworkHandler(ResolveEventHandler handler)
            {
                EntityAssemblyLoader.AssemblyResolve -= handler;
            }

            #region Methods

            /// <summary>
            /// Passes the requested full assembly name to the solution structure provider. When
            /// that service is not registered yet, or cannot resolve the name, the handler returns
            /// null and the runtime goes on with its normal load failure.
            /// </summary>
            private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
            {
                string assemblyName = args.Name;
                ISolutionStructureProvider solStruct = ServiceManager.GetService<ISolutionStructureProvider>();
                if (solStruct != null)
                    return solStruct.ResolveReferencedAssembly(assemblyName);
                return null;
            }

            #endregion Methods
        }

        // Priority command target that the IDE consults before its normal handlers; it takes over
        // File.Close for model documents that are modified or new. The package creates it in
        // Initialize and disposes it to unregister.
        private sealed class VsPriorityCommandTarget : OLE.IOleCommandTarget, IDisposable
        {
            #region Fields

            /// <summary>
            /// Starts at 0, which is also passed as the reserved argument at registration;
            /// afterwards it holds the cookie the IDE returns, which Dispose uses to unregister.
            /// </summary>
            private uint targetId = 0;
            private IVsRegisterPriorityCommandTarget targetRegisterer;

            #endregion Fields

            #region Constructors

            internal VsPriorityCommandTarget(IServiceProvider serviceProvider)
            {
                // The registration service is looked up through the package; if it is missing, the
                // cast yields null and the next call throws, which Initialize passes on.
                targetRegisterer = (IVsRegisterPriorityCommandTarget)serviceProvider.GetService(typeof(IVsRegisterPriorityCommandTarget));

                targetRegisterer.RegisterPriorityCommandTarget(targetId, this, out targetId);
            }

            #endregion Constructors

            #region Methods

            /// <summary>
            /// Acts only on File.Close while ProjectStartupInfo has a model path and the active
            /// document is an EdDocument that is modified or new; that document is closed through
            /// ServiceManager.Documents with SaveOptions.None and S_OK is returned. In every other
            /// case OLECMDERR_E_NOTSUPPORTED lets the IDE handle the command normally.
            /// </summary>
            int OLE.IOleCommandTarget.Exec(ref Guid commandGroup, uint commandId, uint options, IntPtr vaOut, IntPtr error)
            {
                if (commandGroup == typeof(VSConstants.VSStd97CmdID).GUID && commandId == (uint)VSConstants.VSStd97CmdID.FileClose && (ProjectStartupInfo.GetInstance().GetModelPath() != null))
                {
                    EdDocument d = ServiceManager.Documents.ActiveDocument as EdDocument;
                    if (d != null)
                    {
                        if (d.Modified || d.IsNew)
                        {
                            ServiceManager.Documents.CloseDocument(d, SaveOptions.None);
                            return VSConstants.S_OK;
                        }
                    }
                }
                return VSConstants.OLECMDERR_E_NOTSUPPORTED;
            }

            /// <summary>
            /// Returns S_OK for File.Close without changing the status flags, and
            /// OLECMDERR_E_UNKNOWNGROUP for every other command; only status[0] is examined.
            /// </summary>
            int OLE.IOleCommandTarget.QueryStatus(ref Guid commandGroup, uint commandId, OLE.OLECMD[] status, IntPtr error)
            {
                if (commandGroup == typeof(VSConstants.VSStd97CmdID).GUID && status[0].cmdID == (uint)VSConstants.VSStd97CmdID.FileClose)
                    return VSConstants.S_OK;

                return VSConstants.OLECMDERR_E_UNKNOWNGROUP;
            }

            /// <summary>
            /// Unregisters with the stored cookie and drops the registration service; the package
            /// calls this from its Dispose.
            /// </summary>
            public void Dispose()
            {
                targetRegisterer.UnregisterPriorityCommandTarget(targetId);
                targetRegisterer = null;
            }

            /// <summary>
            /// Gets the COM service provider through the managed provider, then queries the service
            /// GUID and casts the result to T; a null result becomes null for reference types.
            /// </summary>
            private static T GetGlobalService<T>(Guid serviceGuid, IServiceProvider serviceProvider)
            {
                return (T)GetGlobalService(serviceProvider.GetService(typeof(OLE.IServiceProvider)) as OLE.IServiceProvider, serviceGuid, false);
            }

            /// <summary>
            /// Queries the service for IUnknown and wraps the pointer in a runtime callable
            /// wrapper; unique asks for a wrapper not shared with other callers. It returns null
            /// when the query fails or yields a null pointer.
            /// </summary>
            private static object GetGlobalService(OLE.IServiceProvider serviceProvider, Guid service, bool unique)
            {
                Guid riid = VSConstants.IID_IUnknown;
                IntPtr pUnk = IntPtr.Zero;
                object com2Object = null;
                // A non-negative HRESULT means success, and the pointer must also be non-zero
                // before it is wrapped.
                if (serviceProvider.QueryService(ref service, ref riid, out pUnk) >= 0 && (pUnk != IntPtr.Zero))
                {
                    try
                    {
                        if (unique)
                            return Marshal.GetUniqueObjectForIUnknown(pUnk);
                        com2Object = Marshal.GetObjectForIUnknown(pUnk);
                    }
                    finally
                    {
                        // Releases the reference QueryService added, because the wrapper holds its
                        // own reference; the finally block also runs when the unique branch
                        // returns early.
                        Marshal.Release(pUnk);
                    }
                }
                return com2Object;
            }

            #endregion Methods
        }
    }
}
