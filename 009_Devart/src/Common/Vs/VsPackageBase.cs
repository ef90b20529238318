/*
 * Provides a base for Visual Studio async packages that wires a fixed set of menu commands to an
 * add-in supplied by the derived class, and reports product details to the shell through
 * IVsInstalledProduct. InitializeAsync runs on the main thread. It registers the commands, with
 * visibility computed once from the add-in's capability flags and installed-component checks,
 * subscribes to shell broadcast messages, and stores the DTE object last. Dispose removes the
 * broadcast subscription using the cookie saved during initialization. Other code can wait briefly
 * for the DTE through GetDteWhenReady, and ConnectBuildEvents hooks a designer handler onto build
 * start.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms.Design;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using Devart.Common.Addin;
using Devart.Common.Design;
using Devart.Data.Linq.Vs;
using Microsoft.Win32;

namespace Devart.Common.Vs
{
public abstract class VsPackageBase : AsyncPackage, IVsInstalledProduct
{
	#region Fields

	private IVsShell _vsShell;
	/// <summary>
	/// Cookie returned by AdviseBroadcastMessages. Dispose passes it back to unsubscribe, so it
	/// must not change while _vsShell is non-null.
	/// </summary>
	private uint _vsShellCookie;

	/// <summary>
	/// Kept in a field so the EnvDTE event object stays referenced. If it were only a local, it
	/// could be collected and the OnBuildBegin handler would stop firing.
	/// </summary>
	private BuildEvents _buildEvents;
	private _DTE _dte;
	/// <summary>
	/// Set only after _dte is assigned at the end of InitializeAsync, and polled by
	/// GetDteWhenReady. _dte can still be null when this is true, if the service was unavailable.
	/// </summary>
	private bool _dteInited = false;

	/// <summary>
	/// Component name matched case-insensitively against the installer's deselected list in
	/// IsHelpFileSelected.
	/// </summary>
	private const string ComponentStr_HelpFiles = "helpfiles";

	#endregion Fields

	#region Properties

	protected abstract Guid CommandSetGuid { get; }

	protected abstract string ProductName { get; }

	protected abstract string ProductDescription { get; }

	protected abstract string ProductIdentifier { get; }

	internal abstract AddInBase Addin { get; }

	protected abstract string CompanyName { get; }

	protected abstract string ProductVersion { get; }

	protected abstract string ProductEdition { get; }

	#endregion Properties

	#region Constructor

	public VsPackageBase()
	: base()
	{
	}

	#endregion Constructor

	#region Methods

	protected override async System.Threading.Tasks.Task InitializeAsync(System.Threading.CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
	{
		await base.InitializeAsync(cancellationToken, progress);

		// The service lookups and command registration below run on the UI thread. The switch must
		// come after the base initialization and before every GetServiceAsync call here.
		await JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
		// The result is cast to OleMenuCommandService. If the service is missing or of another
		// type, mcs is null and no commands are registered, but the shell subscription and DTE
		// lookup below still run.
		IMenuCommandService mcs = (await GetServiceAsync(typeof(IMenuCommandService))) as OleMenuCommandService;
		if (mcs != null)
		{
		MenuCommand menuCommand;

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand256), new CommandID(CommandSetGuid, 256));
		// Visibility is fixed here at load. Nothing in this class updates it later, so changes to
		// the add-in flags or to installed components show only after the package loads again.
		menuCommand.Visible = IsHelpFileSelected();
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand512), new CommandID(CommandSetGuid, 512));
		menuCommand.Visible = Addin.SupportsDataSetWizard;
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand768), new CommandID(CommandSetGuid, 768));
		menuCommand.Visible = Addin.SupportsLinqUpgradeWizard;
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand1280), new CommandID(CommandSetGuid, 1280));
		menuCommand.Visible = Addin.SupportsUpgradeWizard;
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand1024), new CommandID(CommandSetGuid, 1024));
		menuCommand.Visible = Addin.SupportsDownload;
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand4864), new CommandID(CommandSetGuid, 4864));
		menuCommand.Visible = Addin.SupportsHelp;
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand1536), new CommandID(CommandSetGuid, 1536));
		// Commands 1536 and 2048 form a pair. 1536 shows only when the monitor is supported and
		// installed, and 2048 only when it is supported but not installed. When the monitor is
		// unsupported, both are hidden.
		if (!Addin.SupportsDbMonitor || !global::Devart.Common.Design.DbMonitorDesigner.IsDbMonitorInstalled())
			menuCommand.Visible = false;
		mcs.AddCommand(menuCommand);

		// Commands with no Visible assignment keep the MenuCommand default, which is visible.
		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand4608), new CommandID(CommandSetGuid, 4608));
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand1792), new CommandID(CommandSetGuid, 1792));
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand2048), new CommandID(CommandSetGuid, 2048));
		if (!Addin.SupportsDbMonitor || global::Devart.Common.Design.DbMonitorDesigner.IsDbMonitorInstalled())
			menuCommand.Visible = false;
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand2304), new CommandID(CommandSetGuid, 2304));
		// Hidden when the provider helper is disabled for this Visual Studio or when the helper's
		// condition already holds. It shows only when the helper is enabled and the condition is
		// false.
		if (!Addin.GetProviderHelper.EnableInCurrentVs || global::Devart.Common.Design.DownloadDialog.GetCondition(Addin.GetProviderHelper.DbToolsCondition))
			menuCommand.Visible = false;
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand4096), new CommandID(CommandSetGuid, 4096));
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand4352), new CommandID(CommandSetGuid, 4352));
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand5120), new CommandID(CommandSetGuid, 5120));
		menuCommand.Visible = Addin.IsTrialEdition;
		mcs.AddCommand(menuCommand);

		menuCommand = new MenuCommand(new EventHandler(this.OnMenuCommand5376), new CommandID(CommandSetGuid, 5376));
		menuCommand.Visible = Addin.IsDesignTimeOnly;
		mcs.AddCommand(menuCommand);
		}

		// Subscribed even when the menu service was missing; the listener is given this package.
		_vsShell = (await GetServiceAsync(typeof(IVsShell))) as IVsShell;
		if (_vsShell != null)
		{
			_vsShell.AdviseBroadcastMessages(new BroadcastMessageListener(this), out _vsShellCookie);
		}

		// A null service result casts to null. An object that is not _DTE throws
		// InvalidCastException here and leaves _dteInited false.
		_dte = (_DTE)(await GetServiceAsync(typeof(_DTE)));
		_dteInited = true;

	}

	/// <summary>
	/// Unadvises before base disposal and clears _vsShell, so a second Dispose call does not
	/// unadvise again.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if(_vsShell != null)
		{
			_vsShell.UnadviseBroadcastMessages(_vsShellCookie);
			_vsShell = null;
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Runs the add-in's first-load check with the UI service, then resets the flag so the check is
	/// not repeated. It then attaches the designer hook to build start. A null hook attaches
	/// nothing, and calling this twice attaches a second handler.
	/// </summary>
	internal void ConnectBuildEvents()
	{
		IUIService UIService = (IUIService)GetService(typeof(IUIService));

		Addin.CheckFirstLoad(UIService);
		Addin.ResetFirstLoad();

		_buildEvents = Addin.GetDte.Events.BuildEvents;
		_dispBuildEvents_OnBuildBeginEventHandler buildEventHandler = LinqDesignerHook.CreateDesignerHandler(Addin.GetDte);
		if (buildEventHandler != null)
			_buildEvents.OnBuildBegin += buildEventHandler;
	}

	/// <summary>
	/// The bitmap and icon requests return the same resource id, and both always report success.
	/// </summary>
	public int IdBmpSplash(out uint uiResourceId)
	{
		uiResourceId = 101;
		return VSConstants.S_OK;
	}

	///// IdIcoLogoForAboutbox /////////////////////////////////////////////

	public int IdIcoLogoForAboutbox(out uint uiResourceId)
	{
		uiResourceId = 101;
		return VSConstants.S_OK;
	}

	///// OfficialName /////////////////////////////////////////////////////

	/// <summary>
	/// Product name.
	/// </summary>
	public int OfficialName(out string pbstrName)
	{
		pbstrName = ProductName;
		return VSConstants.S_OK;
	}

	///// ProductDetails ///////////////////////////////////////////////////

	/// <summary>
	/// Product details.
	/// </summary>
	public int ProductDetails(out string pbstrProductDetails )
	{
		pbstrProductDetails = ProductDescription;
		return VSConstants.S_OK;
	}

	///// ProductID ////////////////////////////////////////////////////////

	/// <summary>
	/// Product ID.
	/// </summary>
	public int ProductID(out string pbstrPID)
	{
		pbstrPID = ProductIdentifier;
		return VSConstants.S_OK;
	}

	/// <summary>
	/// Each handler forwards to one add-in method. Which command id reaches which handler is set
	/// only in InitializeAsync.
	/// </summary>
	protected void OnMenuCommand256(object sender, EventArgs e)
	{
		Addin.ShowHelp();
	}

	protected void OnMenuCommand512(object sender, EventArgs e)
	{
		Addin.ShowToolWindow();
	}

	protected void OnMenuCommand768(object sender, EventArgs e)
	{
		Addin.StartDataSetWizard();
	}

	protected void OnMenuCommand1280(object sender, EventArgs e)
	{
		Addin.Initialize();
	}

	protected void OnMenuCommand1024(object sender, EventArgs e)
	{
		Addin.RunUpgradeWizard();
	}

	protected void OnMenuCommand4864(object sender, EventArgs e)
	{
		Addin.RunLinqUpgradeWizard();
	}

	protected void OnMenuCommand1536(object sender, EventArgs e)
	{
		Addin.OpenDbMonitor();
	}

	protected void OnMenuCommand4608(object sender, EventArgs e)
	{
		Addin.InitializeCommands();
	}

	protected void OnMenuCommand1792(object sender, EventArgs e)
	{
		Addin.OpenHomePage();
	}

	protected void OnMenuCommand2048(object sender, EventArgs e)
	{
		Addin.OpenDbMonitorDownload();
	}

	protected void OnMenuCommand2304(object sender, EventArgs e)
	{
		Addin.OpenDbToolsDownload();
	}

	protected void OnMenuCommand4096(object sender, EventArgs e)
	{
		Addin.OpenDefaultHtmlEditor();
	}

	protected void OnMenuCommand4352(object sender, EventArgs e)
	{
		Addin.ShowAboutDialog();
	}

	protected void OnMenuCommand5120(object sender, EventArgs e)
	{
		Addin.OpenSupportPage();
	}

	protected void OnMenuCommand5376(object sender, EventArgs e)
	{
		Addin.OpenForum();
	}

	#region Installed components

	/// <summary>
	/// Returns false only when the product's uninstall entry under HKLM lists the help component as
	/// deselected. A missing key, a missing or non-string value, an empty list or any exception
	/// leaves the result true. With company "Acme", version "2.0" and edition "Pro", the key name
	/// is "Acme 2.0 Pro_is1".
	/// </summary>
	protected virtual bool IsHelpFileSelected()
	{
		bool result = true;

		// Getting product name
		string productName = String.Format("{0} {1} {2}_is1", CompanyName, ProductVersion, ProductEdition);
		string innoDeselectedValueName = "Inno Setup: Deselected Components";

		string uninstallKeyForProduct = String.Format("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{0}", productName);	// Uninstall info LocalMachine registry key path

		try
		{
			// Checking registry key exists
			RegistryKey uninstallRegKeyForProduct = Registry.LocalMachine.OpenSubKey(uninstallKeyForProduct);
			if (uninstallRegKeyForProduct != null)
			{
				string deselectedComponents = uninstallRegKeyForProduct.GetValue(innoDeselectedValueName) as string;

				if (!String.IsNullOrEmpty(deselectedComponents))
				{
					// Example: "samples,,HelpFiles" splits into "samples" and "HelpFiles", with
					// the empty entry dropped. The second matches ignoring case, so the result is
					// false. Entries are not trimmed, so " helpfiles" would not match.
					string[] deselectedComponentsList = deselectedComponents.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					foreach (string s in deselectedComponentsList)
					{
						if (s.Equals(ComponentStr_HelpFiles, StringComparison.CurrentCultureIgnoreCase))
						{
							result = false;
							break;
						}
					}
				}
			}
		}
		catch { }
		return result;
	}

	/// <summary>
	/// Waits at most about one second for InitializeAsync to store the DTE. The counter goes from 9
	/// down to 0, giving ten 100 ms sleeps, and the loop stops at -1. It blocks the calling thread
	/// and returns _dte whether or not initialization has finished, so the result may be null.
	/// </summary>
	protected EnvDTE._DTE GetDteWhenReady()
	{
		int counter = 10;
		while (!_dteInited && --counter > -1)
			System.Threading.Thread.Sleep(100);

	  return _dte;
	}

	#endregion Installed components

	#endregion Methods

}
}
