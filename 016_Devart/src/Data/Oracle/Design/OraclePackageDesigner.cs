/*
 * Designer for OraclePackage components. It offers an Open in Database Explorer verb when the
 * database tools integration is enabled for the running IDE. A click either goes down a download
 * path when the tools provider is missing or asks Database Explorer to find the package by name,
 * and afterwards the verb's presence and visibility are checked again. Like the other Oracle
 * designers it watches the Connection property, sets the shared design-mode flag and answers
 * ConnectionHelperService requests with an Oracle helper.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Reflection;
using Devart.Common;
using Devart.Common.Design;
using System.Data.Common;

namespace Devart.Data.Oracle.Design
{
  public class OraclePackageDesigner : CRComponentDesigner
  {
    /// <summary>
    /// In the _2005_Standard host mode the new component comes from the add-package dialog; in
    /// other modes a bare OraclePackage is created on the host directly.
    /// </summary>
    public static IComponent CreatePackage(IDesignerHost host)
    {
      if (DesignHelpers.HostKind == DesignerMode._2005_Standard)
        return AddOraclePackageForm.ShowAddDialog(host);
      else
        return host.CreateComponent(typeof(OraclePackage));
    }

    const string DBObjectEditorSite = "Database Object Editor...";
    /// <summary>
    /// Caption of the verb that locates the package in Database Explorer.
    /// </summary>
    const string DBExplorerSite = "Open in Database Explorer";

    /// <summary>
    /// The verb once it has been created; null means it has not been added yet, and
    /// AddDatabaseToolsVerbs relies on that to avoid adding it twice.
    /// </summary>
    private DesignerVerb m_DTVerb;

    protected override void CreateVerbs(DesignerVerbCollection verbs)
    {
      // When the provider is disabled for the running IDE, no verbs are added at all.
      if (OracleDbToolsProviderHelper.Instance.EnableInCurrentVs == false)
        return;

      // The verb is left out when the tools service is absent and the user has turned off the
      // download prompt.
      if (!DatabaseTools.IsServiceAvailable(this, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid) &&
          DatabaseTools.IsServiceAvailable(this, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid) == false &&
          DownloadDialog.GetDontShowDialog(OracleDbToolsProviderHelper.Instance.DbToolsDontShowKey) == true)
      {
        return;
      }

      verbs.Add(m_DTVerb = new DesignerVerb(DBExplorerSite, new EventHandler(DatabaseDesignerClick)));
      // m_DTVerb is already set at this point, so this call only adjusts its visibility.
      AddDatabaseToolsVerbs(verbs);
    }

    protected void AddDatabaseToolsVerbs(DesignerVerbCollection in_verbs)
    {
      // Adds the verb only if it is still missing and the download prompt is still enabled.
      if (m_DTVerb == null && DownloadDialog.GetDontShowDialog(OracleDbToolsProviderHelper.Instance.DbToolsDontShowKey) == false)
        in_verbs.Add(m_DTVerb = new DesignerVerb(DBExplorerSite, new EventHandler(DatabaseDesignerClick)));
      // While the tools service is absent, the verb stays visible only as long as the download
      // prompt is enabled; when the service is present, visibility is left as it is.
      if (m_DTVerb != null && !DatabaseTools.IsServiceAvailable(this, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid))
        m_DTVerb.Visible = !DownloadDialog.GetDontShowDialog(OracleDbToolsProviderHelper.Instance.DbToolsDontShowKey);
    }

    void DoShowDbToolsDialog()
    {
        DownloadDialog dlg = new DownloadDialog(
            OracleDbToolsProviderHelper.Instance.DownloadDbToolsUrl,
            OracleDbToolsProviderHelper.Instance.DbToolsDescription,
            OracleDbToolsProviderHelper.Instance.ProviderFullDescription, 
            OracleDbToolsProviderHelper.Instance.DbToolsDontShowKey,
            OracleDbToolsProviderHelper.Instance.DbToolsCondition,
            OracleDbToolsProviderHelper.Instance.DbToolsHelpUrl,
      GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE,
            true);
        // Shows something only when the tools condition is not met: the download dialog if its
        // don't-show flag is clear, otherwise an error saying the tools are not installed.
        if (DownloadDialog.GetCondition(OracleDbToolsProviderHelper.Instance.DbToolsCondition) == false)
            if (!dlg.GetDontShowDialog())
                dlg.ShowDialog();
            else
                MessageBox.Show(String.Format("{0} is not installed.", OracleDbToolsProviderHelper.Instance.DbToolsDescription), "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    void DatabaseDesignerClick(object sender, EventArgs e)
    {
      // Without the provider the download path runs; otherwise the package needs a non-empty
      // PackageName and a Connection before it is looked up as a Package object.
      if (!DatabaseTools.IsProviderAvailable(OracleDbToolsProviderHelper.Instance, this)) 
      {
        DoShowDbToolsDialog();
      }
      else
      {
        OraclePackage package = (OraclePackage)this.Component;
        if (package.PackageName == "")
        {
          MessageBox.Show("PackageName property is not set for the OraclePackage component.", "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        else if (package.Connection == null)
        {
          MessageBox.Show("Connection property has not been initialized", "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        else
        {
          DatabaseTools.FindInDatabaseExplorer2(package.Connection, this,
            OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid,
            "Package",
            package.PackageName
            );            
        }
      }
      // Runs after either branch, so the verb can appear or be hidden if the click changed the
      // tools installation or the don't-show choice.
      AddDatabaseToolsVerbs(((DesignerVerbCollection)Verbs));
    }

    protected override object GetService(Type serviceType)
    {
      // Each request for ConnectionHelperService gets a new Oracle helper with no project, and all
      // other services go to the base designer.
      if (serviceType == typeof(ConnectionHelperService))
        return new OracleConnectionHelperService(this, (IIdeProject)null);
      else
        return base.GetService(serviceType);
    }

    private ComponentEventMonitor monitor;

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      // ccs is set by base.Initialize, so the monitor is registered after it.
      monitor = ComponentEventMonitor.RegisterEvent(ccs,
                typeof(OraclePackage),
                false,
                typeof(OraclePackage).GetProperty("Connection", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
      // Static setting shared by every component, not kept per designer.
      Devart.Common.Utils.DesignMode = true;
    }
  }
}
