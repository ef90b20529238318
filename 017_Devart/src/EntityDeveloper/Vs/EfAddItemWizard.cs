/*
 * Fills in an Entity Framework model's target framework and EF version from the active project,
 * then drives the wizard's NuGet package checks. SetModelSettings picks the framework and EF
 * version. UpdateWizardStarting registers CheckFramework and ShowNotLoadedTypesInfo with the
 * wizard, and UpdateWizardFinished removes the same stored instances, so the two fields must
 * survive between those calls. CheckFramework turns the chosen provider and EF version into
 * package entries on the check result, and ShowNotLoadedTypesInfo installs those entries when the
 * model reports types that could not be loaded. Both SetModelSettings and CheckFramework consult
 * GetEF6VersionFromNuget for the EntityFramework package the project already references.
 */
using System;
using System.Linq;
using EntityDeveloper;
using EntityDeveloper.EntityFramework;

namespace Devart.EntityDeveloper.Vs
{
    class EfAddItemWizard: AddItemWizard
    {
      /// <summary>
      /// Holds the checker instance registered in UpdateWizardStarting, so UpdateWizardFinished can
      /// pass that same instance back to RemoveChecker.
      /// </summary>
      private ModelFrameworkChecker frameworkChecker;
      /// <summary>
      /// Same role for the not-loaded-types channel, paired with RemoveInfoChannel.
      /// </summary>
      private ModelFrameworkChecker notLoadedTypesInfoChannel;

      protected override ModelDescriptor GetModelDescriptor()
      {
        return EdConfiguration.GetEntityFrameworkDescriptor();
      }

      protected override void SetModelSettings(ContextModel contextModel, EnvDTE.DTE dte)
      {
          base.SetModelSettings(contextModel, dte);

          // Without an active project the settings made by the base call are left as they are.
          EnvDTE.Project project = GetActiveProject();
          if (project == null)
              return;

          TargetFramework framework;
          // When this returns true, the framework it yields is kept as-is; when false, framework
          // is overwritten below from the numeric version.
          bool isNetCore = Devart.Common.Vs.ProjectHelper.TryGetTargetFramework(project, out framework);

          // The TargetFramework property is read as an integer and mapped to a Version; it is
          // computed on both paths but consulted only on the non-SDK path.
          Version version = Devart.Common.Design.DesignHelper.GetFrameworkVersion(Convert.ToInt32(project.Properties.Item("TargetFramework").Value));

          EntityFrameworkVersion efVersion;

          if (isNetCore)
          {
              efVersion = EntityFrameworkVersion.v6;
          }
          else
          {
              if (version >= new Version(0, 4, 0, 2))
              { // .net4.5.2
                  framework = TargetFramework.Net4_5_2;
                  efVersion = EntityFrameworkVersion.v5;
              }
              else if (version >= new Version(0, 4, 0, 0))
              { // .net 4.5
                  framework = TargetFramework.Net4_5;
                  efVersion = EntityFrameworkVersion.v4;
              }
              else
              { // .net 4.0
                  framework = TargetFramework.Net4_0;
                  efVersion = EntityFrameworkVersion.v1;
              }

              // A v4 or v5 choice is raised to v6 only when EF6 support is installed and the
              // project already references an EntityFramework package of 6.0 or later.
              if (efVersion >= EntityFrameworkVersion.v4 && EntityFrameworkModelDescriptor.IsFramework6Installed)
              {
                  Version ef6Version = GetEF6VersionFromNuget(project);
                  if (ef6Version != null && ef6Version >= new Version(6, 0))
                      efVersion = EntityFrameworkVersion.v6;
              }
          }

          // The cast assumes the model came from the Entity Framework descriptor returned by
          // GetModelDescriptor; any other model type throws InvalidCastException.
          EntityContextModel efModel = (EntityContextModel)contextModel;
          efModel.Settings.TargetFramework = framework;
          efModel.Settings.EntityFrameworkVersion = efVersion;

          // For targets that IsDotNet rejects, the connection string is not stored in app config;
          // .NET targets keep whatever the base call set.
          if (!efModel.Settings.TargetFramework.IsDotNet())
              efModel.Settings.ConnectionStringInAppConfig = false;
      }

      /// <summary>
      /// UpdateWizardFinished removes these same instances; calling it without this method having
      /// run first would hand null checkers to the wizard.
      /// </summary>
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

