using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using VSLangProj;
using VsWebSite;

namespace Devart.Common.Vs
{
  /// <summary>
  /// The settings of a project that generated code depends on, by the project's kind: its
  /// configuration file and its assembly references.
  /// </summary>
  internal abstract class ProjectPropertiesWrapper
  {
    protected abstract string ProjectFolder { get; }

    protected virtual string ConfigFileName { get { return "App.config"; } }

    /// <summary>The project's configuration file (created when it is saved, if it does not exist).</summary>
    public Configuration GetAppConfig()
    {
      ExeConfigurationFileMap map = new ExeConfigurationFileMap();
      map.ExeConfigFilename = Path.Combine(ProjectFolder, ConfigFileName);
      return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
    }

    public abstract ReferencesWrapper GetReferencesWrapper();
  }

  /// <summary>A project's assembly references.</summary>
  internal abstract class ReferencesWrapper
  {
    public abstract IEnumerable<string> GetRequiredReferences();

    /// <summary>Adds a reference by assembly name or path.</summary>
    public abstract void AddRequiredReference(string reference);
  }

  /// <summary>A C# or VB project.</summary>
  internal class ClrProjectPropertiesWrapper : ProjectPropertiesWrapper
  {
    private readonly VSProject project;

    public ClrProjectPropertiesWrapper(VSProject project)
    {
      this.project = project;
    }

    protected override string ProjectFolder { get { return Path.GetDirectoryName(project.Project.FullName); } }

    public override ReferencesWrapper GetReferencesWrapper()
    {
      return new VSProjectReferences(project.References);
    }

    private class VSProjectReferences : ReferencesWrapper
    {
      private readonly References references;

      public VSProjectReferences(References references)
      {
        this.references = references;
      }

      public override IEnumerable<string> GetRequiredReferences()
      {
        foreach (Reference reference in references)
          yield return reference.Name;
      }

      public override void AddRequiredReference(string reference)
      {
        references.Add(reference);
      }
    }
  }

  /// <summary>A web application project: its configuration file is Web.config.</summary>
  internal class WebApplicationPropertiesWrapper : ClrProjectPropertiesWrapper
  {
    public WebApplicationPropertiesWrapper(VSProject project)
      : base(project)
    {
    }

    protected override string ConfigFileName { get { return "Web.config"; } }
  }

  /// <summary>An ASP.NET MVC project, a web application.</summary>
  internal class MvcProjectPropertiesWrapper : WebApplicationPropertiesWrapper
  {
    public MvcProjectPropertiesWrapper(VSProject project)
      : base(project)
    {
    }
  }

  /// <summary>A web site project: Web.config in the site's folder, references through the site.</summary>
  internal class WebSitePropertiesWrapper : ProjectPropertiesWrapper
  {
    private readonly VSWebSite webSite;

    public WebSitePropertiesWrapper(VSWebSite webSite)
    {
      this.webSite = webSite;
    }

    protected override string ProjectFolder { get { return webSite.Project.FullName.TrimEnd('\\', '/'); } }

    protected override string ConfigFileName { get { return "Web.config"; } }

    public override ReferencesWrapper GetReferencesWrapper()
    {
      return new WebSiteReferences(webSite.References);
    }

    private class WebSiteReferences : ReferencesWrapper
    {
      private readonly AssemblyReferences references;

      public WebSiteReferences(AssemblyReferences references)
      {
        this.references = references;
      }

      public override IEnumerable<string> GetRequiredReferences()
      {
        foreach (AssemblyReference reference in references)
          yield return reference.Name;
      }

      public override void AddRequiredReference(string reference)
      {
        references.AddFromGAC(reference);
      }
    }
  }
}
