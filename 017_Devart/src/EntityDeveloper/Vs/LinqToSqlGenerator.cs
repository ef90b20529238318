/*
 * Exposes a LINQ custom tool to Visual Studio as a COM object. It gives the base
 * EntityDeveloperCodeGenerator a LinqVsCodeGenerationService for the project item and model, along
 * with the tool name DevartLinqToSqlGenerator.
 */
using Devart.EntityDeveloper;
using EntityDeveloper;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using System.Runtime.InteropServices;

namespace Devart.EntityDeveloper.Vs
{
  [ProvideObject(typeof(LinqToSqlGenerator))]
  [Guid("B02161E9-1EE2-4d7c-8CF8-ACDE43708687")]
  [ComVisible(true)]
  #region Class LinqToSqlGenerator

  internal class LinqToSqlGenerator : EntityDeveloperCodeGenerator
  {
    public const string CustomToolName = "DevartLinqToSqlGenerator";

    protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem,
      ContextModel model, FileChangesSuspender fileChangesSuspender)
    {
      // Each call creates a new service bound to the given project item, model and file-change
      // suspender.
      return new LinqVsCodeGenerationService(projectItem, model, fileChangesSuspender);
    }

    protected override string ToolName
    {
      get { return CustomToolName; }
    }
  }

  #endregion Class LinqToSqlGenerator
}
