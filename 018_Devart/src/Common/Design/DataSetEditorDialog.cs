using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace Devart.Common.Design {
  // The DataSet Manager's data preview: the rows of a DataSet's tables (or of one table) in a grid,
  // each table that has its own select command read first. childTable, if given, is shown first.
  internal class DataSetEditorDialog : Form {
    readonly ComboBox tableBox = new ComboBox();
    readonly DataGridView grid = new DataGridView();

    public DataSetEditorDialog(IListSource dataSource, DataTable childTable) {
      Text = "Preview Data";
      Width = 640; Height = 420;
      StartPosition = FormStartPosition.CenterParent;
      tableBox.Dock = DockStyle.Top;
      tableBox.DropDownStyle = ComboBoxStyle.DropDownList;
      tableBox.DisplayMember = "TableName";
      grid.Dock = DockStyle.Fill;
      grid.ReadOnly = true;
      Controls.Add(grid);
      Controls.Add(tableBox);
      DataSet dataSet = dataSource as DataSet;
      if (dataSet != null)
        foreach (DataTable table in dataSet.Tables)
          tableBox.Items.Add(table);
      else
        tableBox.Items.Add(dataSource);
      tableBox.SelectedIndexChanged += delegate { ShowTable((DataTable)tableBox.SelectedItem); };
      if (tableBox.Items.Count > 0)
        tableBox.SelectedItem = childTable != null && tableBox.Items.Contains(childTable) ? childTable : tableBox.Items[0];
    }

    void ShowTable(DataTable table) {
      DbDataTable dbTable = table as DbDataTable;
      if (dbTable != null && dbTable.SelectCommand != null && (dbTable.Connection != null || dbTable.SelectCommand.Connection != null))
        try {
          dbTable.Open();
        }
        catch (Exception ex) {
          MessageBox.Show(ex.Message, "Preview Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      grid.DataSource = table;
    }
  }
}
