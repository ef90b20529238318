using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VSLangProj;
using VsWebSite;

namespace Devart.Common.Vs
{
  /// <summary>
  /// Contains methods for processing EnvDTE.Project instances.
  /// </summary>
  internal static class ProjectHelper
  {
    /// <summary>
    /// Returns true, if the target framework moniker of the specified project starts with .NETCore but not with .NETCoreApp.
    /// </summary>
    /// <param name="project">Project.</param>
    /// <returns>true if the moniker matches; otherwise false.</returns>
    public static bool IsNetCoreProject(this EnvDTE.Project project)
    {
      // Any failure while reading the property makes the method return false instead of throwing.
      // This covers a project without the property or with no Properties collection.
      try
      {
        EnvDTE.Property targetFrameworkMonikerProperty = project.Properties.Item(@"TargetFrameworkMoniker");
        if (targetFrameworkMonikerProperty != null)
        {
          string moniker = targetFrameworkMonikerProperty.Value as string;
          // ".NETCoreApp" also starts with ".NETCore", so the second test is needed to exclude it.
          // Example: ".NETCore,Version=v4.5" gives true and ".NETCoreApp,Version=v3.1" gives
          // false.
          return !string.IsNullOrEmpty(moniker) && moniker.StartsWith(".NETCore", StringComparison.InvariantCultureIgnoreCase) && !moniker.StartsWith(".NETCoreApp", StringComparison.InvariantCultureIgnoreCase);
        }
      }
      catch
      {
      }

      return false;
    }

    /// <summary>True if the target framework moniker of the project starts with .NETFramework.</summary>
    public static bool IsNetFrameworkProject(this EnvDTE.Project project)
    {
      return MonikerStartsWith(project, ".NETFramework");
    }

    /// <summary>True if the target framework moniker of the project starts with .NETStandard.</summary>
    public static bool IsNetStandardProject(this EnvDTE.Project project)
    {
      return MonikerStartsWith(project, ".NETStandard");
    }

    /// <summary>True for a project of .NET 5 or later.</summary>
    public static bool IsNetProject(this EnvDTE.Project project)
    {
      global::EntityDeveloper.TargetFramework target;
      return TryGetTargetFramework(project, out target) &&
        (target == global::EntityDeveloper.TargetFramework.Net50 || target == global::EntityDeveloper.TargetFramework.Net60);
    }

    /// <summary>True for a Universal Windows project (its project type GUIDs name the UAP flavor).</summary>
    public static bool IsUniversalProject(this EnvDTE.Project project)
    {
      string projectTypeGuids = GetAggregateProjectTypeGuids2(project);
      return projectTypeGuids != null && projectTypeGuids.IndexOf("{A5A43C5B-DE2A-4C0C-9213-0A381AF9435A}", StringComparison.OrdinalIgnoreCase) != -1;
    }

    /// <summary>True for a .NET Core application or .NET 5+ project.</summary>
    public static bool GetIsDotNetCore(this EnvDTE.Project project)
    {
      return MonikerStartsWith(project, ".NETCoreApp") || IsNetProject(project);
    }

    public static bool IsCSProject(this EnvDTE.Project project)
    {
      return string.Compare(project.Kind, "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", StringComparison.OrdinalIgnoreCase) == 0;
    }

    public static bool IsVBProject(this EnvDTE.Project project)
    {
      return string.Compare(project.Kind, "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", StringComparison.OrdinalIgnoreCase) == 0;
    }

    /// <summary>
    /// True for the Miscellaneous Files project, which holds files opened outside any project of
    /// the solution: such an item has no build action.
    /// </summary>
    public static bool IsPersonal(this EnvDTE.Project project)
    {
      return string.Compare(project.Kind, EnvDTE.Constants.vsProjectKindMisc, StringComparison.OrdinalIgnoreCase) == 0;
    }

