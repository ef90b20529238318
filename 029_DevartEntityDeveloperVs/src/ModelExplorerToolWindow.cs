using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using System.ComponentModel.Design;
using Devart.Shell.Vs;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("1AE700D5-5141-45fa-9782-A37E7A653D06")]
  public class ModelExplorerToolWindow : Devart.Shell.Vs.VsToolWindowPane
  {
    public const string ToolWindowCaption = @"Model Explorer";

    /// <summary>
    /// The toolbar is attached only when themes are on; command 1360 belongs to this window.
    /// </summary>
    public ModelExplorerToolWindow()
    {
      if (EntityDeveloperPackage.UseThemes)
        ToolBar = new CommandID(Guids.guidEd_VsCmdSet, 1360);
    }

    public override void OnToolWindowCreated()
    {
      base.OnToolWindowCreated();

      Caption = ModelExplorerToolWindow.ToolWindowCaption;
      BitmapResourceID = 500;
      // Index 1 in the shared strip 500 gives this window's icon.
      BitmapIndex = 1;

      ((IVsWindowFrame)Frame).SetProperty((int)__VSFPROPID.VSFPROPID_ViewHelper, Guids.ModelExplorer);
    }
  }

}
