using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Devart.Common.Vs;
using Devart.Data;
using Devart.Data.Oracle;
using Xunit;
using ComObject = Security.Tests.P016.DesignerVerbTests.ComObject;

namespace Security.Tests.P018
{
  // The DataSet Manager reads its control settings only inside devenv.exe (a host check that stays):
  // its tree is not built here. The tests start behind the check, with the node tags the tree gives
  // its nodes, dragged onto a form in a designer as the manager's drag does.
  public class DataSetManagerTests
  {
    private static OracleDataSet CustomersDataSet()
    {
      OracleDataSet dataSet = new OracleDataSet();
      dataSet.DataSetName = "CustomersDataSet";
      DataTable customers = dataSet.Tables.Add("Customers");
      customers.Columns.Add("Id", typeof(int));
      customers.Columns.Add("Name", typeof(string));
      return dataSet;
    }

    [Fact]
    public void DraggingATableOrItsColumnsCreatesBoundControls()
    {
      // The active project, a C# one, whose naming rule the new components' names follow.
      // EnvDTE's DTE and Project: the members the IDE abstraction reads, answered from a table.
      object project = ComObject.Make<EnvDTE.Project>((name, args) => name == "get_Name" ? "Shop" : name == "get_Kind" ? "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}" : null);
      DataSetManagerControl.Ide = ComObject.Make<EnvDTE.DTE>((name, args) => name == "get_ActiveSolutionProjects" ? new object[] { project } : null);
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleDataSet dataSet = CustomersDataSet();
        host.Container.Add(dataSet, "customersDataSet1");
        DataTable customers = dataSet.Tables["Customers"];

        // The table node with the grid as its control type: one grid, bound through a new
        // DataLink to the table (the manager's "always use DataLink" setting).
        DataSetManagerControl.SetAlwaysUseDataLink(true);
        DataComponentToolboxItem tableItem = new DataComponentToolboxItem(new ArrayList { new DataSetNodeTag(customers, typeof(DataGridView), "DataGridView") });
        DataGridView grid = (DataGridView)tableItem.CreateComponents(host).Single();
        DataLink link = (DataLink)grid.DataSource;
        Assert.Same(customers, link.DataSource);
        Assert.Equal("CustomersLink", link.Site.Name);
        Assert.Equal("CustomersDataGridView", grid.Site.Name);

        // The Name column as a text box: the box is bound to the column through its default
        // binding property and the same link, and gets a label.
        DataComponentToolboxItem columnItem = new DataComponentToolboxItem(new ArrayList { new DataSetNodeTag(customers.Columns["Name"], typeof(TextBox), "TextBox") });
        IComponent[] created = columnItem.CreateComponents(host);
        TextBox box = created.OfType<TextBox>().Single();
        Binding binding = box.DataBindings["Text"];
        Assert.Same(link, binding.DataSource);
        Assert.Equal("Name", binding.BindingMemberInfo.BindingField);
        Assert.Contains(created, c => c is Label);
      }
    }

    [Fact]
    public void TheDataSetEditorListsAndAddsTables()
    {
      // The surface is left undisposed: Mono's designer host fails to unload a data set whose
      // tables are sited in it.
      DesignSurface surface = new DesignSurface(typeof(Form));
      using (Devart.Common.Design.DataSetEditorControl editor = new Devart.Common.Design.DataSetEditorControl())
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleDataSet dataSet = CustomersDataSet();
        host.Container.Add(dataSet, "customersDataSet1");
        editor.SetDataSet(dataSet, new System.Drawing.Bitmap(16, 16), null, null, null, null);
        Assert.Equal(new[] { "Customers" }, editor.TableListView.Items.Cast<ListViewItem>().Select(i => i.Text));

        // A new table gets the first free name in the set, and the first free component name in
        // the designer.
        host.Container.Add(new Component(), "Table");
        editor.AddTable();
        Assert.Equal(new[] { "Customers", "Table" }, editor.TableListView.Items.Cast<ListViewItem>().Select(i => i.Text));
        DataTable added = dataSet.Tables["Table"];
        Assert.IsType<OracleDataTable>(added);
        Assert.Equal("Table1", ((IComponent)added).Site.Name);
      }
    }
  }
}
