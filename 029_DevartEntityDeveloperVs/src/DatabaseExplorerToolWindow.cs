/*
 * Hosts the Database Explorer as a Visual Studio tool window pane. The constructor attaches
 * toolbar command 1361 from the guidEd_VsCmdSet command set, but only when
 * EntityDeveloperPackage.UseThemes is set. After the base creation step, OnToolWindowCreated sets
 * the caption and the icon. It then stores Guids.DatabaseExplorer as the frame's view-helper
 * property.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Devart.Shell.Vs;

namespace Devart.EntityDeveloper.Vs
{
	[Guid("4E5CF7E6-7F4B-49e2-8289-1A93380F6B36")]
	public class DatabaseExplorerToolWindow : Devart.Shell.Vs.VsToolWindowPane
	{
    public const string ToolWindowCaption = @"Database Explorer - Entity Developer";

    public DatabaseExplorerToolWindow()
    {
      if (EntityDeveloperPackage.UseThemes)
        ToolBar = new CommandID(Guids.guidEd_VsCmdSet, 1361);
    }

    public override void OnToolWindowCreated()
    {
      base.OnToolWindowCreated();

      Caption = DatabaseExplorerToolWindow.ToolWindowCaption;
      // The icon is chosen by resource 500 plus an index; the other panes reuse resource 500 with
      // a different index.
      BitmapResourceID = 500;
      BitmapIndex = 0;

      ((IVsWindowFrame)Frame).SetProperty((int)__VSFPROPID.VSFPROPID_ViewHelper, Guids.DatabaseExplorer);
		}
	}
}
