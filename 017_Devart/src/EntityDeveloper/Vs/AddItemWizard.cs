using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using EntityDeveloper;
using Microsoft.VisualStudio.TemplateWizard;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// The base of the add-item wizards that the model item templates name (WizardExtension). RunStarted
  /// makes a new model of the ORM, fills its settings from the template and the project and runs the
  /// designer's new-model wizard, whose package page the subclasses fill; the template's model file then
  /// gets the model, its custom tool generates the code and the model opens in the designer.
  /// </summary>
  internal abstract class AddItemWizard : IWizard
  {
    protected DTE dte;
    /// <summary>The model file's name ($rootname$): installing a main package re-runs its custom tool.</summary>
    protected string rootName;
    private string itemName;
    private string rootNamespace;
    private ContextModel model;
    private ProjectItem modelItem;
    private bool openedByTemplate;

    protected abstract ModelDescriptor GetModelDescriptor();

    /// <summary>
    /// The context is named after the item ($safeitemname$ + "Context"), its classes go into the
    /// namespace of the folder the item is added to ($rootnamespace$), and the connection string is
    /// named after the context.
    /// </summary>
    protected virtual void SetModelSettings(ContextModel model, DTE dte)
    {
      model.Name = NamesValidator.GetValidIdentifier(itemName) + "Context";
      if (!string.IsNullOrEmpty(rootNamespace))
        model.DefaultNamespace = NamesValidator.GetValidIdentifier(rootNamespace);
      model.Settings.AppConnectionStringName = ModelSettings.GetDefaultAppConnectionStringName(model.Name);
    }

    /// <summary>Adds the ORM's own handlers to the wizard; an ORM without a package page adds none.</summary>
    protected virtual void UpdateWizardStarting(global::EntityDeveloper.Wizard wizard)
    {
    }

    protected virtual void UpdateWizardFinished(global::EntityDeveloper.Wizard wizard)
    {
    }

    protected virtual void UpdateWizardStarting(EdAddItemWizard wizard)
    {
      UpdateWizardStarting((global::EntityDeveloper.Wizard)wizard);
    }

    protected virtual void UpdateWizardFinished(EdAddItemWizard wizard)
    {
      UpdateWizardFinished((global::EntityDeveloper.Wizard)wizard);
    }

    /// <summary>The project the item is added to: the first of the active solution projects.</summary>
    protected Project GetActiveProject()
    {
      object[] projects = (object[])dte.ActiveSolutionProjects;
      return projects.Length > 0 ? (Project)projects[0] : null;
    }

    /// <summary>
    /// Data annotations come with .NET Framework; for other targets a model whose classes carry them
    /// needs the annotations package.
    /// </summary>
    private static NetPackageDescriptor GetValidationPackage(ContextModel model)
    {
      if (model.Settings.ValidationFramework != ValidationFramework.DataAnnotations || model.Settings.TargetFramework.IsDotNet())
        return null;
      return NewPackage("System.ComponentModel.Annotations");
    }

    /// <summary>
    /// Where the ORM saves the connection string into the configuration, an SDK project (.NET Core 2.0
    /// and later) whose target has no app.config keeps it in appsettings.json, which the context reads
    /// through the JSON configuration package.
    /// </summary>
    private static NetPackageDescriptor GetConfigurationPackage(ContextModel model, bool isNetCore, Version targetFramework)
    {
      if (!isNetCore || !Services.GetModelDescriptor(model).ConnectionStringInAppConfig || model.Settings.ConnectionStringInAppConfig || targetFramework < new Version(0, 2, 0, 0))
        return null;
      return NewPackage("Microsoft.Extensions.Configuration.Json");
    }

    private static FrameworkPackageCheckResult NewPackage(string id)
    {
      var package = new FrameworkPackageCheckResult { PackageName = id, ShowPackageVersion = false };
      package.SetIsMainPackage(true);
      return package;
    }

    protected void AddValidationPackageIfNeed(WizardPageEventArgs e)
    {
      AddIfAny(e.Settings, GetValidationPackage((ContextModel)e.Data));
    }

    protected void AddValidationPackageIfNeed(FrameworkCheckResult result)
    {
      AddIfAny(result.PackageInfos, GetValidationPackage(result.Model));
    }

    protected void AddConfigurationPackageIfNeed(WizardPageEventArgs e, bool isNetCore, Version targetFramework)
    {
      AddIfAny(e.Settings, GetConfigurationPackage((ContextModel)e.Data, isNetCore, targetFramework));
    }

    protected void AddConfigurationPackageIfNeed(FrameworkCheckResult result, bool isNetCore, Version targetFramework)
    {
      AddIfAny(result.PackageInfos, GetConfigurationPackage(result.Model, isNetCore, targetFramework));
    }

    private static void AddIfAny(List<NetPackageDescriptor> packages, NetPackageDescriptor package)
    {
      if (package != null && !packages.Any(p => p.GetPackageId() == package.GetPackageId()))
        packages.Add(package);
    }

    public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
    {
      dte = (DTE)automationObject;
      replacementsDictionary.TryGetValue("$rootname$", out rootName);
      replacementsDictionary.TryGetValue("$rootnamespace$", out rootNamespace);
      if (!replacementsDictionary.TryGetValue("$safeitemname$", out itemName))
        itemName = Path.GetFileNameWithoutExtension(rootName);

      model = GetModelDescriptor().CreateContextModel();
      SetModelSettings(model, dte);

      var wizard = new EdAddItemWizard(model);
      UpdateWizardStarting(wizard);
      try
      {
        wizard.Run();
      }
      finally
      {
        UpdateWizardFinished(wizard);
      }
    }

    public void ProjectFinishedGenerating(Project project)
    {
      throw new NotSupportedException("The model wizards run from item templates only.");
    }

    /// <summary>The wizard writes the model itself: of the template's files only the model file is added.</summary>
    public bool ShouldAddProjectItem(string filePath)
    {
      return GetModelDescriptor().FileExtensions.Contains(Path.GetExtension(filePath), StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>The template's model file gets the new model, and the custom tool of its ORM.</summary>
    public void ProjectItemFinishedGenerating(ProjectItem projectItem)
    {
      string fileName = projectItem.FileNames[1];
      Services.GetModelSerializer(model).Save(fileName);
      modelItem = projectItem;
      string generator = VsModelProjectManager.Current.GetGenerator(fileName);
      if (generator != null)
        projectItem.SetPropertyValue("CustomTool", generator);
    }

    /// <summary>The template opens the model file itself.</summary>
    public void BeforeOpeningFile(ProjectItem projectItem)
    {
      openedByTemplate |= projectItem == modelItem;
    }

    /// <summary>Generates the model's code and opens the model in the designer.</summary>
    public void RunFinished()
    {
      if (modelItem == null)
        return;
      modelItem.RunCustomTool();
      if (!openedByTemplate)
        modelItem.Open(Constants.vsViewKindPrimary).Visible = true;
    }
  }
}
