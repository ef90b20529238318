/*
 * Wires EntityVsCodeGenerationService into the EntityDeveloperCodeGenerator base, with ToolName
 * taken from the inherited CustomToolName. Unlike the other generators here, it also overrides
 * BuildActionName.
 */
using System;
using EnvDTE;
using System.Runtime.InteropServices;

using Devart.EntityDeveloper.Vs;
using Devart.EntityDeveloper;
using EntityDeveloper;

namespace Devart.EntityDeveloper.Vs
{
  [Guid("7CB84071-17FA-4d57-B37C-E404864849D2")]
  [ComVisible(true)]
  internal class EntityGenerator : EntityDeveloperCodeGenerator
  {
    protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, global::EntityDeveloper.ContextModel model, FileChangesSuspender fileChangesSuspender)
    {
      return new EntityVsCodeGenerationService(projectItem, model, fileChangesSuspender);
    }

    protected override string ToolName
    {
      get { return CustomToolName; }
    }

    /// <summary>
    /// Returns the shared EntityBuildActionName constant in place of the base value, so the name is
    /// changed in EntityDeveloperConstants.
    /// </summary>
    protected override string BuildActionName
    {
      get { return EntityDeveloperConstants.EntityBuildActionName; }
    }
  }

}
