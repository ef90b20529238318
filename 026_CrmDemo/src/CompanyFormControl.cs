using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data;

namespace CrmDemo {
  /// <summary>The edit panel of a company: a box for each field, its primary contact from a list.</summary>
  public class CompanyFormControl : BaseControl {
    private static readonly string[] fields = { "CompanyID", "CompanyName", "Web", "Email", "AddressTitle",
      "Address", "City", "Region", "PostalCode", "Country", "Phone", "Fax" };

    private ComboBox primaryContactComboBox;
    private DataLink personContactLink;

    public CompanyFormControl() {
      InitializeComponent();
      // The ID box shows the raw value, so a new record's empty ID raises no format error.
      ((TextBox)Controls["companyIDTextBox"]).DataBindings[0].FormattingEnabled = false;
    }

    /// <summary>Adds a label and a bound text box for each field, one under another.</summary>
    internal static int AddFieldBoxes(Control owner, DataLink link, string[] names, int top) {
      foreach (string name in names) {
        Label label = new Label();
        label.AutoSize = true;
        label.Location = new Point(12, top + 3);
        label.Name = char.ToLower(name[0]) + name.Substring(1) + "Label";
        label.Text = name + ":";
        TextBox box = new TextBox();
        box.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        box.DataBindings.Add(new Binding("Text", link, name, true));
        box.Location = new Point(116, top);
        box.Name = char.ToLower(name[0]) + name.Substring(1) + "TextBox";
        box.Size = new Size(272, 20);
        box.TabIndex = owner.Controls.Count;
        owner.Controls.Add(label);
        owner.Controls.Add(box);
        top += 24;
      }
      return top;
    }

    private void InitializeComponent() {
      this.personContactLink = new DataLink();
      this.primaryContactComboBox = new ComboBox();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.personContactLink)).BeginInit();
      this.SuspendLayout();
      // 
      // dataLink
      // 
      this.dataLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Company");
      this.dataLink.Owner = this;
      // 
      // personContactLink
      // 
      this.personContactLink.Name = "personContactLink";
      this.personContactLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Person_Contact");
      this.personContactLink.Owner = this;
      int top = AddFieldBoxes(this, dataLink, fields, 8);
      // 
      // primaryContactComboBox
      // 
      Label primaryContactLabel = new Label();
      primaryContactLabel.AutoSize = true;
      primaryContactLabel.Location = new Point(12, top + 3);
      primaryContactLabel.Text = "Primary Contact:";
      this.primaryContactComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.primaryContactComboBox.DataSource = this.personContactLink;
      this.primaryContactComboBox.DisplayMember = "LastName";
      this.primaryContactComboBox.ValueMember = "ContactID";
      this.primaryContactComboBox.DataBindings.Add(new Binding("SelectedValue", dataLink, "PrimaryContact", true));
      this.primaryContactComboBox.Location = new Point(116, top);
      this.primaryContactComboBox.Name = "primaryContactComboBox";
      this.primaryContactComboBox.Size = new Size(272, 21);
      this.primaryContactComboBox.TabIndex = this.Controls.Count;
      this.Controls.Add(primaryContactLabel);
      this.Controls.Add(this.primaryContactComboBox);
      // 
      // CompanyFormControl
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.Name = "CompanyFormControl";
      this.Size = new Size(395, top + 32);
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.personContactLink)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
