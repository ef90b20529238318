/*
 * Provides the edit form for one product row: text boxes and a check box bound through the
 * inherited dataLink to the Products table fetched by name from GlobalComponentsCache. A category
 * combo box lists categories from a second link and writes the chosen CategoryID back into the
 * product row.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Data;
using Devart.Common;

namespace CrmDemo {
  public class ProductFormControl : BaseControl
  {
    public ProductFormControl()	{
      InitializeComponent();
      // Must follow InitializeComponent, since each box's single binding at index 0 exists only
      // then; with formatting off these numeric fields skip the binding's format and parse step.
      productIDTextBox.DataBindings[0].FormattingEnabled = false;
      unitScaleTextBox.DataBindings[0].FormattingEnabled = false;
      inStockTextBox.DataBindings[0].FormattingEnabled = false;
      priceTextBox.DataBindings[0].FormattingEnabled = false;
      discontinuedPriceTextBox.DataBindings[0].FormattingEnabled = false;
    }

    protected override void Dispose( bool disposing ) {
      if (disposing)
        if (components != null) 
          components.Dispose();
      base.Dispose( disposing );
    }

    private System.Windows.Forms.TextBox productIDTextBox;
    private System.Windows.Forms.Label productIDLabel;
    private System.Windows.Forms.TextBox productNameTextBox;
    private System.Windows.Forms.Label productNameLabel;
    private System.Windows.Forms.Label categoryLabel;
    private System.Windows.Forms.TextBox unitNameTextBox;
    private System.Windows.Forms.Label unitNameLabel;
    private System.Windows.Forms.TextBox unitScaleTextBox;
    private System.Windows.Forms.Label unitScaleLabel;
    private System.Windows.Forms.TextBox inStockTextBox;
    private System.Windows.Forms.Label inStockLabel;
    private System.Windows.Forms.TextBox priceTextBox;
    private System.Windows.Forms.Label priceLabel;
    private System.Windows.Forms.TextBox discontinuedPriceTextBox;
    private System.Windows.Forms.Label discontinuedPriceLabel;
    private Devart.Data.DataLink productCategoriesLink;
    /// <summary>
    /// Displays CategoryName but binds SelectedValue, taken from ValueMember CategoryID, to the
    /// product row's CategoryID.
    /// </summary>
    private System.Windows.Forms.ComboBox categoryNameComboBox;
    private System.Windows.Forms.Label discontinuedLabel;
    private System.Windows.Forms.CheckBox discontinuedCheckBox;

    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent() {
      this.productIDTextBox = new System.Windows.Forms.TextBox();
      this.productIDLabel = new System.Windows.Forms.Label();
      this.productNameTextBox = new System.Windows.Forms.TextBox();
      this.productNameLabel = new System.Windows.Forms.Label();
      this.categoryLabel = new System.Windows.Forms.Label();
      this.unitNameTextBox = new System.Windows.Forms.TextBox();
      this.unitNameLabel = new System.Windows.Forms.Label();
      this.unitScaleTextBox = new System.Windows.Forms.TextBox();
      this.unitScaleLabel = new System.Windows.Forms.Label();
      this.inStockTextBox = new System.Windows.Forms.TextBox();
      this.inStockLabel = new System.Windows.Forms.Label();
      this.priceTextBox = new System.Windows.Forms.TextBox();
      this.priceLabel = new System.Windows.Forms.Label();
      this.discontinuedPriceTextBox = new System.Windows.Forms.TextBox();
      this.discontinuedPriceLabel = new System.Windows.Forms.Label();
      this.productCategoriesLink = new Devart.Data.DataLink();
      this.categoryNameComboBox = new System.Windows.Forms.ComboBox();
      this.discontinuedLabel = new System.Windows.Forms.Label();
      this.discontinuedCheckBox = new System.Windows.Forms.CheckBox();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.productCategoriesLink)).BeginInit();
      this.SuspendLayout();
      // 
      // dataLink
      // 
      //crmDemoDataSet.Products
      this.dataLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Products");
      this.dataLink.Owner = this;
      // 
      // productIDTextBox
      // 
      this.productIDTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.productIDTextBox.DataBindings.Add(new Binding("Text", dataLink, "ProductID", true));
      this.productIDTextBox.Location = new System.Drawing.Point(116, 7);
      this.productIDTextBox.Name = "productIDTextBox";
      this.productIDTextBox.Size = new System.Drawing.Size(272, 20);
      this.productIDTextBox.TabIndex = 0;
      // 
      // productIDLabel
      // 
      this.productIDLabel.AutoSize = true;
      this.productIDLabel.Location = new System.Drawing.Point(12, 10);
      this.productIDLabel.Name = "productIDLabel";
      this.productIDLabel.Size = new System.Drawing.Size(61, 13);
      this.productIDLabel.TabIndex = 1;
      this.productIDLabel.Text = "Product ID:";
      // 
      // productNameTextBox
      // 
      this.productNameTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.productNameTextBox.DataBindings.Add(new Binding("Text", dataLink, "ProductName", true));
      this.productNameTextBox.Location = new System.Drawing.Point(116, 32);
      this.productNameTextBox.Name = "productNameTextBox";
      this.productNameTextBox.Size = new System.Drawing.Size(272, 20);
      this.productNameTextBox.TabIndex = 2;
      // 
      // productNameLabel
      // 
      this.productNameLabel.AutoSize = true;
      this.productNameLabel.Location = new System.Drawing.Point(12, 35);
      this.productNameLabel.Name = "productNameLabel";
      this.productNameLabel.Size = new System.Drawing.Size(78, 13);
      this.productNameLabel.TabIndex = 3;
      this.productNameLabel.Text = "Product Name:";
      // 
      // categoryLabel
      // 
      this.categoryLabel.AutoSize = true;
      this.categoryLabel.Location = new System.Drawing.Point(12, 60);
      this.categoryLabel.Name = "categoryLabel";
      this.categoryLabel.Size = new System.Drawing.Size(52, 13);
      this.categoryLabel.TabIndex = 5;
      this.categoryLabel.Text = "Category:";
      // 
      // unitNameTextBox
      // 
      this.unitNameTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.unitNameTextBox.DataBindings.Add(new Binding("Text", dataLink, "UnitName", true));
      this.unitNameTextBox.Location = new System.Drawing.Point(116, 82);
      this.unitNameTextBox.Name = "unitNameTextBox";
      this.unitNameTextBox.Size = new System.Drawing.Size(272, 20);
      this.unitNameTextBox.TabIndex = 6;
      // 
      // unitNameLabel
      // 
      this.unitNameLabel.AutoSize = true;
      this.unitNameLabel.Location = new System.Drawing.Point(12, 85);
      this.unitNameLabel.Name = "unitNameLabel";
      this.unitNameLabel.Size = new System.Drawing.Size(60, 13);
      this.unitNameLabel.TabIndex = 7;
      this.unitNameLabel.Text = "Unit Name:";
      // 
      // unitScaleTextBox
      // 
      this.unitScaleTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.unitScaleTextBox.DataBindings.Add(new Binding("Text", dataLink, "UnitScale", true));
      this.unitScaleTextBox.Location = new System.Drawing.Point(116, 107);
      this.unitScaleTextBox.Name = "unitScaleTextBox";
      this.unitScaleTextBox.Size = new System.Drawing.Size(272, 20);
      this.unitScaleTextBox.TabIndex = 8;
      // 
      // unitScaleLabel
      // 
      this.unitScaleLabel.AutoSize = true;
      this.unitScaleLabel.Location = new System.Drawing.Point(12, 110);
      this.unitScaleLabel.Name = "unitScaleLabel";
      this.unitScaleLabel.Size = new System.Drawing.Size(59, 13);
      this.unitScaleLabel.TabIndex = 9;
      this.unitScaleLabel.Text = "Unit Scale:";
      // 
      // inStockTextBox
      // 
      this.inStockTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.inStockTextBox.DataBindings.Add(new Binding("Text", dataLink, "InStock", true));
      this.inStockTextBox.Location = new System.Drawing.Point(116, 132);
      this.inStockTextBox.Name = "inStockTextBox";
      this.inStockTextBox.Size = new System.Drawing.Size(272, 20);
      this.inStockTextBox.TabIndex = 10;
      // 
      // inStockLabel
      // 
      this.inStockLabel.AutoSize = true;
      this.inStockLabel.Location = new System.Drawing.Point(12, 135);
      this.inStockLabel.Name = "inStockLabel";
      this.inStockLabel.Size = new System.Drawing.Size(50, 13);
      this.inStockLabel.TabIndex = 11;
      this.inStockLabel.Text = "In Stock:";
      // 
      // priceTextBox
      // 
      this.priceTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.priceTextBox.DataBindings.Add(new Binding("Text", dataLink, "Price", true));
      this.priceTextBox.Location = new System.Drawing.Point(116, 157);
      this.priceTextBox.Name = "priceTextBox";
      this.priceTextBox.Size = new System.Drawing.Size(272, 20);
      this.priceTextBox.TabIndex = 12;
      // 
      // priceLabel
      // 
      this.priceLabel.AutoSize = true;
      this.priceLabel.Location = new System.Drawing.Point(12, 160);
      this.priceLabel.Name = "priceLabel";
      this.priceLabel.Size = new System.Drawing.Size(34, 13);
      this.priceLabel.TabIndex = 13;
      this.priceLabel.Text = "Price:";
      // 
      // discontinuedPriceTextBox
      // 
      this.discontinuedPriceTextBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.discontinuedPriceTextBox.DataBindings.Add(new Binding("Text", dataLink, "DiscontinuedPrice", true));
      this.discontinuedPriceTextBox.Location = new System.Drawing.Point(116, 182);
      this.discontinuedPriceTextBox.Name = "discontinuedPriceTextBox";
      this.discontinuedPriceTextBox.Size = new System.Drawing.Size(272, 20);
      this.discontinuedPriceTextBox.TabIndex = 14;
      // 
      // discontinuedPriceLabel
      // 
      this.discontinuedPriceLabel.AutoSize = true;
      this.discontinuedPriceLabel.Location = new System.Drawing.Point(12, 185);
      this.discontinuedPriceLabel.Name = "discontinuedPriceLabel";
      this.discontinuedPriceLabel.Size = new System.Drawing.Size(99, 13);
      this.discontinuedPriceLabel.TabIndex = 15;
      this.discontinuedPriceLabel.Text = "Discontinued Price:";
      // 
      // productCategoriesLink
      // 
      this.productCategoriesLink.Name = "productCategoriesLink";
      this.productCategoriesLink.Synchronized = true;
      //crmDemoDataSet.Product_Categories
      this.productCategoriesLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Product_Categories");
      this.productCategoriesLink.Owner = this;
      // 
      // categoryNameComboBox
      // 
      this.categoryNameComboBox.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
      this.categoryNameComboBox.DataBindings.Add(new Binding("SelectedValue", dataLink, "CategoryID", true));
      this.categoryNameComboBox.DataSource = productCategoriesLink;
      this.categoryNameComboBox.DisplayMember = "CategoryName";
      this.categoryNameComboBox.FormattingEnabled = true;
      this.categoryNameComboBox.Location = new System.Drawing.Point(116, 57);
      this.categoryNameComboBox.Name = "categoryNameComboBox";
      this.categoryNameComboBox.Size = new System.Drawing.Size(272, 21);
      this.categoryNameComboBox.TabIndex = 4;
      this.categoryNameComboBox.ValueMember = "CategoryID";
      // 
      // discontinuedLabel
      // 
      this.discontinuedLabel.AutoSize = true;
      this.discontinuedLabel.Location = new System.Drawing.Point(12, 209);
      this.discontinuedLabel.Name = "discontinuedLabel";
      this.discontinuedLabel.Size = new System.Drawing.Size(72, 13);
      this.discontinuedLabel.TabIndex = 16;
      this.discontinuedLabel.Text = "Discontinued:";
      // 
      // discontinuedCheckBox
      // 
      this.discontinuedCheckBox.AutoSize = true;
      this.discontinuedCheckBox.Location = new System.Drawing.Point(116, 209);
      this.discontinuedCheckBox.DataBindings.Add(new Binding("Checked", dataLink, "Discontinued", true));
      this.discontinuedCheckBox.Name = "discontinuedCheckBox";
      this.discontinuedCheckBox.Size = new System.Drawing.Size(15, 14);
      this.discontinuedCheckBox.TabIndex = 17;
      this.discontinuedCheckBox.UseVisualStyleBackColor = true;
      // 
      // ProductFormControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.discontinuedCheckBox);
      this.Controls.Add(this.discontinuedLabel);
      this.Controls.Add(this.categoryNameComboBox);
      this.Controls.Add(this.discontinuedPriceLabel);
      this.Controls.Add(this.discontinuedPriceTextBox);
      this.Controls.Add(this.priceLabel);
      this.Controls.Add(this.priceTextBox);
      this.Controls.Add(this.inStockLabel);
      this.Controls.Add(this.inStockTextBox);
      this.Controls.Add(this.unitScaleLabel);
      this.Controls.Add(this.unitScaleTextBox);
      this.Controls.Add(this.unitNameLabel);
      this.Controls.Add(this.unitNameTextBox);
      this.Controls.Add(this.categoryLabel);
      this.Controls.Add(this.productNameLabel);
      this.Controls.Add(this.productNameTextBox);
      this.Controls.Add(this.productIDLabel);
      this.Controls.Add(this.productIDTextBox);
      this.Name = "ProductFormControl";
      this.Size = new System.Drawing.Size(395, 236);
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.productCategoriesLink)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
