/*
 * Serves as the Visual Studio editor factory for model files and their .view diagram files, and
 * lets the model workspace create, open and remove diagram documents. CreateEditorInstance sends a
 * .view request on to its parent model file. It then either selects the diagram in a model project
 * that is already loaded, or builds a document and window and returns the editor through COM. The
 * hierarchy a model was opened from stays in hierarchyMap until CreateVsEditorFactories takes it
 * to register the project. CreateVsEditorFactories runs from CreateDocument and OpenDocument and
 * binds each diagram window to its .view item, adding that file to the project when it is missing.
 */
namespace Devart.EntityDeveloper.Vs
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Runtime.InteropServices;
  using System.Text;

  using EnvDTE;
  using Microsoft.VisualStudio;
  using Microsoft.VisualStudio.OLE.Interop;
  using Microsoft.VisualStudio.Shell;
  using Microsoft.VisualStudio.Shell.Interop;

  using global::EntityDeveloper;
  using global::EntityDeveloper.Project;
  using global::EntityDeveloper.NetShell;
  using Devart.Common.Vs;
  using Devart.Shell;
  using Devart.Shell.Utils;
  using Devart.Shell.Vs;
  using SysTask = System.Threading.Tasks.Task;

  [Guid("D1C89D2C-11E3-450e-89A0-52F033B04DAC")]
  internal sealed class EditorFactory : VsBaseEditorFactory, IVsEditorFactory, IEDEditorFactory
  {
    /// <summary>
    /// Single shared instance built by the static constructor; the constructor is private, so
    /// Current is the only way to reach it.
    /// </summary>
    static EditorFactory instance;
    internal static EditorFactory Current { get { return instance; } }

    /// <summary>
    /// Holds the hierarchy each model file was opened from, keyed by full path. An entry lives from
    /// CreateEditorInstance until CreateVsEditorFactories consumes it for a project whose
    /// SolutionPath equals the key, or until the model project lookup after document creation
    /// fails.
    /// </summary>
    Dictionary<string, IVsHierarchy> hierarchyMap;

    static EditorFactory()
    {
      instance = new EditorFactory();
    }

    private EditorFactory() : base()
    {
      this.hierarchyMap = new Dictionary<string, IVsHierarchy>();
    }

    #region com
    /// <summary>
    /// [im:IVsEditorFactory] METHOD: CreateEditorInstance
    /// </summary>
    int IVsEditorFactory.CreateEditorInstance(uint dwCreateFlags, string lpszMkDocument, string lpszPhysicalView, IVsHierarchy pvHier, uint itemid, IntPtr punkDocDataExisting, out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string pbstrEditorCaption, out Guid pguidCmdUI, out int pgrfCDW)
    {
      ppunkDocView = IntPtr.Zero;
      ppunkDocData = IntPtr.Zero;
      pbstrEditorCaption = String.Empty;
      pguidCmdUI = Guid.Empty;
      pgrfCDW = 0; // create

      string viewFile = string.Empty;

      // Null when there is no hierarchy; projectDesiredView then stays null and the project
      // language and framework steps below are skipped.
      ProjectItem PrjItemDesiredView = this.GetProjectItem(pvHier, itemid);
      EnvDTE.Project projectDesiredView = null;
      if (PrjItemDesiredView != null)
      {
        projectDesiredView = PrjItemDesiredView.ContainingProject;
      }

      // GetDpiAwarenessService may return null; then no scope is entered and the using block has
      // nothing to dispose.
      using (var dpiScope = global::EntityDeveloper.Services.GetDpiAwarenessService()?.EnterDpiScope())
      {
        // A .view item is nested under its model item, so the parent of its collection is the
        // model. The request is redirected to the model's full path and the view file name is
        // kept. Existing document data is cleared so the compatibility check below does not reject
        // the redirected call.
        if ((PrjItemDesiredView != null) && (Path.GetExtension(lpszMkDocument) == ".view"))
        {
          ProjectItem viewProjectItem = PrjItemDesiredView.Collection.Parent as ProjectItem;
          if (viewProjectItem != null)
          {
            // here we open a ".view" file
            try
            {
              viewFile = Path.GetFileName(lpszMkDocument);
              lpszMkDocument = (string)viewProjectItem.Properties.Item("FullPath").Value;
              punkDocDataExisting = IntPtr.Zero;
            }
            catch (ArgumentException)
            {
              return unchecked((int)0x80004005); // E_FAIL
            }
          }
        }

        // Reuse of document data the shell already holds is refused, except in the .view case
        // cleared above.
        if (punkDocDataExisting != IntPtr.Zero)
          return unchecked((int)0x80041FEA); // VS_E_INCOMPATIBLEDOCDATA

        // A request that neither opens a file nor opens as new is refused with the same code.
        if ((dwCreateFlags & (0
          | (uint)__VSCREATEEDITORFLAGS.CEF_OPENFILE
          | (uint)__VSCREATEEDITORFLAGS.CEF_OPENASNEW)
          ) == 0)
        {
          return unchecked((int)0x80041FEA); // VS_E_INCOMPATIBLEDOCDATA
        }

        // Starts from the id the base class picks for the path; a non-empty id that the hierarchy
        // reports for this item replaces it.
        Guid factoryGuid = GetEditorFactoryId(lpszMkDocument);

        // Determine the Logical View
        Guid LOGVIEWID = Guid.Empty;
        if (pvHier != null)
          if ((pvHier.GetGuidProperty(itemid, -4010,
            out LOGVIEWID) >= 0) && (LOGVIEWID != Guid.Empty))
          {
            // Use the default editor as reported by the project system
            factoryGuid = LOGVIEWID;
          }

        IDocument doc;
        bool createPhysical = false;

        // The node this document should be associated with:
        var openingNode = VsProjUtil.HierItemId2Node(pvHier, itemid);

        var isModelOpening = this.IsModelExtension(lpszMkDocument);
        {
          // When the model is already loaded in the workspace, no new window is made. The
          // requested view file is selected, or added if SelectFile returns false, and pgrfCDW = 1
          // with S_OK ends the call.
          if (isModelOpening)
          {
            global::EntityDeveloper.Project.ModelProject modelProject =
              global::EntityDeveloper.Project.WorkspaceManager.GetInstance().FindProject(lpszMkDocument);
            if (modelProject != null)
            {
              if (!modelProject.SelectFile(viewFile))
              {
                modelProject.AddOneViewFile(viewFile);
              }
              pgrfCDW = 1;
              return VSConstants.S_OK;
            }
          }
        }

        bool modelProjectProcessed = false;
        bool showDesignerOnOpen = false;
        ProjectLanguageInfo itemLanguage = null;
        // Flags and language come from the containing project only when its automation object is
        // present; otherwise they stay false and null, and StartupInfo receives false.
        if ((projectDesiredView != null) && (projectDesiredView.Object != null))
        {
          modelProjectProcessed = projectDesiredView.IsCSharpOrVBProject();
          showDesignerOnOpen = projectDesiredView.ShowDesignerOnOpen();
          itemLanguage = projectDesiredView.GetLanguageProvider().GetLanguageInfo(PrjItemDesiredView);
        }
        StartupInfo.SetStartupInfo(modelProjectProcessed);

        // Stored before the document is created; it is removed again below if no model project is
        // found afterwards.
        if (isModelOpening)
        {
          // remember hierarchy here
          hierarchyMap[lpszMkDocument] = pvHier;
        }

        // For a redirected .view request, the view file name is passed in place of the physical
        // view.
        doc = ServiceManager.Documents.CreateDocument(
          lpszMkDocument,
          !string.IsNullOrEmpty(viewFile) ? viewFile : lpszPhysicalView,
          factoryGuid,
          createPhysical,
          Encoding.Default,          
          openingNode == null ? null : openingNode.ParentHierarchy, openingNode);

        // The first workspace lookup found no project, or the call would have returned above. If
        // one exists now, it gets its target framework and language and is registered.
        if (isModelOpening)
        {
          var modelProject = global::EntityDeveloper.Project.WorkspaceManager.GetInstance().FindProject(lpszMkDocument);
          if (modelProject != null)
          {
            if (projectDesiredView != null)
              modelProject.Model.Settings.TargetFramework = projectDesiredView.GetTargetFramework();

            // Visual Basic maps to VB, C# to CSharp, and any other language to Standard; without
            // language info the project language is left as it is.
            if (itemLanguage != null)
            {
              if (itemLanguage.GetLanguage() == ClrLanguage.Vb)
              {
                modelProject.SetProjectLanguage(ModelLanguage.VB);
              }
              else if (itemLanguage.GetLanguage() == ClrLanguage.CSharp)
              {
                modelProject.SetProjectLanguage(ModelLanguage.CSharp);
              }
              else
              {
                modelProject.SetProjectLanguage(ModelLanguage.Standard);
              }
            }
            VsModelProjectManager.Current.AddModelProject(modelProject, PrjItemDesiredView, modelProjectProcessed);
          }
          else
          {
            // forget hierarchy on error
            hierarchyMap.Remove(lpszMkDocument);
          }
        }

        // A null document ends the call with S_OK and pgrfCDW = 1, the same outcome as an already
        // loaded model, so no view or data is returned.
        if (doc == null)
        {
          pgrfCDW = 1;
          return 0;
        }

        // Only non-model documents pass through this check; any exception it throws ends the call
        // the same way as a null document.
        if (!isModelOpening)
        {
          try
          {
            global::EntityDeveloper.EdProductInfo.Instance.ValidateLaysense(10, doc);
          }
          catch
          {
            pgrfCDW = 1;
            return 0;
          }
        }

        // Applies when the project passed IsCSharpOrVBProject and ShowDesignerOnOpen returned
        // false.
        if (modelProjectProcessed && (!showDesignerOnOpen) && doc is Devart.Shell.Utils.Document)
        {
          ((Devart.Shell.Utils.Document)doc).SetModified(true);
        }

        // A document of neither kind keeps Guid.Empty as its command UI.
        if (doc is EdDocumentUI)
        {
          pguidCmdUI = Guids.EdDocumentUI;
        }
        else if (doc is IModelContainer)
        {
          // if the document is not ORM model, then assign other UI Guid
          pguidCmdUI = Guids.OtherDocUI;
        }

        if (createPhysical && doc is Devart.Shell.IPersistFileFormat)
        {
          (doc as Devart.Shell.IPersistFileFormat).Save((doc as Devart.Shell.IPersistFileFormat).FileName, 0, false);
        }

        // A window that has no editor counts as failure.
        var viewWindow = ((IVsWindowService)ServiceManager.Windows).CreateDocumentWindow(doc, pvHier, itemid, true) as Devart.Shell.Vs.IVsDocumentWindow;
        if (viewWindow == null || viewWindow.Editor == null)
        {
          doc = null;
          return unchecked((int)0x80004005); // E_FAIL
        }

        // The editor object is returned as both view and document data; each GetIUnknownForObject
        // call adds a COM reference, and the caller takes ownership of it.
        IntPtr iUnkInstance = Marshal.GetIUnknownForObject(viewWindow.Editor);
        ppunkDocView = iUnkInstance;
        ppunkDocData = Marshal.GetIUnknownForObject(viewWindow.Editor);
        return 0; // S_OK
      } // using DpiScope
    }

    /// <summary>
    /// Resolves the automation project item for a hierarchy node. When the node has no ProjectItem
    /// extensibility object, it falls back to the first item selected in the IDE; with no hierarchy
    /// it returns null.
    /// </summary>
    private ProjectItem GetProjectItem(IVsHierarchy hierarchy, uint id)
    {
      if (hierarchy == null)
      {
        return null;
      }

      object itemObject;
      hierarchy.GetProperty(id, (int)__VSHPROPID.VSHPROPID_ExtObject, out itemObject);
      ProjectItem projectItem = itemObject as ProjectItem;
      if (projectItem == null)
      {
        Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp;
        hierarchy.GetSite(out sp);

        ServiceProvider serviceProvider = new ServiceProvider(sp);
        DTE dte = serviceProvider.GetService(typeof(DTE)) as DTE;
        if (dte != null && dte.SelectedItems.Count > 0)
        {
          // SelectedItems is one-based, so Item(1) is the first selection.
          SelectedItem selectedItem = dte.SelectedItems.Item(1);
          if (selectedItem != null)
          {
            projectItem = selectedItem.ProjectItem;
          }
        }
      }
      return projectItem;
    }

    /// <summary>
    /// True for any of the eight model extensions below, compared case-insensitively; a path with
    /// no extension gives false.
    /// </summary>
    private bool IsModelExtension(string path)
    {
      var extension = Path.GetExtension(path);
      return string.Equals(extension, ".lqml", StringComparison.CurrentCultureIgnoreCase) ||
             string.Equals(extension, ".dbml", StringComparison.CurrentCultureIgnoreCase) ||
             string.Equals(extension, ".edml", StringComparison.CurrentCultureIgnoreCase) ||
             string.Equals(extension, ".efml", StringComparison.CurrentCultureIgnoreCase) ||
             string.Equals(extension, ".edmx", StringComparison.CurrentCultureIgnoreCase) ||
             string.Equals(extension, ".daml", StringComparison.CurrentCultureIgnoreCase) ||
             string.Equals(extension, ".rlinq", StringComparison.CurrentCultureIgnoreCase) ||
             string.Equals(extension, ".hbml", StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// [im:IVsEditorFactory] METHOD: Close
    /// </summary>
    int IVsEditorFactory.Close()
    {
      return 0;
    }
    #endregion

    /// <summary>
    /// Builds a new diagram document with the given classes, then binds it to its .view item and
    /// window, with both steps inside the DPI scope.
    /// </summary>
    public IDocument CreateDocument(global::EntityDeveloper.Project.ModelProject project,
      ModelDiagram modelDiagram, List<Class> classesToAdd)
    {
      using (var dpiScope = global::EntityDeveloper.Services.GetDpiAwarenessService()?.EnterDpiScope())
      {
        EdDocument doc = new EdDocument(modelDiagram, project.SolutionPath, false);

        doc.Initialize(project.Model, classesToAdd);
        this.CreateVsEditorFactories(doc, project);

        return doc;
      }
    }

    public IDocument OpenDocument(global::EntityDeveloper.Project.ModelProject project, ModelDiagram modelDiagram)
    {
      // If the diagram's .view file is already open, its window is activated and no new document
      // is made.
      EdDocument doc = this.FindDocument(project, modelDiagram);
      if (doc != null)
      {
        doc.Window.Activate();
        return doc;
      }

      using (var dpiScope = global::EntityDeveloper.Services.GetDpiAwarenessService()?.EnterDpiScope())
      {
        doc = new EdDocument(modelDiagram, project.SolutionPath, false);

        doc.Initialize(project.Model);
        // The new document starts modified when the project file has changed.
        doc.SetModified(project.FileChanged);

        this.CreateVsEditorFactories(doc, project);
      }

      return doc;
    }

    /// <summary>
    /// Creates a Visual Studio document window for the diagram's .view file.
    /// </summary>
    /// <param name="doc">A document to add.</param>
    /// <param name="project">A project.</param>
    private void CreateVsEditorFactories(IDocument doc, global::EntityDeveloper.Project.ModelProject project)
    {
      // A hierarchy left by CreateEditorInstance for this model path is used once and removed, and
      // the project is registered with it; otherwise the manager's hierarchy is used.
      IVsHierarchy hierarchy;
      if (this.hierarchyMap.TryGetValue(project.SolutionPath, out hierarchy))
      {
        this.hierarchyMap.Remove(project.SolutionPath);
        VsModelProjectManager.Current.AddModelProject(project, hierarchy);
      }
      else
      {
        hierarchy = VsModelProjectManager.Current.GetHierarchy(project);
      }

      EdDocument edDoc = (EdDocument)doc;
      // The .view file sits beside the document's file; for example, FileName C:\M\Model.edml with
      // ViewFile Diagram1.view gives C:\M\Diagram1.view.
      var path = Path.GetDirectoryName(edDoc.FileName);

      path = Path.Combine(path, edDoc.Diagram.ViewFile);

      uint id;
      // If the .view path is not a node in the hierarchy, the model file's node is looked up
      // instead; when both lookups fail, the method throws.
      if (hierarchy.ParseCanonicalName(path, out id) != VSConstants.S_OK)
      {
        if (hierarchy.ParseCanonicalName(project.SolutionPath, out id) != VSConstants.S_OK)
        {
          throw new InvalidOperationException("Can't find model project item.");
        }
        else
        {
          // the file was never added to project
          edDoc.Save();
          // After the save above puts the .view file on disk, the model node's project item
          // decides where the file is added.
          object someObject;
          hierarchy.GetProperty(id, (int)__VSHPROPID.VSHPROPID_ExtObject, out someObject);

          ProjectItem prjItem = someObject as ProjectItem;
          // In a C# or VB project the file is added next to the model, under the model's parent;
          // in other projects it is nested under the model item itself.
          if (prjItem.ContainingProject.IsCSharpOrVBProject())
          {
            object parentId, parentItem;
            if (hierarchy.GetProperty(id, (int)__VSHPROPID.VSHPROPID_Parent, out parentId) == VSConstants.S_OK &&
              hierarchy.GetProperty(unchecked((uint)Convert.ToInt64(parentId)), (int)__VSHPROPID.VSHPROPID_ExtObject, out parentItem) == VSConstants.S_OK)
            {
              // The project root's automation object is the project itself, not a project item.
              ProjectItems parentItems = parentItem is EnvDTE.Project ? ((EnvDTE.Project)parentItem).ProjectItems : ((ProjectItem)parentItem).ProjectItems;
              parentItems.AddFromFileSafely(path);
            }
          }
          else
          {
            if (prjItem.ProjectItems != null)
            {
              prjItem.ProjectItems.AddFromFileSafely(path);
            }
          }

          // The lookup is repeated to get the id of the new item; if the add produced no node, the
          // method throws.
          if (hierarchy.ParseCanonicalName(path, out id) != VSConstants.S_OK)
          {
            throw new InvalidOperationException("Can't find .view project item.");
          }
        }
      }

      // Create the editor
      ((Devart.Shell.Utils.Document)doc).EditorFactoryId = typeof(ViewEditorFactory).GUID;
      ((IVsWindowService)ServiceManager.Windows).CreateDocumentWindow(doc, hierarchy, id, false);

      ServiceManager.FileChange.RemoveFile(edDoc.Moniker);
    }

    /// <summary>
    /// Closes the diagram's open document without saving, then deletes its .view item from the
    /// project. Returns false only when the close is refused; a missing project item still gives
    /// true.
    /// </summary>
    public bool RemoveDocument(global::EntityDeveloper.Project.ModelProject project, ModelDiagram modelDiagram)
    {
      string viewPath = null;
      
      EdDocument diagramEdDoc = this.FindDocument(project, modelDiagram);
      if (diagramEdDoc != null)
      {
        viewPath = diagramEdDoc.Moniker;
        if (!ServiceManager.Documents.CloseDocument(diagramEdDoc, SaveOptions.None))
          return false;
      }
      else
      {
        // When the document is not open, the path is built from the model path and view file name,
        // the same way FindDocument builds it.
        viewPath = ViewFileHelper.GetViewFilePath(project.SolutionPath, modelDiagram.ViewFile);
      }

      var hierarchy = VsModelProjectManager.Current.GetHierarchy(project);

      uint id;
      if (hierarchy.ParseCanonicalName(viewPath, out id) == VSConstants.S_OK)
      {
        object itemObject;
        if (hierarchy.GetProperty(id, (int)__VSHPROPID.VSHPROPID_ExtObject, out itemObject) == VSConstants.S_OK)
        {
          var projectItem = (ProjectItem)itemObject;
          projectItem.Delete();
        }
      }
      return true;
    }


    /// <summary>
    /// Finds the open document by the diagram's .view path; an open document of another type gives
    /// null.
    /// </summary>
    private EdDocument FindDocument(global::EntityDeveloper.Project.ModelProject project, ModelDiagram modelDiagram)
    {
      var viewFilePath = ViewFileHelper.GetViewFilePath(project.SolutionPath, modelDiagram.ViewFile);
      return ServiceManager.Documents.FindDocument(viewFilePath) as EdDocument;
    }
  }
}
