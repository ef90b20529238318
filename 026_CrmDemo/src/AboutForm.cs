using System;
using System.Drawing;
using System.Windows.Forms;

namespace Samples {
  /// <summary>The About box of the sample: its name, version and the provider it runs on.</summary>
  public class AboutForm : Form {
    private Label lbName;
    private Label lbVersion;
    private Button btOK;

    public AboutForm() {
      this.lbName = new Label();
      this.lbVersion = new Label();
      this.btOK = new Button();
      this.SuspendLayout();
      this.lbName.AutoSize = true;
      this.lbName.Font = new Font(this.Font, FontStyle.Bold);
      this.lbName.Location = new Point(12, 12);
      this.lbName.Text = CrmDemo.MainForm.SampleName;
      this.lbVersion.AutoSize = true;
      this.lbVersion.Location = new Point(12, 36);
      this.lbVersion.Text = "Version " + typeof(AboutForm).Assembly.GetName().Version + ", provider " +
        typeof(Devart.Data.Oracle.OracleConnection).Assembly.GetName().Version;
      this.btOK.DialogResult = DialogResult.OK;
      this.btOK.Location = new Point(217, 68);
      this.btOK.Size = new Size(75, 23);
      this.btOK.Text = "OK";
      this.AcceptButton = this.btOK;
      this.CancelButton = this.btOK;
      this.ClientSize = new Size(304, 103);
      this.Controls.AddRange(new Control[] { this.lbName, this.lbVersion, this.btOK });
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "About";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
