/*
 * Adds license entries for trial data provider assemblies to each project's licenses.licx file. A
 * single hook is created through reflection and stored in a static Designer property of the
 * provider library, and its BuildBeginHandler is handed out only at that creation. AddLicenseFiles
 * walks every project in the solution and matches its references against the cached list of trial
 * provider assemblies. It merges the missing provider type lines into the existing file, or a new
 * one, and adds a new file to the project.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;
using System.Collections.Generic;
using EnvDTE;

namespace Devart.Data.Linq.Vs
{
  internal partial class LinqDesignerHook
  {
    /// <summary>
    /// Returned by CreateDesignerHandler at the moment it creates the hook.
    /// </summary>
    public EnvDTE._dispBuildEvents_OnBuildBeginEventHandler BuildBeginHandler = null;

    EnvDTE._DTE dte = null;
    List<string> providerAssemblies = null;
    /// <summary>
    /// Cached reflection handle; it stays null, and is looked up again, while the library cannot be
    /// loaded.
    /// </summary>
    static PropertyInfo designerProperty = null;
    string trialAssemblyVersion;

    /// <summary>
    /// Returns a handler only when it creates and stores the hook; when the property is missing or
    /// already holds a hook, the result is null.
    /// </summary>
    public static EnvDTE._dispBuildEvents_OnBuildBeginEventHandler CreateDesignerHandler(EnvDTE._DTE p)
    {
      PropertyInfo propertyInfo = DesignerProperty;
      if (propertyInfo != null)
      {
        LinqDesignerHook designer = (LinqDesignerHook)propertyInfo.GetValue(null, null);
        if (designer == null)
        {
          designer = new LinqDesignerHook(p);
          propertyInfo.SetValue(null, designer, null);
          return designer.BuildBeginHandler;
        }
      }
      return null;
    }

    private static PropertyInfo DesignerProperty
    {
      get
      {
        if (designerProperty == null)
        {
          Assembly da = System.Reflection.Assembly.LoadWithPartialName("Devart.Data.Linq");
          if (da != null)
            designerProperty = da.GetType("Devart.Data.Linq.Provider.DataProvider").GetProperty("Designer");
        }
        return designerProperty;
      }
    }

    /// <summary>
    /// Built once per hook: the base library name comes first, then each provider assembly whose
    /// configuration marks it as a trial.
    /// </summary>
    private List<string> GetProviders()
    {
      if (this.providerAssemblies == null)
      {
        this.providerAssemblies = new List<string>();
        this.providerAssemblies.Add("Devart.Data.Linq");
        string[] array = new string[] { "Devart.Data.Oracle.Linq", "Devart.Data.PostgreSql.Linq", "Devart.Data.MySql.Linq", "Devart.Data.SqlServer.Linq", "Devart.Data.SQLite.Linq" };
        for (int i = 0; i < array.Length; i++)
        {
          string assemblyName = array[i];
          if (AddIfTrial(this.providerAssemblies, assemblyName))
          {
            // trialAssemblyVersion starts empty, so the version is read from the first trial
            // assembly only.
            if (trialAssemblyVersion == "")
            {
              Assembly da = System.Reflection.Assembly.LoadWithPartialName(assemblyName);
              trialAssemblyVersion = da.GetName().Version.ToString();
            }
          }
        }
      }
      return this.providerAssemblies;
    }



    /// <summary>
    /// True only when the assembly loads and its first configuration attribute contains TRIAL in
    /// any letter case; a load failure, a missing attribute or any exception gives false.
    /// </summary>
    private static bool AddIfTrial(List<string> list, string assemblyName)
    {
      System.Reflection.Assembly ga = null;
      try
      {
        ga = System.Reflection.Assembly.LoadWithPartialName(assemblyName);
        if (ga == null)
          return false;

        object[] o = ga.GetCustomAttributes(typeof(System.Reflection.AssemblyConfigurationAttribute), true);
        if (o.Length == 0)
          return false;

        System.Reflection.AssemblyConfigurationAttribute y = o[0] as System.Reflection.AssemblyConfigurationAttribute;
        if (y == null || y.Configuration.IndexOf("TRIAL", 0, StringComparison.InvariantCultureIgnoreCase) < 0)
          return false;

        list.Add(assemblyName);
        return true;
      }
      catch { }
      return false;
    }

    /// <summary>
    /// Takes the segment between the fixed prefix and ".Linq". A middle segment Foo yields the
    /// prefix plus "Foo.Linq.Provider.FooDataProvider" with its assembly name, and two names map to
    /// shorter key spellings. The base library name, where ".Linq" starts inside the prefix, gives
    /// null.
    /// </summary>
    protected string GetProviderTypeName(string p)
    {
      int pos = p.IndexOf(".Linq");
      if (pos - "Devart.Data.".Length <= 0)
        return null;
      string name = p.Substring("Devart.Data.".Length, pos - "Devart.Data.".Length);
      string key;
      if (name == "PostgreSql")
        key = "PgSql";
      else if (name == "SqlServer")
        key = "Sql";
      else
        key = name;

      return "Devart.Data." + name + ".Linq.Provider." + key + "DataProvider, Devart.Data." + name + ".Linq";
    }

    public void AddLicenseFiles(EnvDTE.vsBuildScope scope, EnvDTE.vsBuildAction action)
    {
      List<string> providers = GetProviders();
      // Nothing to do unless at least one trial provider assembly joined the base library in the
      // list.
      if (providers.Count == 0 || providers.Count == 1 && providers[0] == "Devart.Data.Linq")
        return;

      Project project;
      foreach (Project pr in ((_Solution)dte.Solution).Projects)
      {
        project = pr as Project;
        if (project == null || project.Globals == null)
          continue;
        bool isDevice = false;

        // DTE collections are one-based; a project with a DeploymentDevice property is treated as
        // a device project and skipped.
        for (int i = 1; i <= project.Properties.Count; i++)
        {
          Property prop = project.Properties.Item(i);
          if (prop.Name == "DeploymentDevice")
            isDevice = true;
          if (prop.Name == "AssemblyName")
          {
            string prName = (string)prop.Value;
          }
        }
        if (isDevice)
          continue;
        VSLangProj.VSProject vsProject = (VSLangProj.VSProject)project.Object;
        List<string> addedReferences = new List<string>();

        // Collects the project references whose names equal a listed assembly.
        for (int i = 1; i <= vsProject.References.Count; i++)
        {
          string refName = vsProject.References.Item(i).Name;

          for (int j = 0; j < providers.Count; j++)
          {
            if (refName == providers[j])
            {
              addedReferences.Add(refName);
              break;
            }
          }
        }
        if (addedReferences.Count == 0)
          continue;

        bool trialVersion = false;
        // A project that references only the base library gets entries for every listed assembly,
        // with version, culture and key appended.
        if (addedReferences.Count == 1 && addedReferences[0] == "Devart.Data.Linq")
        {
          addedReferences = new List<string>(GetProviders());
          trialVersion = true;
        }

        string fileName = "licenses.licx";
        object folder = null;

        // FindFile also chooses the target folder: the parent of an existing file, else a
        // top-level Properties folder, else the project itself.
        string exLic = FindFile(project, fileName, ref folder);
        bool licFileExists = exLic != null;

        // project folder name
        string path = this.GetFolderPath(folder);
        // Without a folder path, the project is left untouched.
        if (!string.IsNullOrEmpty(path))
        {
          if (path[path.Length - 1] != '\\')
            path += "\\";

          if (exLic == null)
            exLic = path + fileName;

          FileAttributes fa = FileAttributes.Normal;
          string[] fileContent = new string[0];
          bool content_modified = false;
          if (File.Exists(exLic))
          {
            using (FileStream fs = new FileStream(exLic, FileMode.Open))
            {
              using (StreamReader sr = new StreamReader(fs))
              {
                // Lines are split on CR and LF with empty entries dropped, so blank lines in the
                // file do not survive a rewrite.
                fileContent = sr.ReadToEnd().Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
              }
            }
          }

          try
          {
            // Rejoins the existing lines with CRLF, then appends each missing provider line.
            string content = "";
            foreach (string s in fileContent)
            {
              if (content != "")
                content += "\r\n";
              content += s;
            }
            foreach (string r in addedReferences)
            {
              string providerName = this.GetProviderTypeName(r);
              if (providerName == null)
                continue;


              // An entry counts as present when any trimmed line starts with the provider type
              // name, so a line that also carries version data still matches.
              bool exists = false;
              foreach (string s in fileContent)
              {
                if (s.Trim().StartsWith(providerName))
                {
                  exists = true;
                  break;
                }
              }

              if (!exists)
              {
                if (content != "")
                  content += "\r\n";
                content += providerName;
                if (trialVersion)
                  content += string.Format(", Version={0}, Culture=neutral, PublicKeyToken=09AF7300EEC23701", trialAssemblyVersion);
                content_modified = true;
              }
            }
            // An empty result means no file existed and nothing was added; the finally block still
            // runs.
            if (content == "")
              continue;

            if (content_modified)
            {
              // Attributes such as read-only are cleared for the write and restored in the finally
              // block below.
              if (File.Exists(exLic))
              {
                fa = File.GetAttributes(exLic);
                File.SetAttributes(exLic, FileAttributes.Normal);
              }

              // File.Create truncates, so the whole merged content is written back in the system's
              // default encoding.
              FileStream licFile = File.Create(exLic);
              if (licFile == null)
                continue;

              try
              {
                Byte[] info = System.Text.Encoding.Default.GetBytes(content);
                licFile.Write(info, 0, info.Length);
              }
              finally
              {
                licFile.Close();
              }
            }
          }
          finally
          {
            if (fa != FileAttributes.Normal)
              File.SetAttributes(exLic, fa);
          }

          // Only a file that was not already in the project is added, under the same folder whose
          // path was used; the loop stops at the first BuildAction property.
          if (!licFileExists)
          {
            EnvDTE.ProjectItem licFileProjectItem = AddFileToProject(folder, exLic);
            if (licFileProjectItem != null)
            {
              for (int i = 1; i <= licFileProjectItem.Properties.Count; i++)
              {
                EnvDTE.Property prop = licFileProjectItem.Properties.Item(i);
                if (prop.Name == "BuildAction")
                {
                  prop.Value = 3;
                  break;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns null when the parent is neither a project nor a project item, and then no property
    /// is set.
    /// </summary>
    private EnvDTE.ProjectItem AddFileToProject(Object parent, string exLic)
    {
      EnvDTE.Project project = parent as EnvDTE.Project;
      if (project != null)
        return project.ProjectItems.AddFromFile(exLic);
      EnvDTE.ProjectItem projectItem = parent as EnvDTE.ProjectItem;
      if (projectItem != null)
        return projectItem.ProjectItems.AddFromFile(exLic);
      return null;
    }

    /// <summary>
    /// Reads the FullPath property of a project or project item; the last match wins, and any other
    /// object gives null.
    /// </summary>
    private string GetFolderPath(object folder)
    {
      string path = null;
      // project folder name
      EnvDTE.Project project = folder as EnvDTE.Project;
      if (project != null)
      {
        for (int i = 1; i <= project.Properties.Count; i++)
        {
          EnvDTE.Property prop = project.Properties.Item(i);
          if (prop.Name == "FullPath")
            path = (string)prop.Value;
        }
        return path;
      }
      EnvDTE.ProjectItem projectItem = folder as EnvDTE.ProjectItem;
      if (projectItem != null)
      {
        for (int i = 1; i <= projectItem.Properties.Count; i++)
        {
          EnvDTE.Property prop = projectItem.Properties.Item(i);
          if (prop.Name == "FullPath")
            path = (string)prop.Value;
        }
        return path;
      }
      return path;
    }
    /// <summary>
    /// Scans the top-level items, searching each subtree for the file until it is found and noting
    /// a physical folder named Properties. The scan stops once both are known, and the project
    /// itself becomes the folder when no Properties folder exists.
    /// </summary>
    private static string FindFile(EnvDTE.Project project, string fileName, ref object folder)
    {
      string path = null;
      for (int i = 1; i <= project.ProjectItems.Count; i++)
      {
        EnvDTE.ProjectItem pi = project.ProjectItems.Item(i);
        if (path == null)
          path = FindFile(project, pi, fileName, ref folder);
        if (folder == null && pi.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder && pi.Name == "Properties")
          folder = pi;

        if (path != null && folder != null)
          break;
      }
      if (folder == null)
        folder = project;

      return path;
    }

    /// <summary>
    /// Matches each file name of the item by case-insensitive suffix; on a hit the folder becomes
    /// the item's parent, so the file is rewritten where it lies. Child items are then searched
    /// recursively, with this item as their parent.
    /// </summary>
    private static string FindFile(object project, EnvDTE.ProjectItem projectItem, string fileName, ref object folder)
    {
      for (short i = 1; i <= projectItem.FileCount; i++)
      {
        if (folder == null && projectItem.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder && projectItem.Name == "Properties")
          folder = projectItem;

        string path = projectItem.get_FileNames(i);
        if (path.EndsWith(fileName, true, System.Globalization.CultureInfo.InvariantCulture))
        {
          folder = project;
          return path;
        }
      }
      for (int i = 1; i <= projectItem.ProjectItems.Count; i++)
      {
        string path = FindFile(projectItem, projectItem.ProjectItems.Item(i), fileName, ref folder);
        if (path != null)
          return path;
      }
      return null;
    }
  }
}
