using System.Windows.Forms;

namespace CrmDemo {
  /// <summary>The list of contacts; a contact is edited in ContactFormControl.</summary>
  public class ContactListControl : BaseListControl {
    private DataGridView contactDataGridView;

    public ContactListControl() {
      InitializeComponent();
      ListView = contactDataGridView;
    }

    protected override Control CreateEditControl() {
      return new ContactFormControl();
    }

    internal override void ControlsEnabled(bool state) {
      btCreate.Enabled = state;
      btEdit.Enabled = state;
      btDelete.Enabled = state;
      base.ControlsEnabled(state);
    }

    private void InitializeComponent() {
      this.contactDataGridView = new DataGridView();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.contactDataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // dataLink
      // 
      this.dataLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Person_Contact");
      this.dataLink.Owner = this;
      // 
      // contactDataGridView
      // 
      this.contactDataGridView.AllowUserToAddRows = false;
      this.contactDataGridView.BorderStyle = BorderStyle.None;
      this.contactDataGridView.DataSource = this.dataLink;
      this.contactDataGridView.Dock = DockStyle.Fill;
      this.contactDataGridView.Name = "contactDataGridView";
      this.contactDataGridView.ReadOnly = true;
      this.contactDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.contactDataGridView.TabIndex = 1;
      // 
      // ContactListControl
      // 
      this.Controls.Add(this.contactDataGridView);
      this.Controls.SetChildIndex(this.contactDataGridView, 0);
      this.Name = "ContactListControl";
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.contactDataGridView)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
