/*
 * Connects EF Core generation to the EntityDeveloperCodeGenerator base. The factory override
 * passes the project item, model and suspender straight to a new EFCoreVsCodeGenerationService,
 * and ToolName just returns the inherited CustomToolName.
 */
using EnvDTE;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("82B39F28-D331-406B-A997-E6795B00E0FF")]
  [ComVisible(true)]
  internal class EFCoreGenerator : EntityDeveloperCodeGenerator
  {
    protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, global::EntityDeveloper.ContextModel model, FileChangesSuspender fileChangesSuspender)
    {
      return new EFCoreVsCodeGenerationService(projectItem, model, fileChangesSuspender);
    }

    protected override string ToolName
    {
      get { return CustomToolName; }
    }
  }
}
