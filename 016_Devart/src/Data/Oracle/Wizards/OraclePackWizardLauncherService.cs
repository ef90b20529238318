/*
 * Static entry point that creates a new PackageWizard on each call and shows it for the given
 * designer host, project and document.
 */
using System.ComponentModel.Design;
using Devart.Common.Design;
using Devart.Data.Design;
using Devart.Data.Oracle.Wizards;

namespace Devart.Data.Oracle.Wizards
{
  public class OraclePackWizardLauncherService
  {
    public static void ActivatePackageWizard(IDesignerHost designerHost, IIdeProject project, string documentName)
    {
      PackageWizard wizard = new PackageWizard();
      wizard.ShowWizard(designerHost, project, documentName);
    }
  }
}
