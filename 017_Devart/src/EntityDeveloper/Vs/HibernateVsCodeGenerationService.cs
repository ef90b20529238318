/*
 * Extends Visual Studio code generation for NHibernate models. It writes session-factory
 * configuration XML and adds NHibernate assembly references. When saving configuration is enabled,
 * SaveMappingFiles either edits the startup project's app config or recreates a <model>.cfg.xml
 * next to the model and adds it to the project. Both paths go through SaveConfiguration, which
 * loads the XML, creates any missing configuration, configSections, hibernate-configuration and
 * session-factory elements, and then upserts property elements through SetProperty and
 * GetPropertyElement. Dialect and driver class come from the settings or are derived from the
 * vendor's server type, version and invariant name.
 */
using System.Collections.Generic;
using EnvDTE;
using EntityDeveloper;
using EntityDeveloper.NHibernate;
using EntityDeveloper.Common;
using EntityDeveloper.SourceControl;
using System;
using System.Xml;
using Devart.Common.Vs;
using System.Text;
using Devart.Shell.Utils;
using System.IO;

namespace Devart.EntityDeveloper.Vs
{
  #region Class HibernateVsCodeGenerationService

  internal class HibernateVsCodeGenerationService : VsCodeGenerationService
  {
    /// <summary>
    /// Value written to the separate config file's CopyToOutputDirectory project property.
    /// </summary>
    private const uint CopyAlways = 1u;

    public HibernateVsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
      : base(modelProjectItem, model, fileChangesSuspender)
    {
    }

    protected override void SaveMappingFiles()
    {
      // When EnableSaveConfiguration is off, no configuration file is touched.
      if (((HibernateModelSettings)Model.Settings).ConfigurationSettings.EnableSaveConfiguration)
      {
        if (!((HibernateModelSettings)Model.Settings).ConfigurationSettings.SeparateConfigFile)
        {
          // If the startup project has no automation object, the app config step is skipped
          // silently.
          if (this.StartupProject.Object == null)
            return;

          System.Configuration.Configuration conf = ProjectHelper.CreateProjectWrapper(StartupProject).GetAppConfig();
          SaveConfiguration(conf.FilePath);
        }
        else
        {
          SaveSeparateConfiguration();
        }
      }
    }

    /// <summary>
    /// Maps a server type and version to an NHibernate dialect class name. Version checks run from
    /// highest to lowest; for example, MsSql with Major 10 fails no test before "&gt;= 9" and
    /// yields MsSql2005Dialect. Server types not listed throw ArgumentException, which propagates
    /// out of SaveConfiguration.
    /// </summary>
    private string GetServerDialectName(ServerType serverType, System.Version serverVersion)
    {
      switch (serverType)
      {
        case ServerType.MySQLDirect:
          {
            if (serverVersion.Major >= 5)
              return "NHibernate.Dialect.MySQL5Dialect";
            else
              return "NHibernate.Dialect.MySQLDialect";
          }
        case ServerType.OracleDirect:
          {
            if (serverVersion.Major >= 10)
              return "NHibernate.Dialect.Oracle10gDialect";
            else if (serverVersion.Major >= 9)
              return "NHibernate.Dialect.Oracle9iDialect";
            else
              return "NHibernate.Dialect.Oracle8iDialect";
          }
        case ServerType.PostgreSQLDirect:
          {
            // This branch tests Version.MajorRevision, the upper 16 bits of the Revision
            // component, not Major. Values of 2050 or more give PostgreSQL82Dialect, 2049 gives
            // PostgreSQL81Dialect, and anything lower, including -1 from a default Version, gives
            // the base dialect.
            if (serverVersion.MajorRevision >= 2050)
              return "NHibernate.Dialect.PostgreSQL82Dialect";
            else if (serverVersion.MajorRevision >= 2049)
              return "NHibernate.Dialect.PostgreSQL81Dialect";
            else
              return "NHibernate.Dialect.PostgreSQLDialect";
          }
        case ServerType.SQLite20:
          {
            return "NHibernate.Dialect.SQLiteDialect";
          }
        case ServerType.MsSql:
          {
            if (serverVersion.Major >= 9)
              return "NHibernate.Dialect.MsSql2005Dialect";
            else if (serverVersion.Major >= 8)
              return "NHibernate.Dialect.MsSql2000Dialect";
            else
              return "NHibernate.Dialect.MsSql7Dialect";
          }
        case ServerType.MsSqlCE:
          {
            return "NHibernate.Dialect.MsSqlCeDialect";
          }
        case ServerType.Firebird:
          {
            return "NHibernate.Dialect.FirebirdDialect";
          }
        case ServerType.DB2:
          {
            return "NHibernate.Dialect.DB2Dialect";
          }
        default:
          throw new ArgumentException();
      }
    }

