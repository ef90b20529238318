// Stand-in for the model designer's new-model wizard as Visual Studio's add-item wizards (017) run it:
// the wizard over a new model, its package page (the NuGet packages the model needs, filled by the
// caller's handlers and checkers), the framework check, identifier names, and the designer's
// configuration sections with the NuGet versions and feeds of the ORMs' provider packages. The
// wizard shows no pages here: it runs them in order over the model as the caller set it up.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Text;

namespace EntityDeveloper
{
  public delegate void WizardPageEventHandler(object sender, WizardPageEventArgs e);

  /// <summary>The package page: the model (Data), the packages to install (Settings) and whether they can be.</summary>
  public class WizardPageEventArgs : EventArgs
  {
    public WizardPageEventArgs(object data) { Data = data; }
    public object Data { get; }
    public List<NetPackageDescriptor> Settings { get; } = new List<NetPackageDescriptor>();
    public bool CanGoNext { get; set; } = true;
  }

  /// <summary>The new-model wizard: Starting when its pages begin, Finished after the last one.</summary>
  public class Wizard
  {
    public Wizard(ContextModel model) { Model = model; }

    public ContextModel Model { get; }
    public event WizardPageEventHandler Starting;
    public event WizardPageEventHandler Finished;

    /// <summary>Runs the pages: the package page's handlers see it when the wizard starts and when it finishes.</summary>
    public void Run()
    {
      var page = new WizardPageEventArgs(Model);
      Starting?.Invoke(this, page);
      RunPages(page);
      Finished?.Invoke(this, page);
    }

    /// <summary>The model's own pages: its templates are the ORM's predefined ones when it has none.</summary>
    protected virtual void RunPages(WizardPageEventArgs page)
    {
      if (Model.Settings.Templates.Count == 0)
        foreach (TemplateInfo t in Model.Descriptor.GetPredefinedTemplates())
          Model.Settings.AddTemplate(new ModelTemplate(t.DisplayName, t.Name, Model) { Description = t.Description });
    }
  }

  public delegate void ModelFrameworkChecker(object sender, FrameworkCheckResult result);

  /// <summary>What the framework check found for a model: the packages it needs, and whether the ORM's types failed to load.</summary>
  public class FrameworkCheckResult
  {
    public FrameworkCheckResult(ContextModel model, bool hasNotLoadedTypes) { Model = model; HasNotLoadedTypes = hasNotLoadedTypes; }
    public ContextModel Model { get; }
    public bool HasNotLoadedTypes { get; }
    public List<NetPackageDescriptor> PackageInfos { get; } = new List<NetPackageDescriptor>();
    public bool CanInstallPackages { get; set; }
  }

  /// <summary>A package of the framework check: listed on the package page, installed unless SkipInstall.</summary>
  public class FrameworkPackageCheckResult : NetPackageDescriptor
  {
    public string PackageName { get => GetPackageId(); set => SetPackageId(value); }
    public string PackageVersion { get => GetPackageDefaultVersion(); set => SetPackageDefaultVersion(value); }
    public string PackageSource { get => GetPackageSource(); set => SetPackageSource(value); }
    public bool ShowPackageVersion { get; set; }
    public bool SkipInstall { get; set; }
    public bool SkipPackageReferenceSaving { get; set; }
  }

  /// <summary>
  /// The add-item wizard of the ORMs with a framework check: after the model's pages the checkers list
  /// the packages; the page keeps those not marked SkipInstall for installing, and
  /// when the ORM's runtime types failed to load, the info channels get that list.
  /// </summary>
  public class EdAddItemWizard : Wizard
  {
    readonly List<ModelFrameworkChecker> checkers = new List<ModelFrameworkChecker>();
    readonly List<ModelFrameworkChecker> infoChannels = new List<ModelFrameworkChecker>();

    public EdAddItemWizard(ContextModel model) : base(model) { }

    public void AddChecker(ModelFrameworkChecker checker) => checkers.Add(checker);
    public void RemoveChecker(ModelFrameworkChecker checker) => checkers.Remove(checker);
    public void AddNotLoadedTypesInfoChannel(ModelFrameworkChecker channel) => infoChannels.Add(channel);
    public void RemoveInfoChannel(ModelFrameworkChecker channel) => infoChannels.Remove(channel);