    private static bool MonikerStartsWith(EnvDTE.Project project, string prefix)
    {
      try
      {
        EnvDTE.Property moniker = project.Properties.Item(@"TargetFrameworkMoniker");
        return moniker != null && moniker.Value is string && ((string)moniker.Value).StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase);
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// Wraps a project instance into an ADO.NET Entity Data Model project abstraction wrapper object.
    /// </summary>
    /// <param name="project">Project instance.</param>
    /// <returns>Wrapped project.</returns>
    public static ProjectPropertiesWrapper CreateProjectWrapper(EnvDTE.Project project)
    {
      // Order matters. The VSWebSite cast is valid only after the web site check. MVC is tested
      // only inside the web application branch, so an MVC flavor on any other kind falls through
      // to the CLR branch.
      if (IsWebSiteProject(project))
      {
        return new WebSitePropertiesWrapper((VSWebSite)project.Object);
      }
      else if (IsWebApplicationProject(project))
      {
        if (IsMvcProject(project))
        {
          return new MvcProjectPropertiesWrapper((VSProject)project.Object);
        }
        else
        {
          return new WebApplicationPropertiesWrapper((VSProject)project.Object);
        }
      }
      else
      {
        // CLR project
        VSProject _project = project.Object as VSProject;
        // If project.Object is not a VSProject, no branch matches and the method returns null.
        if (_project != null)
        {
          // CLR Project
          return new ClrProjectPropertiesWrapper(_project);
        }
      }

      return null;
    }

    /// <summary>
    /// Defines if the project is web site project.
    /// </summary>
    /// <param name="project">Project to check.</param>
    /// <returns>True if the project is a web site project.</returns>
    public static bool IsWebSiteProject(this EnvDTE.Project project)
    {
      if (project == null)
      {
        throw new ArgumentNullException("project");
      }
      return string.Compare(project.Kind, "{E24C65DC-7377-472b-9ABA-BC803B73C61A}", StringComparison.OrdinalIgnoreCase) == 0;
    }

    /// <summary>
    /// Defines if the project is a web application project.
    /// </summary>
    /// <param name="project">Project to check.</param>
    /// <returns>True if the project is a web application project.</returns>
    public static bool IsWebApplicationProject(EnvDTE.Project project)
    {
      if (project == null)
      {
        throw new ArgumentNullException("project");
      }
      // Only projects of this kind get the aggregate GUID lookup. For every other kind the method
      // returns false without querying the solution.
      if (string.Compare(project.Kind, "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", StringComparison.OrdinalIgnoreCase) == 0)
      {
        string projectTypeGuids = GetAggregateProjectTypeGuids2(project);
        // This is a case-insensitive substring search in the aggregate GUID list, so the flavor
        // GUID may appear at any position.
        return (projectTypeGuids != null && projectTypeGuids.IndexOf("{349C5851-65DF-11DA-9384-00065B846F21}", StringComparison.OrdinalIgnoreCase) != -1);
      }
      return false;
    }

    /// <summary>
    /// Defines if the project is an ASP.NET MVC project.
    /// </summary>
    /// <param name="project">Project to check.</param>
    /// <returns>True if the project is an ASP.NET MVC project.</returns>
    public static bool IsMvcProject(EnvDTE.Project project)
    {
      // Only the aggregate GUID list is examined. The project kind is not checked here.
      string projectTypeGuids = GetAggregateProjectTypeGuids2(project);
      return (projectTypeGuids != null && projectTypeGuids.IndexOf("{603c0e0b-db56-11dc-be95-000d561079b0}", StringComparison.OrdinalIgnoreCase) != -1);
    }

    /// <summary>
    /// Defines if the project has a boolean GeneratePackageOnBuild property.
    /// </summary>
    /// <param name="project">Project to check.</param>
    /// <returns>True if the project has a boolean GeneratePackageOnBuild property.</returns>
    public static bool SupportsGeneratePackageOnBuild(EnvDTE.Project project)
    {
      if (project == null)
      {
        throw new ArgumentNullException("project");
      }

      // On hosts older than Dev11 the method always returns false without reading project
      // properties.
      if (Devart.Common.Design.DesignHelper.GetVsVersion() < Common.Design.VsVersion.Dev11)
      {
        return false;
      }

      try
      {
        EnvDTE.Property generatePackageOnBuildProperty = project.Properties.Item("GeneratePackageOnBuild");
        if (generatePackageOnBuildProperty != null)
        {
          // If the property exists but holds a non-boolean value, the result is false.
          return generatePackageOnBuildProperty.Value != null && generatePackageOnBuildProperty.Value is bool;
        }
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// The version is not detected here. Only the yes/no answer is used and the target is
    /// discarded.
    /// </summary>
    public static bool HasTargetFramework(EnvDTE.Project project)
    {
      global::EntityDeveloper.TargetFramework target;
      return CheckTargetFramework(project, false, out target);
    }

    public static bool TryGetTargetFramework(this EnvDTE.Project project, out global::EntityDeveloper.TargetFramework target)
    {
      return CheckTargetFramework(project, true, out target);
    }

    private static bool CheckTargetFramework(EnvDTE.Project project, bool detectVersion, out global::EntityDeveloper.TargetFramework target)
    {
      // Target starts as 0 so it is defined when a project kind match short-circuits the check. In
      // that case the method returns true with target 0.
      target = 0;
      if (project == null)
        throw new ArgumentNullException("project");

      // The || short-circuits, so moniker detection runs only when neither project kind matches.
      return string.Compare(project.Kind, "{9A19103F-16F7-4668-BE54-9A1E7A4F7556}", StringComparison.OrdinalIgnoreCase) == 0 ||
        string.Compare(project.Kind, "{778DAE3C-4631-46EA-AA77-85C1314464D9}", StringComparison.OrdinalIgnoreCase) == 0 ||
        TryDetectTargetFramework(project, detectVersion, out target);
    }

    private static bool TryDetectTargetFramework(EnvDTE.Project project, bool detectVersion, out global::EntityDeveloper.TargetFramework target)
    {
      target = 0;
      bool isNetCoreApp = false;
      bool isNetStandard = false;
      try
      {
        EnvDTE.Property targetFrameworkProperty = project.Properties.Item("TargetFrameworkMoniker");
        if (targetFrameworkProperty != null)
        {
          string value = targetFrameworkProperty.Value as string;
          if (!string.IsNullOrEmpty(value))
          {
            // A moniker starting with "NET" (no leading dot) resolves here whatever detectVersion
            // is. "NET6..." gives Net60, and any other "NET..." value gives Net50.
            if (value.StartsWith("NET", StringComparison.InvariantCultureIgnoreCase))
            {
              if (value.StartsWith("NET6", StringComparison.InvariantCultureIgnoreCase))
                target = global::EntityDeveloper.TargetFramework.Net60;
              else
                target = global::EntityDeveloper.TargetFramework.Net50;

              return true;
            }

            // For NetCoreApp target frameworks, the value returns as .NETCoreApp...
            isNetCoreApp = value.StartsWith(".NETCoreApp", StringComparison.InvariantCultureIgnoreCase);
            // NETStandard is tested only when the moniker is not NETCoreApp, so at most one of the
            // two flags is set.
            if (!isNetCoreApp)
            {
              // For NetStandard target frameworks, the value returns as .NETStandard...
              isNetStandard = value.StartsWith(".NETStandard", StringComparison.InvariantCultureIgnoreCase);
            }
          }
        }
      }
      catch
      {
      }

      // Core is the fallback target when the version is not requested or its lookup throws.
      if (isNetCoreApp || isNetStandard)
      {
        target = global::EntityDeveloper.TargetFramework.Core;
        if (detectVersion)
        {
          try
          {
            // Any failure here, whether converting the property or looking up the version, leaves
            // target at Core.
            Version dotNetVersion = Devart.Common.Design.DesignHelper.GetFrameworkVersion(Convert.ToInt32(project.Properties.Item("TargetFramework").Value));
            if (isNetCoreApp)
            {
              // Thresholds are checked from highest down, so the first match wins. Example:
              // Version(0, 3, 1, 0) gives Core30.
              if (dotNetVersion >= new Version(0, 6, 0, 0))
                target = global::EntityDeveloper.TargetFramework.Net60;
              else if (dotNetVersion >= new Version(0, 5, 0, 0))
                target = global::EntityDeveloper.TargetFramework.Net50;
              else if (dotNetVersion >= new Version(0, 3, 0, 0))
                target = global::EntityDeveloper.TargetFramework.Core30;
              else if (dotNetVersion >= new Version(0, 2, 0, 0))
                target = global::EntityDeveloper.TargetFramework.Core20;
              else
                target = global::EntityDeveloper.TargetFramework.Core10;
            }

            if (isNetStandard)
            {
              // For NETStandard, 0.2.1 and above give Core30, 0.2.0 gives Core20, and anything
              // lower gives Core10.
              if (dotNetVersion >= new Version(0, 2, 1, 0))
                target = global::EntityDeveloper.TargetFramework.Core30;
              else if (dotNetVersion >= new Version(0, 2, 0, 0))
                target = global::EntityDeveloper.TargetFramework.Core20;
              else
                target = global::EntityDeveloper.TargetFramework.Core10;
            }
          }
          catch
          {
          }
        }

        return true;
      }

      // The moniker is neither NETCoreApp nor NETStandard, or could not be read, so the result is
      // false with target 0.
      return false;
    }


    /// <summary>
    /// Gets an array of GUIDs of project type.
    /// </summary>
    /// <param name="project">Project.</param>
    /// <returns>An array of GUIDs of project type.</returns>
    public static string GetAggregateProjectTypeGuids2(EnvDTE.Project project)
    {
      // If the solution lookup fails or the hierarchy is not aggregatable, the empty string is
      // returned unchanged.
      string result = "";
      IVsHierarchy hierarchy = null;
      // The DTE object is cast to the OLE service provider so that IVsSolution can be obtained
      // from it.
      Microsoft.VisualStudio.Shell.ServiceProvider serviceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)project.DTE);
      // The && short-circuits, so the aggregatable check runs only when the hierarchy was found by
      // the project's UniqueName.
      if (((IVsSolution)serviceProvider.GetService(typeof(IVsSolution))).GetProjectOfUniqueName(project.UniqueName, out hierarchy) == VSConstants.S_OK &&
          hierarchy is IVsAggregatableProject)
      {
        ((IVsAggregatableProject)hierarchy).GetAggregateProjectTypeGuids(out result);
      }

      return result;
    }
  }
}
