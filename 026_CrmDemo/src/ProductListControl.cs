using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Data;

namespace CrmDemo {
  /// <summary>The list of products, filtered by category; a product is edited in ProductFormControl.</summary>
  public class ProductListControl : BaseListControl {
    private DataGridView productsDataGridView;
    private Panel panel1;
    private Label categoryLabel;
    private ComboBox categoryComboBox;
    private DataLink productCategoriesLink;

    public ProductListControl() {
      InitializeComponent();
      // DBNull selects no item, so the list starts unfiltered.
      categoryComboBox.SelectedValue = DBNull.Value;
      ListView = productsDataGridView;
    }

    protected override Control CreateEditControl() {
      return new ProductFormControl();
    }

    internal override void ControlsEnabled(bool state) {
      categoryComboBox.Enabled = state;
      btCreate.Enabled = state;
      btEdit.Enabled = state;
      btDelete.Enabled = state;
      base.ControlsEnabled(state);
    }

    /// <summary>Clears the category filter.</summary>
    public void FilterClear() {
      categoryComboBox.SelectedValue = DBNull.Value;
      categoryComboBox.SelectedIndex = -1;
      UpdateFilter();
    }

    private void categoryComboBox_SelectedValueChanged(object sender, EventArgs e) {
      UpdateFilter();
    }

    private void UpdateFilter() {
      if (categoryComboBox.SelectedValue != DBNull.Value && categoryComboBox.SelectedValue != null)
        SetFilter("CategoryID = " + Convert.ToString(categoryComboBox.SelectedValue));
      else
        SetFilter("");
    }

    private void InitializeComponent() {
      this.productsDataGridView = new DataGridView();
      this.panel1 = new Panel();
      this.categoryLabel = new Label();
      this.categoryComboBox = new ComboBox();
      this.productCategoriesLink = new DataLink();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.productsDataGridView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.productCategoriesLink)).BeginInit();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // dataLink
      // 
      this.dataLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Products");
      this.dataLink.Owner = this;
      // 
      // productCategoriesLink
      // 
      this.productCategoriesLink.Name = "productCategoriesLink";
      this.productCategoriesLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Product_Categories");
      this.productCategoriesLink.Owner = this;
      // 
      // productsDataGridView
      // 
      this.productsDataGridView.AllowUserToAddRows = false;
      this.productsDataGridView.BorderStyle = BorderStyle.None;
      this.productsDataGridView.DataSource = this.dataLink;
      this.productsDataGridView.Dock = DockStyle.Fill;
      this.productsDataGridView.Name = "productsDataGridView";
      this.productsDataGridView.ReadOnly = true;
      this.productsDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.productsDataGridView.TabIndex = 1;
      // 
      // categoryLabel
      // 
      this.categoryLabel.AutoSize = true;
      this.categoryLabel.Location = new Point(6, 8);
      this.categoryLabel.Name = "categoryLabel";
      this.categoryLabel.Text = "Category:";
      // 
      // categoryComboBox
      // 
      this.categoryComboBox.DataSource = this.productCategoriesLink;
      this.categoryComboBox.DisplayMember = "CategoryName";
      this.categoryComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      this.categoryComboBox.Enabled = false;
      this.categoryComboBox.Location = new Point(64, 4);
      this.categoryComboBox.Name = "categoryComboBox";
      this.categoryComboBox.Size = new Size(200, 21);
      this.categoryComboBox.ValueMember = "CategoryID";
      this.categoryComboBox.SelectedValueChanged += new EventHandler(this.categoryComboBox_SelectedValueChanged);
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.categoryLabel);
      this.panel1.Controls.Add(this.categoryComboBox);
      this.panel1.Dock = DockStyle.Top;
      this.panel1.Name = "panel1";
      this.panel1.Size = new Size(341, 30);
      // 
      // ProductListControl
      // 
      this.Controls.Add(this.productsDataGridView);
      this.Controls.Add(this.panel1);
      this.Controls.SetChildIndex(this.panel1, 0);
      this.Controls.SetChildIndex(this.productsDataGridView, 0);
      this.Name = "ProductListControl";
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.productsDataGridView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.productCategoriesLink)).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
