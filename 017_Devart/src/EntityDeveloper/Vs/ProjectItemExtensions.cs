using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using Devart.Common.Design;
using Devart.Common.Vs;
using System.IO;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// Extension methods that add, find and rename the files belonging to a model item.
  /// </summary>
  public static class ProjectItemExtensions
  {
    /// <summary>
    /// Adds a file as a project item to projectItem if it doesn't exist.
    /// </summary>
    /// <param name="projectItem">The parent projectItem.</param>
    /// <param name="fileName">Name of the file to add.</param>
    public static void AddFromFileIfNotExist(this ProjectItem projectItem, string fileName)
    {
      // An item without a child collection cannot hold files, so the call does nothing.
      if (projectItem.ProjectItems == null)
        return;
      // The file must exist on disk and must not already be a child with the same full path. This
      // keeps duplicate entries out.
      if (File.Exists(fileName) && projectItem.FindProjectItem(fileName) == null)
      {
        // NotImplementedException is always ignored. Other errors are ignored only for projects
        // that have a detected target framework or a GeneratePackageOnBuild property, and rethrown
        // otherwise.
        try {
          projectItem.ProjectItems.AddFromFileSafely(fileName);
        } catch (NotImplementedException) {
        } catch (Exception) {
          if (!ProjectHelper.HasTargetFramework(projectItem.ContainingProject) && !ProjectHelper.SupportsGeneratePackageOnBuild(projectItem.ContainingProject))
            throw;
        }
      }
    }

    /// <summary>
    /// Adds a file as a project item to projectItems. For some Visual Studio versions it marks the file as generated and dependent upon the parent item.
    /// </summary>
    /// <param name="projectItems">The parent collection of project items.</param>
    /// <param name="fileName">Name of the file to add.</param>
    /// <returns>New ProjectItem</returns>
    public static ProjectItem AddFromFileSafely(this ProjectItems projectItems, string fileName)
    {
      // Only on Dev11 and Dev12 hosts is the new item marked as generated. Other versions use
      // plain AddFromFile.
      if (DesignHelper.GetVsVersion() == VsVersion.Dev12 || DesignHelper.GetVsVersion() == VsVersion.Dev11)
      {
        ProjectItem parentProjectItem = projectItems.Parent as ProjectItem;
        if (parentProjectItem != null && ProjectHelper.SupportsGeneratePackageOnBuild(parentProjectItem.ContainingProject))
        {
          ProjectItem result = projectItems.AddFromFile(fileName);
          // Both properties are set after the item is added. DependentUpon takes the parent's
          // Name, which nests the file under that parent.
          result.Properties.Item("AutoGen").Value = "True";
          result.Properties.Item("DependentUpon").Value = parentProjectItem.Name;
          return result;
        }
      }
      return projectItems.AddFromFile(fileName);
    }

    /// <summary>
    /// Finds a projectItem by specified path.
    /// </summary>
    /// <param name="projectItem">Parent projectItem.</param>
    /// <param name="fileName">FileName.</param>
    /// <returns>Necessary ProjectItem.</returns> 
    public static ProjectItem FindProjectItem(this ProjectItem projectItem, string fileName)
    {
      if (projectItem.ProjectItems == null)
        return null;
      foreach (ProjectItem childProjectItem in projectItem.ProjectItems)
      {
        // A child without a FullPath value compares as empty, so it never matches a non-empty file
        // name.
        string path = string.Empty;
        EnvDTE.Property childPathProp = childProjectItem.Properties.Item("FullPath");
        if (childPathProp != null && childPathProp.Value != null)
          path = childPathProp.Value as string;
        // The comparison is against the full path, ignoring case, so fileName must be a full path.
        if (string.Compare(path, fileName, StringComparison.InvariantCultureIgnoreCase) == 0)
          return childProjectItem;
      }

      return null;
    }

    /// <summary>
    /// Returns a parent object for ProjectItem
    /// </summary>
    /// <param name="projectItem"></param>
    /// <returns>ProjectItems or ProjectItem object</returns>
    public static object GetParent(this ProjectItem projectItem)
    {
      // The search starts at the project root and descends through every nested item collection.
      return GetParent(projectItem.ContainingProject.ProjectItems, projectItem);
    }

    private static object GetParent(ProjectItems itemCollection, ProjectItem item)
    {
      foreach (ProjectItem childItem in itemCollection)
      {
        // Items are matched by reference, not by name. The parent returned is whatever owns the
        // collection, either the project or a project item.
        if ((object)childItem == (object)item)
          return itemCollection.Parent;
        if (childItem.ProjectItems != null)
        {
          object parentItem = GetParent(childItem.ProjectItems, item);
          if (parentItem != null)
            return parentItem;
        }
      }

      // The result is null when the item is not found anywhere under this collection.
      return null;
    }

    /// <summary>
    /// Returns the list of project items with specified extensions.
    /// </summary>
    /// <param name="projectItem">Parent projectItem.</param>
    /// <param name="extensions">List of extensions.</param>
    /// <returns></returns>
    public static List<ProjectItem> GetProjectItemsByExt(this ProjectItem projectItem, List<string> extensions)
    {
      List<ProjectItem> result = new List<ProjectItem>();
      if (projectItem.ProjectItems != null)
      {
        foreach (ProjectItem childProjectItem in projectItem.ProjectItems)
        {
          string childProjectItemFileName = childProjectItem.get_FileNames(0);
          // An item is added once per matching entry, so a repeated extension in the list produces
          // duplicate results.
          for (int i = 0; i < extensions.Count; i++)
          {
            if (string.Compare(Path.GetExtension(childProjectItemFileName), extensions[i], StringComparison.InvariantCultureIgnoreCase) == 0)
              result.Add(childProjectItem);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the current model name of the project item.
    /// </summary>
    /// <param name="projectItem">Project item whose model name to get.</param>
    /// <returns>Current model name of the project item.</returns>
    public static string GetModelName(this ProjectItem projectItem)
    {
      // Example: the file "C:\p\Model1.abc" gives "Model1".
      return Path.GetFileNameWithoutExtension(projectItem.get_FileNames(0));
    }

    /// <summary>
    /// Returns a persistence schema file name based on project item name.
    /// </summary>
    /// <param name="projectItem"></param>
    /// <returns></returns>
    private static string GetPersistenceSchemaFileName(this ProjectItem projectItem)
    {
      return projectItem.GetFileName(".edps");
    }

    /// <summary>
    /// Returns a file name based on project item name.
    /// </summary>
    /// <param name="projectItem"></param>
    /// <returns></returns>
    private static string GetFileName(this ProjectItem projectItem, string extension)
    {
      string projectItemFileName = projectItem.get_FileNames(0);
      string path = Path.GetDirectoryName(projectItemFileName);
      string modelName = Path.GetFileNameWithoutExtension(projectItemFileName);
      // Example: "C:\p\Model1.abc" with ".edps" gives "C:\p\Model1.edps".
      return Path.Combine(path, modelName + extension);
    }

    /// <summary>
    /// Detects the name of the old model from the project items collection of project item.
    /// </summary>
    /// <param name="projectItem">Parent project item.</param>
    /// <returns>Name of the old model.</returns>
    public static string DetectOldModelName(this ProjectItem projectItem)
    {
      string oldName = null;
      ProjectItems projectItems = projectItem.ProjectItems;
      if (projectItems != null)
      {
        // Children already named after the current model (prefix "Model1.") are skipped, so only a
        // leftover old name can match.
        string newNamePrefix = string.Concat(Path.GetFileNameWithoutExtension(projectItem.get_FileNames(0)), ".");
        // Items are indexed from 1 to Count and scanned from the end, so the last matching .edps
        // child wins.
        for (int i = projectItems.Count; i > 0; i--)
        {
          ProjectItem item = projectItems.Item(i);
          if (item != null)
          {
            if (!item.Name.StartsWith(newNamePrefix))
            {
              if (string.Equals(Path.GetExtension(item.Name), ".edps", StringComparison.CurrentCultureIgnoreCase))
              {
                oldName = Path.GetFileNameWithoutExtension(item.Name);
                break;
              }
            }
          }
        }
      }
      return oldName;
    }

    public static void AddStandardChildItems(this ProjectItem projectItem)
    {
      if (projectItem.ProjectItems != null)
      {
        projectItem.AddFromFileIfNotExist(projectItem.GetPersistenceSchemaFileName());
        // Matches view files in the model's directory such as "Model1.Main.view".
        string[] viewFiles = Directory.GetFiles(Path.GetDirectoryName(projectItem.get_FileNames(0)), projectItem.GetModelName() + ".*.view");
        foreach (string viewFile in viewFiles)
        {
          projectItem.AddFromFileIfNotExist(viewFile);
        }
      }
    }

    public static void RenameConfigChildItems(this ProjectItem projectItem, string oldModelName)
    {
      RenameChildItems(projectItem.GetProjectItemsByExt(new List<string> { ".edps", ".view" }), oldModelName, projectItem.GetModelName());
    }

    public static void RenameCodeChildItems(this ProjectItem projectItem, string oldModelName)
    {
      RenameChildItems(projectItem.GetProjectItemsByExt(new List<string> { ".cs" }), oldModelName, projectItem.GetModelName());
    }

    public static void RenameChildItems(List<ProjectItem> items, string oldModelName, string newModelName)
    {
      if (items != null && items.Count > 0)
      {
        // ToArray takes a copy, so renaming items cannot disturb the loop.
        foreach (ProjectItem item in items.ToArray())
        {
          if (item != null && item.Name.StartsWith(oldModelName))
          {
            // Only the leading old name is replaced. Example: old "Model1", new "Sales":
            // "Model1.Main.view" becomes "Sales.Main.view".
            item.Name = newModelName + item.Name.Substring(oldModelName.Length);
          }
        }
      }
    }

    public static void SetPropertyValue(this ProjectItem projectItem, string propertyName, object value)
    {
      projectItem.Properties.Item(propertyName).Value = value;
    }

    public static void RunCustomTool(this ProjectItem projectItem)
    {
      // The C# project item interface is tried first, then the web site one. Items of neither kind
      // are left untouched.
      VSLangProj.VSProjectItem csVSProjectItem = projectItem.Object as VSLangProj.VSProjectItem;
      if (csVSProjectItem != null)
      {
        csVSProjectItem.RunCustomTool();
      }
      else
      {
        VsWebSite90.VSWebProjectItem2 vbVSProjectItem = projectItem.Object as VsWebSite90.VSWebProjectItem2;
        if (vbVSProjectItem != null)
        {
          vbVSProjectItem.RunCustomTool();
        }
      }
    }
  }
}
