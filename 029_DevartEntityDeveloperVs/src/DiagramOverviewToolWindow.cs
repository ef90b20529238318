/*
 * Tool window pane for the diagram overview. After the base creation step it sets its caption and
 * the icon at index 15 of bitmap resource 500. It then stores Guids.DiagramOverview as the frame's
 * view-helper property.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Devart.Shell.Vs;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("D435D75B-53D4-43e3-8935-611CC217D606")]
  public class DiagramOverviewToolWindow : Devart.Shell.Vs.VsToolWindowPane
  {
    public const string ToolWindowCaption = @"Diagram Overview";

    public override void OnToolWindowCreated()
    {
      base.OnToolWindowCreated();

      this.Caption = ToolWindowCaption;
      this.BitmapResourceID = 500;
      this.BitmapIndex = 15;

      ((IVsWindowFrame)this.Frame).SetProperty((int)__VSFPROPID.VSFPROPID_ViewHelper, Guids.DiagramOverview);
    }
  }

}