    /// <summary>
    /// Maps a vendor invariant name to an NHibernate driver class name. For the Devart providers, a
    /// non-empty assembly name is appended after a comma; for example, "MyModel" gives
    /// "NHibernate.Driver.DevartDriver, MyModel". Unknown names throw ArgumentException.
    /// </summary>
    private string GetProviderClassName(Vendor vendor, string devartAssemblyName)
    {
      switch (vendor.InvariantName)
      {
        case "Devart.Data.MySql":
        case "Devart.Data.Oracle":
        case "Devart.Data.PostgreSql":
        case "Devart.Data.SQLite":
        case "Devart.Data.DB2":
          return "NHibernate.Driver.DevartDriver" + (!string.IsNullOrEmpty(devartAssemblyName) ? ", " + devartAssemblyName : "");
        case "System.Data.SqlClient":
        case "System.Data.SqlServerCe.3.5":
        case "System.Data.SqlServerCe.4.0":
          // An empty result tells SaveConfiguration to write no driver_class property for these
          // providers.
          return "";
        case "System.Data.OracleClient":
          return "NHibernate.Driver.OracleClientDriver";
        case "Oracle.DataAccess.Client":
          return "NHibernate.Driver.OracleDataClientDriver";
        case "Oracle.ManagedDataAccess.Client":
          return "NHibernate.Driver.OracleManagedDataClientDriver";
        case "MySql.Data.MySqlClient":
          return "NHibernate.Driver.MySqlDataDriver";
        case "Npgsql":
          return "NHibernate.Driver.NpgsqlDriver";
        case "System.Data.SQLite":
          return "NHibernate.Driver.SQLite20Driver";
        case "FirebirdSql.Data.FirebirdClient":
          return "NHibernate.Driver.FirebirdClientDriver";
        case "IBM.Data.DB2":
          return "NHibernate.Driver.DB2Driver";
        default:
          throw new ArgumentException();
      }
    }