      /// <summary>
      /// Builds at most one main EF package entry and possibly a RIA Services entry, then adds the
      /// shared configuration and validation entries and records whether NuGet can install them.
      /// Every entry given a name here is first marked SkipInstall; only the not-loaded-types check
      /// below can clear that flag on the main entry.
      /// </summary>
      private void CheckFramework(Object sender, FrameworkCheckResult result)
      {
        EnvDTE.Project project = GetActiveProject();
        if (project == null)
          return;

        EntityContextModel model = (EntityContextModel)result.Model;
        string connectionProviderName = model.GetProviderName();

        // SDK-style detection here uses IsNetCoreSdkBased rather than the TryGetTargetFramework
        // call in SetModelSettings, and it decides which package table applies.
        bool isNetCore = Devart.Common.Vs.VsProjectExtensions.IsNetCoreSdkBased(project);
        Version version = Devart.Common.Design.DesignHelper.GetFrameworkVersion(Convert.ToInt32(project.Properties.Item("TargetFramework").Value));

        FrameworkPackageCheckResult packageInfo = new FrameworkPackageCheckResult();

        if (isNetCore)
        {
          // If the section is missing or of another type, config is null, and the Devart cases
          // below leave the version null and set no source.
          global::EntityDeveloper.EntityFramework.Configuration.EntityConfigurationSection config = ProductInfo.OpenConfiguration().GetSection("entityDeveloper/EntityFramework") as global::EntityDeveloper.EntityFramework.Configuration.EntityConfigurationSection;

          // Defaults for SDK projects: EntityFramework with no pinned or displayed version; a
          // provider not listed below keeps this name.
          packageInfo.PackageName = "EntityFramework";
          packageInfo.PackageVersion = null;
          packageInfo.ShowPackageVersion = false;
          packageInfo.SkipInstall = true;

          switch (connectionProviderName)
          {
            // Each Devart provider appends .EF6, so Devart.Data.PostgreSql becomes
            // Devart.Data.PostgreSql.EF6, with version and source taken from the configuration
            // section.
            case "Devart.Data.PostgreSql":
            {
              packageInfo.PackageName = connectionProviderName + ".EF6";

              if (config != null)
              {
                packageInfo.PackageVersion = config.PgSqlNugetVersion;
                packageInfo.PackageSource = config.PgSqlNugetSource;
              }
            }
            break;

            case "Devart.Data.MySql":
            {
              packageInfo.PackageName = connectionProviderName + ".EF6";

              if (config != null)
              {
                packageInfo.PackageVersion = config.MySqlNugetVersion;
                packageInfo.PackageSource = config.MySqlNugetSource;
              }
            }
            break;

            case "Devart.Data.Oracle":
            {
              packageInfo.PackageName = connectionProviderName + ".EF6";

              if (config != null)
              {
                packageInfo.PackageVersion = config.OracleNugetVersion;
                packageInfo.PackageSource = config.OracleNugetSource;
              }
            }
            break;

            case "Devart.Data.SQLite":
            {
              packageInfo.PackageName = connectionProviderName + ".EF6";

              if (config != null)
              {
                packageInfo.PackageVersion = config.SQLiteNugetVersion;
                packageInfo.PackageSource = config.SQLiteNugetSource;
              }
            }
            break;

            case "System.Data.SqlClient":
              packageInfo.PackageName = "EntityFramework";
              break;

            case "Npgsql":
              packageInfo.PackageName = "EntityFramework6.Npgsql";
              break;

            case "System.Data.SQLite":
              packageInfo.PackageName = "System.Data.SQLite.EF6";
              break;

            case "FirebirdSql.Data.FirebirdClient":
              packageInfo.PackageName = "EntityFramework.Firebird";
              break;
          }
        }
        else if (model.Settings.EntityFrameworkVersion >= EntityFrameworkVersion.v4)
        {
          // At v6, each known provider maps to its EF6 provider package and any other provider
          // falls back to EntityFramework, unpinned and hidden.
          if (model.Settings.EntityFrameworkVersion >= EntityFrameworkVersion.v6)
          {
            switch (connectionProviderName)
            {
              case "Oracle.ManagedDataAccess.Client":
                packageInfo.PackageName = "Oracle.ManagedDataAccess.EntityFramework";
                break;
              case "MySql.Data.MySqlClient":
                packageInfo.PackageName = "MySql.Data.Entity";
                break;
              case "Npgsql":
                packageInfo.PackageName = "EntityFramework6.Npgsql";
                break;
              case "System.Data.SQLite":
                packageInfo.PackageName = "System.Data.SQLite.EF6";
                // The System.Data.SQLite entry is the only one here that also asks not to save the
                // package reference.
                packageInfo.SkipPackageReferenceSaving = true;
                break;
              case "IBM.Data.DB2":
                packageInfo.PackageName = "EntityFramework.IBM.DB2";
                break;
              case "FirebirdSql.Data.FirebirdClient":
                packageInfo.PackageName = "EntityFramework.Firebird";
                break;
              default:
                packageInfo.PackageName = "EntityFramework";
                break;
            }

            packageInfo.SkipInstall = true;
            packageInfo.PackageVersion = null;
            packageInfo.ShowPackageVersion = false;
          }
          else if (model.Settings.Templates.Any(x => x.Name.Contains("DbContext") && x.Enabled))
          {
            // For v4 or v5 with an enabled template whose name contains DbContext, EntityFramework
            // is pinned to 5.0.0 but the version is not shown; without such a template no name is
            // set and nothing is added.
            packageInfo.PackageName = "EntityFramework";
            packageInfo.SkipInstall = true;
            packageInfo.PackageVersion = "5.0.0";
            packageInfo.ShowPackageVersion = false;
          }
        }

        // When the model has types that failed to load, installing the main entry is re-enabled if
        // the project already references EntityFramework and the model is v4 or later. A v6 model
        // with an installed 5.x package stays skipped, while a v5 model with any installed version
        // is cleared.
        if (result.HasNotLoadedTypes)
        {
          Version installedVersion = GetEF6VersionFromNuget(project);
          if (installedVersion != null && model.Settings.EntityFrameworkVersion >= EntityFrameworkVersion.v4)
          {
            if (model.Settings.EntityFrameworkVersion < EntityFrameworkVersion.v6 || installedVersion >= new Version(6, 0))
              packageInfo.SkipInstall = false;
          }
        }

        // Entries without a name are dropped; this covers every non-SDK case where no branch above
        // assigned one.
        if (!string.IsNullOrEmpty(packageInfo.PackageName))
          result.PackageInfos.Add(packageInfo);


        if (model.Settings.Templates.Any(x => x.Name.Contains("DbContext") && x.Enabled))
        {
          // A RIA Services entry, marked SkipInstall, is added only when both a DbContext template
          // and a WCF RIA Domain Service template are enabled.
          if (model.Settings.Templates.Any(x => x.Name.Contains("WCF RIA Domain Service") && x.Enabled))
          {
            FrameworkPackageCheckResult ef5clientInfoPackage = new FrameworkPackageCheckResult();
            ef5clientInfoPackage.PackageName = "RIAServices.EntityFramework";
            ef5clientInfoPackage.SkipInstall = true;
            result.PackageInfos.Add(ef5clientInfoPackage);
          }
        }

        AddConfigurationPackageIfNeed(result, isNetCore, version);
        AddValidationPackageIfNeed(result);
        // Records whether NuGet is available in this IDE instance for the entries collected above.
        result.CanInstallPackages = NuGetLoader.IsAvailable(dte);
      }

