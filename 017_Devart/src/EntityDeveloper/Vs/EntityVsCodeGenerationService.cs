/*
 * Adds Entity Framework-specific steps to the Visual Studio code generation service: writing
 * mapping files for web site projects, building the entity connection string, adding assembly
 * references, and updating the startup project's configuration file after generation. The base
 * class drives the process and calls these overrides. AfterGeneration is the entry point for
 * configuration changes. It registers the provider factory and EF6 provider services in the
 * configuration file, and for the two ODP.NET providers it adds REF CURSOR parameter settings.
 * Each updater loads the configuration XML, adds only entries it does not find there, and saves
 * the file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using Devart.Common.Vs;
using EnvDTE;
using EntityDeveloper;
using EntityDeveloper.EntityFramework;
using EntityDeveloper.EntityFramework.Serialization;
using EntityDeveloper.EntityFramework.Storage;
using EntityDeveloper.SourceControl;
using EntityDeveloper.Utils;

namespace Devart.EntityDeveloper.Vs
{
  /// <summary>
  /// Narrows the base service to entity models. Every override reads the model through the typed
  /// Model property below.
  /// </summary>
  internal class EntityVsCodeGenerationService : VsCodeGenerationService
  {
    public EntityVsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
      : base(modelProjectItem, model, fileChangesSuspender)
    {
    }

    public new EntityContextModel Model
    {
      get
      {
        // The cast throws InvalidCastException if the base model is not an EntityContextModel, so
        // this service must be constructed with an entity model.
        return (EntityContextModel)base.Model;
      }
    }
    
    protected override void SaveMappingFiles()
    {
      // For web site projects the three mapping files sit next to the model and are attached as
      // nested items of the model's project item. For a model file named Shop in C:\Site\App_Code,
      // they are C:\Site\App_Code\Shop.csdl, Shop.ssdl and Shop.msl.
      if (ModelProject.IsWebSiteProject())
      {
        string modelPath = Path.GetDirectoryName(Model.FullFileName);

        string modelName = Path.GetFileNameWithoutExtension(Model.FullFileName);
        string csdlFileName = modelName + ".csdl";
        string ssdlFileName = modelName + ".ssdl";
        string mslFileName = modelName + ".msl";

        string[] mappingFiles = new[] {csdlFileName, ssdlFileName, mslFileName};

        var projectItem = modelProjectItem;
        // Without a model project item or child collection, the files are still written below but
        // not added to the project.
        if (projectItem != null && projectItem.ProjectItems != null)
        {
          foreach (string mappingFileName in mappingFiles)
          {
            string mappingPath = Path.Combine(modelPath, mappingFileName);
            projectItem.ProjectItems.AddFromFileSafely(mappingPath);
          }
        }
      }

      if (ModelProject.IsWebSiteProject())
      {
        string modelPath = Path.GetDirectoryName(Model.FullFileName);
        // The process-wide current directory is saved so the finally block can restore it even if
        // writing the mapping files throws. Relative paths resolved during the save are taken from
        // the model folder.
        string currentDirectory = Environment.CurrentDirectory;

        if (Directory.Exists(modelPath))
          Directory.SetCurrentDirectory(modelPath);
        try
        {
          EntityContextModel model = Model;
          // Writes the CSDL, SSDL and MSL content of the model into the model folder, using the
          // model's file name as the base name.
          Edmx.SaveXmlMappingToFiles(model, modelPath, model.FileName);
        }
        finally
        {
          Directory.SetCurrentDirectory(currentDirectory);
        }
      }
    }

    /// <summary>
    /// Builds on the base connection string. Embedded metadata only gets the model connection's
    /// provider name. Otherwise the connection string is replaced with an EntityClient string whose
    /// metadata location depends on the kind of startup project.
    /// </summary>
    protected override ConnectionStringSettings GetConnectionString()
    {
      EntityContextModel model = Model;
      
      ConnectionStringSettings modelConnectionString = base.GetConnectionString();

      // In the embedded case the connection string text is kept as the base produced it, and only
      // ProviderName is overwritten.
      if (model.MetadataArtifactProcessing == MetadataArtifactProcessing.Embedded)
      {
        modelConnectionString.ProviderName = ((ContextModel)model).Connection.ProviderName;
        return modelConnectionString;
      }

      string metadataFolderName = string.Empty;

      if (model.MetadataArtifactProcessing == MetadataArtifactProcessing.Embedded)
      {
        metadataFolderName = string.Format("res://{0}/", StartupProject == ModelProject ? "*" : (ModelProject.Properties.Item(@"AssemblyName").Value as string));

        metadataFolderName += GetDirectoryPrefix(".");
      }
      else if (StartupProject.IsWebSiteProject())
      {
        metadataFolderName = @"~/App_Code";

        if (!string.IsNullOrEmpty(Model.FullFileName))
        {
          int index = Model.FullFileName.LastIndexOf('\\');
          if (index >= 0)
          {
            string folderName = Model.FullFileName.Substring(0, index);
            // The App_Code search ignores case. If the model is not under App_Code, the default
            // ~/App_Code is kept.
            index = folderName.IndexOf("App_Code", StringComparison.OrdinalIgnoreCase);
            
            if (index != -1)
            {
              folderName = folderName.Substring(index);
              metadataFolderName = "~/" + folderName.Replace('\\', '/');
            }
          }
        }
        // The trailing slash is appended in every web site case, including the default.
        metadataFolderName += "/";
      }
      else if (ProjectHelper.IsWebApplicationProject(StartupProject))
      {
        // Web application projects load metadata files from the bin folder, so the prefix uses
        // forward slashes.
        metadataFolderName = "~/bin/" + GetDirectoryPrefix("/");
      }
      else
      {
        // Other project types resolve metadata relative to the application's working folder, using
        // a dot-separated prefix.
        metadataFolderName = ".\\" + GetDirectoryPrefix(".");
      }

      // GetMetadata combines the model and the chosen folder into the final connection string. The
      // provider is then switched to EntityClient because the string now targets the Entity
      // Framework client.
      modelConnectionString.ConnectionString = global::EntityDeveloper.EntityFramework.ModelUtils.GetMetadata(model, metadataFolderName);
      modelConnectionString.ProviderName = "System.Data.EntityClient";
      
      return modelConnectionString;
    }

    protected override List<string> GetModelProjectReferences()
    {
      var references = base.GetModelProjectReferences();
      // The enum values are compared as integers, which relies on earlier framework versions
      // having lower values than EntityFramework6. Only those earlier versions get the
      // System.Data.Entity assembly reference.
      if ((int)Model.Settings.EntityFrameworkVersion < (int)EntityFrameworkVersion.EntityFramework6)
        references.Add(@"System.Data.Entity");

      // Provider-specific references for the model are appended after the framework references.
      ICollection<string> modelReferences = EntityProviderProjectReferences.GetModelReferences(Model);
      references.AddRange(modelReferences);

      return references;
    }

    /// <summary>
    /// Runs the base post-generation steps first, then updates the configuration file.
    /// </summary>
    protected override void AfterGeneration()
    {
      base.AfterGeneration();

      // Any exception from either configuration step is caught and discarded, including the source
      // control and NotImplementedException cases thrown below. Generation therefore completes
      // even if the configuration file cannot be updated.
      try
      {
        if (Model.Connection != null)
        {
          // REF CURSOR settings are written only for the unmanaged and managed ODP.NET providers.
          if (Model.Connection.ProviderName == "Oracle.DataAccess.Client" || Model.Connection.ProviderName == "Oracle.ManagedDataAccess.Client")
            GenerateOracleOracleCursorParameterSettings();
        }
        
        GenerateProviderFactoryConfigurationForOldProvider();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Sequence of guards followed by one load, edit and save of the startup project's
    /// configuration file. Each guard returns without changes. The two writers below share the
    /// loaded document, so both edits go into a single save.
    /// </summary>
    private void GenerateProviderFactoryConfigurationForOldProvider()
    {
      // .NET Core targets are skipped entirely.
      if (Model.Settings.TargetFramework.IsNetCore())
        return;

      // Continues only if provider factory registration is requested, or if provider services
      // registration is requested for EF6.
      if (!Model.Settings.WriteProviderFactoryConfiguration && !(Model.Settings.WriteProviderServicesConfiguration && Model.Settings.EntityFrameworkVersion == EntityFrameworkVersion.EntityFramework6))
        return;

      if (Model.Connection == null || string.IsNullOrEmpty(Model.Connection.ProviderName))
        return;

      string providerName = Model.GetProviderName();
      if (string.IsNullOrEmpty(providerName))
        return;

      // Only Devart providers, System.Data.SQLite and the Firebird client are handled. The writers
      // below know factory and service type names only for these.
      if (!ProvidersManager.IsDevartProvider(providerName) && providerName != "System.Data.SQLite" && providerName != "FirebirdSql.Data.FirebirdClient")
        return;

      if (StartupProject.Object == null)
        return;

      ProjectPropertiesWrapper startupExtProject = ProjectHelper.CreateProjectWrapper(StartupProject);
      if (startupExtProject == null || string.IsNullOrEmpty(StartupProject.FileName))
        return; // Skip generation of configuration file (in case of nofullframework project for instance)

      System.Configuration.Configuration configuration = startupExtProject.GetAppConfig();

      if (configuration == null || string.IsNullOrEmpty(configuration.FilePath))
        return;

      // Under source control, a refused checkout raises EdSourceControlException instead of
      // silently skipping the update.
      if (RequestManager.Instance != null)
        if (!RequestManager.Instance.CanModify(configuration.FilePath))
          throw new EdSourceControlException(@"Configuration file cannot be updated. File checkout was canceled.");
      
      XmlDocument doc = new XmlDocument();
      try
      {
        // A missing or malformed configuration file ends the update with no changes.
        doc.Load(configuration.FilePath);
      }
      catch
      {
        return;
      }

      // A document without a configuration root gets one, so the writers always have a root
      // element to extend.
      XmlElement root = doc[@"configuration"];
      if (root == null)
      {
        root = doc.CreateElement("configuration");
        doc.AppendChild(root);
      }

      // If EF6 use services provider configuration.
      GenerateProviderFactoryConfigurationForOldProvider(doc, root, providerName);
      GenerateProviderServicesConfigurationOnlyForEntityFramework6(doc, root, providerName);

      try
      {
        // The read-only flag is cleared so a file that is not checked out can still be written. A
        // save failure is ignored.
        EdUtils.CleanReadOnlyAttribute(configuration.FilePath);
        doc.Save(configuration.FilePath);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Adds a DbProviderFactories registration for the provider unless an add element with the same
    /// invariant already exists.
    /// </summary>
    private void GenerateProviderFactoryConfigurationForOldProvider(XmlDocument doc, XmlElement root, string providerName)
    {
      if (!Model.Settings.WriteProviderFactoryConfiguration)
        return;
      
      if (!ProvidersManager.IsDevartProvider(providerName) && providerName != "System.Data.SQLite" && providerName != "FirebirdSql.Data.FirebirdClient")
        return;

      bool removeFound = false;
      bool addFound = false;

      // The search uses .//, so a DbProviderFactories element anywhere in the document counts. The
      // later lookup for insertion only checks system.data under the root.
      XmlNode dbProviderFactories = doc.SelectSingleNode(@".//DbProviderFactories");
      if (dbProviderFactories != null && dbProviderFactories.HasChildNodes)
      {
         // Only the invariant attribute is compared. Elements without it are read as an empty
         // invariant, which never equals a non-empty provider name.
         foreach (XmlNode node in dbProviderFactories.ChildNodes)
         {
           if (string.Equals(node.LocalName, @"add"))
           {
             string invariant = node.Attributes[@"invariant"] != null ? node.Attributes[@"invariant"].Value : string.Empty;
             if (invariant == providerName)
               addFound = true;
           } else if (string.Equals(node.LocalName, @"remove"))
           {
             string invariant = node.Attributes[@"invariant"] != null ? node.Attributes[@"invariant"].Value : string.Empty;
             if (invariant == providerName)
               removeFound = true;
           }
         }
      }
      
      if (addFound)
        return;

      XmlElement systemData = root[@"system.data"];
      if (systemData == null)
      {
        systemData = doc.CreateElement(@"system.data");
        root.AppendChild(systemData);
      }

      dbProviderFactories = systemData[@"DbProviderFactories"];
      if (dbProviderFactories == null)
      {
        dbProviderFactories = doc.CreateElement(@"DbProviderFactories");
        // InsertAfter with a null reference node inserts the new element as the first child of
        // system.data.
        systemData.InsertAfter(dbProviderFactories, null);
      }
      
      if (!addFound)
      {
        // A remove element with the same invariant is written before the add unless one already
        // exists. This is the usual DbProviderFactories pattern that stops an invariant registered
        // elsewhere, such as in machine.config, from clashing with the new entry.
        if (!removeFound)
        {
          XmlElement removeOldProvider = doc.CreateElement(@"remove");
          removeOldProvider.SetAttribute(@"invariant", providerName);
          dbProviderFactories.AppendChild(removeOldProvider);
        }

        ProviderFactoryInfo factoryInfo = EDProviderFactory.GetProviderFactoryInfo(providerName);
        // Without factory information the method throws. AfterGeneration catches this, and because
        // the document is then never saved, the configuration file stays unchanged.
        if (factoryInfo == null)
          throw new NotImplementedException($"Cannot detect provider factory info for '{providerName}'.");

        XmlElement addNewProviderFactory = doc.CreateElement(@"add");
        addNewProviderFactory.SetAttribute(@"name", factoryInfo.Name);
        addNewProviderFactory.SetAttribute(@"invariant", factoryInfo.InvariantName);
        addNewProviderFactory.SetAttribute(@"description", factoryInfo.Description);
        // The type attribute is the assembly-qualified form: type name, comma, assembly name.
        addNewProviderFactory.SetAttribute(@"type", factoryInfo.TypeName + @", " + factoryInfo.AssemblyName);
        dbProviderFactories.AppendChild(addNewProviderFactory);
      }
    }

    /// <summary>
    /// Registers the provider services type under entityFramework/providers for EF6 models only. An
    /// existing provider element with the same invariantName is reused, and its type is
    /// overwritten.
    /// </summary>
    private void GenerateProviderServicesConfigurationOnlyForEntityFramework6(XmlDocument doc, XmlElement root, string providerName)
    {
      if (!Model.Settings.WriteProviderServicesConfiguration || Model.Settings.EntityFrameworkVersion != EntityFrameworkVersion.EntityFramework6)
        return;

      XmlElement systemData = root[@"entityFramework"];
      if (systemData == null)
      {
        systemData = doc.CreateElement(@"entityFramework");
        root.AppendChild(systemData);
      }

      XmlElement dbProviderFactories = systemData[@"providers"];
      if (dbProviderFactories == null)
      {
        dbProviderFactories = doc.CreateElement(@"providers");
        systemData.InsertAfter(dbProviderFactories, null);
      }

      XmlElement addNewProvider = null;
      foreach (XmlNode node in dbProviderFactories.ChildNodes)
      {
        // Element names are matched case-insensitively here, but the invariantName value is
        // compared exactly.
        if (string.Equals(node.Name, @"provider", StringComparison.InvariantCultureIgnoreCase))
        {
          XmlAttribute invariantName = node.Attributes[@"invariantName"];
          if (invariantName != null && invariantName.Value == providerName)
          {
            addNewProvider = (XmlElement)node;
            break;
          }
        }
      }

      if (addNewProvider == null)
      {
        addNewProvider = doc.CreateElement(@"provider");
        dbProviderFactories.AppendChild(addNewProvider);
      }

      string typeName;
      
      // Devart providers get the service class and assembly name for the model's framework
      // version. SQLite and Firebird use fixed EF6 provider services type names.
      if (ProvidersManager.IsDevartProvider(providerName))
      {
        typeName = EntityProviderProjectReferences.GetDevartEntityProviderServiceClass(providerName)
          + @", " + EntityProviderProjectReferences.GetDevartProviderAssemblyName(providerName, Model.Settings.EntityFrameworkVersion);
      }
      else if (providerName == @"System.Data.SQLite")
      {
        typeName = @"System.Data.SQLite.EF6.SQLiteProviderServices, System.Data.SQLite.EF6";
      }
      else if (providerName == @"FirebirdSql.Data.FirebirdClient")
      {
        typeName = @"EntityFramework.Firebird.FbProviderServices, EntityFramework.Firebird";
      }
      else
      {
        // The earlier provider filter makes this branch unexpected. If it throws, AfterGeneration
        // discards the error and nothing is saved.
        throw new NotImplementedException($"Cannot detect type name for '{providerName}'.");
      }

      addNewProvider.SetAttribute(@"invariantName", providerName);
      addNewProvider.SetAttribute(@"type", typeName);
    }

    /// <summary>
    /// Identifies a REF CURSOR by schema, procedure and parameter name. Both the model side and the
    /// configuration side are reduced to this shape so they can be compared.
    /// </summary>
    private class ODPNetProcedureCursorInfo
    {
      /// <summary>
      /// Used when parsing existing settings, where the properties are filled in after the name is
      /// split.
      /// </summary>
      public ODPNetProcedureCursorInfo() { }
      public ODPNetProcedureCursorInfo(string schemaName, string procedureName, string cursorName)
      {
        SchemaName = schemaName;
        ProcedureName = procedureName;
        CursorName = cursorName;
      }
      public string SchemaName { get; set; }
      public string ProcedureName { get; set; }
      public string CursorName { get; set; }
    }

    /// <summary>
    /// Adds REF CURSOR output bindings for every storage function that declares a result set
    /// parameter, skipping any the configuration file already contains. The section read and the
    /// section written depend on which ODP.NET provider the model uses.
    /// </summary>
    private void GenerateOracleOracleCursorParameterSettings()
    {      
      if (StartupProject.Object == null)
        return;

      System.Configuration.Configuration configuration = ProjectHelper.CreateProjectWrapper(StartupProject).GetAppConfig();
      if (configuration == null || string.IsNullOrEmpty(configuration.FilePath))
        return;

      if (RequestManager.Instance != null)
        if (!RequestManager.Instance.CanModify(configuration.FilePath))
          throw new EdSourceControlException(@"Configuration file cannot be updated. File checkout was canceled.");

      // The procedure name falls back to the function name when no stored procedure name is set.
      List<ODPNetProcedureCursorInfo> refCursors = Model.StorageModel.Functions.OfType<StorageFunction>()
        .Where(a => !string.IsNullOrEmpty(a.ResultSetParameterName))
        .Select(
          a => new ODPNetProcedureCursorInfo(a.Schema, string.IsNullOrEmpty(a.StoreProcedureName) ? a.Name : a.StoreProcedureName, a.ResultSetParameterName)
        ).ToList();
      // Without REF CURSOR functions the configuration file is not read at all.
      if (refCursors.Count == 0)
        return;

      XmlDocument existingDepArtifactsSettings;
      XmlNode existingRefCursorsSettingsRootNode;
      List<ODPNetProcedureCursorInfo> existingCursorParameterSettings;
      // The unmanaged provider uses the oracle.dataaccess.client section. Any other provider
      // reaching this point uses the managed oracle.manageddataaccess.client section.
      if (Model.Connection != null && Model.Connection.ProviderName == "Oracle.DataAccess.Client")
        existingRefCursorsSettingsRootNode = GetExistingORACLENetCursorParameterSettings(configuration.FilePath, out existingDepArtifactsSettings, out existingCursorParameterSettings);
      else
        existingRefCursorsSettingsRootNode = GetExistingODPNetCursorParameterSettings(configuration.FilePath, out existingDepArtifactsSettings, out existingCursorParameterSettings);

      // A cursor counts as existing only if schema, procedure and cursor name all match exactly,
      // with ordinal, case-sensitive comparison.
      List<ODPNetProcedureCursorInfo> refCursorsToAdd = refCursors.
        Where(
          cur => !existingCursorParameterSettings.Any(a => string.Equals(a.SchemaName, cur.SchemaName) && string.Equals(a.ProcedureName, cur.ProcedureName) && string.Equals(a.CursorName, cur.CursorName))
        ).ToList();

      // The file is saved only when at least one new cursor is missing from it.
      if (refCursorsToAdd.Count == 0)
        return;

      if (Model.Connection != null && Model.Connection.ProviderName == "Oracle.DataAccess.Client")
        AddORACLENetRefCursorParameterSettings(configuration.FilePath, existingDepArtifactsSettings, existingRefCursorsSettingsRootNode, refCursorsToAdd);
      else if (Model.Connection != null && Model.Connection.ProviderName == "Oracle.ManagedDataAccess.Client")
        AddODPNetRefCursorParameterSettings(configuration.FilePath, existingDepArtifactsSettings, existingRefCursorsSettingsRootNode, refCursorsToAdd);
    }

    /// <summary>
    /// Writes settings entries for the unmanaged provider. The node passed in is whatever the
    /// reader returned: null, the section itself, or its settings child. Missing levels are created
    /// until a settings node is reached.
    /// </summary>
    private void AddORACLENetRefCursorParameterSettings(string configFileName, XmlDocument depArtifacts, XmlNode oracleNode, List<ODPNetProcedureCursorInfo> refCursors)
    {
      if (oracleNode == null)
      {
        // A new section goes under the first configuration element. Without one, nothing is
        // written.
        XmlNodeList configNodes = depArtifacts.GetElementsByTagName(@"configuration");
        if (configNodes.Count == 0)
          return;

        XmlNode configNode = configNodes[0];
        oracleNode = depArtifacts.CreateNode(XmlNodeType.Element, null, @"oracle.dataaccess.client", null);
        configNode.AppendChild(oracleNode);
      }

      // When the node is still the section, a new settings child is created and entries go into
      // it.
      if (oracleNode.LocalName == @"oracle.dataaccess.client")
      {
        XmlNode settingsNode = depArtifacts.CreateNode(XmlNodeType.Element, null, @"settings", null);
        oracleNode.AppendChild(settingsNode);
        oracleNode = settingsNode;
      }

      foreach (var cur in refCursors)
      {
        // Names take the form schema.procedure.RefCursor.cursor, or omit the schema, for example
        // HR.GET_EMP.RefCursor.C1 or GET_EMP.RefCursor.C1.
        string refCursorCode = (string.IsNullOrEmpty(cur.SchemaName) ? @"" : cur.SchemaName + @".") + cur.ProcedureName + @".RefCursor." + cur.CursorName;

        XmlNode addNode = depArtifacts.CreateNode(XmlNodeType.Element, null, @"add", null);

        XmlAttribute nameAttrib = depArtifacts.CreateAttribute(@"name");
        nameAttrib.Value = refCursorCode;
        addNode.Attributes.Append(nameAttrib);

        XmlAttribute valueAttrib = depArtifacts.CreateAttribute(@"value");
        // The value marks the cursor as an implicit REF CURSOR bound as an output parameter. The
        // reader recognises entries by this implicitRefCursor prefix.
        valueAttrib.Value = @"implicitRefCursor bindinfo='mode=Output'";
        addNode.Attributes.Append(valueAttrib);

        oracleNode.AppendChild(addNode);
      }

      try
      {
        // The read-only flag is cleared before saving, and save errors are ignored.
        EdUtils.CleanReadOnlyAttribute(configFileName);
        depArtifacts.Save(configFileName);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Loads the configuration file and collects the REF CURSOR entries of the unmanaged section.
    /// Returns the node that new entries should extend, or null when the section is absent. The
    /// caller uses the out document for writing, so edits and save act on this same load.
    /// </summary>
    private XmlNode GetExistingORACLENetCursorParameterSettings(string configFileName, out XmlDocument depArtifacts, out List<ODPNetProcedureCursorInfo> existingRefCursors)
    {
      existingRefCursors = new List<ODPNetProcedureCursorInfo>();

      depArtifacts = new XmlDocument();
      // The reader throws if the file is missing or malformed. That exception propagates to
      // AfterGeneration.
      using (XmlTextReader reader = new XmlTextReader(configFileName))
      {
        // With a null resolver, loading does not fetch external DTDs or entities.
        reader.XmlResolver = null;
        depArtifacts.Load(reader);
      }
      
      XmlNodeList configurations = depArtifacts.GetElementsByTagName(@"oracle.dataaccess.client");
      if (configurations.Count == 0)
        return null;

      XmlNode configurationNode = configurations[0];

      // An empty section is returned as is, and the writer adds the settings level.
      if (configurationNode.FirstChild == null)
        return configurationNode;

      XmlNode appSettingsNode = configurationNode;
      // Only a settings element that is the first child is descended into. Otherwise entries are
      // read directly from the section.
      if (appSettingsNode.FirstChild.Name == @"settings")
      {
        appSettingsNode = appSettingsNode.FirstChild;
        if (appSettingsNode.FirstChild == null)
          return appSettingsNode;
      }

      foreach (XmlNode node in appSettingsNode.ChildNodes)
      {
        // Names are matched case-insensitively against add. Entries without a name, or whose value
        // does not begin with implicitRefCursor, are skipped.
        if (node.Name.ToLower() == @"add")
        {
          ODPNetProcedureCursorInfo cursorProcedureInfo = new ODPNetProcedureCursorInfo();

          //Get the settings name
          string name = null;
          var nameAttrib = node.Attributes.GetNamedItem(@"name") as XmlAttribute;
          if (nameAttrib != null)
            name = nameAttrib.Value;

          if (string.IsNullOrEmpty(name))
            continue;

          //Get the string settings values
          string value = null;
          var valueAttrib = node.Attributes.GetNamedItem(@"value") as XmlAttribute;
          if (valueAttrib != null)
            value = valueAttrib.Value;

          if (string.IsNullOrEmpty(value) || !value.StartsWith(@"implicitRefCursor"))
            continue;

          // Splitting on dots gives four parts for "HR.GET_EMP.RefCursor.C1" and three for
          // "GET_EMP.RefCursor.C1", matching the names written by
          // AddORACLENetRefCursorParameterSettings.
          string[] nameParts = name.Split('.');
          if (nameParts.Length == 4 && nameParts[2] == @"RefCursor")
          {
            cursorProcedureInfo.SchemaName = nameParts[0];
            cursorProcedureInfo.ProcedureName = nameParts[1];
            cursorProcedureInfo.CursorName = nameParts[3];
          }
          else if (nameParts.Length == 3 && nameParts[1] == @"RefCursor")
          {
            cursorProcedureInfo.ProcedureName = nameParts[0];
            cursorProcedureInfo.CursorName = nameParts[2];
          }
          else
            continue;
          
          // Duplicate entries in the file are collapsed into one record.
          if (!existingRefCursors.Any(a => string.Equals(a.SchemaName, cursorProcedureInfo.SchemaName) && 
            string.Equals(a.ProcedureName, cursorProcedureInfo.ProcedureName) &&
            string.Equals(a.CursorName, cursorProcedureInfo.CursorName)))
            existingRefCursors.Add(cursorProcedureInfo);
        }
      }
      return appSettingsNode;
    }

    /// <summary>
    /// Writes stored procedure elements for the managed provider. From whichever node the reader
    /// returned, it creates the missing section, version and implicitRefCursor levels, then appends
    /// one storedProcedure per procedure.
    /// </summary>
    private void AddODPNetRefCursorParameterSettings(string configFileName, XmlDocument depArtifacts, XmlNode oracleManagedNode, List<ODPNetProcedureCursorInfo> refCursors)
    {
      if (oracleManagedNode == null)
      {
        XmlNodeList configNodes = depArtifacts.GetElementsByTagName(@"configuration");
        if (configNodes.Count == 0)
          return;

        XmlNode configNode = configNodes[0];
        oracleManagedNode = depArtifacts.CreateNode(XmlNodeType.Element, null, @"oracle.manageddataaccess.client", null);
        configNode.AppendChild(oracleManagedNode);
      }

      if (oracleManagedNode.LocalName == @"oracle.manageddataaccess.client")
      {
        // A new version level uses number="*".
        XmlNode versionNode = depArtifacts.CreateNode(XmlNodeType.Element, null, @"version", null);
        XmlAttribute versionAttrib = depArtifacts.CreateAttribute(@"number");
        versionAttrib.Value = @"*";
        versionNode.Attributes.Append(versionAttrib);
        oracleManagedNode.AppendChild(versionNode);
        oracleManagedNode = versionNode;
      }

      if (oracleManagedNode.LocalName == @"version")
      {
        XmlNode implicitRefCursorNode = depArtifacts.CreateNode(XmlNodeType.Element, null, @"implicitRefCursor", null);
        oracleManagedNode.AppendChild(implicitRefCursorNode);
        oracleManagedNode = implicitRefCursorNode;
      }

      // Cursors are grouped by schema.procedure. For (HR, GET_EMP, C1) and (HR, GET_EMP, C2), the
      // output is one storedProcedure with schema HR and name GET_EMP holding two refCursor
      // children.
      foreach (var refCursorsProcedure in refCursors.Select(p => new { procedureName = !string.IsNullOrEmpty(p.SchemaName) ? p.SchemaName + @"." + p.ProcedureName : p.ProcedureName, p = p}).GroupBy(a => a.procedureName, a => a.p))
      {
        XmlNode storedProcedureNode = depArtifacts.CreateNode(XmlNodeType.Element, null, @"storedProcedure", null);

        // The schema and name come from the group's first item, since every item in a group shares
        // the same key.
        if (!string.IsNullOrEmpty(refCursorsProcedure.First().SchemaName))
        {
          XmlAttribute schemaAttrib = depArtifacts.CreateAttribute(@"schema");
          schemaAttrib.Value = refCursorsProcedure.First().SchemaName;
          storedProcedureNode.Attributes.Append(schemaAttrib);
        }

        XmlAttribute nameAttrib = depArtifacts.CreateAttribute(@"name");
        nameAttrib.Value = refCursorsProcedure.First().ProcedureName;
        storedProcedureNode.Attributes.Append(nameAttrib);

        foreach (var cur in refCursorsProcedure)
        {
          XmlNode refCursorNode = depArtifacts.CreateNode(XmlNodeType.Element, null, @"refCursor", null);
          storedProcedureNode.AppendChild(refCursorNode);

          nameAttrib = depArtifacts.CreateAttribute(@"name");
          nameAttrib.Value = cur.CursorName;
          refCursorNode.Attributes.Append(nameAttrib);

          // Each refCursor gets a bindInfo child with mode Output. The reader requires exactly
          // this shape to count the cursor as existing.
          XmlNode bindInfoNode = depArtifacts.CreateNode(XmlNodeType.Element, null, @"bindInfo", null);
          refCursorNode.AppendChild(bindInfoNode);

          XmlAttribute modeAttrib = depArtifacts.CreateAttribute(@"mode");
          modeAttrib.Value = @"Output";
          bindInfoNode.Attributes.Append(modeAttrib);
        }
        oracleManagedNode.AppendChild(storedProcedureNode);
      }

      try
      {
        // The read-only flag is cleared before saving, and save errors are ignored.
        EdUtils.CleanReadOnlyAttribute(configFileName);
        depArtifacts.Save(configFileName);
      }
      catch
      {
      }
    }

    /// <summary>
    /// Loads the configuration file and collects cursors from the managed section. Returns the
    /// deepest node reached along section, version, implicitRefCursor, or null without a section,
    /// so the writer adds only the missing levels.
    /// </summary>
    private XmlNode GetExistingODPNetCursorParameterSettings(string configFileName, out XmlDocument depArtifacts, out List<ODPNetProcedureCursorInfo> existingRefCursors)
    {
      existingRefCursors = new List<ODPNetProcedureCursorInfo>();

      depArtifacts = new XmlDocument();
      using (XmlTextReader reader = new XmlTextReader(configFileName))
      {
        reader.XmlResolver = null;
        depArtifacts.Load(reader);
      }

      XmlNodeList nodeList = depArtifacts.GetElementsByTagName(@"oracle.manageddataaccess.client");
      if (nodeList.Count == 0)
        return null;

      XmlNode oracleManagedNode = nodeList[0];

      if (oracleManagedNode.FirstChild == null)
        return oracleManagedNode;     
      
      XmlNode implicitRefCursorNode = oracleManagedNode;
      // Version and implicitRefCursor are followed only when they are the first child. If the path
      // stops early, the node reached is returned and cursors are read from its children.
      if (implicitRefCursorNode.FirstChild.Name == @"version")
      {
        implicitRefCursorNode = implicitRefCursorNode.FirstChild;
        if (implicitRefCursorNode.FirstChild == null)
          return implicitRefCursorNode;
      }

      if (implicitRefCursorNode.FirstChild.Name == @"implicitRefCursor")
      {
        implicitRefCursorNode = implicitRefCursorNode.FirstChild;
        if (implicitRefCursorNode.FirstChild == null)
          return implicitRefCursorNode;
      }

      foreach (XmlNode storedProcedureNode in implicitRefCursorNode.ChildNodes)
      {
        if (storedProcedureNode.Name == @"storedProcedure")
        {
          string schema = null;
          string procedure = null;

          var nameAttrib = storedProcedureNode.Attributes.GetNamedItem(@"name") as XmlAttribute;
          if (nameAttrib != null)
            procedure = nameAttrib.Value;
          // Stored procedure elements without a name are skipped. A missing schema is kept as
          // null.
          if (string.IsNullOrEmpty(procedure))
            continue;
          
          var schemaAttrib = storedProcedureNode.Attributes.GetNamedItem(@"schema") as XmlAttribute;
          if (schemaAttrib != null)
            schema = schemaAttrib.Value;

          foreach (XmlNode refCursorNode in storedProcedureNode.ChildNodes)
          {
            if (refCursorNode.Name == @"refCursor")
            {
              string refCursor = null;
              nameAttrib = refCursorNode.Attributes.GetNamedItem(@"name") as XmlAttribute;
              if (nameAttrib != null)
                refCursor = nameAttrib.Value;
              if (string.IsNullOrEmpty(refCursor))
                continue;

              // A cursor counts only if its first child is bindInfo with mode Output. Cursors with
              // other bindings are treated as absent and are written again.
              if (refCursorNode.FirstChild != null && refCursorNode.FirstChild.Name == @"bindInfo")
              {
                var modeAttrib = refCursorNode.FirstChild.Attributes.GetNamedItem(@"mode") as XmlAttribute;
                if (modeAttrib != null && modeAttrib.Value == @"Output")
                {
                  ODPNetProcedureCursorInfo cursorProcedureInfo = new ODPNetProcedureCursorInfo(schema, procedure, refCursor);
                  if (!existingRefCursors.Any(a => string.Equals(a.SchemaName, cursorProcedureInfo.SchemaName) && 
                    string.Equals(a.ProcedureName, cursorProcedureInfo.ProcedureName) && 
                    string.Equals(a.CursorName, cursorProcedureInfo.CursorName)))
                    existingRefCursors.Add(cursorProcedureInfo);
                }
              }
            }
          }
        }
      }
      return implicitRefCursorNode;
    }
  }
}
