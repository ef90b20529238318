using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common.Design;

namespace Devart.Common.Vs.DDEX
{
  /// <summary>
  /// Asks for the parameter values of a command before it runs: the frame edits the command's
  /// parameters, OK keeps them and Cancel drops the run.
  /// </summary>
  internal class ParametersForm : Form
  {
    public ParametersForm(ParametersFrame frame)
    {
      Text = "Parameters";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      MinimizeBox = MaximizeBox = false;
      frame.Location = new Point(8, 8);
      Button ok = new Button();
      ok.Text = "OK";
      ok.DialogResult = DialogResult.OK;
      Button cancel = new Button();
      cancel.Text = "Cancel";
      cancel.DialogResult = DialogResult.Cancel;
      ClientSize = new Size(frame.Width + 16, frame.Height + 48);
      ok.SetBounds(ClientSize.Width - 168, frame.Bottom + 12, 75, 24);
      cancel.SetBounds(ClientSize.Width - 85, frame.Bottom + 12, 75, 24);
      AcceptButton = ok;
      CancelButton = cancel;
      Controls.AddRange(new Control[] { frame, ok, cancel });
    }
  }
}
