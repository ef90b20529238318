using System;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>016's property editors on a data table, through the stand-in editor service.</summary>
  [Collection("Windows")]
  public class PropertyEditorTests
  {
    internal sealed class Context : ITypeDescriptorContext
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

    static UITypeEditor EditorOf(object component, string property)
    {
      return (UITypeEditor)TypeDescriptor.GetProperties(component)[property].GetEditor(typeof(UITypeEditor));
    }

    /// <summary>The editors the provider's properties name (their dialogs run in DesignerVerbTests); a number mapping's type is picked from the list.</summary>
    [Fact]
    public void ProvidersPropertiesEditThroughTheirEditors()
    {
      Assert.IsType<OracleCommandTextEditor>(EditorOf(new OracleCommand(), "CommandText"));
      Assert.IsType<OracleScriptTextEditor>(EditorOf(new OracleScript(), "ScriptText"));
      EditorService service = new EditorService(new System.ComponentModel.Design.ServiceContainer());
      OracleNumberMapping mapping = new OracleNumberMapping();
      service.Pick = typeof(long).ToString();
      Assert.Equal(typeof(long), Assert.IsType<OracleNumberMappingValueTypeEditor>(EditorOf(mapping, "ValueType")).EditValue(new Context { Instance = mapping }, service, null));
    }
  }

  /// <summary>The loader's table name editor lists the user's tables on the stand-in.</summary>
  [Collection("Windows")]
  public class LoaderTableNameEditorTests : IClassFixture<OracleServerFixture>
  {
    readonly OracleServerFixture server;

    public LoaderTableNameEditorTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void LoadersTableNameIsPickedFromTheUsersTables()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TABLE LDR_DEPT (DEPTNO NUMBER(2))", connection).ExecuteNonQuery();
        connection.Close();
        OracleLoader loader = new OracleLoader();
        loader.SetConnection(connection);
        EditorService service = new EditorService(new System.ComponentModel.Design.ServiceContainer()) { Pick = "LDR_DEPT" };
        UITypeEditor editor = (UITypeEditor)TypeDescriptor.GetProperties(loader)["TableName"].GetEditor(typeof(UITypeEditor));
        Assert.Equal("LDR_DEPT", Assert.IsType<OracleLoaderTableNameEditor>(editor).EditValue(new PropertyEditorTests.Context { Instance = loader }, service, null));
        Assert.Contains("LDR_DEPT", service.Offered);
      }
    }
  }
}