    private void SaveConfiguration(string configurationFile)
    {
      // Checkout
      if ((RequestManager.Instance != null) && (RequestManager.Instance.CanModify(new string[] { configurationFile }) == false))
      {
        // Throwing here happens before the file is loaded or written, so a refused checkout leaves
        // the file unchanged.
        throw new EdSourceControlException("Configuration file cannot be updated. File checkout was canceled.");
      }

      XmlDocument doc = new XmlDocument();
      HibernateConfigurationSettings settings = ((HibernateModelSettings)Model.Settings).ConfigurationSettings;
      try
      {
        // Any load failure, such as a missing file or malformed XML, makes the method return
        // without writing anything.
        doc.Load(configurationFile);
      }
      catch
      {
        return;
      }

      // The XmlDocument indexer returns the first child element with that name, or null.
      var configurationElement = doc["configuration"];
      if (configurationElement == null)
      {
        configurationElement = doc.CreateElement("configuration");
        doc.AppendChild(configurationElement);
      }

      var configSectionsElement = configurationElement["configSections"];
      XmlElement hibernateSectionsElement = null;

      if (configSectionsElement == null)
      {
        configSectionsElement = doc.CreateElement("configSections");
        // InsertAfter with a null reference node inserts at the beginning, so a new configSections
        // becomes the first child of configuration.
        configurationElement.InsertAfter(configSectionsElement, null);
      }
      else
      {
        // Looks for an existing section element whose name attribute is hibernate-configuration.
        hibernateSectionsElement = GetPropertyElement(configSectionsElement, "section", "hibernate-configuration");
      }

      if (hibernateSectionsElement == null)
      {
        hibernateSectionsElement = doc.CreateElement("section");
        hibernateSectionsElement.SetAttribute("name", "hibernate-configuration");
        configSectionsElement.AppendChild(hibernateSectionsElement);
      }
      // The type attribute is overwritten even on an existing section element.
      hibernateSectionsElement.SetAttribute("type", "NHibernate.Cfg.ConfigurationSectionHandler, NHibernate");
      const string NS_CONFIGURATION = "urn:nhibernate-configuration-2.2";
      var nhConfigurationElement = configurationElement["hibernate-configuration"];

      if (nhConfigurationElement == null)
      {
        // The element is created in the NHibernate configuration namespace, and every child
        // created below uses the same namespace.
        nhConfigurationElement = doc.CreateElement("hibernate-configuration", NS_CONFIGURATION);
        configurationElement.AppendChild(nhConfigurationElement);
      }

      var sessionFactoryElement = nhConfigurationElement["session-factory"];
      if (sessionFactoryElement == null)
      {
        sessionFactoryElement = doc.CreateElement("session-factory", NS_CONFIGURATION);
        nhConfigurationElement.AppendChild(sessionFactoryElement);
      }

      string assemblyName = ((HibernateContextModel)Model).DefaultAssembly;

      // When no vendor is found, dialect, driver and connection string are skipped, but the
      // remaining settings are still written.
      Vendor vendor = Services.GetVendor(Model);

      if (vendor != null)
      {

        // dialect
        string dialectClass = settings.DialectClass;
        // An explicit DialectClass from the settings wins; only an empty one triggers derivation
        // from the server.
        if (string.IsNullOrEmpty(dialectClass))
        {
          Version serverVersion = new Version();
          try
          {
            // A closed connection is opened only long enough to read the server version, while an
            // already open connection is left open.
            if (vendor.Connection.State != System.Data.ConnectionState.Open)
            {
              vendor.Open();
              serverVersion = vendor.ServerVersion;
              vendor.Close();
            }
            else
            {
              serverVersion = vendor.ServerVersion;
            }
          }
          catch
          {
            // On any failure the first supported version is used. If there is none, the default
            // Version (0.0) applies, which selects the lowest dialect, for example MySQLDialect or
            // MsSql7Dialect.
            if (vendor.ServerInfo.SupportedVersions.Count > 0)
            {
              serverVersion = vendor.ServerInfo.GetVersion(vendor.ServerInfo.SupportedVersions[0]);
            }
          }
          dialectClass = GetServerDialectName(vendor.ServerType, serverVersion);
        }
        if (dialectClass != "")
        {
          SetProperty(sessionFactoryElement, "dialect", dialectClass, NS_CONFIGURATION);
        }

        // driver class
        string driverClass = settings.DriverClass;
        if (string.IsNullOrEmpty(driverClass))
          driverClass = GetProviderClassName(vendor, assemblyName);
        if (driverClass != "")
        {
          SetProperty(sessionFactoryElement, "connection.driver_class", driverClass, NS_CONFIGURATION);
        }

        // connection
        if (Model.Connection != null && !string.IsNullOrEmpty(Model.Connection.ConnectionString))
        {
          // The model's connection string is copied verbatim into the configuration file.
          SetProperty(sessionFactoryElement, "connection.connection_string", Model.Connection.ConnectionString, NS_CONFIGURATION);
        }
      }

      // Only the three listed proxy factories write factory_class; any other value writes nothing.
      if (settings.ProxyFactory.HasValue)
      {
        switch (settings.ProxyFactory.Value)
        {
          case HibernateConfigurationProxyFactory.Castle:
            {
              SetProperty(sessionFactoryElement, "proxyfactory.factory_class", "NHibernate.ByteCode.Castle.ProxyFactoryFactory, NHibernate.ByteCode.Castle", NS_CONFIGURATION);
              break;
            }
          case HibernateConfigurationProxyFactory.Linfu:
            {
              SetProperty(sessionFactoryElement, "proxyfactory.factory_class", "NHibernate.ByteCode.LinFu.ProxyFactoryFactory, NHibernate.ByteCode.LinFu", NS_CONFIGURATION);
              break;
            }
          case HibernateConfigurationProxyFactory.Spring:
            {
              SetProperty(sessionFactoryElement, "proxyfactory.factory_class", "NHibernate.ByteCode.Spring.ProxyFactoryFactory, NHibernate.ByteCode.Spring", NS_CONFIGURATION);
              break;
            }
        }
      }

      // String settings are written only when non-empty. An empty setting never removes a property
      // already in the file, because SetProperty only adds or replaces.
      if (!string.IsNullOrEmpty(settings.CacheProviderClass))
      {
        SetProperty(sessionFactoryElement, "cache.provider_class", settings.CacheProviderClass, NS_CONFIGURATION);
      }

      if (!string.IsNullOrEmpty(settings.CacheQueryCacheFactory))
      {
        SetProperty(sessionFactoryElement, "cache.query_cache_factory", settings.CacheQueryCacheFactory, NS_CONFIGURATION);
      }

      if (!string.IsNullOrEmpty(settings.CacheRegionPrefix))
      {
        SetProperty(sessionFactoryElement, "cache.region_prefix", settings.CacheRegionPrefix, NS_CONFIGURATION);
      }

      if (!string.IsNullOrEmpty(settings.QuerySubstitutions))
      {
        SetProperty(sessionFactoryElement, "query_substitutions", settings.QuerySubstitutions, NS_CONFIGURATION);
      }

      if (!string.IsNullOrEmpty(settings.TransactionFactoryClass))
      {
        SetProperty(sessionFactoryElement, "transaction_factory_class", settings.TransactionFactoryClass, NS_CONFIGURATION);
      }

      if (!string.IsNullOrEmpty(settings.DefaultCatalog))
      {
        SetProperty(sessionFactoryElement, "default_catalog", settings.DefaultCatalog, NS_CONFIGURATION);
      }

      if (!string.IsNullOrEmpty(settings.DefaultSchema))
      {
        SetProperty(sessionFactoryElement, "default_schema", settings.DefaultSchema, NS_CONFIGURATION);
      }

      if (settings.DefaultEntityMode.HasValue)
      {
        // Nullable values are written via ToString().ToLowerInvariant(); for example, an enum
        // value is written as its lowercased name and true becomes "true".
        SetProperty(sessionFactoryElement, "default_entity_mode", settings.DefaultEntityMode.ToString().ToLowerInvariant(), NS_CONFIGURATION);
      }

      if (settings.MaxFetchDepth.HasValue)
      {
        SetProperty(sessionFactoryElement, "max_fetch_depth", settings.MaxFetchDepth.ToString(), NS_CONFIGURATION);
      }

      if (settings.DefaultBatchFetchSize.HasValue)
      {
        SetProperty(sessionFactoryElement, "default_batch_fetch_size", settings.DefaultBatchFetchSize.ToString(), NS_CONFIGURATION);
      }

      if (settings.UseSecondLevelCache.HasValue)
      {
        SetProperty(sessionFactoryElement, "cache.use_second_level_cache", settings.UseSecondLevelCache.ToString().ToLowerInvariant(), NS_CONFIGURATION);
      }

      if (settings.CacheUseMinimalPuts.HasValue)
      {
        SetProperty(sessionFactoryElement, "cache.use_minimal_puts", settings.CacheUseMinimalPuts.ToString().ToLowerInvariant(), NS_CONFIGURATION);
      }

      if (settings.CacheUseQueryCache.HasValue)
      {
        SetProperty(sessionFactoryElement, "cache.use_query_cache", settings.CacheUseQueryCache.ToString().ToLowerInvariant(), NS_CONFIGURATION);
      }

      if (settings.GenerateStatistics.HasValue)
      {
        SetProperty(sessionFactoryElement, "generate_statistics", settings.GenerateStatistics.ToString().ToLowerInvariant(), NS_CONFIGURATION);
      }

      if (settings.ShowSQL.HasValue)
      {
        SetProperty(sessionFactoryElement, "show_sql", settings.ShowSQL.ToString().ToLowerInvariant(), NS_CONFIGURATION);
      }

      if (settings.FormatSQL.HasValue)
      {
        SetProperty(sessionFactoryElement, "format_sql", settings.FormatSQL.ToString().ToLowerInvariant(), NS_CONFIGURATION);
      }

      if (settings.UseOuterJoin.HasValue)
      {
        SetProperty(sessionFactoryElement, "use_outer_join", settings.UseOuterJoin.ToString().ToLowerInvariant(), NS_CONFIGURATION);
      }

      if (settings.UseSQLComments.HasValue)
      {
        SetProperty(sessionFactoryElement, "use_sql_comments", settings.UseSQLComments.ToString().ToLowerInvariant(), NS_CONFIGURATION);
      }

      if (settings.UseProxyValidator.HasValue)
      {
        SetProperty(sessionFactoryElement, "use_proxy_validator", settings.UseProxyValidator.ToString().ToLowerInvariant(), NS_CONFIGURATION);
      }

      // The mapping element's assembly attribute points NHibernate at the model's default assembly
      // and is replaced on every save.
      if (!string.IsNullOrEmpty(assemblyName))
      {
        XmlElement mappingElement = sessionFactoryElement["mapping"];
        if (mappingElement == null)
        {
          mappingElement = doc.CreateElement("mapping", NS_CONFIGURATION);
          sessionFactoryElement.AppendChild(mappingElement);
        }
        mappingElement.SetAttribute("assembly", assemblyName);

      }

      EdUtils.StopCachingSQLAuthenticationSecureInformation(configurationFile);

      // Saving writes the whole document back, so elements and properties not touched above are
      // kept as they were loaded.
      doc.Save(configurationFile);
    }

