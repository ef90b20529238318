using System;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Edits a data table's TableMapping: the source table name and which source column fills
	/// which table column (a table without mappings starts from its own columns, each by its name).
	/// OK writes the grid into the mapping.
	/// </summary>
	public class TableMappingEditorForm : Form
	{
		private readonly IDesignerHost host;
		private readonly DbDataTable component;
		protected TextBox edSourceTable;
		protected DataGridView dgMappings;
		protected Button btOK, btCancel;

		public TableMappingEditorForm(IDesignerHost host, DbDataTable table, UITypeEditor editor)
		{
			this.host = host;
			this.component = table;
			Label lbSourceTable = new Label { Text = "Source table:", Location = new Point(8, 11), AutoSize = true };
			edSourceTable = new TextBox { Location = new Point(96, 8), Size = new Size(280, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			dgMappings = new DataGridView { Location = new Point(8, 36), Size = new Size(368, 220), RowHeadersVisible = false, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right };
			dgMappings.Columns.Add("SourceColumn", "Source Column");
			dgMappings.Columns.Add("DataSetColumn", "Table Column");
			btOK = new Button { Text = "OK", Location = new Point(220, 266), DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			btCancel = new Button { Text = "Cancel", Location = new Point(300, 266), DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			btOK.Click += delegate { Save(); };
			Controls.AddRange(new Control[] { lbSourceTable, edSourceTable, dgMappings, btOK, btCancel });
			ClientSize = new Size(384, 298);
			AcceptButton = btOK;
			CancelButton = btCancel;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Table Mapping Editor";

			DataTableMapping mapping = table.TableMapping;
			edSourceTable.Text = mapping.SourceTable;
			if (mapping.ColumnMappings.Count > 0)
			{
				foreach (DataColumnMapping column in mapping.ColumnMappings)
					dgMappings.Rows.Add(column.SourceColumn, column.DataSetColumn);
			}
			else
			{
				foreach (DataColumn column in table.Columns)
					dgMappings.Rows.Add(column.ColumnName, column.ColumnName);
			}
		}

		/// <summary>The table whose mapping is edited.</summary>
		public DbDataTable Component
		{
			get { return component; }
		}

		private void Save()
		{
			DataTableMapping mapping = component.TableMapping;
			mapping.SourceTable = edSourceTable.Text;
			mapping.ColumnMappings.Clear();
			foreach (DataGridViewRow row in dgMappings.Rows)
			{
				string source = row.Cells[0].Value as string;
				string target = row.Cells[1].Value as string;
				if (!Utils.IsEmpty(source) && !Utils.IsEmpty(target))
					mapping.ColumnMappings.Add(source, target);
			}
			IComponentChangeService changes = host == null ? null : (IComponentChangeService)host.GetService(typeof(IComponentChangeService));
			if (changes != null)
				changes.OnComponentChanged(component, null, null, null);
		}
	}
}
