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
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failed).Throw();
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
    /// On the Orders page: Create opens EditForm on a new order; entering the lines grid
    /// writes the order in the page's open transaction, and the two lines go through the grid's
    /// link (the order's relation gives them its OrderID); OK commits it all at once (another
    /// session sees none of it before); then Edit, the lines removed in the form, and Delete.
    /// Mono 6.8's WinForms (not the program) keeps this job from its users, so the test steps around
    /// it: Binding's constructor drops formattingEnabled, so a new order's DBNull dates bound to the
    /// date pickers throw InvalidCastException (the test gives the new row its dates); the
    /// CurrencyManager moves to a list's first added row before the grid has its row, so the grid
    /// takes it for its new-row line and adds again (the lines are added with that line off);
    /// DataGridViewComboBoxCell parses the shown product name as the Int32 ProductID, and a
    /// DropDownList combo raises no TextChanged when its selection changes, so the product column
    /// takes no choice and the form's price fill-in never runs (the lines' values are set on the
    /// rows the grid's link adds).
    /// </summary>
    [Fact]
    public void CreatesAnOrderWithTwoLinesInOneTransactionThenEditsAndDeletesIt()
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
          "INSERT INTO \"CRM_DEMO\".\"Products\" (\"ProductID\", \"ProductName\", \"Price\") VALUES (7, 'Hammer', 12.5)",
          "INSERT INTO \"CRM_DEMO\".\"Products\" (\"ProductID\", \"ProductName\", \"Price\") VALUES (8, 'Saw', 30)");
        Call(main, "OpenTables");
        Pump();
        OrderListControl orders = (OrderListControl)main.Controls.Find("pnPage", true)[0].Controls[0];
        orders.ControlsEnabled(true);
        CrmDemoDataSet data = Field<CrmDemoDataSet>(main, "crmDemoDataSet");
        // As the connect button does after the tables open: the data set's relations hold again.
        data.EnforceConstraints = true;
        data.Orders.TableNewRow += (sender, e) => e.Row["OrderDate"] = e.Row["ShipDate"] = new DateTime(2026, 12, 1);

        object[] seenBeforeOK = null;
        Click(orders, orders.btCreate, form =>
        {
          Type(form, "orderIDTextBox", "100");
          DataGridView lines = (DataGridView)form.Controls.Find("ordersDataGridView", true)[0];
          lines.Focus();
          Pump();
          lines.AllowUserToAddRows = false;
          BindingSource link = (BindingSource)lines.DataSource;
          foreach (object[] line in new[] { new object[] { 7, 12.5, 2.0 }, new object[] { 8, 30.0, 1.0 } })
          {
            DataRowView added = (DataRowView)link.AddNew();
            Pump();
            for (int column = 0; column < 3; column++)
              added[lines.Columns[column].DataPropertyName] = line[column];
          }
          link.EndEdit();
          Assert.Equal(2, link.Count);
          // Written in the page's transaction: its own session has the lines, another has nothing yet.
          Assert.Equal(2m, new OracleCommand("SELECT COUNT(*) FROM \"CRM_DEMO\".\"Order Details\"", connection).ExecuteScalar());
          seenBeforeOK = new[] { Scalar("SELECT COUNT(*) FROM \"CRM_DEMO\".\"Orders\""), Scalar("SELECT COUNT(*) FROM \"CRM_DEMO\".\"Order Details\"") };
        });
        Assert.Equal(new object[] { 0m, 0m }, seenBeforeOK);
        Assert.Equal(new DateTime(2026, 12, 1), Scalar("SELECT \"OrderDate\" FROM \"CRM_DEMO\".\"Orders\" WHERE \"OrderID\" = 100"));
        Assert.Equal(12.5m * 2 + 30m, Scalar("SELECT SUM(\"Price\" * \"Quantity\") FROM \"CRM_DEMO\".\"Order Details\" WHERE \"OrderID\" = 100"));

        Click(orders, orders.btEdit, form => Type(form, "freightTextBox", "7.5"));
        Assert.Equal(7.5m, Scalar("SELECT \"Freight\" FROM \"CRM_DEMO\".\"Orders\" WHERE \"OrderID\" = 100"));
        // The data set's OrderDetails_Order relation has no cascade: an order goes once its lines have.
        Click(orders, orders.btEdit, form =>
        {
          BindingSource link = (BindingSource)((DataGridView)form.Controls.Find("ordersDataGridView", true)[0]).DataSource;
          while (link.Count > 0)
            link.RemoveAt(0);
        });
        Assert.Equal(0m, Scalar("SELECT COUNT(*) FROM \"CRM_DEMO\".\"Order Details\""));
        Click(orders, orders.btDelete, null);
        Assert.Equal(0m, Scalar("SELECT COUNT(*) FROM \"CRM_DEMO\".\"Orders\""));
        main.Close();
        data.Owner = null;
      }
    }

    /// <summary>Selects a row of a list page as a click does: the grid moves the page's link.</summary>
    private static void Select(BaseListControl page, string grid, int row)
    {
      DataGridView view = (DataGridView)page.Controls.Find(grid, true)[0];
      view.CurrentCell = view.Rows[row].Cells[0];
      Pump();
    }

    private static BaseListControl Page(MainForm main, int item)
    {
      ((ListView)main.Controls.Find("lvEntityList", true)[0]).Items[item].Selected = true;
      Pump();
      BaseListControl page = (BaseListControl)main.Controls.Find("pnPage", true)[0].Controls[0];
      page.ControlsEnabled(true);
      return page;
    }

    private static string Text(Form form, string box)
    {
      return form.Controls.Find(box, true)[0].Text;
    }

    /// <summary>
    /// With rows present, Edit opens the selected row, not the first, also under a filter that stays
    /// on; Create opens an empty record, also under a filter that shows no row, and saves it; a
    /// closed dialog's panel no longer follows the list. Mono 6.8's WinForms sets a lookup combo to
    /// its list's first entry and OK writes that back, so only the typed fields are checked here.
    /// </summary>
    [Fact]
    public void EditsTheSelectedRowAndCreatesANewOneWhileRowsArePresent()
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
          "INSERT INTO \"CRM_DEMO\".\"Company\" (\"CompanyID\", \"CompanyName\") VALUES (2, 'Beta')",
          "INSERT INTO \"CRM_DEMO\".\"Company\" (\"CompanyID\", \"CompanyName\") VALUES (3, 'Gamma')",
          "INSERT INTO \"CRM_DEMO\".\"Person Contact\" (\"ContactID\", \"LastName\") VALUES (11, 'Lee')",
          "INSERT INTO \"CRM_DEMO\".\"Person Contact\" (\"ContactID\", \"LastName\") VALUES (12, 'Kay')");
        foreach (string order in new[] { "101, 1", "102, 2", "103, 2" })
          Execute("INSERT INTO \"CRM_DEMO\".\"Orders\" (\"OrderID\", \"CompanyID\", \"OrderDate\", \"ShipDate\", \"Freight\") VALUES (" + order + ", SYSDATE, SYSDATE, 1)");
        Call(main, "OpenTables");
        CrmDemoDataSet data = Field<CrmDemoDataSet>(main, "crmDemoDataSet");
        try
        {
          data.EnforceConstraints = true;
          // Mono's date picker takes no empty date (see CreatesAnOrderWithTwoLinesInOneTransactionThenEditsAndDeletesIt): a new order gets its dates.
          data.Orders.TableNewRow += (sender, e) => e.Row["OrderDate"] = e.Row["ShipDate"] = new DateTime(2026, 12, 1);

          BaseListControl orders = Page(main, 2);
          ComboBox company = (ComboBox)orders.Controls.Find("companyComboBox", true)[0];
          company.SelectedValue = 2;
          Pump();
          Select(orders, "ordersDataGridView", 1);
          // The filter stays on while the dialog's panel binds.
          Click(orders, orders.btEdit, form => { Assert.Equal("103", Text(form, "orderIDTextBox")); Assert.Equal(2, orders.dataLink.Count); Type(form, "freightTextBox", "7.5"); });
          Assert.Equal(7.5m, Scalar("SELECT \"Freight\" FROM \"CRM_DEMO\".\"Orders\" WHERE \"OrderID\" = 103"));
          Assert.Equal(2m, Scalar("SELECT SUM(\"Freight\") FROM \"CRM_DEMO\".\"Orders\" WHERE \"OrderID\" <> 103"));

          // A company with no orders: the list is empty, and Create opens a new order, not 101.
          company.SelectedValue = 3;
          Pump();
          Assert.Equal(0, orders.dataLink.Count);
          Click(orders, orders.btCreate, form =>
          {
            Assert.Equal("", Text(form, "orderIDTextBox"));
            Type(form, "orderIDTextBox", "104");
            Type(form, "freightTextBox", "4");
          });
          Assert.Equal(4m, Scalar("SELECT \"Freight\" FROM \"CRM_DEMO\".\"Orders\" WHERE \"OrderID\" = 104"));
          Assert.Equal(1m, Scalar("SELECT \"Freight\" FROM \"CRM_DEMO\".\"Orders\" WHERE \"OrderID\" = 101"));

          ((OrderListControl)orders).FilterClear("Company");
          ((OrderListControl)orders).FilterClear("Contact");
          Select(orders, "ordersDataGridView", 1);
          BaseControl closedPanel = null;
          Click(orders, orders.btEdit, form =>
          {
            Assert.Equal("102", Text(form, "orderIDTextBox"));
            closedPanel = (BaseControl)form.Controls.Find("orderIDTextBox", true)[0].Parent;
            Type(form, "freightTextBox", "8");
          });
          Assert.Equal(8m, Scalar("SELECT \"Freight\" FROM \"CRM_DEMO\".\"Orders\" WHERE \"OrderID\" = 102"));
          // The closed dialog's panel (and its lines grid) keeps its row while the list moves on.
          Select(orders, "ordersDataGridView", 0);
          Select(orders, "ordersDataGridView", 3);
          Assert.Equal(1, closedPanel.dataLink.Position);

          BaseListControl companies = Page(main, 1);
          Select(companies, "companyDataGridView", 1);
          Click(companies, companies.btEdit, form => { Assert.Equal("2", Text(form, "companyIDTextBox")); Type(form, "cityTextBox", "Rome"); });
          Assert.Equal("Rome", Scalar("SELECT \"City\" FROM \"CRM_DEMO\".\"Company\" WHERE \"CompanyID\" = 2"));
          Assert.Equal(1m, Scalar("SELECT COUNT(*) FROM \"CRM_DEMO\".\"Company\" WHERE \"City\" IS NOT NULL"));
          Click(companies, companies.btCreate, form =>
          {
            Assert.Equal("", Text(form, "companyNameTextBox"));
            Type(form, "companyIDTextBox", "4");
            Type(form, "companyNameTextBox", "Delta");
          });
          Assert.Equal("Delta", Scalar("SELECT \"CompanyName\" FROM \"CRM_DEMO\".\"Company\" WHERE \"CompanyID\" = 4"));
          Assert.Equal("Beta", Scalar("SELECT \"CompanyName\" FROM \"CRM_DEMO\".\"Company\" WHERE \"CompanyID\" = 2"));

          BaseListControl contacts = Page(main, 0);
          Select(contacts, "contactDataGridView", 1);
          Click(contacts, contacts.btEdit, form => { Assert.Equal("12", Text(form, "contactIDTextBox")); Type(form, "firstNameTextBox", "Bob"); });
          Assert.Equal("Bob", Scalar("SELECT \"FirstName\" FROM \"CRM_DEMO\".\"Person Contact\" WHERE \"ContactID\" = 12"));
          Click(contacts, contacts.btCreate, form =>
          {
            Assert.Equal("", Text(form, "lastNameTextBox"));
            Type(form, "contactIDTextBox", "13");
            Type(form, "lastNameTextBox", "Moe");
          });
          Assert.Equal("Moe", Scalar("SELECT \"LastName\" FROM \"CRM_DEMO\".\"Person Contact\" WHERE \"ContactID\" = 13"));
          Assert.Equal(1m, Scalar("SELECT COUNT(*) FROM \"CRM_DEMO\".\"Person Contact\" WHERE \"FirstName\" IS NOT NULL"));
        }
        finally
        {
          main.Close();
          data.Owner = null;
        }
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
        // A wrong password: the dialog stays up with the server's ORA-01017 and raises it.
        connection.ConnectionString = "Server=127.0.0.1;Port=" + server.Port + ";SID=orcl;User Id=crm_demo;Password=wrong";
        using (ConnectForm dialog = new ConnectForm(connection))
        {
          string raised = null;
          dialog.ConnectionError += message => raised = message;
          dialog.Show();
          dialog.btConnect.PerformClick();
          Assert.Contains("ORA-01017", raised);
          Assert.Equal(raised, dialog.lbError.Text);
          Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
          Assert.Equal(ConnectionState.Closed, connection.State);
          Assert.Contains("Direct=True", connection.ConnectionString, StringComparison.OrdinalIgnoreCase);
        }
        using (ConnectForm dialog = new ConnectForm(connection))
        {
          dialog.Show();
          dialog.edPassword.Text = "demo";
          dialog.btConnect_Click(dialog, EventArgs.Empty);
          Assert.Equal(ConnectionState.Open, connection.State);
        }
        // No tables yet: opening them gives ORA-00942, which the program answers with its error page.
        OracleException missing = Assert.Throws<OracleException>(() => Call(main, "OpenTables"));
        Assert.Equal(942, missing.Code);
        // What the connect button then shows: the error page (blank under Mono, which has no browser engine) with the server's message.
        main.GetType().GetMethod("ShowError", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, new object[] { missing.Message, "table" });
        string page = System.IO.File.ReadAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "error.html"));
        Assert.Contains("<p>" + missing.Message + "</p>", page);
        Assert.Contains("The demo tables may not exist", page);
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
        // Disconnect from the toolbar: the connection closes and the page's rows go.
        Assert.NotEqual(0, Field<CrmDemoDataSet>(main, "crmDemoDataSet").Products.Count);
        Field<ToolStripButton>(main, "tbDisconnect").PerformClick();
        Assert.Equal(ConnectionState.Closed, connection.State);
        Assert.Equal(0, Field<CrmDemoDataSet>(main, "crmDemoDataSet").Products.Count);
        Assert.True(Field<ToolStripButton>(main, "tbConnect").Enabled);

        main.Close();
        DbDataSet data = (DbDataSet)GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet");
        if (data != null)
          data.Owner = null;
      }
    }
  }
}
