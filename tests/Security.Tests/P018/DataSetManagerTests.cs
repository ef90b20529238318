using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Vs;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P018
{
  // The DataSet Manager tool window's control hosted in a Form (under xvfb-run), over a project of
  // typed DataSets handed in as Visual Studio does: the DTE's active project, the DataSets sited in
  // a form's designer container and registered in GlobalComponentsCache.
  public class DataSetManagerTests
  {
    // A typed DataSet of this test's own.
    private class CustomersDataSet : OracleDataSet
    {
      public CustomersDataSet()
      {
        DataSetName = "CustomersDataSet";
        DataTable customers = Tables.Add("Customers");
        customers.Columns.Add("Id", typeof(int));
        customers.Columns.Add("Name", typeof(string));
        DataTable orders = Tables.Add("Orders");
        orders.Columns.Add("OrderId", typeof(int));
        orders.Columns.Add("CustomerId", typeof(int));
      }
    }

    // EnvDTE's DTE and Project: the members the IDE abstraction reads, answered from a table.
    private class ComObject : RealProxy
    {
      private readonly Func<string, object> member;
      public ComObject(Type type, Func<string, object> member) : base(type) { this.member = member; }
      public override IMessage Invoke(IMessage msg)
      {
        IMethodCallMessage call = (IMethodCallMessage)msg;
        return new ReturnMessage(member(call.MethodName), null, 0, call.LogicalCallContext, call);
      }
    }

    private class DesignerEvents : IDesignerEventService
    {
      public IDesignerHost ActiveDesigner { get { return null; } }
      public DesignerCollection Designers { get { return new DesignerCollection(new IDesignerHost[0]); } }
      public event ActiveDesignerEventHandler ActiveDesignerChanged { add { } remove { } }
      public event DesignerEventHandler DesignerCreated { add { } remove { } }
      public event DesignerEventHandler DesignerDisposed { add { } remove { } }
      public event EventHandler SelectionChanged { add { } remove { } }
    }

    [Fact]
    public void TreeShowsTheProjectsDataSetsTablesAndColumns()
    {
      object project = new ComObject(typeof(EnvDTE.Project), name => name == "get_Name" ? "Shop" : null).GetTransparentProxy();
      DataSetManagerControl.Ide = (EnvDTE.DTE)new ComObject(typeof(EnvDTE.DTE),
        name => name == "get_ActiveSolutionProjects" ? new object[] { project } : null).GetTransparentProxy();
      using (Container container = new Container())
      using (Form form = new Form())
      {
        container.Add(new Component(), "OrderForm");
        CustomersDataSet dataSet = new CustomersDataSet();
        container.Add(dataSet, "customersDataSet1");
        GlobalComponentsCache.Add(dataSet);
        try
        {
          DataSetManagerControl control = new DataSetManagerControl(new DesignerEvents(), null);
          control.Dock = DockStyle.Fill;
          form.ClientSize = new Size(320, 360);
          form.Controls.Add(control);
          form.Show();
          TreeView tree = control.Controls.OfType<TreeView>().Concat(control.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<TreeView>())).Single();
          TreeNode dataSetNode = tree.Nodes["OrderForm.customersDataSet1"];
          dataSetNode.ExpandAll();
          for (int i = 0; i < 20; i++)
            Application.DoEvents();
          Assert.Equal(new[] { "Customers", "Orders" }, dataSetNode.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));
          Assert.Equal(new[] { "Id", "Name" }, dataSetNode.Nodes.Cast<TreeNode>().Single(n => n.Text == "Customers").Nodes.Cast<TreeNode>().Select(n => n.Text));
          string shot = Environment.GetEnvironmentVariable("P018_SCREENSHOT");
          if (shot != null)
            using (Bitmap bitmap = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
            {
              for (int i = 0; i < 20; i++)
              {
                System.Threading.Thread.Sleep(20);
                Application.DoEvents();
              }
              using (Graphics graphics = Graphics.FromImage(bitmap))
                graphics.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, form.ClientSize);
              bitmap.Save(shot);
            }
        }
        finally
        {
          GlobalComponentsCache.Remove(dataSet);
        }
      }
    }
  }
}
