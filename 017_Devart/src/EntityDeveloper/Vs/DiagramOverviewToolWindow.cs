/*
 * A tool window pane that, once created, sets the "Diagram Overview" caption, icon index 15 from
 * bitmap resource 500, and the frame's command UI GUID.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs {
  [Guid("D435D75B-53D4-43e3-8935-611CC217D606")]
  public class DiagramOverviewToolWindow : VsToolWindowPane {
    public const string ToolWindowCaption = "Diagram Overview";

    public override void OnToolWindowCreated() {
      base.OnToolWindowCreated();

      this.Caption = ToolWindowCaption;

      this.BitmapResourceID = 500;
      this.BitmapIndex = 15;

      // Command UI context GUID for this frame; it is distinct from the pane's class Guid
      // attribute.
      this.Frame.SetProperty((int)Microsoft.VisualStudio.Shell.Interop.__VSFPROPID.VSFPROPID_CmdUIGuid, Guids.DiagramOverview);
    }
  }
}
