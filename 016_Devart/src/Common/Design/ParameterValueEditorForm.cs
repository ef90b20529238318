using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Dialog editing the value of one command parameter: a text box by default (providers put a grid
	/// in for array values); OK writes the value back, converted to the parameter's current value
	/// type or DbType.
	/// </summary>
	public class ParameterValueEditorForm : Form
	{
		protected IDbDataParameter parameter;
		protected Control editor;
		protected Button btOK;
		protected Button btCancel;

		/// <summary>Takes the parameter, or the parameters frame whose selected parameter is edited.</summary>
		public ParameterValueEditorForm(object inst)
		{
			ParametersFrame frame = inst as ParametersFrame;
			parameter = frame != null ? frame.SelectedParameter : (IDbDataParameter)inst;
			btOK = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			btCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			btOK.Click += new EventHandler(btOK_Click);
			ClientSize = new Size(400, 220);
			btOK.Location = new Point(ClientSize.Width - 168, ClientSize.Height - 31);
			btCancel.Location = new Point(ClientSize.Width - 84, ClientSize.Height - 31);
			Controls.AddRange(new Control[] { btOK, btCancel });
			AcceptButton = btOK;
			CancelButton = btCancel;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Parameter Value";
		}

		protected override void OnLoad(EventArgs e)
		{
			editor = CreateEditorControl();
			editor.Location = new Point(8, 8);
			editor.Size = new Size(ClientSize.Width - 16, ClientSize.Height - 47);
			editor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(editor);
			LoadValue();
			base.OnLoad(e);
		}

		protected virtual Control CreateEditorControl()
		{
			return new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, AcceptsReturn = true };
		}

		protected virtual void LoadValue()
		{
			editor.Text = Utils.IsNull(parameter.Value) ? "" : Convert.ToString(parameter.Value, CultureInfo.CurrentCulture);
		}

		/// <summary>Empty text leaves DBNull; other text is converted to the type of the value held, else of the DbType.</summary>
		protected virtual void SaveValue()
		{
			string text = editor.Text;
			if (text.Length == 0)
			{
				parameter.Value = DBNull.Value;
				return;
			}
			Type type = Utils.IsNull(parameter.Value) ? ValueType(parameter.DbType) : parameter.Value.GetType();
			parameter.Value = type == typeof(Guid) ? new Guid(text) : Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
		}

		static Type ValueType(DbType dbType)
		{
			switch (dbType)
			{
				case DbType.Boolean: return typeof(bool);
				case DbType.Byte: return typeof(byte);
				case DbType.Int16: return typeof(short);
				case DbType.Int32: return typeof(int);
				case DbType.Int64: return typeof(long);
				case DbType.Single: return typeof(float);
				case DbType.Double: return typeof(double);
				case DbType.Currency:
				case DbType.VarNumeric:
				case DbType.Decimal: return typeof(decimal);
				case DbType.Date:
				case DbType.DateTime:
				case DbType.DateTime2: return typeof(DateTime);
				case DbType.Guid: return typeof(Guid);
				default: return typeof(string);
			}
		}

		private void btOK_Click(object sender, EventArgs e)
		{
			try
			{
				SaveValue();
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
