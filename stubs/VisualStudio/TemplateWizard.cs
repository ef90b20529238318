// Stand-in for Visual Studio's template wizard interface (Microsoft.VisualStudio.TemplateWizard, not
// served as a package): the calls the IDE makes on a wizard that an item template names in its
// WizardExtension, in this order: RunStarted, ShouldAddProjectItem for each file, ProjectItemFinishedGenerating
// for each added item, BeforeOpeningFile, RunFinished.
using System.Collections.Generic;

namespace Microsoft.VisualStudio.TemplateWizard
{
  public enum WizardRunKind { AsNewItem = 1 }

  public interface IWizard
  {
    /// <summary>The IDE's automation object (EnvDTE.DTE), the template's parameters ($rootname$, $safeitemname$, $rootnamespace$...).</summary>
    void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams);
    void ProjectFinishedGenerating(EnvDTE.Project project);
    void ProjectItemFinishedGenerating(EnvDTE.ProjectItem projectItem);
    bool ShouldAddProjectItem(string filePath);
    void BeforeOpeningFile(EnvDTE.ProjectItem projectItem);
    void RunFinished();
  }
}
