using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// License information dialog of a provider: product, version and the licence state that the
	/// .NET licence manager reports for the provider's component. It only shows the state; it makes
	/// no licence and passes no check.
	/// </summary>
	public class GenericLicensingDialog : Form
	{
		protected Type componentType;
		protected string name;
		protected string shortName;
		protected string productName;
		protected string version;
		protected Label label1;
		protected Label lbVersion;
		protected Label lbState;
		protected Button btHelp;
		protected Button btClose;
		private EnvDTE._DTE dte;

		public GenericLicensingDialog()
		{
			label1 = new Label { Location = new Point(12, 12), AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
			lbVersion = new Label { Location = new Point(12, 36), AutoSize = true };
			lbState = new Label { Location = new Point(12, 60), Size = new Size(360, 40) };
			btHelp = new Button { Text = "Help", Location = new Point(216, 108) };
			btClose = new Button { Text = "Close", Location = new Point(297, 108), DialogResult = DialogResult.Cancel };
			btHelp.Click += delegate { if (dte != null) dte.ItemOperations.Navigate(GetLicensingHelpUrl(), EnvDTE.vsNavigateOptions.vsNavigateOptionsDefault); };
			Controls.AddRange(new Control[] { label1, lbVersion, lbState, btHelp, btClose });
			ClientSize = new Size(384, 142);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			CancelButton = btClose;
			Text = "License Information";
		}

		/// <summary>The state of the component type's licence as the licence manager sees it.</summary>
		protected virtual string GetLicenseState()
		{
			License license;
			bool valid = LicenseManager.IsValid(componentType, null, out license);
			using (license)
				return license == null ? "No license is installed for " + productName + "." : (valid ? "Licensed" : "The license is not valid") + (license.LicenseKey == null ? "." : ": " + license.LicenseKey);
		}

		protected virtual string GetLicensingHelpUrl()
		{
			return null;
		}

		/// <summary>Shows the dialog over the IDE's main window.</summary>
		public void InternalShowDialog(EnvDTE._DTE dte)
		{
			this.dte = dte;
			btHelp.Enabled = dte != null && GetLicensingHelpUrl() != null;
			lbVersion.Text = "Version " + version;
			lbState.Text = GetLicenseState();
			ShowDialog(dte == null ? null : new Owner(dte.MainWindow.HWnd));
		}

		private sealed class Owner : IWin32Window
		{
			private readonly IntPtr handle;
			public Owner(IntPtr handle) { this.handle = handle; }
			public IntPtr Handle { get { return handle; } }
		}
	}
}
