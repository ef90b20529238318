/*
 * Wires the Oracle connection component into the design surface. At startup the designer reports a
 * pending client error, then it builds a verb list that includes a database explorer entry and
 * offers a connect dialog. The error code fetched from shared resources is shown by
 * MessageBoxWorker on a separate thread, and a static flag keeps it to one box at a time. The
 * explorer verb is created once and then kept in step by AddOpenExplorerVerb after each click.
 * OracleConnectForm edits the component's connection directly and puts the prior connection string
 * back unless a connect succeeded.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Resources;
using System.Threading;

using System.Windows.Forms.Design;
using System.Collections.Generic;
using Devart.Common;
using Devart.Common.Design;


namespace Devart.Data.Oracle.Design
{
	public class OracleConnectionDesigner : DbConnectionDesigner
	{
		#region Default designer actions
		#region DownloadDbTools
			/// <summary>
			/// Stays null until the explorer verb is first created; AddOpenExplorerVerb checks it
			/// so that no second copy is added.
			/// </summary>
			DesignerVerb downloadDbToolsVerb;
		const string DownloadDBToolsVerbCaption = "Open in Database Explorer";
		#endregion
		#region Initialize
		public override void Initialize(IComponent component)
		{
		  base.Initialize(component);
			string errorMessage, dontShowKey;
			// A nonzero code is reported to the user; zero means there is nothing to show.
			int err = SharedResources.GetLastOracleError(out errorMessage, out dontShowKey);
			if (err != 0)
			{
			  // The box runs on its own thread so Initialize returns without waiting; the dialog
			  // owner window from the IUIService is handed over as the parent.
			  Thread t = new Thread((new MessageBoxWorker(((IUIService)GetService(typeof(IUIService))).GetDialogOwnerWindow(),err,dontShowKey)).ShowMessage);
				t.Start();
			}
		}
		#endregion
		#region static
		static OracleConnectionDesigner()
		{
			// Runs once, before the designer type is first used, so provider setup comes before
			// any instance.
			ProviderInitializer.Initialize();
		}
		#endregion
		#region CreateVerbs
		protected override void CreateVerbs(DesignerVerbCollection verbs)
		{
			base.CreateVerbs(verbs);
			if (OracleDbToolsProviderHelper.Instance.EnableInCurrentVs)
			{
				// The condition reduces to this: add the verb when the tools service is available,
				// or when it is not but the user has not chosen to hide the prompt.
				if (DatabaseTools.IsServiceAvailable(this, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid) ||
					(!DatabaseTools.IsServiceAvailable(this, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid) &&
					!DownloadDialog.GetDontShowDialog(OracleDbToolsProviderHelper.Instance.DbToolsDontShowKey)))
				{
					verbs.Add(downloadDbToolsVerb = new DesignerVerb(OracleConnectionDesigner.DownloadDBToolsVerbCaption, new EventHandler(OnDownloadDbToolsClick)));
					// The verb field was just set, so this call only adjusts its visibility and
					// does not add another copy.
					AddOpenExplorerVerb(verbs);
				}
			}
			for (int i = 0; i < verbs.Count; i++)
			{
			  DesignerVerb verb =	verbs[i];
			  // The verb is matched by exact caption; removing and re-adding it moves it to the
			  // end of the list, and the break stops the loop from meeting it again.
			  if (verb.Text == "License Information...") 
			  {
				verbs.Remove(verb);
				verbs.Add(verb);
				break;
			  }
			}
		}
		#endregion
		#region CreateConnectForm
		protected override Form CreateConnectForm()
		{
			return new OracleConnectForm((OracleConnection)Component);
		}
		#endregion

		#region GetService
		protected override object GetService(Type serviceType)
		{
			if (serviceType == typeof(ConnectionHelperService))
			{
				// Requests for the generic helper type get the Oracle one, built with no project;
				// every other service type goes to the base designer.
				return new OracleConnectionHelperService(this, (IIdeProject)null);
			}
			return base.GetService(serviceType);
		}
		#endregion

		#region Public Properties
		protected override ConnectionHelperService ConnectionHelperService
		{
			// A new helper is built on each read, so callers get a fresh instance every time.
			get { return new OracleConnectionHelperService(this, (IIdeProject)null); }
		}
		#endregion

		#region Private methods
		public OracleConnectionDesigner()
		{
		}
		protected override void OnLicenseInformation(object sender, EventArgs e)
		{
			// The DTE service is cast with as, so a host without it passes null on to the
			// registrar.
			OracleLicenseDialogLauncherService.ActivateLicenseDialog(GetService(typeof(EnvDTE.DTE)) as EnvDTE._DTE);
		}
		#endregion

		protected void AddOpenExplorerVerb(DesignerVerbCollection verbs)
		{
			// Adds the verb only while it does not exist and the hide flag is unset; when the
			// tools service is missing, its visibility then follows that flag, so setting the flag
			// in the download dialog hides the verb on the next call.
			if (downloadDbToolsVerb == null && 
				!DownloadDialog.GetDontShowDialog(OracleDbToolsProviderHelper.Instance.DbToolsDontShowKey))
			{
				verbs.Add(downloadDbToolsVerb = new DesignerVerb(OracleConnectionDesigner.DownloadDBToolsVerbCaption, new EventHandler(OnDownloadDbToolsClick)));
			}
			if (downloadDbToolsVerb != null && 
				!DatabaseTools.IsServiceAvailable(this, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid))
			{
				downloadDbToolsVerb.Visible = !DownloadDialog.GetDontShowDialog(OracleDbToolsProviderHelper.Instance.DbToolsDontShowKey);
			}
		}
		private void ShowDownloadDialog()
		{
			DownloadDialog downloadDialog = new DownloadDialog(
				OracleDbToolsProviderHelper.Instance.DownloadDbToolsUrl,
				OracleDbToolsProviderHelper.Instance.DbToolsDescription,
				OracleDbToolsProviderHelper.Instance.ProviderFullDescription,
				OracleDbToolsProviderHelper.Instance.DbToolsDontShowKey,
				OracleDbToolsProviderHelper.Instance.DbToolsCondition,
				OracleDbToolsProviderHelper.Instance.DbToolsHelpUrl, 
				GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE, true);

			// Nothing happens when the condition already holds; otherwise the dialog appears, or
			// an error box appears if the user has asked not to see the dialog again.
			if (!DownloadDialog.GetCondition(OracleDbToolsProviderHelper.Instance.DbToolsCondition))
			{
				if (!downloadDialog.GetDontShowDialog())
				{
					downloadDialog.ShowDialog();
				}
				else
				{
					MessageBox.Show(string.Format("{0} is not installed.", OracleDbToolsProviderHelper.Instance.DbToolsDescription),
						"Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
		private void OnDownloadDbToolsClick(Object sender, EventArgs e)
		{
			// Without the provider the download prompt is offered; with it, the component's
			// connection is located in the explorer. Either way the verb is refreshed afterwards
			// so a newly set hide flag takes effect.
			if (!DatabaseTools.IsProviderAvailable(OracleDbToolsProviderHelper.Instance, this))
			{
				ShowDownloadDialog();
			}
			else
			{
				DatabaseTools.FindConnectionInExplorer(Component, this, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid);
			}
			AddOpenExplorerVerb(Verbs);
		}
		#endregion
	}

	#region MessageBoxWorker
	internal class MessageBoxWorker
	{
		object owner;
		int err;
		string dontShowKey;
		/// <summary>
		/// Shared by every worker, so overlapping errors from several designers show only one box;
		/// later calls return at once while one is open.
		/// </summary>
		static bool started = false;
		public MessageBoxWorker(object owner, int err, string dontShowKey)
		{
			this.owner = owner;
			this.err = err;
			this.dontShowKey = dontShowKey;
		}
		public void ShowMessage()
		{
			lock (typeof(MessageBoxWorker))
			{
				if (started)
					return;
				started = true;
			}
			string message;
			switch (err)
			{
				// Each code picks a translated template; code 2 falls back to the code 1 text when
				// there is no key to insert, and any unlisted code gets the generic client failure
				// text.
				case 1:
					message = string.Format(Devart.Data.Oracle.Design.Translator.Oracle_error_1, "dotConnect for Oracle"); 
					break;
				case 2:
					if (dontShowKey != null)
					{
						message = string.Format(Devart.Data.Oracle.Design.Translator.Oracle_error_2, dontShowKey, "dotConnect for Oracle");
					}
					else
					{
						message = string.Format(Devart.Data.Oracle.Design.Translator.Oracle_error_1, "dotConnect for Oracle"); 
					}
					break;
				case 3:
					message = string.Format(Devart.Data.Oracle.Design.Translator.Oracle_error_3, "www.devart.com/dotconnect/oracle/ordering.html"); 
					break;
				case 4:
					message = Devart.Data.Oracle.Design.Translator.Oracle_error_4; 
					break;
				case 5:
					message = string.Format(Devart.Data.Oracle.Design.Translator.Oracle_error_5, "dotConnect for Oracle"); 
					break;
				case 6:
					message = string.Format(Devart.Data.Oracle.Design.Translator.Oracle_error_6, "dotConnect for Oracle", dontShowKey); 
				break;
			case 7:
				message = string.Format(Devart.Data.Oracle.Design.Translator.Oracle_error_7, dontShowKey, "dotConnect for Oracle"); 
				break;
			case 8:
				message = string.Format(Devart.Data.Oracle.Design.Translator.Oracle_error_8, dontShowKey, "dotConnect for Oracle"); 
				break;
			case 9:
					message = string.Format(Devart.Data.Oracle.Design.Translator.Oracle_error_9, "dotConnect for Oracle"); 
					break;
				default:
					message = string.Format(Devart.Data.Oracle.Design.Translator.Connection_to_Oracle_client_failed, "dotConnect for Oracle");
					break;
			}
			// The flag is cleared after the box closes, letting a later error be shown.
			MessageBox.Show(owner as IWin32Window, message, "dotConnect for Oracle");
			started = false;
		}
	}
	#endregion

	#region OracleConnectForm
	internal class OracleConnectForm : Form
	{
		Button button2;
		Button button1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		Label label2;
		Label label3;
		TextBox edUsername;
		TextBox edPassword;
		ComboBox edServer;
	  private System.ComponentModel.Container components = null;
	  OracleConnection connection;
		private System.Windows.Forms.Panel pDirect;
		private System.Windows.Forms.TextBox edSid;
		private System.Windows.Forms.NumericUpDown edPort;
		private System.Windows.Forms.Label lbSid;
		private System.Windows.Forms.Label lbPort;
		private System.Windows.Forms.CheckBox cbDirect;
	private System.Windows.Forms.Label lbDirect;
		/// <summary>
		/// Saved before any edits so that ConnectForm_Closed can undo them when the dialog ends
		/// without a successful connect.
		/// </summary>
		string oldConnectionString;

		/// <summary>
		/// Counts the failed connect attempts allowed before the form cancels itself; only
		/// OracleException failures use up an attempt.
		/// </summary>
		int accessCount = 3;
		public OracleConnectForm(OracleConnection connection)
		{
			InitializeComponent();
			
			oldConnectionString = connection.ConnectionString;
			this.connection = connection;
			edUsername.Text = connection.UserId;
			edPassword.Text = connection.Password;
			edServer.Text = connection.Server;
			edPort.Value = connection.Port;
			edSid.Text = connection.Sid;

			// The height is built as 170 + 30 + 60 = 260, matching the direct-mode size set by
			// cbDirect_CheckedChanged.
			int sz = 170;
			cbDirect.Visible = true;
			sz += 30;

			sz += 60;
			ClientSize = new System.Drawing.Size(ClientSize.Width, sz);

			// The checkbox starts checked, so a direct connection raises no change event and keeps
			// height 260; a non-direct one fires the handler, which shrinks the form to 200 and
			// loads the server list.
			cbDirect.Checked = connection.Direct;
		}

		
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.edPassword = new System.Windows.Forms.TextBox();
			this.edServer = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			panel1 = new System.Windows.Forms.Panel();
			this.lbDirect = new System.Windows.Forms.Label();
			cbDirect = new System.Windows.Forms.CheckBox();
			this.pDirect = new System.Windows.Forms.Panel();
			this.edPort = new System.Windows.Forms.NumericUpDown();
			this.edSid = new System.Windows.Forms.TextBox();
			this.lbSid = new System.Windows.Forms.Label();
			lbPort = new System.Windows.Forms.Label();
			this.edUsername = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
		this.panel1.SuspendLayout();
		this.pDirect.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edPort)).BeginInit();
		this.SuspendLayout();
			// 
			// edPassword
			// 
			this.edPassword.Location = new System.Drawing.Point(90, 50);
			this.edPassword.Name = "edPassword";
			this.edPassword.PasswordChar = '*';
			this.edPassword.Size = new System.Drawing.Size(130, 20);
			this.edPassword.TabIndex = 1;
			this.edPassword.Text = "";
			// 
			// edServer
			// 
			this.edServer.Location = new System.Drawing.Point(90, 80);
			this.edServer.Name = "edServer";
			this.edServer.Size = new System.Drawing.Size(130, 21);
			this.edServer.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 80);
			this.label3.Name = "lbServer";
			this.label3.TabIndex = 2;
			this.label3.Text = "Server";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 20);
			this.label1.Name = "lbUsername";
			this.label1.TabIndex = 0;
			this.label1.Text = "Username";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel1
			// 
			panel1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
		panel1.BorderStyle = BorderStyle.FixedSingle;
		panel1.Controls.Add(this.lbDirect);
		panel1.Controls.Add(cbDirect);
		panel1.Controls.Add(this.pDirect);
			panel1.Controls.Add(this.edUsername);
			panel1.Controls.Add(this.edServer);
			panel1.Controls.Add(edPassword);
			panel1.Controls.Add(label3);
			panel1.Controls.Add(label2);
			panel1.Controls.Add(this.label1);
			panel1.Location = new System.Drawing.Point(14, 10);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(240, 206);
		panel1.TabIndex = 0;
		// 
		// lbDirect
		// 
		this.lbDirect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.lbDirect.Location = new System.Drawing.Point(12, 170);
		this.lbDirect.Name = "lbDirect";
		this.lbDirect.Size = new System.Drawing.Size(66, 23);
		this.lbDirect.TabIndex = 6;
		this.lbDirect.Text = "Direct";
		this.lbDirect.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// cbDirect
		// 
		this.cbDirect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		this.cbDirect.Checked = true;
		this.cbDirect.CheckState = System.Windows.Forms.CheckState.Checked;
		this.cbDirect.Location = new System.Drawing.Point(90, 170);
		this.cbDirect.Name = "cbDirect";
		this.cbDirect.Size = new System.Drawing.Size(23, 24);
		this.cbDirect.TabIndex = 5;
		this.cbDirect.CheckedChanged += new System.EventHandler(this.cbDirect_CheckedChanged);
		// 
		// pDirect
		// 
		this.pDirect.Controls.Add(this.edPort);
		this.pDirect.Controls.Add(this.edSid);
		this.pDirect.Controls.Add(this.lbSid);
		this.pDirect.Controls.Add(lbPort);
		this.pDirect.Location = new System.Drawing.Point(0, 110);
		this.pDirect.Name = "pDirect";
		this.pDirect.Size = new System.Drawing.Size(240, 56);
		this.pDirect.TabIndex = 3;
		// 
		// edPort
		// 
		this.edPort.Location = new System.Drawing.Point(90, 30);
		this.edPort.Maximum = new System.Decimal(new int[] {
															   65535,
															   0,
															   0,
															   0});
		this.edPort.Name = "edPort";
		this.edPort.Size = new System.Drawing.Size(130, 20);
		this.edPort.TabIndex = 4;
		this.edPort.Value = new System.Decimal(new int[] {
															 1521,
															 0,
															 0,
															 0});
		// 
		// edSid
		// 
		this.edSid.Location = new System.Drawing.Point(90, 0);
		this.edSid.Name = "edSid";
		this.edSid.Size = new System.Drawing.Size(130, 20);
		this.edSid.TabIndex = 3;
		this.edSid.Text = "";
		// 
		// lbSid
		// 
		this.lbSid.Location = new System.Drawing.Point(12, 0);
		this.lbSid.Name = "lbSid";
		this.lbSid.Size = new System.Drawing.Size(91, 23);
		this.lbSid.TabIndex = 9;
		this.lbSid.Text = "SID";
		this.lbSid.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// lbPort
		// 
		lbPort.Location = new System.Drawing.Point(12, 30);
		lbPort.Name = "lbPort";
		lbPort.Size = new System.Drawing.Size(86, 23);
		lbPort.TabIndex = 7;
		lbPort.Text = "Port";
		lbPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// edUsername
		// 
		this.edUsername.Location = new System.Drawing.Point(90, 20);
		this.edUsername.Name = "edUsername";
		this.edUsername.Size = new System.Drawing.Size(130, 20);
		this.edUsername.TabIndex = 0;
		this.edUsername.Text = "";
		// 
		// label2
		// 
		label2.Location = new System.Drawing.Point(12, 50);
		label2.Name = "lbPassword";
		label2.TabIndex = 1;
		label2.Text = "Password";
		label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// button1
		// 
		button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		button1.DialogResult = DialogResult.Cancel;
		button1.Location = new System.Drawing.Point(142, 228);
		button1.Name = "btCancel";
		button1.TabIndex = 2;
		button1.Text = "Cancel";
		// 
		// button2
		// 
		button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
		button2.Location = new System.Drawing.Point(56, 228);
		button2.Name = "btConnect";
		button2.TabIndex = 1;
		button2.Text = "Connect";
		button2.Click += new System.EventHandler(this.button2_Click);
		// 
		// ConnectForm
		// 
		this.AcceptButton = button2;
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.CancelButton = button1;
		this.ClientSize = new System.Drawing.Size(264, 260);
		this.Controls.Add(panel1);
		this.Controls.Add(button1);
		this.Controls.Add(button2);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "ConnectForm";
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Connect";
		this.Closed += new System.EventHandler(this.ConnectForm_Closed);
		this.panel1.ResumeLayout(false);
		this.pDirect.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.edPort)).EndInit();
		this.ResumeLayout(false);

		}
		#region Button Click routine
		//------------------------------------------------------------
		void button2_Click(object sender, EventArgs e)
		{
			// Closing first makes the new settings take effect on the following Open.
			connection.Close();
			
			connection.Direct = cbDirect.Checked;
			connection.UserId = edUsername.Text;
			connection.Password = edPassword.Text;
			connection.Server = edServer.Text;
			connection.Port = (int)edPort.Value;
			connection.Sid = edSid.Text;

			try { 
				Cursor.Current = SqlCursors.WaitCursor;
				connection.Open();
				Cursor.Current = Cursors.Default;
				DialogResult = DialogResult.OK;
			}
			catch (InvalidOperationException ex) {
			 // Invalid-operation errors are shown without using up an attempt.
			 Cursor.Current = Cursors.Default;
				MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (OracleException ex) {
				Cursor.Current = Cursors.Default;
				// Three server errors set Cancel, which closes the dialog and lets the Closed
				// handler restore the old connection string.
				--accessCount;
				if (accessCount == 0)
				{
					DialogResult = DialogResult.Cancel;
				}
				// These server codes move focus to the field most likely to need changing before
				// the error text is shown.
				switch (ex.Code)
				{ 
					case 12154:
					case 12203:
						this.ActiveControl = edServer;
					break;
					case 1017:
						// Focus goes to the password field unless the user is already in the
						// username field.
						if (this.ActiveControl != edUsername)
						{
							this.ActiveControl = edPassword;
						}
					break;
					case 1005:
						this.ActiveControl = edPassword;
					break;
				}
				MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		//------------------------------------------------------------
		private void ConnectForm_Closed(object sender, EventArgs e)
		{
			if (this.DialogResult != DialogResult.OK)
			{
				// Undoes every field copied in by button2_Click, including when the attempt limit
				// is reached.
				connection.ConnectionString = oldConnectionString;
			}
		}
		//------------------------------------------------------------
		#endregion

		private void cbDirect_CheckedChanged(object sender, EventArgs e)
		{
			// A base height of 200 grows by 60 when the direct panel with the SID and port fields
			// is visible.
			int sz = 200;
			if (cbDirect.Checked)
			{
				sz += 60;
				label3.Text = "Host";
				edServer.Items.Clear();
			}
			else
			{
				label3.Text = "Server";
				edServer.Items.Clear();
                try
                {
                    // A null connection falls back to an empty home; any failure while listing
                    // leaves the drop-down empty instead of raising an error.
                    string[] servers = OracleConnection.GetServerList(connection == null ? String.Empty : connection.Home);
                    for (int i = 0; i < servers.Length; i++)
                        edServer.Items.Add(servers[i]);
                }
                catch 
                {
                    edServer.Items.Clear();                
                }
			}
			pDirect.Visible = cbDirect.Checked;
			
			ClientSize = new System.Drawing.Size(ClientSize.Width, sz);
		}
	}
	#endregion

	#region OracleLicenseDialogLauncherService
	/// <summary>
	/// Opens the License dialog.
	/// </summary>
	public class OracleLicenseDialogLauncherService
	{
		#region Public methods

		/// <summary>
		/// Opens the License dialog.
		/// </summary>
		/// <param name="applicationObject">The instance of DTE object.</param>
		public static void ActivateLicenseDialog(EnvDTE._DTE applicationObject)
		{
			// Passes the DTE object straight to the registrar; a null from the caller's cast is
			// not checked here.
			OracleProviderRegistrar.Register(applicationObject);
		}

		#endregion
	}
	#endregion
}
