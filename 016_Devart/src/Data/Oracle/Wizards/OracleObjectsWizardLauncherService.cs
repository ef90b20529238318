/*
 * Static entry point that creates a new GeneratorOptions wizard on each call and shows it for the
 * given designer host, project and document.
 */
using System.ComponentModel.Design;
using Devart.Common.Design;
using Devart.Data.Design;
using Devart.Data.Oracle.Wizards;

namespace Devart.Data.Oracle.Wizards
{
  public class OracleObjectsWizardLauncherService
  {
    public static void ActivateObjectsWizard(IDesignerHost designerHost, IIdeProject project, string documentName)
    {
      GeneratorOptions wizard = new GeneratorOptions();
      wizard.ShowWizard(designerHost, project, documentName);
    }
  }
}
