/*
 * A "Model Explorer" tool window pane. Its constructor attaches a toolbar only when themes are
 * enabled. On creation it sets the caption, icon index 1 of bitmap resource 500, and the frame's
 * command UI GUID.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;
using EntityDeveloper;
using System.ComponentModel.Design;

namespace Devart.EntityDeveloper.Vs {
  [Guid("1AE700D5-5141-45fa-9782-A37E7A653D06")]
  public class ModelExplorerToolWindow : VsToolWindowPane {
    public const string ToolWindowCaption = "Model Explorer";

    public ModelExplorerToolWindow() {
      if(EntityDeveloperPackage.UseThemes) {
        // Without themes, ToolBar stays unset and no toolbar is shown.
        ToolBar = new CommandID(Guids.guidEd_VsCmdSet, 0x0550);
      }
    }
    
    public override void OnToolWindowCreated() {
      base.OnToolWindowCreated();

      this.Caption = ToolWindowCaption;

      this.BitmapResourceID = 500;
      this.BitmapIndex = 1;

      // Ties the frame's command UI context to Guids.ModelExplorer.
      this.Frame.SetProperty((int)Microsoft.VisualStudio.Shell.Interop.__VSFPROPID.VSFPROPID_CmdUIGuid, Guids.ModelExplorer);
    }
  }
}
