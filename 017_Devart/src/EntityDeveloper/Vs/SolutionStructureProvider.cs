/*
 * Bridges Entity Developer to the Visual Studio solution through the DTE. It builds a tree of
 * solution folders, projects and physical folders, shows it in a picker, and turns the selection
 * into an output project plus a backslash-joined folder path. It resolves assembly names against
 * the references of the active project, which is the first entry of ActiveSolutionProjects. For
 * .NET SDK projects it swaps reference-only assemblies for implementation assemblies from the
 * NuGet layout or cache before loading. Other members answer questions about that active project:
 * its directory, its config file, its .NET Core style, and whether nullable reference types are
 * on.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using EntityDeveloper;
using EntityDeveloper.Addin;
using EntityDeveloper.Dialogs;
using EntityDeveloper.SourceControl;
using EntityDeveloper.TemplateEngine;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;
using Constants = EnvDTE.Constants;
using Devart.Common.Design;
using Devart.Common.Vs;

namespace Devart.EntityDeveloper.Vs {
  public class SolutionStructureProvider : ISolutionStructureProvider {
    private EnvDTE.DTE _dte;
    /// <summary>
    /// Used only to ask whether the caller is on the UI thread before the unloaded-project check.
    /// </summary>
    private JoinableTaskFactory _joinableTaskFactory;

    public SolutionStructureProvider(EnvDTE.DTE dte, JoinableTaskFactory joinableTaskFactory) {
      _dte = dte;
      _joinableTaskFactory = joinableTaskFactory;
    }

    /// <summary>
    /// Shows the folder picker and fills outputInfo from the choice; returns true after OK and
    /// false when the dialog is cancelled.
    /// </summary>
    public bool GetSolution(OutputInfo outputInfo) {
      // The root node is named after the solution file without its extension, e.g.
      // "C:\src\Shop.sln" gives "Shop". The dialog may return this node.
      var projItem = new OutputProjectItem();
      projItem.Name = Path.GetFileNameWithoutExtension(_dte.Solution.FullName);
      FillProjects(_dte.Solution.Projects, projItem);

      var dialog = new SelectProjectFolderForm();
      dialog.RootItem = projItem;
      if(dialog.ShowDialog() == DialogResult.OK) {
        var selectedItem = dialog.SelectedItem;
        // Selections of a solution folder or the root match no case. They still return true and
        // leave outputInfo unchanged.
        switch(selectedItem.Type) {
          case OutputProjectItemType.Project:
            outputInfo.Project = selectedItem.Name;
            outputInfo.ProjectFolder = string.Empty;
            break;

          case OutputProjectItemType.ProjectFolder:
            outputInfo.Project = string.Empty;
            // Walks up through nested folders, prepending each name. E.g. project "Data" >
            // "Models" > "Gen", with "Gen" selected, builds "Models\Gen", and Project becomes
            // "Data".
            var projectFolder = new StringBuilder(selectedItem.Name);
            while(selectedItem.Parent != null && selectedItem.Parent.Type == OutputProjectItemType.ProjectFolder) {
              projectFolder.Insert(0, string.Format("{0}\\", selectedItem.Parent.Name));
              selectedItem = selectedItem.Parent;
            }
            outputInfo.ProjectFolder = projectFolder.ToString();

            // Project is filled only when the topmost folder sits directly under a project node;
            // otherwise it stays empty.
            if(selectedItem.Parent != null && selectedItem.Parent.Type == OutputProjectItemType.Project) {
              outputInfo.Project = selectedItem.Parent.Name;
            }
            break;
        }
        return true;
      }

      return false;
    }

    public void FillProjects(EnvDTE.Projects projects, OutputProjectItem parentProjectItem) {
      foreach(EnvDTE.Project project in projects) {
        FillProject(project, parentProjectItem);
      }
    }

    /// <summary>
    /// Solution folders recurse only through items that expose a SubProject, so their loose files
    /// are dropped. Any other project kind gets its physical-folder subtree. The node is added to
    /// its parent after its children are filled.
    /// </summary>
    public void FillProject(EnvDTE.Project project, OutputProjectItem parentProjectItem) {
      var projItem = new OutputProjectItem();
      projItem.Name = project.Name;
      projItem.Parent = parentProjectItem;
      if(project.Kind == EnvDTE80.ProjectKinds.vsProjectKindSolutionFolder) {
        projItem.Type = OutputProjectItemType.SolutionFolder;
        if(project.ProjectItems != null) {
          foreach(EnvDTE.ProjectItem projectItem in project.ProjectItems) {
            if(projectItem.SubProject != null) {
              FillProject(projectItem.SubProject, projItem);
            }
          }
        }
      } else {
        projItem.Type = OutputProjectItemType.Project;
        if(project.ProjectItems != null) {
          FillFolders(project.ProjectItems, projItem);
        }
      }

      parentProjectItem.SubItems.Add(projItem);
    }

    /// <summary>
    /// Only physical folders become nodes, and files are skipped. Recursion follows folder nesting
    /// to any depth.
    /// </summary>
    public void FillFolders(EnvDTE.ProjectItems projectItems, OutputProjectItem parentProjectItem) {
      foreach(EnvDTE.ProjectItem projectItem in projectItems) {
        if(projectItem.Kind == Constants.vsProjectItemKindPhysicalFolder) {
          var projItem = new OutputProjectItem();
          projItem.Name = projectItem.Name;
          projItem.Type = OutputProjectItemType.ProjectFolder;
          projItem.Parent = parentProjectItem;
          if(projectItem.ProjectItems != null) {
            FillFolders(projectItem.ProjectItems, projItem);
          }

          parentProjectItem.SubItems.Add(projItem);
        }
      }
    }

    /// <summary>
    /// Per-thread depth of nested ResolveReferencedAssembly calls. Each thread counts separately,
    /// so concurrent resolutions on other threads don't count toward the limit.
    /// </summary>
    [ThreadStatic]private static int resolveNestingLevel;

    public Assembly ResolveReferencedAssembly(string assemblyName) {
      // Incremented before the try so the finally always undoes it, including on the early null
      // return. Depth 1 and 2 proceed, and a third nested call on the same thread returns null at
      // once.
      resolveNestingLevel++;

      try {
        if(resolveNestingLevel > 2)
          return null;

        var assemblyPath = GetReferencedAssemblyPath(assemblyName);
        if(!string.IsNullOrEmpty(assemblyPath)) {
          // Only paths under these directories are treated as non-loadable. Substitution happens
          // only for SDK-based .NET Core projects; otherwise the path is loaded as found.
          if(assemblyPath.Contains(@"\ref\") || assemblyPath.Contains(@"\lib\netcoreapp") || assemblyPath.Contains(@"\lib\netstandard2.1")|| assemblyPath.Contains(@"\lib\net5")) {
            // ref assembly can not be loaded. Try to find corresponding implementation assembly
            if(IsNetCoreSdkBasedProject()) {
              try {
                // Shared-framework pack layout: <pack>.Ref\<version>\ref\<tf>\file. The name
                // checks below must all pass, or the path is left unchanged.
                if(assemblyPath.Contains(@"\dotnet\packs\")) {
                  // C:\Program Files\dotnet\packs\Microsoft.AspNetCore.App.Ref\3.1.14\ref\netcoreapp3.1\Microsoft.AspNetCore.Mvc.Abstractions.dll
                  var file = new FileInfo(assemblyPath);
                  var refDir = file.Directory.Parent;//  ...\target_version\ref
                  if(refDir != null && refDir.Name == "ref") {

                    var versionDir = refDir.Parent;
                    if(versionDir != null) {
                      var packDir = versionDir.Parent;
                      if(packDir != null && packDir.Name.EndsWith(".Ref")) {
                        var packName = packDir.Name.Substring(0, packDir.Name.Length - ".Ref".Length); // strip off the ".Ref". It must be Microsoft.NETCore.App or Microsoft.AspNetCore.App
                        if(packName == "Microsoft.NETCore.App" || packName == "Microsoft.AspNetCore.App") {
                          // The NuGet cache is looked up by the file name without extension. The
                          // newest assembly matching the reference assembly's version is
                          // preferred, then any version, and the path is unchanged if neither has
                          // a path.
                          var package = NuGetCache.GetPackageByAssemblyName(Path.GetFileNameWithoutExtension(file.Name));
                          if(package != null) {
                            
                            var info = SafeAssemblyLoader.GetAssemblyVersion(assemblyPath);
                            var assemblyInfo = package.GetLatestAssemblyByAssemblyVersion(info, true);
                            if(string.IsNullOrEmpty(assemblyInfo.AssemblyPath)) {
                              // if not found try any version
                              assemblyInfo = package.GetLatestAssembly(true);
                            }

                            if(!string.IsNullOrEmpty(assemblyInfo.AssemblyPath)) {
                              assemblyPath = assemblyInfo.AssemblyPath;
                            }
                          }
                        }
                      }
                    }
                  }
                } else {
                  // NuGet package layout: <package>\ref|lib\<tf>\file. Substitutes are looked for
                  // under <package>\lib only.
                  var file = new FileInfo(assemblyPath);
                  var dfInfo = file.Directory; // directory with target framework files <package dir>\ref\net45
                  var tf = dfInfo.Name; // target framework
                  var tfParent = dfInfo.Parent; // parent to target framework directory  <package dir>\ref
                  if(tfParent != null) {
                    if((tfParent.Name == "ref" || tfParent.Name=="lib")) {
                      var packageDir = tfParent.Parent; // package directory <package dir>
                      if(packageDir != null) {
                        var libDir = Path.Combine(packageDir.FullName, "lib");
                        if(Directory.Exists(libDir)) {
                          var found = false;
                          // ref has the same tf as lib, so check it first
                          if(tfParent.Name == "ref") {
                            // The same target framework under lib is tried only for
                            // netstandard2.0, netstandard1.x and net4* references.
                            if(tf == "netstandard2.0" || tf.StartsWith("netstandard1.") || tf.StartsWith("net4")) {
                              // let's try the same
                              var libFileName = Path.Combine(packageDir.FullName, "lib", tf, file.Name);
                              if(File.Exists(libFileName)) {
                                assemblyPath = libFileName;
                                found = true;
                              }
                            }
                          }

                          if(!found) {
                            // It's .Net specific assembly try to load .Net Standard assembly
                            foreach(var tfStandard in new[] { "netstandard2.0", "netstandard1.6", "netstandard1.5", "netstandard1.4", "netstandard1.3", "netstandard1.2", "netstandard1.1", "netstandard1.0" }) {
                              var libFileName = Path.Combine(packageDir.FullName, "lib", tfStandard, file.Name);
                              if(File.Exists(libFileName)) {
                                assemblyPath = libFileName;
                                found = true;
                                break;
                              }
                            }
                          }

                          // MySql.Data always enters this branch, so a net4* file overrides any
                          // match found above.
                          if(!found || assemblyName=="MySql.Data") {
                            // try full .Net files MySQL.Data. It has dependencies to the full .Net assemblies
                            var libDirInfo = new DirectoryInfo(libDir);
                            // Sorting is by string, which orders these names by version, e.g.
                            // "net48" > "net472" > "net45".
                            var lastNetLib = libDirInfo.EnumerateDirectories("net4*").OrderByDescending(k=>k.Name).FirstOrDefault(); // this gets the highest version
                            if(lastNetLib != null) {
                              var lastTf = lastNetLib.FullName;
                              // lastTf is an absolute path, and Path.Combine discards earlier
                              // segments when a later one is rooted, so this yields
                              // lastTf\file.Name.
                              var libFileName = Path.Combine(packageDir.FullName, "lib", lastTf, file.Name);
                              if(File.Exists(libFileName)) {
                                assemblyPath = libFileName;
                                found = true;
                              }
                            }

                          }

                          // Only for Oracle.ManagedDataAccess references under lib\netstandard2.1:
                          // the cache's newest assembly of any version is taken.
                          if(!found && assemblyName == "Oracle.ManagedDataAccess" && assemblyPath.Contains(@"\lib\netstandard2.1")) {
                            // It's neither netstandard2.1 nor netcoreapp3.1
                            // Let's try with version ignore
                            var package = NuGetCache.GetPackageByAssemblyName(assemblyName);
                            if(package != null) {
                              var assemblyInfo = package.GetLatestAssembly(true);
                              if(!string.IsNullOrEmpty(assemblyInfo.AssemblyPath)) {
                                assemblyPath = assemblyInfo.AssemblyPath;
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              } catch {
                // Don't care
              }
            }
          }
          // Load failures reach the outer catch, and the method then returns null.
          var res= Assembly.LoadFrom(assemblyPath);
          if(res != null)
            return res;
        }

      } catch {
      } finally {
        resolveNestingLevel--;
      }

      return null;
    }

    public string GetReferencedAssemblyPath(string assemblyName) {
      if(string.IsNullOrEmpty(assemblyName))
        return null;

      var references = GetProjectReferences();
      if(references == null)
        return null;

      var assemblyReference = references.FirstOrDefault(r => string.Equals(r.Name, assemblyName, StringComparison.InvariantCultureIgnoreCase));
      if(assemblyReference == null) {
        assemblyReference = references.FirstOrDefault(r => string.Equals(r.FullName, assemblyName, StringComparison.InvariantCultureIgnoreCase));
        if(assemblyReference == null) {
          // E.g. "Microsoft.Data.ConnectionUI.Dialog, Version=17.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"
          var index = assemblyName.IndexOf(",");
          if(index > 0) {
            var shortAssemblyName = assemblyName.Substring(0, index);
            assemblyReference = references.FirstOrDefault(r => string.Equals(r.Name, shortAssemblyName, StringComparison.InvariantCultureIgnoreCase));
          }
        }
      }

      if(assemblyReference != null)
        return assemblyReference.Location;

      return null;
    }

    /// <summary>
    /// Returns an empty array, not null, when references can't be read.
    /// </summary>
    public string[] GetReferencedAssemblyPaths() {
      var references = GetProjectReferences();
      if(references == null)
        return new string[0];

      return references.Select(r => r.Location).ToArray();
    }

    /// <summary>
    /// Returns null when there is no usable active project, when it is unloaded while on the main
    /// thread, or when it has no VsProject.
    /// </summary>
    private VsReference[] GetProjectReferences() {
      var activeProject = GetActiveProject();
      if(activeProject == null)
        return null;

      if(_joinableTaskFactory.Context.IsOnMainThread && activeProject.IsUnloaded())
        return null; // Fixes dead-lock (E.g. when loading vcxproj)

      var vsProject = activeProject.GetVsProject();
      if(vsProject == null)
        return null;

      return vsProject.GetReferences().ToArray();
    }

    /// <summary>
    /// First scans every loaded project for a model item whose first file name equals
    /// fullModelFileName, ignoring case, and returns that project's directory. Failing that, it
    /// uses the active project. It returns an empty string when neither applies.
    /// </summary>
    public string GetModelProjectDirectory(string fullModelFileName) {
      foreach(EnvDTE.Project prj in _dte.Solution.Projects) {
        if(prj.Object != null && !prj.IsUnloaded()) {
          foreach(EnvDTE.ProjectItem item in prj.GetModelProjectItems()) {
            if(String.Compare(item.FileNames[0], fullModelFileName, true) == 0)
              return Path.GetDirectoryName(prj.Properties.Item("FullPath").Value as string);
          }
        }
      }

      EnvDTE.Project project = GetActiveProject();
      if(project != null && !project.IsUnloaded())
        return Path.GetDirectoryName(project.Properties.Item("FullPath").Value as string);

      return "";
    }

    /// <summary>
    /// Returns null for .NET Core projects, for unloaded projects, and when there is no active
    /// project.
    /// </summary>
    public string GetConfigurationFile() {
      EnvDTE.Project project = GetActiveProject();
      if(project == null || project.IsUnloaded() || project.GetIsDotNetCore())
        return null;

      return project.GetVsProject().GetConfigurationFile();
    }

    public bool IsNetCoreProject() {
      EnvDTE.Project project = GetActiveProject();
      if(project == null) {
        return false;
      }

      return project.GetIsDotNetCore();
    }

    /// <summary>
    /// True only for .NET Core projects that are not SDK-based; IsNetCoreSdkBasedProject covers the
    /// SDK-based ones.
    /// </summary>
    public bool IsNetCoreOldProjectJsonProject() {
      EnvDTE.Project project = GetActiveProject();
      if(project == null) {
        return false;
      }
      return project.GetIsDotNetCore() && !project.IsNetCoreSdkBased();
    }

    public bool IsNetCoreSdkBasedProject() {
      EnvDTE.Project project = GetActiveProject();
      if(project == null) {
        return false;
      }
      return project.GetIsDotNetCore() && project.IsNetCoreSdkBased();
    }

    /// <summary>
    /// Takes the first entry of ActiveSolutionProjects. Returns null when nothing is selected or
    /// when that project's Object is null.
    /// </summary>
    private EnvDTE.Project GetActiveProject() {
      var activeProjects = _dte.ActiveSolutionProjects as Array;
      if(activeProjects.Length == 0)
        return null;

      var project = activeProjects.GetValue(0) as EnvDTE.Project;
      if(project.Object == null)
        return null;

      return project;
    }

    /// <summary>
    /// Returns false for Visual Studio 2013 or earlier, for an unknown target framework, for a
    /// target below NetCore32, for non-SDK projects and for non-C# projects.
    /// </summary>
    public bool IsNullableReferenceTypes() {
      if(DteFacade.Version <= VsVersion.Vs2013) {
        return false;
      }

      var project = GetActiveProject();
      if(project == null) {
        return false;
      }

      TargetFramework targetFramework;
      if(!project.TryGetTargetFramework(out targetFramework)) {
        return false;
      }

      // Old target framework or a project that is not SDK based
      if(targetFramework < TargetFramework.NetCore32 || !project.IsNetCoreSdkBased()) {
        // For such a project there is no Nullable property which stands for Nullable Reference Types
        return false;
      }

      if(project.CodeModel.Language.GetClrLanguage() != ClrLanguage.CSharp) {
        return false;
      }

      // The property is shown via vsproject.csproj, but DTE.Project has no direct equivalent, so we are forced to check file contents
      try {
        // Plain text search of the lowercased project file. Only the exact
        // "<nullable>enable</nullable>" matches, so whitespace inside the tags gives false. Read
        // errors also give false.
        if(File.ReadAllText(project.FullName).ToLowerInvariant().Contains("<nullable>enable</nullable>")) {
          return true;
        }
      } catch {
      }

      return false;
    }
  }
}
