/*
 * Binds the COM-visible generator with this Guid to LinqVsCodeGenerationService. Each call to the
 * factory override builds a new service from the given project item, model and suspender, and
 * ToolName defers to the inherited CustomToolName.
 */
using System;
using System.Runtime.InteropServices;
using EnvDTE;

using Devart.EntityDeveloper.Vs;
using Devart.EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("B02161E9-1EE2-4d7c-8CF8-ACDE43708687")]
  [ComVisible(true)]
  internal class LinqToSqlGenerator : EntityDeveloperCodeGenerator
  {
    protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, global::EntityDeveloper.ContextModel model, FileChangesSuspender fileChangesSuspender)
    {
      return new LinqVsCodeGenerationService(projectItem, model, fileChangesSuspender);
    }

    protected override string ToolName
    {
      get { return CustomToolName; }
    }
  }
}
