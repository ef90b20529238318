using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Oracle.Design
{
    internal partial class ConnectionManagerEditor : Form
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.tbcMain = new System.Windows.Forms.TabControl();
			this.tpGeneral = new System.Windows.Forms.TabPage();
			this.btLicenseInfo = new System.Windows.Forms.Button();
			this.pnAuthentication = new System.Windows.Forms.Panel();
			this.lbUserName = new System.Windows.Forms.Label();
			this.tbUserName = new System.Windows.Forms.TextBox();
			this.ckbDirect = new System.Windows.Forms.CheckBox();
			this.cbSavePassword = new System.Windows.Forms.CheckBox();
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.lbPassword = new System.Windows.Forms.Label();
			this.pnDirect = new System.Windows.Forms.Panel();
			this.lbSid = new System.Windows.Forms.Label();
			this.lbPort = new System.Windows.Forms.Label();
			this.numUpDnPort = new System.Windows.Forms.NumericUpDown();
			this.tbSid = new System.Windows.Forms.TextBox();
			this.cbDataSource = new System.Windows.Forms.ComboBox();
			this.lbDataSource = new System.Windows.Forms.Label();
			this.bnTestConnection = new System.Windows.Forms.Button();
			this.tpAdvanced = new System.Windows.Forms.TabPage();
			this.pGridConnString = new System.Windows.Forms.PropertyGrid();
			this.pnBottom = new System.Windows.Forms.Panel();
			this.bnHelp = new System.Windows.Forms.Button();
			this.btOk = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.pnMain = new System.Windows.Forms.Panel();
			this.tbcMain.SuspendLayout();
			this.tpGeneral.SuspendLayout();
			this.pnAuthentication.SuspendLayout();
			this.pnDirect.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numUpDnPort)).BeginInit();
			this.tpAdvanced.SuspendLayout();
			this.pnBottom.SuspendLayout();
			this.pnMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tbcMain.Controls.Add(this.tpGeneral);
			this.tbcMain.Controls.Add(this.tpAdvanced);
			this.tbcMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbcMain.Location = new System.Drawing.Point(0, 0);
			this.tbcMain.Name = "tbcMain";
			this.tbcMain.SelectedIndex = 0;
			this.tbcMain.Size = new System.Drawing.Size(344, 376);
			this.tbcMain.TabIndex = 0;
			// 
			// tpGeneral
			// 
			this.tpGeneral.Controls.Add(this.btLicenseInfo);
			this.tpGeneral.Controls.Add(this.pnAuthentication);
			this.tpGeneral.Controls.Add(this.pnDirect);
			this.tpGeneral.Controls.Add(this.cbDataSource);
			this.tpGeneral.Controls.Add(this.lbDataSource);
			this.tpGeneral.Controls.Add(this.bnTestConnection);
			this.tpGeneral.Location = new System.Drawing.Point(4, 22);
			this.tpGeneral.Name = "tpGeneral";
			this.tpGeneral.Padding = new System.Windows.Forms.Padding(3);
			this.tpGeneral.Size = new System.Drawing.Size(336, 350);
			this.tpGeneral.TabIndex = 0;
			this.tpGeneral.Text = "General";
			this.tpGeneral.UseVisualStyleBackColor = true;
			this.tpGeneral.Enter += new System.EventHandler(this.OracleConnectionManagerFrom_Enter);
			// 
			// btLicenseInfo
			// 
			this.btLicenseInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btLicenseInfo.Location = new System.Drawing.Point(15, 316);
			this.btLicenseInfo.Name = "btLicenseInfo";
			this.btLicenseInfo.Size = new System.Drawing.Size(113, 23);
			this.btLicenseInfo.TabIndex = 16;
			this.btLicenseInfo.Text = "License Info";
			this.btLicenseInfo.UseVisualStyleBackColor = true;
			this.btLicenseInfo.Click += new System.EventHandler(this.btLicenseInfo_Click);
			// 
			// pnAuthentication
			// 
			this.pnAuthentication.Controls.Add(this.lbUserName);
			this.pnAuthentication.Controls.Add(this.tbUserName);
			this.pnAuthentication.Controls.Add(this.ckbDirect);
			this.pnAuthentication.Controls.Add(this.cbSavePassword);
			this.pnAuthentication.Controls.Add(this.tbPassword);
			this.pnAuthentication.Controls.Add(this.lbPassword);
			this.pnAuthentication.Location = new System.Drawing.Point(0, 159);
			this.pnAuthentication.Name = "pnAuthentication";
			this.pnAuthentication.Size = new System.Drawing.Size(337, 151);
			this.pnAuthentication.TabIndex = 4;
			// 
			// lbUserName
			// 
			this.lbUserName.AutoSize = true;
			this.lbUserName.Location = new System.Drawing.Point(14, 6);
			this.lbUserName.Name = "lbUserName";
			this.lbUserName.Size = new System.Drawing.Size(32, 13);
			this.lbUserName.TabIndex = 1;
			this.lbUserName.Text = "&User:";
			// 
			// tbUserName
			// 
			this.tbUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbUserName.Location = new System.Drawing.Point(17, 24);
			this.tbUserName.Name = "tbUserName";
			this.tbUserName.Size = new System.Drawing.Size(308, 20);
			this.tbUserName.TabIndex = 2;
			this.tbUserName.TextChanged += new System.EventHandler(this.tbUserName_TextChanged);
			// 
			// ckbDirect
			// 
			this.ckbDirect.Location = new System.Drawing.Point(18, 124);
			this.ckbDirect.Name = "ckbDirect";
			this.ckbDirect.Size = new System.Drawing.Size(120, 24);
			this.ckbDirect.TabIndex = 6;
			this.ckbDirect.Text = "&Direct";
			this.ckbDirect.CheckedChanged += new System.EventHandler(this.cbDirect_CheckedChanged);
			// 
			// cbSavePassword
			// 
			this.cbSavePassword.Location = new System.Drawing.Point(18, 94);
			this.cbSavePassword.Name = "cbSavePassword";
			this.cbSavePassword.Size = new System.Drawing.Size(120, 24);
			this.cbSavePassword.TabIndex = 5;
			this.cbSavePassword.Text = "S&ave my password";
			this.cbSavePassword.CheckedChanged += new System.EventHandler(this.cbSavePassword_CheckedChanged);
			// 
			// tbPassword
			// 
			this.tbPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbPassword.Location = new System.Drawing.Point(17, 74);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.PasswordChar = '*';
			this.tbPassword.Size = new System.Drawing.Size(308, 20);
			this.tbPassword.TabIndex = 4;
			this.tbPassword.UseSystemPasswordChar = true;
			this.tbPassword.TextChanged += new System.EventHandler(this.tbPassword_TextChanged);
			// 
			// lbPassword
			// 
			this.lbPassword.AutoSize = true;
			this.lbPassword.Location = new System.Drawing.Point(14, 56);
			this.lbPassword.Name = "lbPassword";
			this.lbPassword.Size = new System.Drawing.Size(56, 13);
			this.lbPassword.TabIndex = 3;
			this.lbPassword.Text = "Pass&word:";
			// 
			// pnDirect
			// 
			this.pnDirect.Controls.Add(this.lbSid);
			this.pnDirect.Controls.Add(this.lbPort);
			this.pnDirect.Controls.Add(this.numUpDnPort);
			this.pnDirect.Controls.Add(this.tbSid);
			this.pnDirect.Location = new System.Drawing.Point(0, 62);
			this.pnDirect.Name = "pnDirect";
			this.pnDirect.Size = new System.Drawing.Size(337, 97);
			this.pnDirect.TabIndex = 3;
			// 
			// lbSid
			// 
			this.lbSid.Location = new System.Drawing.Point(14, 56);
			this.lbSid.Name = "lbSid";
			this.lbSid.Size = new System.Drawing.Size(69, 15);
			this.lbSid.TabIndex = 3;
			this.lbSid.Text = "S&ID:";
			// 
			// lbPort
			// 
			this.lbPort.Location = new System.Drawing.Point(14, 6);
			this.lbPort.Name = "lbPort";
			this.lbPort.Size = new System.Drawing.Size(69, 15);
			this.lbPort.TabIndex = 1;
			this.lbPort.Text = "&Port:";
			// 
			// numUpDnPort
			// 
			this.numUpDnPort.Location = new System.Drawing.Point(16, 24);
			this.numUpDnPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
			this.numUpDnPort.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numUpDnPort.Name = "numUpDnPort";
			this.numUpDnPort.Size = new System.Drawing.Size(307, 20);
			this.numUpDnPort.TabIndex = 2;
			this.numUpDnPort.Value = new decimal(new int[] {
            1521,
            0,
            0,
            0});
			this.numUpDnPort.ValueChanged += new System.EventHandler(this.numUpDnPort_ValueChanged);
			// 
			// tbSid
			// 
			this.tbSid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tbSid.Location = new System.Drawing.Point(15, 74);
			this.tbSid.Name = "tbSid";
			this.tbSid.Size = new System.Drawing.Size(308, 20);
			this.tbSid.TabIndex = 4;
			this.tbSid.TextChanged += new System.EventHandler(this.tbSid_TextChanged);
			// 
			// cbDataSource
			// 
			this.cbDataSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cbDataSource.BackColor = System.Drawing.SystemColors.Window;
			this.cbDataSource.Location = new System.Drawing.Point(16, 38);
			this.cbDataSource.Name = "cbDataSource";
			this.cbDataSource.Size = new System.Drawing.Size(308, 21);
			this.cbDataSource.TabIndex = 2;
			this.cbDataSource.DropDown += new System.EventHandler(this.cbDataSource_DropDown);
			// 
			// lbDataSource
			// 
			this.lbDataSource.Location = new System.Drawing.Point(13, 18);
			this.lbDataSource.Name = "lbDataSource";
			this.lbDataSource.Size = new System.Drawing.Size(69, 15);
			this.lbDataSource.TabIndex = 1;
			this.lbDataSource.Text = "&Server:";
			// 
			// bnTestConnection
			// 
			this.bnTestConnection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bnTestConnection.Location = new System.Drawing.Point(216, 316);
			this.bnTestConnection.Name = "bnTestConnection";
			this.bnTestConnection.Size = new System.Drawing.Size(113, 23);
			this.bnTestConnection.TabIndex = 15;
			this.bnTestConnection.Text = "&Test Connection";
			this.bnTestConnection.UseVisualStyleBackColor = true;
			this.bnTestConnection.Click += new System.EventHandler(this.bnTestConnection_Click);
			// 
			// tpAdvanced
			// 
			this.tpAdvanced.Controls.Add(this.pGridConnString);
			this.tpAdvanced.Location = new System.Drawing.Point(4, 22);
			this.tpAdvanced.Name = "tpAdvanced";
			this.tpAdvanced.Padding = new System.Windows.Forms.Padding(3);
			this.tpAdvanced.Size = new System.Drawing.Size(336, 350);
			this.tpAdvanced.TabIndex = 1;
			this.tpAdvanced.Text = "Advanced";
			this.tpAdvanced.UseVisualStyleBackColor = true;
			this.tpAdvanced.Enter += new System.EventHandler(this.tpAdvanced_Enter);
			// 
			// pGridConnString
			// 
			this.pGridConnString.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.pGridConnString.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pGridConnString.Location = new System.Drawing.Point(3, 3);
			this.pGridConnString.Name = "pGridConnString";
			this.pGridConnString.SelectedObject = this.pnBottom;
			this.pGridConnString.Size = new System.Drawing.Size(330, 344);
			this.pGridConnString.TabIndex = 0;
			// 
			// pnBottom
			// 
			this.pnBottom.Controls.Add(this.bnHelp);
			this.pnBottom.Controls.Add(this.btOk);
			this.pnBottom.Controls.Add(this.btCancel);
			this.pnBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnBottom.Location = new System.Drawing.Point(0, 376);
			this.pnBottom.Name = "pnBottom";
			this.pnBottom.Size = new System.Drawing.Size(344, 46);
			this.pnBottom.TabIndex = 7;
			// 
			// bnHelp
			// 
			this.bnHelp.Location = new System.Drawing.Point(12, 11);
			this.bnHelp.Name = "bnHelp";
			this.bnHelp.Size = new System.Drawing.Size(75, 23);
			this.bnHelp.TabIndex = 1;
			this.bnHelp.Text = "Help";
			this.bnHelp.UseVisualStyleBackColor = true;
			// 
			// btOk
			// 
			this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btOk.Location = new System.Drawing.Point(177, 11);
			this.btOk.Name = "btOk";
			this.btOk.Size = new System.Drawing.Size(75, 23);
			this.btOk.TabIndex = 2;
			this.btOk.Text = "OK";
			this.btOk.UseVisualStyleBackColor = true;
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(258, 11);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new System.Drawing.Size(75, 23);
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			// 
			// pnMain
			// 
			this.pnMain.Controls.Add(this.tbcMain);
			this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnMain.Location = new System.Drawing.Point(0, 0);
			this.pnMain.Name = "pnMain";
			this.pnMain.Size = new System.Drawing.Size(344, 376);
			this.pnMain.TabIndex = 8;
			// 
			// Form
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(344, 422);
			this.Controls.Add(this.pnMain);
			this.Controls.Add(this.pnBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OracleConnectionManagerFrom";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Devart Oracle Connection Manager Editor";
			this.Closed += new System.EventHandler(this.OracleConnectionManagerFrom_Closed);
			this.Load += new System.EventHandler(this.OracleConnectionManagerFrom_Load);
			this.tbcMain.ResumeLayout(false);
			this.tpGeneral.ResumeLayout(false);
			this.pnAuthentication.ResumeLayout(false);
			this.pnAuthentication.PerformLayout();
			this.pnDirect.ResumeLayout(false);
			this.pnDirect.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numUpDnPort)).EndInit();
			this.tpAdvanced.ResumeLayout(false);
			this.pnBottom.ResumeLayout(false);
			this.pnMain.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		#region Form's methods

		public ConnectionManagerEditor(ConnectionManager conMgr, ConnectionManagerOptions cm)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ckbDirect.Visible = false;
			cbDataSourceTextChanged = new EventHandler(cbDataSource_TextChanged);
			cbDataSource.TextChanged += cbDataSourceTextChanged;
			pnDirect.Visible = false;
			pnAuthentication.Top = pnDirect.Top;
			this.conMgr = conMgr;
			this.cm = cm;

			builder = new OracleConnectionStringBuilder();
			RefreshParameters();

			this.Icon = new Icon(System.Reflection.Assembly.GetExecutingAssembly().
				GetManifestResourceStream("Devart.SSIS.Oracle.Images.oracleconnmgr.ico"));
		}

		private void OracleConnectionManagerFrom_Closed(object sender, EventArgs e)
		{
			if (thScannig != null && thScannig.ThreadState == ThreadState.Running)
			{
				thScannig.Abort();
			}
		}

		private void OracleConnectionManagerFrom_Load(object sender, EventArgs e)
		{
			if (cbDataSource.Text.Trim() == string.Empty)
			{
				thScannig = new Thread(new ThreadStart(FillServersComboBoxList));
				thScannig.Start();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Refresh parameters
		/// </summary>
		private void RefreshParameters()
		{
			builder.ConnectionString = ((OracleConnectionManager)conMgr.InnerObject).GetSecureConnectionString();
			pGridConnString.SelectedObject = builder;
			RefreshControls();
			ChangeTestButtonStatus();
		}

		private void SaveParameters()
		{
			conMgr.Properties["ConnectionString"].SetValue(conMgr, builder.ConnectionString);
			conMgr.Properties["Password"].SetValue(conMgr, builder.Password);
		}

		private void RefreshControls()
		{
			try
			{
				bLockUpdate = true;
				
				cbDataSource.Text = builder.Server;
				numUpDnPort.Value = builder.Port;
				tbSid.Text = builder.Sid;
				tbUserName.Text = builder.UserId;
				tbPassword.Text = builder.Password;
				cbSavePassword.Checked = builder.PersistSecurityInfo;
				ckbDirect.Checked = builder.Direct;
			}
			finally
			{
				bLockUpdate = false;
			}
		}

		#endregion

		#region Form Events

		/// <summary>
		/// Save new parameter's values; 
		/// close the form.
		/// </summary>
		private void btOk_Click(object sender, System.EventArgs e)
		{
			this.SaveParameters();
			this.Close();
			this.DialogResult = DialogResult.OK;
		}

		private void tbUserName_TextChanged(object sender, EventArgs e)
		{
			if (!bLockUpdate)
			{
				builder.UserId = ((TextBox)sender).Text;
			}
		}

		private void tbPassword_TextChanged(object sender, EventArgs e)
		{
			if (!bLockUpdate)
			{
				builder.Password = ((TextBox)sender).Text;
			}
		}

		private void tbSid_TextChanged(object sender, EventArgs e)
		{
			if (!bLockUpdate)
			{
				builder.Sid = ((TextBox)sender).Text;
			}
		}

		private void cbSavePassword_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!bLockUpdate)
			{
				builder.PersistSecurityInfo = cbSavePassword.Checked;
			}
		}

		private void numUpDnPort_ValueChanged(object sender, System.EventArgs e)
		{
			if (!bLockUpdate)
			{
				builder.Port = (int)numUpDnPort.Value;
			}
		}

		private void cbDirect_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!bLockUpdate)
			{
				builder.Direct = ckbDirect.Checked;
			}
			if (ckbDirect.Checked)
			{
				pnDirect.Visible = true;
				pnAuthentication.Top = pnDirect.Top + pnDirect.Height;
			}
			else
			{
				pnDirect.Visible = false;
				pnAuthentication.Top = pnDirect.Top;
			}
		}

		private void cbDataSource_TextChanged(object sender, EventArgs e)
		{
			if (cbDataSource.Text == STR_Scanning)
			{
				cbDataSource.TextChanged -= cbDataSourceTextChanged;
				cbDataSource.SelectedIndex = -1;
				cbDataSource.TextChanged += cbDataSourceTextChanged;
			}
			else
			{
				if (!bLockUpdate)
				{
					builder.Server = ((ComboBox)sender).Text;
				}
			}
			ChangeTestButtonStatus();
		}

		private void cbDataSource_DropDown(object sender, EventArgs e)
		{
			if (!filledServersList)
			{
				cbDataSource.Items.Clear();
				if (thScannig == null)
				{
					thScannig = new Thread(new ThreadStart(FillServersComboBoxList));
					thScannig.Start();
				}
				if (!NameUtil.GetServers())
				{
					if (thScannig.ThreadState == ThreadState.Running || thScannig.ThreadState == ThreadState.WaitSleepJoin)
					{
						cbDataSource.Items.Add(STR_Scanning);
					}
				}
				filledServersList = true;
			}
		}

		private delegate void UiCallback(object o);

		private void FillServersCBox(object obj)
		{
			IList list = (IList)obj;
			filledServersList = true;
			cbDataSource.Items.Clear();
			foreach (string ds in list)
			{
				if (!IsAvailable())
				{
					return;
				}
				cbDataSource.Items.Add(ds);
			}
		}

		private void SetCursor(object c)
		{
			if (IsAvailable())
			{
				this.Cursor = (Cursor)c;
			}
		}

		private void FillServersComboBoxList()
		{
			try
			{
				try
				{
					this.Invoke(new UiCallback(SetCursor), new object[] { Cursors.AppStarting });
				}
				catch
				{
				}
				ArrayList al = NameUtil.FindServers();
				if (IsAvailable())
				{
					cbDataSource.Invoke(new UiCallback(FillServersCBox), new object[] { al });
				}
			}
			catch
			{
			}
			finally
			{
				try
				{
					this.Invoke(new UiCallback(SetCursor), new object[] { Cursors.Default });
				}
				catch
				{
				}
			}
		}

		private bool IsAvailable()
		{
			return (cbDataSource != null && !cbDataSource.IsDisposed && !cbDataSource.Disposing && cbDataSource.Visible);
		}

		private void btLicenseInfo_Click(object sender, EventArgs e)
		{
		}

		private void tpAdvanced_Enter(object sender, EventArgs e)
		{
			pGridConnString.Refresh();
		}

		private void OracleConnectionManagerFrom_Enter(object sender, EventArgs e)
		{
			RefreshControls();
		}

		/// <summary>
		/// Test connection to server
		/// </summary>
		private void bnTestConnection_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			OracleConnection conn = new OracleConnection(builder.ToString());
			try
			{
				conn.Open();
				MessageBox.Show("Test connection succeeded.",
					"Devart Oracle Connection Manager Editor",
					MessageBoxButtons.OK,
					MessageBoxIcon.Asterisk);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ComponentBase.FormatMessage("Test connection failed: {0}.", ex.Message),
					"Devart Oracle Connection Manager Editor",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
				conn.Close();
			}
		}

		private void ChangeTestButtonStatus()
		{
			if (!string.IsNullOrEmpty(cbDataSource.Text))
			{
				bnTestConnection.Enabled = true;
			}
			else
			{
				bnTestConnection.Enabled = false;
			}
		}

		#endregion

		#region Designer generated vars

		private System.ComponentModel.IContainer components;

		//Panel branches
		private System.Windows.Forms.Panel pnAuthentication;
		private System.Windows.Forms.Panel pnDirect;

		//tabPage button
		private System.Windows.Forms.Panel pnMain;
		private System.Windows.Forms.Panel pnBottom;
		private System.Windows.Forms.Button bnHelp;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.Button btCancel;

		//Main form tabControl
		private System.Windows.Forms.TabControl tbcMain;
		private System.Windows.Forms.TabPage tpGeneral;
		private System.Windows.Forms.TabPage tpAdvanced;
		private System.Windows.Forms.Button btLicenseInfo;

		//Tabs PropertyGrid
		private System.Windows.Forms.PropertyGrid pGridConnString;

		//AuthenticationBranch
		private System.Windows.Forms.Label lbUserName;
		private System.Windows.Forms.TextBox tbUserName;
		private System.Windows.Forms.CheckBox ckbDirect;
		private System.Windows.Forms.CheckBox cbSavePassword;
		private System.Windows.Forms.TextBox tbPassword;
		private System.Windows.Forms.Label lbPassword;

		//DirectBranch
		private System.Windows.Forms.Label lbSid;
		private System.Windows.Forms.Label lbPort;
		private System.Windows.Forms.NumericUpDown numUpDnPort;
		private System.Windows.Forms.TextBox tbSid;

		// TabPage "General"
		private System.Windows.Forms.ComboBox cbDataSource;
		private System.Windows.Forms.Label lbDataSource;
		private System.Windows.Forms.Button bnTestConnection;

		#endregion
	}
}
