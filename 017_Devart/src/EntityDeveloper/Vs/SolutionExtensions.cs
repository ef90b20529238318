/*
 * EnvDTE helpers for locating projects and project items in a solution where projects may be
 * nested in solution folders. Solution folders are walked recursively through each item's
 * SubProject. Project lookups match either the exact unique name or, case-insensitively, the
 * display name. FindProjectItem uses those lookups to resolve where a generated file lives
 * relative to its model item, and GetProjects flattens the tree into the real projects.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using Constants = EnvDTE80.ProjectKinds;

namespace Devart.EntityDeveloper.Vs
{
    internal static class SolutionExtensions
    {
        public static Project FindStartupProject(this Solution solution)
        {
            Project startupProject = null;
            if ((solution != null) && (solution.SolutionBuild != null) && (solution.SolutionBuild.StartupProjects != null))
            {
                // Only the first entry of StartupProjects, an array of project unique names, is
                // used; other startup projects are ignored.
                string startupProjectUniqueName = (string)((Array)solution.SolutionBuild.StartupProjects).GetValue(0);
                startupProject = GetProject(solution, startupProjectUniqueName);
            }

            return startupProject;
        }

        /// <summary>
        /// Returns the first project whose unique name equals uniqueName, searching top-level
        /// projects in order, or null if it is not found or either argument is null.
        /// </summary>
        public static Project GetProject(Solution solution, string uniqueName)
        {
            Project project = null;
            if (solution != null && uniqueName != null)
            {
                foreach (object obj in solution.Projects)
                {
                    project = GetSubProject((Project)obj, uniqueName);
                    if (project != null)
                        break;
                }
            }

            return project;
        }

        /// <summary>
        /// The project itself is compared before descending, so a solution folder can match by its
        /// own unique name. Only solution folders are searched inside; the comparison is ordinal
        /// and case-sensitive.
        /// </summary>
        public static Project GetSubProject(Project project, string uniqueName)
        {
            Project result = null;
            if (project != null)
            {
                if (project.UniqueName == uniqueName)
                {
                    result = project;
                }
                else if (project.Kind == Constants.vsProjectKindSolutionFolder)
                {
                    foreach (object obj in project.ProjectItems)
                    {
                        result = GetSubProject(((ProjectItem)obj).SubProject, uniqueName);
                        if (result != null)
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first match in the order of the top-level projects, or null.
        /// </summary>
        public static Project FindProject(this Solution solution, string projectName)
        {
            Project project = null;

            // in Solution Folder we can create "project" namespaces
            foreach (object obj in solution.Projects)
            {
                project = FindProject((Project)obj, projectName);
                if (project != null)
                    break;
            }

            return project;
        }

        /// <summary>
        /// Solution folders are never returned themselves. Only real projects are compared,
        /// ignoring case; for example, "mylib" matches a project named MyLib.
        /// </summary>
        private static Project FindProject(Project project, string projectName)
        {
            Project result = null;

            if (project.Kind == Constants.vsProjectKindSolutionFolder)
            {
                foreach (ProjectItem item in project.ProjectItems)
                {
                    if (item.SubProject != null)
                    {
                        result = FindProject(item.SubProject, projectName);
                        if (result != null)
                            break;
                    }
                }
            }
            else
            {
                if (string.Compare(project.Name, projectName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    result = project;
            }

            return result;
        }

        /// <summary>
        /// Resolves the project item for a generated file. A named target project that cannot be
        /// found yields null. A project folder is then looked up in that project, or in the model's
        /// containing project; a missing folder also yields null. When neither is given, the model
        /// item's siblings are searched.
        /// </summary>
        public static ProjectItem FindProjectItem(this Solution solution, ProjectItem modelProjectItem, global::EntityDeveloper.TemplateEngine.GeneratedFile file)
        {
            ProjectItems projectItems = null;

            Project project = modelProjectItem.ContainingProject;
            if (!string.IsNullOrEmpty(file.OutputInfo.Project))
            {
                project = solution.FindProject(file.OutputInfo.Project);
                if (project == null)
                    return null;

                projectItems = project.ProjectItems;
            }

            if (!string.IsNullOrEmpty(file.OutputInfo.ProjectFolder))
            {
                ProjectItem projectItem = project.FindProjectFolder(file.OutputInfo.ProjectFolder);
                if (projectItem == null)
                    return null;

                projectItems = projectItem.ProjectItems;
            }

            if (projectItems == null)
            {
                // The parent is either the project or a containing item; any other parent leaves
                // projectItems null, and null is returned.
                object parent = modelProjectItem.GetParent();
                if (parent is Project)
                    projectItems = ((Project)parent).ProjectItems;
                else if (parent is ProjectItem)
                    projectItems = ((ProjectItem)parent).ProjectItems;
            }

            if (projectItems == null)
                return null;

            return projectItems.FindProjectItem(file.FileName);
        }

        // helper function
        public static List<Project> GetProjects(this Solution solution)
        {
            // Depth-first over all top-level projects, keeping solution enumeration order and
            // excluding solution folders.
            List<Project> projects = new List<Project>();
            foreach (Project project in solution.Projects)
                GetProjects(projects, project);

            return projects;
        }

        private static void GetProjects(List<Project> projects, Project project)
        {
            // Folder items with no SubProject, such as solution files, are skipped.
            if (project.Kind == Constants.vsProjectKindSolutionFolder)
            {
                foreach (ProjectItem item in project.ProjectItems)
                {
                    if (item.SubProject != null)
                        GetProjects(projects, item.SubProject);
                }
            }
            else
            {
                projects.Add(project);
            }
        }
    }
}
