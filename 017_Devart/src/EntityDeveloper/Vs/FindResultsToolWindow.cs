/*
 * A "Model Find Results" tool window pane. It gets a command-set toolbar only when themes are on.
 * It sets no command UI GUID, unlike its sibling panes.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs {
  [Guid("EE938E4B-A05F-41CE-AA85-35B9636AD8C5")]
  public class FindResultsToolWindow : VsToolWindowPane {
    public FindResultsToolWindow() {
      if(EntityDeveloperPackage.UseThemes) {
        // The toolbar must be assigned in the constructor, before the window exists.
        ToolBar = new CommandID(Guids.guidEd_VsCmdSet, 0x552);
      }
    }

    public override void OnToolWindowCreated() {
      base.OnToolWindowCreated();

      this.Caption = "Model Find Results";
      this.BitmapResourceID = 500;
      this.BitmapIndex = 18;
    }
  }
}
