/*
 * Works out which Devart provider assemblies an Entity Framework model needs, keyed by the
 * provider invariant name and the model's Entity Framework version. GetModelReferences returns an
 * empty list unless ProvidersManager reports a Devart provider. Otherwise it lets
 * AddDevartProviderAssemblies map the version to an Entity subfolder under the provider's install
 * folder and collect the matching DLLs. GetDevartProviderAssemblyName uses the same version
 * mapping to find one DLL and read its full name. GetDevartEntityProviderServiceClass maps an
 * invariant name to a provider-services class name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EntityDeveloper;
using EntityDeveloper.EntityFramework;

namespace Devart.EntityDeveloper.Vs
{
	internal class EntityProviderProjectReferences
	{
		public static ICollection<string> GetModelReferences(EntityContextModel model)
		{
			List<string> references = new List<string>();

			string providerInvariantName = ((ContextModel)model).GetProviderName();

			if (ProvidersManager.IsDevartProvider(providerInvariantName))
			{
				AddDevartProviderAssemblies(references, providerInvariantName, model.Settings.EntityFrameworkVersion);
			}

			return references;
		}

		/// <summary>
		/// Adds nothing when the provider folder is unknown or the chosen folder is missing.
		/// Otherwise it appends Devart.Data, then the invariant name, then the full path of each
		/// file in that folder whose name ends with the versioned suffix plus .dll.
		/// </summary>
		private static void AddDevartProviderAssemblies(List<string> assemblies, string invariantName, EntityFrameworkVersion entityFrameworkVersion)
		{
			var providerPath = ProvidersManager.GetDevartProviderFolder(invariantName);

			if (String.IsNullOrEmpty(providerPath))
				return;

			// The EF6 value is only a starting point: every handled case overwrites it, and any
			// other version throws.
			var providerAssemblyNameSuffix = invariantName + ".Entity.EF6";

			var providerFolder = "";
			string targetNet47folder = "";

			switch (entityFrameworkVersion)
			{
				case EntityFrameworkVersion.v1:
					providerFolder = "\\Entity\\EF1";
					providerAssemblyNameSuffix = invariantName + ".Entity.EF1";
					break;
				case EntityFrameworkVersion.v4:
					providerFolder = "\\Entity\\EF4";
					providerAssemblyNameSuffix = invariantName + ".Entity.EF4";
					break;
				case EntityFrameworkVersion.v5:
					// For v5, only Oracle, MySql and PostgreSql use EF5. MySql and PostgreSql may
					// also use a net47 subfolder, and every other provider falls back to EF4.
					if (invariantName == "Devart.Data.Oracle" ||
						invariantName == "Devart.Data.MySql" ||
						invariantName == "Devart.Data.PostgreSql")
					{
						providerFolder = "\\Entity\\EF5";
						providerAssemblyNameSuffix = invariantName + ".Entity.EF5";
						if (invariantName == "Devart.Data.MySql" ||
							invariantName == "Devart.Data.PostgreSql")
							targetNet47folder = providerFolder + "\\net47";
					}
					else
					{
						providerFolder = "\\Entity\\EF4";
						providerAssemblyNameSuffix = invariantName + ".Entity.EF4";
					}
					break;
				case EntityFrameworkVersion.v6:
					providerFolder = "\\Entity\\EF6";
					providerAssemblyNameSuffix = invariantName + ".Entity.EF6";
					break;
				default:
					throw new InvalidOperationException("Unexpected EntityFrameworkVersion.");
			}

			string actualProviderPath;

			// Example: for Devart.Data.MySql with v5 and install folder C:\P, the code uses
			// C:\P\Entity\EF5\net47 when it exists and C:\P\Entity\EF5 otherwise. It returns early
			// only when that second folder is also missing.
			if (!String.IsNullOrEmpty(targetNet47folder) && Directory.Exists(providerPath + targetNet47folder))
				actualProviderPath = providerPath + targetNet47folder;
			else
			{
				actualProviderPath = providerPath + providerFolder;

				if (!Directory.Exists(actualProviderPath))
					return;
			}

			// The two base names are added only after a folder has been found, so a provider that
			// is not installed adds nothing to the list.
			assemblies.Add("Devart.Data");
			assemblies.Add(invariantName);

			var folder = new DirectoryInfo(actualProviderPath);

			foreach (var fileInfo in folder.GetFiles())
			{
				// EndsWith here is case-sensitive, so a file whose suffix differs only in letter
				// case is not added.
				if (fileInfo.Name.EndsWith(providerAssemblyNameSuffix + ".dll"))
					assemblies.Add(fileInfo.FullName);
			}
		}

		/// <summary>
		/// Returns the bare versioned name, such as Devart.Data.Oracle.Entity.EF6, when the
		/// provider folder or the DLL is missing. Otherwise it returns the loaded assembly's full
		/// display name. Unlike AddDevartProviderAssemblies, it never looks in a net47 subfolder.
		/// </summary>
		public static string GetDevartProviderAssemblyName(string invariantName, EntityFrameworkVersion entityFrameworkVersion)
		{
			string providerPath = ProvidersManager.GetDevartProviderFolder(invariantName);

			string providerName = invariantName + ".Entity.EF6";

			string providerFolder = "";

			switch (entityFrameworkVersion)
			{
				case EntityFrameworkVersion.v1:
					providerFolder = "\\Entity\\EF1";
					providerName = invariantName + ".Entity.EF1";
					break;
				case EntityFrameworkVersion.v4:
					providerFolder = "\\Entity\\EF4";
					providerName = invariantName + ".Entity.EF4";
					break;
				case EntityFrameworkVersion.v5:
					// As in AddDevartProviderAssemblies, Oracle, MySQL and PostgreSQL get the EF5
					// folder here; others map to EF4.
					if (invariantName == "Devart.Data.Oracle" ||
						invariantName == "Devart.Data.MySql" ||
						invariantName == "Devart.Data.PostgreSql")
					{
						providerFolder = "\\Entity\\EF5";
						providerName = invariantName + ".Entity.EF5";
					}
					else
					{
						providerFolder = "\\Entity\\EF4";
						providerName = invariantName + ".Entity.EF4";
					}
					break;
				case EntityFrameworkVersion.v6:
					providerFolder = "\\Entity\\EF6";
					providerName = invariantName + ".Entity.EF6";
					break;
				default:
					throw new InvalidOperationException("Unexpected EntityFrameworkVersion.");
			}

			// The version switch runs before this check, so an unexpected version throws even when
			// no provider folder exists.
			if (String.IsNullOrEmpty(providerPath))
				return providerName;

			var providerAssemblyPath = Path.Combine(providerPath + providerFolder, providerName + ".dll");

			if (!File.Exists(providerAssemblyPath))
				return providerName;

			// Loading from a byte array leaves the DLL file itself unlocked. The loaded assembly
			// is used only to read its name.
			var assemblyEntity = Assembly.Load(File.ReadAllBytes(providerAssemblyPath));

			return assemblyEntity.GetName().FullName;
		}

		/// <summary>
		/// Maps each of sixteen invariant names to a class name and returns invariantName +
		/// ".Entity." + that class. For example, Devart.Data.PostgreSql gives
		/// Devart.Data.PostgreSql.Entity.PgSqlEntityProviderServices. Any other name, including
		/// null, ends in ArgumentException.
		/// </summary>
		public static string GetDevartEntityProviderServiceClass(string invariantName)
		{
			string providerService;

			switch (invariantName)
			{
				case "Devart.Data.Oracle":
					providerService = "OracleEntityProviderServices";
					break;
				case "Devart.Data.MySql":
					providerService = "MySqlEntityProviderServices";
					break;
				case "Devart.Data.PostgreSql":
					providerService = "PgSqlEntityProviderServices";
					break;
				case "Devart.Data.SQLite":
					providerService = "SQLiteEntityProviderServices";
					break;
				case "Devart.Data.DB2":
					providerService = "DB2EntityProviderServices";
					break;
				case "Devart.Data.Salesforce":
					providerService = "SalesforceEntityProviderServices";
					break;
				case "Devart.Data.Zoho":
					providerService = "ZohoEntityProviderServices";
					break;
				case "Devart.Data.Sugar":
					providerService = "SugarEntityProviderServices";
					break;
				case "Devart.Data.Dynamics":
					providerService = "DynamicsEntityProviderServices";
					break;
				case "Devart.Data.MailChimp":
					providerService = "MailChimpEntityProviderServices";
					break;
				case "Devart.Data.Magento":
					providerService = "MagentoEntityProviderServices";
					break;
				case "Devart.Data.ExactTarget":
					providerService = "ExactTargetEntityProviderServices";
					break;
				case "Devart.Data.FreshBooks":
					providerService = "FreshBooksEntityProviderServices";
					break;
				case "Devart.Data.QuickBooks":
					providerService = "QuickBooksEntityProviderServices";
					break;
				case "Devart.Data.Bigcommerce":
					providerService = "BigcommerceEntityProviderServices";
					break;
				case "Devart.Data.BigQuery":
					providerService = "BigQueryEntityProviderServices";
					break;
				default:
					throw new ArgumentException("invariantName");
			}

			return invariantName + ".Entity." + providerService;
		}
	}

}
