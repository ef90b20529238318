using System;
using System.Drawing;
using System.Windows.Forms;

namespace CrmDemo {
  /// <summary>The dialog that hosts a record's edit panel with OK and Cancel.</summary>
  public class EditForm : Form {
    private Panel pnButtons;
    private Button btOK;
    private Button btCancel;
    private Control editControl;

    public EditForm() {
      InitializeComponent();
    }

    private void InitializeComponent() {
      this.pnButtons = new Panel();
      this.btOK = new Button();
      this.btCancel = new Button();
      this.pnButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // btOK
      // 
      this.btOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.btOK.Location = new Point(232, 8);
      this.btOK.Name = "btOK";
      this.btOK.Size = new Size(75, 23);
      this.btOK.TabIndex = 0;
      this.btOK.Text = "OK";
      this.btOK.Click += new EventHandler(this.btOK_Click);
      // 
      // btCancel
      // 
      this.btCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new Point(313, 8);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new Size(75, 23);
      this.btCancel.TabIndex = 1;
      this.btCancel.Text = "Cancel";
      // 
      // pnButtons
      // 
      this.pnButtons.Controls.Add(this.btOK);
      this.pnButtons.Controls.Add(this.btCancel);
      this.pnButtons.Dock = DockStyle.Bottom;
      this.pnButtons.Name = "pnButtons";
      this.pnButtons.Size = new Size(395, 40);
      // 
      // EditForm
      // 
      this.AcceptButton = this.btOK;
      this.CancelButton = this.btCancel;
      this.ClientSize = new Size(395, 276);
      this.Controls.Add(this.pnButtons);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "EditForm";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = MainForm.SampleName;
      this.pnButtons.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>Puts control on the form above the buttons and sizes the form to it.</summary>
    public void SetEditControl(Control control) {
      if (editControl != null)
        Controls.Remove(editControl);
      editControl = control;
      ClientSize = new Size(Math.Max(control.Width, 395), control.Height + pnButtons.Height);
      control.Dock = DockStyle.Fill;
      Controls.Add(control);
      control.BringToFront();
    }

    /// <summary>The values typed into the panel are written to the row before the dialog closes.</summary>
    private void btOK_Click(object sender, EventArgs e) {
      if (ValidateChildren()) {
        DialogResult = DialogResult.OK;
        Close();
      }
    }
  }
}
