/*
 * Detects, when the type is first initialized, whether an EntityFramework assembly is loaded in
 * the current AppDomain, and records its version. It also holds fixed names for the default schema
 * and the migrations history table. The static constructor assigns those names and then calls
 * Initialize, so the flags reflect only the assemblies loaded at that moment. Other helpers check
 * configured connection strings, loaded application assemblies carrying EdmSchemaAttribute, and
 * the AppDomain name to spot the migrations tooling process.
 */
using System;
using System.Configuration;
using System.Data.Objects.DataClasses;
using System.Reflection;
using System.Security;
namespace Devart.Common.Entity
{
	internal static class EntityFrameworkEnvironment
	{
		private static bool frameworkLoaded;
		private static Version version;
		private static bool version43OrHigher;
		private static bool initialized;
		public static string AssemblyName;
		public static string DefaultSchema;
		public static string DefaultSchemaPrefix;
		public static string HistoryTableName;
		public static string HistoryTablePrefix;
		public static string MigrationIdColumn;
		public static string CreatedOnColumn;
		public static string ContextKeyColumn;
		public static string ModelColumn;
		public static string FacetNames;
		static EntityFrameworkEnvironment()
		{
			AssemblyName = "EntityFramework";
			DefaultSchema = "dbo";
			DefaultSchemaPrefix = "dbo.";
			HistoryTableName = "__MigrationHistory";
			HistoryTablePrefix = "MigrationHistory__";
			MigrationIdColumn = "MigrationId";
			CreatedOnColumn = "CreatedOn";
			ContextKeyColumn = "ContextKey";
			ModelColumn = "Model";
			FacetNames = "ProductVersion";
			// This runs after the names are assigned because FindFrameworkAssembly compares each
			// assembly against AssemblyName.
			Initialize();
		}
		private static void Initialize()
		{
			System.Reflection.AssemblyName assemblyName = FindFrameworkAssembly();
			// If no assembly is found, all flags stay false and version stays null.
			if (assemblyName != null)
			{
				SetFrameworkLoaded(true);
				SetVersion(assemblyName.Version);
				// For example, version 4.3.1 compares at or above 4.3 and sets the flag, while 4.1
				// leaves it false.
				SetVersion43OrHigher(GetVersion() >= new Version(4, 3));
				SetInitialized(true);
			}
		}
		private static System.Reflection.AssemblyName FindFrameworkAssembly()
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			System.Reflection.AssemblyName found = null;
			foreach (Assembly assembly in assemblies)
			{
				// Assemblies whose names throw a SecurityException are skipped.
				try
				{
					System.Reflection.AssemblyName name = assembly.GetName();
					if (name.Name == AssemblyName)
					{
						// Unless the host kind is Latest, the first matching assembly is returned.
						// For Latest, every loaded copy is scanned and the highest version is
						// kept.
						if (HostDetector.Current != EfVersionKind.Latest)
						{
							return name;
						}
						if (found == null || found.Version < name.Version)
						{
							found = name;
						}
					}
				}
				catch (SecurityException)
				{
				}
			}
			return found;
		}
		internal static bool HasEntityClientConnection()
		{
			foreach (ConnectionStringSettings settings in ConfigurationManager.ConnectionStrings)
			{
				if (settings.ProviderName == "System.Data.EntityClient")
				{
					return true;
				}
			}
			return false;
		}
		internal static bool HasUserEdmAssembly()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				// GAC assemblies and names with system, framework or provider prefixes are
				// skipped, so only an application's own assembly marked with EdmSchemaAttribute
				// counts.
				if (!assembly.GlobalAssemblyCache)
				{
					System.Reflection.AssemblyName name = assembly.GetName();
					if (!name.Name.StartsWith("System") && !name.Name.StartsWith("Microsoft") && !name.Name.StartsWith("Devart") && !name.Name.StartsWith("EntityFramework") && assembly.GetCustomAttributes(typeof(EdmSchemaAttribute), false).Length != 0)
					{
						return true;
					}
				}
			}
			return false;
		}
		internal static bool IsMigrationsToolingProcess()
		{
			// Below 4.3, or with no framework loaded, the flag is false, so the AppDomain name is
			// never read.
			if (!IsVersion43OrHigher())
			{
				return false;
			}
			string friendlyName;
			// Any exception while reading the friendly name is treated as not being the tooling
			// process.
			try
			{
				friendlyName = AppDomain.CurrentDomain.FriendlyName;
			}
			catch
			{
				return false;
			}
			return friendlyName.StartsWith("MigrationsToolingFacade");
		}
		public static bool IsFrameworkLoaded()
		{
			return frameworkLoaded;
		}
		private static void SetFrameworkLoaded(bool value)
		{
			frameworkLoaded = value;
		}
		private static Version GetVersion()
		{
			return version;
		}
		private static void SetVersion(Version value)
		{
			version = value;
		}
		public static bool IsVersion43OrHigher()
		{
			return version43OrHigher;
		}
		private static void SetVersion43OrHigher(bool value)
		{
			version43OrHigher = value;
		}
		public static bool IsInitialized()
		{
			return initialized;
		}
		private static void SetInitialized(bool value)
		{
			initialized = value;
		}
	}
}
