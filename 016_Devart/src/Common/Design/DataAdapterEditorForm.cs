using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Data adapter (and data table) editor: the select command's text and parameters, and a
	/// generator page that builds the insert, update and delete commands from the select through the
	/// provider's command builder (key and updating fields checked in the fields grid). The pages work
	/// on a local adapter; OK writes its commands to the edited adapter or table.
	/// </summary>
	public class DataAdapterEditorForm : Form
	{
		protected IDbDataAdapter localDataAdapter;
		protected System.Data.Common.DbCommandBuilder commandBuilder;
		protected CommandTextFrame selectCommandTextFrame;
		protected ParametersFrame selectParametersFrame;
		protected TabControl tabControl;
		protected TabPage pgSelect, pgParameters, pgGenerator;
		protected Button btPreview, btGetParameters, btOK, btCancel, btGenerate, btEditCommand;
		protected CheckBox chkInsert, chkUpdate, chkDelete, chkInsertRefresh, chkUpdateRefresh, chkQuoteNames;
		protected ComboBox cbTableName, cbCommand;
		protected DataGridView dgFields;
		/// <summary>Where new command components go (see GetContainer).</summary>
		protected IContainer container;
		protected string connectionString;
		private IDbDataAdapter component;
		private readonly DbDataTable table;
		private bool readOnly;
		private System.ComponentModel.Design.IDesignerHost designerHost;

		public DataAdapterEditorForm() : this(false)
		{
			InitDataAdapter();
		}

		/// <summary>The editor of a data table's commands.</summary>
		public DataAdapterEditorForm(DbDataTable table) : this(false)
		{
			this.table = table;
			InitDataAdapter();
		}

		/// <summary>The bare form; the caller sets its fields and calls InitDataAdapter. A simple editor has no generator page.</summary>
		public DataAdapterEditorForm(bool bSimple)
		{
			CreateFrames();
			tabControl = new TabControl { Location = new Point(8, 8), Size = new Size(489, 299), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
			pgSelect = new TabPage("Select");
			pgParameters = new TabPage("Parameters");
			pgGenerator = new TabPage("Generator");
			selectCommandTextFrame.Dock = DockStyle.Fill;
			selectParametersFrame.Dock = DockStyle.Fill;
			pgSelect.Controls.Add(selectCommandTextFrame);
			pgParameters.Controls.Add(selectParametersFrame);
			cbTableName = new ComboBox { Location = new Point(8, 8), Size = new Size(300, 21) };
			chkQuoteNames = new CheckBox { Text = "Quote names", Location = new Point(316, 8), AutoSize = true };
			dgFields = new DataGridView { Location = new Point(8, 36), Size = new Size(300, 200), AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
			dgFields.Columns.Add(new DataGridViewTextBoxColumn { Name = "Field", HeaderText = "Field", ReadOnly = true });
			dgFields.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Key", HeaderText = "Key" });
			dgFields.Columns.Add(new DataGridViewCheckBoxColumn { Name = "Update", HeaderText = "Update" });
			chkInsert = new CheckBox { Text = "Insert", Location = new Point(316, 36), Checked = true, AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Right };
			chkUpdate = new CheckBox { Text = "Update", Location = new Point(316, 60), Checked = true, AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Right };
			chkDelete = new CheckBox { Text = "Delete", Location = new Point(316, 84), Checked = true, AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Right };
			chkInsertRefresh = new CheckBox { Text = "Refresh after insert", Location = new Point(316, 108), AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Right };
			chkUpdateRefresh = new CheckBox { Text = "Refresh after update", Location = new Point(316, 132), AutoSize = true, Anchor = AnchorStyles.Top | AnchorStyles.Right };
			btGenerate = new Button { Text = "Generate", Location = new Point(316, 160), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			cbCommand = new ComboBox { Location = new Point(316, 190), Size = new Size(90, 21), DropDownStyle = ComboBoxStyle.DropDownList, Anchor = AnchorStyles.Top | AnchorStyles.Right };
			cbCommand.Items.AddRange(new object[] { "Insert", "Update", "Delete" });
			cbCommand.SelectedIndex = 0;
			btEditCommand = new Button { Text = "Edit...", Location = new Point(316, 216), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			pgGenerator.Controls.AddRange(new Control[] { cbTableName, chkQuoteNames, dgFields, chkInsert, chkUpdate, chkDelete, chkInsertRefresh, chkUpdateRefresh, btGenerate, cbCommand, btEditCommand });
			tabControl.TabPages.AddRange(new TabPage[] { pgSelect, pgParameters });
			if (!bSimple)
				tabControl.TabPages.Add(pgGenerator);
			btPreview = new Button { Text = "Preview", Location = new Point(8, 318), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
			btGetParameters = new Button { Text = "Get Parameters", Location = new Point(88, 318), Size = new Size(96, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
			btOK = new Button { Text = "OK", Location = new Point(336, 318), DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			btCancel = new Button { Text = "Cancel", Location = new Point(416, 318), DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			btPreview.Click += delegate { if (localDataAdapter.SelectCommand.Connection != null || PickAdapterConnection()) PreviewAdapter(); };
			btGetParameters.Click += delegate { Run(delegate { localDataAdapter.SelectCommand.Parameters.Clear(); DeriveParameters2(localDataAdapter.SelectCommand); selectParametersFrame.FillControls(); tabControl.SelectedTab = pgParameters; }); };
			btGenerate.Click += delegate { Run(GenerateCommands); };
			btEditCommand.Click += delegate { EditGeneratedCommand(); };
			tabControl.SelectedIndexChanged += delegate { if (tabControl.SelectedTab == pgGenerator && dgFields.Rows.Count == 0) Run(FillFields); };
			cbTableName.DropDown += delegate { if (cbTableName.Items.Count == 0) Run(FillTableNames); };
			cbTableName.SelectionChangeCommitted += delegate { SetSelectText("SELECT * FROM " + QuoteName((string)cbTableName.SelectedItem)); };
			btOK.Click += delegate { Save(); };
			Controls.AddRange(new Control[] { tabControl, btPreview, btGetParameters, btOK, btCancel });
			ClientSize = new Size(504, 350);
			AcceptButton = btOK;
			CancelButton = btCancel;
			StartPosition = FormStartPosition.CenterParent;
			Text = "DataAdapter Editor";
		}

		/// <summary>The edited adapter; its commands are copied into the local adapter.</summary>
		public IDbDataAdapter DataAdapter
		{
			get { return component; }
			set
			{
				component = value;
				CopyCommands(value, localDataAdapter);
				Init();
			}
		}

		/// <summary>The designer host of the edited component: new commands go to its container.</summary>
		public System.ComponentModel.Design.IDesignerHost DesignerHost
		{
			get { return designerHost; }
			set
			{
				designerHost = value;
				if (container == null && value != null)
					container = value.Container;
			}
		}

		/// <summary>The project the edited component's document belongs to.</summary>
		public IIdeProject Project { get; set; }

		/// <summary>A read-only editor shows the commands and writes nothing.</summary>
		public bool ReadOnly
		{
			get { return readOnly; }
			set
			{
				readOnly = value;
				selectCommandTextFrame.Enabled = !value;
				selectParametersFrame.ReadOnly = value;
				pgGenerator.Enabled = !value;
				btGetParameters.Enabled = !value;
				btOK.Enabled = !value;
			}
		}

		/// <summary>Makes the local adapter and its four commands, and binds the command builder to it.</summary>
		protected void InitDataAdapter()
		{
			localDataAdapter = CreateDataAdapter2();
			localDataAdapter.SelectCommand = CreateCommand2(string.Empty);
			localDataAdapter.InsertCommand = CreateCommand2("Insert");
			localDataAdapter.UpdateCommand = CreateCommand2("Update");
			localDataAdapter.DeleteCommand = CreateCommand2("Delete");
			if (commandBuilder != null)
				commandBuilder.DataAdapter = (System.Data.Common.DbDataAdapter)localDataAdapter;
			if (table != null)
			{
				CopyCommand(table.SelectCommand, localDataAdapter.SelectCommand);
				CopyCommand(table.InsertCommand, localDataAdapter.InsertCommand);
				CopyCommand(table.UpdateCommand, localDataAdapter.UpdateCommand);
				CopyCommand(table.DeleteCommand, localDataAdapter.DeleteCommand);
				if (localDataAdapter.SelectCommand.Connection == null)
					localDataAdapter.SelectCommand.Connection = table.Connection;
			}
			InitializeEditor();
		}

		/// <summary>Called once the local adapter is made; shows its commands.</summary>
		protected virtual void InitializeEditor()
		{
			Init();
		}

		/// <summary>Called when the form loads; shows the local adapter's commands.</summary>
		protected virtual void InitializeForm()
		{
			Init();
		}

		/// <summary>Shows the local adapter's select command in the pages.</summary>
		protected void Init()
		{
			if (localDataAdapter == null)
				return;
			selectCommandTextFrame.Command = localDataAdapter.SelectCommand;
			selectParametersFrame.Command = localDataAdapter.SelectCommand;
			dgFields.Rows.Clear();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			InitializeForm();
		}

		/// <summary>The container new command components are added to.</summary>
		protected virtual IContainer GetContainer()
		{
			return container;
		}

		/// <summary>Leaves only the select's pages (the commands are not to be generated).</summary>
		protected void HideUpdateTabs()
		{
			tabControl.TabPages.Remove(pgGenerator);
		}

		protected virtual IDbDataAdapter CreateDataAdapter2()
		{
			throw new NotSupportedException();
		}

		/// <summary>A new command of the provider; the suffix names what it is for (empty for the select).</summary>
		protected virtual IDbCommand CreateCommand2(string commandNameSuffix)
		{
			throw new NotSupportedException();
		}

		protected virtual void DeriveParameters2(IDbCommand command)
		{
			throw new NotSupportedException();
		}

		protected virtual CommandEditorForm CreateCommandEditor()
		{
			return new CommandEditorForm();
		}

		protected virtual void CreateFrames()
		{
			selectCommandTextFrame = new CommandTextFrame();
			selectParametersFrame = new ParametersFrame();
		}

		protected virtual string QuoteName(string name)
		{
			return name;
		}

		/// <summary>Asks for the select's connection where it has none; false where none is picked.</summary>
		protected virtual bool PickAdapterConnection()
		{
			MessageBox.Show(this, "The select command has no connection.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		protected virtual void PreviewAdapter()
		{
			PreviewDataAdapter(Project);
		}

		/// <summary>Fills a table from the local adapter and shows its rows.</summary>
		protected void PreviewDataAdapter(IIdeProject project)
		{
			DataTable result = new DataTable("Table");
			if (!Run(delegate { new ObjBinder(localDataAdapter, result.TableName, result).FillProperties(); }))
				return;
			using (Form preview = new Form { Text = localDataAdapter.SelectCommand.CommandText, ClientSize = new Size(480, 300), StartPosition = FormStartPosition.CenterParent })
			{
				preview.Controls.Add(new DataGridView { Dock = DockStyle.Fill, DataSource = result, ReadOnly = true });
				preview.ShowDialog(this);
			}
		}

		/// <summary>Writes the local commands to the edited adapter or table.</summary>
		protected virtual void Save()
		{
			if (readOnly)
				return;
			if (table != null)
			{
				table.SelectCommand = (DbCommand)Merge(table.SelectCommand, localDataAdapter.SelectCommand);
				table.InsertCommand = (DbCommand)Merge(table.InsertCommand, localDataAdapter.InsertCommand);
				table.UpdateCommand = (DbCommand)Merge(table.UpdateCommand, localDataAdapter.UpdateCommand);
				table.DeleteCommand = (DbCommand)Merge(table.DeleteCommand, localDataAdapter.DeleteCommand);
			}
			if (component != null)
			{
				component.SelectCommand = Merge(component.SelectCommand, localDataAdapter.SelectCommand);
				component.InsertCommand = Merge(component.InsertCommand, localDataAdapter.InsertCommand);
				component.UpdateCommand = Merge(component.UpdateCommand, localDataAdapter.UpdateCommand);
				component.DeleteCommand = Merge(component.DeleteCommand, localDataAdapter.DeleteCommand);
			}
		}

		// The target command takes the local one's text, type and parameters; an empty local command
		// leaves the target as it is, and a missing target is the local command itself (added to the container).
		private IDbCommand Merge(IDbCommand target, IDbCommand local)
		{
			if (Utils.IsEmpty(local.CommandText))
				return target;
			if (target == null)
			{
				if (GetContainer() != null && local is IComponent && ((IComponent)local).Site == null)
					GetContainer().Add((IComponent)local);
				return local;
			}
			CopyCommand(local, target);
			return target;
		}

		private static void CopyCommands(IDbDataAdapter from, IDbDataAdapter to)
		{
			if (from == null || to == null)
				return;
			CopyCommand(from.SelectCommand, to.SelectCommand);
			CopyCommand(from.InsertCommand, to.InsertCommand);
			CopyCommand(from.UpdateCommand, to.UpdateCommand);
			CopyCommand(from.DeleteCommand, to.DeleteCommand);
		}

		private static void CopyCommand(IDbCommand from, IDbCommand to)
		{
			if (from == null || to == null)
				return;
			to.CommandText = from.CommandText;
			to.CommandType = from.CommandType;
			if (from.Connection != null)
				to.Connection = from.Connection;
			to.Parameters.Clear();
			foreach (IDataParameter parameter in from.Parameters)
				to.Parameters.Add(((ICloneable)parameter).Clone());
		}

		private void SetSelectText(string text)
		{
			localDataAdapter.SelectCommand.CommandType = CommandType.Text;
			localDataAdapter.SelectCommand.CommandText = text;
			selectCommandTextFrame.Command = localDataAdapter.SelectCommand;
			Run(FillFields);
		}

		// The select's columns, each checked as an updating field; key columns as the schema says.
		private void FillFields()
		{
			dgFields.Rows.Clear();
			IDbCommand select = localDataAdapter.SelectCommand;
			if (select.Connection == null || Utils.IsEmpty(select.CommandText))
				return;
			bool opened = select.Connection.State == ConnectionState.Closed;
			if (opened)
				select.Connection.Open();
			try
			{
				using (IDataReader reader = select.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
				{
					DataTable schema = reader.GetSchemaTable();
					foreach (DataRow row in schema.Rows)
					{
						object key = schema.Columns.Contains(SchemaTableColumn.IsKey) ? row[SchemaTableColumn.IsKey] : null;
						dgFields.Rows.Add(row[SchemaTableColumn.ColumnName], key is bool && (bool)key, true);
					}
				}
			}
			finally
			{
				if (opened)
					select.Connection.Close();
			}
		}

		private void FillTableNames()
		{
			IDbConnection connection = localDataAdapter.SelectCommand.Connection;
			DbConnection dbConnection = connection as DbConnection;
			if (dbConnection == null)
				return;
			bool opened = dbConnection.State == ConnectionState.Closed;
			if (opened)
				dbConnection.Open();
			try
			{
				foreach (DataRow row in dbConnection.GetSchema("Tables").Rows)
					cbTableName.Items.Add(row["Name"].ToString());
			}
			finally
			{
				if (opened)
					dbConnection.Close();
			}
		}

		/// <summary>Builds the checked commands from the select through the command builder, with the grid's key and updating fields.</summary>
		private void GenerateCommands()
		{
			if (commandBuilder == null)
				throw new InvalidOperationException("The provider has no command builder.");
			if (dgFields.Rows.Count == 0)
				FillFields();
			string keys = string.Empty, updating = string.Empty;
			foreach (DataGridViewRow row in dgFields.Rows)
			{
				string name = QuoteName((string)row.Cells[0].Value);
				if (true.Equals(row.Cells[1].Value))
					keys += (keys.Length > 0 ? ";" : "") + name;
				if (true.Equals(row.Cells[2].Value))
					updating += (updating.Length > 0 ? ";" : "") + name;
			}
			DbCommandBuilder builder = commandBuilder as DbCommandBuilder;
			if (builder != null)
			{
				builder.KeyFields = keys;
				builder.UpdatingFields = updating;
			}
			commandBuilder.RefreshSchema();
			if (chkInsert.Checked)
				CopyCommand(commandBuilder.GetInsertCommand(true), localDataAdapter.InsertCommand);
			if (chkUpdate.Checked)
				CopyCommand(commandBuilder.GetUpdateCommand(true), localDataAdapter.UpdateCommand);
			if (chkDelete.Checked)
				CopyCommand(commandBuilder.GetDeleteCommand(true), localDataAdapter.DeleteCommand);
			localDataAdapter.InsertCommand.UpdatedRowSource = chkInsertRefresh.Checked ? UpdateRowSource.Both : UpdateRowSource.None;
			localDataAdapter.UpdateCommand.UpdatedRowSource = chkUpdateRefresh.Checked ? UpdateRowSource.Both : UpdateRowSource.None;
		}

		private void EditGeneratedCommand()
		{
			IDbCommand command = cbCommand.SelectedIndex == 0 ? localDataAdapter.InsertCommand : cbCommand.SelectedIndex == 1 ? localDataAdapter.UpdateCommand : localDataAdapter.DeleteCommand;
			using (CommandEditorForm editor = CreateCommandEditor())
			{
				editor.Component = command;
				editor.ShowDialog(this);
			}
		}

		private bool Run(MethodInvoker action)
		{
			try
			{
				action();
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}
	}
}
