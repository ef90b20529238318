/*
 * Creates a HibernateVsCodeGenerationService for the EntityDeveloperCodeGenerator base, passing
 * the project item, model and file-change suspender through unchanged. The tool name comes from
 * the inherited CustomToolName, and the Guid fixes the COM class identity.
 */
using System;
using EnvDTE;
using System.Runtime.InteropServices;

using Devart.EntityDeveloper.Vs;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
  [ComVisible(true)]
  [Guid("8AECA7B8-1F52-43ad-92C1-94E060255388")]
  internal class HibernateGenerator : EntityDeveloperCodeGenerator
  {
    protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, global::EntityDeveloper.ContextModel model, FileChangesSuspender fileChangesSuspender)
    {
      return new HibernateVsCodeGenerationService(projectItem, model, fileChangesSuspender);

    }

    protected override string ToolName
    {
      get { return CustomToolName; }
    }
  }
}
