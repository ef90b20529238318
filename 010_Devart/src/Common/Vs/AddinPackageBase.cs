/*
 * Registers a Visual Studio package's menu commands, reports its product details to the shell, and
 * waits for the shell to broadcast that a solution has opened before wiring build events.
 * InitializeAsync runs on the main thread. It adds each command with a handler that forwards to
 * the add-in host from GetAddinHost, subscribes a BroadcastMessageListener to shell messages, and
 * stores the DTE object. The listener calls SubscribeBuildEvents once the solution-opened message
 * arrives, which initializes the host and attaches a build-begin handler. Dispose removes the
 * shell subscription using the cookie saved during initialization, and WaitForDte polls briefly
 * for the DTE stored at the end of initialization.
 */
using EnvDTE;
using EnvDTE80;
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Devart.Common.Addin;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using Thread = System.Threading.Thread;
using Microsoft.VisualStudio.Settings;
using Microsoft.VisualStudio.Threading;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using System.Windows.Forms.Design;

namespace Devart.Common.Vs
{
  /// <summary>
  /// Subclasses supply the command set GUID, the product texts, the installer registry naming parts
  /// and the add-in host that every command handler delegates to.
  /// </summary>
  internal abstract class AddinPackageBase: Microsoft.VisualStudio.Shell.AsyncPackage, Microsoft.VisualStudio.Shell.Interop.IVsInstalledProduct
  {
    const string _helpDirName = "helpfiles";

    /// <summary>
    /// Cookie from AdviseBroadcastMessages, which Dispose passes back to unsubscribe; it is only
    /// meaningful while _shellService is non-null.
    /// </summary>
    uint _cookie;
    private Microsoft.VisualStudio.Shell.Interop.IVsShell _shellService;
    /// <summary>
    /// Kept in a field so the EnvDTE event object stays referenced for as long as the package
    /// lives, which keeps the OnBuildBegin subscription attached.
    /// </summary>
    private BuildEvents _buildEvents;
    private _DTE _applicationObject;
    /// <summary>
    /// Set only as the last step of InitializeAsync, after _applicationObject is assigned, so
    /// WaitForDte reads true as "the DTE lookup has finished", even if that lookup produced null.
    /// </summary>
    bool _dTEInitialized;

    protected abstract Guid CommandSetGuid();
    protected abstract string ProductName();
    protected abstract string ProductDescription();
    protected abstract string ProductIdentifier();
    protected abstract AddinBase GetAddinHost();

    protected abstract string GetAppName();
    protected abstract string GetAppVersion();
    protected abstract string GetAppPublisher();

    protected override async System.Threading.Tasks.Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
    {
      await base.InitializeAsync(cancellationToken, progress);

      // The menu command service, IVsShell and DTE are COM services used below, so the switch to
      // the UI thread must come before any of them.
      await JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);

