/*
 * Main window of an Oracle CRM demo that shows one entity list at a time next to a selector.
 * Choosing an entry swaps a list control into pnPage and wires its binding list to status-bar
 * messages. The Connect dialog opens every dataset table on the shared connection. Connection
 * state changes toggle the buttons and clear the data on close. Errors are rendered from an
 * embedded HTML template into a temp file shown in the web browser, and navigating from that page
 * can drop, recreate and reopen the tables.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using CrmDemo.Properties;
using Devart.Common;
using Devart.Data;
using Devart.Data.Oracle;


namespace CrmDemo
{
  /// <summary>
  /// The sample that demonstrates usage of the dotConnect for Oracle ADO.NET provider.
  /// </summary>
  public partial class MainForm : Form
  {
    internal const string SampleName = "dotConnect for Oracle CRM Demo";

    /// <summary>
    /// Oracle error code that the connect handler turns into the error page; other OracleException
    /// codes are caught without showing anything.
    /// </summary>
    private const int SQL_INVALID_OBJECT_NUMBER = 942;

    /// <summary>
    /// List control now docked in pnPage; null until the first selection.
    /// </summary>
    private BaseControl currentControl;
    /// <summary>
    /// Caption captured at Load and used as the prefix when an entity is chosen.
    /// </summary>
    private string originalText;

    public MainForm()
    {
      InitializeComponent();
      Text = SampleName;

      // Every table's RowUpdated is hooked so that a row update reporting errors rolls back the
      // connection's transaction.
      foreach (OracleDataTable table in crmDemoDataSet.Tables)
      {
        table.RowUpdated += table_RowUpdated;
      }
    }

    #region Do not need change

    private void table_RowUpdated(object sender, OracleRowUpdatedEventArgs e)
    {
      if (e.Errors != null)
        connection.Rollback();
    }

    private void lvEntityList_SelectedIndexChanged(object sender, EventArgs e)
    {
      // MultiSelect is off, so at most one item is selected; when the selection is cleared the
      // count is 0 and the page is left unchanged.
      if (lvEntityList.SelectedItems.Count == 1)
      {
        ListViewItem item = lvEntityList.SelectedItems[0];
        BaseControl newControl;

        switch (item.Text)
        {
          case "Contact":
            newControl = new ContactListControl();
            break;

          case "Company":
            newControl = new CompanyListControl();
            break;

          case "Order":
            newControl = new OrderListControl();
            break;

          case "Product":
            newControl = new ProductListControl();
            break;

          default:
            // Only the four designer item texts are expected here.
            throw new InvalidOperationException();
        }

        // With the default caption this gives "dotConnect for Oracle CRM Demo - Order".
        Text = originalText + " - " + item.Text;

        newControl.Dock = DockStyle.Fill;
        newControl.Parent = pnPage;

        // The old control is detached only after the new one is parented.
        if (currentControl != null)
          currentControl.Parent = null;
        currentControl = newControl;

        ((BaseListControl)currentControl).ControlsEnabled(connection.State == ConnectionState.Open);

        // The control's data link list drives the status messages through content_ListChanged.
        IBindingList contentView = (IBindingList)currentControl.dataLink.List;
        contentView.ListChanged += content_ListChanged;

        // A synthetic Reset shows the row count at once, for example "12 records count.".
        content_ListChanged(contentView, new ListChangedEventArgs(ListChangedType.Reset,0));
      }
    }

    private void connection_StateChange(object sender, System.Data.StateChangeEventArgs e)
    {
      tbDisconnect.Enabled = connection.State == System.Data.ConnectionState.Open;
      ((BaseListControl)currentControl).ControlsEnabled(connection.State == System.Data.ConnectionState.Open);
      // Connect is enabled exactly when Disconnect is not.
      tbConnect.Enabled = !tbDisconnect.Enabled;
      toolStripStatusLabel1.Text = connection.State.ToString();

      if (e.CurrentState == System.Data.ConnectionState.Closed)
      {
        // Constraints are turned off before clearing so that tables can be emptied in any order
        // and no stale rows remain after disconnecting.
        crmDemoDataSet.EnforceConstraints = false;

        for (int i = 0; i < crmDemoDataSet.Tables.Count; i++)
          crmDemoDataSet.Tables[i].Clear();
      }
    }

    private void tbConnect_Click(object sender, EventArgs e)
    {
      // The stored setting is used only when no connection string has been set yet.
      if (String.IsNullOrEmpty(connection.ConnectionString))
        connection.ConnectionString = (string)Settings.Default[
          "crm_demoConnectionString"];

      ConnectForm dlg = new ConnectForm(connection);
      dlg.ConnectionError += new ConnectForm.ConnectionErrorHandler(OnConnectionError);
      try
      {
        // Tables are loaded only if the dialog returns OK.
        if (dlg.ShowDialog() == DialogResult.OK)
          OpenTables();
      }

      catch (OracleException earg)
      {
        if (earg.Code == SQL_INVALID_OBJECT_NUMBER)
        {
          ShowError(earg.Message, "table");
        }
      }

      finally
      {
        dlg.ConnectionError -= new ConnectForm.ConnectionErrorHandler(OnConnectionError);
        // Runs whether or not loading succeeded, restoring the constraints that OpenTables turned
        // off.
        crmDemoDataSet.EnforceConstraints = true;
      }

      // After connecting, the Orders page's company and contact filters are reset.
      if (currentControl is OrderListControl)
      {
        ((OrderListControl)currentControl).FilterClear("Company");
        ((OrderListControl)currentControl).FilterClear("Contact");
      }
    }

    private void tbDisconnect_Click(object sender, EventArgs e)
    {
      connection.Close();
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
      originalText = Text;
      // Item 2 is "Order", so the Orders page is shown at startup.
      lvEntityList.Items[2].Selected = true;
    }

    private void content_ListChanged(object sender, ListChangedEventArgs e)
    {
      if (e.ListChangedType == ListChangedType.ItemAdded)
        toolStripStatusLabel2.Text = "Record added successfully.";
      else if (e.ListChangedType == ListChangedType.ItemDeleted)
        toolStripStatusLabel2.Text = "Record deleted successfully.";
      else if (e.ListChangedType == ListChangedType.ItemChanged)
        toolStripStatusLabel2.Text = "Record updated successfully.";
      else if ((e.ListChangedType == ListChangedType.Reset) && (sender as IList) != null)
      {
        // Reset reports the row count only when the sender is an IList.
        int count = ((IList)sender).Count;
        toolStripStatusLabel2.Text = count + " records count.";
      }
    }

    private void linkAbout_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      new Samples.AboutForm().ShowDialog();
    }

    private void MainForm_KeyDown(object sender, KeyEventArgs e)
    {
      // Alt+D behaves like the Disconnect button, as its tooltip says.
      if (e.Alt && e.KeyCode == Keys.D)
        connection.Close();
      else
      {
        string entity = lvEntityList.SelectedItems.Count > 0 ? lvEntityList.SelectedItems[0].Text : null;

        // Alt+A clears the product filter or the order contact filter; Alt+L clears the order
        // company filter, depending on the selected entity.
        if (e.Alt && e.KeyCode == Keys.A)
        {
          if (entity == "Product")
            ((ProductListControl)currentControl).FilterClear();
          else if (entity == "Order")
            ((OrderListControl)currentControl).FilterClear("Contact");
        }
        else if (e.Alt && e.KeyCode == Keys.L && entity == "Order")
          ((OrderListControl)currentControl).FilterClear("Company");
      }
    }

    private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
    {
      // Reached from the error page; drop-script errors are ignored by scriptDrop_Error, so
      // missing tables do not stop the recreate.
      if (webBrowser.StatusText.EndsWith("create"))
      {
        try
        {
          scriptDrop.Execute();
          scriptTables.Execute();
          OpenTables();          
        }
        catch (Exception exc)
        {
          ShowError(exc.Message, "table");
        }
      }
    }
    #endregion

    #region custom code
    protected void OnConnectionError(string message)
    {
      ShowError(message, "table");
    }

    private void ShowError(string exMessage, string replaceWord)
    {
      // Embedded template whose {#text} and {#database} placeholders are filled with the message
      // and the word passed in.
      Stream stream = GetType().Assembly.GetManifestResourceStream("CrmDemo.error.html");
      string text;

      using (var reader = new StreamReader(stream))
        text = reader.ReadToEnd();
      text = text.Replace("{#text}", exMessage);
      text = text.Replace("{#database}", replaceWord);

      // Fixed temp path that MainForm_FormClosing deletes.
      var path = Path.Combine(Path.GetTempPath(), "error.html");
      using (var writer = new StreamWriter(path))
        writer.Write(text);

      // The browser fills the same area as pnPage and covers it while visible.
      webBrowser.Visible = true;
      webBrowser.Navigate(path);
    }

    private void OpenTables()
    {
      crmDemoDataSet.EnforceConstraints = false;
      foreach (DbDataTable dataTable in crmDemoDataSet.Tables)
      {
        dataTable.Clear();
        // The table and all four of its commands are bound to the shared connection before Open
        // loads its rows.
        dataTable.Connection = connection;
        dataTable.SelectCommand.Connection = connection;
        dataTable.InsertCommand.Connection = connection;
        dataTable.DeleteCommand.Connection = connection;
        dataTable.UpdateCommand.Connection = connection;

        dataTable.Open();
      }

      // A successful load hides any error page.
      webBrowser.Visible = false;
    }

    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      var path = Path.Combine(Path.GetTempPath(), "error.html");
      if (File.Exists(path))
        File.Delete(path);
    }
    #endregion

    private void scriptDrop_Error(object sender, ScriptErrorEventArgs e)
    {
      // Setting Ignore lets the script go on past a failing statement, for example dropping a
      // table that does not exist.
      e.Ignore = true;
    }
  }
}
