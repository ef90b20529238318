using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Data;

namespace Devart.Common.Vs.DDEX
{
  /// <summary>
  /// Asks for the connection settings again when a silent open fails. OK stores the edited
  /// properties as the connection string and opens the connection; the form stays while the open
  /// fails.
  /// </summary>
  internal class ConnectForm : Form
  {
    private DataConnectionSupport connectionSupport;
    private DataConnectionProperties connectionProperties;

    public ConnectForm()
    {
      Text = "Connect";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      MinimizeBox = MaximizeBox = false;
    }

    public void Initialize(DataConnectionSupport connectionSupport, DataConnectionUIControl control, DataConnectionProperties connectionProperties)
    {
      this.connectionSupport = connectionSupport;
      this.connectionProperties = connectionProperties;
      control.Initialize(connectionProperties);
      control.LoadProperties();
      control.Location = new Point(8, 8);
      Button ok = new Button();
      ok.Text = "OK";
      ok.Click += new EventHandler(OkClick);
      Button cancel = new Button();
      cancel.Text = "Cancel";
      cancel.DialogResult = DialogResult.Cancel;
      ClientSize = new Size(control.Width + 16, control.Height + 48);
      ok.SetBounds(ClientSize.Width - 168, control.Bottom + 12, 75, 24);
      cancel.SetBounds(ClientSize.Width - 85, control.Bottom + 12, 75, 24);
      AcceptButton = ok;
      CancelButton = cancel;
      Controls.AddRange(new Control[] { control, ok, cancel });
    }

    private void OkClick(object sender, EventArgs e)
    {
      try
      {
        connectionSupport.ConnectionString = connectionProperties.ToFullString();
        connectionSupport.Open(false);
        DialogResult = DialogResult.OK;
      }
      catch (Exception ex)
      {
        MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
  }
}
