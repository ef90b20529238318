using System;
using System.ComponentModel.Design;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("EE938E4B-A05F-41CE-AA85-35B9636AD8C5")]
  public class FindResultsToolWindow : Devart.Shell.Vs.VsToolWindowPane
  {
    /// <summary>
    /// The toolbar is attached only when themes are on; command 1362 belongs to this window.
    /// </summary>
    public FindResultsToolWindow()
    {
      if (EntityDeveloperPackage.UseThemes)
        ToolBar = new CommandID(Guids.guidEd_VsCmdSet, 1362);
    }

    public override void OnToolWindowCreated()
    {
      base.OnToolWindowCreated();

      this.Caption = "Model Find Results";
      // Index 18 in the shared strip 500 gives this window's icon.
      this.BitmapResourceID = 500;
      this.BitmapIndex = 18;
    }
  }

}
