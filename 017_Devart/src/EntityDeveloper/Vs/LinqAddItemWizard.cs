/*
 * Sets up a LinqConnect model and its wizard package check. SetModelSettings takes the target
 * framework from the first active project, and UpdateWizardStarting and UpdateWizardFinished add
 * and remove the same two stored checker instances. For SDK-style projects only, CheckFramework
 * lists a provider-specific .Linq package with its version taken from the LinqConnect
 * configuration section. ShowNotLoadedTypesInfo installs the listed packages when types failed to
 * load.
 */
using System;
using EntityDeveloper;
using EntityDeveloper.Linq;
using EntityDeveloper.Linq.Configuration;

namespace Devart.EntityDeveloper.Vs
{
    class LinqAddItemWizard : AddItemWizard
    {
        private ModelFrameworkChecker frameworkChecker;
        private ModelFrameworkChecker notLoadedTypesInfoChannel;

        protected override ModelDescriptor GetModelDescriptor()
        {
            return EdConfiguration.GetLinqConnectDescriptor();
        }

        protected override void SetModelSettings(ContextModel model, EnvDTE.DTE dte)
        {
            base.SetModelSettings(model, dte);

            EnvDTE.Project project = null;
            object[] projects = (object[])dte.ActiveSolutionProjects;
            // Only the first active project is used; with none, the base target framework stays.
            if (projects.Length > 0)
            {
                project = (EnvDTE.Project)projects[0];
                model.Settings.TargetFramework = project.GetTargetFramework();
                // Targets rejected by IsDotNet also stop storing the connection string in app
                // config.
                if (!model.Settings.TargetFramework.IsDotNet())
                    model.Settings.ConnectionStringInAppConfig = false;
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
            bool isNetSdkProject = Devart.Common.Vs.VsProjectExtensions.IsNetCoreSdkBased(project);
            // Non-SDK projects return here without adding any package entry or setting
            // CanInstallPackages.
            if (isNetSdkProject)
            {
                LinqContextModel model = (LinqContextModel)result.Model;
                string connectionProviderName = model.GetProviderName();

                Version version = Devart.Common.Design.DesignHelper.GetFrameworkVersion(Convert.ToInt32(project.Properties.Item("TargetFramework").Value));
                FrameworkPackageCheckResult packageInfo = new FrameworkPackageCheckResult();
                // The package id is the provider name plus .Linq, so Devart.Data.MySql becomes
                // Devart.Data.MySql.Linq; the SQL Server cases below replace it.
                packageInfo.PackageName = connectionProviderName + ".Linq";

                // Without the configuration section no version is assigned and this default name
                // is kept even for System.Data.SqlClient, giving System.Data.SqlClient.Linq.
                LinqConnectConfigurationSection config = ProductInfo.OpenConfiguration().GetSection("entityDeveloper/DevartLinqConnect") as LinqConnectConfigurationSection;
                if (config != null)
                {
                    switch (connectionProviderName)
                    {
                        case "Devart.Data.PostgreSql":
                            packageInfo.PackageVersion = config.PgSqlNugetVersion;
                            break;
                        case "Devart.Data.MySql":
                            packageInfo.PackageVersion = config.MySqlNugetVersion;
                            break;
                        case "Devart.Data.Oracle":
                            packageInfo.PackageVersion = config.OracleNugetVersion;
                            break;
                        case "Devart.Data.SQLite":
                            packageInfo.PackageVersion = config.SQLiteNugetVersion;
                            break;
                        // Both SQL Server provider names share the one package
                        // Devart.Data.SqlServer.Linq.
                        case "System.Data.SqlClient":
                        case "Devart.Data.SqlServer":
                            packageInfo.PackageName = "Devart.Data.SqlServer.Linq";
                            packageInfo.PackageVersion = config.SQLServerNugetVersion;
                            break;
                        // Other providers keep the provider-plus-.Linq name with no version.
                        default:
                            packageInfo.PackageVersion = null;
                            break;
                    }
                }

                // Whatever the provider, the entry is marked SkipInstall and its version is not
                // displayed.
                packageInfo.SkipInstall = true;
                packageInfo.ShowPackageVersion = false;
                result.PackageInfos.Add(packageInfo);

                // The numeric version read above is used only as an argument here.
                AddConfigurationPackageIfNeed(result, isNetSdkProject, version);
                AddValidationPackageIfNeed(result);
                result.CanInstallPackages = NuGetLoader.IsAvailable(dte);
            }
        }

        /// <summary>
        /// Installs the listed packages only when types failed to load, a project is active and
        /// NuGet is available, passing the project's name and no root name.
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
    }
}
