/*
 * Supplies the assembly references a model project needs for EF Core generation, choosing between
 * a .NET Core set and a framework-style set by the model project's type.
 */
using System.Collections.Generic;
using EnvDTE;
using EntityDeveloper;
using Devart.Common.Vs;
using EntityDeveloper.TemplateEngine;

namespace Devart.EntityDeveloper.Vs
{
  internal class EFCoreVsCodeGenerationService : VsCodeGenerationService
  {
    public EFCoreVsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
      : base(modelProjectItem, model, fileChangesSuspender)
    { }

    protected override List<string> GetModelProjectReferences()
    {
      // A .NET Core project gets only the EF Core provider references, without the base list or
      // any framework assemblies.
      if (ModelProject.IsNetCoreProject())
        return new List<string>(EFCoreProviderProjectReferences.GetModelReferences(Model, ModelProject, isNetCore: true));
      // The base list is empty in VsCodeGenerationService, so here the result starts with
      // System.Data.Entity, then the provider references, then System.Runtime.Serialization.
      List<string> references = base.GetModelProjectReferences();
      references.Add("System.Data.Entity");
      var efCoreReferences = EFCoreProviderProjectReferences.GetModelReferences(Model, ModelProject, false);
      references.AddRange(efCoreReferences);
      references.Add("System.Runtime.Serialization");
      // System.Configuration is added only when the project is neither .NET Framework nor .NET
      // Standard.
      if (!ModelProject.IsNetFrameworkProject() && !ModelProject.IsNetStandardProject())
        references.Add("System.Configuration");
      return references;
    }
  }
}
