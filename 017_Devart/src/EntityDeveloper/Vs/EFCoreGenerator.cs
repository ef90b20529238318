/*
 * Exposes a COM-visible Visual Studio custom tool built on the shared code-generator base. It
 * supplies only two things: an EFCoreVsCodeGenerationService built from the project item, model
 * and file-change suspender, and DevartEFCoreGenerator as the tool name.
 */
using EntityDeveloper;
using EnvDTE;
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.EntityDeveloper.Vs
{
  [ComVisible(true), Guid("82B39F28-D331-406B-A997-E6795B00E0FF"),
  Microsoft.VisualStudio.Shell.ProvideObject(typeof(EFCoreGenerator))]
  class EFCoreGenerator : EntityDeveloperCodeGenerator
  {
    public const string CustomToolName = "DevartEFCoreGenerator";

    protected override VsCodeGenerationService CreateCodeGenerationService(EnvDTE.ProjectItem projectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
    {
      return new EFCoreVsCodeGenerationService(projectItem, model, fileChangesSuspender);
    }

    protected override string ToolName => CustomToolName;
  }
}
