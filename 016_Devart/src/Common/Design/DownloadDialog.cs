/*
 * Shows a prompt that offers to open a download URL, with a checkbox that suppresses the prompt in
 * later sessions. The constructor validates its arguments, fills the message and title, and splits
 * regKeyName into an HKCU subkey and a value name. On Load, the dialog reads that flag and closes
 * at once if the flag is set or the condition key exists under HKLM; when it closes, the checkbox
 * state is written back. Outside VS2010 to VS2015 hosts, both registry checks report true, so the
 * dialog closes as soon as it loads.
 */
using Devart.Common.Design;
using EnvDTE;
using Microsoft.VisualStudio.Help.Interop;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Process = System.Diagnostics.Process;

namespace Devart.Common.Design
{
	public class DownloadDialog : Form
	{
		public DownloadDialog(string url, string name, string developerEditionName, string regKeyName, string condition, string helpKeyword, DTE obj, bool ShowLicensedMessage = true)
		{
			// InitializeComponent must run first, because it creates lbMessage and sets the title
			// template that is formatted below.
			this.InitializeComponent();

			if (url == null || url == string.Empty)
				throw new ArgumentNullException("url");

			if (regKeyName == null || regKeyName == string.Empty)
				throw new ArgumentNullException("regKeyName");

			this.url = url;
			this.condition = condition;
			this.helpKeyword = helpKeyword;
			this.dte = obj;

			if (ShowLicensedMessage)
				ShowLicensedMessage = false;


			lbMessage.Text = "Would you like to download {0} now?\r\n\r\n{0} is a powerful add-in designed to simplify the\r\ndatabase application development and administration process.\r\n{1}\r\nYou can also quickly download the Trial Edition of {0} using\r\nthe button below.";
			if (ShowLicensedMessage)
				lbMessage.Text = string.Format(lbMessage.Text, name,
					string.Format("Registered users of {1} Developer Edition\r\nare entitled to use the licensed version of {0}.\r\nTo download the licensed version use the information\r\nprovided in the registration e-mail you received.\r\n", name, developerEditionName));
			else
			{
				lbMessage.Text = string.Format(lbMessage.Text, name, "");
				Height -= 35;
			}

			// Everything before the last backslash is the subkey and the rest is the value name:
			// Software\X\Dlg gives subkey Software\X and value Dlg. Without a backslash, valueName
			// stays empty and addresses the key's default value.
			if (regKeyName.LastIndexOf(@"\") != -1)
			{
				currentUserKeyName = regKeyName.Remove(regKeyName.LastIndexOf(@"\"), regKeyName.Length - regKeyName.LastIndexOf(@"\"));
				valueName = regKeyName.Substring(regKeyName.LastIndexOf(@"\") + 1);
			}
			else
				currentUserKeyName = regKeyName;

			// Text holds the designer's title template, with a {0} slot for the name.
			Text = string.Format(Text, name);

			FormClosed += new FormClosedEventHandler(DownloadDialog_OnFormClosed);
		}

		public bool GetDontShowDialog()
		{
			// Outside VS2010 to VS2015 hosts, this reports the flag as set.
			if (!IsVSys)
				return true;


			// A missing subkey is created with the flag set to 0 and reported as not set.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(currentUserKeyName);
			if (key == null)
			{
				key = Registry.CurrentUser.CreateSubKey(currentUserKeyName);
				key.SetValue(valueName, 0);

				return false;
			}
			else
			{
				// Convert.ToBoolean maps a missing value (null) to false, and a DWORD to true when
				// it is nonzero.
				bool dontShow = Convert.ToBoolean(key.GetValue(valueName));
				key.Close();

				return dontShow;
			}
		}

		public bool ShouldShowOnActiveWindow()
		{
			// Only VS2010 with an active window can yield false. The result is true if the window
			// kind matches helpKeyObjectKind (compared upper-cased) or the window has no object,
			// and false otherwise.
			if (DesignHelpers.DetectIdeVersion() == VsVersion.VS2010 && dte != null && dte.ActiveWindow != null)
			{
				if (dte.ActiveWindow.ObjectKind.ToUpper() == helpKeyObjectKind.ToString().ToUpper())
					return true;
				else
				{
					if (dte.ActiveWindow.Object == null)
						return true;
					else
						if (dte.ActiveWindow.Object != null)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Static counterpart of GetDontShowDialog for callers that have no dialog instance; it
		/// splits regKeyName the same way and likewise creates the key on first use.
		/// </summary>
		static public bool GetDontShowDialog(string regKeyName)
		{
			if (!IsVSys)
				return true;

			if (regKeyName == null || regKeyName == string.Empty)
				throw new ArgumentNullException("regKeyName");

			string valueName = "";
			if (regKeyName.LastIndexOf(@"\") != -1)
			{
				valueName = regKeyName.Substring(regKeyName.LastIndexOf(@"\") + 1);
				regKeyName = regKeyName.Remove(regKeyName.LastIndexOf(@"\"), regKeyName.Length - regKeyName.LastIndexOf(@"\"));
			}

			RegistryKey key = Registry.CurrentUser.OpenSubKey(regKeyName);
			if (key == null)
			{
				key = Registry.CurrentUser.CreateSubKey(regKeyName);
				key.SetValue(valueName, 0);

				return false;
			}
			else
			{
				bool dontShow = Convert.ToBoolean(key.GetValue(valueName));
				key.Close();

				return dontShow;
			}
		}

		/// <summary>
		/// Returns true outside VS2010 to VS2015 hosts, or when conditionKey names an existing HKLM
		/// subkey; a null or empty key gives false.
		/// </summary>
		static public bool GetCondition(string conditionKey)
		{
			if (!IsVSys)
				return true;

			if (conditionKey == null || conditionKey == string.Empty)
				return false;

			if (Registry.LocalMachine.OpenSubKey(conditionKey) == null)
				return false;
			else
				return true;
		}

		private void SetDontShowDialog(bool dontShow)
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(currentUserKeyName, true);
			if (key == null)
				key = Registry.CurrentUser.CreateSubKey(currentUserKeyName);
			// The flag is stored as DWORD 1 or 0, which GetDontShowDialog reads back through
			// Convert.ToBoolean.
			key.SetValue(valueName, Convert.ToInt32(dontShow));
			key.Close();
		}

		#region EventHandlers

		private void DownloadDialog_Load(object sender, EventArgs e)
		{
			cbDontShow.Checked = GetDontShowDialog();

			// The dialog dismisses itself when it is suppressed or when the condition key is
			// present.
			if (cbDontShow.Checked || DownloadDialog.GetCondition(condition))
				Close();
		}

		private void btNo_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.No;
			Close();
		}

		private void btYes_Click(object sender, EventArgs e)
		{
			Process.Start(url);
			DialogResult = DialogResult.Yes;
			Close();
		}

		/// <summary>
		/// Writes the checkbox state back to the registry whichever button closed the dialog.
		/// </summary>
		private void DownloadDialog_OnFormClosed(object sender, FormClosedEventArgs e)
		{
			SetDontShowDialog(cbDontShow.Checked);
		}

		#endregion

		private void btHelp_Click(object sender, EventArgs e)
		{
			// Needs a non-empty keyword and a DTE. The keyword is passed as a URL to the help
			// object, and nothing happens if Help is not an IHelp.
			if (helpKeyword != null && helpKeyword != string.Empty && dte != null)
			{
				IHelp htmlHelp = dte.GetObject("Help") as IHelp;
				if (htmlHelp != null)
				{
					htmlHelp.DisplayTopicFromURL(helpKeyword);
				}
			}
		}

		/// <summary>
		/// Evaluated once, when the type is initialized, and each comparison calls DetectIdeVersion
		/// again.
		/// </summary>
		private static bool IsVSys =
									DesignHelpers.DetectIdeVersion() == VsVersion.VS2010
									|| DesignHelpers.DetectIdeVersion() == VsVersion.VS2012
									|| DesignHelpers.DetectIdeVersion() == VsVersion.VS2013
									|| DesignHelpers.DetectIdeVersion() == VsVersion.VS2015;

		/// <summary>
		/// Set by the constructor from regKeyName; an empty valueName addresses the key's default
		/// value.
		/// </summary>
		private string currentUserKeyName = "";
		private string valueName = "";
		private string url = "";

		private Guid helpKeyObjectKind = new Guid("9DDABE98-1D02-11D3-89A1-00C04F688DDE");

		string condition;
		string helpKeyword;
		DTE dte;

		#region Component Designer generated code

		private System.Windows.Forms.Label lbMessage;
		private System.Windows.Forms.Button btYes;
		private System.Windows.Forms.Button btNo;
		private System.Windows.Forms.CheckBox cbDontShow;
		private System.Windows.Forms.Button btHelp;
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadDialog));
			this.lbMessage = new System.Windows.Forms.Label();
			this.btYes = new System.Windows.Forms.Button();
			this.btNo = new System.Windows.Forms.Button();
			this.cbDontShow = new System.Windows.Forms.CheckBox();
			this.btHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lbMessage
			// 
			this.lbMessage.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lbMessage.Location = new System.Drawing.Point(9, 19);
			this.lbMessage.Name = "lbMessage";
			this.lbMessage.Size = new System.Drawing.Size(422, 152);
			this.lbMessage.TabIndex = 0;
			this.lbMessage.Text = resources.GetString("lbMessage.Text");
			// 
			// btYes
			// 
			this.btYes.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btYes.Location = new System.Drawing.Point(196, 203);
			this.btYes.Name = "btYes";
			this.btYes.Size = new System.Drawing.Size(75, 23);
			this.btYes.TabIndex = 1;
			this.btYes.Text = "&Download";
			this.btYes.Click += new System.EventHandler(this.btYes_Click);
			// 
			// btNo
			// 
			this.btNo.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btNo.Location = new System.Drawing.Point(276, 203);
			this.btNo.Name = "btNo";
			this.btNo.Size = new System.Drawing.Size(75, 23);
			this.btNo.TabIndex = 2;
			this.btNo.Text = "&Cancel";
			this.btNo.Click += new System.EventHandler(this.btNo_Click);
			// 
			// cbDontShow
			// 
			this.cbDontShow.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.cbDontShow.Location = new System.Drawing.Point(12, 176);
			this.cbDontShow.Name = "cbDontShow";
			this.cbDontShow.Size = new System.Drawing.Size(192, 17);
			this.cbDontShow.TabIndex = 4;
			this.cbDontShow.Text = "Do not show this dialog any more";
			// 
			// btHelp
			// 
			this.btHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btHelp.Location = new System.Drawing.Point(356, 203);
			this.btHelp.Name = "btHelp";
			this.btHelp.Size = new System.Drawing.Size(75, 23);
			this.btHelp.TabIndex = 3;
			this.btHelp.Text = "&Help";
			this.btHelp.Click += new System.EventHandler(this.btHelp_Click);
			// 
			// DownloadDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(445, 239);
			this.Controls.Add(this.btHelp);
			this.Controls.Add(this.cbDontShow);
			this.Controls.Add(this.btNo);
			this.Controls.Add(this.btYes);
			this.Controls.Add(this.lbMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			this.MaximizeBox = false;
			this.Name = "DownloadDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Download {0}?";
			this.Load += new System.EventHandler(this.DownloadDialog_Load);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
