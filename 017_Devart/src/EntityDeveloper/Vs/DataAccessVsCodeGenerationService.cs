/*
 * Regenerates one project's application configuration file from a data-access model's
 * configuration settings. It also extends the list of assembly references that the generated model
 * project needs. SaveMappingFiles is the entry point: it checks two settings switches and finds
 * the startup project's app config. It then hands the file path to SaveConfigurationXmlFile, which
 * loads the existing XML and finds or creates each element. For every attribute the service
 * manages, it either writes the setting's value or removes the attribute, then checks the file out
 * and saves it. The small helpers at the end do the case conversion, the attribute set-or-remove,
 * and the lookup of named child elements.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Devart.Common.Vs;
using EnvDTE;
using EnvDTE80;
using VSLangProj;
using VsWebSite;
using Document = EnvDTE.Document;
using Solution = EnvDTE.Solution;
using TextSelection = EnvDTE.TextSelection;
using Configuration = System.Configuration.Configuration;

using Devart.Common;
using EntityDeveloper;
using EntityDeveloper.DataAccess;
using EntityDeveloper.SourceControl;
using Microsoft.VisualStudio.Shell;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// Data-access flavour of the Visual Studio code generation service; it overrides only the
  /// mapping-file save step and the reference list, leaving the rest of generation to the base
  /// class.
  /// </summary>
  internal class DataAccessVsCodeGenerationService : VsCodeGenerationService
  {
    /// <summary>
    /// All state (project item, model, file-change suspender) is passed straight to the base class;
    /// this class keeps no fields of its own.
    /// </summary>
    public DataAccessVsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
      : base(modelProjectItem, model, fileChangesSuspender)
    {
    }

    /// <summary>
    /// Writes the configuration file only when saving configuration is enabled and XML
    /// configuration generation is also selected; if either switch is off, nothing is touched.
    /// </summary>
    protected override void SaveMappingFiles()
    {
      // Model.Settings is cast to DataAccessModelSettings here, so this override assumes the model
      // always carries data-access settings.
      if (((DataAccessModelSettings)Model.Settings).ConfigurationSettings.EnableSaveConfiguration)
      {
        if (((DataAccessModelSettings)Model.Settings).ConfigurationSettings.GenerateXmlConfiguration)
        {
          // With no project object behind the startup project there is no app config to find, so
          // the save is skipped silently rather than failing.
          if (StartupProject.Object == null)
            return;
          // Only the file path of the returned Configuration is used; the file is then edited as
          // raw XML, not through the configuration API.
          Configuration configuration = ProjectHelper.CreateProjectWrapper(StartupProject).GetAppConfig();
          SaveConfigurationXmlFile(configuration.FilePath);
        }
      }
    }

    /// <summary>
    /// Starts from the base class's reference list and appends to it, so whatever the base returns
    /// is kept and extended.
    /// </summary>
    protected override List<string> GetModelProjectReferences()
    {
      List<string> references = base.GetModelProjectReferences();
      // Always added, whatever the model contains.
      references.Add("System.Runtime.Serialization");

      // add references for SQL Server specific types
      if (Model.Classes.Any(p => p.Properties.Any(p1 => p1.Type is DataAccessType && ((DataAccessType)p1.Type == DataAccessType.Geometry || (DataAccessType)p1.Type == DataAccessType.Geography || (DataAccessType)p1.Type == DataAccessType.HierarchyId)))
        || Model.Methods.Any(p => p.Parameters.Any(p1 => p1.Type is DataAccessType && ((DataAccessType)p1.Type == DataAccessType.Geometry || (DataAccessType)p1.Type == DataAccessType.Geography || (DataAccessType)p1.Type == DataAccessType.HierarchyId))))
      {
        // Added when at least one class property or at least one method parameter has a Geometry,
        // Geography or HierarchyId type; a model with none of these gets no such reference.
        references.Add("Microsoft.SqlServer.Types");
      }
      // The caller receives the same list instance the base method returned, now extended.
      return references;
    }

    /// <summary>
    /// Edits the file in place: elements this code manages are found or created, their attributes
    /// are set or removed, and any other content in the file is left as loaded.
    /// </summary>
    private void SaveConfigurationXmlFile(string fileName)
    {
      // check configuration file is under source control
      if ((RequestManager.Instance != null) && !RequestManager.Instance.CanModify(fileName))
        throw new EdSourceControlException("Configuration file cannot be updated. File checkout was canceled.");

      // doc is filled from disk below, and every element lookup and creation in this method goes
      // through it.
      XmlDocument doc = new XmlDocument();
      DataAccessContextModel model = (DataAccessContextModel)Model;
      // s holds every configuration value written below; a null nullable value or an empty string
      // means "not set", and the matching attribute is then removed.
      DataAccessConfigurationSettings s = model.Settings.ConfigurationSettings;

      // load existing file
      try
      {
        // The source-control check above runs before this load, so a refused checkout throws even
        // if the file later turns out to be unreadable.
        doc.Load(fileName);
      }
      catch
      {
        // Any load failure, including a missing file or malformed XML, ends the method without
        // writing anything and without reporting an error.
        return;
      }

      // <configuration>
      XmlElement xConfiguration = doc["configuration"];
      // A loaded document without a root configuration element gets one appended, so the rest of
      // the method can always assume it exists.
      if (xConfiguration == null)
      {
        xConfiguration = doc.CreateElement("configuration");
        doc.AppendChild(xConfiguration);
      }

      // <configSections>
      XmlElement xConfigSections = xConfiguration["configSections"];
      XmlElement xConfigSection = null;
      // The configSections element and the section entry for this configuration block are each
      // created only when absent, so repeated saves do not duplicate them.
      if (xConfigSections == null)
      {
        xConfigSections = doc.CreateElement("configSections");
        // InsertAfter with a null reference node inserts at the start, making configSections the
        // first child, which .NET configuration files require.
        xConfiguration.InsertAfter(xConfigSections, null);
      }
      else
      {
        // An existing section entry is matched by element name "section" plus name attribute; the
        // first match is reused.
        xConfigSection = FindSection(xConfigSections, "section", "openAccessConfiguration");
      }
      // Reached both when configSections was just created and when no matching section entry
      // exists in an existing one.
      if (xConfigSection == null)
      {
        xConfigSection = doc.CreateElement("section");
        xConfigSection.SetAttribute("name", "openAccessConfiguration");
        xConfigSections.AppendChild(xConfigSection);
      }
      // type and requirePermission are overwritten on every save, so manual edits to these two
      // attributes do not survive regeneration.
      xConfigSection.SetAttribute("type", "Telerik.OpenAccess.Config.OpenAccessConfigSectionHandler, Telerik.OpenAccess");
      xConfigSection.SetAttribute("requirePermission", "false");

      // Every element created below the section handler is created in this namespace. Existing
      // elements are still found by name only, so an element is matched whatever its namespace.
      string ns = "http://www.telerik.com/OpenAcessConfiguration";

      // <openAccessConfiguration>
      XmlElement xOpenAccessConfiguration = xConfiguration["openAccessConfiguration"];
      if (xOpenAccessConfiguration == null)
      {
        // Appended at the end of configuration, after configSections and any other sections
        // already present.
        xOpenAccessConfiguration = doc.CreateElement("openAccessConfiguration", ns);
        xConfiguration.AppendChild(xOpenAccessConfiguration);
      }

      // <backendConfiguration>
      XmlElement xBackendConfiguration = (XmlElement)FindSection(xOpenAccessConfiguration, "backendConfiguration", Model.Name);
      // Each model owns one backendConfiguration element, identified by a name attribute equal to
      // the model name, so several models can share one file without overwriting each other.
      if (xBackendConfiguration == null)
      {
        xBackendConfiguration = doc.CreateElement("backendConfiguration", ns);
        xOpenAccessConfiguration.AppendChild(xBackendConfiguration);
      }

      // Re-set even on a found element; it already matches, but a newly created element needs it.
      xBackendConfiguration.SetAttribute("name", Model.Name);
      // The backend value gets its first letter lowercased; for example, a backend string "Abc" is
      // written as "abc".
      xBackendConfiguration.SetAttribute("backend", ToLowerCaseFirst(model.GetBackend()));
      // The provider name comes from the vendor's invariant name when a vendor is found for the
      // model, and otherwise from the model-first target provider name.
      xBackendConfiguration.SetAttribute("providerName", Services.GetVendor(model) != null ? Services.GetVendor(model).InvariantName : ((ModelFirstSettings)model.Settings.ModelFirstSettings).TargetProviderName);
      // AddAttribute removes the driver attribute when the driver setting is null or empty, the
      // same set-or-remove rule used for every value below.
      AddAttribute(xBackendConfiguration, "driver", s.Driver);

      // <runtime>
      XmlElement xConfigurationSettings = xBackendConfiguration["runtime"];
      // runtime, secondLevelCache, logging, connectionPool and highLowKeyGenerator are created on
      // demand and kept even when all their attributes end up removed.
      if (xConfigurationSettings == null)
      {
        xConfigurationSettings = doc.CreateElement("runtime", ns);
        xBackendConfiguration.AppendChild(xConfigurationSettings);
      }
      // Each nullable setting follows one pattern: when set, it is written via ToString, and
      // boolean-like values are lowercased (true becomes "True" becomes "true"). When null, the
      // attribute is removed, so stale values from earlier saves disappear.
      if (s.AllowReadAfterDelete != null)
        AddAttribute(xConfigurationSettings, "allowReadAfterDelete", s.AllowReadAfterDelete.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("allowReadAfterDelete");

      if (s.AllowReadAfterDispose != null)
        AddAttribute(xConfigurationSettings, "allowReadAfterDispose", s.AllowReadAfterDispose.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("allowReadAfterDispose");

      if (s.CacheReferenceType != null)
        AddAttribute(xConfigurationSettings, "cacheReferenceType", s.CacheReferenceType.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("cacheReferenceType");

      if (s.CheckObjectConsistencyOnCommit != null)
        AddAttribute(xConfigurationSettings, "checkObjectConsistencyOnCommit", s.CheckObjectConsistencyOnCommit.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("checkObjectConsistencyOnCommit");

      if (s.CheckSchemaConsistencyOnStartup != null)
        AddAttribute(xConfigurationSettings, "checkSchemaConsistencyOnStartup", s.CheckSchemaConsistencyOnStartup.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("checkSchemaConsistencyOnStartup");

      // classBehavior lowercases only the first letter instead of the whole string, so a value
      // such as "SomeBehavior" becomes "someBehavior".
      if (s.ClassBehavior != null)
        AddAttribute(xConfigurationSettings, "classBehavior", ToLowerCaseFirst(s.ClassBehavior.ToString()));
      else
        xConfigurationSettings.RemoveAttribute("classBehavior");

      if (s.CloseDatabaseWithActiveTransactions != null)
        AddAttribute(xConfigurationSettings, "closeDatabaseWithActiveTransactions", s.CloseDatabaseWithActiveTransactions.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("closeDatabaseWithActiveTransactions");

      if (s.CloseScopesWithActiveTransaction != null)
        AddAttribute(xConfigurationSettings, "closeScopesWithActiveTransaction", s.CloseScopesWithActiveTransaction.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("closeScopesWithActiveTransaction");

      // For numeric settings ToLowerInvariant has no effect; the number is written as ToString
      // produces it.
      if (s.CompiledQueryCacheSize != null)
        AddAttribute(xConfigurationSettings, "compiledQueryCacheSize", s.CompiledQueryCacheSize.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("compiledQueryCacheSize");

      // Unlike most settings, concurrency is written with the casing ToString returns, not
      // lowercased.
      if (s.Concurrency != null)
        AddAttribute(xConfigurationSettings, "concurrency", s.Concurrency.ToString());
      else
        xConfigurationSettings.RemoveAttribute("concurrency");

      if (s.InterceptDefaultFetchGroupFieldAccess != null)
        AddAttribute(xConfigurationSettings, "interceptDefaultFetchGroupFieldAccess", s.InterceptDefaultFetchGroupFieldAccess.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("interceptDefaultFetchGroupFieldAccess");

      if (s.LikeWithEscape != null)
        AddAttribute(xConfigurationSettings, "likeWithEscape", s.LikeWithEscape.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("likeWithEscape");

      // String settings are tested for emptiness rather than null, so an empty string removes the
      // attribute just like null does.
      if (!string.IsNullOrEmpty(s.LockSqlSuffix))
        AddAttribute(xConfigurationSettings, "lockSqlSuffix", s.LockSqlSuffix);
      else
        xConfigurationSettings.RemoveAttribute("lockSqlSuffix");

      // Numeric values below are written without case conversion.
      if (s.LockTimeoutMSec != null)
        AddAttribute(xConfigurationSettings, "lockTimeoutMSec", s.LockTimeoutMSec.ToString());
      else
        xConfigurationSettings.RemoveAttribute("lockTimeoutMSec");

      if (s.MediumTrust != null)
        AddAttribute(xConfigurationSettings, "mediumTrust", s.MediumTrust.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("mediumTrust");

      if (s.NullsFirst != null)
        AddAttribute(xConfigurationSettings, "nullsFirst", s.NullsFirst.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("nullsFirst");

      if (s.OnlyMetadata != null)
        AddAttribute(xConfigurationSettings, "onlyMetadata", s.OnlyMetadata.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("onlyMetadata");

      if (s.ParallelFetchingEnabled != null)
        AddAttribute(xConfigurationSettings, "parallelFetchingEnabled", s.ParallelFetchingEnabled.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("parallelFetchingEnabled");

      if (s.PerformanceCounter != null)
        AddAttribute(xConfigurationSettings, "performanceCounter", s.PerformanceCounter.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("performanceCounter");

      if (!string.IsNullOrEmpty(s.PerformanceCounterName))
        AddAttribute(xConfigurationSettings, "performanceCounterName", s.PerformanceCounterName);
      else
        xConfigurationSettings.RemoveAttribute("performanceCounterName");

      if (s.ReadOnly != null)
        AddAttribute(xConfigurationSettings, "readOnly", s.ReadOnly.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("readOnly");

      if (s.RequirePersistentClasses != null)
        AddAttribute(xConfigurationSettings, "requirePersistentClasses", s.RequirePersistentClasses.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("requirePersistentClasses");

      if (s.RetainConnectionInOptimisticTransaction != null)
        AddAttribute(xConfigurationSettings, "retainConnectionInOptimisticTransaction", s.RetainConnectionInOptimisticTransaction.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("retainConnectionInOptimisticTransaction");

      if (s.ReturnNullForRowNotFound != null)
        AddAttribute(xConfigurationSettings, "returnNullForRowNotFound", s.ReturnNullForRowNotFound.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("returnNullForRowNotFound");

      if (s.ScopeImplementationPoolEnabled != null)
        AddAttribute(xConfigurationSettings, "scopeImplementationPoolEnabled", s.ScopeImplementationPoolEnabled.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("scopeImplementationPoolEnabled");

      if (s.ScopeImplementationPoolMaxIdle != null)
        AddAttribute(xConfigurationSettings, "scopeImplementationPoolMaxIdle", s.ScopeImplementationPoolMaxIdle.ToString());
      else
        xConfigurationSettings.RemoveAttribute("scopeImplementationPoolMaxIdle");

      if (s.StatementBatchingEnabled != null)
        AddAttribute(xConfigurationSettings, "statementBatchingEnabled", s.StatementBatchingEnabled.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("statementBatchingEnabled");

      if (s.SupportConcurrentThreadsInScope != null)
        AddAttribute(xConfigurationSettings, "supportConcurrentThreadsInScope", s.SupportConcurrentThreadsInScope.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("supportConcurrentThreadsInScope");

      if (s.UseUTCForAutoSetValues != null)
        AddAttribute(xConfigurationSettings, "useUTCForAutoSetValues", s.UseUTCForAutoSetValues.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("useUTCForAutoSetValues");

      if (s.UseUTCForReadValues != null)
        AddAttribute(xConfigurationSettings, "useUTCForReadValues", s.UseUTCForReadValues.ToString().ToLowerInvariant());
      else
        xConfigurationSettings.RemoveAttribute("useUTCForReadValues");

      // <secondLevelCache>
      XmlElement xSecondLevelCacheSettings = xBackendConfiguration["secondLevelCache"];
      // Second-level cache attributes go on their own child element of backendConfiguration,
      // following the same set-or-remove rule.
      if (xSecondLevelCacheSettings == null)
      {
        xSecondLevelCacheSettings = doc.CreateElement("secondLevelCache", ns);
        xBackendConfiguration.AppendChild(xSecondLevelCacheSettings);
      }
      // cacheQueryResults and enabled are lowercased like the other boolean-like settings.
      if (s.CacheQueryResults != null)
        AddAttribute(xSecondLevelCacheSettings, "cacheQueryResults", s.CacheQueryResults.ToString().ToLowerInvariant());
      else
        xSecondLevelCacheSettings.RemoveAttribute("cacheQueryResults");

      if (s.CacheEnabled != null)
        AddAttribute(xSecondLevelCacheSettings, "enabled", s.CacheEnabled.ToString().ToLowerInvariant());
      else
        xSecondLevelCacheSettings.RemoveAttribute("enabled");

      // The three cache size counts are written with plain ToString.
      if (s.CacheNumberOfObjects != null)
        AddAttribute(xSecondLevelCacheSettings, "numberOfObjects", s.CacheNumberOfObjects.ToString());
      else
        xSecondLevelCacheSettings.RemoveAttribute("numberOfObjects");

      if (s.CacheNumberOfObjectsPerQueryResults != null)
        AddAttribute(xSecondLevelCacheSettings, "numberOfObjectsPerQueryResults", s.CacheNumberOfObjectsPerQueryResults.ToString());
      else
        xSecondLevelCacheSettings.RemoveAttribute("numberOfObjectsPerQueryResults");

      if (s.CacheNumberOfQueryResults != null)
        AddAttribute(xSecondLevelCacheSettings, "numberOfQueryResults", s.CacheNumberOfQueryResults.ToString());
      else
        xSecondLevelCacheSettings.RemoveAttribute("numberOfQueryResults");

      // The cache strategy is written fully lowercased, unlike concurrency above.
      if (s.CacheStrategy != null)
        AddAttribute(xSecondLevelCacheSettings, "strategy", s.CacheStrategy.ToString().ToLowerInvariant());
      else
        xSecondLevelCacheSettings.RemoveAttribute("strategy");

      // <logging>
      XmlElement xLoggingSettings = xBackendConfiguration["logging"];
      // The logging element itself is kept even when no logging settings are present; only its
      // attributes and downloader child come and go.
      if (xLoggingSettings == null)
      {
        xLoggingSettings = doc.CreateElement("logging", ns);
        xBackendConfiguration.AppendChild(xLoggingSettings);
      }

      // The downloader block is switched on by the presence of any one of its ten settings. One
      // non-null value, or one non-empty string among filename and dateFormat, is enough to write
      // downloaderEnabled and keep the downloader element.
      if (s.DownloaderAppend != null ||
        s.DownloaderEventText != null ||
        s.DownloaderEventBinary != null ||
        !string.IsNullOrEmpty(s.DownloaderFilename) ||
        !string.IsNullOrEmpty(s.DownloaderDateFormat) ||
        s.DownloaderEventPollSeconds != null ||
        s.DownloaderMaxFileSizeKB != null ||
        s.DownloaderMetricBinary != null ||
        s.DownloaderMetricPollSeconds != null ||
        s.DownloaderNumberOfBackups != null)
      {
        // Written as the literal "true"; no setting controls it directly, since it follows from
        // the condition above.
        AddAttribute(xLoggingSettings, "downloaderEnabled", "true");

        // <downloader>
        XmlElement xDownloaderSettings = xLoggingSettings["downloader"];
        // Reused if already present, so its attributes are updated in place instead of the element
        // being rebuilt.
        if (xDownloaderSettings == null)
        {
          xDownloaderSettings = doc.CreateElement("downloader", ns);
          xLoggingSettings.AppendChild(xDownloaderSettings);
        }
        if (s.DownloaderAppend != null)
          AddAttribute(xDownloaderSettings, "append", s.DownloaderAppend.ToString().ToLowerInvariant());
        else
          xDownloaderSettings.RemoveAttribute("append");

        // dateFormat and filename are strings, so emptiness rather than null decides whether they
        // are written.
        if (!string.IsNullOrEmpty(s.DownloaderDateFormat))
          AddAttribute(xDownloaderSettings, "dateFormat", s.DownloaderDateFormat.ToString());
        else
          xDownloaderSettings.RemoveAttribute("dateFormat");

        if (s.DownloaderEventBinary != null)
          AddAttribute(xDownloaderSettings, "eventBinary", s.DownloaderEventBinary.ToString().ToLowerInvariant());
        else
          xDownloaderSettings.RemoveAttribute("eventBinary");

        if (s.DownloaderEventPollSeconds != null)
          AddAttribute(xDownloaderSettings, "eventPollSeconds", s.DownloaderEventPollSeconds.ToString());
        else
          xDownloaderSettings.RemoveAttribute("eventPollSeconds");

        if (s.DownloaderEventText != null)
          AddAttribute(xDownloaderSettings, "eventText", s.DownloaderEventText.ToString().ToLowerInvariant());
        else
          xDownloaderSettings.RemoveAttribute("eventText");

        if (!string.IsNullOrEmpty(s.DownloaderFilename))
          AddAttribute(xDownloaderSettings, "filename", s.DownloaderFilename);
        else
          xDownloaderSettings.RemoveAttribute("filename");

        if (s.DownloaderMaxFileSizeKB != null)
          AddAttribute(xDownloaderSettings, "maxFileSizeKB", s.DownloaderMaxFileSizeKB.ToString());
        else
          xDownloaderSettings.RemoveAttribute("maxFileSizeKB");

        if (s.DownloaderMetricBinary != null)
          AddAttribute(xDownloaderSettings, "metricBinary", s.DownloaderMetricBinary.ToString().ToLowerInvariant());
        else
          xDownloaderSettings.RemoveAttribute("metricBinary");

        if (s.DownloaderMetricPollSeconds != null)
          AddAttribute(xDownloaderSettings, "metricPollSeconds", s.DownloaderMetricPollSeconds.ToString());
        else
          xDownloaderSettings.RemoveAttribute("metricPollSeconds");

        if (s.DownloaderNumberOfBackups != null)
          AddAttribute(xDownloaderSettings, "numberOfBackups", s.DownloaderNumberOfBackups.ToString());
        else
          xDownloaderSettings.RemoveAttribute("numberOfBackups");
      }
      else
      {
        // With no downloader settings, both the enabling attribute and the whole downloader
        // element are dropped, so an earlier downloader configuration does not linger.
        xLoggingSettings.RemoveAttribute("downloaderEnabled");
        // Only the first child named downloader is looked up and removed.
        XmlElement xDownloaderSettings = xLoggingSettings["downloader"];
        if (xDownloaderSettings != null)
          xLoggingSettings.RemoveChild(xDownloaderSettings);
      }

      // The remaining logging attributes sit on the logging element itself and are handled whether
      // or not the downloader block exists.
      if (s.EventStoreCapacity != null)
        AddAttribute(xLoggingSettings, "eventStoreCapacity", s.EventStoreCapacity.ToString());
      else
        xLoggingSettings.RemoveAttribute("eventStoreCapacity");

      if (s.LogErrorsToWindowsEventLog != null)
        AddAttribute(xLoggingSettings, "logErrorsToWindowsEventLog", s.LogErrorsToWindowsEventLog.ToString().ToLowerInvariant());
      else
        xLoggingSettings.RemoveAttribute("logErrorsToWindowsEventLog");

      if (s.LogEvents != null)
        AddAttribute(xLoggingSettings, "logEvents", s.LogEvents.ToString().ToLowerInvariant());
      else
        xLoggingSettings.RemoveAttribute("logEvents");

      if (s.LogEventsToSysOut != null)
        AddAttribute(xLoggingSettings, "logEventsToSysOut", s.LogEventsToSysOut.ToString().ToLowerInvariant());
      else
        xLoggingSettings.RemoveAttribute("logEventsToSysOut");

      if (s.LogEventsToTrace != null)
        AddAttribute(xLoggingSettings, "logEventsToTrace", s.LogEventsToTrace.ToString().ToLowerInvariant());
      else
        xLoggingSettings.RemoveAttribute("logEventsToTrace");

      if (s.MetricStoreCapacity != null)
        AddAttribute(xLoggingSettings, "metricStoreCapacity", s.MetricStoreCapacity.ToString());
      else
        xLoggingSettings.RemoveAttribute("metricStoreCapacity");

      if (s.MetricStoreSnapshotInterval != null)
        AddAttribute(xLoggingSettings, "metricStoreSnapshotInterval", s.MetricStoreSnapshotInterval.ToString());
      else
        xLoggingSettings.RemoveAttribute("metricStoreSnapshotInterval");

      if (s.StackTrace != null)
        AddAttribute(xLoggingSettings, "stackTrace", s.StackTrace.ToString().ToLowerInvariant());
      else
        xLoggingSettings.RemoveAttribute("stackTrace");

      // <connectionPool>
      XmlElement xConnectionPoolSettings = xBackendConfiguration["connectionPool"];
      // Connection pool settings follow the same find-or-create and set-or-remove rules.
      if (xConnectionPoolSettings == null)
      {
        xConnectionPoolSettings = doc.CreateElement("connectionPool", ns);
        xBackendConfiguration.AppendChild(xConnectionPoolSettings);
      }
      if (s.ConnectionPoolActiveConnectionTimeout != null)
        AddAttribute(xConnectionPoolSettings, "activeConnectionTimeout", s.ConnectionPoolActiveConnectionTimeout.ToString());
      else
        xConnectionPoolSettings.RemoveAttribute("activeConnectionTimeout");

      if (s.ConnectionPoolBlockWhenFull != null)
        AddAttribute(xConnectionPoolSettings, "blockWhenFull", s.ConnectionPoolBlockWhenFull.ToString().ToLowerInvariant());
      else
        xConnectionPoolSettings.RemoveAttribute("blockWhenFull");

      // The isolation level is written with the casing ToString returns.
      if (s.ConnectionPoolIsolationLevel != null)
        AddAttribute(xConnectionPoolSettings, "isolationLevel", s.ConnectionPoolIsolationLevel.ToString());
      else
        xConnectionPoolSettings.RemoveAttribute("isolationLevel");

      if (s.ConnectionPoolMaxActive != null)
        AddAttribute(xConnectionPoolSettings, "maxActive", s.ConnectionPoolMaxActive.ToString());
      else
        xConnectionPoolSettings.RemoveAttribute("maxActive");

      // Pool type mapping: AdoManaged gives "adoManaged", Ado gives "ado", and any other value
      // gives "integrated".
      if (s.ConnectionPoolType != null)
        AddAttribute(xConnectionPoolSettings, "pool", s.ConnectionPoolType == DataAccessConnectionPoolType.AdoManaged ? "adoManaged" : s.ConnectionPoolType == DataAccessConnectionPoolType.Ado ? "ado" : "integrated");
      else
        xConnectionPoolSettings.RemoveAttribute("pool");

      if (s.ConnectionPoolReserved != null)
        AddAttribute(xConnectionPoolSettings, "reserved", s.ConnectionPoolReserved.ToString().ToLowerInvariant());
      else
        xConnectionPoolSettings.RemoveAttribute("reserved");

      // Like the downloader, the integrated pool element is kept when at least one of its thirteen
      // settings is present and removed entirely when none is.
      if (s.IntegratedPoolConnectRetryCount != null || s.IntegratedPoolConnectRetryIntervalMSec != null || s.IntegratedPoolMaxConnectionAge != null ||
        s.IntegratedPoolMaxIdle != null || s.IntegratedPoolMinIdle != null || s.IntegratedPoolPreparedStatementCacheEnabled != null ||
        s.IntegratedPoolPreparedStatementCacheMax != null || s.IntegratedPoolTestInterval != null || s.IntegratedPoolTestOnAlloc != null ||
        s.IntegratedPoolTestOnException != null || s.IntegratedPoolTestOnRelease != null || s.IntegratedPoolTestWhenIdle != null ||
        !string.IsNullOrEmpty(s.IntegratedPoolValidateSQL))
      {
        // <integrated>
        XmlElement xIntegratedPoolSettings = xConnectionPoolSettings["integrated"];
        // An existing integrated element is updated in place; a new one is appended to
        // connectionPool.
        if (xIntegratedPoolSettings == null)
        {
          xIntegratedPoolSettings = doc.CreateElement("integrated", ns);
          xConnectionPoolSettings.AppendChild(xIntegratedPoolSettings);
        }

        if (s.IntegratedPoolConnectRetryCount != null)
          AddAttribute(xIntegratedPoolSettings, "connectRetryCount", s.IntegratedPoolConnectRetryCount.ToString());
        else
          xIntegratedPoolSettings.RemoveAttribute("connectRetryCount");

        if (s.IntegratedPoolConnectRetryIntervalMSec != null)
          AddAttribute(xIntegratedPoolSettings, "connectRetryIntervalMSec", s.IntegratedPoolConnectRetryIntervalMSec.ToString());
        else
          xIntegratedPoolSettings.RemoveAttribute("connectRetryIntervalMSec");

        if (s.IntegratedPoolMaxConnectionAge != null)
          AddAttribute(xIntegratedPoolSettings, "maxConnectionAge", s.IntegratedPoolMaxConnectionAge.ToString());
        else
          xIntegratedPoolSettings.RemoveAttribute("maxConnectionAge");

        if (s.IntegratedPoolMaxIdle != null)
          AddAttribute(xIntegratedPoolSettings, "maxIdle", s.IntegratedPoolMaxIdle.ToString());
        else
          xIntegratedPoolSettings.RemoveAttribute("maxIdle");

        if (s.IntegratedPoolMinIdle != null)
          AddAttribute(xIntegratedPoolSettings, "minIdle", s.IntegratedPoolMinIdle.ToString());
        else
          xIntegratedPoolSettings.RemoveAttribute("minIdle");

        if (s.IntegratedPoolPreparedStatementCacheEnabled != null)
          AddAttribute(xIntegratedPoolSettings, "preparedStatementCacheEnabled", s.IntegratedPoolPreparedStatementCacheEnabled.ToString().ToLowerInvariant());
        else
          xIntegratedPoolSettings.RemoveAttribute("preparedStatementCacheEnabled");

        if (s.IntegratedPoolPreparedStatementCacheMax != null)
          AddAttribute(xIntegratedPoolSettings, "preparedStatementCacheMax", s.IntegratedPoolPreparedStatementCacheMax.ToString());
        else
          xIntegratedPoolSettings.RemoveAttribute("preparedStatementCacheMax");

        if (s.IntegratedPoolTestInterval != null)
          AddAttribute(xIntegratedPoolSettings, "testInterval", s.IntegratedPoolTestInterval.ToString());
        else
          xIntegratedPoolSettings.RemoveAttribute("testInterval");

        if (s.IntegratedPoolTestOnAlloc != null)
          AddAttribute(xIntegratedPoolSettings, "testOnAlloc", s.IntegratedPoolTestOnAlloc.ToString().ToLowerInvariant());
        else
          xIntegratedPoolSettings.RemoveAttribute("testOnAlloc");

        if (s.IntegratedPoolTestOnException != null)
          AddAttribute(xIntegratedPoolSettings, "testOnException", s.IntegratedPoolTestOnException.ToString().ToLowerInvariant());
        else
          xIntegratedPoolSettings.RemoveAttribute("testOnException");

        if (s.IntegratedPoolTestOnRelease != null)
          AddAttribute(xIntegratedPoolSettings, "testOnRelease", s.IntegratedPoolTestOnRelease.ToString().ToLowerInvariant());
        else
          xIntegratedPoolSettings.RemoveAttribute("testOnRelease");

        if (s.IntegratedPoolTestWhenIdle != null)
          AddAttribute(xIntegratedPoolSettings, "testWhenIdle", s.IntegratedPoolTestWhenIdle.ToString().ToLowerInvariant());
        else
          xIntegratedPoolSettings.RemoveAttribute("testWhenIdle");

        // The validation SQL is written as-is, without trimming or splitting.
        if (!string.IsNullOrEmpty(s.IntegratedPoolValidateSQL))
          AddAttribute(xIntegratedPoolSettings, "validateSql", s.IntegratedPoolValidateSQL);
        else
          xIntegratedPoolSettings.RemoveAttribute("validateSql");
      }
      else
      {
        // Removes only the first integrated child, found by name.
        XmlElement xIntegratedPoolSettings = xConnectionPoolSettings["integrated"];
        if (xIntegratedPoolSettings != null)
          xConnectionPoolSettings.RemoveChild(xIntegratedPoolSettings);
      }

      // <initSql>
      XmlElement xInitSqlSettings = xConnectionPoolSettings["initSql"];
      // Unlike the other elements, initSql is always discarded and rebuilt, so its sql children
      // exactly mirror the current setting with no merging.
      if (xInitSqlSettings != null)
        xConnectionPoolSettings.RemoveChild(xInitSqlSettings);

      // When the init SQL setting is null or empty, the removal above leaves connectionPool with
      // no initSql element at all.
      if (!string.IsNullOrEmpty(s.ConnectionPoolInitSQL))
      {
        xInitSqlSettings = doc.CreateElement("initSql", ns);
        xConnectionPoolSettings.AppendChild(xInitSqlSettings);

        // The text is split on every semicolon; for example, "SET A=1; SET B=2;" gives "SET A=1",
        // " SET B=2" and an empty tail.
        string[] statements = s.ConnectionPoolInitSQL.Split(new[] { ';' });
        foreach (var statement in statements)
        {
          // Whitespace-only fragments such as the empty tail are skipped, but kept fragments are
          // not trimmed, so " SET B=2" keeps its leading space.
          if (!string.IsNullOrEmpty(statement.Trim()))
          {
            XmlElement xSqlSettings = doc.CreateElement("sql", ns);
            // Each statement becomes its own sql element, in the original order.
            xSqlSettings.SetAttribute("statement", statement);
            xInitSqlSettings.AppendChild(xSqlSettings);
          }
        }
      }

      // <highLowKeyGenerator>
      XmlElement xHighLowKeyGeneratorSettings = xBackendConfiguration["highLowKeyGenerator"];
      // The key generator element follows the same find-or-create rule, and its three attributes
      // follow the same set-or-remove rule.
      if (xHighLowKeyGeneratorSettings == null)
      {
        xHighLowKeyGeneratorSettings = doc.CreateElement("highLowKeyGenerator", ns);
        xBackendConfiguration.AppendChild(xHighLowKeyGeneratorSettings);
      }

      // grabSize and start are numbers written with plain ToString; ignoreMissingTables is
      // lowercased.
      if (s.HighLowGeneratorGrabSize != null)
        AddAttribute(xHighLowKeyGeneratorSettings, "grabSize", s.HighLowGeneratorGrabSize.ToString());
      else
        xHighLowKeyGeneratorSettings.RemoveAttribute("grabSize");

      if (s.HighLowGeneratorIgnoreMissingTables != null)
        AddAttribute(xHighLowKeyGeneratorSettings, "ignoreMissingTables", s.HighLowGeneratorIgnoreMissingTables.ToString().ToLowerInvariant());
      else
        xHighLowKeyGeneratorSettings.RemoveAttribute("ignoreMissingTables");

      if (s.HighLowGeneratorStart != null)
        AddAttribute(xHighLowKeyGeneratorSettings, "start", s.HighLowGeneratorStart.ToString());
      else
        xHighLowKeyGeneratorSettings.RemoveAttribute("start");

      // The checkout happens only after all edits are built in memory, just before the write.
      EdUtils.CheckoutFile(fileName);
      // Saving rewrites the whole file from the in-memory document, including every untouched part
      // that was loaded.
      doc.Save(fileName);
    }

    /// <summary>
    /// Returns null or empty input unchanged, which AddAttribute then treats as "remove the
    /// attribute".
    /// </summary>
    private string ToLowerCaseFirst(string s)
    {
      if (string.IsNullOrEmpty(s))
        return s;

      // Only the first character changes, using invariant culture; for example, "Abc" becomes
      // "abc" and "A" becomes "a".
      return char.ToLowerInvariant(s[0]) + s.Substring(1);
    }

    /// <summary>
    /// Central set-or-remove rule: a null or empty value deletes the attribute, so no attribute is
    /// ever written with an empty value through this helper.
    /// </summary>
    private void AddAttribute(XmlElement xElem, string name, string value)
    {
      // Calling RemoveAttribute on an element without that attribute is harmless, so callers need
      // not check first.
      if (!string.IsNullOrEmpty(value))
        xElem.SetAttribute(name, value);
      else
        xElem.RemoveAttribute(name);
    }

    /// <summary>
    /// Scans only direct children of xSection, not deeper descendants.
    /// </summary>
    private XmlElement FindSection(XmlElement xSection, string nodeType, string name)
    {
      foreach (XmlNode node in xSection.ChildNodes)
      {
        // Comparing node.Name skips comments, text and other nodes whose name differs from
        // nodeType.
        if (node.Name == nodeType)
        {
          // Elements without a name attribute are passed over, and only an exact, case-sensitive
          // value match counts.
          XmlAttribute attr = node.Attributes["name"];
          if ((attr != null) && (attr.Value == name))
            return (XmlElement)node;
        }
      }
      // Callers treat null as "create a new element".
      return null;
    }
  }
}
