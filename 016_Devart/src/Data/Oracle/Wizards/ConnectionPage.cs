/*
 * Wizard page that edits the wizard's shared OracleConnection through username, password, server,
 * home, SID, port and direct-mode controls. OnActivate takes the connection from GeneratorOptions
 * and copies it into the controls with FillParams. Each later edit flows back through
 * HandleChanges, rechecks the Next and Test buttons, and reselects a matching entry in the
 * existing-connections list. The lock_change flag stops the two copying directions from
 * retriggering each other. When the page is shown, the list is filled from the global component
 * cache and, if the designer host offers the tools service, from its design connections; choosing
 * an entry overwrites the connection string.
 */
namespace Devart.Data.Oracle.Wizards
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Collections;
	using System.Windows.Forms;
	using System.CodeDom;
	using System.Data.Common;

    using Devart.Common;
    using Devart.Common.Design;
    using Devart.Common.Design.WizardBase;
    using Devart.Data.Oracle.Design;

	/// <summary>
	/// Wizard page for connection settings.
	/// </summary>
	internal class ConnectionPage : Devart.Common.Design.WizardBase.InteriorPage {
		private Button btTest;
		private PictureBox pictureBox1;
		protected ComboBox ConnectionComboBox;
        private Label lbConnection;
		private Panel panel2;
		private CheckBox cbDirect;
		private Panel pDirect;
		private NumericUpDown edPort;
		private TextBox edSid;
		private Label lbSid;
		private Label lbPort;
		private TextBox edUsername;
		private ComboBox cbServer;
		private TextBox edPassword;
		private Label label1;
		private Label label2;
		private Label label3;
		private Panel panel3;
		private Panel panel5;
		private Panel pDbTools;
		private Panel pnHome;
		protected ComboBox HomeComboBox;
        private Label label4;
		private Button btAdvanced;
		/// <summary>
		/// Set while FillParams or HandleChanges copies values, so change events raised by that
		/// copying return early instead of writing half-filled values back.
		/// </summary>
		private bool lock_change = false;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Reassigned from GeneratorOptions on each activation; the controls edit this object in
		/// place.
		/// </summary>
		private OracleConnection con;

		public ConnectionPage(Wizard owner) : base(owner) {
			InitializeComponent();

			// Any failure while listing Oracle homes is swallowed, which leaves the home list
			// empty.
			try {
				foreach (OracleHome home in OracleConnection.Homes)
					HomeComboBox.Items.Add(home.Name);
			}
			catch {
			}
		}

		protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
		}

		protected override bool OnActivate(bool forward) {
			try {				
				// FillParams must run after this assignment, because it and SetButtonEnabled both
				// read con.
				con = ((GeneratorOptions)Wizard).Connection;

				FillParams();
				SetButtonEnabled();
			}
			catch (Exception E) {
				this.Wizard.ShowErrorMessage(E.Message);
				// On error the message is shown and false is returned without running the base
				// activation.
				return false;
			}
			return base.OnActivate (forward);
		}

        protected override bool OnDeactivate(bool forward)
        {
            try
            {
                // Next is re-enabled on leaving, since SetButtonEnabled may have disabled it while
                // this page was shown.
                Wizard.ButtonNext.Enabled = true;
                // If the edited user or server differs from the wizard's stored values, the types
                // view and the selected complex types are cleared.
                if ((con.UserId != ((GeneratorOptions)Wizard).UserId) || (con.Server != ((GeneratorOptions)Wizard).Server))
                {
                    ((GeneratorOptions)Wizard).typesView.Clear();
                    ((GeneratorOptions)Wizard).SelectedComplexTypes.Clear();
                }
            }
            catch (Exception E)
            {
                Wizard.ShowErrorMessage(E.Message);
                return false;
            }
            return base.OnDeactivate(forward);
        }

		#region Methods

		private void SetButtonEnabled() {
			Button nextbutton = Wizard.ButtonNext;
			Button testBtn = btTest;

			// Only used for direct mode with an empty SID, where a non-empty ServiceName must
			// stand in for it.
			bool correctCon = (con != null) ? (con.ServiceName != "") : false;
			
		    // Username and password must be both empty or both filled, so "user" with "" fails;
		    // "/" with an empty password is the one exception.
		    bool buttonsEnabled = (edUsername.Text != "" == (edPassword.Text != "")) || (edUsername.Text == "/" && edPassword.Text == "");
		    // Example: direct mode, SID "" and ServiceName "" disable both buttons even when the
		    // server is filled.
		    buttonsEnabled = buttonsEnabled 
		        && cbServer.Text != "" 
		        && (cbDirect.Checked && edSid.Text == "" ? correctCon : true);

		    nextbutton.Enabled = buttonsEnabled;
		    testBtn.Enabled = buttonsEnabled;
		}

        /// <summary>
        /// Returns the first DesignConnection item whose connection string is equivalent to con's,
        /// or null; other items are skipped.
        /// </summary>
        private object FindByParams(){
            OracleConnectionStringBuilder con1 = new OracleConnectionStringBuilder(con.ConnectionString);

            foreach (ComboboxItem item in ConnectionComboBox.Items) {
                DesignConnection desConn;
				if((desConn = item.Component as DesignConnection) != null) {
                    OracleConnectionStringBuilder con2 = new OracleConnectionStringBuilder(desConn.ConnectionString);
                    if (con1.EquivalentTo(con2, true))
						return item;
				}
        	}

			return null;
		}

		/// <summary>
		/// Searches cached OracleConnection items first, then design connections when the tools
		/// service exists; with no match the selection is cleared.
		/// </summary>
		private void FindByConnection(){
			if (!IsDbToolsPanelVisible)
				return;

			object itemToSelect = null;

			foreach (ComboboxItem item in ConnectionComboBox.Items) {
				OracleConnection conn;
				if((conn = item.Component as OracleConnection) != null) {
					OracleConnectionStringBuilder con1 = new OracleConnectionStringBuilder(conn.ConnectionString);
					OracleConnectionStringBuilder con2 = new OracleConnectionStringBuilder(con.ConnectionString);
					if (con1.EquivalentTo(con2, true)) {
						itemToSelect = item;
						break;
					}
				}
			}

			if (itemToSelect == null && this.ParentWizard.DesignerHost != null && DatabaseTools.IsServiceAvailable(this.ParentWizard.DesignerHost, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid))
				itemToSelect = FindByParams();

			// A matched item is equivalent to con, so the selection handler this may raise leaves
			// con unchanged.
			ConnectionComboBox.SelectedItem = itemToSelect;
		}

		/// <summary>
		/// Adds each design connection from the tools service after the cached OracleConnection
		/// items.
		/// </summary>
		private void GetDesignConnections()
		{
			if (this.ParentWizard.DesignerHost != null && DatabaseTools.IsServiceAvailable(this.ParentWizard.DesignerHost, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid))
			{
				ArrayList objects = new ArrayList();
				DatabaseTools.GetConnections(this.ParentWizard.DesignerHost, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid, objects);
				foreach (DesignConnection con in objects)
					ConnectionComboBox.Items.Add(new ComboboxItem(con, con.ToString()));
			}
		}

		private void UpdateConnList()
		{
			// Selection is cleared before the items, then the list is rebuilt and the entry
			// matching con is reselected.
			ConnectionComboBox.SelectedIndex = -1;
			ConnectionComboBox.Items.Clear();
			if (IsDbToolsPanelVisible)
			{
				ArrayList list = GlobalComponentsCache.GetObjects(typeof(OracleConnection));
				for (int i = 0; i < list.Count; i++) {
					OracleConnection con = (OracleConnection)list[i];
					ConnectionComboBox.Items.Add(new ComboboxItem(con, GlobalComponentsCache.GetKeyString(con)));
				}
				if (this.ParentWizard.DesignerHost != null && DatabaseTools.IsServiceAvailable(this.ParentWizard.DesignerHost, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid))
					GetDesignConnections();

				FindByConnection();
			}
		}

		/// <summary>
		/// List filling and matching run only while this panel is visible.
		/// </summary>
		protected bool IsDbToolsPanelVisible {
	        get { return pDbTools.Visible; }
			set {
				if (pDbTools.Visible == value)
			        return;
		        pDbTools.Visible = value;
			}
		}

		/// <summary>
		/// Handlers raised by the assignments below skip HandleChanges because lock_change is set.
		/// An empty Home selects the default Oracle home, if any.
		/// </summary>
		private void FillParams()
		{
			if (lock_change)
				return;

			lock_change = true;
			try
			{
				// Username must be set before password: setting it clears the password through
				// edUsername_ResetPassword.
				edUsername.Text = con.UserId;
				edPassword.Text = con.Password;
				cbServer.Text = con.Server;
				if (con.Home == "")
				{
					OracleHome h = OracleConnection.Homes.DefaultHome;
					if (h != null)
						HomeComboBox.SelectedItem = h.Name;
				}
				else
					HomeComboBox.SelectedItem = con.Home;

				edSid.Text = con.Sid;
				// A port outside 0 to 65535 makes NumericUpDown throw, which OnActivate reports as
				// an error.
				edPort.Value = con.Port;
				cbDirect.Checked = con.Direct;
			}
			finally
			{
				lock_change = false;
			}

			// Runs after unlocking so the filled values are written back to con and buttons and
			// list selection are refreshed; for example, a default home chosen above becomes
			// con.Home.
			edUsername_TextChanged(null, null);
		}

		/// <summary>
		/// Writes every control value into con, taking HomeComboBox's text as Home and truncating
		/// the port to int.
		/// </summary>
		private void HandleChanges()
		{
			if (lock_change)
				return;

			lock_change = true;
			try
			{
				con.UserId = edUsername.Text;
				con.Password = edPassword.Text;
				con.Server = cbServer.Text;
				con.Home = HomeComboBox.Text;
				con.Sid = edSid.Text;
				con.Port = (int)edPort.Value;
				con.Direct = cbDirect.Checked;
			}
			finally
			{
				lock_change = false;
			}
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionPage));
            this.btTest = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.ConnectionComboBox = new System.Windows.Forms.ComboBox();
            this.lbConnection = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.edUsername = new System.Windows.Forms.TextBox();
            this.cbServer = new System.Windows.Forms.ComboBox();
            this.edPassword = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbDirect = new System.Windows.Forms.CheckBox();
            this.pDirect = new System.Windows.Forms.Panel();
            this.edPort = new System.Windows.Forms.NumericUpDown();
            this.edSid = new System.Windows.Forms.TextBox();
            this.lbSid = new System.Windows.Forms.Label();
            this.lbPort = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel5 = new System.Windows.Forms.Panel();
            this.btAdvanced = new System.Windows.Forms.Button();
            this.pnHome = new System.Windows.Forms.Panel();
            this.HomeComboBox = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.pDbTools = new System.Windows.Forms.Panel();
            this.pnHeader.SuspendLayout();
            this.pnPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel2.SuspendLayout();
            this.pDirect.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edPort)).BeginInit();
            this.panel3.SuspendLayout();
            this.panel5.SuspendLayout();
            this.pnHome.SuspendLayout();
            this.pDbTools.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnHeader
            // 
            this.pnHeader.Controls.Add(this.pictureBox1);
            this.pnHeader.Controls.SetChildIndex(this.pictureBox1, 0);
            this.pnHeader.Controls.SetChildIndex(this.lbHeaderTitle, 0);
            this.pnHeader.Controls.SetChildIndex(this.lbHeaderSubtitle, 0);
            // 
            // pnPage
            // 
            this.pnPage.Controls.Add(this.panel3);
            this.pnPage.Size = new System.Drawing.Size(492, 291);
            this.pnPage.VisibleChanged += new System.EventHandler(this.pnPage_VisibleChanged);
            // 
            // lbHeaderTitle
            // 
            this.lbHeaderTitle.Size = new System.Drawing.Size(196, 13);
            this.lbHeaderTitle.Text = "Setup data connection properties";
            // 
            // lbHeaderSubtitle
            // 
            this.lbHeaderSubtitle.Size = new System.Drawing.Size(352, 32);
            this.lbHeaderSubtitle.Text = "The data connection specifies how to find and log into specific Oracle server.";
            // 
            // btTest
            // 
            this.btTest.Enabled = false;
            this.btTest.Location = new System.Drawing.Point(75, 27);
            this.btTest.Name = "btTest";
            this.btTest.Size = new System.Drawing.Size(104, 23);
            this.btTest.TabIndex = 1;
            this.btTest.Text = "&Test Connection";
            this.btTest.Click += new System.EventHandler(this.btTest_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("WizardDatabase")));
            this.pictureBox1.Location = new System.Drawing.Point(403, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(85, 52);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // ConnectionComboBox
            // 
            this.ConnectionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ConnectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ConnectionComboBox.Location = new System.Drawing.Point(75, 0);
            this.ConnectionComboBox.Name = "cbConnection";
            this.ConnectionComboBox.Size = new System.Drawing.Size(220, 21);
            this.ConnectionComboBox.TabIndex = 1;
            this.ConnectionComboBox.SelectedValueChanged += new System.EventHandler(this.cbConnection_SelectedValueChanged);
            // 
            // lbConnection
            // 
            this.lbConnection.AutoSize = true;
            this.lbConnection.Location = new System.Drawing.Point(-3, 3);
            this.lbConnection.Name = "lbConnection";
            this.lbConnection.Size = new System.Drawing.Size(46, 13);
            this.lbConnection.TabIndex = 0;
            this.lbConnection.Text = "&Existing:";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.edUsername);
            this.panel2.Controls.Add(this.cbServer);
            this.panel2.Controls.Add(this.edPassword);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 30);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(364, 90);
            this.panel2.TabIndex = 1;
            // 
            // edUsername
            // 
            this.edUsername.Location = new System.Drawing.Point(75, 0);
            this.edUsername.Name = "edUsername";
            this.edUsername.Size = new System.Drawing.Size(220, 20);
            this.edUsername.TabIndex = 1;
            this.edUsername.TextChanged += new System.EventHandler(this.edUsername_ResetPassword);
            // 
            // cbServer
            // 
            this.cbServer.Location = new System.Drawing.Point(75, 60);
            this.cbServer.Name = "cbServer";
            this.cbServer.Size = new System.Drawing.Size(220, 21);
            this.cbServer.TabIndex = 5;
            this.cbServer.TextChanged += new System.EventHandler(this.edUsername_TextChanged);
            // 
            // edPassword
            // 
            this.edPassword.Location = new System.Drawing.Point(75, 30);
            this.edPassword.Name = "edPassword";
            this.edPassword.PasswordChar = '*';
            this.edPassword.Size = new System.Drawing.Size(220, 20);
            this.edPassword.TabIndex = 3;
            this.edPassword.TextChanged += new System.EventHandler(this.edUsername_TextChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(-3, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 23);
            this.label1.TabIndex = 4;
            this.label1.Text = "&Server:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(-3, 28);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 23);
            this.label2.TabIndex = 2;
            this.label2.Text = "&Password:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(-3, -2);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 23);
            this.label3.TabIndex = 0;
            this.label3.Text = "&Username:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbDirect
            // 
            this.cbDirect.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbDirect.Checked = true;
            this.cbDirect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbDirect.Location = new System.Drawing.Point(-4, -4);
            this.cbDirect.Name = "cbDirect";
            this.cbDirect.Size = new System.Drawing.Size(92, 24);
            this.cbDirect.TabIndex = 0;
            this.cbDirect.Text = "&Direct:";
            this.cbDirect.Visible = true;
            this.cbDirect.CheckedChanged += new System.EventHandler(this.cbDirect_CheckedChanged);
            // 
            // pDirect
            // 
            this.pDirect.Controls.Add(this.edPort);
            this.pDirect.Controls.Add(this.edSid);
            this.pDirect.Controls.Add(this.lbSid);
            this.pDirect.Controls.Add(this.lbPort);
            this.pDirect.Dock = System.Windows.Forms.DockStyle.Top;
            this.pDirect.Location = new System.Drawing.Point(0, 150);
            this.pDirect.Name = "pDirect";
            this.pDirect.Size = new System.Drawing.Size(364, 60);
            this.pDirect.TabIndex = 3;
            // 
            // edPort
            // 
            this.edPort.Location = new System.Drawing.Point(75, 30);
            this.edPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.edPort.Name = "edPort";
            this.edPort.Size = new System.Drawing.Size(220, 20);
            this.edPort.TabIndex = 3;
            this.edPort.Value = new decimal(new int[] {
            1521,
            0,
            0,
            0});
            this.edPort.ValueChanged += new System.EventHandler(this.edUsername_TextChanged);
            // 
            // edSid
            // 
            this.edSid.Location = new System.Drawing.Point(75, 0);
            this.edSid.Name = "edSid";
            this.edSid.Size = new System.Drawing.Size(220, 20);
            this.edSid.TabIndex = 1;
            this.edSid.TextChanged += new System.EventHandler(this.edUsername_TextChanged);
            // 
            // lbSid
            // 
            this.lbSid.Location = new System.Drawing.Point(-3, -2);
            this.lbSid.Name = "lbSid";
            this.lbSid.Size = new System.Drawing.Size(91, 23);
            this.lbSid.TabIndex = 0;
            this.lbSid.Text = "S&ID:";
            this.lbSid.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbPort
            // 
            this.lbPort.Location = new System.Drawing.Point(-3, 27);
            this.lbPort.Name = "lbPort";
            this.lbPort.Size = new System.Drawing.Size(86, 23);
            this.lbPort.TabIndex = 2;
            this.lbPort.Text = "P&ort:";
            this.lbPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panel5);
            this.panel3.Controls.Add(this.pDirect);
            this.panel3.Controls.Add(this.pnHome);
            this.panel3.Controls.Add(this.panel2);
            this.panel3.Controls.Add(this.pDbTools);
            this.panel3.Location = new System.Drawing.Point(43, 14);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(364, 274);
            this.panel3.TabIndex = 14;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.btAdvanced);
            this.panel5.Controls.Add(this.btTest);
            this.panel5.Controls.Add(this.cbDirect);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel5.Location = new System.Drawing.Point(0, 210);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(364, 53);
            this.panel5.TabIndex = 4;
            // 
            // btAdvanced
            // 
            this.btAdvanced.Location = new System.Drawing.Point(185, 27);
            this.btAdvanced.Name = "btAdvanced";
            this.btAdvanced.Size = new System.Drawing.Size(110, 23);
            this.btAdvanced.TabIndex = 2;
            this.btAdvanced.Text = "&Advanced...";
            this.btAdvanced.UseVisualStyleBackColor = true;
            this.btAdvanced.Click += new System.EventHandler(this.btAdvanced_Click);
            // 
            // pnHome
            // 
            this.pnHome.Controls.Add(this.HomeComboBox);
            this.pnHome.Controls.Add(this.label4);
            this.pnHome.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnHome.Location = new System.Drawing.Point(0, 120);
            this.pnHome.Name = "pnHome";
            this.pnHome.Size = new System.Drawing.Size(364, 30);
            this.pnHome.TabIndex = 2;
            // 
            // HomeComboBox
            // 
            this.HomeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.HomeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.HomeComboBox.Location = new System.Drawing.Point(75, 0);
            this.HomeComboBox.Name = "cbHome";
            this.HomeComboBox.Size = new System.Drawing.Size(220, 21);
            this.HomeComboBox.TabIndex = 1;
            this.HomeComboBox.SelectedIndexChanged += new System.EventHandler(this.cbHome_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(-3, 3);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(38, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "&Home:";
            // 
            // pDbTools
            // 
            this.pDbTools.Controls.Add(this.ConnectionComboBox);
            this.pDbTools.Controls.Add(this.lbConnection);
            this.pDbTools.Dock = System.Windows.Forms.DockStyle.Top;
            this.pDbTools.Location = new System.Drawing.Point(0, 0);
            this.pDbTools.Name = "pDbTools";
            this.pDbTools.Size = new System.Drawing.Size(364, 30);
            this.pDbTools.TabIndex = 0;
            // 
            // ConnectionPage
            // 
            this.Name = "ObjectsWizStep1Page";
            this.Size = new System.Drawing.Size(492, 351);
            this.pnHeader.ResumeLayout(false);
            this.pnHeader.PerformLayout();
            this.pnPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.pDirect.ResumeLayout(false);
            this.pDirect.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edPort)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.pnHome.ResumeLayout(false);
            this.pnHome.PerformLayout();
            this.pDbTools.ResumeLayout(false);
            this.pDbTools.PerformLayout();
            this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Clearing a non-empty password raises its TextChanged, which does the update, so the
		/// update is called directly only when the password was already empty.
		/// </summary>
		private void edUsername_ResetPassword(object sender, EventArgs e) {
			if (edPassword.Text != "")
				edPassword.Text = "";
			else
				edUsername_TextChanged(sender, e);
		}

		/// <summary>
		/// Opens con with the current values; a TimesTen server counts as a failure, every error is
		/// shown in a message box, and con is closed in every case.
		/// </summary>
		private void btTest_Click(object sender, EventArgs e) {
			Cursor.Current = Cursors.WaitCursor;
			try {
				con.Open();                
                
                if (con.ServerType == OracleServerType.TimesTen)
					throw new NotSupportedException("Oracle TimesTen is not supported.");

				MessageBox.Show(this, "Successfully connected!", Wizard.Parent.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch(Exception Ex)	{
				MessageBox.Show(this, Ex.Message, Wizard.Parent.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally {
				con.Close();
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// HandleChanges must come before FindByConnection, because matching compares con's
		/// connection string.
		/// </summary>
		private void edUsername_TextChanged(object sender, EventArgs e) {
			if (lock_change)
				return;

			HandleChanges();
			SetButtonEnabled();
            FindByConnection();
		}

		/// <summary>
		/// The list panel is shown when the cache holds any OracleConnection or the tools service
		/// is available.
		/// </summary>
		private void pnPage_VisibleChanged(object sender, EventArgs e) {
			if (!this.Visible)
				return;

			bool hasDbTools = GlobalComponentsCache.GetObjects(typeof(OracleConnection)).Count > 0;
			hasDbTools = hasDbTools || (this.ParentWizard.DesignerHost != null && DatabaseTools.IsServiceAvailable(this.ParentWizard.DesignerHost, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid));

			IsDbToolsPanelVisible = hasDbTools;
			if (IsDbToolsPanelVisible)
				UpdateConnList();
		}

		/// <summary>
		/// Nothing is added when no home is selected, and any failure leaves the list empty.
		/// </summary>
		private void FillServerList() {
			cbServer.Items.Clear();
			if (HomeComboBox.SelectedIndex >= 0) {
				try {
					OracleHome h = OracleConnection.Homes[(string)HomeComboBox.SelectedItem];
					cbServer.Items.AddRange(h.GetServerList());
				}
				catch {
				}
			}
		}

		/// <summary>
		/// Direct mode hides the home panel, shows SID and port, and drops server suggestions;
		/// otherwise they are reloaded from the selected home.
		/// </summary>
		private void cbDirect_CheckedChanged(object sender, EventArgs e) {
			if (cbDirect.Checked)
				cbServer.Items.Clear();
			else
				FillServerList();

            pnHome.Visible = !cbDirect.Checked;
			pDirect.Visible = cbDirect.Checked;

			HandleChanges();
			FindByConnection();
		}

		private void cbHome_SelectedIndexChanged(object sender, EventArgs e) {
			FillServerList();

			HandleChanges();
			FindByConnection();
		}

		/// <summary>
		/// For a design-connection item whose string differs from con's, copies it into con and
		/// refills the controls.
		/// </summary>
		private void SelectDesignConnection() {
			if (ConnectionComboBox.SelectedItem != null) {
				OracleConnectionStringBuilder con2 = null;

				DesignConnection designCon = ((ComboboxItem)ConnectionComboBox.SelectedItem).Component as DesignConnection;
				if (designCon != null) {
					con2 = new OracleConnectionStringBuilder(designCon.ConnectionString);
				}

				OracleConnection con = ((ComboboxItem)ConnectionComboBox.SelectedItem).Component as OracleConnection;
				if (con != null) {
					con2 = new OracleConnectionStringBuilder(con.ConnectionString);
				}

				if (con2 == null)
					return;

                OracleConnectionStringBuilder con1 = new OracleConnectionStringBuilder(this.con.ConnectionString);
                if (!con1.EquivalentTo(con2, true)) {
					this.con.ConnectionString = designCon.ConnectionString;
					FillParams();
				}
			}
		}

		/// <summary>
		/// An OracleConnection item that differs from con replaces con's connection string and
		/// refills the controls; otherwise the design-connection path is tried when the tools
		/// service exists.
		/// </summary>
		private void cbConnection_SelectedValueChanged(object sender, EventArgs e) {
			if (ConnectionComboBox.SelectedItem != null) {
				OracleConnection con = ((ComboboxItem)ConnectionComboBox.SelectedItem).Component as OracleConnection;
			    if (con != null) {
					OracleConnectionStringBuilder con2 = new OracleConnectionStringBuilder(con.ConnectionString);

					OracleConnectionStringBuilder con1 = new OracleConnectionStringBuilder(this.con.ConnectionString);
                    if (!con1.EquivalentTo(con2, true)) {
						this.con.ConnectionString = con.ConnectionString;
						FillParams();
						return;
					}
				}
			}

			if (this.ParentWizard.DesignerHost != null && DatabaseTools.IsServiceAvailable(this.ParentWizard.DesignerHost, OracleDbToolsProviderHelper.Instance.DbToolsProviderGuid))
                SelectDesignConnection();
		}

		/// <summary>
		/// The cast throws InvalidCastException if the owning wizard is not a DesignWizard.
		/// </summary>
		private DesignWizard ParentWizard {
			get {
				return (DesignWizard)Wizard;
			}
		}

		/// <summary>
		/// Opens the connection editor on con; on OK the controls and list match are refreshed from
		/// con.
		/// </summary>
		private void btAdvanced_Click(object sender, EventArgs e) {
			DesignConnection con = new DesignConnection("", "", "", SourceType.Internal, this.con, null);
			using (Devart.Data.Oracle.Design.OracleConnectionEditorForm f = new Devart.Data.Oracle.Design.OracleConnectionEditorForm(this.ParentWizard.DesignerHost)) {
				f.Component = this.con;
				f.DesignConnection = con;
				f.IdeProject = this.ParentWizard.Project;
				if (f.ShowDialog() == DialogResult.OK) {
					FillParams();
					FindByConnection();
				}
			}
		}
    }
}
