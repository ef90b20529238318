/*
 * Extension helpers over Visual Studio automation projects: detecting a project's target
 * framework, and finding, listing or creating project items and folders. Folder helpers split a
 * backslash path and walk one level per segment. Item searches recurse into nested ProjectItems
 * collections. All name comparisons ignore case using the invariant culture.
 */
using System;
using System.Collections.Generic;
using Devart.Common.Design;
using Devart.Common.Vs;
using EnvDTE;
using EntityDeveloper;


namespace Devart.EntityDeveloper.Vs
{
  internal static class ProjectExtensions
  {
    /// <summary>
    /// When TryGetTargetFramework fails, the method falls back in order: the Windows Phone flag,
    /// the Silverlight flag, the universal-project check, and finally the numeric TargetFramework
    /// property. A flag whose property is missing, is an empty string or fails to read is skipped;
    /// a value such as "true" returns at once.
    /// </summary>
    public static TargetFramework GetTargetFramework(this Project project)
    {
      TargetFramework result;
      if (project.TryGetTargetFramework(out result))
        return result;

      try
      {
        var isWindowsPhoneApplication =
          project.Properties.Item("WindowsPhoneProject.IsWindowsPhoneApplication");

        if (isWindowsPhoneApplication != null)
          if (
            !(isWindowsPhoneApplication.Value is string) ||
            (!string.IsNullOrEmpty(isWindowsPhoneApplication.Value as string)))
            if (Convert.ToBoolean(isWindowsPhoneApplication.Value))
              return TargetFramework.WindowsPhone;
      }
      catch
      {
      }

      try
      {
        var isSilverlightApplication =
          project.Properties.Item("SilverlightProject.IsSilverlightApplication");

        if (isSilverlightApplication != null)
          if (
            !(isSilverlightApplication.Value is string) ||
            (!string.IsNullOrEmpty(isSilverlightApplication.Value as string)))
            if (Convert.ToBoolean(isSilverlightApplication.Value))
              return TargetFramework.Silverlight;
      }
      catch
      {
      }

      if (project.IsUniversalProject())
        return TargetFramework.UniversalWindows;

      var targetFramework = DesignHelper.GetFrameworkVersion(Convert.ToInt32(project.Properties.Item("TargetFramework").Value));
      
      if (targetFramework >= new Version(0, 4, 0, 2))
        return TargetFramework.NetFramework402;
      if (targetFramework >= new Version(0, 4, 0, 0))
        return TargetFramework.NetFramework4;

      return TargetFramework.NetFramework35;
    }

    public static ProjectItem FindProjectItem(this Project project, string itemName)
    {
      return project.ProjectItems.FindProjectItem(itemName);
    }

    public static List<ProjectItem> GetModelProjectItems(this Project project)
    {
      string[] extensions = { 
                              ".edml", 
                              ".efml", 
                              ".lqml",
                              ".hbml",
                              ".daml"
                            };

      // Searches the whole project tree and returns every item whose name ends with one of these
      // extensions.
      return ProjectExtensions.FindProjectItemsByExtensions(project.ProjectItems, extensions);
    }

    public static ProjectItem AddProjectFolder(this Project project, string folderName)
    {
      string[] folders = folderName.Split('\\');
      ProjectItems projectItems = project.ProjectItems;
      ProjectItem projectItem = null;

      // A missing segment is created as a physical folder inside the previous one. For example,
      // "A\B" finds or adds A, then finds or adds B inside it, and returns B.
      for (int i = 0; i < folders.Length; i++)
      {
        projectItem = FindProjectFolder(projectItems, folders[i]);
        if (projectItem == null)
          projectItem = projectItems.AddFolder(folders[i], Constants.vsProjectItemKindPhysicalFolder);
        projectItems = projectItem.ProjectItems;
      }

      return projectItem;
    }

    public static ProjectItem FindProjectFolder(this Project project, string folderName)
    {
      string[] folders = folderName.Split('\\');

      ProjectItems projectItems = project.ProjectItems;
      ProjectItem projectItem = null;

      for (int i = 0; i < folders.Length; i++)
      {
        projectItem = FindProjectFolder(projectItems, folders[i]);

        // Unlike AddProjectFolder, this never creates anything. A missing segment yields null. A
        // segment with no ProjectItems stops the walk early; for example, "A\B" returns A when A
        // has no children.
        if (projectItem == null || projectItem.ProjectItems == null)
          break;

        projectItems = projectItem.ProjectItems;
      }

      return projectItem;
    }

    public static ProjectItem FindProjectItem(this ProjectItems projectItems, string itemName)
    {
      // Depth-first search: an item's own name is checked before its children, and the first match
      // in collection order wins.
      foreach (ProjectItem item in projectItems)
      {
        if (string.Compare(item.Name, itemName, StringComparison.InvariantCultureIgnoreCase) == 0)
        {
          return item;
        }
        
        if (item.ProjectItems != null)
        {
          var result = FindProjectItem(item.ProjectItems, itemName);
          if (result != null)
            return result;
        }
      }

      return null;
    }

    /// <summary>
    /// Looks only at direct children, with no recursion, which keeps each path segment at its own
    /// level.
    /// </summary>
    private static ProjectItem FindProjectFolder(ProjectItems projectItems, string folderName)
    {
      foreach (ProjectItem item in projectItems)
        if (string.Compare(item.Name, folderName, StringComparison.InvariantCultureIgnoreCase) == 0)
          return item;

      return null;
    }

    public static List<ProjectItem> FindProjectItemsByExtensions(
      ProjectItems projectItems, string[] extensions)
    {
      var items = new List<ProjectItem>();

      foreach (ProjectItem projectItem in projectItems)
      {
        // Because matching uses EndsWith, "Model.efml" matches ".efml". Children are searched
        // whether or not their parent matched.
        if (Array.Exists(extensions,
          delegate(string match)
          {
            return projectItem.Name.EndsWith(match, StringComparison.InvariantCultureIgnoreCase);
          }))
          items.Add(projectItem);

        if (projectItem.ProjectItems != null)
          items.AddRange(FindProjectItemsByExtensions(projectItem.ProjectItems, extensions));
      }

      return items;
    }
  }
}
