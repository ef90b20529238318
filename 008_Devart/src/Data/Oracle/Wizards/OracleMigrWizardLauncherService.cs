/*
 * Opens the Oracle migration wizard by building a new wizard from the application object and
 * showing it for the given designer host, project and document.
 */
using Devart.Common.Design;
using System.ComponentModel.Design;

namespace Devart.Data.Oracle.Wizards
{
  public class OracleMigrWizardLauncherService
  {
    public static void ActivateMigrationWizard(object application, IDesignerHost designerHost, IIdeProject project, string documentName)
    {
      OracleMigrationWizard service = new OracleMigrationWizard(application);
      service.ShowWizard(designerHost, project, documentName);
    }
  }
}
