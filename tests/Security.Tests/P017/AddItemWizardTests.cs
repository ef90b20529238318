using System.Collections.Generic;
using System.IO;
using Devart.EntityDeveloper.Vs;
using EntityDeveloper;
using Microsoft.VisualStudio.TemplateWizard;
using Xunit;

namespace Security.Tests.P017
{
  // Visual Studio adds a model from an ORM's item template, whose WizardExtension names an add-item
  // wizard: the IDE hands the wizard its automation object and the template's parameters, adds the
  // template's model file to the project and tells the wizard of it, then ends the run: the model
  // file holds the new model, and the model is open in the designer.
  public partial class CodeGeneratorTests
  {
    readonly List<string> opened = new List<string>();

    ContextModel AddItem(IWizard wizard, string extension, Dictionary<string, object> projectProperties)
    {
      string modelFile = Path.Combine(dir, "Shop" + extension);
      EnvDTE.ProjectItem item = ModelItem(modelFile, new List<string>(), projectProperties);
      wizard.RunStarted(item.DTE, new Dictionary<string, string> { { "$rootname$", "Shop" + extension }, { "$safeitemname$", "Shop" }, { "$rootnamespace$", "Shop" } },
        WizardRunKind.AsNewItem, new object[0]);
      Assert.False(wizard.ShouldAddProjectItem(Path.Combine("Template", "Shop.view")));
      Assert.True(wizard.ShouldAddProjectItem(Path.Combine("Template", "Shop" + extension)));
      wizard.ProjectItemFinishedGenerating(item);
      wizard.RunFinished();
      Assert.Equal(new[] { modelFile }, opened);
      return EdModelManager.LoadFromFile(modelFile);
    }

    // A .NET Framework 4.8 project with Entity Framework 6 from NuGet: the model targets EF6, and the
    // Entity Framework tool generates its classes at once.
    [Fact]
    public void AnEntityFrameworkModelAddedToAProjectWithEF6TargetsEF6AndIsGenerated()
    {
      File.WriteAllText(Path.Combine(dir, "Shop.csproj"), "<Project ToolsVersion=\"15.0\" />");
      File.WriteAllText(Path.Combine(dir, "packages.config"), "<packages><package id=\"EntityFramework\" version=\"6.4.4\" targetFramework=\"net48\" /></packages>");
      var model = AddItem(new EfAddItemWizard(), ".edml", null);
      var settings = ((global::EntityDeveloper.EntityFramework.EntityContextModel)model).Settings;
      Assert.Equal(global::EntityDeveloper.EntityFramework.EntityFrameworkVersion.v6, settings.EntityFrameworkVersion);
      Assert.Equal(TargetFramework.Net4_5_2, settings.TargetFramework);
      Assert.True(settings.ConnectionStringInAppConfig);
      Assert.Equal("ShopContext", model.Name);
      Assert.Equal(EntityGenerator.CustomToolName, itemProperties["CustomTool"]);
      Assert.True(File.Exists(Path.Combine(dir, "ShopContext.cs")));
    }

    // A .NET Core 3.1 project: EF Core 3, the project's namespace made an identifier, and no app.config
    // for the connection string.
    [Fact]
    public void AnEFCoreModelAddedToANetCoreProjectTakesItsFrameworkAndNamespace()
    {
      var model = AddItem(new EFCoreAddItemWizard(), ".efml", new Dictionary<string, object> {
        { "TargetFrameworkMoniker", ".NETCoreApp,Version=v3.1" }, { "TargetFramework", 0x30001 }, { "DefaultNamespace", "Shop.Data-Layer" }, { "FullPath", dir + Path.DirectorySeparatorChar } });
      var settings = ((global::EntityDeveloper.EntityFrameworkCore.EntityContextModel)model).Settings;
      Assert.Equal(global::EntityDeveloper.EntityFrameworkCore.EntityFrameworkCoreVersion.EntityFrameworkCore3, settings.EntityFrameworkCoreVersion);
      Assert.Equal(TargetFramework.NetCore3, settings.TargetFramework);
      Assert.False(settings.ConnectionStringInAppConfig);
      Assert.Equal("Shop.Data_Layer", model.DefaultNamespace);
      Assert.Contains("namespace Shop.Data_Layer", File.ReadAllText(Path.Combine(dir, "ShopContext.cs")));
    }

    // NHibernate takes the project's namespace and assembly for its mapping.
    [Fact]
    public void AnNHibernateModelTakesTheProjectsNamespaceAndAssembly()
    {
      var model = AddItem(new HibernateAddItemWizard(), ".hbml", new Dictionary<string, object> {
        { "TargetFrameworkMoniker", ".NETFramework,Version=v4.8" }, { "TargetFramework", 0x40008 }, { "DefaultNamespace", "Shop.Domain" }, { "AssemblyName", "Shop.Core" } });
      Assert.Equal("Shop.Core", ((global::EntityDeveloper.NHibernate.HibernateContextModel)model).DefaultAssembly);
      Assert.Equal("Shop.Domain", model.DefaultNamespace);
      Assert.Equal(HibernateGenerator.CustomToolName, itemProperties["CustomTool"]);
    }

    // A LINQ to SQL model in a Windows Phone project keeps its connection string out of app.config; its
    // .dbml file has no custom tool of the designer.
    [Fact]
    public void ALinqToSqlModelInAWindowsPhoneProjectHasNoAppConfigConnection()
    {
      var model = AddItem(new MsLinqAddItemWizard(), ".dbml", new Dictionary<string, object> {
        { "WindowsPhoneProject.IsWindowsPhoneApplication", true }, { "TargetFramework", 0x40000 } });
      Assert.Equal(TargetFramework.WindowsPhone7, model.Settings.TargetFramework);
      Assert.False(model.Settings.ConnectionStringInAppConfig);
      Assert.False(itemProperties.ContainsKey("CustomTool"));
    }
  }
}