    /// <summary>
    /// Adds or updates a single property element. It finds the first child with the matching name
    /// attribute, creates one in the given namespace if there is none, and replaces its text.
    /// Duplicate properties beyond the first are left unchanged.
    /// </summary>
    private void SetProperty(XmlElement sessionFactoryElement, string propertyName, string value, string ns)
    {
      XmlElement propertyElement = GetPropertyElement(sessionFactoryElement, "property", propertyName);
      if (propertyElement == null)
      {
        propertyElement = sessionFactoryElement.OwnerDocument.CreateElement("property", ns);
        propertyElement.SetAttribute("name", propertyName);
        sessionFactoryElement.AppendChild(propertyElement);
      }

      propertyElement.InnerText = value;
    }

    /// <summary>
    /// Scans only the direct children, comparing each node's qualified Name and its name attribute,
    /// and returns the first match or null. A prefixed element such as nh:property would not match.
    /// </summary>
    private XmlElement GetPropertyElement(XmlElement sessionFactoryElement, string elementName, string propertyName)
    {
      foreach (XmlNode node in sessionFactoryElement.ChildNodes)
      {
        if (node.Name == elementName)
        {
          XmlAttribute nameAttribute = node.Attributes["name"];
          if (nameAttribute != null && nameAttribute.Value == propertyName)
          {
            return (XmlElement)node;
          }
        }
      }

      return null;
    }

