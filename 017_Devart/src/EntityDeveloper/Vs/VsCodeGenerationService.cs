/*
 * Drives template code generation inside Visual Studio and places the results into the solution.
 * InternalGenerate drops blank unnamed outputs, rejects other unnamed ones, and picks the main
 * designer file into mainOutput. The list Save override groups the other outputs by target project
 * and folder, writes each file, adds it to its project with build properties and collects
 * references per project. The main output is passed to the base list Save instead. AfterGeneration
 * writes the connection string to app.config or appsettings.json and adds the model project's
 * references, and every single-file write is checked with source control and wrapped in
 * FileChangesSuspender Suspend/Resume.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using Devart.Common.Vs;
using EntityDeveloper;
using EntityDeveloper.SourceControl;
using EntityDeveloper.TemplateEngine;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Newtonsoft.Json.Linq;
using Project = EnvDTE.Project;

namespace Devart.EntityDeveloper.Vs
{
  internal class VsCodeGenerationService : CodeGenerationService
  {
    #region Properties

    protected Solution solution;
    protected Project modelProject;
    protected Project startupProject;
    protected ProjectItem modelProjectItem;

    /// <summary>
    /// The designer file chosen by InternalGenerate. It is skipped by the project loop in Save and
    /// written only through the base save.
    /// </summary>
    private OutputFile mainOutput;
    private FileChangesSuspender fileChangesSuspender;
    /// <summary>
    /// When set, Merge-mode outputs are overwritten instead of passed on in Merge mode, unless
    /// forceMerge also applies.
    /// </summary>
    private bool forceSave;
    private bool forceMerge;

    public Project ModelProject
    {
      get { return modelProject; }
    }

    /// <summary>
    /// Falls back to the model project when the solution has no startup project.
    /// </summary>
    public Project StartupProject
    {
      get { return this.startupProject ?? modelProject; }
    }

    public bool ForceSave
    {
      get { return forceSave; }
      set { forceSave = value; }
    }

    public bool ForceMerge
    {
      get { return this.forceMerge; }
      set { forceMerge = value; }
    }

    #endregion

    #region Constructor

    public VsCodeGenerationService(ProjectItem modelProjectItem, ContextModel model, FileChangesSuspender fileChangesSuspender)
      : base(model)
    {
      // The solution, model project and startup project are all read once here. A later change of
      // startup project is not seen by this instance.
      this.solution = ((DTE)modelProjectItem.DTE).Solution;
      this.modelProjectItem = modelProjectItem;

      this.modelProject = modelProjectItem.ContainingProject;
      this.startupProject = this.solution.FindStartupProject();
      this.fileChangesSuspender = fileChangesSuspender;
    }

    #endregion

    #region Methods

    public void Generate(bool save, IEnumerable<ModelTemplate> templates)
    {
      base.Generate(save, templates);
    }

    /// <summary>
    /// mainOutput is cleared first, so the value returned is either the main designer file chosen
    /// during this run or null.
    /// </summary>
    public OutputFile Generate(bool save)
    {
      mainOutput = null;

      base.Generate(save);

      return mainOutput;
    }

    protected override void BeforeGeneration()
    {
    }

    protected override List<OutputFile> InternalGenerate(IEnumerable<ModelTemplate> templates)
    {
      List<OutputFile> generationOutput = base.InternalGenerate(templates);

      // ToList copies the unnamed outputs first, because items are removed from generationOutput
      // inside the loop.
      foreach (OutputFile outputFile in generationOutput.Where(o => String.IsNullOrEmpty(o.FileName)).ToList())
      {
        // An unnamed output whose source is empty or whitespace is dropped; one with real content
        // aborts generation.
        if (string.IsNullOrEmpty(outputFile.Source.ToString().Trim()))
        {
          generationOutput.Remove(outputFile);
        }
        else
        {
          throw new EDApplicationException("The following error has occurred when attempting to save the results provided by the generation template: the filename for generation result output is not defined.");
        }
      }

      // The first output that passes IsMainFile becomes the main output, or null if none does.
      mainOutput = generationOutput.Where(IsMainFile).FirstOrDefault();

      return generationOutput;
    }

    /// <summary>
    /// Deletes the generated file from disk and removes its item from the project. This happens
    /// only when the item is found in the solution.
    /// </summary>
    protected override void CleanUp(GeneratedFile file)
    {
      ProjectItem projItem = solution.FindProjectItem(modelProjectItem, file);
      if (projItem != null)
      {
        // EnvDTE's FileNames is 1-based, so index 1 is the item's full path.
        DeleteFile(projItem.FileNames[1]);
        try
        {
          // If Remove throws, Delete is tried instead.
          projItem.Remove();
        }
        catch
        {
          projItem.Delete();
        }
      }
    }

    /// <summary>
    /// Two generated files match only when their target project and project folder are equal,
    /// ignoring case, and the base comparison also matches.
    /// </summary>
    protected override bool CompareGeneratedFiles(GeneratedFile file1, GeneratedFile file2)
    {
      return String.Compare(file1.OutputInfo.Project, file2.OutputInfo.Project, StringComparison.InvariantCultureIgnoreCase) == 0 &&
             String.Compare(file1.OutputInfo.ProjectFolder, file2.OutputInfo.ProjectFolder, StringComparison.InvariantCultureIgnoreCase) == 0 &&
             base.CompareGeneratedFiles(file1, file2);
    }

    /// <summary>
    /// References are collected per project group and written after that group's files. Files are
    /// placed by project, then folder, then parent item.
    /// </summary>
    protected override void Save(List<OutputFile> outputFiles)
    {
      List<string> modelProjectReferences = new List<string>();
      Project targetProject = null;

      // Save project 
      foreach (IGrouping<string, OutputFile> projectGroup in outputFiles.GroupBy(f => f.OutputInfo.Project))
      {
        // By default files go next to the model file and into the model item's child items, or
        // into its parent's items when it has none.
        string currentProjectFolder = Path.GetDirectoryName(base.Model.FullFileName);

        modelProjectReferences.Clear();

        ProjectItems currentProjectItems = modelProjectItem.ProjectItems;
        if (currentProjectItems == null)
        {
          object parent = modelProjectItem.GetParent();
          if (parent is Project)
            currentProjectItems = ((Project)parent).ProjectItems;
          else if (parent is ProjectItem)
            currentProjectItems = ((ProjectItem)parent).ProjectItems;
        }

        // A named project must exist and be loaded (its Object is non-null), or saving stops with
        // an exception. An empty name means the model's own project.
        if (!string.IsNullOrEmpty(projectGroup.Key))
        {
          targetProject = solution.FindProject(projectGroup.Key);

          if (targetProject != null)
          {
            if (targetProject.Object == null)
            {
              throw new EDApplicationException(
                string.Format("Error when saving the generation result: the project with the name '{0}' is unavailable in the current solution.", projectGroup.Key));
            }
            currentProjectItems = targetProject.ProjectItems;
            currentProjectFolder = Path.GetDirectoryName(targetProject.FileName);
          }
          else
          {
            throw new EDApplicationException(
              string.Format("Error when saving the generation result: the project with the name '{0}' has not been found in the current solution.", projectGroup.Key));
          }
        }
        else
        {
          targetProject = modelProjectItem.ContainingProject;
        }

        // A named folder is looked up in the target project and created if missing. If it still
        // cannot be obtained, the project-level folder and items are used.
        foreach (IGrouping<string, OutputFile> folderGroup in projectGroup.GroupBy(f => f.OutputInfo.ProjectFolder))
        {
          string targetFolder = currentProjectFolder;
          ProjectItems targetFolderItems = currentProjectItems;

          if (!string.IsNullOrEmpty(folderGroup.Key))
          {
            ProjectItem targetProjectFolder = targetProject.FindProjectFolder(folderGroup.Key);
            if (targetProjectFolder == null)
            {
              // Create required folders
              targetProjectFolder = targetProject.AddProjectFolder(folderGroup.Key);
            }

            if (targetProjectFolder != null)
            {
              targetFolder = targetProjectFolder.FileNames[1];
              targetFolderItems = targetProjectFolder.ProjectItems;
            }
          }

          // Sorting by ParentFileName puts files with a null or empty parent first, so a parent is
          // normally added to the project before the files nested under it.
          foreach (OutputFile file in folderGroup.OrderBy(f => f.ParentFileName))
          {
            // Save Source
            foreach (string reference in file.References)
            {
              if (!modelProjectReferences.Contains(reference))
                modelProjectReferences.Add(reference);
            }
            // The main output is skipped here, but its references were still collected just above.
            if (file != mainOutput)
            {
              string fileName = Path.Combine(targetFolder, file.FileName);
              Save(fileName, file);

              if (targetFolderItems != null)
              {
                ProjectItem parentItem = null;
                if (!string.IsNullOrEmpty(file.ParentFileName) && !string.IsNullOrEmpty(file.ParentFileName))
                  parentItem = targetFolderItems.FindProjectItem(file.ParentFileName);

                ProjectItem projectItem = null;
                // A file is nested under its parent item only when that parent is found in the
                // same folder; otherwise it is added to the folder directly.
                if (parentItem != null)
                  projectItem = parentItem.ProjectItems.AddFromFileSafely(fileName);
                else
                  projectItem = targetFolderItems.AddFromFileSafely(fileName);
                if (projectItem != null)
                {
                  // DotNet core project don't copy source code to output folder
                  if (!ModelProject.IsNetFrameworkProject() && !ModelProject.IsNetCoreProject() && !ModelProject.IsNetProject())
                  {
                    // CopyToOutputDirectory is set only for projects that are neither .NET
                    // Framework, .NET Core nor .NET.
                    projectItem.SetPropertyValue("CopyToOutputDirectory", (uint)file.CopyToDirectory);
                  }

                  // Failures while setting ItemType, CustomTool or CustomToolNamespace are
                  // ignored, so the file stays in the project with default properties.
                  if (!string.IsNullOrEmpty(file.BuildAction))
                  {
                    try
                    {
                      projectItem.SetPropertyValue("ItemType", file.BuildAction);
                    }
                    catch
                    {
                    }
                  }

                  if (!string.IsNullOrEmpty(file.CustomTool))
                  {
                    try
                    {
                      projectItem.SetPropertyValue("CustomTool", file.CustomTool);
                    }
                    catch
                    {
                    }
                  }

                  if (!string.IsNullOrEmpty(file.CustomToolNamespace))
                  {
                    try
                    {
                      projectItem.SetPropertyValue("CustomToolNamespace", file.CustomToolNamespace);
                    }
                    catch
                    {
                    }
                  }
                }
              }
            }
          }
        }

        // Runs once per project group, with the references gathered from all of that group's
        // files.
        SaveProjectReferences(targetProject, modelProjectReferences);
      }

      // Save mapping.config
      if (ModelProject != null)
        SaveMappingFiles();

      // Save files which are not in projects
      base.Save(outputFiles.Where(IsOutsideFile).ToList());
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Chooses how a project file is written from its overwrite mode and the two force flags.
    /// </summary>
    private void Save(string fileName, OutputFile outputFile)
    {
      StringBuilder mergedResult = null;
      // Protect always merges, and Merge merges only with forceMerge. The merged text is
      // force-written, and a null merge result writes nothing. For example, Merge with forceMerge
      // false and forceSave true skips merging and force-overwrites the file.
      if ((outputFile.OverwriteMode == OverwriteMode.Merge && this.forceMerge) || outputFile.OverwriteMode == OverwriteMode.Protect)
      {
        mergedResult = PlainTextMerger.Instance.Merge(outputFile, fileName);
        if (mergedResult != null)
        {
          Save(fileName, mergedResult, OverwriteMode.ForceOverwrite);
        }
        return;
      }
      if (outputFile.OverwriteMode == OverwriteMode.Merge && this.forceSave)
      {
        Save(fileName, outputFile.Source, OverwriteMode.ForceOverwrite);
        return;
      }
      // In every other case the file's own mode goes to the single-file Save, so Merge without
      // either flag is written in Merge mode.
      Save(fileName, outputFile.Source, outputFile.OverwriteMode);
    }

    /// <summary>
    /// Subclasses add the assembly references their model project needs; this base list is empty.
    /// </summary>
    protected virtual List<string> GetModelProjectReferences()
    {
      return new List<string>();
    }

    /// <summary>
    /// Returns false when the startup project is not loaded or when there is no config or no
    /// settings. It returns true once the connection string is present, whether or not a write was
    /// needed.
    /// </summary>
    private bool SaveConnectionString(ConnectionStringSettings connStrSettings)
    {
      if (StartupProject.Object == null)
        return false;

      // The project type is checked on the model project, but the app.config used below comes from
      // the startup project.
      if (ModelProject.IsNetCoreProject())
      {
        return SaveConnectionStringToAppSettingsJson(connStrSettings);
      }
      
      ProjectPropertiesWrapper wrapper = ProjectHelper.CreateProjectWrapper(StartupProject);

      System.Configuration.Configuration appConfig = wrapper.GetAppConfig();
      // Saving is refused with an exception when the RequestManager does not allow modifying the
      // config file.
      Action saveConfig = () =>
      {
        if (RequestManager.Instance != null && !RequestManager.Instance.CanModify(new string[] { appConfig.FilePath }))
          throw new EdSourceControlException("Configuration file cannot be updated. File checkout was canceled.");
        appConfig.Save();
      };

      if (appConfig != null && connStrSettings != null)
      {
        ConnectionStringSettingsCollection connSettingCollection = appConfig.ConnectionStrings.ConnectionStrings;
        ConnectionStringSettings existedItem = null;
        foreach (ConnectionStringSettings connSetting in connSettingCollection)
        {
          // Names are matched case-insensitively, so an entry "model" is updated in place rather
          // than joined by a second "Model".
          if (String.Compare(connSetting.Name, connStrSettings.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
          {
            existedItem = connSetting;
            break;
          }
        }

        if (existedItem == null)
        {
          appConfig.ConnectionStrings.ConnectionStrings.Add(connStrSettings);
          EdUtils.CleanReadOnlyAttribute(appConfig.FilePath);
          saveConfig();
        }
        else if (String.Compare(existedItem.ConnectionString, connStrSettings.ConnectionString, StringComparison.InvariantCultureIgnoreCase) != 0)
        {
          // The comparison ignores case, so a connection string that differs only in letter case
          // is not rewritten. An empty provider name is stored as null.
          existedItem.ConnectionString = connStrSettings.ConnectionString;
          string providerName = connStrSettings.ProviderName;
          if (String.IsNullOrEmpty(providerName))
            providerName = null;
          existedItem.ProviderName = providerName;
          EdUtils.CleanReadOnlyAttribute(appConfig.FilePath);
          saveConfig();
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Creates appsettings.json in the model project holding just this connection string, or
    /// updates the value inside an existing one. Failures here are swallowed and the method still
    /// returns true.
    /// </summary>
    private bool SaveConnectionStringToAppSettingsJson(ConnectionStringSettings connStrSettings)
    {
      ProjectItem jsonFileItem = ModelProject.ProjectItems.FindProjectItem("appsettings.json");
      bool appSettingsFileExists = jsonFileItem != null;
      string connectionValue = connStrSettings.ConnectionString;
      if (!string.IsNullOrEmpty(connectionValue))
      {
        // Escaping is needed only for the template text of a new file. For example, Data
        // Source=.\SQL becomes Data Source=.\\SQL inside the JSON literal.
        connectionValue = connectionValue.Replace("\\", "\\\\").Replace("\"", "\\\"");
      }

      // The braces are passed in as {0} and {1} because literal braces cannot appear unescaped in
      // a String.Format pattern.
      var actualFilePath = ProjectFileHelper.GetOrCreateProjectFile(ModelProject, "appsettings.json",
        string.Format(@"
{0}
  ""connectionStrings"": {0}
    {2}
  {1}
{1}",
          "{",
          "}", 
          $@"""{connStrSettings.Name}"": ""{connectionValue}"""));

      try
      {
        if (!appSettingsFileExists)
        {
          // A newly created file gets CopyToOutputDirectory set; its content already comes from
          // the template.
          ModelProject.ProjectItems.FindProjectItem("appsettings.json").SetPropertyValue("CopyToOutputDirectory", 1u);
        }
        else
        {
          if (RequestManager.Instance != null && !RequestManager.Instance.CanModify(new string[] { actualFilePath }))
            throw new EdSourceControlException("Configuration file cannot be updated. File checkout was canceled.");

          // Unsaved editor changes are flushed to disk first, so the file read next holds the
          // user's latest edits.
          bool hasChanges = jsonFileItem.IsDirty;
          if (hasChanges)
            jsonFileItem.Save(actualFilePath);
          string jsonFile = File.ReadAllText(actualFilePath);
          JObject jsonData = JObject.Parse(jsonFile);

          JObject connectionStringsObj = jsonData["connectionStrings"] as JObject;
          if (connectionStringsObj == null)
          {
            connectionStringsObj = new JObject();
            jsonData.Add("connectionStrings", connectionStringsObj);
          }

          // The raw connection string is assigned here; Json.NET does its own escaping when the
          // object is written out.
          if (connectionStringsObj[connStrSettings.Name] == null)
          {
            connectionStringsObj.Add(connStrSettings.Name, connStrSettings.ConnectionString);
          }
          else
          {
            connectionStringsObj[connStrSettings.Name] = connStrSettings.ConnectionString;
          }

          // The check compares text, so a file formatted differently from Json.NET's output is
          // rewritten even when the value is unchanged.
          if (!string.Equals(jsonFile, jsonData.ToString()))
          {
            EdUtils.CleanReadOnlyAttribute(actualFilePath);
            System.IO.File.WriteAllText(actualFilePath, jsonData.ToString());
            // The item's dirty flag is restored to what it was before the earlier flush.
            jsonFileItem.IsDirty = hasChanges;
          }
        }
      }
      catch
      {
      }

      return true;
    }

    /// <summary>
    /// When no name is set, this stores a default name in the model settings as a side effect,
    /// prefixed with the model's relative folder path joined by dots.
    /// </summary>
    protected virtual ConnectionStringSettings GetConnectionString()
    {
      string modelDirPrefix = GetDirectoryPrefix(".");

      if (String.IsNullOrEmpty(Model.Settings.AppConnectionStringName))
        Model.Settings.AppConnectionStringName = String.Format("{0}{1}", modelDirPrefix, ModelSettings.GetDefaultAppConnectionStringName(Model.Name));

      string userConnectionString = string.Empty;

      // A failure while reading the saved user connection string yields an empty string rather
      // than an error.
      try
      {
        if (Model.Connection != null)
          userConnectionString = Model.Connection.GetSavedUsersConnectionString();
      }
      catch
      {
        userConnectionString = string.Empty;
      }

      return new ConnectionStringSettings(Model.Settings.AppConnectionStringName, userConnectionString);
    }

    /// <summary>
    /// Returns the model file's directory relative to the model project's folder, taken from the
    /// FullPath project property, with separators replaced by the given splitter.
    /// </summary>
    protected string GetDirectoryPrefix(string splitter)
    {
      string startupProjectFolder = Path.GetDirectoryName(this.ModelProject.Properties.Item("FullPath").Value as string);
      return ModelUtils.GetRelationalDirectoryPath(Path.GetDirectoryName(this.Model.FullFileName), startupProjectFolder, splitter);
    }

    protected virtual void SaveMappingFiles()
    {
    }

    /// <summary>
    /// Failures anywhere in here are swallowed. A missing or unloaded project is skipped.
    /// </summary>
    private void SaveProjectReferences(Project targetProject, List<string> references)
    {
      try
      {
        if (targetProject != null && targetProject.Object != null)
        {
          if (references.Count > 0)
          {
            ReferencesWrapper referencesWrapper = ProjectHelper.CreateProjectWrapper(targetProject).GetReferencesWrapper();
            foreach (string reference in references)
            {
              bool found = false;
              // The required references are read again for each reference, and a match ignores
              // case ordinally.
              foreach (string availableReference in referencesWrapper.GetRequiredReferences())
              {
                if (String.Compare(availableReference, reference, StringComparison.OrdinalIgnoreCase) == 0)
                {
                  found = true;
                  break;
                }
              }
              if (!found)
                referencesWrapper.AddRequiredReference(reference);
            }
          }

          // For .NET, .NET Standard and .NET Core targets, every reference whose name starts with
          // "Devart" gets CopyLocal set to true.
          if (this.Model.Settings.TargetFramework == TargetFramework.Net || this.Model.Settings.TargetFramework == TargetFramework.NetStandard
              || this.Model.Settings.TargetFramework == TargetFramework.NetCore)
          {
            if (targetProject.Object is VSLangProj.VSProject)
            {
              foreach (VSLangProj.Reference reference in ((VSLangProj.VSProject)targetProject.Object).References)
              {
                if (reference.Name.StartsWith("Devart"))
                {
                  reference.CopyLocal = true;
                }
              }
            }
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// For a model file Model.edml, Model.Designer.cs with no target project or folder matches.
    /// Because StartsWith is used, ModelContext.Designer.cs would match as well.
    /// </summary>
    private bool IsMainFile(OutputFile outputFile)
    {
      return outputFile.FileName.StartsWith(Path.GetFileNameWithoutExtension(this.Model.FullFileName)) &&
             outputFile.FileName.Contains(".Designer.") &&
             string.IsNullOrEmpty(outputFile.OutputInfo.Project) &&
             string.IsNullOrEmpty(outputFile.OutputInfo.ProjectFolder);
    }

    /// <summary>
    /// Selects only the main output, which is the one file the list Save passes to the base save.
    /// </summary>
    private bool IsOutsideFile(OutputFile outputFile)
    {
      return outputFile == mainOutput;
    }

    protected override void AfterGeneration()
    {
      if (ModelProject != null)
      {
        // The connection string is written only when the model descriptor places it in app config
        // and the model's regenerate setting is on.
        if (Services.GetModelDescriptor(this.Model).ConnectionStringInAppConfig && this.Model.Settings.RegenareteConnectionStringInAppConfig)
          SaveConnectionString(GetConnectionString());
        // Subclasses supply the references through GetModelProjectReferences, for example the EF
        // Core set.
        SaveProjectReferences(ModelProject, GetModelProjectReferences());
      }
    }

    /// <summary>
    /// Every single-file write goes through here: source control is checked first, and a refused
    /// checkout throws before any change notification is suspended.
    /// </summary>
    protected override void Save(string fileName, StringBuilder source, OverwriteMode overwriteMode)
    {
      if (RequestManager.Instance != null && !RequestManager.Instance.CanModify(new string[] { fileName }))
        throw new EdSourceControlException(string.Format("File '{0}' cannot be updated. File checkout was canceled.", fileName));

      this.fileChangesSuspender.Suspend(fileName);
      try
      {
        base.Save(fileName, source, overwriteMode);
      }
      finally
      {
        // Resume runs in finally, so notifications come back and the document reloads even when
        // the base write throws.
        this.fileChangesSuspender.Resume(fileName);
      }
    }

    #endregion
  }
}
