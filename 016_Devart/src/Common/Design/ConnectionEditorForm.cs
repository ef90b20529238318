using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Connection editor dialog: the provider's connection string builder in a property grid and
	/// as text, a Test Connection button, the client/server information of an opened connection;
	/// OK writes the connection string to the edited connection.
	/// </summary>
	public class ConnectionEditorForm : Form
	{
		protected DbConnectionStringBuilder connectionString;
		protected ConnectionHelperService connectionHelper;
		private DbConnection component;
		private IIdeProject ideProject;
		private DesignConnection designConnection;
		private bool modified;

		protected TabControl tabControl;
		protected PropertyGrid propertyGrid;
		protected TextBox edConnectionString;
		protected TextBox edInfo;
		protected Button btTest;
		protected Button btOK;
		protected Button btCancel;

		public ConnectionEditorForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			tabControl = new TabControl();
			TabPage pgProperties = new TabPage("Properties");
			TabPage pgString = new TabPage("Connection String");
			TabPage pgInfo = new TabPage("Info");
			propertyGrid = new PropertyGrid();
			edConnectionString = new TextBox();
			edInfo = new TextBox();
			btTest = new Button();
			btOK = new Button();
			btCancel = new Button();
			SuspendLayout();
			tabControl.Location = new Point(8, 8);
			tabControl.Size = new Size(420, 330);
			tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tabControl.TabPages.AddRange(new TabPage[] { pgProperties, pgString, pgInfo });
			propertyGrid.Dock = DockStyle.Fill;
			propertyGrid.ToolbarVisible = false;
			propertyGrid.PropertyValueChanged += delegate { OnBuilderChanged(); };
			pgProperties.Controls.Add(propertyGrid);
			edConnectionString.Dock = DockStyle.Fill;
			edConnectionString.Multiline = true;
			edConnectionString.Leave += delegate { OnConnectionStringTextChanged(); };
			pgString.Controls.Add(edConnectionString);
			edInfo.Dock = DockStyle.Fill;
			edInfo.Multiline = true;
			edInfo.ReadOnly = true;
			edInfo.ScrollBars = ScrollBars.Both;
			pgInfo.Controls.Add(edInfo);
			btTest.Text = "Test Connection";
			btTest.Size = new Size(110, 25);
			btTest.Location = new Point(8, 346);
			btTest.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			btTest.Click += delegate { TestConnection(true); };
			btOK.Text = "OK";
			btOK.Location = new Point(272, 346);
			btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btOK.DialogResult = DialogResult.OK;
			btOK.Click += delegate { ApplyChanges(); };
			btCancel.Text = "Cancel";
			btCancel.Location = new Point(353, 346);
			btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = btOK;
			CancelButton = btCancel;
			ClientSize = new Size(436, 378);
			Controls.AddRange(new Control[] { tabControl, btTest, btOK, btCancel });
			FormBorderStyle = FormBorderStyle.Sizable;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Connection Editor";
			ResumeLayout(false);
		}

		/// <summary>The connection being edited; its connection string fills the editor.</summary>
		public DbConnection Component
		{
			get { return component; }
			set
			{
				component = value;
				if (connectionString != null && value != null)
					connectionString.ConnectionString = value.ConnectionString;
				ShowBuilder();
				Modified = false;
			}
		}

		/// <summary>The design-time connection (Server Explorer's or a component's) the edited string goes back to.</summary>
		public DesignConnection DesignConnection
		{
			get { return designConnection; }
			set { designConnection = value; }
		}

		public IIdeProject IdeProject
		{
			get { return ideProject; }
			set { ideProject = value; }
		}

		/// <summary>True once the user changed a setting.</summary>
		public bool Modified
		{
			get { return modified; }
			set { modified = value; }
		}

		/// <summary>The connection string as edited so far.</summary>
		public string ConnectionString
		{
			get { return connectionString == null ? string.Empty : connectionString.ConnectionString; }
		}

		protected virtual ConnectionHelperService GetConnectionHelper()
		{
			return connectionHelper;
		}

		/// <summary>The client and server information shown for a connection.</summary>
		protected virtual string BuildConnectionInfo(IDbConnection con)
		{
			return string.Format("Server:\n  {0}", con.State == ConnectionState.Open ? ((DbConnection)con).ServerVersion : "(not connected)");
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			ShowBuilder();
		}

		private void ShowBuilder()
		{
			propertyGrid.SelectedObject = connectionString;
			edConnectionString.Text = ConnectionString;
		}

		private void OnBuilderChanged()
		{
			Modified = true;
			edConnectionString.Text = ConnectionString;
		}

		private void OnConnectionStringTextChanged()
		{
			if (connectionString == null || edConnectionString.Text == ConnectionString)
				return;
			try
			{
				connectionString.ConnectionString = edConnectionString.Text;
				Modified = true;
				propertyGrid.Refresh();
			}
			catch (ArgumentException ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>Opens a new connection with the edited settings and shows its information; false where it fails.</summary>
		public bool TestConnection(bool showResult)
		{
			OnConnectionStringTextChanged();
			ConnectionHelperService helper = GetConnectionHelper();
			DbConnection con = helper != null ? helper.CreateConnection() : (DbConnection)Activator.CreateInstance(component.GetType());
			try
			{
				con.ConnectionString = ConnectionString;
				Cursor = Cursors.WaitCursor;
				con.Open();
				edInfo.Text = BuildConnectionInfo(con).Replace("\n", Environment.NewLine);
				if (showResult)
					MessageBox.Show(this, "Connection succeeded.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return true;
			}
			catch (Exception ex)
			{
				edInfo.Text = ex.Message;
				if (showResult)
					MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			finally
			{
				Cursor = Cursors.Default;
				con.Dispose();
			}
		}

		/// <summary>Writes the edited connection string to the connection.</summary>
		protected virtual void ApplyChanges()
		{
			OnConnectionStringTextChanged();
			if (component != null && component.ConnectionString != ConnectionString)
			{
				if (component.State != ConnectionState.Closed)
					component.Close();
				component.ConnectionString = ConnectionString;
			}
			if (designConnection != null)
				designConnection.ConnectionString = ConnectionString;
		}
	}
}
