/*
 * Exposes a COM-visible generator built on the shared code generator base. It supplies the tool
 * name and the build action name, and creates the entity code generation service that does the
 * actual work for a project item.
 */
namespace Devart.EntityDeveloper.Vs
{
  using System;
  using System.ComponentModel.Design;
  using System.Runtime.InteropServices;

  using EnvDTE;
  using VSLangProj;
  using Microsoft.VisualStudio.Shell;
  using Microsoft.VisualStudio.Shell.Interop;

  using global::EntityDeveloper;
  using global::EntityDeveloper.Project;
  using Devart.Common;
  using Devart.Common.Vs;

  [Guid("7CB84071-17FA-4d57-B37C-E404864849D2")]
  [ComVisible(true)]
  [ProvideObject(typeof(EntityGenerator))]
  internal class EntityGenerator : EntityDeveloperCodeGenerator
  {
    public EntityGenerator()
    {
    }

    public const string CustomToolName = "DevartEfGenerator";

    protected override string ToolName
    {
      get
      {
        return CustomToolName;
      }
    }

    protected override string BuildActionName
    {
      get
      {
        return "DevartEntityDeploy";
      }
    }

    /// <summary>
    /// Passes the item, model and suspender straight to the entity generation service.
    /// </summary>
    protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
    {
      return new EntityVsCodeGenerationService(projectItem, model, fileChangesSuspender);
    }
  }
}
