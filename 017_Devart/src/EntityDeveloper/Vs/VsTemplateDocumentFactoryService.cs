/*
 * Serves template documents inside Visual Studio. It opens template files as Visual Studio
 * documents, activates ones already open, adds a refreshed template's file to the project, and
 * removes templates. Built-in templates are passed to TemplateDocumentFactory.Default for
 * activation. Open documents are matched to a template by the ModelTemplate reference. Project
 * items are reached through the project's IVsHierarchy and the EnvDTE automation objects behind
 * its item ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE;
using EntityDeveloper;
using EntityDeveloper.NetShell;
using EntityDeveloper.Project;
using Devart.Common.Vs;
using Devart.Shell.Utils;

namespace Devart.EntityDeveloper.Vs
{
  class VsTemplateDocumentFactoryService : ITemplateDocumentFactory
  {
    private IServiceProvider m_serviceProvider;

    public VsTemplateDocumentFactoryService(IServiceProvider serviceProvider)
    {
      m_serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Only the Refresh action does anything here.
    /// </summary>
    void ITemplateDocumentFactory.RunCustomTool(ModelProject project, ModelTemplate template, TemplateDescriptorAction action)
    {
      if (action == TemplateDescriptorAction.Refresh)
        AddTemplateCodeFileToProject(project, template);
    }
    /// <summary>
    /// Activates the open document's window if there is one; otherwise it opens the template's file
    /// as a Visual Studio document.
    /// </summary>
    void ITemplateDocumentFactory.ActivateTemplateDocument(ModelProject project, ModelTemplate template)
    {
      if (template.Type == TemplateType.BuiltIn)
        TemplateDocumentFactory.Default.ActivateTemplateDocument(project, template);
      else
      {
        Devart.Shell.IDocument doc = FindTemplateDocument(project, template);
        if (doc != null)
          doc.Window.Activate();
        else
        {
          string fileName = (template.Type == TemplateType.BuiltIn) ? OpenTemplateFromResources(template.Name) + ".tmpl" : template.FullFileName;
          EdUtils.CreateVsDocument(fileName, m_serviceProvider);
        }
      }
    }
    void ITemplateDocumentFactory.OpenTemplate(string fileName)
    {
      EdUtils.CreateVsDocument(fileName, m_serviceProvider);
    }

    /// <summary>
    /// Does nothing when the file is already an item of the hierarchy. Otherwise, in a web project
    /// the file is added beside the model project item, under its parent folder or the project
    /// root; in other projects it is nested under the model item. Throws InvalidOperationException
    /// when the model item is not found.
    /// </summary>
    private void AddTemplateCodeFileToProject(ModelProject project, ModelTemplate template)
    {
      Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy = VsModelProjectManager.Current.GetHierarchy(project);
      string itemName = template.FullFileName;
      uint itemId;
      if (hierarchy.ParseCanonicalName(itemName, out itemId) != VSConstants.S_OK)
      {
        if (hierarchy.ParseCanonicalName(project.FullName, out itemId) != VSConstants.S_OK)
          throw new InvalidOperationException("Can't find model project item.");
        object oProject;
        hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out oProject);
        ProjectItem modelProjectItem = oProject as ProjectItem;
        if (modelProjectItem.ContainingProject.IsWebProject())
        {
          object oId, oProjectItem;
          // Convert.ToInt64 accepts the parent id whether it is boxed as int or uint; unchecked
          // narrowing maps -2 to 0xFFFFFFFE, the root item id.
          if (hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_Parent, out oId) == VSConstants.S_OK &&
            hierarchy.GetProperty(unchecked((uint)Convert.ToInt64(oId)), (int)__VSHPROPID.VSHPROPID_ExtObject, out oProjectItem) == VSConstants.S_OK)
          {
            // The project root's automation object is the project itself, not a project item.
            ProjectItems parentItems = oProjectItem is EnvDTE.Project ? ((EnvDTE.Project)oProjectItem).ProjectItems : ((ProjectItem)oProjectItem).ProjectItems;
            parentItems.AddFromFileSafely(itemName);
          }
        }
        else if (modelProjectItem.ProjectItems != null)
        {
          modelProjectItem.ProjectItems.AddFromFileSafely(itemName);
        }
      }
    }
    /// <summary>
    /// Returns false only when closing the open document is refused. For hand-written templates,
    /// the project item is then deleted in a web project and removed from the project otherwise. A
    /// template file not found in the hierarchy is left alone, and true is still returned.
    /// </summary>
    public bool RemoveDocument(ModelProject project, ModelTemplate modelTemplate)
    {
      TemplateDocument document = FindTemplateDocument(project, modelTemplate);
      if (document != null)
      {
        // we must close document to hide it properly;
        // show/hide has no significance for files which opened using VS editor
        if (!Devart.Shell.ServiceManager.Documents.CloseDocument(document, Devart.Shell.SaveOptions.NoSave))
          return false;
      }
      if (modelTemplate.Type == TemplateType.Hand)
      {
        string itemName = modelTemplate.FullFileName;
        Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy = VsModelProjectManager.Current.GetHierarchy(project);
        uint itemId;
        object oProject;
        if (hierarchy.ParseCanonicalName(itemName, out itemId) == VSConstants.S_OK &&
          hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out oProject) == VSConstants.S_OK)
        {
          if (StartupInfo.IsWebProject)
          {
            ((ProjectItem)oProject).Delete();
          }
          else
          {
            ((EnvDTE.ProjectItem)oProject).Remove();
          }
        }
      }
      return true;
    }
    
    /// <summary>
    /// Null when no document for this template is open in the project.
    /// </summary>
    private TemplateDocument FindTemplateDocument(ModelProject project, ModelTemplate modelTemplate)
    {
      return project.Documents.FirstOrDefault(r => r.ModelTemplate == modelTemplate);
    }

    /// <summary>
    /// Produces a name based on the template name that differs from the names of open template
    /// documents; the caller appends ".tmpl".
    /// </summary>
    private string OpenTemplateFromResources(string name)
    {
      IEnumerable<string> names = Devart.Shell.ServiceManager.Documents.OfType<TemplateDocument>().Select(p => p.Name);
      return DocumentUtils.GenerateNewName(name, names);
    }
  }
}
