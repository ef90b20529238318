using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using CrmDemo;
using Devart.Common;
using Devart.Data.Oracle;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P026
{
  // The CRM demo's database jobs through its own forms against the stand-in server (user CRM_DEMO,
  // so the scripts' "CRM_DEMO". prefix names the logged-on schema), under xvfb-run.
  public class CrmDemoOracleTests : IDisposable
  {
    private readonly OracleListenerHost server = new OracleListenerHost();

    public void Dispose() { server.Dispose(); }

    private sealed class OracleListenerHost : IDisposable
    {
      private readonly string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "crm-" + Guid.NewGuid().ToString("N") + ".db");
      private readonly OracleServer.OracleListener listener;
      public OracleListenerHost() { listener = new OracleServer.OracleListener(0, file, "crm_demo/demo"); listener.Start(); }
      public int Port { get { return listener.Port; } }
      public void Dispose() { listener.Dispose(); try { System.IO.File.Delete(file); } catch (System.IO.IOException) { } }
    }

    private static void Pump()
    {
      for (int i = 0; i < 20; i++)
        Application.DoEvents();
    }

    private static T Field<T>(object owner, string name)
    {
      for (Type type = owner.GetType(); type != null; type = type.BaseType)
      {
        FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        if (field != null)
          return (T)field.GetValue(owner);
      }
      throw new MissingFieldException(name);
    }

    private static void Call(object owner, string name)
    {
      try { owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, null); }
      catch (TargetInvocationException e) { throw e.InnerException; }
    }

    /// <summary>Clicks a list page's button; fill runs on the edit dialog it opens, which is then OK'd.</summary>
    private static void Click(BaseListControl page, ToolStripButton button, Action<EditForm> fill)
    {
      Timer timer = new Timer { Interval = 50 };
      Exception failed = null;
      timer.Tick += (s, e) =>
      {
        foreach (Form form in Application.OpenForms)
          if (form is EditForm && form.Visible)
          {
            timer.Stop();
            try { fill((EditForm)form); } catch (Exception x) { failed = x; }
            form.Controls.Find("btOK", true)[0].Select();
            ((Button)form.Controls.Find("btOK", true)[0]).PerformClick();
            return;
          }
      };
      if (fill != null)
        timer.Start();
      button.PerformClick();
      timer.Dispose();
      if (failed != null)
        throw failed;
    }

    private static void Type(Form form, string box, string text)
    {
      Control control = form.Controls.Find(box, true)[0];
      control.Text = text;
      // As leaving the box does: its binding writes the text to the row.
      control.DataBindings[0].WriteValue();
    }

    private object Scalar(string sql)
    {
      using (OracleConnection connection = new OracleConnection(ConnectionString("demo")))
      {
        connection.Open();
        return new OracleCommand(sql, connection).ExecuteScalar();
      }
    }

    private string ConnectionString(string password)
    {
      return "Direct=true;Server=127.0.0.1;Port=" + server.Port + ";SID=orcl;User Id=crm_demo;Password=" + password;
    }

    private void Execute(params string[] statements)
    {
      using (OracleConnection connection = new OracleConnection(ConnectionString("demo")))
      {
        connection.Open();
        foreach (string sql in statements)
          new OracleCommand(sql, connection).ExecuteNonQuery();
      }
    }

    /// <summary>
    /// An order with both dates set, edited (OrderListControl's transaction) and deleted on the Orders
    /// page. A new order, or one with no ship date, does not open under Mono: Mono's Binding drops the
    /// constructor's formattingEnabled, so the DBNull date bound to a DateTimePicker throws.
    /// </summary>
    [Fact]
    public void EditsAnOrderInOneTransactionAndDeletesIt()
    {
      using (MainForm main = new MainForm())
      {
        main.Show();
        Pump();
        OracleConnection connection = Field<OracleConnection>(main, "connection");
        connection.ConnectionString = ConnectionString("demo");
        connection.Open();
        Field<OracleScript>(main, "scriptTables").Execute();
        Execute("INSERT INTO \"CRM_DEMO\".\"Company\" (\"CompanyID\", \"CompanyName\") VALUES (1, 'Acme')",
          "INSERT INTO \"CRM_DEMO\".\"Orders\" (\"OrderID\", \"CompanyID\", \"OrderDate\", \"ShipDate\", \"Freight\") VALUES (10, 1, TO_DATE('02-01-2026', 'DD-MM-YYYY'), TO_DATE('05-01-2026', 'DD-MM-YYYY'), 3)");
        Call(main, "OpenTables");
        Pump();
        OrderListControl orders = (OrderListControl)main.Controls.Find("pnPage", true)[0].Controls[0];
        orders.ControlsEnabled(true);

        // As the connect button does after the tables open: the data set's relations hold again.
        Field<CrmDemoDataSet>(main, "crmDemoDataSet").EnforceConstraints = true;

        Click(orders, orders.btEdit, form => Type(form, "freightTextBox", "7.5"));
        Assert.Equal(7.5m, Scalar("SELECT \"Freight\" FROM \"CRM_DEMO\".\"Orders\" WHERE \"OrderID\" = 10"));
        Click(orders, orders.btDelete, null);
        Assert.Equal(0m, Scalar("SELECT COUNT(*) FROM \"CRM_DEMO\".\"Orders\""));
        main.Close();
        DbDataSet data = (DbDataSet)GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet");
        if (data != null)
          data.Owner = null;
      }
    }

    [Fact]
    public void ConnectsCreatesTheTablesAndSavesEditsAndDeletesCompaniesContactsAndProducts()
    {
      using (MainForm main = new MainForm())
      {
        main.Show();
        Pump();
        OracleConnection connection = Field<OracleConnection>(main, "connection");
        connection.ConnectionString = ConnectionString("demo");
        using (ConnectForm dialog = new ConnectForm(connection))
        {
          dialog.Show();
          dialog.btConnect_Click(dialog, EventArgs.Empty);
          Assert.Equal(ConnectionState.Open, connection.State);
        }
        // No tables yet: opening them gives ORA-00942, which the program answers with its error page.
        OracleException missing = Assert.Throws<OracleException>(() => Call(main, "OpenTables"));
        Assert.Equal(942, missing.Code);
        // The error page's create link: the program's drop and create scripts, then the tables open.
        Field<OracleScript>(main, "scriptDrop").Execute();
        Field<OracleScript>(main, "scriptTables").Execute();
        Call(main, "OpenTables");
        Pump();

        ListView entities = (ListView)main.Controls.Find("lvEntityList", true)[0];
        Control pages = main.Controls.Find("pnPage", true)[0];
        entities.Items[1].Selected = true;
        Pump();
        BaseListControl companies = (BaseListControl)pages.Controls[0];
        companies.ControlsEnabled(true);
        Click(companies, companies.btCreate, form => { Type(form, "companyIDTextBox", "1"); Type(form, "companyNameTextBox", "Acme"); });
        Assert.Equal("Acme", Scalar("SELECT \"CompanyName\" FROM \"CRM_DEMO\".\"Company\" WHERE \"CompanyID\" = 1"));
        // The untouched boxes stay NULL in the row, as the server stores them, so edit and delete find it.
        Click(companies, companies.btEdit, form => Type(form, "companyNameTextBox", "Acme Ltd"));
        Assert.Equal("Acme Ltd", Scalar("SELECT \"CompanyName\" FROM \"CRM_DEMO\".\"Company\" WHERE \"CompanyID\" = 1"));
        // A second company is a new row, not the current one overwritten.
        Click(companies, companies.btCreate, form => { Type(form, "companyIDTextBox", "2"); Type(form, "companyNameTextBox", "Beta"); });
        Assert.Equal("Acme Ltd", Scalar("SELECT \"CompanyName\" FROM \"CRM_DEMO\".\"Company\" WHERE \"CompanyID\" = 1"));

        // Contacts (ContactFormControl): created, edited and deleted.
        entities.Items[0].Selected = true;
        Pump();
        BaseListControl contacts = (BaseListControl)pages.Controls[0];
        contacts.ControlsEnabled(true);
        Click(contacts, contacts.btCreate, form => { Type(form, "contactIDTextBox", "5"); Type(form, "lastNameTextBox", "Lee"); });
        Click(contacts, contacts.btEdit, form => Type(form, "firstNameTextBox", "Ann"));
        Assert.Equal("Ann", Scalar("SELECT \"FirstName\" FROM \"CRM_DEMO\".\"Person Contact\" WHERE \"ContactID\" = 5"));
        Click(contacts, contacts.btDelete, null);
        Assert.Equal(0m, Scalar("SELECT COUNT(*) FROM \"CRM_DEMO\".\"Person Contact\""));

        // Products (ProductFormControl): a product with its unit and numbers left empty, then edited.
        entities.Items[3].Selected = true;
        Pump();
        BaseListControl products = (BaseListControl)pages.Controls[0];
        products.ControlsEnabled(true);
        Click(products, products.btCreate, form => { Type(form, "productIDTextBox", "7"); Type(form, "productNameTextBox", "Hammer"); });
        Click(products, products.btEdit, form => Type(form, "priceTextBox", "12.5"));
        Assert.Equal(12.5m, Scalar("SELECT \"Price\" FROM \"CRM_DEMO\".\"Products\" WHERE \"ProductID\" = 7"));

        entities.Items[1].Selected = true;
        Pump();
        companies = (BaseListControl)pages.Controls[0];
        companies.ControlsEnabled(true);
        Click(companies, companies.btDelete, null);
        Click(companies, companies.btDelete, null);
        Assert.Equal(0m, Scalar("SELECT COUNT(*) FROM \"CRM_DEMO\".\"Company\""));
        connection.Close();
        Assert.Equal(ConnectionState.Closed, connection.State);

        main.Close();
        DbDataSet data = (DbDataSet)GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet");
        if (data != null)
          data.Owner = null;
      }
    }
  }
}
