/*
 * Gives the model code a view of the Visual Studio solution through the DTE object passed to the
 * constructor. GetSolution copies the solution's projects, folder projects and folder items into
 * an OutputProjectItem tree, shows it in a picker dialog and writes the choice into an OutputInfo.
 * The other members work on the first active solution project. They resolve referenced assemblies
 * by name, list reference paths, find the model's project directory and configuration file, and
 * classify the .NET Core project kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EntityDeveloper.TemplateEngine;
using Devart.EntityDeveloper.Vs;
using EnvDTE;
using VSLangProj;
using System.IO;
using System.Reflection;
using Devart.Common.Vs;

namespace Devart.EntityDeveloper.Vs
{
  public class SolutionStructureProvider : global::EntityDeveloper.ISolutionStructureProvider
  {
    /// <summary>
    /// The DTE automation root. Every member reads the solution and the active project through it
    /// at call time, so no project state is cached here.
    /// </summary>
    private DTE _dte;
    public SolutionStructureProvider(DTE dte)
    {
      _dte = dte;
    }

    /// <summary>
    /// Shows the project or folder picker and writes the choice into outputInfo; it returns true
    /// after OK and false when the picker is cancelled.
    /// </summary>
    public bool GetSolution(OutputInfo outputInfo)
    {
      // The root node is named after the solution file without its extension; for example,
      // C:\Src\Shop.sln gives Shop.
      OutputProjectItem root = new OutputProjectItem();
      root.Name = Path.GetFileNameWithoutExtension(_dte.Solution.FullName);

      FillProjects(_dte.Solution.Projects, root);

      global::EntityDeveloper.Dialogs.SelectProjectFolderForm form = new global::EntityDeveloper.Dialogs.SelectProjectFolderForm();
      form.RootItem = root;
      if (form.ShowDialog() == DialogResult.OK)
      {
        OutputProjectItem item = form.SelectedItem;
        // Picking a node of any other type, such as a FolderProject, leaves outputInfo as it was,
        // yet the method still returns true.
        switch (item.Type)
        {
          case OutputProjectItemType.Project:
            outputInfo.Project = item.Name;
            outputInfo.ProjectFolder = string.Empty;
            break;
          case OutputProjectItemType.Folder:
            outputInfo.Project = string.Empty;
            StringBuilder folderStr = new StringBuilder(item.Name);

            // Walks up through the parent folders, putting each name and a backslash in front, and
            // stops at the first parent that is not a folder. Example: folder Data inside folder
            // Models inside project Core gives ProjectFolder Models\Data and Project Core.
            while (item.Parent != null && item.Parent.Type == OutputProjectItemType.Folder)
            {
              folderStr.Insert(0, string.Format(@"{0}\", item.Parent.Name));
              item = item.Parent;
            }
            outputInfo.ProjectFolder = folderStr.ToString();

            if (item.Parent != null && item.Parent.Type == OutputProjectItemType.Project)
            {
              outputInfo.Project = item.Parent.Name;
            }
            break;
        }
        return true;
      }
      return false;
    }

    public void FillProjects(EnvDTE.Projects projects, OutputProjectItem parentProjectItem)
    {
      foreach (EnvDTE.Project project in projects)
      {
        FillProject(project, parentProjectItem);
      }
    }

    /// <summary>
    /// A project whose Kind equals this GUID becomes a FolderProject node, and only its nested
    /// sub-projects are visited. Every other project becomes a Project node whose folders are added
    /// by FillFolders. A node is attached to its parent only after its children are filled.
    /// </summary>
    public void FillProject(EnvDTE.Project project, OutputProjectItem parentProjectItem)
    {
      OutputProjectItem projectItem = new OutputProjectItem();
      projectItem.Name = project.Name;
      projectItem.Parent = parentProjectItem;

      if (project.Kind == "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}")
      {
        projectItem.Type = OutputProjectItemType.FolderProject;
        if (project.ProjectItems != null)
        {
          foreach (ProjectItem item in project.ProjectItems)
          {
            if (item.SubProject != null)
              FillProject(item.SubProject, projectItem);
          }
        }
      }
      else
      {
        projectItem.Type = OutputProjectItemType.Project;
        if (project.ProjectItems != null)
          FillFolders(project.ProjectItems, projectItem);
      }

      parentProjectItem.SubItems.Add(projectItem);
    }

    public void FillFolders(EnvDTE.ProjectItems projectItems, OutputProjectItem parentProjectItem)
    {
      foreach (ProjectItem item in projectItems)
      {
        // Only items whose Kind equals this GUID become Folder nodes. Files and other items are
        // skipped, and their children are never visited.
        if (item.Kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}")
        {
          OutputProjectItem folderItem = new OutputProjectItem();
          folderItem.Name = item.Name;
          folderItem.Type = OutputProjectItemType.Folder;
          folderItem.Parent = parentProjectItem;
          if (item.ProjectItems != null)
            FillFolders(item.ProjectItems, folderItem);
          parentProjectItem.SubItems.Add(folderItem);
        }
      }

    }

    /// <summary>
    /// ThreadStatic gives each thread its own counter. The initializer runs on only one thread,
    /// which does no harm here because an int already defaults to zero.
    /// </summary>
    [ThreadStatic]
    static int _resolvingAssembliesCounter = 0;

    /// <summary>
    /// Limits nesting on one thread to two calls; a third nested call, such as one raised while
    /// LoadFrom is loading, returns null at once. Any exception is swallowed and yields null. The
    /// finally block keeps the counter balanced on every path.
    /// </summary>
    public Assembly ResolveReferencedAssembly(string assemblyName)
    {
      _resolvingAssembliesCounter++;
      try
      {
        if (_resolvingAssembliesCounter > 2)
          return null;

        string fileName = GetReferencedAssemblyPath(assemblyName);
        if (!string.IsNullOrEmpty(fileName))
        {
          Assembly loadedAssembly = Assembly.LoadFrom(fileName);
          if (loadedAssembly != null)
            return loadedAssembly;
        }
      }
      catch { }
      finally
      {
        _resolvingAssembliesCounter--;
      }

      return null;
    }

    public string GetReferencedAssemblyPath(string assemblyName)
    {
      if (String.IsNullOrEmpty(assemblyName))
        return null;

      VSMSBuildReference[] references = GetReferencedAssemblies();
      if (references == null)
        return null;

      VSMSBuildReference reference = references.FirstOrDefault(a =>
        String.Equals(a.Name, assemblyName, StringComparison.InvariantCultureIgnoreCase));

      if (reference == null)
        reference = references.FirstOrDefault(a =>
          String.Equals(a.FullName, assemblyName, StringComparison.InvariantCultureIgnoreCase));

      if (reference == null)
      {
        int indexOfComma = assemblyName.IndexOf(",");
        // A name that starts with a comma is not trimmed, so only the two exact comparisons apply
        // to it.
        if (indexOfComma > 0)
        {
          var shortAssemblyName = assemblyName.Substring(0, indexOfComma);
          reference = references.FirstOrDefault(a =>
            String.Equals(a.Name, shortAssemblyName, StringComparison.InvariantCultureIgnoreCase));
        }
      }

      if (reference != null)
        return reference.Location;

      return null;
    }

    public string[] GetReferencedAssemblyPaths()
    {
      return GetReferencedAssemblies().Select(a => a.Location).ToArray();
    }

    /// <summary>
    /// Returns null when there is no active project, when it is a shared project, or when
    /// DevartProjectHelper gives no VS project. Otherwise it returns every reference of that
    /// project as an array.
    /// </summary>
    private VSMSBuildReference[] GetReferencedAssemblies()
    {
      Project project = GetActiveVSProject();
      if (project == null)
        return null;

      if (DevartProjectHelper.IsSharedProject(project))
        return null;

      var vsProject = DevartProjectHelper.GetVSProject(project);
      if (vsProject == null)
        return null;

      return vsProject.GetAllReferences().ToArray();
    }

    /// <summary>
    /// First looks among the top-level solution projects for one that holds the model file,
    /// comparing each model item's first file name case-insensitively. When found, it returns the
    /// directory of that project's FullPath property. Otherwise it falls back to the active
    /// project, and it returns an empty string when neither is available.
    /// </summary>
    public string GetModelProjectDirectory(string fullModelFileName)
    {
      foreach (Project prj in _dte.Solution.Projects)
      {
        if (prj.Object != null &&
          !DevartProjectHelper.IsSharedProject(prj))
        {
          List<ProjectItem> modelProjectItems = prj.GetModelProjectItems();

          foreach (ProjectItem modelProjectItem in modelProjectItems)
          {
            if (String.Compare(modelProjectItem.FileNames[0], fullModelFileName, true) == 0)
            {
              return Path.GetDirectoryName(prj.Properties.Item("FullPath").Value as string);
            }
          }
        }
      }

      Project project = GetActiveVSProject();
      if (project != null && !DevartProjectHelper.IsSharedProject(project))
      {
        return Path.GetDirectoryName(project.Properties.Item("FullPath").Value as string);
      }

      return "";
    }

    /// <summary>
    /// Returns null when there is no active project, when it is a shared project, or when
    /// DevartProjectHelper reports that it supports references storage. In every other case it asks
    /// the VS project for its configuration file path.
    /// </summary>
    public string GetConfigurationFile()
    {
      Project project = this.GetActiveVSProject();
      if (project == null || DevartProjectHelper.IsSharedProject(project) || DevartProjectHelper.SupportsReferencesStorage(project))
        return null;

      var vsProject = DevartProjectHelper.GetVSProject(project);
      return vsProject.GetConfigurationFilePath();
    }

    /// <summary>
    /// All three .NET Core checks start from SupportsReferencesStorage on the active project; is
    /// Project is false for null, so no active project gives false. The other two checks split the
    /// result into SDK-based projects and projects that are not SDK-based.
    /// </summary>
    public bool IsNetCoreProject()
    {
      return GetActiveVSProject() is Project project && DevartProjectHelper.SupportsReferencesStorage(project);
    }

    public bool IsNetCoreOldProjectJsonProject()
    {
      Project project = GetActiveVSProject();
      return project is Project && DevartProjectHelper.SupportsReferencesStorage(project) && !DevartProjectHelper.IsNetCoreSdkBasedProject(project);
    }

    public bool IsNetCoreSdkBasedProject()
    {
      Project project = GetActiveVSProject();
      return project is Project && DevartProjectHelper.SupportsReferencesStorage(project) && DevartProjectHelper.IsNetCoreSdkBasedProject(project);
    }

    /// <summary>
    /// Takes the first entry of DTE.ActiveSolutionProjects. It returns null when that array is
    /// empty or when the project's Object is null.
    /// </summary>
    private Project GetActiveVSProject()
    {
      object[] activeSolutionProjects = (object[])_dte.ActiveSolutionProjects;
      if (activeSolutionProjects.Length == 0)
        return null;

      Project project = (Project)activeSolutionProjects[0];

      if (project.Object == null)
        return null;

      return project;
    }

    /// <summary>
    /// Always returns false; nothing in the project is consulted.
    /// </summary>
    public bool IsNullableReferenceTypes()
    {
      return false;
    }

  }
}
