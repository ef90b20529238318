using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using CrmDemo;
using Devart.Common;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P026
{
  // The CRM demo's forms under xvfb-run, without a server: the start, the pages
  // over the typed data set (CrmDemoOracleTests runs the jobs on the stand-in server).
  public class CrmDemoTests
  {
    private static void Pump()
    {
      for (int i = 0; i < 20; i++)
        Application.DoEvents();
    }

    /// <summary>
    /// The data set registers under its owner MainForm, which does not dispose it; the next test's
    /// MainForm must find its own set by the same name, so the old one leaves the registry.
    /// </summary>
    private static void Unregister()
    {
      DbDataSet data = (DbDataSet)GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet");
      if (data != null)
        data.Owner = null;
    }

    [Fact]
    public void StartsOnTheOrderListAndEachPageBindsItsTable()
    {
      using (MainForm main = new MainForm())
      {
        main.Show();
        Pump();
        Control page = main.Controls.Find("pnPage", true)[0];
        Assert.IsType<OrderListControl>(page.Controls[0]);
        Assert.Equal(MainForm.SampleName + " - Order", main.Text);
        // Each page of the entity list binds its table of MainForm's set, found by name.
        ListView entities = (ListView)main.Controls.Find("lvEntityList", true)[0];
        string[] tables = { "Person Contact", "Company", "Orders", "Products" };
        for (int i = 0; i < tables.Length; i++)
        {
          entities.Items[i].Selected = true;
          Pump();
          Assert.Equal(tables[i], ((DataTable)((BaseControl)page.Controls[0]).dataLink.DataSource).TableName);
        }

        Unregister();
      }
    }

    [Fact]
    public void AKeyPressedWhileTheEntityListHasNoSelectionKeepsThePage()
    {
      using (MainForm main = new MainForm())
      {
        main.Show();
        Pump();
        // A click beside the items leaves the entity list with no selection; the page stays.
        ListView entities = (ListView)main.Controls.Find("lvEntityList", true)[0];
        entities.SelectedItems.Clear();
        Pump();
        Assert.Empty(entities.SelectedItems);
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { new KeyEventArgs(Keys.Alt | Keys.A) });
        Assert.IsType<OrderListControl>(main.Controls.Find("pnPage", true)[0].Controls[0]);
        Unregister();
      }
    }

    [Fact]
    public void EditPanelShowsTheListsCurrentRowAndTheListFiltersByCompany()
    {
      using (MainForm main = new MainForm())
      {
        main.Show();
        Pump();
        CrmDemoDataSet data = (CrmDemoDataSet)GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet");
        Assert.NotNull(data);
        CrmDemoDataSet.CompanyRow company = data.Company.NewCompanyRow();
        company.CompanyID = 1;
        company.CompanyName = "Acme";
        data.Company.AddCompanyRow(company);
        for (int id = 10; id < 13; id++)
        {
          CrmDemoDataSet.OrdersRow order = data.Orders.NewOrdersRow();
          order.OrderID = id;
          order.CompanyID = 1;
          order.OrderDate = new DateTime(2026, 1, id);
          order.ShipDate = new DateTime(2026, 2, id);
          data.Orders.AddOrdersRow(order);
        }
        data.AcceptChanges();

        OrderListControl list = (OrderListControl)main.Controls.Find("pnPage", true)[0].Controls[0];
        list.dataLink.Position = 2;
        using (EditForm edit = new EditForm())
        {
          OrderFormControl panel = new OrderFormControl();
          edit.SetEditControl(panel);
          edit.Show();
          Pump();
          Assert.Equal(2, panel.dataLink.Position);
          Assert.Equal("12", panel.Controls.Find("orderIDTextBox", true)[0].Text);

          // Moving in the panel moves the list: they show one current row.
          panel.dataLink.Position = 0;
          Assert.Equal(0, list.dataLink.Position);
        }

        // The company filter of the list: another company's order drops out until cleared.
        CrmDemoDataSet.CompanyRow other = data.Company.NewCompanyRow();
        other.CompanyID = 2;
        other.CompanyName = "Other";
        data.Company.AddCompanyRow(other);
        CrmDemoDataSet.OrdersRow otherOrder = data.Orders.NewOrdersRow();
        otherOrder.OrderID = 20;
        otherOrder.CompanyID = 2;
        otherOrder.OrderDate = otherOrder.ShipDate = new DateTime(2026, 3, 1);
        data.Orders.AddOrdersRow(otherOrder);
        ComboBox companies = (ComboBox)list.Controls.Find("companyComboBox", true)[0];
        companies.SelectedValue = 2;
        Pump();
        Assert.Equal(1, list.dataLink.Count);
        Assert.Equal(20, ((DataRowView)list.dataLink.Current)["OrderID"]);
        list.FilterClear("Company");
        Assert.Equal(4, list.dataLink.Count);
        // The contact filter likewise: only the contact's order stays until cleared.
        data.Person_Contact.AddPerson_ContactRow(5, null, "Ann", null, "Lee", other, null, null, null, null, null, null, null, null, null, null);
        otherOrder.ContactID = 5;
        ((ComboBox)list.Controls.Find("contactComboBox", true)[0]).SelectedValue = 5;
        Pump();
        Assert.Equal(1, list.dataLink.Count);
        Assert.Equal(20, ((DataRowView)list.dataLink.Current)["OrderID"]);
        list.FilterClear("Contact");
        Assert.Equal(4, list.dataLink.Count);
        Unregister();
      }
    }
  
    [Fact]
    public void DropScriptGoesOnPastErrorsAndTableScriptStopsAtTheFirst()
    {
      using (MainForm main = new MainForm())
      {
        // MainForm's scripts, with their resource texts and its Ignore handler on the drop script;
        // the connection has no server, so every statement fails.
        OracleScript drop = (OracleScript)typeof(MainForm).GetField("scriptDrop", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
        OracleScript tables = (OracleScript)typeof(MainForm).GetField("scriptTables", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
        int failed = 0;
        drop.Error += (sender, e) => { failed++; Assert.StartsWith("DROP TABLE \"CRM_DEMO\".", e.Text); };
        drop.Execute();
        Assert.Equal(6, failed);
        Assert.Contains("CREATE TABLE \"CRM_DEMO\".\"Order Details\"", tables.ScriptText);
        Assert.ThrowsAny<Exception>(() => tables.Execute());
        Unregister();
      }
    }
  }
}
