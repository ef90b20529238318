/*
 * Exposes an NHibernate custom tool to Visual Studio as a COM object. It gives the base
 * EntityDeveloperCodeGenerator a HibernateVsCodeGenerationService for the project item and model,
 * and the tool name DevartHibernateGenerator.
 */
using Devart.EntityDeveloper;
using EntityDeveloper;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using System;
using System.Runtime.InteropServices;
using Devart.Common.Vs;
using Devart.Shell.Utils;

namespace Devart.EntityDeveloper.Vs
{
  [ProvideObject(typeof(HibernateGenerator))]
  [ComVisible(true)]
  [Guid("8AECA7B8-1F52-43ad-92C1-94E060255388")]
  #region Class HibernateGenerator
  internal class HibernateGenerator : EntityDeveloperCodeGenerator
  {
    public const string CustomToolName = "DevartHibernateGenerator";

    protected override VsCodeGenerationService CreateCodeGenerationService(ProjectItem projectItem,
      ContextModel model, FileChangesSuspender fileChangesSuspender)
    {
      // Each call creates a new service bound to the given project item, model and file-change
      // suspender.
      return new HibernateVsCodeGenerationService(projectItem, model, fileChangesSuspender);
    }

    protected override string ToolName
    {
      get { return CustomToolName; }
    }
  }

  #endregion Class HibernateGenerator
}
