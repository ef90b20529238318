using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Command editor dialog: the command text page and the parameters page work on a copy of the
	/// edited command; Execute runs the copy and shows its rows; OK writes text, type and parameters
	/// to the command.
	/// </summary>
	public class CommandEditorForm : Form
	{
		protected IDbCommand localCommand;
		protected CommandTextFrame commandTextFrame;
		protected ParametersFrame parametersFrame;
		protected TabControl tabControl;
		protected TabPage pgText, pgParameters;
		protected Button btExecute, btGetParameters, btOK, btCancel;
		private IDbCommand component;

		public CommandEditorForm()
		{
			CreateFrames();
			tabControl = new TabControl { Location = new Point(8, 8), Size = new Size(489, 299), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
			pgText = new TabPage("Command Text");
			pgParameters = new TabPage("Parameters");
			commandTextFrame.Dock = DockStyle.Fill;
			parametersFrame.Dock = DockStyle.Fill;
			pgText.Controls.Add(commandTextFrame);
			pgParameters.Controls.Add(parametersFrame);
			tabControl.TabPages.AddRange(new TabPage[] { pgText, pgParameters });
			btExecute = new Button { Text = "Execute", Location = new Point(8, 318), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
			btGetParameters = new Button { Text = "Get Parameters", Location = new Point(88, 318), Size = new Size(96, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
			btOK = new Button { Text = "OK", Location = new Point(336, 318), DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			btCancel = new Button { Text = "Cancel", Location = new Point(416, 318), DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			btExecute.Click += new EventHandler(btExecute_Click);
			btGetParameters.Click += new EventHandler(btGetParameters_Click);
			btOK.Click += delegate { Save(); };
			Controls.AddRange(new Control[] { tabControl, btExecute, btGetParameters, btOK, btCancel });
			ClientSize = new Size(504, 350);
			AcceptButton = btOK;
			CancelButton = btCancel;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Command Editor";
		}

		/// <summary>The edited command; the pages work on a copy of it until OK.</summary>
		public IDbCommand Component
		{
			get { return component; }
			set
			{
				component = value;
				localCommand = (IDbCommand)((ICloneable)value).Clone();
				commandTextFrame.Command = localCommand;
				parametersFrame.Command = localCommand;
			}
		}

		public void SelectTextTab()
		{
			tabControl.SelectedTab = pgText;
		}

		public void SelectParametersTab()
		{
			tabControl.SelectedTab = pgParameters;
		}

		/// <summary>Creates the provider's command text and parameters pages.</summary>
		protected virtual void CreateFrames()
		{
			commandTextFrame = new CommandTextFrame();
			parametersFrame = new ParametersFrame();
		}

		/// <summary>Fills the command's parameters from the server's description of the routine.</summary>
		protected virtual void DeriveParameters(IDbCommand command)
		{
			throw new NotSupportedException();
		}

		protected virtual IDbDataAdapter CreateDataAdapter()
		{
			throw new NotSupportedException();
		}

		/// <summary>Fills instance (a table, a data set or an object) from the adapter's select command.</summary>
		protected virtual void ExecuteAdapterCommand(IDbDataAdapter adapter, string objectName, object instance)
		{
			new ObjBinder(adapter, objectName, instance).FillProperties();
		}

		/// <summary>Writes text, type and parameters of the copy to the edited command.</summary>
		protected virtual void Save()
		{
			component.CommandText = localCommand.CommandText;
			component.CommandType = localCommand.CommandType;
			component.Parameters.Clear();
			foreach (IDataParameter parameter in localCommand.Parameters)
				component.Parameters.Add(((ICloneable)parameter).Clone());
		}

		private void btGetParameters_Click(object sender, EventArgs e)
		{
			try
			{
				localCommand.Parameters.Clear();
				DeriveParameters(localCommand);
				parametersFrame.FillControls();
				parametersFrame.Modified = true;
				SelectParametersTab();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btExecute_Click(object sender, EventArgs e)
		{
			DataTable result = new DataTable("Table");
			try
			{
				ExecuteAdapterCommand(CreateDataAdapter(), result.TableName, result);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			parametersFrame.FillControls();
			using (Form preview = new Form { Text = localCommand.CommandText, ClientSize = new Size(480, 300), StartPosition = FormStartPosition.CenterParent })
			{
				preview.Controls.Add(new DataGridView { Dock = DockStyle.Fill, DataSource = result, ReadOnly = true });
				preview.ShowDialog(this);
			}
		}
	}
}
