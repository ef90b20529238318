/*
 * A Visual Studio tool window pane with the "Database Explorer - Entity Developer" caption. When
 * themes are on, its constructor assigns a toolbar from the package command set. Once created, it
 * sets its caption and icon and registers its command UI GUID.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Shell.Vs;
using EntityDeveloper;
using System.ComponentModel.Design;

namespace Devart.EntityDeveloper.Vs {
  [Guid("4E5CF7E6-7F4B-49e2-8289-1A93380F6B36")]
  public class DatabaseExplorerToolWindow : VsToolWindowPane {
    public const string ToolWindowCaption = "Database Explorer - Entity Developer";

    public DatabaseExplorerToolWindow() {
      if(EntityDeveloperPackage.UseThemes) {
        // The toolbar is set in the constructor, before the window is created. Without themes the
        // pane has no toolbar.
        ToolBar = new CommandID(Guids.guidEd_VsCmdSet, 0x0551);
      }
    }

    public override void OnToolWindowCreated() {
      base.OnToolWindowCreated();

      this.Caption = ToolWindowCaption;

      this.BitmapResourceID = 500;
      this.BitmapIndex = 0;

      // Binds the frame's command UI context to Guids.DatabaseExplorer.
      this.Frame.SetProperty((int)Microsoft.VisualStudio.Shell.Interop.__VSFPROPID.VSFPROPID_CmdUIGuid, Guids.DatabaseExplorer);
    }
  }
}
