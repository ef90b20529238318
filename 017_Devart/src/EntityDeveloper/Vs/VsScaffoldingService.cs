/*
 * Handles the scaffolding commands of the Entity Developer command set in Visual Studio.
 * QueryStatus keeps the scaffolding command enabled and exposes one dynamic command per scaffold
 * template property, numbered from ScaffoldStartCommandId and labelled with the property's
 * ScaffoldAction. Ids with no property, or used while no EdDocument window is active, are hidden.
 * Exec maps an id back to an index, and ApplyTemplate generates code for only that property,
 * limited to the diagram's selected objects, then re-enables all properties. Both sides rely on
 * enumerating the scaffold properties in the same order.
 */
using Devart.Common.Vs;
using EntityDeveloper;
using EntityDeveloper.NetShell;
using EntityDeveloper.Project;
using EntityDeveloper.TemplateEngine;
using Devart.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Devart.EntityDeveloper.Vs
{
  internal sealed class VsScaffoldingService : IOleCommandTarget
  {
    /// <summary>
    /// QueryStatus reports this id as enabled and supported.
    /// </summary>
    private const int ScaffoldingCommandId = 1586;
    /// <summary>
    /// Id 12288 + n stands for the n-th scaffold property; for example, 12290 maps to index 2.
    /// </summary>
    private const int ScaffoldStartCommandId = 12288;

    private Template m_controllerTemplateCS;
    /// <summary>
    /// "EntityDeveloper" and "EntityDeveloper.TemplateEngine" both point at the assembly holding
    /// ContextModel; the third reference has an empty name and points at TemplateExecutorBase's
    /// assembly.
    /// </summary>
    private TemplateReference[] m_references;

    internal VsScaffoldingService()
    {
      m_references = new TemplateReference[3];
      m_references[0] = new TemplateReference("EntityDeveloper", typeof(ContextModel).Assembly.Location);
      m_references[1] = new TemplateReference("EntityDeveloper.TemplateEngine", typeof(ContextModel).Assembly.Location);
      m_references[2] = new TemplateReference(string.Empty, typeof(TemplateExecutorBase).Assembly.Location);
    }

    /// <summary>
    /// Compares only direct children, case-insensitively, and returns a match if there is one;
    /// otherwise it adds a physical folder.
    /// </summary>
    private static EnvDTE.ProjectItem AddFolder(EnvDTE.ProjectItems items, string folderName)
    {
      foreach (EnvDTE.ProjectItem item in items)
      {
        // item.Name property always returns the item name. Not nested full path like "a\\b\\c"
        if (string.Compare(item.Name, folderName, true) == 0)
        {
          // item already exists
          return item;
        }
      }
      return items.AddFolder(folderName, EnvDTE.Constants.vsProjectItemKindPhysicalFolder);
    }
    /// <summary>
    /// Parses the embedded C# MVC controller template on first use and caches it for later calls.
    /// </summary>
    private void EnsureTemplatesLoaded()
    {
      if (m_controllerTemplateCS == null)
        m_controllerTemplateCS = TemplateTranslator.Instance.Parse(LoadResource(typeof(ContextModel).Assembly, "EntityDeveloper.Templates.CS.MvcControllerViewRazor.tmpl"),
          string.Empty);
    }
    /// <summary>
    /// A project qualifies through the extension check or when its project type GUID list contains
    /// the given GUID, compared case-insensitively.
    /// </summary>
    private static bool IsModelProject(EnvDTE.Project project)
    {
      if (project.IsModelProject())
        return true;
      string projectTypeGuidsString = project.ProjectTypeGuidsString();
      return !string.IsNullOrEmpty(projectTypeGuidsString) && (projectTypeGuidsString.IndexOf("{E3E379DF-F4C6-4180-9B81-6769533ABE47}", 0, StringComparison.OrdinalIgnoreCase) >= 0);
    }
    /// <summary>
    /// Returns the root item's automation object, or null when it is not an EnvDTE.Project; a
    /// failing HRESULT throws.
    /// </summary>
    private static EnvDTE.Project GetProject(IVsHierarchy hierarchy)
    {
      object oProject;
      ErrorHandler.ThrowOnFailure(hierarchy.GetProperty((uint)(VSConstants.VSITEMID.Root), (int)__VSHPROPID.VSHPROPID_ExtObject, out oProject));
      return oProject as EnvDTE.Project;
    }
    /// <summary>
    /// Reads the named manifest resource as UTF-8 text.
    /// </summary>
    private static string LoadResource(Assembly assembly, string name)
    {
      using (Stream stream = assembly.GetManifestResourceStream(name))
      {
        using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
        {
          return reader.ReadToEnd();
        }
      }
    }
    /// <summary>
    /// Enables the index-th scaffold property for the current selection and disables all the
    /// others, so generation runs only its templates. The finally block re-enables every property
    /// even if generation throws. It does nothing when no Entity Developer document is active or
    /// the index is past the last property.
    /// </summary>
    private static void ApplyTemplate(int index)
    {
      Devart.Shell.IDocumentWindow window = ServiceManager.Windows.ActiveWindow as Devart.Shell.IDocumentWindow;
      if (window == null)
        return;
      EdDocument doc = window.Document as EdDocument;
      if (doc == null)
        return;
      HashSet<object> selection = new HashSet<object>(doc.SelectedObjects.OfType<object>());
      if (selection == null)
        return;
      ModelProject project = ModelProjectManager.GetInstance().GetActiveProject();
      // Uses the same filter as FindScaffoldProperty, so indexes match the ones QueryStatus
      // exposed.
      List<TemplateExtendedObjectProperty> properties = new List<TemplateExtendedObjectProperty>(
        project.Model.ExtendedPropertiesStorage.GetProperties(ExtendedPropertiesOwner.Model).OfType<TemplateExtendedObjectProperty>().Where(p => p.IsScaffoldProperty));
      if (index >= properties.Count)
        return;
      TemplateExtendedObjectProperty sourceProperty = null;
      for (int i = 0; i < properties.Count; i++)
      {
        TemplateExtendedObjectProperty property = properties[i];
        if (i == index)
        {
          sourceProperty = property;
          property.EnableFor(selection);
        }
        else
        {
          property.Disable();
        }
      }
      try
      {
        VsCodeGenerationService codeGenerationService = VsModelProjectManager.Current.GetSystemService(project);
        codeGenerationService.Scaffolding = true;
        codeGenerationService.ForceSave = true;
        codeGenerationService.Generate(true, sourceProperty.Templates);
      }
      finally
      {
        foreach (TemplateExtendedObjectProperty property in properties)
          property.Enable();
      }
    }
    /// <summary>
    /// Returns the property at position index, or null when the list is shorter; for example, index
    /// 1 with two properties returns the second.
    /// </summary>
    private static TemplateExtendedObjectProperty FindScaffoldProperty(int index)
    {
      IEnumerable<TemplateExtendedObjectProperty> properties = 
        ModelProjectManager.GetInstance().GetActiveProject().Model.ExtendedPropertiesStorage.GetProperties(ExtendedPropertiesOwner.Model).OfType<TemplateExtendedObjectProperty>().Where(p => p.IsScaffoldProperty);
      int lastIndex = 0;
      foreach (var property in properties)
      {
        if (index == lastIndex++)
          return property;
      }
      return null;
    }

    #region IOleCommandTarget members
    /// <summary>
    /// Acts only on ids at or above ScaffoldStartCommandId in this group; everything else,
    /// including ScaffoldingCommandId, returns OLECMDERR_E_NOTSUPPORTED.
    /// </summary>
    public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      if (pguidCmdGroup == Guids.guidEd_VsCmdSet)
      {
        if (nCmdID >= ScaffoldStartCommandId)
        {
          ApplyTemplate(unchecked((int)nCmdID) - ScaffoldStartCommandId);
          return VSConstants.S_OK;
        }
      }
      return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
    }
    public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
    {
      if (pguidCmdGroup == Guids.guidEd_VsCmdSet)
      {
        // Only the first entry of prgCmds is inspected.
        switch (unchecked((int)prgCmds[0].cmdID))
        {
          case ScaffoldingCommandId:
            {
              prgCmds[0].cmdf = unchecked((uint)(OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED));
              return VSConstants.S_OK;
            }
          // With two scaffold properties, 12288 and 12289 are enabled with their ScaffoldAction
          // text and 12290 is invisible, so the menu shows one entry per property.
          case int value when (value >= ScaffoldStartCommandId):
            {
              int index = unchecked((int)prgCmds[0].cmdID) - ScaffoldStartCommandId;
              TemplateExtendedObjectProperty property = null;
              Devart.Shell.IDocumentWindow window = ServiceManager.Windows.ActiveWindow as Devart.Shell.IDocumentWindow;
              if ((window != null) && (window.Document as EdDocument != null))
              {
                property = FindScaffoldProperty(index);
              }
              OLECMDF status;
              if (property != null)
              {
                status = OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;
                SetText(pCmdText, property.ScaffoldAction);
              }
              else
              {
                status = OLECMDF.OLECMDF_INVISIBLE;
              }
              prgCmds[0].cmdf = unchecked((uint)status);
              return VSConstants.S_OK;
            }
        }
      }
      // Reached for other groups and for ids in this group below the range that are not
      // ScaffoldingCommandId.
      return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
    }
    /// <summary>
    /// Fills the text only when the caller asks for the command name. It copies at most cwBuf - 1
    /// characters, stores the count plus one as cwActual, and writes a terminating zero.
    /// </summary>
    private void SetText(IntPtr pCmdText, string text)
    {
      if (pCmdText != IntPtr.Zero)
      {
        OLECMDTEXT oleText = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));
        if (oleText.cmdtextf == (uint)OLECMDTEXTF.OLECMDTEXTF_NAME)
        {
          if (text != null)
          {
            string value = text;
            int length = unchecked((int)oleText.cwBuf) - 1;
            if (value.Length < length)
              length = value.Length;
            if (length > 0)
            {
              // In OLECMDTEXT, offset 4 is cwActual and offset 12 starts rgwz, after three 32-bit
              // fields. Example: cwBuf 10 and a 17-character text copy 9 characters, set cwActual
              // to 10 and put the zero at character 9.
              Marshal.WriteInt32(pCmdText, 4, unchecked(length + 1));
              // The BSTR exposes the string's UTF-16 units for ReadInt16 and is freed after
              // copying.
              IntPtr bstr = Marshal.StringToBSTR(value);
              for (int i = 0; i < length; i++)
              {
                Marshal.WriteInt16(pCmdText, (12 + i * 2), Marshal.ReadInt16(bstr, i * 2));
              }
              Marshal.WriteInt16(pCmdText, (12 + length * 2), 0);
              Marshal.FreeBSTR(bstr);
            }
          }
        }
      }
    }
    #endregion
  }
}
