/*
 * Adds a fixed fluent data-access NuGet package to the wizard's settings when the wizard starts,
 * and installs the collected packages into the active project when it finishes, provided NuGet is
 * registered in Visual Studio. SetModelSettings seeds the model's default namespace from the first
 * active solution project. UpdateWizardStarting stores and subscribes both handlers, and
 * UpdateWizardFinished unsubscribes those same stored delegates, so the two calls belong together
 * as a pair.
 */
using EnvDTE;
using EntityDeveloper;
using EntityDeveloper.DataAccess;

namespace Devart.EntityDeveloper.Vs
{
  internal class DataAccessAddItemWizard : AddItemWizard
  {
    /// <summary>
    /// Kept in fields so the unsubscribe in UpdateWizardFinished removes exactly the delegate
    /// instances that UpdateWizardStarting added.
    /// </summary>
    private WizardPageEventHandler WizardStartingHandler;
    private WizardPageEventHandler WizardFinishedHandler;

    protected override ModelDescriptor GetModelDescriptor()
    {
      return EdConfiguration.GetDataAccessDescriptor();
    }

    protected override void SetModelSettings(ContextModel model, DTE dte)
    {
      base.SetModelSettings(model, dte);

      object[] projects = (object[]) dte.ActiveSolutionProjects;

      // Only the first selected project is consulted; with no project selected, the model keeps
      // whatever the base settings gave it.
      if (projects.Length != 0)
      {
        string defaultNamespace = string.Empty;
        // Any failure while reading the property leaves the empty string in place, so the model's
        // namespace is not touched.
        try
        {
          defaultNamespace = ((Project)projects[0]).Properties.Item("DefaultNamespace").Value as string;
        }
        catch
        {
          // Ignore
        }
        
        if (!string.IsNullOrEmpty(defaultNamespace))
        {
          ((DataAccessContextModel)model).DefaultNamespace = NamesValidator.GetValidIdentifier(defaultNamespace);
        }
      }
    }

    protected override void UpdateWizardStarting(global::EntityDeveloper.Wizard wizard)
    {
      WizardStartingHandler = AddItemsPage_Activate;
      wizard.Starting += WizardStartingHandler;

      WizardFinishedHandler = WizardFinished;
      wizard.Finished += WizardFinishedHandler;
    }

    protected override void UpdateWizardFinished(global::EntityDeveloper.Wizard wizard)
    {
      wizard.Starting -= WizardStartingHandler;
      wizard.Finished -= WizardFinishedHandler;
    }

    private void AddItemsPage_Activate(object sender, WizardPageEventArgs e)
    {
      var providerPackage = new NetPackageDescriptor();
      providerPackage.SetPackageId("Telerik.DataAccess.Fluent");
      providerPackage.SetIsMainPackage(true);
      providerPackage.SetPackageDefaultVersion(null);
      providerPackage.SetIsPrerelease(false);
      e.Settings.Add(providerPackage);

      AddValidationPackageIfNeed(e);

      // Next is enabled only when NuGet is registered in Visual Studio; WizardFinished reads this
      // flag to decide whether to install anything.
      e.CanGoNext = NuGetLoader.IsAvailable(dte);
    }

    private void WizardFinished(object sender, WizardPageEventArgs e)
    {
      // When the flag set at start is false, or no project is active, the wizard finishes without
      // installing.
      if (!e.CanGoNext)
        return;

      var project = GetActiveProject();

      if (project == null)
        return;

      if (NuGetLoader.IsAvailable(dte))
      {
        var targetProject = project.Name;
        NuGetLoader.InstallPackage(dte, e.Settings, targetProject, null);
      }
    }

  }
}
