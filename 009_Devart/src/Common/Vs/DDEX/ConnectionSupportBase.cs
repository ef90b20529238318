/*
 * Extends the Visual Studio ADO.NET connection support so that a failed silent open falls back to
 * a connect dialog. The subclass configures the dialog, and the dialog's result decides the
 * outcome.
 */
using System;
using System.Data.Common;
using System.Drawing.Design;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using System.Windows.Forms;

namespace Devart.Common.Vs.DDEX
{
  internal abstract class ConnectionSupportBase : AdoDotNetConnectionSupport
  {
    public ConnectionSupportBase(string provider)
      : base(provider)
    {
    }

    protected abstract void ConfigureConnectForm(ConnectForm form);

    public override bool Open(bool silent)
    {
      if (!silent)
        return base.Open(silent);
      try
      {
        return base.Open(silent);
      }
      catch (Exception e)
      {
        // Only silent opens reach this point, because non-silent opens return before the try.
        ConnectForm connectForm = new ConnectForm();
        ConfigureConnectForm(connectForm);

        switch (connectForm.ShowDialog())
        {
          // OK reports the connection as open and Abort as not opened. Cancel rethrows the
          // original open failure.
          case DialogResult.OK: return true;
          case DialogResult.Abort: return false;
          case DialogResult.Cancel: throw e;
          default: throw new NotSupportedException();
        }
      }
    }
  }
}