    private void SaveSeparateConfiguration()
    {
      string modelFolder = Path.GetDirectoryName(Model.FullFileName);

      string modelFileName = (Path.GetFileNameWithoutExtension(Model.FullFileName));

      // For example, a model at C:\P\Model1.edml gives C:\P\Model1.cfg.xml.
      string configurationFile = Path.Combine(modelFolder, modelFileName + ".cfg.xml");

      // The file is reset to an empty configuration skeleton each time, so earlier contents are
      // discarded and the load in SaveConfiguration succeeds. Every property is then rebuilt from
      // the current settings.
      File.WriteAllText(configurationFile, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n\r\n</configuration>", System.Text.Encoding.UTF8);

      SaveConfiguration(configurationFile);

      var modelProjectItem = this.modelProjectItem;
      if (modelProjectItem != null && modelProjectItem.ProjectItems != null)
      {
        // The file is added under the model's project item. A failure to set the copy property is
        // ignored, leaving the file added but with its default copy setting.
        var added = modelProjectItem.ProjectItems.AddFromFileSafely(configurationFile);
        try
        {
          added.SetPropertyValue("CopyToOutputDirectory", CopyAlways);
        }
        catch
        {
        }
      }
    }

    protected override List<string> GetModelProjectReferences()
    {
      // The base class's references come first; NHibernate references and
      // System.Runtime.Serialization are appended to them.
      List<string> references = base.GetModelProjectReferences();

      string nhibernateAssembliesPath = (string)Devart.Shell.ServiceManager.Options.GetValue("NHibernateOptions", "NHibernateAssembliesPath");
      // .NET Core projects, or a missing NHibernate assemblies path in the options, get references
      // by assembly name; otherwise full DLL paths under that folder are used.
      if (ModelProject.GetIsDotNetCore() || string.IsNullOrEmpty(nhibernateAssembliesPath))
      {
        references.Add("Iesi.Collections");
        references.Add("NHibernate");
      }
      else
      {
        references.Add(Path.Combine(nhibernateAssembliesPath, "Iesi.Collections.dll"));
        references.Add(Path.Combine(nhibernateAssembliesPath, "NHibernate.dll"));
      }

      references.Add("System.Runtime.Serialization");

      return references;
    }
  }

  #endregion Class HibernateVsCodeGenerationService

}
