/*
 * Shows orders in a read-only grid that can be filtered by contact and by company through two
 * combo boxes. Adding or editing an order runs the base edit inside a transaction on the shared
 * dataset's connection. UpdateOrders then writes the Orders and Order_Details tables back, or
 * rejects all dataset changes when the edit or the write fails. Both filter combos feed
 * UpdateFilter, and on a new row their values are also copied into that row.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using Devart.Common;
using Devart.Data;

namespace CrmDemo
{
  public class OrderListControl : BaseListControl
  {
    private DataGridView ordersDataGridView;
    private Panel panel1;
    /// <summary>
    /// Contact source shared by the contact filter combo and the Contact grid column; companyLink
    /// plays the same part for both company columns and the company combo.
    /// </summary>
    private DataLink personContactLink;
    private DataLink companyLink;
    private Label companyLabel;
    private Label contactLabel;
    private ComboBox companyComboBox;
    private ComboBox contactComboBox;
    /// <summary>
    /// The 1x1 image size keeps the two filter toolbars down to their text-only "All" buttons.
    /// </summary>
    private ImageList imageList;
    private ToolBar tbContactFilter;
    private ToolBarButton tbAll1;
    private DataGridViewTextBoxColumn orderIDDataGridViewTextBoxColumn;
    private DataGridViewComboBoxColumn companyIDDataGridViewTextBoxColumn;
    private DataGridViewComboBoxColumn contactIDDataGridViewTextBoxColumn;
    private DataGridViewTextBoxColumn orderDateDataGridViewTextBoxColumn;
    private DataGridViewTextBoxColumn freightDataGridViewTextBoxColumn;
    private DataGridViewTextBoxColumn shipDateDataGridViewTextBoxColumn;
    private DataGridViewComboBoxColumn shipCompanyIDDataGridViewTextBoxColumn;
    private DataGridViewTextBoxColumn discountDataGridViewTextBoxColumn;
    private ToolBar tbCompanyFilter;
    private ToolBarButton tbAll;
    /// <summary>
    /// Bound to the OrderDetails_Order member of the Orders source with Synchronized set, so it
    /// follows the current order.
    /// </summary>
    private DataLink orderDetails_OrderLink;
    private IContainer components = null;

    public OrderListControl()
    {
      InitializeComponent();

      // Clears the selection the bound combos would otherwise start with, so no filter is set at
      // start-up.
      contactComboBox.SelectedValue = DBNull.Value;
      companyComboBox.SelectedValue = DBNull.Value;
      ListView = ordersDataGridView;
    }

    protected override Control CreateEditControl()
    {
      return new OrderFormControl();
    }

    protected override DialogResult ShowEditForm(bool newRow)
    {
      // For a new row only, prefills the filter values so the new order fits the active filter,
      // e.g. contact 5 selected gives ContactID 5.
      if (newRow && contactComboBox.SelectedValue != null)
        TypeDescriptor.GetProperties(dataLink.Current)["ContactID"].SetValue(dataLink.Current,
          contactComboBox.SelectedValue);

      if (newRow && companyComboBox.SelectedValue != null)
        TypeDescriptor.GetProperties(dataLink.Current)["CompanyID"].SetValue(dataLink.Current,
          companyComboBox.SelectedValue);

      return base.ShowEditForm(newRow);
    }

    internal override void ControlsEnabled(bool state)
    {
      companyComboBox.Enabled = state;
      contactComboBox.Enabled = state;
      tbAll.Enabled = state;
      tbAll1.Enabled = state;
      // The create, edit and delete buttons are locked together with the filters.
      btCreate.Enabled = state;
      btEdit.Enabled = state;
      btDelete.Enabled = state;
      base.ControlsEnabled(state);
    }

    private void RefreshTables()
    {
      // Constraint checks are off while both tables are closed and refilled one after the other,
      // and the saved setting is put back afterwards.
      bool savedConstraints = MainDataSet.EnforceConstraints;
      MainDataSet.EnforceConstraints = false;
      MainDataSet.Orders.Close();
      MainDataSet.Order_Details.Close();
      MainDataSet.Orders.Open();
      MainDataSet.Order_Details.Open();
      MainDataSet.EnforceConstraints = savedConstraints;
    }

    protected override bool NewRow()
    {
      bool result = false;
      // Commit only when the base edit succeeds. Otherwise the transaction is rolled back, and the
      // tables are then reloaded to drop the uncommitted state.
      using (var transaction = MainDataSet.Connection.BeginTransaction())
      {
        try
        {
          result = base.NewRow();
          if (result)
            transaction.Commit();
          else
          {
            transaction.Rollback();
            RefreshTables();
          }
        }
        catch (Exception ex)
        {
          // The transaction was not committed, so leaving the using block discards it. The tables
          // are reloaded only while the connection is still open, and result stays false so
          // UpdateOrders rejects the changes.
          if (MainDataSet.Connection.State == ConnectionState.Open)
            RefreshTables();
          MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      return UpdateOrders(result);
    }

    protected override bool EditRow()
    {
      bool result = false;
      // Same commit, rollback and reload flow as NewRow.
      using (var transaction = MainDataSet.Connection.BeginTransaction())
      {
        try
        {
          result = base.EditRow();
          if (result)
            transaction.Commit();
          else
          {
            transaction.Rollback();
            RefreshTables();
          }
        }
        catch (Exception ex)
        {
          if (MainDataSet.Connection.State == ConnectionState.Open)
            RefreshTables();
          MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      return UpdateOrders(result);
    }

    private bool UpdateOrders(bool baseResult)
    {
      // A false result from the base edit skips the write and goes straight to RejectChanges. A
      // write failure reaches it too, after its message box.
      if (baseResult)
      {
        try
        {
          // Orders is written before Order_Details.
          MainDataSet.Orders.Update();
          MainDataSet.Order_Details.Update();
          return true;
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, "dotConnect for Oracle CRM Demo", MessageBoxButtons.OK,
            MessageBoxIcon.Error);
        }
      }

      MainDataSet.RejectChanges();
      return false;
    }

    private void tbContactFilterClear_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
    {
      ResetFilterCombo(contactComboBox);
    }

    private void tbCompanyFilterClear_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
    {
      ResetFilterCombo(companyComboBox);
    }

    /// <summary>
    /// Only "Company" and "Contact" are recognised; any other name does nothing.
    /// </summary>
    public void FilterClear(string filterName)
    {
      if (filterName == "Company")
      {
        ResetFilterCombo(companyComboBox);
      }
      else if (filterName == "Contact")
      {
        ResetFilterCombo(contactComboBox);
      }
    }

    private void ResetFilterCombo(ComboBox combo)
    {
      // Setting DBNull clears the selection (under Mono a bound combo keeps its item for a value it
      // does not list, so the index is cleared too), and the filter is rebuilt right away.
      combo.SelectedValue = System.DBNull.Value;
      combo.SelectedIndex = -1;
      UpdateFilter();
    }

    private void contactComboBox_SelectedValueChanged(object sender, EventArgs e)
    {
      UpdateFilter();
    }

    private void companyComboBox_SelectedValueChanged(object sender, EventArgs e)
    {
      UpdateFilter();
    }

    /// <summary>
    /// Skips combos holding null or DBNull. Contact 5 with company 3 gives "ContactID = 5 AND
    /// CompanyID = 3"; company 3 alone gives "CompanyID = 3", and neither gives an empty string.
    /// </summary>
    private void UpdateFilter()
    {
      string filter = "";
      if (contactComboBox.SelectedValue != DBNull.Value && contactComboBox.SelectedValue != null)
        filter = "ContactID = " + Convert.ToString(contactComboBox.SelectedValue);

      if (companyComboBox.SelectedValue != DBNull.Value && companyComboBox.SelectedValue != null)
      {
        if (filter != "")
          filter += " AND ";
        filter = filter + "CompanyID = " + Convert.ToString(companyComboBox.SelectedValue);
      }

      SetFilter(filter);
    }

    private void ordersDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
    {
      // ArgumentException gets a generic message; any other exception shows its own text.
      if (e.Exception is ArgumentException)
        MessageBox.Show("The value is not valid.", "dotConnect for Oracle CRM Demo", MessageBoxButtons.OK,
          MessageBoxIcon.Error);
      else
        MessageBox.Show(e.Exception.Message, "dotConnect for Oracle CRM Demo", MessageBoxButtons.OK,
          MessageBoxIcon.Error);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The grid, the combo columns and the filter combos bind through the data links, whose sources
    /// are fetched by name from GlobalComponentsCache.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.ordersDataGridView = new System.Windows.Forms.DataGridView();
      this.orderIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.companyIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
      this.companyLink = new Devart.Data.DataLink();
      this.contactIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
      this.personContactLink = new Devart.Data.DataLink();
      this.orderDateDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.freightDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.shipDateDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.shipCompanyIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
      this.discountDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.panel1 = new System.Windows.Forms.Panel();
      this.tbCompanyFilter = new System.Windows.Forms.ToolBar();
      this.tbAll = new System.Windows.Forms.ToolBarButton();
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.tbContactFilter = new System.Windows.Forms.ToolBar();
      this.tbAll1 = new System.Windows.Forms.ToolBarButton();
      this.companyLabel = new System.Windows.Forms.Label();
      this.contactLabel = new System.Windows.Forms.Label();
      this.companyComboBox = new System.Windows.Forms.ComboBox();
      this.contactComboBox = new System.Windows.Forms.ComboBox();
      this.orderDetails_OrderLink = new Devart.Data.DataLink();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ordersDataGridView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.companyLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.personContactLink)).BeginInit();
      this.panel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.orderDetails_OrderLink)).BeginInit();
      this.SuspendLayout();
      // 
      // dataLink
      // 
      this.dataLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Orders");
      this.dataLink.Owner = this;
      // 
      // ordersDataGridView
      // 
      this.ordersDataGridView.AllowUserToAddRows = false;
      this.ordersDataGridView.AutoGenerateColumns = false;
      this.ordersDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.ordersDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.ordersDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
        this.orderIDDataGridViewTextBoxColumn,
        this.companyIDDataGridViewTextBoxColumn,
        this.contactIDDataGridViewTextBoxColumn,
        this.orderDateDataGridViewTextBoxColumn,
        this.freightDataGridViewTextBoxColumn,
        this.shipDateDataGridViewTextBoxColumn,
        this.shipCompanyIDDataGridViewTextBoxColumn,
        this.discountDataGridViewTextBoxColumn});
      this.ordersDataGridView.DataSource = this.dataLink;
      this.ordersDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ordersDataGridView.Location = new System.Drawing.Point(0, 58);
      this.ordersDataGridView.MultiSelect = false;
      this.ordersDataGridView.Name = "ordersDataGridView";
      this.ordersDataGridView.ReadOnly = true;
      this.ordersDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.ordersDataGridView.Size = new System.Drawing.Size(493, 236);
      this.ordersDataGridView.TabIndex = 3;
      this.ordersDataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.ordersDataGridView_DataError);
      // 
      // orderIDDataGridViewTextBoxColumn
      // 
      this.orderIDDataGridViewTextBoxColumn.DataPropertyName = "OrderID";
      this.orderIDDataGridViewTextBoxColumn.HeaderText = "Order ID";
      this.orderIDDataGridViewTextBoxColumn.Name = "orderIDDataGridViewTextBoxColumn";
      this.orderIDDataGridViewTextBoxColumn.ReadOnly = true;
      // 
      // companyIDDataGridViewTextBoxColumn
      // 
      this.companyIDDataGridViewTextBoxColumn.DataPropertyName = "CompanyID";
      this.companyIDDataGridViewTextBoxColumn.DataSource = this.companyLink;
      this.companyIDDataGridViewTextBoxColumn.DisplayMember = "CompanyName";
      this.companyIDDataGridViewTextBoxColumn.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
      this.companyIDDataGridViewTextBoxColumn.HeaderText = "Company";
      this.companyIDDataGridViewTextBoxColumn.Name = "companyIDDataGridViewTextBoxColumn";
      this.companyIDDataGridViewTextBoxColumn.ReadOnly = true;
      this.companyIDDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.companyIDDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
      this.companyIDDataGridViewTextBoxColumn.ValueMember = "CompanyID";
      // 
      // companyLink
      // 
      this.companyLink.Name = "companyLink";
      this.companyLink.Sort = "";
      this.companyLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Company");
      this.companyLink.Owner = this;
      // 
      // contactIDDataGridViewTextBoxColumn
      // 
      this.contactIDDataGridViewTextBoxColumn.DataPropertyName = "ContactID";
      this.contactIDDataGridViewTextBoxColumn.DataSource = this.personContactLink;
      this.contactIDDataGridViewTextBoxColumn.DisplayMember = "FirstName";
      this.contactIDDataGridViewTextBoxColumn.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
      this.contactIDDataGridViewTextBoxColumn.HeaderText = "Contact";
      this.contactIDDataGridViewTextBoxColumn.Name = "contactIDDataGridViewTextBoxColumn";
      this.contactIDDataGridViewTextBoxColumn.ReadOnly = true;
      this.contactIDDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.contactIDDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
      this.contactIDDataGridViewTextBoxColumn.ValueMember = "ContactID";
      // 
      // personContactLink
      // 
      this.personContactLink.Name = "personContactLink";
      this.personContactLink.Sort = "";
      this.personContactLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Person_Contact");
      this.personContactLink.Owner = this;
      // 
      // orderDateDataGridViewTextBoxColumn
      // 
      this.orderDateDataGridViewTextBoxColumn.DataPropertyName = "OrderDate";
      this.orderDateDataGridViewTextBoxColumn.HeaderText = "Order Date";
      this.orderDateDataGridViewTextBoxColumn.Name = "orderDateDataGridViewTextBoxColumn";
      this.orderDateDataGridViewTextBoxColumn.ReadOnly = true;
      // 
      // freightDataGridViewTextBoxColumn
      // 
      this.freightDataGridViewTextBoxColumn.DataPropertyName = "Freight";
      this.freightDataGridViewTextBoxColumn.HeaderText = "Freight";
      this.freightDataGridViewTextBoxColumn.Name = "freightDataGridViewTextBoxColumn";
      this.freightDataGridViewTextBoxColumn.ReadOnly = true;
      // 
      // shipDateDataGridViewTextBoxColumn
      // 
      this.shipDateDataGridViewTextBoxColumn.DataPropertyName = "ShipDate";
      this.shipDateDataGridViewTextBoxColumn.HeaderText = "Ship Date";
      this.shipDateDataGridViewTextBoxColumn.Name = "shipDateDataGridViewTextBoxColumn";
      this.shipDateDataGridViewTextBoxColumn.ReadOnly = true;
      // 
      // shipCompanyIDDataGridViewTextBoxColumn
      // 
      this.shipCompanyIDDataGridViewTextBoxColumn.DataPropertyName = "ShipCompanyID";
      this.shipCompanyIDDataGridViewTextBoxColumn.DataSource = this.companyLink;
      this.shipCompanyIDDataGridViewTextBoxColumn.DisplayMember = "CompanyName";
      this.shipCompanyIDDataGridViewTextBoxColumn.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
      this.shipCompanyIDDataGridViewTextBoxColumn.HeaderText = "Ship Company";
      this.shipCompanyIDDataGridViewTextBoxColumn.Name = "shipCompanyIDDataGridViewTextBoxColumn";
      this.shipCompanyIDDataGridViewTextBoxColumn.ReadOnly = true;
      this.shipCompanyIDDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.shipCompanyIDDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
      this.shipCompanyIDDataGridViewTextBoxColumn.ValueMember = "CompanyID";
      // 
      // discountDataGridViewTextBoxColumn
      // 
      this.discountDataGridViewTextBoxColumn.DataPropertyName = "Discount";
      this.discountDataGridViewTextBoxColumn.HeaderText = "Discount";
      this.discountDataGridViewTextBoxColumn.Name = "discountDataGridViewTextBoxColumn";
      this.discountDataGridViewTextBoxColumn.ReadOnly = true;
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.tbCompanyFilter);
      this.panel1.Controls.Add(this.tbContactFilter);
      this.panel1.Controls.Add(this.companyLabel);
      this.panel1.Controls.Add(this.contactLabel);
      this.panel1.Controls.Add(this.companyComboBox);
      this.panel1.Controls.Add(this.contactComboBox);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel1.Location = new System.Drawing.Point(0, 25);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(493, 33);
      this.panel1.TabIndex = 2;
      // 
      // tbCompanyFilter
      // 
      this.tbCompanyFilter.AutoSize = false;
      this.tbCompanyFilter.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
        this.tbAll});
      this.tbCompanyFilter.Divider = false;
      this.tbCompanyFilter.Dock = System.Windows.Forms.DockStyle.None;
      this.tbCompanyFilter.DropDownArrows = true;
      this.tbCompanyFilter.ImageList = this.imageList;
      this.tbCompanyFilter.Location = new System.Drawing.Point(452, 6);
      this.tbCompanyFilter.Name = "tbCompanyFilter";
      this.tbCompanyFilter.ShowToolTips = true;
      this.tbCompanyFilter.Size = new System.Drawing.Size(33, 21);
      this.tbCompanyFilter.TabIndex = 5;
      this.tbCompanyFilter.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbCompanyFilterClear_ButtonClick);
      // 
      // tbAll
      // 
      this.tbAll.Name = "tbAll";
      this.tbAll.Text = "A&ll";
      // 
      // imageList
      // 
      this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
      this.imageList.ImageSize = new System.Drawing.Size(1, 1);
      this.imageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // tbContactFilter
      // 
      this.tbContactFilter.AutoSize = false;
      this.tbContactFilter.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
        this.tbAll1});
      this.tbContactFilter.Divider = false;
      this.tbContactFilter.Dock = System.Windows.Forms.DockStyle.None;
      this.tbContactFilter.DropDownArrows = true;
      this.tbContactFilter.ImageList = this.imageList;
      this.tbContactFilter.Location = new System.Drawing.Point(217, 6);
      this.tbContactFilter.Name = "tbContactFilter";
      this.tbContactFilter.ShowToolTips = true;
      this.tbContactFilter.Size = new System.Drawing.Size(33, 21);
      this.tbContactFilter.TabIndex = 4;
      this.tbContactFilter.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.tbContactFilterClear_ButtonClick);
      // 
      // tbAll1
      // 
      this.tbAll1.Name = "tbAll1";
      this.tbAll1.Text = "&All";
      // 
      // companyLabel
      // 
      this.companyLabel.AutoSize = true;
      this.companyLabel.Location = new System.Drawing.Point(252, 9);
      this.companyLabel.Name = "companyLabel";
      this.companyLabel.Size = new System.Drawing.Size(54, 13);
      this.companyLabel.TabIndex = 4;
      this.companyLabel.Text = "Company:";
      // 
      // contactLabel
      // 
      this.contactLabel.AutoSize = true;
      this.contactLabel.Location = new System.Drawing.Point(8, 9);
      this.contactLabel.Name = "contactLabel";
      this.contactLabel.Size = new System.Drawing.Size(47, 13);
      this.contactLabel.TabIndex = 4;
      this.contactLabel.Text = "Contact:";
      // 
      // companyComboBox
      // 
      this.companyComboBox.DataSource = this.companyLink;
      this.companyComboBox.DisplayMember = "CompanyName";
      this.companyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.companyComboBox.FormattingEnabled = true;
      this.companyComboBox.Location = new System.Drawing.Point(312, 6);
      this.companyComboBox.Name = "companyComboBox";
      this.companyComboBox.Size = new System.Drawing.Size(134, 21);
      this.companyComboBox.TabIndex = 2;
      this.companyComboBox.ValueMember = "CompanyID";
      this.companyComboBox.SelectedValueChanged += new System.EventHandler(this.companyComboBox_SelectedValueChanged);
      // 
      // contactComboBox
      // 
      this.contactComboBox.DataSource = this.personContactLink;
      this.contactComboBox.DisplayMember = "FirstName";
      this.contactComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.contactComboBox.FormattingEnabled = true;
      this.contactComboBox.Location = new System.Drawing.Point(61, 6);
      this.contactComboBox.Name = "contactComboBox";
      this.contactComboBox.Size = new System.Drawing.Size(150, 21);
      this.contactComboBox.TabIndex = 1;
      this.contactComboBox.ValueMember = "ContactID";
      this.contactComboBox.SelectedValueChanged += new System.EventHandler(this.contactComboBox_SelectedValueChanged);
      // 
      // orderDetails_OrderLink
      // 
      this.orderDetails_OrderLink.DataMember = "OrderDetails_Order";
      this.orderDetails_OrderLink.Name = "orderDetails_OrderLink";
      this.orderDetails_OrderLink.Synchronized = true;
      this.orderDetails_OrderLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Orders");
      this.orderDetails_OrderLink.Owner = this;
      // 
      // OrderListControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.ordersDataGridView);
      this.Controls.Add(this.panel1);
      this.Name = "OrderListControl";
      this.Size = new System.Drawing.Size(493, 294);
      this.Controls.SetChildIndex(this.panel1, 0);
      this.Controls.SetChildIndex(this.ordersDataGridView, 0);
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ordersDataGridView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.companyLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.personContactLink)).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.orderDetails_OrderLink)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
