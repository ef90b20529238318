/*
 * Handles shell requests to open a .view file without creating a window of its own. It activates
 * the diagram's open document, or selects the matching diagram in the loaded model project. A
 * single instance comes from the static constructor, and EditorFactory sets this type's GUID as
 * the editor factory id of the diagram documents it binds.
 */
namespace Devart.EntityDeveloper.Vs
{
  using System;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;

  using Microsoft.VisualStudio;
  using Microsoft.VisualStudio.OLE.Interop;
  using Microsoft.VisualStudio.Shell.Interop;
  using Devart.Shell;

  using global::EntityDeveloper;
  using global::EntityDeveloper.Project;
  using global::EntityDeveloper.NetShell;
  using IOPath = System.IO.Path;

  [Guid("77C5C0CC-3A63-4ba0-89E0-0FD16B33CD8F")]
  internal sealed class ViewEditorFactory : IVsEditorFactory
  {
    static ViewEditorFactory instance;
    internal static ViewEditorFactory Current { get { return instance; } }

    static ViewEditorFactory()
    {
      instance = new ViewEditorFactory();
    }

    private ViewEditorFactory()
    {
    }

    #region com
    /// <summary>
    /// [im:IVsEditorFactory] METHOD: Close
    /// </summary>
    public int Close()
    {
      return 0;
    }

    /// <summary>
    /// [im:IVsEditorFactory] METHOD: CreateEditorInstance
    /// </summary>
    public int CreateEditorInstance(uint grfCreateDoc, string pszMkDocument, string pszPhysicalView,
        IVsHierarchy pvHier, uint itemid, IntPtr punkDocDataExisting, out IntPtr ppunkDocView,
        out IntPtr ppunkDocData, out string pbstrEditorCaption, out Guid pguidCmdUI, out int pgrfCDW)
    {
      ppunkDocView = IntPtr.Zero;
      ppunkDocData = IntPtr.Zero;
      pbstrEditorCaption = String.Empty;
      pguidCmdUI = Guid.Empty;
      // Every path returns S_OK with no view or data and pgrfCDW = 1, so the shell gets no editor
      // from this factory.
      pgrfCDW = 1;

      EdDocument doc = ServiceManager.Documents.FindDocument(pszMkDocument) as EdDocument;
      if (doc != null)
      {
        doc.Window.Activate();
        return 0;
      }

      object o;
      // The .view item's parent node is the model file, and its canonical name is used to find the
      // model project in the workspace.
      if (pvHier.GetProperty(itemid, (int)__VSHPROPID.VSHPROPID_Parent, out o) == VSConstants.S_OK)
      {
        if (o != null)
        {
          // The parent id is reinterpreted bit for bit as uint, so -2 becomes 4294967294.
          uint projId = BitConverter.ToUInt32(BitConverter.GetBytes(Convert.ToInt32(o)), 0);
          string file;
          if (pvHier.GetProperty(projId, (int)__VSHPROPID.VSHPROPID_ExtObject, out o) == VSConstants.S_OK
            && o is EnvDTE.ProjectItem && pvHier.GetCanonicalName(projId, out file) == VSConstants.S_OK)
          {
            global::EntityDeveloper.Project.ModelProject project =
              global::EntityDeveloper.Project.WorkspaceManager.GetInstance().FindProject(file);
            if (project != null)
            {
              // If no diagram matches, nothing is selected, but the call still succeeds.
              ModelDiagram diagram = this.FindDiagram(project.Model.Settings.Diagrams, pszMkDocument);
              if (diagram != null)
              {
                project.SelectDiagram(diagram);
              }
              return VSConstants.S_OK;
            }
          }
        }
      }
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Matches each diagram's ViewFile against the moniker's file name, ignoring case; returns the
    /// first match, or null.
    /// </summary>
    private ModelDiagram FindDiagram(IList<ModelDiagram> diagrams, string pszMkDocument)
    {
      string fileName = IOPath.GetFileName(pszMkDocument);
      foreach (ModelDiagram d in diagrams)
      {
        if (string.Equals(d.ViewFile, fileName, StringComparison.OrdinalIgnoreCase))
        {
          return d;
        }
      }
      return null;
    }

    /// <summary>
    /// [im:IVsEditorFactory] METHOD: MapLogicalView
    /// </summary>
    public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
    {
      pbstrPhysicalView = String.Empty;
      return 0;
    }

    /// <summary>
    /// [im:IVsEditorFactory] METHOD: SetSite
    /// </summary>
    public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
    {
      return 0;
    }
    #endregion
  }
}
