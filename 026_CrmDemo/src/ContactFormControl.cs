using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data;

namespace CrmDemo {
  /// <summary>The edit panel of a contact: a box for each field, the company from a list.</summary>
  public class ContactFormControl : BaseControl {
    private static readonly string[] fields = { "ContactID", "Title", "FirstName", "MiddleName", "LastName",
      "HomePhone", "MobilePhone", "AddressTitle", "Address", "City", "Region", "PostalCode", "Country", "Phone", "Fax" };

    private ComboBox companyNameComboBox;
    private DataLink companyLink;

    public ContactFormControl() {
      InitializeComponent();
      ((TextBox)Controls["contactIDTextBox"]).DataBindings[0].FormattingEnabled = false;
    }

    private void InitializeComponent() {
      this.companyLink = new DataLink();
      this.companyNameComboBox = new ComboBox();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.companyLink)).BeginInit();
      this.SuspendLayout();
      // 
      // dataLink
      // 
      this.dataLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Person_Contact");
      this.dataLink.Owner = this;
      // 
      // companyLink
      // 
      this.companyLink.Name = "companyLink";
      this.companyLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Company");
      this.companyLink.Owner = this;
      int top = CompanyFormControl.AddFieldBoxes(this, dataLink, fields, 8);
      // 
      // companyNameComboBox
      // 
      Label companyLabel = new Label();
      companyLabel.AutoSize = true;
      companyLabel.Location = new Point(12, top + 3);
      companyLabel.Text = "Company:";
      this.companyNameComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.companyNameComboBox.DataSource = this.companyLink;
      this.companyNameComboBox.DisplayMember = "CompanyName";
      this.companyNameComboBox.ValueMember = "CompanyID";
      this.companyNameComboBox.DataBindings.Add(new Binding("SelectedValue", dataLink, "CompanyID", true));
      this.companyNameComboBox.Location = new Point(116, top);
      this.companyNameComboBox.Name = "companyNameComboBox";
      this.companyNameComboBox.Size = new Size(272, 21);
      this.companyNameComboBox.TabIndex = this.Controls.Count;
      this.Controls.Add(companyLabel);
      this.Controls.Add(this.companyNameComboBox);
      // 
      // ContactFormControl
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.Name = "ContactFormControl";
      this.Size = new Size(395, top + 32);
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.companyLink)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
