/*
 * Visual Studio tool window pane that hosts a DataSetManagerControl. Initialize stores the DTE in
 * the control's static Ide if it is not yet set. It then builds the control inside a system-aware
 * DPI scope when one is available, before calling the base Initialize. Window returns the control,
 * which is null until Initialize has run.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Microsoft.VisualStudio.Shell;

using EnvDTE; 

using System.ComponentModel.Design;
using Microsoft.VisualStudio.Utilities;

namespace Devart.Common.Vs {

  [Guid("74628d84-f8f6-41ba-aef2-7aeea57b3267")]
  public class DataSetManagerToolWindow : ToolWindowPane {
    private DataSetManagerControl ctr;
    public DataSetManagerToolWindow()
      : base(null) {
      this.Caption = "DataSet Manager";
      this.BitmapResourceID = 301;
      this.BitmapIndex = 0;
    }

    protected override void Initialize() {
      // Ide is static, so the first pane to initialize supplies the DTE for all later ones.
      if (DataSetManagerControl.Ide == null) {
        DataSetManagerControl.Ide = (DTE)this.GetService(typeof(EnvDTE.DTE));
      }
      IDisposable dpiScope = null;
      // GetUpdateScope may return null, and then the control is built without a DPI scope; the
      // finally block ends the scope even if construction throws.
      IDpiScopeProvider dpiAware = DesignHelpers.GetUpdateScope();
      if (dpiAware != null) {
        dpiScope = dpiAware.EnterDpiScope();
      }
      try {
        IUIService uiService = (IUIService)this.GetService(typeof(IUIService));
        this.ctr = new DataSetManagerControl((IDesignerEventService)this.GetService(typeof(IDesignerEventService)), uiService);
      }
      finally {
        if (dpiScope != null)
          dpiScope.Dispose();
      }
      base.Initialize();
    }

    public override IWin32Window Window {
      get {
        return ctr;
      }
    }

  }

  internal interface IDpiScopeProvider {
    IDisposable EnterDpiScope();
  }

  internal class DpiAwareScopeProvider : IDpiScopeProvider {

    public IDisposable EnterDpiScope() {
      return Microsoft.VisualStudio.Utilities.DpiAwareness.EnterDpiScope(Microsoft.VisualStudio.Utilities.DpiAwarenessContext.SystemAware);
    }

  }

}
