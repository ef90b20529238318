/*
 * Configures the add-in for this data provider. It supplies settings such as names, the registry
 * key and the list of component types, and it launches the project wizards. It also builds the
 * provider's toolbox items and dialog form and fixes the edition flags that the package base reads
 * to show or hide menu commands. Each wizard launcher resolves the current project from the DTE
 * and warns when none is selected. It reports any exception in a message box instead of rethrowing
 * it.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;

using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;

using Microsoft.VisualStudio.Shell;

using Devart.Common.Addin;
using Devart.Common.Design;
using Devart.Common.Vs;

namespace Devart.Data.Oracle.Addin
{
internal class OracleAddin : AddInBase
{
	#region Constructor

	public OracleAddin()
	: base(null)
	{
	}

	#endregion Constructor

	#region Methods

	/// <summary>
	/// Builds a new settings object on each call, so the wizard methods that read ProviderFullName
	/// from it get a fresh copy every time. The version string appears both in the feedback URL
	/// argument and in ProductVersion, so the two must be changed together.
	/// </summary>
	internal override AddInSettings CreateSettings()
	{
		AddInSettings packageData = new AddInSettings();
		string connectionString = String.Format("http://vendor.example/dotconnect/oracle/feedback.html?pn=dotConnect+for+Oracle&pv={0}&pe=Professional&pt=yes&pp=FW2.0&s=2", "10.0.0.0");
		packageData.FeedbackUrl = connectionString;
		packageData.DllName = "Oracle";
		packageData.ProductName = "Oracle";
		packageData.ProductVersion = "10.0.0.0";
		packageData.CHMFilePath = @"dotConnect for Oracle Documentation";
		packageData.ProviderFullName = "dotConnect for Oracle";

		packageData.RegKey = "Software\\Devart\\dotConnect\\Oracle";
		String assemblyName = "Devart.Data.Oracle";
		packageData.ProviderTabName = "O&racle";
		packageData.ProviderGalleryCategoryName = "Oracle Data";
		// Type names qualified by assembly, in the "Type, Assembly" form, for the provider's
		// components. Most of them come from assemblyName (DataLink too: it is built in the
		// provider's assembly), and three come from other assemblies.
		packageData.ProviderAssemblyNames = new string[] {
            "Devart.Data.Oracle.OracleConnection, " + assemblyName,
            "Devart.Data.Oracle.OracleCommand, " + assemblyName,
            "Devart.Data.Oracle.OracleDataAdapter, " + assemblyName,
            "Devart.Data.Oracle.OracleCommandBuilder, " + assemblyName,
            "Devart.Data.Oracle.OracleScript, " + assemblyName,
            "Devart.Data.Oracle.OracleDataTable, " + assemblyName,
            "Devart.Data.Oracle.OracleDataSet, " + assemblyName,
            "Devart.Data.Oracle.OraclePackage, " + assemblyName,
            "Devart.Data.Oracle.OracleLoader, " + assemblyName,
            "Devart.Data.Oracle.OracleAlerter, " + assemblyName,
            "Devart.Data.Oracle.OraclePipe, " + assemblyName,
            "Devart.Data.Oracle.OracleTrace, " + assemblyName,
            "Devart.Data.Oracle.OracleQueue, " + assemblyName,
            "Devart.Data.Oracle.OracleQueueTable, " + assemblyName,
            "Devart.Data.Oracle.OracleQueueAdmin, " + assemblyName,
            "Devart.Data.Oracle.OracleMonitor, " + assemblyName,
            "Devart.Data.Oracle.Web.OracleDataSource, Devart.Data.Oracle.Web",
            "Devart.Data.Linq.Web.DbLinqDataSource, Devart.Data.Linq.Web",
            "Devart.Data.Linq.Monitoring.LinqMonitor, Devart.Data.Linq",
            "Devart.Data.DataLink, " + assemblyName
        };
		packageData.BuyOnlineLink = "https://www.vendor.example/dotconnect/oracle/ordering.html?utm_source=UI_products_installed&utm_medium=inapp&utm_campaign=dcOraclePro&utm_content=Menu&utm_term=Order";
		packageData.HomePageLink = "https://www.vendor.example/?utm_source=UI_products_installed&utm_medium=inapp&utm_campaign=dcOraclePro&utm_content=Menu&utm_term=Devart_Home_page";
		return packageData;
	}

	/// <summary>
	/// Reached from package command 1280 and opens the migration wizard. Unlike the package and
	/// objects wizards, it also passes the DTE.
	/// </summary>
	internal override void Initialize()
	{
		try
		{
			System.ComponentModel.Design.IDesignerHost designerHost;
			IIdeProject ideProject;
			string providerFactoryNetName;

			// The DTE is cast to EnvDTE.DTE. All four outputs come from the current selection, but
			// only ideProject is checked before use.
			VsIdeProject.GetCurrentProject((EnvDTE.DTE)GetDte, out designerHost, out ideProject, out providerFactoryNetName);

			if (ideProject == null)
				MessageBox.Show("Unable to start wizard. No project selected.", CreateSettings().ProviderFullName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else
				Wizards.OracleMigrWizardLauncherService.ActivateMigrationWizard(GetDte, designerHost, ideProject, providerFactoryNetName);
		}
		catch (Exception e)
		{
			// Any exception, including a failed DTE cast, ends here as an error box, so callers
			// never see it.
			MessageBox.Show(e.Message, CreateSettings().ProviderFullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}

	/// <summary>
	/// Same flow as Initialize, launching the package wizard without the DTE argument.
	/// </summary>
	internal void LaunchPackageWizard()
	{
		try
		{
			System.ComponentModel.Design.IDesignerHost designerHost;
			IIdeProject ideProject;
			string providerFactoryNetName;

			VsIdeProject.GetCurrentProject((EnvDTE.DTE)GetDte, out designerHost, out ideProject, out providerFactoryNetName);

			if (ideProject == null)
				MessageBox.Show("Unable to start wizard. No project selected.", CreateSettings().ProviderFullName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else
				Wizards.OraclePackWizardLauncherService.ActivatePackageWizard(designerHost, ideProject, providerFactoryNetName);
		}
		catch (Exception e)
		{
			MessageBox.Show(e.Message, CreateSettings().ProviderFullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}

	/// <summary>
	/// Same flow again, for the objects wizard.
	/// </summary>
	internal void LaunchObjectsWizard()
	{
		try
		{
			System.ComponentModel.Design.IDesignerHost designerHost;
			IIdeProject ideProject;
			string providerFactoryNetName;

			VsIdeProject.GetCurrentProject((EnvDTE.DTE)GetDte, out designerHost, out ideProject, out providerFactoryNetName);

			if (ideProject == null)
				MessageBox.Show("Unable to start wizard. No project selected.", CreateSettings().ProviderFullName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else
				Wizards.OracleObjectsWizardLauncherService.ActivateObjectsWizard(designerHost, ideProject, providerFactoryNetName);
		}
		catch (Exception e)
		{
			MessageBox.Show(e.Message, CreateSettings().ProviderFullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}

	protected override Form CreateDialogForm()
	{
		OracleProvidersForm form = new OracleProvidersForm();

		// The form is given an IDE wrapper built from the current DTE before it is returned to the
		// caller.
		form.SetIde(VsIde.Create(GetDte));

		return form;
	}

	/// <summary>
	/// True here makes the package show command 1280.
	/// </summary>
	internal override bool SupportsUpgradeWizard
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// There are three cases. A DataLink output gets its dedicated item. A designer data set item
	/// type, matched by its full name string, is created through Activator with OracleDataSet as
	/// its constructor argument, which throws MissingMethodException if no such constructor exists.
	/// Every other type goes to the base.
	/// </summary>
	protected override ToolboxItem CreateToolboxItem(Type inType, Type outType)
	{
		if (outType == typeof(Devart.Data.DataLink))
		{
			return new DataLinkToolboxItem();
		}
		else
		{
			if (inType.FullName == "Microsoft.VSDesigner.Data.VS.DataSetToolboxItem")
				return (ToolboxItem)Activator.CreateInstance(inType, new object[] { typeof(OracleDataSet) });
			else
				return base.CreateToolboxItem(inType, outType);
		}
	}

	/// <summary>
	/// Package command 4608 reaches this override, which only opens the license information dialog.
	/// </summary>
	internal override void InitializeCommands()
	{
		ShowLicenseInfoDialog();
	}

	private void ShowLicenseInfoDialog()
	{
		OracleLicenseDialogLauncherService.ActivateLicenseDialog(GetDte);
	}

	public override DbToolsProviderHelper GetProviderHelper
	{
		// Returns the shared helper instance. Its EnableInCurrentVs and DbToolsCondition decide
		// whether package command 2304 is visible.
		get { return Data.Oracle.Design.OracleDbToolsProviderHelper.Instance; }
	}

	#endregion Methods

	#region Edition

	/// <summary>
	/// False hides command 5120 in the package.
	/// </summary>
	internal override bool IsTrialEdition
	{
		get { return false; }
	}

	/// <summary>
	/// True makes the package show command 5376.
	/// </summary>
	internal override bool IsDesignTimeOnly
	{
		get { return true; }
	}

	#endregion Edition
}
}
