using System.Windows.Forms;

namespace CrmDemo {
  /// <summary>The list of companies; a company is edited in CompanyFormControl.</summary>
  public class CompanyListControl : BaseListControl {
    private DataGridView companyDataGridView;

    public CompanyListControl() {
      InitializeComponent();
      ListView = companyDataGridView;
    }

    protected override Control CreateEditControl() {
      return new CompanyFormControl();
    }

    internal override void ControlsEnabled(bool state) {
      btCreate.Enabled = state;
      btEdit.Enabled = state;
      btDelete.Enabled = state;
      base.ControlsEnabled(state);
    }

    private void InitializeComponent() {
      this.companyDataGridView = new DataGridView();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.companyDataGridView)).BeginInit();
      this.SuspendLayout();
      // 
      // dataLink
      // 
      this.dataLink.DataSource = Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Company");
      this.dataLink.Owner = this;
      // 
      // companyDataGridView
      // 
      this.companyDataGridView.AllowUserToAddRows = false;
      this.companyDataGridView.BorderStyle = BorderStyle.None;
      this.companyDataGridView.DataSource = this.dataLink;
      this.companyDataGridView.Dock = DockStyle.Fill;
      this.companyDataGridView.Name = "companyDataGridView";
      this.companyDataGridView.ReadOnly = true;
      this.companyDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.companyDataGridView.TabIndex = 1;
      // 
      // CompanyListControl
      // 
      this.Controls.Add(this.companyDataGridView);
      this.Controls.SetChildIndex(this.companyDataGridView, 0);
      this.Name = "CompanyListControl";
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.companyDataGridView)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
