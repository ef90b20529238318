using System.Collections.Generic;
using System.ComponentModel.Design;
using EnvDTE;

namespace Devart.Common.Design
{
  /// <summary>
  /// A Visual Studio project (EnvDTE.Project) as an IIdeProject.
  /// </summary>
  public class VsIdeProject : IIdeProject, System.IServiceProvider
  {
    private const string VbProjectKind = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
    private const string CsProjectKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
    private readonly Project project;

    public VsIdeProject(Project project)
    {
      this.project = project;
    }

    public Project Project { get { return project; } }

    /// <summary>The wizards reach the EnvDTE project through this.</summary>
    public object GetService(System.Type serviceType)
    {
      return serviceType == typeof(Project) ? project : null;
    }

    public string Name { get { return project.Name; } }

    public DotNetLanguage Language
    {
      get
      {
        string kind = project.Kind == null ? "" : project.Kind.ToUpperInvariant();
        if (kind == CsProjectKind)
          return DotNetLanguage.CSharp;
        if (kind == VbProjectKind)
          return DotNetLanguage.VisualBasic;
        return DotNetLanguage.Unknown;
      }
    }

    public string DefaultNamespace
    {
      get { return (string)project.Properties.Item("DefaultNamespace").Value; }
    }

    public string Path { get { return project.FullName; } }

    public System.Collections.IEnumerable Items
    {
      get
      {
        List<IIdeProjectItem> items = new List<IIdeProjectItem>();
        foreach (ProjectItem item in project.ProjectItems)
          items.Add(new VsIdeProjectItem(item));
        return items;
      }
    }

    public string[] GetFiles()
    {
      List<string> files = new List<string>();
      AddFiles(project.ProjectItems, files);
      return files.ToArray();
    }

    private static void AddFiles(ProjectItems items, List<string> files)
    {
      if (items == null)
        return;
      foreach (ProjectItem item in items)
      {
        if (item.Kind == Constants.vsProjectItemKindPhysicalFile)
          files.Add(item.get_FileNames(1));
        AddFiles(item.ProjectItems, files);
      }
    }

    public void AddReference(string assemblyName)
    {
      VSLangProj.VSProject vsProject = project.Object as VSLangProj.VSProject;
      if (vsProject != null && vsProject.References.Find(assemblyName.Split(',')[0]) == null)
        vsProject.References.Add(assemblyName);
    }

    /// <summary>
    /// The project selected in the IDE (the first of the active solution projects), the designer
    /// host of the active window when it is a designer, and the active document's name.
    /// </summary>
    public static void GetCurrentProject(DTE dte, out IDesignerHost designerHost, out IIdeProject project, out string documentName)
    {
      designerHost = null;
      project = null;
      documentName = null;
      if (dte == null)
        return;
      object[] projects = dte.ActiveSolutionProjects as object[];
      if (projects != null && projects.Length > 0)
        project = new VsIdeProject((Project)projects[0]);
      if (dte.ActiveWindow != null)
        designerHost = dte.ActiveWindow.Object as IDesignerHost;
      if (dte.ActiveDocument != null)
        documentName = dte.ActiveDocument.Name;
    }
  }
}
