/*
 * Works out what a project needs for a model that uses a Devart provider. GetModelReferences
 * passes the model's provider and Entity Framework version to GetDevartProviderProjectReferences.
 * That method maps the version to a subfolder and an assembly name under the provider's install
 * folder. It then adds "Devart.Data", the invariant name and the full paths of the matching DLLs.
 * GetDevartProviderAssemblyName uses a similar but narrower mapping and loads the DLL to read its
 * full name. GetDevartEntityProviderServiceClass maps an invariant name to a qualified
 * provider-services class name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using EntityDeveloper.EntityFramework;

using Newtonsoft.Json;
using EntityDeveloper;

#pragma warning disable VSTHRD011


namespace Devart.EntityDeveloper.Vs
{
  class EntityProviderProjectReferences
  {
    /// <summary>
    /// For a provider that is not a Devart provider, the returned list is empty.
    /// </summary>
    public static ICollection<string> GetModelReferences(EntityContextModel model)
    {
      List<string> result = new List<string>();
      string provider = model.GetProviderName();
      if (ProvidersManager.IsDevartProvider(provider))
        GetDevartProviderProjectReferences(result, provider, model.Settings.EntityFrameworkVersion);

      return result;
    }

    /// <summary>
    /// Appends nothing when the provider folder is unknown or the chosen EF subfolder does not
    /// exist. Otherwise it adds the two bare names before any file paths.
    /// </summary>
    private static void GetDevartProviderProjectReferences(List<string> references, string invariantName, EntityFrameworkVersion entityFrameworkVersion)
    {
      string folder = ProvidersManager.GetDevartProviderFolder(invariantName);
      if (string.IsNullOrEmpty(folder))
        return;

      // Every branch of the switch that does not throw overwrites this value and the folder, so
      // the EF6 default is never used as it stands.
      string efAssembly = invariantName + ".Entity.EF6";
      string efAssemblyFolder = "";
      // An optional, more specific folder, set only for MySql and PostgreSql with v3. When it
      // exists on disk it is preferred over efAssemblyFolder.
      string efAssemblyFolder2 = "";

      switch (entityFrameworkVersion)
      {
        case EntityFrameworkVersion.v1:
          efAssemblyFolder = @"\Entity\EF1";
          efAssembly = invariantName + ".Entity.EF1";
          break;
        case EntityFrameworkVersion.v2:
          efAssemblyFolder = @"\Entity\EF4";
          efAssembly = invariantName + ".Entity.EF4";
          break;
        case EntityFrameworkVersion.v3:
          // For v3, Oracle, MySql and PostgreSql use EF5 and other providers use EF4. For example,
          // Devart.Data.MySql gives folder \Entity\EF5, first choice \Entity\EF5\net47, and
          // assembly Devart.Data.MySql.Entity.EF5.
          if (invariantName == "Devart.Data.Oracle" ||
            invariantName == "Devart.Data.MySql" ||
            invariantName == "Devart.Data.PostgreSql")
          {
            efAssemblyFolder = @"\Entity\EF5";
            efAssembly = invariantName + ".Entity.EF5";

            if (invariantName == "Devart.Data.MySql" ||
              invariantName == "Devart.Data.PostgreSql")
                    efAssemblyFolder2 = efAssemblyFolder + @"\net47";
          }
          else
          {
            efAssemblyFolder = @"\Entity\EF4";
            efAssembly = invariantName + ".Entity.EF4";
          }
          break;
        case EntityFrameworkVersion.v6:
          efAssemblyFolder = @"\Entity\EF6";
          efAssembly = invariantName + ".Entity.EF6";
          break;
        default:
          throw new InvalidOperationException("Unexpected EntityFrameworkVersion.");
      }

      string folder2;

      // If the folder is missing, the method returns before the two bare names are added, so the
      // caller's list is left unchanged.
      if (!String.IsNullOrEmpty(efAssemblyFolder2) && Directory.Exists(folder + efAssemblyFolder2))
        folder2 = folder + efAssemblyFolder2;
      else
      {
        folder2 = folder + efAssemblyFolder;

        if (!Directory.Exists(folder2))
          return;
      };

      references.Add("Devart.Data");
      references.Add(invariantName);

      DirectoryInfo folderInfo = new DirectoryInfo(folder2);
      // GetFiles without arguments searches only the top level of the folder. EndsWith matches any
      // file name that ends with the assembly name plus ".dll", not only an exact match.
      foreach (FileInfo fi in folderInfo.GetFiles())
        if (fi.Name.EndsWith(efAssembly + ".dll"))
          references.Add(fi.FullName);
    }

    /// <summary>
    /// Unlike the references method, v3 maps only Oracle to EF5, and no net47 subfolder is tried.
    /// When the folder is unknown or the DLL is missing, it returns the bare assembly name.
    /// </summary>
    public static string GetDevartProviderAssemblyName(string invariantName, EntityFrameworkVersion entityFrameworkVersion)
    {
      // The folder is fetched here but checked only after the switch, so an unexpected version
      // throws even when no folder is known.
      string folder = ProvidersManager.GetDevartProviderFolder(invariantName);
      string efAssembly = invariantName + ".Entity.EF6";
      string efAssemblyFolder = "";

      switch (entityFrameworkVersion)
      {
        case EntityFrameworkVersion.v1:
          efAssemblyFolder = @"\Entity\EF1";
          efAssembly = invariantName + ".Entity.EF1";
          break;
        case EntityFrameworkVersion.v2:
          efAssemblyFolder = @"\Entity\EF4";
          efAssembly = invariantName + ".Entity.EF4";
          break;
        case EntityFrameworkVersion.v3:
          if (invariantName == "Devart.Data.Oracle")
          {
            efAssemblyFolder = @"\Entity\EF5";
            efAssembly = invariantName + ".Entity.EF5";
          }
          else
          {
            efAssemblyFolder = @"\Entity\EF4";
            efAssembly = invariantName + ".Entity.EF4";
          }
          break;
        case EntityFrameworkVersion.v6:
          efAssemblyFolder = @"\Entity\EF6";
          efAssembly = invariantName + ".Entity.EF6";
          break;
        default:
          throw new InvalidOperationException("Unexpected EntityFrameworkVersion.");
      }

      if (string.IsNullOrEmpty(folder))
        return efAssembly;

      // For Oracle with v6 this is <folder>\Entity\EF6\Devart.Data.Oracle.Entity.EF6.dll.
      string efAssemblyPath = Path.Combine(folder + efAssemblyFolder, efAssembly + ".dll");
      if (!File.Exists(efAssemblyPath))
        return efAssembly;

      // The assembly is loaded from its bytes rather than from the path. The full display name,
      // including version, culture and public key token, is returned.
      return Assembly.Load(File.ReadAllBytes(efAssemblyPath)).GetName().FullName;
    }

    /// <summary>
    /// Each known invariant name gets its class name prefixed with the invariant name and
    /// ".Entity.". For example, Devart.Data.PostgreSql gives
    /// Devart.Data.PostgreSql.Entity.PgSqlEntityProviderServices. Any name that is not listed
    /// throws ArgumentException.
    /// </summary>
    public static string GetDevartEntityProviderServiceClass(string invariantName)
    {
      string providerServices;
      switch (invariantName)
      {
        case "Devart.Data.Oracle":
          providerServices = "OracleEntityProviderServices";
          break;
        case "Devart.Data.MySql":
          providerServices = "MySqlEntityProviderServices";
          break;
        case "Devart.Data.PostgreSql":
          providerServices = "PgSqlEntityProviderServices";
          break;
        case "Devart.Data.SQLite":
          providerServices = "SQLiteEntityProviderServices";
          break;
        case "Devart.Data.DB2":
          providerServices = "DB2EntityProviderServices";
          break;
        case "Devart.Data.Salesforce":
          providerServices = "SalesforceEntityProviderServices";
          break;
        case "Devart.Data.Zoho":
          providerServices = "ZohoEntityProviderServices";
          break;
        case "Devart.Data.Sugar":
          providerServices = "SugarEntityProviderServices";
          break;
        case "Devart.Data.Dynamics":
          providerServices = "DynamicsEntityProviderServices";
          break;
        case "Devart.Data.MailChimp":
          providerServices = "MailChimpEntityProviderServices";
          break;
        case "Devart.Data.Magento":
          providerServices = "MagentoEntityProviderServices";
          break;
        case "Devart.Data.ExactTarget":
          providerServices = "ExactTargetEntityProviderServices";
          break;
        case "Devart.Data.FreshBooks":
          providerServices = "FreshBooksEntityProviderServices";
          break;
        case "Devart.Data.QuickBooks":
          providerServices = "QuickBooksEntityProviderServices";
          break;
        case "Devart.Data.Bigcommerce":
          providerServices = "BigcommerceEntityProviderServices";
          break;
        case "Devart.Data.BigQuery":
          providerServices = "BigQueryEntityProviderServices";
          break;
        default:
          throw new ArgumentException("invariantName");
      }

      return invariantName + ".Entity." + providerServices;
    }
  }
}
