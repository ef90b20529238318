namespace Devart.Common.Vs
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using Devart.Common.Design;

  /// <summary>An assembly reference of a project: its name, full name and file.</summary>
  internal class VsReference
  {
    public string Name { get; set; }
    public string FullName { get; set; }
    public string Location { get; set; }
  }

  /// <summary>A C# or VB project as its project system object (VSLangProj) gives it.</summary>
  internal class VsProject
  {
    readonly VSLangProj.VSProject project;

    public VsProject(VSLangProj.VSProject project) { this.project = project; }

    public IEnumerable<VsReference> GetReferences()
    {
      foreach (VSLangProj.Reference r in project.References)
        yield return new VsReference
        {
          Name = r.Name,
          FullName = r.Name + ", Version=" + r.Version + ", Culture=" + (string.IsNullOrEmpty(r.Culture) ? "neutral" : r.Culture) +
            ", PublicKeyToken=" + (string.IsNullOrEmpty(r.PublicKeyToken) ? "null" : r.PublicKeyToken.ToLowerInvariant()),
          Location = r.Path,
        };
    }

    public InstalledPackageInfo GetInstalledPackageInfo() => new InstalledPackageInfo(project.Project.FullName);

    /// <summary>The project's App.config or Web.config; null when it has neither.</summary>
    public string GetConfigurationFile()
    {
      EnvDTE.ProjectItem item = global::Devart.EntityDeveloper.Vs.ProjectExtensions.FindProjectItem(project.Project, "App.config")
        ?? global::Devart.EntityDeveloper.Vs.ProjectExtensions.FindProjectItem(project.Project, "Web.config");
      return item == null ? null : item.FileNames[1];
    }
  }

  /// <summary>A NuGet package a project has installed.</summary>
  internal class InstalledPackage
  {
    public string Name { get; set; }
    public Version Version { get; set; }
  }

  /// <summary>The NuGet packages of a project: its packages.config, else the PackageReference items of its project file.</summary>
  internal class InstalledPackageInfo
  {
    readonly string projectFile;

    public InstalledPackageInfo(string projectFile) { this.projectFile = projectFile; }

    public IEnumerable<InstalledPackage> GetPackageInfos()
    {
      if (string.IsNullOrEmpty(projectFile) || !File.Exists(projectFile))
        return Enumerable.Empty<InstalledPackage>();
      string packagesConfig = Path.Combine(Path.GetDirectoryName(projectFile), "packages.config");
      IEnumerable<System.Xml.Linq.XElement> packages = File.Exists(packagesConfig)
        ? System.Xml.Linq.XDocument.Load(packagesConfig).Root.Elements("package").Select(p => new System.Xml.Linq.XElement("p", new System.Xml.Linq.XAttribute("Include", (string)p.Attribute("id")), new System.Xml.Linq.XAttribute("Version", (string)p.Attribute("version"))))
        : System.Xml.Linq.XDocument.Load(projectFile).Descendants().Where(e => e.Name.LocalName == "PackageReference");
      return packages.Select(p => new InstalledPackage
      {
        Name = (string)p.Attribute("Include"),
        Version = ParseVersion((string)p.Attribute("Version") ?? (string)p.Elements().FirstOrDefault(v => v.Name.LocalName == "Version")),
      }).ToList();
    }

    /// <summary>"6.4.4" and "6.5.0-preview1" give 6.4.4 and 6.5.0; no version gives null.</summary>
    static Version ParseVersion(string value)
    {
      Version version;
      return value != null && Version.TryParse(value.Split('-')[0], out version) ? version : null;
    }
  }

  /// <summary>What a project's language service tells of an item's language.</summary>
  internal class ProjectLanguageInfo
  {
    readonly ClrLanguage language;
    public ProjectLanguageInfo(ClrLanguage language) { this.language = language; }
    public ClrLanguage GetLanguage() => language;
  }

  internal class ProjectLanguageProvider
  {
    readonly EnvDTE.Project project;
    public ProjectLanguageProvider(EnvDTE.Project project) { this.project = project; }

    /// <summary>The language of the item's code: C# or VB by the project kind, else by the code model's language.</summary>
    public ProjectLanguageInfo GetLanguageInfo(EnvDTE.ProjectItem item)
    {
      if (project.IsCSProject())
        return new ProjectLanguageInfo(ClrLanguage.CSharp);
      if (project.IsVBProject())
        return new ProjectLanguageInfo(ClrLanguage.Vb);
      string language = null;
      try
      {
        language = project.CodeModel?.Language;
      }
      catch (NotImplementedException)
      {
      }
      return language == null ? null : new ProjectLanguageInfo(language.GetClrLanguage());
    }
  }

  internal static class VsProjectExtensions
  {
    const string UnloadedProjectKind = "{67294A52-A4F0-11D2-AA88-00C04F688DDE}";

    public static bool IsUnloaded(this EnvDTE.Project project) =>
      string.Equals(project.Kind, UnloadedProjectKind, StringComparison.OrdinalIgnoreCase);

    public static VsProject GetVsProject(this EnvDTE.Project project)
    {
      var vsProject = project.Object as VSLangProj.VSProject;
      return vsProject == null ? null : new VsProject(vsProject);
    }

    /// <summary>True for a project file in the SDK style (&lt;Project Sdk="..."&gt;).</summary>
    public static bool IsNetCoreSdkBased(this EnvDTE.Project project)
    {
      try
      {
        return File.Exists(project.FullName) && System.Xml.Linq.XDocument.Load(project.FullName).Root.Attribute("Sdk") != null;
      }
      catch (System.Xml.XmlException)
      {
        return false;
      }
    }

    public static bool IsCSharpOrVBProject(this EnvDTE.Project project) => project.IsCSProject() || project.IsVBProject();

    public static bool IsWebProject(this EnvDTE.Project project) => project.IsWebSiteProject() || ProjectHelper.IsWebApplicationProject(project);

    /// <summary>The project type GUIDs of the project (its flavors), or its kind when it has no flavors.</summary>
    public static string ProjectTypeGuidsString(this EnvDTE.Project project) => ProjectHelper.GetAggregateProjectTypeGuids2(project) ?? project.Kind;

    /// <summary>True when the project holds a model of the designer.</summary>
    public static bool IsModelProject(this EnvDTE.Project project) => global::Devart.EntityDeveloper.Vs.ProjectExtensions.GetModelProjectItems(project).Count > 0;

    /// <summary>Whether a model opened from the project shows its diagram (the user's option; on by default).</summary>
    public static bool ShowDesignerOnOpen(this EnvDTE.Project project)
    {
      object value = Devart.Shell.ServiceManager.Options.GetValue("GeneralOptions", "ShowDesignerOnOpen");
      return !(value is bool) || (bool)value;
    }

    public static ProjectLanguageProvider GetLanguageProvider(this EnvDTE.Project project) => new ProjectLanguageProvider(project);

    /// <summary>The CLR language of a code model language GUID.</summary>
    public static ClrLanguage GetClrLanguage(this string codeModelLanguage)
    {
      if (string.Equals(codeModelLanguage, EnvDTE.CodeModelLanguageConstants.vsCMLanguageCSharp, StringComparison.OrdinalIgnoreCase))
        return ClrLanguage.CSharp;
      if (string.Equals(codeModelLanguage, EnvDTE.CodeModelLanguageConstants.vsCMLanguageVB, StringComparison.OrdinalIgnoreCase))
        return ClrLanguage.Vb;
      return ClrLanguage.Undefined;
    }
  }

  /// <summary>The running Visual Studio, as its automation object tells.</summary>
  internal static class DteFacade
  {
    public static VsVersion Version
    {
      get
      {
        var dte = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
        Version v;
        if (dte != null && System.Version.TryParse(dte.Version, out v))
          return (VsVersion)v.Major;
        return DesignHelper.GetVsVersion();
      }
    }
  }
}
