using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Parameters page of the command editors: the command's parameters on the left (Add/Remove),
	/// the selected one's name, type, direction, value, size and source column on the right. Every
	/// change goes straight into the parameter; providers add their own type logic through the
	/// virtual members.
	/// </summary>
	public class ParametersFrame : UserControl
	{
		private IDbCommand command;
		private bool readOnly;
		protected bool loadingParam;
		private bool modified;

		protected Label lbParameterName, lbName, lbDbType, lbDirection, lbValue, lbSize, lbSourceColumn, lbSourceVersion;
		protected ListBox lvParamName;
		protected Button btAdd, btRemove, btValue;
		protected Panel panel1;
		protected TextBox edName, edValue, edSize;
		protected ComboBox cbDbType, cbDirection, cbSourceColumn, cbSourceVersion;
		protected CheckBox cbNull, cbIsNullMapping;

		public ParametersFrame()
		{
			lbParameterName = new Label { Text = "Parameters", Location = new Point(8, 8), AutoSize = true };
			lvParamName = new ListBox { Location = new Point(8, 24), Size = new Size(152, 200), IntegralHeight = false, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left };
			btAdd = new Button { Text = "Add", Location = new Point(8, 232), Size = new Size(72, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
			btRemove = new Button { Text = "Remove", Location = new Point(88, 232), Size = new Size(72, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Left };
			panel1 = new Panel { Location = new Point(168, 8), Size = new Size(272, 250), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
			lbName = new Label { Text = "Name", Location = new Point(8, 0), AutoSize = true };
			edName = new TextBox { Location = new Point(8, 16), Size = new Size(136, 21) };
			lbDbType = new Label { Text = "DbType", Location = new Point(152, 0), AutoSize = true };
			cbDbType = new ComboBox { Location = new Point(152, 16), Size = new Size(110, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			lbValue = new Label { Text = "Value", Location = new Point(8, 40), AutoSize = true };
			edValue = new TextBox { Location = new Point(8, 56), Size = new Size(224, 21) };
			btValue = new Button { Text = "...", Location = new Point(234, 56), Size = new Size(28, 21) };
			cbNull = new CheckBox { Text = "Null", Location = new Point(8, 80) };
			cbIsNullMapping = new CheckBox { Text = "Null Mapping", Location = new Point(152, 80) };
			lbSize = new Label { Text = "Size", Location = new Point(8, 100), AutoSize = true };
			edSize = new TextBox { Location = new Point(8, 116), Size = new Size(136, 21) };
			lbDirection = new Label { Text = "Direction", Location = new Point(8, 157), AutoSize = true };
			cbDirection = new ComboBox { Location = new Point(8, 173), Size = new Size(136, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			lbSourceColumn = new Label { Text = "Source Column", Location = new Point(8, 140), AutoSize = true };
			cbSourceColumn = new ComboBox { Location = new Point(8, 156), Size = new Size(136, 21) };
			lbSourceVersion = new Label { Text = "Source Version", Location = new Point(152, 140), AutoSize = true };
			cbSourceVersion = new ComboBox { Location = new Point(152, 156), Size = new Size(110, 21), DropDownStyle = ComboBoxStyle.DropDownList };
			lbDirection.Location = new Point(152, 100);
			cbDirection.Location = new Point(152, 116);
			cbDirection.Size = new Size(110, 21);
			cbDirection.Items.AddRange(new object[] { ParameterDirection.Input, ParameterDirection.Output, ParameterDirection.InputOutput, ParameterDirection.ReturnValue });
			foreach (DataRowVersion version in Enum.GetValues(typeof(DataRowVersion)))
				cbSourceVersion.Items.Add(version);
			panel1.Controls.AddRange(new Control[] { lbName, edName, lbDbType, cbDbType, lbValue, edValue, btValue, cbNull, cbIsNullMapping,
				lbSize, edSize, lbDirection, cbDirection, lbSourceColumn, cbSourceColumn, lbSourceVersion, cbSourceVersion });
			Controls.AddRange(new Control[] { lbParameterName, lvParamName, btAdd, btRemove, panel1 });
			Size = new Size(448, 266);

			lvParamName.SelectedIndexChanged += delegate { if (lvParamName.SelectedIndex >= 0) SelectedParameterChanged(lvParamName.SelectedIndex); };
			btAdd.Click += new EventHandler(btAdd_Click);
			btRemove.Click += new EventHandler(btRemove_Click);
			btValue.Click += new EventHandler(btValue_Click);
			edName.Leave += delegate { Change(p => { p.ParameterName = edName.Text; lvParamName.Items[lvParamName.SelectedIndex] = edName.Text; }); };
			cbDbType.SelectedIndexChanged += delegate
			{
				if (loadingParam || SelectedParameter == null)
					return;
				SetParameterDbType(lvParamName.SelectedIndex, (Enum)cbDbType.SelectedItem);
				ParameterDbTypeChanged((Enum)cbDbType.SelectedItem);
				Modified = true;
			};
			cbDirection.SelectedIndexChanged += delegate { Change(p => p.Direction = (ParameterDirection)cbDirection.SelectedItem); };
			edValue.TextChanged += delegate { Change(p => { p.Value = edValue.Text; cbNull.Checked = false; }); };
			cbNull.CheckedChanged += delegate { Change(p => { if (cbNull.Checked) p.Value = DBNull.Value; }); };
			cbIsNullMapping.CheckedChanged += delegate { Change(p => { System.Data.Common.DbParameter dp = p as System.Data.Common.DbParameter; if (dp != null) dp.SourceColumnNullMapping = cbIsNullMapping.Checked; }); };
			edSize.Leave += delegate { int size; if (int.TryParse(edSize.Text, out size)) Change(p => p.Size = size); else edSize.Text = SelectedParameter == null ? "" : SelectedParameter.Size.ToString(); };
			cbSourceColumn.TextChanged += delegate { Change(p => p.SourceColumn = cbSourceColumn.Text); };
			cbSourceVersion.SelectedIndexChanged += delegate { Change(p => p.SourceVersion = (DataRowVersion)cbSourceVersion.SelectedItem); };
		}

		/// <summary>The command whose parameters the frame edits; setting it fills the controls.</summary>
		public IDbCommand Command
		{
			get { return command; }
			set { command = value; FillControls(); }
		}

		public bool ReadOnly
		{
			get { return readOnly; }
			set { readOnly = value; EnableControls(SelectedParameter != null); }
		}

		public bool Modified
		{
			get { return modified; }
			set { modified = value; }
		}

		public IDbDataParameter this[int index]
		{
			get { return (IDbDataParameter)command.Parameters[index]; }
		}

		public IDbDataParameter SelectedParameter
		{
			get { return command == null || lvParamName.SelectedIndex < 0 ? null : this[lvParamName.SelectedIndex]; }
		}

		/// <summary>Lists the command's parameters and selects the first.</summary>
		public virtual void FillControls()
		{
			loadingParam = true;
			try
			{
				cbDbType.Items.Clear();
				foreach (object type in GetDbTypes())
					cbDbType.Items.Add(type);
				lvParamName.Items.Clear();
				if (command != null)
					foreach (IDataParameter p in command.Parameters)
						lvParamName.Items.Add(p.ParameterName);
			}
			finally
			{
				loadingParam = false;
			}
			EnableControls(lvParamName.Items.Count > 0);
			if (lvParamName.Items.Count > 0)
				lvParamName.SelectedIndex = 0;
		}

		protected virtual void EnableControls(bool enable)
		{
			if (readOnly)
				enable = false;
			foreach (Control control in panel1.Controls)
				control.Enabled = enable;
			btAdd.Enabled = !readOnly && command != null;
			btRemove.Enabled = enable;
		}

		/// <summary>Shows the parameter at value in the controls.</summary>
		protected virtual void SelectedParameterChanged(int value)
		{
			IDbDataParameter p = this[value];
			loadingParam = true;
			try
			{
				EnableControls(true);
				edName.Text = p.ParameterName;
				Enum dbType = GetParameterDbType(value);
				cbDbType.SelectedItem = dbType;
				cbDirection.SelectedItem = p.Direction;
				edSize.Text = p.Size.ToString();
				cbSourceColumn.Text = p.SourceColumn;
				cbSourceVersion.SelectedItem = p.SourceVersion;
				System.Data.Common.DbParameter dp = p as System.Data.Common.DbParameter;
				cbIsNullMapping.Checked = dp != null && dp.SourceColumnNullMapping;
				DisplayValue(p);
				cbNull.Checked = Utils.IsNull(p.Value);
				ParameterDbTypeChanged(dbType);
			}
			finally
			{
				loadingParam = false;
			}
		}

		protected virtual Array GetDbTypes()
		{
			return Enum.GetValues(typeof(DbType));
		}

		protected virtual Enum GetParameterDbType(int index)
		{
			return this[index].DbType;
		}

		protected virtual void SetParameterDbType(int index, Enum value)
		{
			this[index].DbType = (DbType)value;
		}

		/// <summary>Adjusts the controls to the selected parameter's type.</summary>
		protected virtual void ParameterDbTypeChanged(Enum dbType)
		{
		}

		protected virtual Form CreateParamValueEditor()
		{
			return new ParameterValueEditorForm(this);
		}

		protected virtual void DisplayValue(IDbDataParameter param)
		{
			edValue.Text = Utils.IsNull(param.Value) ? "" : param.Value.ToString();
		}

		/// <summary>Web data sources bind parameters to page values, not to source columns.</summary>
		public virtual void InitializeForWebEnvironment()
		{
			lbSourceColumn.Visible = cbSourceColumn.Visible = lbSourceVersion.Visible = cbSourceVersion.Visible = cbIsNullMapping.Visible = false;
		}

		private void Change(Action<IDbDataParameter> change)
		{
			if (loadingParam || SelectedParameter == null)
				return;
			change(SelectedParameter);
			modified = true;
		}

		private void btAdd_Click(object sender, EventArgs e)
		{
			IDbDataParameter p = command.CreateParameter();
			int n = command.Parameters.Count + 1;
			while (command.Parameters.Contains("Parameter" + n))
				n++;
			p.ParameterName = "Parameter" + n;
			command.Parameters.Add(p);
			modified = true;
			FillControls();
			lvParamName.SelectedIndex = lvParamName.Items.Count - 1;
		}

		private void btRemove_Click(object sender, EventArgs e)
		{
			int index = lvParamName.SelectedIndex;
			if (index < 0)
				return;
			command.Parameters.RemoveAt(index);
			modified = true;
			FillControls();
			if (lvParamName.Items.Count > 0)
				lvParamName.SelectedIndex = Math.Min(index, lvParamName.Items.Count - 1);
		}

		private void btValue_Click(object sender, EventArgs e)
		{
			using (Form editor = CreateParamValueEditor())
				if (editor.ShowDialog(this) == DialogResult.OK)
				{
					loadingParam = true;
					try
					{
						DisplayValue(SelectedParameter);
						cbNull.Checked = Utils.IsNull(SelectedParameter.Value);
					}
					finally
					{
						loadingParam = false;
					}
					modified = true;
				}
		}
	}
}
