using System;
using System.ComponentModel;
using System.Data.Common;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>016's property editors on a data table, through the stand-in editor service.</summary>
  [Collection("Windows")]
  public class PropertyEditorTests
  {
    sealed class Context : ITypeDescriptorContext
    {
      public int Changes;
      public object Instance { get; set; }
      public IContainer Container { get { return null; } }
      public PropertyDescriptor PropertyDescriptor { get { return null; } }
      public bool OnComponentChanging() { return true; }
      public void OnComponentChanged() { Changes++; }
      public object GetService(Type serviceType) { return null; }
    }

    [Fact]
    public void FieldListEditorTogglesTheTablesColumnsInTheList()
    {
      OracleDataTable table = new OracleDataTable();
      table.Columns.Add("EMPNO");
      table.Columns.Add("ENAME");
      table.Columns.Add("SAL");
      table.RefreshingFields = "ENAME";
      Context context = new Context { Instance = table };
      EditorService service = new EditorService(new System.ComponentModel.Design.ServiceContainer());
      OracleDataTableReturningFieldsEditor editor = new OracleDataTableReturningFieldsEditor();

      service.Pick = "SAL";
      Assert.Equal("ENAME;SAL", editor.EditValue(context, service, "ENAME"));
      Assert.Equal(new[] { "EMPNO", "ENAME", "SAL" }, service.Offered);
      // Unchecking the only field gives an empty list; no change keeps the value and tells no one.
      service.Pick = "ENAME";
      Assert.Equal("", editor.EditValue(context, service, "ENAME"));
      table.RefreshingFields = "SAL";
      service.Pick = null;
      Assert.Equal("SAL", editor.EditValue(context, service, "SAL"));
      Assert.Equal(2, context.Changes);
    }

    [Fact]
    public void TableMappingEditorWritesTheGridIntoTheMapping()
    {
      OracleDataTable table = new OracleDataTable();
      table.Columns.Add("EMPNO");
      table.Columns.Add("ENAME");
      EditorService service = new EditorService(new System.ComponentModel.Design.ServiceContainer());
      service.OnDialog = form =>
      {
        form.Show();
        foreach (Control control in form.Controls)
        {
          if (control is DataGridView)
            ((DataGridView)control).Rows[1].Cells[0].Value = "EMP_NAME";
          if (control is TextBox)
            control.Text = "EMP";
        }
        ((IButtonControl)form.AcceptButton).PerformClick();
        form.Hide();
        return DialogResult.OK;
      };
      DataTableMapping mapping = (DataTableMapping)new OracleDataTableMapppingEditor().EditValue(new Context { Instance = table }, service, table.TableMapping);
      Assert.Same(table.TableMapping, mapping);
      Assert.Equal("EMP", mapping.SourceTable);
      Assert.Equal("ENAME", mapping.ColumnMappings["EMP_NAME"].DataSetColumn);
      Assert.Equal("EMPNO", mapping.ColumnMappings["EMPNO"].DataSetColumn);
    }
  }
}
