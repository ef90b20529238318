/*
 * Edits one order and its detail lines. The header controls bind to the inherited dataLink, which
 * reads Orders from the global component cache. The combo boxes store the chosen company, contact
 * and ship-company IDs. The grid shows the OrderDetails_Order relation through
 * orderDetails_OrderLink. Entering the grid first commits pending header edits. When a product
 * name is picked in the grid, the price and ID are copied from MainDataSet's Products table, with
 * toChange guarding the handler while it writes the cells.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace CrmDemo
{
    /// <summary>
    /// Winform control for editing order master-detail data.
    /// </summary>
    public class OrderFormControl : CrmDemo.BaseControl
    {
        private System.Windows.Forms.TextBox orderIDTextBox;
        private System.Windows.Forms.Label orderIDLabel;
        private System.Windows.Forms.Label companyLabel;
        private System.Windows.Forms.Label contactLabel;
        private System.Windows.Forms.DateTimePicker orderDateDateTimePicker;
        private System.Windows.Forms.Label orderDateLabel;
        private System.Windows.Forms.TextBox freightTextBox;
        private System.Windows.Forms.Label freightLabel;
        private System.Windows.Forms.DateTimePicker shipDateDateTimePicker;
        private System.Windows.Forms.Label shipDateLabel;
        private System.Windows.Forms.Label shipCompanyLabel;
        private System.Windows.Forms.TextBox discountTextBox;
        private System.Windows.Forms.Label discountLabel;
        /// <summary>
        /// Follows the OrderDetails_Order relation of Orders, so the grid lists the details of the
        /// current order.
        /// </summary>
        private Devart.Data.DataLink orderDetails_OrderLink;
        private System.Windows.Forms.DataGridView ordersDataGridView;
        /// <summary>
        /// Product list behind the grid's first column, with ProductName shown and ProductID
        /// stored.
        /// </summary>
        private Devart.Data.DataLink productsLink;
        private Devart.Data.DataLink companyLink;
        private System.Windows.Forms.ComboBox companyNameComboBox;
        private Devart.Data.DataLink personContactLink;
        private System.Windows.Forms.ComboBox firstNameComboBox;
        private System.Windows.Forms.ComboBox companyNameComboBox1;
        /// <summary>
        /// A second link to the Company table, separate from companyLink, used only by the
        /// ship-company combo.
        /// </summary>
        private Devart.Data.DataLink shipCompanyLink;
        private System.Windows.Forms.DataGridViewComboBoxColumn productIDDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn priceDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn quantityDataGridViewTextBoxColumn;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Cleared while Control_TextChanged writes cells, so text changes raised by those writes
        /// skip the lookup.
        /// </summary>
        private bool toChange = true;

    /// <summary>
    /// Constructor for OrderFormControl Windows Form control.    
    /// </summary>
        public OrderFormControl()
        {
            // Must run first: the lines below index DataBindings[0], the only binding
            // InitializeComponent gives each text box.
            InitializeComponent();

            // *********************************************************************
            // To avoid output string of DateTime, Numeric type to avoid exceptions
            // while creating new record
            // *********************************************************************
            this.orderIDTextBox.DataBindings[0].FormattingEnabled = false;            
            this.freightTextBox.DataBindings[0].FormattingEnabled = false;
            this.discountTextBox.DataBindings[0].FormattingEnabled = false;

        }
                
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.orderIDTextBox = new System.Windows.Forms.TextBox();
            this.orderIDLabel = new System.Windows.Forms.Label();
            this.companyLabel = new System.Windows.Forms.Label();
            this.contactLabel = new System.Windows.Forms.Label();
            this.orderDateDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.orderDateLabel = new System.Windows.Forms.Label();
            this.freightTextBox = new System.Windows.Forms.TextBox();
            this.freightLabel = new System.Windows.Forms.Label();
            this.shipDateDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.shipDateLabel = new System.Windows.Forms.Label();
            this.shipCompanyLabel = new System.Windows.Forms.Label();
            this.discountTextBox = new System.Windows.Forms.TextBox();
            this.discountLabel = new System.Windows.Forms.Label();
            this.orderDetails_OrderLink = new Devart.Data.DataLink();
            this.ordersDataGridView = new System.Windows.Forms.DataGridView();
            this.productIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.productsLink = new Devart.Data.DataLink();
            this.priceDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.quantityDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.companyLink = new Devart.Data.DataLink();
            this.companyNameComboBox = new System.Windows.Forms.ComboBox();
            this.personContactLink = new Devart.Data.DataLink();
            this.firstNameComboBox = new System.Windows.Forms.ComboBox();
            this.companyNameComboBox1 = new System.Windows.Forms.ComboBox();
            this.shipCompanyLink = new Devart.Data.DataLink();
            ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.orderDetails_OrderLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ordersDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.productsLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.companyLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.personContactLink)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.shipCompanyLink)).BeginInit();
            this.SuspendLayout();
            // 
            // dataLink
            // 
            this.dataLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Orders");
            this.dataLink.Owner = this;
            // 
            // orderIDTextBox
            // 
            this.orderIDTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.orderIDTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataLink, "OrderID", true));
            this.orderIDTextBox.Location = new System.Drawing.Point(113, 6);
            this.orderIDTextBox.Name = "orderIDTextBox";
            this.orderIDTextBox.Size = new System.Drawing.Size(313, 20);
            this.orderIDTextBox.TabIndex = 0;
            // 
            // orderIDLabel
            // 
            this.orderIDLabel.AutoSize = true;
            this.orderIDLabel.Location = new System.Drawing.Point(12, 9);
            this.orderIDLabel.Name = "orderIDLabel";
            this.orderIDLabel.Size = new System.Drawing.Size(50, 13);
            this.orderIDLabel.TabIndex = 1;
            this.orderIDLabel.Text = "Order ID:";
            // 
            // companyLabel
            // 
            this.companyLabel.AutoSize = true;
            this.companyLabel.Location = new System.Drawing.Point(12, 34);
            this.companyLabel.Name = "companyLabel";
            this.companyLabel.Size = new System.Drawing.Size(54, 13);
            this.companyLabel.TabIndex = 3;
            this.companyLabel.Text = "Company:";
            // 
            // contactLabel
            // 
            this.contactLabel.AutoSize = true;
            this.contactLabel.Location = new System.Drawing.Point(12, 59);
            this.contactLabel.Name = "contactLabel";
            this.contactLabel.Size = new System.Drawing.Size(47, 13);
            this.contactLabel.TabIndex = 5;
            this.contactLabel.Text = "Contact:";
            // 
            // orderDateDateTimePicker
            // 
            this.orderDateDateTimePicker.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.orderDateDateTimePicker.Checked = false;
            this.orderDateDateTimePicker.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.dataLink, "OrderDate", true));
            this.orderDateDateTimePicker.Location = new System.Drawing.Point(113, 81);
            this.orderDateDateTimePicker.Name = "orderDateDateTimePicker";
            this.orderDateDateTimePicker.ShowCheckBox = true;
            this.orderDateDateTimePicker.Size = new System.Drawing.Size(313, 20);
            this.orderDateDateTimePicker.TabIndex = 6;
            // 
            // orderDateLabel
            // 
            this.orderDateLabel.AutoSize = true;
            this.orderDateLabel.Location = new System.Drawing.Point(12, 84);
            this.orderDateLabel.Name = "orderDateLabel";
            this.orderDateLabel.Size = new System.Drawing.Size(62, 13);
            this.orderDateLabel.TabIndex = 7;
            this.orderDateLabel.Text = "Order Date:";
            // 
            // freightTextBox
            // 
            this.freightTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.freightTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataLink, "Freight", true));
            this.freightTextBox.Location = new System.Drawing.Point(113, 106);
            this.freightTextBox.Name = "freightTextBox";
            this.freightTextBox.Size = new System.Drawing.Size(313, 20);
            this.freightTextBox.TabIndex = 8;
            // 
            // freightLabel
            // 
            this.freightLabel.AutoSize = true;
            this.freightLabel.Location = new System.Drawing.Point(12, 109);
            this.freightLabel.Name = "freightLabel";
            this.freightLabel.Size = new System.Drawing.Size(42, 13);
            this.freightLabel.TabIndex = 9;
            this.freightLabel.Text = "Freight:";
            // 
            // shipDateDateTimePicker
            // 
            this.shipDateDateTimePicker.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.shipDateDateTimePicker.Checked = false;
            this.shipDateDateTimePicker.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.dataLink, "ShipDate", true));
            this.shipDateDateTimePicker.Location = new System.Drawing.Point(113, 131);
            this.shipDateDateTimePicker.Name = "shipDateDateTimePicker";
            this.shipDateDateTimePicker.ShowCheckBox = true;
            this.shipDateDateTimePicker.Size = new System.Drawing.Size(313, 20);
            this.shipDateDateTimePicker.TabIndex = 10;
            // 
            // shipDateLabel
            // 
            this.shipDateLabel.AutoSize = true;
            this.shipDateLabel.Location = new System.Drawing.Point(12, 134);
            this.shipDateLabel.Name = "shipDateLabel";
            this.shipDateLabel.Size = new System.Drawing.Size(57, 13);
            this.shipDateLabel.TabIndex = 11;
            this.shipDateLabel.Text = "Ship Date:";
            // 
            // shipCompanyLabel
            // 
            this.shipCompanyLabel.AutoSize = true;
            this.shipCompanyLabel.Location = new System.Drawing.Point(12, 159);
            this.shipCompanyLabel.Name = "shipCompanyLabel";
            this.shipCompanyLabel.Size = new System.Drawing.Size(78, 13);
            this.shipCompanyLabel.TabIndex = 13;
            this.shipCompanyLabel.Text = "Ship Company:";
            // 
            // discountTextBox
            // 
            this.discountTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.discountTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataLink, "Discount", true));
            this.discountTextBox.Location = new System.Drawing.Point(113, 181);
            this.discountTextBox.Name = "discountTextBox";
            this.discountTextBox.Size = new System.Drawing.Size(313, 20);
            this.discountTextBox.TabIndex = 14;
            // 
            // discountLabel
            // 
            this.discountLabel.AutoSize = true;
            this.discountLabel.Location = new System.Drawing.Point(12, 184);
            this.discountLabel.Name = "discountLabel";
            this.discountLabel.Size = new System.Drawing.Size(52, 13);
            this.discountLabel.TabIndex = 15;
            this.discountLabel.Text = "Discount:";
            // 
            // orderDetails_OrderLink
            // 
            this.orderDetails_OrderLink.DataMember = "OrderDetails_Order";
            this.orderDetails_OrderLink.Name = "orderDetails_OrderLink";
            this.orderDetails_OrderLink.Synchronized = true;
            this.orderDetails_OrderLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Orders");
            this.orderDetails_OrderLink.Owner = this;
            // 
            // ordersDataGridView
            // 
            this.ordersDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ordersDataGridView.AutoGenerateColumns = false;
            this.ordersDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ordersDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.productIDDataGridViewTextBoxColumn,
            this.priceDataGridViewTextBoxColumn,
            this.quantityDataGridViewTextBoxColumn});
            this.ordersDataGridView.DataSource = this.orderDetails_OrderLink;
            this.ordersDataGridView.Location = new System.Drawing.Point(16, 207);
            this.ordersDataGridView.Name = "ordersDataGridView";
            this.ordersDataGridView.Size = new System.Drawing.Size(410, 101);
            this.ordersDataGridView.TabIndex = 16;
            this.ordersDataGridView.Enter += new System.EventHandler(this.ordersDataGridView_Enter);
            this.ordersDataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.ordersDataGridView_EditingControlShowing);
            this.ordersDataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.ordersDataGridView_DataError);
            // 
            // productIDDataGridViewTextBoxColumn
            // 
            this.productIDDataGridViewTextBoxColumn.DataPropertyName = "ProductID";
            this.productIDDataGridViewTextBoxColumn.DataSource = this.productsLink;
            this.productIDDataGridViewTextBoxColumn.DisplayMember = "ProductName";
            this.productIDDataGridViewTextBoxColumn.DisplayStyleForCurrentCellOnly = true;
            this.productIDDataGridViewTextBoxColumn.HeaderText = "Product";
            this.productIDDataGridViewTextBoxColumn.Name = "productIDDataGridViewTextBoxColumn";
            this.productIDDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.productIDDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.productIDDataGridViewTextBoxColumn.ValueMember = "ProductID";
            this.productIDDataGridViewTextBoxColumn.Width = 150;
            // 
            // productsLink
            // 
            this.productsLink.Name = "productsLink";
            this.productsLink.SeparateEditing = true;
            this.productsLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Products");
            this.productsLink.Owner = this;
            // 
            // priceDataGridViewTextBoxColumn
            // 
            this.priceDataGridViewTextBoxColumn.DataPropertyName = "Price";
            this.priceDataGridViewTextBoxColumn.HeaderText = "Price";
            this.priceDataGridViewTextBoxColumn.Name = "priceDataGridViewTextBoxColumn";
            // 
            // quantityDataGridViewTextBoxColumn
            // 
            this.quantityDataGridViewTextBoxColumn.DataPropertyName = "Quantity";
            this.quantityDataGridViewTextBoxColumn.HeaderText = "Quantity";
            this.quantityDataGridViewTextBoxColumn.Name = "quantityDataGridViewTextBoxColumn";
            // 
            // companyLink
            // 
            this.companyLink.Name = "companyLink";
            this.companyLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Company");
            this.companyLink.Owner = this;
            // 
            // companyNameComboBox
            // 
            this.companyNameComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.dataLink, "CompanyID", true));
            this.companyNameComboBox.DataSource = this.companyLink;
            this.companyNameComboBox.DisplayMember = "CompanyName";
            this.companyNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.companyNameComboBox.FormattingEnabled = true;
            this.companyNameComboBox.Location = new System.Drawing.Point(113, 31);
            this.companyNameComboBox.Name = "companyNameComboBox";
            this.companyNameComboBox.Size = new System.Drawing.Size(313, 21);
            this.companyNameComboBox.TabIndex = 2;
            this.companyNameComboBox.ValueMember = "CompanyID";
            // 
            // personContactLink
            // 
            this.personContactLink.Name = "personContactLink";
            this.personContactLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Person_Contact");
            this.personContactLink.Owner = this;
            // 
            // firstNameComboBox
            // 
            this.firstNameComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.dataLink, "ContactID", true));
            this.firstNameComboBox.DataSource = this.personContactLink;
            this.firstNameComboBox.DisplayMember = "FirstName";
            this.firstNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.firstNameComboBox.FormattingEnabled = true;
            this.firstNameComboBox.Location = new System.Drawing.Point(113, 56);
            this.firstNameComboBox.Name = "firstNameComboBox";
            this.firstNameComboBox.Size = new System.Drawing.Size(313, 21);
            this.firstNameComboBox.TabIndex = 4;
            this.firstNameComboBox.ValueMember = "ContactID";
            // 
            // companyNameComboBox1
            // 
            this.companyNameComboBox1.DataBindings.Add(new System.Windows.Forms.Binding("SelectedValue", this.dataLink, "ShipCompanyID", true));
            this.companyNameComboBox1.DataSource = this.shipCompanyLink;
            this.companyNameComboBox1.DisplayMember = "CompanyName";
            this.companyNameComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.companyNameComboBox1.FormattingEnabled = true;
            this.companyNameComboBox1.Location = new System.Drawing.Point(113, 156);
            this.companyNameComboBox1.Name = "companyNameComboBox1";
            this.companyNameComboBox1.Size = new System.Drawing.Size(313, 21);
            this.companyNameComboBox1.TabIndex = 12;
            this.companyNameComboBox1.ValueMember = "CompanyID";
            // 
            // shipCompanyLink
            // 
            this.shipCompanyLink.Name = "shipCompanyLink";
            this.shipCompanyLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Company");
            this.shipCompanyLink.Owner = this;
            // 
            // OrderFormControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.companyNameComboBox1);
            this.Controls.Add(this.firstNameComboBox);
            this.Controls.Add(this.companyNameComboBox);
            this.Controls.Add(this.ordersDataGridView);
            this.Controls.Add(this.discountLabel);
            this.Controls.Add(this.discountTextBox);
            this.Controls.Add(this.shipCompanyLabel);
            this.Controls.Add(this.shipDateLabel);
            this.Controls.Add(this.shipDateDateTimePicker);
            this.Controls.Add(this.freightLabel);
            this.Controls.Add(this.freightTextBox);
            this.Controls.Add(this.orderDateLabel);
            this.Controls.Add(this.orderDateDateTimePicker);
            this.Controls.Add(this.contactLabel);
            this.Controls.Add(this.companyLabel);
            this.Controls.Add(this.orderIDLabel);
            this.Controls.Add(this.orderIDTextBox);
            this.Name = "OrderFormControl";
            this.Size = new System.Drawing.Size(435, 321);
            ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.orderDetails_OrderLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ordersDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.productsLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.companyLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.personContactLink)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.shipCompanyLink)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
     
        #region associated label event handlers
        
        private void ordersDataGridView_Enter(object sender, EventArgs e)
        {
            try
            {
                // Ends the edit of the current order row before detail editing begins; a rejected
                // value is reported here instead of being thrown.
                this.dataLink.EndEdit();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, this.ParentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ordersDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Column 0 is the product combo column; the other columns need no lookup.
            if (this.ordersDataGridView.CurrentCell.ColumnIndex == 0)
                    e.Control.TextChanged +=new EventHandler(Control_TextChanged);
          }


        void Control_TextChanged(object sender, EventArgs e)
        {            
            DataGridViewComboBoxEditingControl cellComboBox = (DataGridViewComboBoxEditingControl)sender;
            string s = cellComboBox.EditingControlFormattedValue.ToString();
            // Empty text means no product is chosen yet, so nothing is looked up.
            if (s != "" && toChange)
            {
                //select product and price
                string selectString = "ProductName = '" + s.Replace("'", "''") + "'";
                // Apostrophes were doubled for the filter, so "Chef's Mix" becomes ProductName =
                // 'Chef''s Mix'; the first matching row supplies the values.
                DataRow[] rows = this.MainDataSet.Tables["Products"].Select(selectString);
                toChange = false;
                int currentIndex = cellComboBox.EditingControlRowIndex;
                // Index 1 is Price and index 0 is ProductID, following the order of
                // Columns.AddRange.
                this.ordersDataGridView[1, currentIndex].Value =
                            rows[0]["Price"];
                this.ordersDataGridView[0, currentIndex].Value =
                    rows[0]["ProductID"];
                toChange = true;
            }
        }

        private void ordersDataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // An ArgumentException gets a generic message, and any other exception shows its own
            // text.
            if (e.Exception is ArgumentException)
                MessageBox.Show ("The value is not valid.", this.ParentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                MessageBox.Show(e.Exception.Message, this.ParentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }       

      #endregion

    }
}