      // If the menu service is unavailable, no commands are added, but the shell subscription and
      // DTE lookup below still run.
      var mcs = await GetServiceAsync(typeof(System.ComponentModel.Design.IMenuCommandService)) as Microsoft.VisualStudio.Shell.OleMenuCommandService;
      if (mcs != null)
      {
        // Each command ID pairs CommandSetGuid with a fixed number. Visibility is computed once
        // here from the host and not re-evaluated, and commands whose Visible is never assigned
        // keep the MenuCommand default.
        MenuCommand menuCommand = new MenuCommand(this.OnOpenMonitor, new CommandID(CommandSetGuid(), 256));
        menuCommand.Visible = IsHelpFilesSelected();
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenDesigner, new CommandID(CommandSetGuid(), 512));
        menuCommand.Visible = GetAddinHost().SupportsCustomizing();
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenExplorer, new CommandID(CommandSetGuid(), 768));
        menuCommand.Visible = GetAddinHost().SupportsDesignMode();
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenLoader, new CommandID(CommandSetGuid(), 1280));
        menuCommand.Visible = GetAddinHost().ShowInToolbox();
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenConnections, new CommandID(CommandSetGuid(), 1024));
        menuCommand.Visible = GetAddinHost().SupportsDataSets();
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenQueryBuilder, new CommandID(CommandSetGuid(), 4864));
        menuCommand.Visible = GetAddinHost().SupportsWizards();
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenDbMonitor, new CommandID(CommandSetGuid(), 1536));
        // Shown only when the host supports help and the monitor is installed. The 2048 command
        // below uses the opposite install check, so at most one of the two is visible.
        if (!GetAddinHost().SupportsHelp() || !Design.DbMonitorDesigner.IsDbMonitorInstalled())
          menuCommand.Visible = false;
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenDataEditor, new CommandID(CommandSetGuid(), 4608));
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenSchemaBrowser, new CommandID(CommandSetGuid(), 1792));
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenDbMonitorOptions, new CommandID(CommandSetGuid(), 2048));
        if (!GetAddinHost().SupportsHelp() || Design.DbMonitorDesigner.IsDbMonitorInstalled())
          menuCommand.Visible = false;
        mcs.AddCommand(menuCommand);
        // Registered but always hidden, with a handler that does nothing.
        menuCommand = new MenuCommand(this.OnHiddenCommand, new CommandID(CommandSetGuid(), 2304));
        menuCommand.Visible = false;
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenSettings, new CommandID(CommandSetGuid(), 4096));
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnAboutClicked, new CommandID(CommandSetGuid(), 4352));
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenHelp, new CommandID(CommandSetGuid(), 5120));
        menuCommand.Visible = GetAddinHost().IsCommandVisible();
        mcs.AddCommand(menuCommand);
        menuCommand = new MenuCommand(this.OnOpenDeploy, new CommandID(CommandSetGuid(), 5376));
        menuCommand.Visible = GetAddinHost().IsDebugOnly();
        mcs.AddCommand(menuCommand);
      }
      _shellService = await GetServiceAsync(typeof(Microsoft.VisualStudio.Shell.Interop.IVsShell)) as Microsoft.VisualStudio.Shell.Interop.IVsShell;

      if (_shellService != null)
      {
        _shellService.AdviseBroadcastMessages(new BroadcastMessageListener(this), out _cookie);
      }

      // Direct cast, so a service object that is not a _DTE throws here and _dTEInitialized stays
      // false.
      _applicationObject = (_DTE)await GetServiceAsync(typeof(_DTE));
      _dTEInitialized = true;
    }

    /// <summary>
    /// Clearing _shellService after unadvising means a second Dispose call skips the unadvise.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_shellService != null)
      {
        _shellService.UnadviseBroadcastMessages(_cookie);
        _shellService = null;
      }

      base.Dispose(disposing);
    }

    protected void OnOpenDesigner(object sender, EventArgs e)
    {
      GetAddinHost().ShowToolWindow();
    }

    protected void OnOpenExplorer(object sender, EventArgs e)
    {
      GetAddinHost().ShowDataSetWizard();
    }

    protected void OnOpenLoader(object sender, EventArgs e)
    {
      GetAddinHost().UnregisterCommands();
    }

    protected void OnOpenConnections(object sender, EventArgs e)
    {
      GetAddinHost().RunUpgradeWizard();
    }

    protected void OnOpenMonitor(object sender, EventArgs e)
    {
      GetAddinHost().ShowHelp();
    }

    protected void OnOpenQueryBuilder(object sender, EventArgs e)
    {
      GetAddinHost().RunLinqUpgradeWizard();
    }

    protected void OnOpenDbMonitor(object sender, EventArgs e)
    {
      GetAddinHost().OpenDbMonitor();
    }

    protected void OnOpenDataEditor(object sender, EventArgs e)
    {
      GetAddinHost().RegisterCommands();
    }

    protected void OnOpenSchemaBrowser(object sender, EventArgs e)
    {
      GetAddinHost().OpenWebsite();
    }

    protected void OnOpenDbMonitorOptions(object sender, EventArgs e)
    {
      GetAddinHost().OpenDbMonitorDownload();
    }

    protected void OnHiddenCommand(object sender, EventArgs e)
    {
    }

    protected void OnOpenSettings(object sender, EventArgs e)
    {
      GetAddinHost().OpenHtmlFile();
    }

    protected void OnAboutClicked(object sender, EventArgs e)
    {
      GetAddinHost().ShowForm();
    }

    protected void OnOpenHelp(object sender, EventArgs e)
    {
      GetAddinHost().OpenForumLink();
    }

    protected void OnOpenDeploy(object sender, EventArgs e)
    {
      GetAddinHost().OpenSupportLink();
    }

    /// <summary>
    /// This function checks the installed Win32 InnoSetup for the 
    /// HelpFiles section to determine if they are to be installed.
    /// </summary>
    /// <returns>True is the help files are to be installed</returns>
    protected virtual bool IsHelpFilesSelected()
    {
      // Defaults to true, so a missing key, a missing value or any registry error all report that
      // help files are selected.
      bool installHelpFiles = true;

      // For example, the parts "App", "2.0" and "Pub" give the key name "App 2.0 Pub_is1" under
      // the Uninstall key opened below.
      string keyName = string.Format("{0} {1} {2}_is1", GetAppName(), GetAppVersion(), GetAppPublisher());
      string valueName = "Inno Setup: Deselected Components";

      try
      {
        RegistryKey key = Registry.LocalMachine.OpenSubKey(string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}", keyName));

        if (key != null)
        {
          string deselectedComponents = key.GetValue(valueName) as string;
          if (!string.IsNullOrEmpty(deselectedComponents))
          {
            // The value is a comma-separated list, and empty entries are dropped; for example,
            // "samples,HelpFiles" contains an entry matching "helpfiles" ignoring case, so the
            // result becomes false.
            foreach (var compoment in deselectedComponents.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
              if (compoment.Equals(_helpDirName, StringComparison.CurrentCultureIgnoreCase))
              {
                installHelpFiles = false;
                break;
              }
            }
          }
        }
      }
      catch
      { }

      return installHelpFiles;
    }

    public int IdBmpSplash(out uint pIdBmp)
    {
      // The splash bitmap and the About box icon both report the same resource id.
      pIdBmp = 101;
      return VSConstants.S_OK;
    }

    public int IdIcoLogoForAboutbox(out uint pIdIco)
    {
      pIdIco = 101;
      return VSConstants.S_OK;
    }

    public int OfficialName(out string pbstrName)
    {
      pbstrName = ProductName();
      return VSConstants.S_OK;
    }

    public int ProductDetails(out string pbstrProductDetails)
    {
      pbstrProductDetails = ProductDescription();
      return VSConstants.S_OK;
    }

    public int ProductID(out string pbstrPID)
    {
      pbstrPID = ProductIdentifier();
      return VSConstants.S_OK;
    }

    internal void SubscribeBuildEvents()
    {
      // Initialize must run before MarkFirstLoadComplete, and both run before build events are
      // hooked. This is reached from BroadcastMessageListener once a solution has opened.
      var uiService = (IUIService)GetService(typeof(IUIService));
      GetAddinHost().Initialize(uiService);
      GetAddinHost().MarkFirstLoadComplete();

      _buildEvents = ((DTE)GetAddinHost().Dte()).Events.BuildEvents;
      var onBuildBeginEventHandler = Data.Linq.Vs.DatabaseNameValidator.CreateEventHandler(GetAddinHost().Dte());
      // The validator may return no handler, in which case the build events are left unsubscribed.
      if (onBuildBeginEventHandler != null)
        _buildEvents.OnBuildBegin += onBuildBeginEventHandler;
    }

    protected _DTE WaitForDte()
    {
      // Polls at most 10 times: i goes 9, 8, ..., 0, sleeping 100 ms each time, then --i gives -1
      // and the loop stops. That is about one second of blocking on the calling thread at worst.
      int i = 10;
      while (!_dTEInitialized && --i > -1)
        Thread.Sleep(100);

      // If initialization has not finished within the wait, this returns whatever
      // _applicationObject holds, possibly null.
      return _applicationObject;
    }
  }

  /// <summary>
  /// Receives shell broadcast messages for the package and triggers SubscribeBuildEvents on the
  /// first solution-opened message that arrives while a DTE service is available.
  /// </summary>
  internal class BroadcastMessageListener : IVsBroadcastMessageEvents
  {
    private AddinPackageBase _connect;
    /// <summary>
    /// Once true it never resets, so build events are subscribed at most once per listener
    /// instance.
    /// </summary>
    private bool _solutionOpened;

    private const int UI_SHELL_SOLUTION_OPENED_MSG = 28;
    object lockObj= new object();

    public BroadcastMessageListener(AddinPackageBase connect)
    {
      _connect = connect;
    }


    public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
    {
      // Unlocked early check that skips all work after the first subscription. The check is
      // repeated inside the lock so two concurrent messages cannot both subscribe.
      if (!_solutionOpened)
      {
        if (msg == UI_SHELL_SOLUTION_OPENED_MSG)
        {
          System.IServiceProvider serviceProvider = _connect;
          // Subscription waits until the package can return an EnvDTE.DTE; a solution-opened
          // message without one is ignored, and a later message can retry.
          if (serviceProvider != null && serviceProvider.GetService(typeof(EnvDTE.DTE)) is EnvDTE.DTE)
          {
            lock (lockObj)
            {
              if(!_solutionOpened)
              {
                //Solution has been completely loaded to the environment
                _solutionOpened = true;
                _connect.SubscribeBuildEvents();
              }
            }
          }
        }
      }

      return VSConstants.S_OK;
    }
  }
}
