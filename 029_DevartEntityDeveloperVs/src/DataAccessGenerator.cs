/*
 * Gives the EntityDeveloperCodeGenerator base a new DataAccessVsCodeGenerationService built from
 * the project item, model and file-change suspender it receives. The tool name is the inherited
 * CustomToolName, and the fixed Guid sets this COM-visible class's COM identity.
 */
using System;
using EnvDTE;

using Devart.EntityDeveloper.Vs;
using Devart.EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
  [System.Runtime.InteropServices.ComVisible(true)]
  [System.Runtime.InteropServices.Guid("AC78D3DA-C76D-4A3D-8420-4731D45BD3EA")]
  internal class DataAccessGenerator : EntityDeveloperCodeGenerator
  {
    protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, global::EntityDeveloper.ContextModel model, FileChangesSuspender fileChangesSuspender)
    {
      return new DataAccessVsCodeGenerationService(projectItem, model, fileChangesSuspender);
    }

    protected override string ToolName
    {
      get { return CustomToolName; }
    }
  }
}
