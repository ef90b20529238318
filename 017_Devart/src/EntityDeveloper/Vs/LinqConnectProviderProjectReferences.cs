/*
 * Maps a model's provider invariant name to a fixed list of assembly names that a LinqConnect
 * model project needs. The provider is read from the model file, or for a new model from its
 * model-first target provider. A missing or unknown provider yields an empty array. The arrays
 * stored in the table are returned directly, so callers share them and cannot add to them.
 */
using EntityDeveloper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.EntityDeveloper.Vs
{
  internal static class LinqConnectProviderProjectReferences
  {
    /// <summary>
    /// Filled once by the static constructor; keys are compared case-insensitively, so
    /// "devart.data.mysql" finds the MySql entry.
    /// </summary>
    private static Dictionary<string, ICollection<string>> _modelProviderReferences;

    static LinqConnectProviderProjectReferences()
    {
      _modelProviderReferences = new Dictionary<string, ICollection<string>>(StringComparer.OrdinalIgnoreCase);

      var references = new string[] { @"Devart.Data", @"Devart.Data.Linq", @"Devart.Data.Oracle.Linq", @"Devart.Data.Oracle" };
      _modelProviderReferences.Add(@"Devart.Data.Oracle", references);

      references = new string[] { @"Devart.Data", @"Devart.Data.Linq", @"Devart.Data.MySql.Linq", @"Devart.Data.MySql" };
      _modelProviderReferences.Add(@"Devart.Data.MySql", references);

      references = new string[] { @"Devart.Data", @"Devart.Data.Linq", @"Devart.Data.PostgreSql.Linq", @"Devart.Data.PostgreSql" };
      _modelProviderReferences.Add(@"Devart.Data.PostgreSql", references);

      references = new string[] { @"Devart.Data", @"Devart.Data.Linq", @"Devart.Data.SQLite.Linq", @"Devart.Data.SQLite" };
      _modelProviderReferences.Add(@"Devart.Data.SQLite", references);

      // @"System.Data.SqlClient" does not store main assemblies in VS, so VS will copy them from GAC
      references = new string[] { @"Devart.Data.Linq", @"Devart.Data.SqlServer.Linq" };
      // The three SQL Server names share one array instance.
      _modelProviderReferences.Add(@"System.Data.SqlClient", references);
      _modelProviderReferences.Add(@"System.Data.SqlServerCe.3.5", references);
      _modelProviderReferences.Add(@"System.Data.SqlServerCe.4.0", references);
    }

    public static ICollection<string> GetModelReferences(ContextModel model)
    {
      // project provider
      string modelProvider = EdModelManager.GetProviderFromModelFile(model.FullFileName);

      if (string.IsNullOrEmpty(modelProvider))
      {
        // new model
        if (!string.IsNullOrEmpty(model.Settings.ModelFirstSettings.TargetProviderName))
        {          
          modelProvider = model.Settings.ModelFirstSettings.TargetProviderName;
        }
        else
        {
          // Entity Developer will construct a file with no provider. Just do nothing
          return new string[] { };
        }
      }

      ICollection<string> result = new string[] { };

      // A failed TryGetValue sets result to null, so it is replaced with an empty array to keep
      // the result non-null.
      if (!_modelProviderReferences.TryGetValue(modelProvider, out result))
      {
        result = new string[] { };
      }

      return result;
    }
  }
}
