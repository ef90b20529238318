/*
 * Holds static defaults for migration history: the history table name and prefix, its column
 * names, the default schema and three flags. The static constructor turns all three flags on, and
 * their setters are private, so nothing outside the class changes them. Helper probes report
 * whether the application configuration has an EntityClient connection string, and whether a
 * loaded non-GAC assembly outside a fixed set of name prefixes carries EdmSchemaAttribute. A third
 * probe reports whether history is on and the app domain's friendly name starts with
 * MigrationsToolingFacade.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Data.Entity.Core.Objects.DataClasses;

namespace Devart.Common.Entity
{
  internal static class MigrationDefaults
  {
    private static bool _designTimeEnabled;
    private static Version _efVersion;
    private static bool _historyEnabled;
    private static bool _schemaQualifiedNames;

    #region "Metadata tables"

    public static string EfProductName = "EntityFramework";
    public static string DefaultSchema = "dbo";
    public static string DefaultSchemaPrefix = "dbo.";
    public static string MigrationHistoryTable = "__MigrationHistory";
    public static string MigrationHistoryPrefix = "MigrationHistory__";

    public static string MigrationIdColumn = "MigrationId";
    public static string CreatedOnColumn = "CreatedOn";
    public static string ContextKeyColumn = "ContextKey";
    public static string ModelColumn = "Model";
    public static string ProductVersionColumn = "ProductVersion";
    #endregion

    static MigrationDefaults()
    {
      Init();
    }

    private static void Init()
    {
      IsDesignTimeEnabled = true;
      IsHistoryEnabled = true;
      UsesSchemaQualifiedNames = true;
    }

    internal static bool HasEntityFrameworkConnection()
    {
      // Scans the connection strings from the application configuration and matches on the
      // provider name only.
      foreach (ConnectionStringSettings settings in ConfigurationManager.ConnectionStrings)
      {
        if (settings.ProviderName == "System.Data.EntityClient")
          return true;
      }
      return false;
    }

    internal static bool HasEntityModelAssembly()
    {
      foreach (Assembly item in AppDomain.CurrentDomain.GetAssemblies())
      {
        // Assemblies from the global assembly cache are skipped, as are names with the listed
        // prefixes; only a model assembly marked with EdmSchemaAttribute counts.
        if (!item.GlobalAssemblyCache)
        {
          AssemblyName assemblyName = item.GetName();
          if (!assemblyName.Name.StartsWith("System")
            && !assemblyName.Name.StartsWith("Microsoft")
            && !assemblyName.Name.StartsWith("Devart")
            && !assemblyName.Name.StartsWith("EntityFramework")
            && item.GetCustomAttributes(typeof(EdmSchemaAttribute), false).Length > 0)
            return true;
        }
      }
      return false;
    }

    internal static bool IsMigrationsToolingFacade()
    {
      // With history disabled, the domain name is never read and the result is false.
      if (!IsHistoryEnabled)
        return false;

      string name;
      // Any exception while reading the friendly name gives false instead of passing the error on.
      try
      {
        name = AppDomain.CurrentDomain.FriendlyName;
      }
      catch
      {
        return false;
      }
      return name.StartsWith("MigrationsToolingFacade");
    }

    public static bool IsDesignTimeEnabled
    {
      get { return _designTimeEnabled; }
      private set { _designTimeEnabled = value; }
    }

    private static Version EFVersion
    {
      get { return _efVersion; }
      set { _efVersion = value; }
    }

    public static bool IsHistoryEnabled
    {
      get { return _historyEnabled; }
      private set { _historyEnabled = value; }
    }

    public static bool UsesSchemaQualifiedNames
    {
      get { return _schemaQualifiedNames; }
      private set { _schemaQualifiedNames = value; }
    }
  }
}
