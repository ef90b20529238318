/*
 * Hosts a DataSetEditorControl as the one allowed Visual Studio tool window pane. The constructor
 * stores the instance in a static field that Instance returns, and Initialize builds the control.
 * Window and ControlEditor both return null until Initialize has run.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Common.Vs {
  [Guid("006E46F0-039C-4d7e-BA78-554D2B2F73D0")]
  public class DataSetEditorToolWindow : Microsoft.VisualStudio.Shell.ToolWindowPane {
    private static DataSetEditorToolWindow instance;

    internal DataSetEditorControl editorControl;

    public const string Title = "DataSet Editor";

    public DataSetEditorToolWindow()
      : base(null) {
      // A second construction throws. The static field is never cleared, so only one pane can
      // exist per process.
      if(instance != null)
        throw new InvalidOperationException("ToolWindow already created.");
      instance = this;
      Caption = DataSetEditorToolWindow.Title;
      BitmapResourceID = 302;
      BitmapIndex = 0;
    }

    protected override void Initialize() {
      IDisposable progress = null;
			// The control is built inside a DPI scope when a provider exists, and the finally
			// disposes that scope even if construction throws.
			IDpiScopeProvider core = DesignHelpers.GetUpdateScope();
			if (core != null) {
				progress = core.EnterDpiScope();
			}

      try {
        editorControl = new DataSetEditorControl();
      }
      finally {
        if (progress != null) {
          progress.Dispose();
        }
      }

      base.Initialize();
    }

    public override IWin32Window Window {
      get {
        return editorControl;
      }
    }

    internal DataSetEditorControl ControlEditor {
      get {
        return editorControl;
      }
    }

    public static DataSetEditorToolWindow Instance {
      get {
        return instance;
      }
    }

    protected override bool PreProcessMessage(ref Message message) {
      // A message the base does not handle may match this check, and a match hides the pane
      // through SetToolWindowVisible, which only hides floating frames.
      if(base.PreProcessMessage(ref message))
        return true;
      if (message.Msg == 0x100)
        if (((int)message.WParam) == 27)
					DesignHelpers.SetToolWindowVisible(this.GetType().GUID, false);
      return false;
    }
  }
}
