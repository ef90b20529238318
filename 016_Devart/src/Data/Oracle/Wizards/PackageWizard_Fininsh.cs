/*
 * Finish resolves the EnvDTE project through the wizard's Project used as a service provider. It
 * passes that project to the helper's AddToDesigner before running the base finish.
 * TryAddPackageToProject adds the connection the same way, shows any exception's message and
 * returns false.
 */
using System;
using Devart.Common.Design;
using Devart.Common.Design.WizardBase;
using EnvDTE;

namespace Devart.Data.Oracle.Wizards
{
  partial class PackageWizard : DesignWizard
  {
    protected void ApplyChanges(bool add)
    {
      // The flag is set before ApplyToDesigner so that applying uses the current choice.
      helper.AddComponentToDesigner(add);
      helper.ApplyToDesigner(this.DesignerHost);
    }

    public override void Finish()
    {
      EnvDTE.Project project = (EnvDTE.Project)((IServiceProvider)this.Project).GetService(typeof(EnvDTE.Project));
      // When no project is found, the designer step is skipped but base.Finish still runs.
      if (project != null)
        helper.AddToDesigner(this, project);
      base.Finish();
    }

    public bool TryAddPackageToProject()
    {
      try
      {
        EnvDTE.Project project = (EnvDTE.Project)((IServiceProvider)this.Project).GetService(typeof(EnvDTE.Project));
        if (project == null)
          return false;

        return helper.AddConnectionToProject(project);
      }
      catch (Exception exception)
      {
        ShowErrorMessage(exception.Message);
        return false;
      }
    }
    public void SetAddToDesigner(bool add)
    {
      helper.AddComponentToDesigner(add);
    }
  }
}