      /// <summary>
      /// Installs the package entries on the result only when types failed to load, a project is
      /// active, the model is EF v4 or later and NuGet is available; the project's name goes in the
      /// targetFramework argument along with rootName.
      /// </summary>
      private void ShowNotLoadedTypesInfo(Object sender, FrameworkCheckResult result)
      {
        if (!result.HasNotLoadedTypes)
          return; // just continue get info

        EnvDTE.Project project = GetActiveProject();
        if (project == null)
          return;

        if (((EntityContextModel)result.Model).Settings.EntityFrameworkVersion >= EntityFrameworkVersion.v4 && NuGetLoader.IsAvailable(dte))
        {
          string targetFramework = project.Name;

          NuGetLoader.InstallPackage(dte, result.PackageInfos, targetFramework, rootName);
        }
      }

      /// <summary>
      /// Returns the version of the installed package named exactly EntityFramework, whatever its
      /// major version. It returns null when the project has no automation object or no such
      /// package, and callers compare the result against 6.0 themselves.
      /// </summary>
      private Version GetEF6VersionFromNuget(EnvDTE.Project project)
      {
          if (project.Object == null)
              return null;

          var baseProject = Devart.Common.Vs.VsProjectExtensions.GetVsProject(project);

          var packageInfo = baseProject.GetInstalledPackageInfo().GetPackageInfos().FirstOrDefault(x => x.Name == "EntityFramework");
          if (packageInfo != null)
              return packageInfo.Version;

          return null;
      }
    }
}
