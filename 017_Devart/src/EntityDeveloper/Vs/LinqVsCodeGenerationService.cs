using EntityDeveloper;
using EntityDeveloper.Linq;
using EnvDTE;
using System.Collections.Generic;
using System.Resources;
using Devart.Common.Vs;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// Code generation for LINQ models with its own set of project references.
  /// </summary>
  internal class LinqVsCodeGenerationService : VsCodeGenerationService
  {

    #region Constructors

    public LinqVsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
      : base(modelProjectItem, model, fileChangesSuspender)
    {
    }

    #endregion

    #region Protected methods

    protected override List<string> GetModelProjectReferences()
    {
      List<string> references = new List<string>();

      if (Model.Settings.TargetFramework != global::EntityDeveloper.TargetFramework.Platform)
      {
        // important, LinqConnectContextModel is located in Devart.Data.Linq.Model.dll
        // while a twin LinqToSqlContextModel is located  in Devart.Data.SqlServer.Linq.Model.dll. 
        // Since Devart.Data.SqlServer.Linq cannot be loaded (it targets .NET Framework and not .NET Platform)
        // We should not add provider namespace 
        if (Model.GetType().Name == "LinqConnectContextModel")
        {
          references.AddRange(LinqConnectProviderProjectReferences.GetModelReferences(Model));
        }
      }

      // SerializationAttribute
      if (((LinqContextModel)Model).SerializationMode == LinqSerializationMode.Unidirectional)
      {
        references.Add("System.Runtime.Serialization");
      }

      // System.Configuration is added only when the project is neither .NET Core nor .NET
      // Framework but the model targets .NET.
      if (!ModelProject.GetIsDotNetCore() && !ModelProject.IsNetFrameworkProject() && Model.Settings.TargetFramework.IsDotNet())
      {
        references.Add("System.Configuration");
      }

      return references;
    }

    #endregion
  }
}