    protected override void RunPages(WizardPageEventArgs page)
    {
      base.RunPages(page);
      var result = new FrameworkCheckResult(Model, !Model.Descriptor.RuntimeTypesLoad(Model));
      foreach (ModelFrameworkChecker checker in checkers.ToList())
        checker(this, result);
      result.PackageInfos.RemoveAll(p => (p as FrameworkPackageCheckResult)?.SkipInstall == true);
      if (result.HasNotLoadedTypes)
        foreach (ModelFrameworkChecker channel in infoChannels.ToList())
          channel(this, result);
    }
  }

  public partial class ModelDescriptor
  {
    /// <summary>The assembly of the ORM's runtime types a model of it needs (from the model, as it may depend on its provider).</summary>
    internal Func<ContextModel, string> runtimeAssembly;

    /// <summary>Whether the ORM's runtime assembly loads in this process.</summary>
    public bool RuntimeTypesLoad(ContextModel model)
    {
      string name = runtimeAssembly?.Invoke(model);
      if (string.IsNullOrEmpty(name))
        return false;
      try
      {
        return Assembly.Load(name) != null;
      }
      catch (System.IO.IOException)
      {
        return false;
      }
    }
  }

  /// <summary>Names usable as identifiers (or dotted namespaces) of the generated code.</summary>
  public static class NamesValidator
  {
    /// <summary>"My App.Data-1" gives "My_App.Data_1"; a part that starts with a digit gets a leading underscore.</summary>
    public static string GetValidIdentifier(string name)
    {
      if (string.IsNullOrEmpty(name))
        return name;
      return string.Join(".", name.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select(part =>
      {
        var sb = new StringBuilder(part.Length + 1);
        foreach (char c in part)
          sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
        if (sb.Length == 0 || char.IsDigit(sb[0]))
          sb.Insert(0, '_');
        return sb.ToString();
      }));
    }
  }
}

namespace EntityDeveloper.EntityFramework
{
  public static class EntityFrameworkModelDescriptor
  {
    /// <summary>Entity Framework 6 (the EntityFramework assembly, 6.0 or later) loads in this process.</summary>
    public static bool IsFramework6Installed
    {
      get
      {
        try
        {
          return Assembly.Load("EntityFramework").GetName().Version.Major >= 6;
        }
        catch (System.IO.IOException)
        {
          return false;
        }
      }
    }
  }
}

namespace EntityDeveloper.Configuration
{
  /// <summary>The NuGet version and feed of each database's provider package, as the designer's configuration gives them.</summary>
  public class ProviderPackagesSection : ConfigurationSection
  {
    string Get(string name) => (string)this[name];

    [ConfigurationProperty("oracleNugetVersion")] public string OracleNugetVersion => Get("oracleNugetVersion");
    [ConfigurationProperty("oracleNugetSource")] public string OracleNugetSource => Get("oracleNugetSource");
    [ConfigurationProperty("mySqlNugetVersion")] public string MySqlNugetVersion => Get("mySqlNugetVersion");
    [ConfigurationProperty("mySqlNugetSource")] public string MySqlNugetSource => Get("mySqlNugetSource");
    [ConfigurationProperty("pgSqlNugetVersion")] public string PgSqlNugetVersion => Get("pgSqlNugetVersion");
    [ConfigurationProperty("pgSqlNugetSource")] public string PgSqlNugetSource => Get("pgSqlNugetSource");
    [ConfigurationProperty("sqliteNugetVersion")] public string SQLiteNugetVersion => Get("sqliteNugetVersion");
    [ConfigurationProperty("sqliteNugetSource")] public string SQLiteNugetSource => Get("sqliteNugetSource");
  }
}

namespace EntityDeveloper.EntityFramework.Configuration
{
  /// <summary>Section entityDeveloper/EntityFramework.</summary>
  public class EntityConfigurationSection : EntityDeveloper.Configuration.ProviderPackagesSection { }
}

namespace EntityDeveloper.EntityFrameworkCore.Configuration
{
  /// <summary>Section entityDeveloper/EFCore.</summary>
  public class EntityConfigurationSection : EntityDeveloper.Configuration.ProviderPackagesSection { }
}

namespace EntityDeveloper.Linq.Configuration
{
  /// <summary>Section entityDeveloper/DevartLinqConnect; it also names the SQL Server package's version.</summary>
  public class LinqConnectConfigurationSection : EntityDeveloper.Configuration.ProviderPackagesSection
  {
    [ConfigurationProperty("sqlServerNugetVersion")] public string SQLServerNugetVersion => (string)this["sqlServerNugetVersion"];
  }
}
