using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace Devart.SSIS.Common.Design
{
  /// <summary>
  /// Runs the source editor's query on an open connection and shows the first rows in a grid.
  /// </summary>
  internal class PreviewDataRunner
  {
    private const int MaxRows = 200;

    private readonly SourceEditorForm form;
    private readonly IDbConnection connection;

    public PreviewDataRunner(SourceEditorForm form, IDbConnection connection)
    {
      this.form = form;
      this.connection = connection;
    }

    public DataTable Fill()
    {
      DataTable table = form.CreatePreviewTable();
      DbDataAdapter adapter = form.LoadSchemaData(connection);
      adapter.Fill(0, MaxRows, table);
      return table;
    }

    public void Run()
    {
      using (Form preview = new Form())
      {
        preview.Text = "Preview Query Results";
        preview.Width = 640;
        preview.Height = 400;
        preview.StartPosition = FormStartPosition.CenterParent;
        DataGridView grid = new DataGridView();
        grid.Dock = DockStyle.Fill;
        grid.ReadOnly = true;
        grid.DataSource = Fill();
        preview.Controls.Add(grid);
        preview.ShowDialog(form);
      }
    }
  }
}
