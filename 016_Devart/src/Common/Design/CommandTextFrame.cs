using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Command text page of the command editors: the command type, and for text the SQL editor, for
	/// a stored procedure or a table the name picked from the server's list (providers list the
	/// objects). Changes go straight into the command.
	/// </summary>
	public class CommandTextFrame : UserControl
	{
		protected IServiceProvider designer;
		protected IDbCommand command;
		protected Control editor;
		protected RadioButton rbText, rbStoredProcedure, rbTableDirect;
		protected ComboBox cbObjectName;
		protected CheckBox chkAllObjects;
		private bool loading, modified;

		public CommandTextFrame()
		{
			rbText = new RadioButton { Text = "Text", Location = new Point(8, 4), AutoSize = true, Checked = true };
			rbStoredProcedure = new RadioButton { Text = "Stored Procedure", Location = new Point(80, 4), AutoSize = true };
			rbTableDirect = new RadioButton { Text = "Table", Location = new Point(210, 4), AutoSize = true };
			cbObjectName = new ComboBox { Location = new Point(8, 28), Size = new Size(300, 21), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			chkAllObjects = new CheckBox { Text = "All schemas", Location = new Point(316, 28), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			Controls.AddRange(new Control[] { rbText, rbStoredProcedure, rbTableDirect, cbObjectName, chkAllObjects });
			Size = new Size(420, 260);
			EventHandler typeChanged = (sender, e) => { if (!loading && ((RadioButton)sender).Checked) SetCommandType(); };
			rbText.CheckedChanged += typeChanged;
			rbStoredProcedure.CheckedChanged += typeChanged;
			rbTableDirect.CheckedChanged += typeChanged;
			cbObjectName.DropDown += new EventHandler(cbObjectName_DropDown);
			cbObjectName.TextChanged += delegate { if (!loading && !rbText.Checked) SetText(cbObjectName.Text); };
			chkAllObjects.CheckedChanged += delegate { cbObjectName.Items.Clear(); };
		}

		/// <summary>The site's services (the designer) the frame works for.</summary>
		public IServiceProvider Designer
		{
			get { return designer; }
			set { designer = value; }
		}

		/// <summary>The command whose text the frame edits; setting it shows the text and type.</summary>
		public IDbCommand Command
		{
			get { return command; }
			set
			{
				command = value;
				if (editor == null)
				{
					editor = CreateEditor();
					editor.Location = new Point(8, 28);
					editor.Size = new Size(Width - 16, Height - 36);
					editor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					editor.TextChanged += delegate { if (!loading && rbText.Checked) SetText(editor.Text); };
					Controls.Add(editor);
				}
				loading = true;
				try
				{
					rbStoredProcedure.Checked = command.CommandType == CommandType.StoredProcedure;
					rbTableDirect.Checked = command.CommandType == CommandType.TableDirect;
					rbText.Checked = command.CommandType == CommandType.Text;
					editor.Text = rbText.Checked ? command.CommandText : "";
					cbObjectName.Text = rbText.Checked ? "" : command.CommandText;
					cbObjectName.Items.Clear();
					ShowControls();
				}
				finally
				{
					loading = false;
				}
			}
		}

		public bool Modified
		{
			get { return modified; }
			set { modified = value; }
		}

		/// <summary>The control the SQL text is edited in.</summary>
		public virtual Control CreateEditor()
		{
			return CreateTextBox();
		}

		protected Control CreateTextBox()
		{
			return new TextBox { Multiline = true, AcceptsReturn = true, AcceptsTab = true, ScrollBars = ScrollBars.Both, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 9f) };
		}

		/// <summary>Lists the callable routines of the connection's server into list.</summary>
		protected virtual void LoadProcedureNames(IDbConnection connection, IList list, bool useAllObjects)
		{
		}

		/// <summary>Lists the tables and views of the connection's server into list.</summary>
		protected virtual void FillTables(IDbConnection connection, IList list, bool useAllObjects)
		{
		}

		protected virtual ConnectionHelperService CreateConnectionHelperService()
		{
			return null;
		}

		private void SetCommandType()
		{
			command.CommandType = rbStoredProcedure.Checked ? CommandType.StoredProcedure : rbTableDirect.Checked ? CommandType.TableDirect : CommandType.Text;
			cbObjectName.Items.Clear();
			SetText(rbText.Checked ? editor.Text : cbObjectName.Text);
			ShowControls();
		}

		private void SetText(string text)
		{
			command.CommandText = text;
			modified = true;
		}

		private void ShowControls()
		{
			editor.Visible = rbText.Checked;
			cbObjectName.Visible = chkAllObjects.Visible = !rbText.Checked;
		}

		private void cbObjectName_DropDown(object sender, EventArgs e)
		{
			if (cbObjectName.Items.Count > 0 || command.Connection == null)
				return;
			ArrayList names = new ArrayList();
			ConnectionState state = command.Connection.State;
			try
			{
				if (rbStoredProcedure.Checked)
					LoadProcedureNames(command.Connection, names, chkAllObjects.Checked);
				else
					FillTables(command.Connection, names, chkAllObjects.Checked);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				if (state == ConnectionState.Closed)
					command.Connection.Close();
			}
			foreach (object name in names)
				cbObjectName.Items.Add(name.ToString());
		}
	}
}
