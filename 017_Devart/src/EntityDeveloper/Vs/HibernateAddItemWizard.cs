/*
 * Sets up an NHibernate model from the active project and feeds the wizard's NuGet package check.
 * SetModelSettings copies the first active project's default namespace and assembly name into the
 * model. UpdateWizardStarting registers CheckFramework and ShowNotLoadedTypesInfo, and
 * UpdateWizardFinished removes the same stored instances. Whenever a project is active,
 * CheckFramework lists one NHibernate-family package; for SDK-style projects it also lists a data
 * provider package chosen by GetProviderPackageNameByConnectionProvider. ShowNotLoadedTypesInfo
 * installs the listed packages when types failed to load.
 */
using System;
using System.Linq;
using EntityDeveloper;
using EntityDeveloper.NHibernate;

namespace Devart.EntityDeveloper.Vs
{
      class HibernateAddItemWizard : AddItemWizard
    {
      private ModelFrameworkChecker frameworkChecker;
      private ModelFrameworkChecker notLoadedTypesInfoChannel;

      protected override ModelDescriptor GetModelDescriptor()
      {
        return EdConfiguration.GetHibernateDescriptor();
      }

      protected override void SetModelSettings(ContextModel model, EnvDTE.DTE dte)
      {
          base.SetModelSettings(model, dte);

          // Only the first active solution project is consulted; with none selected the model
          // keeps the base settings.
          object[] projects = (object[])dte.ActiveSolutionProjects;
          if (projects.Length > 0)
          {
              string defaultNamespace = string.Empty;
              string assemblyName = string.Empty;

              // If the second read fails, the namespace from the first read is still kept; if the
              // first fails, both values stay empty.
              try
              {
                  EnvDTE.Project project = (EnvDTE.Project)projects[0];
                  defaultNamespace = project.Properties.Item("DefaultNamespace").Value as string;
                  assemblyName = project.Properties.Item("AssemblyName").Value as string;
              }
              catch
              { 
                  // store files may not support
              }

              // The namespace is turned into a valid identifier before it is stored, while the
              // assembly name is stored unchanged; an empty or missing value leaves the model's
              // existing value in place.
              if (!string.IsNullOrEmpty(defaultNamespace))
                  ((global::EntityDeveloper.NHibernate.HibernateContextModel)model).DefaultNamespace = NamesValidator.GetValidIdentifier(defaultNamespace);
              if (!string.IsNullOrEmpty(assemblyName))
                  ((global::EntityDeveloper.NHibernate.HibernateContextModel)model).DefaultAssembly = assemblyName;
          }
      }

      protected override void UpdateWizardStarting(EdAddItemWizard wizard)
      {
          frameworkChecker = new ModelFrameworkChecker(CheckFramework);
          wizard.AddChecker(frameworkChecker);
          notLoadedTypesInfoChannel = new ModelFrameworkChecker(ShowNotLoadedTypesInfo);
          wizard.AddNotLoadedTypesInfoChannel(notLoadedTypesInfoChannel);
      }

      protected override void UpdateWizardFinished(EdAddItemWizard wizard)
      {
          wizard.RemoveChecker(frameworkChecker);
          wizard.RemoveInfoChannel(notLoadedTypesInfoChannel);
      }

      private void CheckFramework(Object sender, FrameworkCheckResult result)
      {
        EnvDTE.Project project = GetActiveProject();
        if (project == null)
          return;

        HibernateContextModel model = (HibernateContextModel)result.Model;
        string connectionProviderName = model.GetProviderName();

        bool isNetCore = Devart.Common.Vs.VsProjectExtensions.IsNetCoreSdkBased(project);
        FrameworkPackageCheckResult packageInfo = new FrameworkPackageCheckResult();

        // An enabled template whose name contains Fluent switches the core package from NHibernate
        // to FluentNHibernate; either way the entry is unpinned, hidden and marked SkipInstall.
        if (model.Settings.Templates.Any(x => x.Name.Contains("Fluent") && x.Enabled))
        {
          packageInfo.PackageName = "FluentNHibernate";
          packageInfo.SkipInstall = true;
          packageInfo.PackageVersion = null;
          packageInfo.ShowPackageVersion = false;
        }
        else
        {
          packageInfo.PackageName = "NHibernate";
          packageInfo.SkipInstall = true;
          packageInfo.PackageVersion = null;
          packageInfo.ShowPackageVersion = false;
        }
        result.PackageInfos.Add(packageInfo);

        // Only SDK-style projects get a separate provider package; an unmapped provider yields
        // null and adds nothing.
        if (isNetCore)
        {
          string packageName = GetProviderPackageNameByConnectionProvider(connectionProviderName);
          if (!string.IsNullOrEmpty(packageName))
          {
            FrameworkPackageCheckResult info = new FrameworkPackageCheckResult();
            info.PackageName = packageName;
            info.SkipInstall = true;
            info.PackageVersion = null;
            info.ShowPackageVersion = false;
            result.PackageInfos.Add(info);
          }
        }

        AddValidationPackageIfNeed(result);
        result.CanInstallPackages = NuGetLoader.IsAvailable(dte);
      }

      /// <summary>
      /// Installs the listed packages only when types failed to load, a project is active and NuGet
      /// is available; unlike the EF path, no model version is checked and no root name is passed.
      /// </summary>
      private void ShowNotLoadedTypesInfo(Object sender, FrameworkCheckResult result)
      {
        if (!result.HasNotLoadedTypes)
          return; // just continue get info

        EnvDTE.Project project = GetActiveProject();
        if (project == null)
          return;

        if (NuGetLoader.IsAvailable(dte))
        {
          string targetFramework = project.Name;

          NuGetLoader.InstallPackage(dte, result.PackageInfos, targetFramework, null);
        }
      }

      /// <summary>
      /// Maps a connection provider name to a NuGet package id. The Devart providers,
      /// System.Data.SqlClient, Microsoft.Data.SQLite and Npgsql map to themselves, and the rest
      /// map to a differently named package, for example IBM.Data.DB2 to IBM.Data.DB2.Core.
      /// Anything unlisted, including null, maps to null.
      /// </summary>
      private static string GetProviderPackageNameByConnectionProvider(string connectionProvider)
      {
        switch (connectionProvider)
        {
          case "Devart.Data.Oracle":
          case "Devart.Data.MySql":
          case "Devart.Data.PostgreSql":
          case "Devart.Data.SQLite":
            return connectionProvider;
          case "System.Data.SqlClient":
          case "Microsoft.Data.SQLite":
          case "Npgsql":
            return connectionProvider;
          case "IBM.Data.DB2":
            return "IBM.Data.DB2.Core";
          case "MySql.Data.MySqlClient":
            return "MySql.Data";
          case "Oracle.ManagedDataAccess.Client":
            return "Oracle.ManagedDataAccess.Core";
          case "System.Data.SQLite":
            return "System.Data.SQLite.Core";
          default:
            return null;
        }
      }
    }
}
