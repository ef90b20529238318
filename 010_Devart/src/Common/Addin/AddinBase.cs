/*
 * Base class for a Visual Studio add-in that drives a data provider's design-time features: it
 * resolves the IDE automation object, opens help, tool window, wizards and web links, and adds the
 * provider's components to the toolbox on first load. Derived classes supply the settings, command
 * registration and dialog form, and can override the virtual feature flags and hooks. Settings are
 * loaded once in the constructor and read by most members. Toolbox setup runs in Initialize, and
 * MarkFirstLoadComplete must be called afterwards to record that it has run for the current IDE
 * version.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.VisualStudio.Help.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using Devart.Common.Design;
using Devart.Common.Wizards;
using Devart.Data.Design;

namespace Devart.Common.Addin
{
  internal abstract class AddinBase
  {
    /// <summary>
    /// Settings returned by LoadSettings during construction; supplies names, links, registry path
    /// and toolbox components for the other members.
    /// </summary>
    private AddinSettings data;
    private EnvDTE._DTE envDTE;
    private Func<EnvDTE._DTE> envDTEFactory;
    /// <summary>
    /// Static, so it is shared by every instance; Initialize sets it only when a first load is
    /// detected, and MarkFirstLoadComplete writes to it.
    /// </summary>
    private static RegistryKey firstLoadKey;
    private const string FirstLoadValueName = "FirstLoad";
    private const string ToolboxErrorMessage = "Failed to add data provider components to toolbox.\nUse 'Customize Toolbox...' dialog to add them manually.";
    private const string WarningCaption = "Warning";

    internal abstract void RegisterCommands();
    internal abstract void UnregisterCommands();
    internal abstract AddinSettings LoadSettings();
    protected abstract Form CreateDialogForm();

    #region Provider
    /// <summary>
    /// Resolved lazily on first access: an injected factory takes precedence over the shell's
    /// global service. A non-null result is cached for later calls; a null result is looked up
    /// again on the next access.
    /// </summary>
    internal EnvDTE._DTE Dte {
      get {
        if (envDTE == null) {
          if (envDTEFactory != null)
            envDTE = envDTEFactory();
          else
            envDTE = (EnvDTE._DTE)Package.GetGlobalService(typeof(EnvDTE._DTE));
        }
        return envDTE;
      }
    }
    #endregion

    #region Setup
    /// <summary>
    /// LoadSettings is abstract and is called here, so a derived override runs before the derived
    /// constructor body and must not rely on state that body sets.
    /// </summary>
    public AddinBase(Func<EnvDTE._DTE> envDteFactory = null) {
      this.envDTEFactory = envDteFactory;
      data = LoadSettings();
    }
    #endregion

    #region Help
    /// <summary>
    /// Picks a help mechanism by IDE version: the IDE help object for Vs2008 and Vs2010, the local
    /// help viewer for Vs2012 through Vs2022, and the web documentation URL otherwise or whenever a
    /// local option is unavailable.
    /// </summary>
    internal virtual void ShowHelp() {
        DesignVersion validModifier = DesignEnvironment.GetVersion();
        IHelp help = null;
        // The URL segment is the release version when one is set, otherwise the short product
        // name.
        string helpUrl = String.Format("http://www.vendor.example/dotconnect/{0}/docs/", !String.IsNullOrEmpty(data.ReleaseVersionUrl) ? data.ReleaseVersionUrl : data.ShortName);
        if (validModifier == DesignVersion.Vs2008 || validModifier == DesignVersion.Vs2010)
        {
            help = ((EnvDTE.DTE)Dte).GetObject("Help") as IHelp;
            if (help != null)
            {
                if (validModifier == DesignVersion.Vs2010)
                    help.DisplayTopicFromURL(String.Format("ms-xhelp:///?method=f1&query=devart.dotconnect.{0}&product=vs&productversion=100&locale=en-us", data.ShortName));
                else
                    help.DisplayTopicFromURL(String.Format("ms-help://Devart.Data.{0}/dc{0}/Overview.html", data.ShortName));
            }
            else
            {
                Process.Start(helpUrl);
            }
        }
        else if (validModifier < DesignVersion.Vs2012 || validModifier > DesignVersion.Vs2022)
        {
            Process.Start(helpUrl);
        }
        else
        {
            string commandFormat = "/catalogName VisualStudio{0} /helpQuery method=f1&query=devart.dotconnect.{1}&locale=en-us";
            // Maps the version to a help catalog number: Vs2015 gives 14, Vs2013 gives 12, Vs2012
            // gives 11, and any other version in range (Vs2017 and later) gives 15, so with short
            // name "X" on Vs2013 the arguments read "/catalogName VisualStudio12 ...
            // query=devart.dotconnect.X".
            int catalogIndex = validModifier == DesignVersion.Vs2015 ? 14 : validModifier == DesignVersion.Vs2013 ? 12 : validModifier == DesignVersion.Vs2012 ? 11 : 15;
            string commandLine = String.Format(commandFormat, catalogIndex, data.ShortName);
            RegistryKey helpKey = Registry.LocalMachine;
            string keyName = "SOFTWARE\\Microsoft\\Help\\{0}";
            // Help viewer registry key follows the same mapping: v2.2, v2.1, v2.0, and v2.3 for
            // the remaining versions.
            string keyValue = DesignVersion.Vs2015 == validModifier ? "v2.2" : DesignVersion.Vs2013 == validModifier ? "v2.1" : DesignVersion.Vs2012 == validModifier ? "v2.0" : "v2.3";
            RegistryKey keyRoot = helpKey.OpenSubKey(String.Format(keyName, keyValue));
            if (keyRoot != null)
            {
                string path = (string)keyRoot.GetValue("AppRoot");
                keyRoot.Close();
                if (!String.IsNullOrEmpty(path))
                {
                    path = Path.Combine(path, "HlpViewer.exe");
                    // The viewer is started only if its executable exists and the product's help
                    // is installed for this version; every other path falls through to the web URL
                    // below.
                    if (File.Exists(path) && DesignEnvironment.IsHelpInstalled(validModifier, data.ProductName, data.BuildDate))
                    {
                        Process.Start(path, commandLine);
                        return;
                    }
                }
            }
            Process.Start(helpUrl);
        }
    }
    #endregion

    #region ToolWindow
    /// <summary>
    /// FTW_fForceCreate makes the shell create the tool window if it does not exist yet, so the
    /// frame is normally available to show.
    /// </summary>
    internal void ShowToolWindow() {
      IOleServiceProvider serviceProvider = Dte as IOleServiceProvider;
      Guid shellGuid = typeof(IVsUIShell).GUID;
      IVsUIShell uiShell = (IVsUIShell)serviceProvider.QueryService(ref shellGuid, ref shellGuid);
      IVsWindowFrame frame;
      Guid toolWindowGuid = new Guid("74628d84-f8f6-41ba-aef2-7aeea57b3267");
      uiShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fForceCreate, ref toolWindowGuid, out frame);
      if (frame != null)
        frame.Show();
    }
    #endregion

    #region DataSetWizard
    internal void ShowDataSetWizard() {
      try {
        IDesignerHost host;
        IIdeProject project;
        string dotnetfxVersion;
        // Fills the designer host, current project and target framework version from the active
        // IDE selection; project is null when nothing is selected.
        VsIdeProject.GetCurrentProject(Dte, out host, out project, out dotnetfxVersion);
        if (project == null)
          System.Windows.Forms.MessageBox.Show("Unable to start wizard. No project selected.", LoadSettings().ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        else {
          string path;
          using (RegistryKey key = Registry.LocalMachine.OpenSubKey(data.RegistryPath))
            path = key == null ? null : (string)key.GetValue("DswHelperServiceNET2", null);
          DataSetWizardLauncherService.ActivateDataSetWizard(host, project, new VsIde(Dte), dotnetfxVersion, null, null, path);
        }
      } catch (Exception ex) {
        // Any failure during lookup or launch is reported in a message box captioned with the
        // product name from freshly loaded settings, rather than propagating to the IDE.
        System.Windows.Forms.MessageBox.Show(ex.Message, LoadSettings().ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    #endregion

    #region Links
    /// <summary>
    /// Does nothing when the monitor is not installed.
    /// </summary>
    internal void OpenDbMonitor() {
      if (DbMonitorDesigner.IsDbMonitorInstalled())
        Process.Start(DbMonitorDesigner.MonitorLocation);
    }

    internal void OpenWebsite() {
      Process.Start(String.IsNullOrEmpty(data.DownloadLink) ? "http://www.vendor.example" : data.DownloadLink);
    }

    internal void OpenDbMonitorDownload() {
      Process.Start("http://www.vendor.example/dbmonitor/dbMon3.exe");
    }

    /// <summary>
    /// Prefers the registered command for opening HTML files, prefixing it to the samples path and
    /// launching the result through the shell; without that registry key the samples path is
    /// started directly.
    /// </summary>
    internal void OpenHtmlFile() {
      RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Classes\\htmlfile\\shell\\open\\command");
      string param = data.BlogSamples;
      if (key != null) {
        param = (string)key.GetValue("") + " " + param;
        key.Close();
        ShellLauncher.Launch(param, LaunchTarget.Shell, true, 0);
      } else
        Process.Start(param);
    }

    internal void OpenForumLink() {
      Process.Start(data.CommunityForum);
    }

    internal void OpenSupportLink() {
      Process.Start(data.SupportLink);
    }
    #endregion

    #region Dialog
    internal void OnClose() {
    }

    internal void ShowForm() {
      Form dialogForm = CreateDialogForm();
      if (dialogForm != null)
        dialogForm.ShowDialog();
    }
    #endregion

    #region Setup
    protected virtual void OnUiServiceSet(IUIService uiSvc) {
    }

    /// <summary>
    /// Marks design mode, then returns early for Vs2017 and later, so on those versions neither
    /// toolbox setup nor OnUiServiceSet runs.
    /// </summary>
    internal void Initialize(IUIService uiSvc) {
      Utils.DesignMode = true;
      if (DesignEnvironment.GetVersion() >= DesignVersion.Vs2017)
        return ;
      RegistryKey key = Registry.CurrentUser.CreateSubKey(data.RegistryPath);
      // The first-load flag is stored per IDE version and defaults to "1" when absent, so a new
      // IDE version triggers toolbox setup again.
      if ((string)key.GetValue(FirstLoadValueName + ((EnvDTE.DTE)Dte).Version, "1") == "1") {
        AddToolboxItems(Dte, data.ToolboxCategory, data.AssemblyNames);
        firstLoadKey = key;
      }
      OnUiServiceSet(uiSvc);
    }

    internal void MarkFirstLoadComplete() {
      if (firstLoadKey != null)
        firstLoadKey.SetValue(FirstLoadValueName + ((EnvDTE.DTE)Dte).Version, "0");
    }
    #endregion

    #region Toolbox
    /// <summary>
    /// Each component entry has the form "TypeName" or "TypeName, Assembly[,Assembly...]"; for
    /// example "Ns.Conn, AsmA" gives type "Ns.Conn" searched in assembly "AsmA", while a bare name
    /// is searched in the assembly named by an empty string. Any exception, including an empty
    /// component list, ends processing and shows one warning.
    /// </summary>
    private void AddToolboxItems(EnvDTE._DTE dteObj, string category, string[] components) {
      try {
        IOleServiceProvider serviceProvider = dteObj as IOleServiceProvider;
        Guid toolboxGuid = typeof(IToolboxService).GUID;
        IToolboxService toolboxSvc = (IToolboxService)serviceProvider.QueryService(ref toolboxGuid, ref toolboxGuid);
        DesignVersion validModifier = DesignEnvironment.GetVersion();
        if (components.Length == 0)
          throw new ArgumentException("No components specified.");
        Hashtable assemblies = new Hashtable();
        foreach (string name in components) {
          int pos = name.IndexOf(',');
          string typeName;
          string[] assemblyNames;
          if (pos >= 0) {
            typeName = name.Substring(0, pos).Trim();
            assemblyNames = name.Substring(pos + 1).Trim().Split(new char[] {','});
          } else {
            typeName = name;
            assemblyNames = new string[] {""};
          }
          foreach (string assemblyName in assemblyNames) {
            Assembly assembly;
            // Loaded assemblies are kept in the table, keyed by entry text, so a type listed
            // against the same assembly reuses it.
            if ((assembly = (Assembly)assemblies[assemblyName]) == null) {
              string path = Path.GetDirectoryName(assemblyName);
              if (validModifier == DesignVersion.Vs2017)
                path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "devart\\dotConnect\\NET2"), assemblyName + ".dll");
              // A name without a directory part is loaded by partial name; otherwise it is treated
              // as a file path, and a failed load yields null, which skips the types in that
              // assembly.
              if (path == null || path.Length == 0)
                assembly = Assembly.LoadWithPartialName(assemblyName);
              else
                try {
                  assembly = Assembly.Load(AssemblyName.GetAssemblyName(path));
                } catch {
                  assembly = null;
                }
              assemblies.Add(assemblyName, assembly);
            }
            if (assembly == null)
              continue;
            Type type = assembly.GetType(typeName);
            if (type == null)
              continue;
            Type toolboxItemType = typeof(ToolboxItem);
            object[] attrs = type.GetCustomAttributes(typeof(ToolboxItemAttribute), true);
            // Uses the toolbox item type declared on the component unless it is the web control
            // item type, in which case the plain ToolboxItem is kept.
            if (attrs != null && attrs.Length > 0 && ((ToolboxItemAttribute)attrs[0]).ToolboxItemType != typeof(System.Web.UI.Design.WebControlToolboxItem))
              toolboxItemType = ((ToolboxItemAttribute)attrs[0]).ToolboxItemType;
            ToolboxItem ti = CreateToolboxItem(toolboxItemType, type);

            // Removing before adding keeps repeated first-load runs from producing duplicate
            // entries.
            toolboxSvc.RemoveToolboxItem(ti);
            toolboxSvc.AddToolboxItem(ti, category);
          }
        }
        // Selects the target category only if the toolbox now lists it.
        foreach (string cat in toolboxSvc.CategoryNames) {
          if (cat == category) {
            toolboxSvc.SelectedCategory = cat;
            break;
          }
        }
      } catch {
        MessageBox.Show(ToolboxErrorMessage, WarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }
    #endregion

    #region UpgradeWizard
    internal void RunUpgradeWizard() {
      try {
        IDesignerHost host;
        IIdeProject project;
        string dotnetfxVersion;
        VsIdeProject.GetCurrentProject(Dte, out host, out project, out dotnetfxVersion);
        if (project == null)
          System.Windows.Forms.MessageBox.Show("Unable to start wizard. No project selected.", LoadSettings().ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        else
          LaunchUpgradeWizard(host, project, dotnetfxVersion);
      } catch (Exception ex) {
        System.Windows.Forms.MessageBox.Show(ex.Message, LoadSettings().ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Overridable launch step; the base version passes the IDE object through to the upgrade
    /// wizard service.
    /// </summary>
    protected virtual void LaunchUpgradeWizard(IDesignerHost host, IIdeProject project, string dotnetfxVersion) {
      UpgWizardLauncherService.ActivateUpgradeWizard(Dte, host, project, dotnetfxVersion);
    }
    #endregion

    #region LinqUpgradeWizard
    internal void RunLinqUpgradeWizard() {
      try {
        IDesignerHost host;
        IIdeProject project;
        string dotnetfxVersion;
        VsIdeProject.GetCurrentProject(Dte, out host, out project, out dotnetfxVersion);
        if (project == null)
          System.Windows.Forms.MessageBox.Show("Unable to start Linq Upgrade Wizard. No project selected.", LoadSettings().ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        else
          LinqUpgWizardLauncherService.ActivateLinqUpgradeWizard(Dte, host, project, dotnetfxVersion);
      } catch (Exception ex) {
        System.Windows.Forms.MessageBox.Show(ex.Message, LoadSettings().ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    #endregion

    #region End
    internal virtual bool ShowInToolbox {
      get { return true; }
    }

    internal virtual bool SupportsDesignMode {
      get { return true; }
    }

    internal virtual bool SupportsCustomizing {
      get { return true; }
    }

    internal virtual bool SupportsHelp {
      get { return true; }
    }

    internal virtual bool SupportsWizards {
      get { return true; }
    }

    internal virtual bool SupportsDataSets {
      get { return true; }
    }

    /// <summary>
    /// Defaults: commands hidden and not limited to debug builds; the other flags above default to
    /// enabled.
    /// </summary>
    internal virtual bool IsCommandVisible {
      get { return false; }
    }

    internal virtual bool IsDebugOnly {
      get { return false; }
    }

    /// <summary>
    /// A custom item type is created through its parameterless constructor and receives no
    /// component type, so it must know its own component; only the default ToolboxItem is built
    /// from the type.
    /// </summary>
    protected virtual ToolboxItem CreateToolboxItem(Type toolboxItemType, Type type) {
      if (toolboxItemType != typeof(ToolboxItem)) {
        return (ToolboxItem)Activator.CreateInstance(toolboxItemType);
      } else {
        return new ToolboxItem(type);
      }
    }
    #endregion
  }

  #region DataLinkToolboxItem
  /// <summary>
  /// Toolbox item bound to the DataLink component, used through the toolbox item attribute path
  /// above.
  /// </summary>
  [Serializable]
  internal class DataLinkToolboxItem : ToolboxItem {
    public DataLinkToolboxItem()
      : base(typeof(Devart.Data.DataLink)) { }

    /// <summary>
    /// Deserialization constructor: binds the item to DataLink first, then restores the serialized
    /// state through Deserialize.
    /// </summary>
    public DataLinkToolboxItem(SerializationInfo info, StreamingContext context)
      : base(typeof(Devart.Data.DataLink)) {
      Deserialize(info, context);
    }
  }
  #endregion
}
