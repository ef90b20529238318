using System;
using System.IO;
using Devart.EntityDeveloper.Vs;
using EnvDTE;
using VSLangProj;
using VsWebSite;

namespace Devart.Common.Vs
{
  /// <summary>
  /// Contains methods to process DTE Project data.
  /// </summary>
  internal class ProjectFileHelper
  {
    /// <summary>
    /// Adds a file from disk to the project if it does not already exist in the project. 
    /// </summary>
    /// <param name="project">Processed project.</param>
    /// <param name="fileName">Full file name.</param>
    /// <param name="fileContents">File contents.</param>
    /// <returns>File name in project,</returns>
    public static string GetOrCreateProjectFile(EnvDTE.Project project, string fileName, string fileContents)
    {
      string result = null;
      string name = Path.GetFileName(fileName);
      // Only top-level project items are searched, by file name without path and ignoring case.
      // Files in project folders are not found.
      foreach (ProjectItem item in project.ProjectItems)
      {
        if (string.Compare(item.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
        {
          result = item.get_FileNames(0);
          break;
        }
      }
      if (result == null)
      {
        // No file is project. Generate and add to the project.
        string newFileName = Path.Combine(Path.GetDirectoryName(project.FileName), name);
        // Any file of the same name already on disk but not in the project is overwritten.
        File.WriteAllText(newFileName, fileContents);
        // The file is written and its path returned even when the project has no item collection
        // to add it to.
        if (project.ProjectItems != null)
          project.ProjectItems.AddFromFileSafely(newFileName);
        return newFileName;
      }
      return result;
    }

    /// <summary>
    /// Finds a file with the same name in the project. 
    /// </summary>
    /// <param name="project">Processed project.</param>
    /// <param name="fileName">Full file name.</param>
    /// <returns>File name in project, or null if the project does not contain it.</returns>
    public static string FindProjectFile(EnvDTE.Project project, string fileName)
    {
      string result = null;
      string name = Path.GetFileName(fileName);
      // This uses the same top-level, case-insensitive name match as GetOrCreateProjectFile. It
      // returns null when nothing matches.
      foreach (ProjectItem item in project.ProjectItems)
      {
        if (string.Compare(item.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
        {
          result = item.get_FileNames(0);
          break;
        }
      }
      return result;
    }
  }
}
