/*
 * A Visual Studio custom tool, exposed to COM under a fixed GUID, whose own code only supplies a
 * DataAccessVsCodeGenerationService for generation and reports its tool name.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace Devart.EntityDeveloper.Vs
{
  [ComVisible(true)]
  [Guid("AC78D3DA-C76D-4A3D-8420-4731D45BD3EA")]
  [ProvideObject(typeof(DataAccessGenerator))]
  internal class DataAccessGenerator : EntityDeveloperCodeGenerator
  {
    public const string CustomToolName = "DevartDataAccessGenerator";

    /// <summary>
    /// Builds the data-access generation service from the project item, model and suspender it
    /// receives, passing all three through unchanged.
    /// </summary>
    protected override VsCodeGenerationService CreateCodeGenerationService(EnvDTE.ProjectItem projectItem, global::EntityDeveloper.ContextModel model, FileChangesSuspender fileChangesSuspender)
    {
        return new DataAccessVsCodeGenerationService(projectItem, model, fileChangesSuspender);
    }

    protected override string ToolName
    {
      get
      {
        return CustomToolName;
      }
    }
  }
}
