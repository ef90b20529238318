/*
 * Supplies the shared logic behind a data provider's Visual Studio menu commands: help, wizards,
 * external pages, the about box and first-load toolbox setup. Derived classes supply the settings
 * object, provider helper, dialog form and command setup, while the base reads product strings and
 * registry paths from the settings created in the constructor. Every IDE call goes through the
 * lazily resolved DTE object, which comes from an injected delegate when one is given and from the
 * global service otherwise. CheckFirstLoad must run before ResetFirstLoad, because only it stores
 * the registry key that ResetFirstLoad writes to.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Diagnostics;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Devart.Common.Design;
using EnvDTE;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using Process = System.Diagnostics.Process;
using Devart.Data;
using Devart.Data.Design;
using System.Web.UI.Design;
using System.Xml.Serialization;

using Devart.Common.Wizards;
using Devart.Common;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Help.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;
using System.ComponentModel;
using IHelp = Microsoft.VisualStudio.Help.Interop.IHelp;

namespace Devart.Common.Addin
{
  /// <summary>
  /// Base for the per-provider command host; each provider fills in the abstract members, and the
  /// virtual Supports flags default to enabling every command.
  /// </summary>
  internal abstract class AddInBase
  {
    public abstract DbToolsProviderHelper GetProviderHelper { get; }

    internal abstract void InitializeCommands();
    internal abstract void Initialize();

    private EnvDTE._DTE _dte;
    private System.Func<EnvDTE._DTE> dteProvider;
    /// <summary>
    /// Resolved once and then cached, with the injected delegate taking priority over the global
    /// service lookup; a null result is not cached, so the next access tries again.
    /// </summary>
    internal EnvDTE._DTE GetDte { get { if (_dte == null) { if (dteProvider != null) { _dte = dteProvider(); } else { _dte = (EnvDTE._DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE._DTE)); } } return _dte; } }
    internal abstract AddInSettings CreateSettings();
    protected abstract Form CreateDialogForm();
    private AddInSettings addInAPI;

    /// <summary>
    /// CreateSettings is called from the base constructor, so it runs before the derived
    /// constructor body; overrides must not depend on fields that body assigns.
    /// </summary>
    public AddInBase(Func<_DTE> dteProvider = null)
    {
      this.dteProvider = dteProvider;
      addInAPI = CreateSettings();
    }

    internal virtual void ShowHelp()
    {
      // Picks a help viewer by IDE version and returns once one is opened. Any case that cannot
      // open local help breaks out to the web documentation address built here, which uses the
      // full version string, or the short one when that is empty.
      VisualStudioVersion ic = DesignUtilities.DetectVisualStudioVersion();
      IHelp ele = null;
      string s = string.Format("http://www.vendor.example/dotconnect/{0}/docs/", 
        (string.IsNullOrEmpty(addInAPI.VSFullVersion) ? addInAPI.VSVersion : addInAPI.VSFullVersion));

      switch (ic)
      {
        case VisualStudioVersion.Vs2008:
        case VisualStudioVersion.Vs2010:
          // Older IDEs expose a help object through DTE; if it is missing, control breaks out to
          // the web fallback.
          ele = this.GetDte.GetObject("Help") as IHelp;
          if (ele != null)
          {
            if (ic == VisualStudioVersion.Vs2010)
              ele.DisplayTopicFromURL(string.Format("ms-xhelp:///?method=f1&query=devart.dotconnect.{0}&product=vs&productversion=100&locale=en-us", addInAPI.VSVersion));
            else
              ele.DisplayTopicFromURL(string.Format("ms-help://Devart.Data.{0}/dc{0}/Overview.html", addInAPI.VSVersion));
            return;
          }
          break;
        case VisualStudioVersion.Vs2012:
        case VisualStudioVersion.Vs2013:
        case VisualStudioVersion.Vs2015:
        case VisualStudioVersion.Vs2017:
        case VisualStudioVersion.Vs2019:
        case VisualStudioVersion.Vs2022:
          string appparam = "/catalogName VisualStudio{0} /helpQuery method=f1&query=devart.dotconnect.{1}&locale=en-us";
          // Catalog number: Vs2015 gives 14, Vs2013 gives 12 and Vs2012 gives 11, while Vs2017,
          // Vs2019 and Vs2022 all get 15.
          appparam = string.Format(appparam,
            ic == VisualStudioVersion.Vs2015 ? 14 : ic == VisualStudioVersion.Vs2013 ? 12 : ic == VisualStudioVersion.Vs2012 ? 11 : 15,
            addInAPI.VSVersion);

          // The help registry subkey follows the same mapping, with the newer versions sharing the
          // last entry; the viewer is launched only when its executable exists and the provider's
          // help catalog is installed.
          Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format(@"SOFTWARE\Microsoft\Help\{0}",
            ic == VisualStudioVersion.Vs2015 ? "v2.2" : ic == VisualStudioVersion.Vs2013 ? "v2.1" : ic == VisualStudioVersion.Vs2012 ? "v2.0" : "v2.3"));

          if (regKey != null)
          {
            string viewerPath = (string)regKey.GetValue("AppRoot");
            regKey.Close();
            if (!string.IsNullOrEmpty(viewerPath))
            {
              viewerPath = Path.Combine(viewerPath, "HlpViewer.exe");
              if (File.Exists(viewerPath) && DesignUtilities.IsHelpCatalogInstalled(ic, addInAPI.ProviderShortDescription, addInAPI.ProvHelpMajorVer))
              {
                Process.Start(viewerPath, appparam);
                return;
              }
            }
          }
          break;
      }
      // Reached when local help is unavailable or the version is not listed; the address is handed
      // to the shell to open.
      Process.Start(s);
    }

    internal void ShowToolWindow()
    {
      // The DTE object is queried as a COM service provider to reach the shell, which locates the
      // tool window by its fixed GUID; nothing is shown when no frame comes back.
      ServiceProviderAdapter o = (object)this.GetDte as ServiceProviderAdapter;
      
      Guid sid_IVsUiShell = typeof(IVsUIShell).GUID;
      IVsUIShell vsUIShell = (IVsUIShell)o.GetService(ref sid_IVsUiShell, ref sid_IVsUiShell);

      IVsWindowFrame frame;
      Guid toolWindowGuid = new Guid("74628d84-f8f6-41ba-aef2-7aeea57b3267");

      vsUIShell.FindToolWindow(0x80000, ref toolWindowGuid, out frame);
      if (frame != null)
        frame.Show();
    }
    internal void StartDataSetWizard()
    {
      try
      {
        IDesignerHost designerHost;
        IIdeProject sel;
        string defLanguage;
        // Resolves the designer host, the active project and its default language from the IDE;
        // all three feed the wizard launcher.
        VsIdeProject.GetCurrentProject((DTE)GetDte, out designerHost, out sel, out defLanguage);
        if (sel == null)
        {
          MessageBox.Show("Unable to start wizard. No project selected.", CreateSettings().ProviderShortDescription, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }

        string dswServiceName;
        // The helper service name comes from the provider's machine-wide registry key and stays
        // null when that key is missing.
        using (Microsoft.Win32.RegistryKey tk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(addInAPI.RegistryPath))
          dswServiceName = tk == null ? null : (string)tk.GetValue("DswHelperServiceNET2", null);

        global::Devart.Data.Design.DataSetWizardLauncherService.ActivateDataSetWizard(
          designerHost, sel, new VsIde((DTE)GetDte), defLanguage, null, null, dswServiceName);
      }
      catch (Exception e)
      {
        // Any failure, including one from the launcher, is reported in a message box titled with
        // the provider description instead of propagating into the IDE command.
        MessageBox.Show(e.Message, CreateSettings().ProviderShortDescription, MessageBoxButtons.OK, MessageBoxIcon.Stop);
      }
    }
    internal void OpenDbMonitor()
    {
      // Starts the monitor only when it is installed; otherwise the command does nothing.
      if(global::Devart.Common.Design.DbMonitorDesigner.IsDbMonitorInstalled())
        Process.Start(global::Devart.Common.Design.DbMonitorDesigner.MonitorLocation);
    }
    internal void OpenHomePage()
    {
      // Falls back to a fixed home address when the settings give none.
      Process.Start(string.IsNullOrEmpty(addInAPI.EasyStartSite) ? "http://www.vendor.example" : addInAPI.EasyStartSite);
    }
    internal void OpenDbMonitorDownload()
    {
      Process.Start("http://www.vendor.example/dbmonitor/dbMon3.exe");
    }
    internal void OpenDefaultHtmlEditor()
    {
      // Runs the command registered for opening HTML files, with the examples address appended;
      // when that registry key is absent, the address goes to the shell instead.
      RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\htmlfile\shell\open\command");
      string args = addInAPI.AddInHelpUrlExamples;
      if (rk != null)
      {
        args = (string)rk.GetValue("") + " " + args;
        rk.Close();
        CommonUtilities.RunProcess(args, CommonUtilities.ProcessWindowMode.Normal, true, 0);
      }
      else
      {
        Process.Start(args);
      }
    }
    internal void OpenSupportPage()
    {
      Process.Start(addInAPI.AddInHelpUrlRelNotes);
    }
    internal void OpenForum()
    {
      Process.Start(addInAPI.AddInHelpUrlOrderNow);
    }
    internal void OpenDbToolsDownload()
    {
      Process.Start(GetProviderHelper.DownloadDbToolsUrl);
    }
    internal void ShowAboutDialog()
    {
      // A derived class may return null, in which case no dialog is shown.
      Form f = CreateDialogForm();
      if (f != null)
        f.ShowDialog();
    }

    protected virtual void ShowDownloadDialog(IUIService uiService)
    {
      // The dialog is offered only for a provider enabled in this IDE, in a supported studio, in
      // design mode, and in an instance not started with an Embedding command-line argument.
      if (!GetProviderHelper.EnableInCurrentVs)
        return;

      bool suppress = GetDte.SuppressUI;
      if (DatabaseTools.GetIsSupportedStudio() && GetDte.Mode == vsIDEMode.vsIDEModeDesign && !GetDte.CommandLineArguments.Contains("Embedding"))
      {
        DownloadDialog dd = new DownloadDialog(GetProviderHelper.DownloadDbToolsUrl, GetProviderHelper.DbToolsDescription, GetProviderHelper.ProviderFullDescription,
                                               GetProviderHelper.DbToolsDontShowKey + "AddIn", GetProviderHelper.DbToolsCondition, GetProviderHelper.DbToolsHelpUrl, (DTE)GetDte, GetProviderHelper.ProviderHasDeveloperEdition);
        // Even then it is skipped when the user ticked the don't-show option, when the DB tools
        // condition already holds, or when the active window check declines.
        if (!dd.GetDontShowDialog() && !DownloadDialog.GetCondition(GetProviderHelper.DbToolsCondition) && dd.ShouldShowOnActiveWindow())
        {
          dd.ShowDialog(uiService.GetDialogOwnerWindow());
        }
      }
    }

    internal void CheckFirstLoad(IUIService uiService)
    {
      // Design mode is flagged before the version check, so it is set on every IDE version, while
      // Vs2015 and later skip both the toolbox step and the download dialog.
      Utils.DesignMode = true;
      if (DesignUtilities.DetectVisualStudioVersion() >= VisualStudioVersion.Vs2015)
        return;

      RegistryKey regKey = Registry.CurrentUser.CreateSubKey(addInAPI.RegistryPath);
      // The flag is stored per IDE version, under the value name plus the DTE version string; a
      // missing value reads as "1", so a fresh install counts as a first load.
      string s = (string)regKey.GetValue(AddInBase.FirstLoadValueName + GetDte.Version, "1");
      if (s == "1")
      {
        AddToolboxComponents(GetDte, addInAPI.ToolBoxCategory, addInAPI.ToolBoxComponents);
        // Kept in the static field so that ResetFirstLoad can clear the flag later; the key is
        // left open for that.
        firstLoadKey = regKey;
      }

      // Show the dialog anyway
      ShowDownloadDialog(uiService);
    }

    internal void ResetFirstLoad()
    {
      // Writes "0" only when CheckFirstLoad found a first load; otherwise it does nothing.
      if (firstLoadKey != null)
        firstLoadKey.SetValue(AddInBase.FirstLoadValueName + GetDte.Version, "0");
    }

    /// <summary>
    /// Each component line is a type name, optionally followed by comma-separated assembly names;
    /// for example "Ns.Conn, Ns.Asm" gives the type "Ns.Conn" looked up in "Ns.Asm". Any exception,
    /// including the one for an empty component list, ends in a single warning box.
    /// </summary>
    void AddToolboxComponents(_DTE dte, string category, string[] components)
    {
      try
      {
        ServiceProviderAdapter serviceProvider = (object)dte as ServiceProviderAdapter;

        System.Guid sid_IVSToolboxServices = typeof(IToolboxService).GUID;

        IToolboxService toolboxService =
          (IToolboxService)serviceProvider.GetService(ref sid_IVSToolboxServices, ref sid_IVSToolboxServices);

        VisualStudioVersion v = DesignUtilities.DetectVisualStudioVersion();

        if (components.Length == 0)
        {
          throw new ArgumentException("No components specified.");
        }

        // Caches the loaded assembly under each name, including null for a failed load, so each
        // name is resolved once per call.
        Hashtable ht = new Hashtable();
        foreach (string line in components)
        {
          int commaIndex = line.IndexOf(',');
          string typeName;
          string[] assemblies;
          if (commaIndex >= 0)
          {
            typeName = line.Substring(0, commaIndex).Trim();
            assemblies = line.Substring(commaIndex + 1).Trim().Split(',');
          }
          else
          {
            typeName = line;
            assemblies = new string[] { "" };
          }

          foreach (string assemblyName in assemblies)
          {
            Assembly asm;
            if ((asm = (Assembly)ht[assemblyName]) == null)
            {
              // A bare name has no directory part, so it loads by partial name; on Vs2017 the name
              // is instead turned into a DLL path under the common program files folder and loaded
              // from there.
              string assemblyPath = Path.GetDirectoryName(assemblyName);
              if (v == VisualStudioVersion.Vs2017)
              {
                assemblyPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"devart\dotConnect\NET2"), assemblyName + ".dll");
              }

              if (assemblyPath == null || assemblyPath.Length == 0)
              {
                asm = Assembly.LoadWithPartialName(assemblyName);
              }
              else
              {
                try
                {
                  asm = Assembly.Load(AssemblyName.GetAssemblyName(assemblyPath));
                }
                catch
                {
                  asm = null;
                }
              }
              ht.Add(assemblyName, asm);
            }

            // A name that fails to load, or whose assembly lacks the type, is skipped silently.
            if (asm == null)
              continue;

            Type t = asm.GetType(typeName);
            if (t == null)
              continue;

            Type toolboxItemType = typeof(ToolboxItem);
            object[] attributes = t.GetCustomAttributes(typeof(ToolboxItemAttribute), true);
            // A type's own toolbox item class is honoured unless it is the web control item, which
            // is replaced by the plain ToolboxItem.
            if (attributes != null && attributes.Length > 0)
            {
              if (((ToolboxItemAttribute)attributes[0]).ToolboxItemType != typeof(WebControlToolboxItem))
                toolboxItemType = ((ToolboxItemAttribute)attributes[0]).ToolboxItemType;
            }

            ToolboxItem item = CreateToolboxItem(toolboxItemType, t);

            // A matching item is removed before the add, so a rerun re-adds the item rather than
            // relying on the add alone.
            toolboxService.RemoveToolboxItem(item);
            toolboxService.AddToolboxItem(item, category);
          }
        }

        // Selects the target category by exact name match when the toolbox lists it.
        foreach (string categoryName in toolboxService.CategoryNames)
        {
          if (categoryName == category)
          {
            toolboxService.SelectedCategory = categoryName;
            break;
          }
        }
      }
      catch
      {
        MessageBox.Show(AddInBase.ToolboxErrorMessage, AddInBase.WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }
    internal void RunUpgradeWizard()
    {
      try
      {
        IDesignerHost designerHost;
        IIdeProject sel;
        string defLanguage;
        VsIdeProject.GetCurrentProject((DTE)GetDte, out designerHost, out sel, out defLanguage);
        if (sel == null)
        {
          MessageBox.Show("Unable to start wizard. No project selected.", CreateSettings().ProviderShortDescription, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }
        LaunchUpgradeWizard(designerHost, sel, defLanguage);
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message, CreateSettings().ProviderShortDescription, MessageBoxButtons.OK, MessageBoxIcon.Stop);
      }
    }
    /// <summary>
    /// Virtual hook with the migration wizard launch as the default; a provider can override it to
    /// start a different wizard for the same project.
    /// </summary>
    protected virtual void LaunchUpgradeWizard(IDesignerHost designerHost, IIdeProject project, string defLanguage)
    {
      global::Devart.Data.Oracle.Wizards.OracleMigrWizardLauncherService.ActivateMigrationWizard(GetDte, designerHost, project, defLanguage);
    }

    internal void RunLinqUpgradeWizard()
    {
      try
      {
        IDesignerHost designerHost;
        IIdeProject sel;
        string defLanguage;
        VsIdeProject.GetCurrentProject((DTE)GetDte, out designerHost, out sel, out defLanguage);
        if (sel == null)
        {
          MessageBox.Show("Unable to start Linq Upgrade Wizard. No project selected.", CreateSettings().ProviderShortDescription, MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }

        LinqUpgWizardLauncherService.ActivateLinqUpgradeWizard(GetDte, designerHost, sel, defLanguage);
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message, CreateSettings().ProviderShortDescription, MessageBoxButtons.OK, MessageBoxIcon.Stop);
      }
    }

    internal virtual bool SupportsUpgradeWizard { get { return true; } }
    internal virtual bool SupportsLinqUpgradeWizard { get { return true; } }
    internal virtual bool SupportsDataSetWizard { get { return true; } }
    internal virtual bool SupportsDbMonitor { get { return true; } }
    internal virtual bool SupportsHelp { get { return true; } }
    internal virtual bool SupportsDownload { get { return true; } }
    internal virtual bool IsTrialEdition { get { return false; } }
    internal virtual bool IsDesignTimeOnly { get { return false; } }

    /// <summary>
    /// A custom item type is created with its parameterless constructor and is not bound to the
    /// component type; only the plain ToolboxItem receives the type.
    /// </summary>
    protected virtual ToolboxItem CreateToolboxItem(Type toolBoxItemType, Type type)
    {
      if (toolBoxItemType != typeof(ToolboxItem))
        return (ToolboxItem)Activator.CreateInstance(toolBoxItemType);

      return new ToolboxItem(type);
    }

    private const string FirstLoadValueName = "FirstLoad";
    /// <summary>
    /// Static, so the key stored by CheckFirstLoad is shared by all instances in the process.
    /// </summary>
    private static Microsoft.Win32.RegistryKey firstLoadKey = null;
    private const string ToolboxErrorMessage =
    "Failed to add data provider components to toolbox.\n" +
    "Use 'Customize Toolbox...' dialog to add them manually.";
    private const string WarningCaption = "Warning";
  }
}
