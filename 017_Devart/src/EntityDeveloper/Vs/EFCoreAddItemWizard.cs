/*
 * Chooses which Entity Framework Core NuGet packages a new model needs, together with their
 * default versions, and installs them into the active project when the wizard finishes.
 * SetModelSettings first derives the project's target framework and an EF Core version, plus the
 * default namespace. When the wizard starts, AddItemsPage_Activate reads those settings back from
 * e.Data, builds package descriptors for the chosen provider, appends them to e.Settings and
 * decides whether Next is enabled. WizardFinished then hands that same e.Settings list to
 * NuGetLoader.InstallPackage. Both handlers are kept in fields so UpdateWizardFinished can detach
 * exactly what UpdateWizardStarting attached.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using Devart.Common.Design;
using Devart.Common.Vs;
using EntityDeveloper;
using EntityDeveloper.EntityFrameworkCore;
using EntityDeveloper.EntityFrameworkCore.Configuration;


namespace Devart.EntityDeveloper.Vs
{
  internal class EFCoreAddItemWizard : AddItemWizard
  {
    /// <summary>
    /// Stored so that the unsubscribe in UpdateWizardFinished uses the same delegate instances as
    /// the subscribe.
    /// </summary>
    private WizardPageEventHandler WizardStartingHandler;
    private WizardPageEventHandler WizardFinishedHandler;

    protected override ModelDescriptor GetModelDescriptor()
    {
      return EdConfiguration.GetEFCoreDescriptor();
    }

    protected override void SetModelSettings(ContextModel model, DTE dte)
    {
      base.SetModelSettings(model, dte);

      // The variables model and efCoreModel refer to the same object, so reads through
      // model.Settings below see the values just written through efCoreModel.Settings.
      var efCoreModel = (EntityContextModel) model;
      Project project = null;

      object[] projects = (object[]) dte.ActiveSolutionProjects;

      if (projects.Length != 0)
      {
        string defaultNamespace = string.Empty;
        // The first call that throws skips the rest of the try block. The framework is read before
        // the EF Core version is assigned, so if GetTargetFramework fails, the model keeps its
        // earlier version.
        try
        {
          project = (Project) projects[0];
          defaultNamespace = project.Properties.Item("DefaultNamespace").Value as string;

          efCoreModel.Settings.TargetFramework = project.GetTargetFramework();
          // EF Core 3 is the fallback. It stays when IsDotNet is true, and also when a .NET Core
          // target matches none of the branches below.
          efCoreModel.Settings.EntityFrameworkCoreVersion = EntityFrameworkCoreVersion.EntityFrameworkCore3;

          // When IsDotNet is false, the connection string is not placed in app config. For .NET
          // Core targets the framework picks the version: Net5 and later give EF Core 5, NetCore3
          // gives 3, NetCore21 gives 2 and NetCore gives 1. The >= test relies on the enum's
          // declaration order; for example, a NetCore21 project ends with EntityFrameworkCore2.
          if (!model.Settings.TargetFramework.IsDotNet())
          {
            efCoreModel.Settings.ConnectionStringInAppConfig = false;

            if (model.Settings.TargetFramework.IsNetCore())
            {
              if (model.Settings.TargetFramework >= TargetFramework.Net5)
              {
                efCoreModel.Settings.EntityFrameworkCoreVersion =
                  EntityFrameworkCoreVersion.EntityFrameworkCore5;
              }
              else if (model.Settings.TargetFramework == TargetFramework.NetCore3)
              {
                efCoreModel.Settings.EntityFrameworkCoreVersion =
                  EntityFrameworkCoreVersion.EntityFrameworkCore3;
              }
              else if (model.Settings.TargetFramework == TargetFramework.NetCore21)
              {
                efCoreModel.Settings.EntityFrameworkCoreVersion =
                  EntityFrameworkCoreVersion.EntityFrameworkCore2;
              }
              else if (model.Settings.TargetFramework == TargetFramework.NetCore)
              {
                efCoreModel.Settings.EntityFrameworkCoreVersion =
                  EntityFrameworkCoreVersion.EntityFrameworkCore1;
              }
            }
          }
        }
        catch
        {
          // Ignore
        }

        // The namespace is assigned only if it was read before any failure in the try block.
        if (!string.IsNullOrEmpty(defaultNamespace))
        {          
          ((EntityContextModel) model).DefaultNamespace = NamesValidator.GetValidIdentifier(defaultNamespace);
        }
      }
    }

    protected override void UpdateWizardStarting(global::EntityDeveloper.Wizard wizard)
    {
      WizardStartingHandler = AddItemsPage_Activate;
      wizard.Starting += WizardStartingHandler;

      WizardFinishedHandler = WizardFinished;
      wizard.Finished += WizardFinishedHandler;
    }

    protected override void UpdateWizardFinished(global::EntityDeveloper.Wizard wizard)
    {
      wizard.Starting -= WizardStartingHandler;
      wizard.Finished -= WizardFinishedHandler;
    }

    private void AddItemsPage_Activate(object sender, WizardPageEventArgs e)
    {
      // Without an active project, no packages are added and CanGoNext is left unchanged.
      var project = GetActiveProject();

      if (project == null)
        return;

      // e.Data carries the model configured by SetModelSettings, and its provider name drives
      // every package choice below.
      var efCoreModel = (EntityContextModel) e.Data;
      var providerName = efCoreModel.GetProviderName();

      // isVs holds the result of ProjectHelper.GetIsDotNetCore for the project; most of the
      // branches below split on it.
      var isVs = ProjectHelper.GetIsDotNetCore(project);
      var targetFramework = DesignHelper.GetFrameworkVersion(Convert.ToInt32(project.Properties.Item("TargetFramework").Value));
      // The cutoff depends on the running Visual Studio version: VS2019 uses a higher Version than
      // the others, so the same project can fall on different sides of it.
      var targetNetCore3 = DesignHelper.GetVsVersion() == VsVersion.VS2019 ? new Version(0, 4, 6, 2) : new Version(0, 4, 6, 1);

      bool isAvailablePackage;
      // Becomes the main package's prerelease flag. It is set to true only for unrecognised
      // third-party providers whose EF Core version none of the earlier branches handles.
      var isThirdPartyAvailablePackage = false;
      
      // The first descriptor is the main provider package. The second starts as the lazy-loading
      // proxies package and is dropped later by clearing its id to null.
      var efCoreNetTopologyStandartPackage = new NetPackageDescriptor();
      var efVersionedNetPackage = new NetPackageDescriptor();
      efVersionedNetPackage.SetPackageId("Microsoft.EntityFrameworkCore.Proxies");
      
      // Extra packages gathered here are appended after the main and proxies packages.
      List<NetPackageDescriptor> packages = new List<NetPackageDescriptor>();

      if (ProvidersManager.IsDevartProvider(providerName))
      {
        // For these providers, spatial support needs both EF Core 3 or later and a model that has
        // spatial types; the int casts compare enum order.
        var efCoreWithSpatials =
          (int) efCoreModel.Settings.EntityFrameworkCoreVersion >=
          (int) EntityFrameworkCoreVersion.EntityFrameworkCore3 && efCoreModel.HasSpatials;

        if (isVs)
        {
            // The id is the provider name plus ".EFCore", with ".NetTopologySuite" appended for
            // spatial models; for example, provider X with spatials becomes
            // X.EFCore.NetTopologySuite.
            efCoreNetTopologyStandartPackage.SetPackageId(providerName + ".EFCore");
            if (efCoreWithSpatials)
              efCoreNetTopologyStandartPackage.SetPackageId(efCoreNetTopologyStandartPackage.GetPackageId() + ".NetTopologySuite");

          // The default version and the package source come from the EFCore configuration section,
          // chosen by provider. If the section is missing, neither is set. An unlisted provider
          // gets a null default version.
          var efConfigSection =
            ProductInfo.OpenConfiguration().GetSection("entityDeveloper/EFCore") as EntityConfigurationSection;

          if (efConfigSection != null)
          {
            switch (providerName)
            {
              case "Devart.Data.PostgreSql":
              {
                efCoreNetTopologyStandartPackage.SetPackageDefaultVersion(efConfigSection.PgSqlNugetVersion);
                efCoreNetTopologyStandartPackage.SetPackageSource(efConfigSection.PgSqlNugetSource);
                break;
              }
              case "Devart.Data.MySql":
              {
                efCoreNetTopologyStandartPackage.SetPackageDefaultVersion(efConfigSection.MySqlNugetVersion);
                efCoreNetTopologyStandartPackage.SetPackageSource(efConfigSection.MySqlNugetSource);
                break;
              }
              case "Devart.Data.Oracle":
              {
                efCoreNetTopologyStandartPackage.SetPackageDefaultVersion(efConfigSection.OracleNugetVersion);
                efCoreNetTopologyStandartPackage.SetPackageSource(efConfigSection.OracleNugetSource);
                break;
              }
              case "Devart.Data.SQLite":
              {
                efCoreNetTopologyStandartPackage.SetPackageDefaultVersion(efConfigSection.SQLiteNugetVersion);
                efCoreNetTopologyStandartPackage.SetPackageSource(efConfigSection.SQLiteNugetSource);
                break;
              }
              default:
              {
                efCoreNetTopologyStandartPackage.SetPackageDefaultVersion(null);
                break;
              }
            }
          }

          // In this branch the main package always counts as available.
          isAvailablePackage = true;

          // The EF Core version then adjusts the packages: 3 pins proxies to 3.1.25, 2 adds the
          // provider package separately and turns the main descriptor into the relational package,
          // and 1 drops proxies by clearing their id.
          if (efCoreModel.Settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.EntityFrameworkCore3)
          {
            efVersionedNetPackage.SetPackageDefaultVersion("3.1.25");
          }
          else if (efCoreModel.Settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.EntityFrameworkCore2)
          {
            // The configured version is copied into the new provider package before the main
            // descriptor's id and version are overwritten on the following lines, so this order
            // matters.
            var configurationPackageWithProvider = new NetPackageDescriptor();
            configurationPackageWithProvider.SetPackageId(providerName);
            configurationPackageWithProvider.SetPackageDefaultVersion(efCoreNetTopologyStandartPackage.GetPackageDefaultVersion());
            configurationPackageWithProvider.SetIsMainPackage(true);
            packages.Add(configurationPackageWithProvider);

            efCoreNetTopologyStandartPackage.SetPackageId("Microsoft.EntityFrameworkCore.Relational");
            efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("2.2.6");

            efVersionedNetPackage.SetPackageDefaultVersion("2.2.6");
          }
          else if (efCoreModel.Settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.EntityFrameworkCore1)
          {
            efVersionedNetPackage.SetPackageId(null);
          }
        }
        else
        {
          // When isVs is false, the main package is always the generic relational package. Its
          // version and availability depend on where targetFramework falls relative to
          // targetNetCore3.
          efCoreNetTopologyStandartPackage.SetPackageId("Microsoft.EntityFrameworkCore.Relational");

          if (targetFramework < targetNetCore3)
          {
            efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("1.1.5");
            efVersionedNetPackage.SetPackageId(null);
            isAvailablePackage = targetFramework >= new Version(0, 4, 5, 1);
          }
          else
          {
            efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("3.1.25");
            isAvailablePackage = targetFramework >= new Version(0, 4, 6, 0);
          }

          // Spatial models add the topology suite as a separate main package. The SQLite provider
          // also adds the SpatiaLite IO package and the native mod_spatialite package.
          if (efCoreWithSpatials)
          {
            var netTopologySuitePackage = new NetPackageDescriptor();
            netTopologySuitePackage.SetPackageId("NetTopologySuite");
            netTopologySuitePackage.SetPackageDefaultVersion("2.4.0");
            netTopologySuitePackage.SetIsMainPackage(true);
            packages.Add(netTopologySuitePackage);

            if (providerName == "Devart.Data.SQLite")
            {
              var netTopologySuiteIOSpatialitePackage = new NetPackageDescriptor();
              netTopologySuiteIOSpatialitePackage.SetPackageId("NetTopologySuite.IO.SpatiaLite");
              netTopologySuiteIOSpatialitePackage.SetPackageDefaultVersion("2.0.0");
              netTopologySuiteIOSpatialitePackage.SetIsMainPackage(true);
              packages.Add(netTopologySuiteIOSpatialitePackage);

              var modSpatialitePackage = new NetPackageDescriptor();
              modSpatialitePackage.SetPackageId("mod_spatialite");
              modSpatialitePackage.SetPackageDefaultVersion("4.3.0.1");
              modSpatialitePackage.SetIsMainPackage(true);
              packages.Add(modSpatialitePackage);
            }
          }
        }
      }
      else
      {
        // For third-party providers, the topology variants apply from EF Core 2 onward, not from
        // 3.
        var withTopologyPackage = (int) efCoreModel.Settings.EntityFrameworkCoreVersion >=
                                  (int) EntityFrameworkCoreVersion.EntityFrameworkCore2 && efCoreModel.HasSpatials;

        // Every input maps to a non-empty id, because unknown names fall back to the relational
        // package, so this descriptor is always added to the settings later.
        efCoreNetTopologyStandartPackage.SetPackageId(GetThirdPartyNuGetPackageName(
          providerName, withTopologyPackage, efCoreModel.Settings.EntityFrameworkCoreVersion));

        // The old-version branch is tested first. It applies to EF Core 1, or to a framework below
        // the cutoff for the project kind: targetNetCore3 when isVs is false, Version(0,2,0,0)
        // when it is true. For example, an EF Core 3 model on such a framework still gets the 1.x
        // versions.
        if (efCoreModel.Settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.EntityFrameworkCore1 ||
                 (!isVs && targetFramework < targetNetCore3 || isVs && targetFramework < new Version(0, 2, 0, 0)))
        {
          switch (providerName)
          {
            case "System.Data.SqlClient":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("1.1.5");
              break;
            }
            case "System.Data.SqlServerCe.3.5":
            case "System.Data.SqlServerCe.4.0":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("1.1.0.2");
              break;
            }
            case "Microsoft.Data.SQLite":
            case "System.Data.SQLite":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("1.1.5");
              break;
            }
            case "Npgsql":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("1.1.1");
              break;
            }
            case "IBM.Data.DB2":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("1.1.1.101");
              break;
            }
            case "MySql.Data.MySqlClient":
            case "MySqlConnector":
            case "FirebirdSql.Data.FirebirdClient":
            {
              // These providers get no default version in this branch.
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion(null);
              break;
            }
            default:
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("1.1.5");
              break;
            }
          }

          // Availability is automatic when isVs is true; otherwise it needs at least
          // Version(0,4,5,1). Proxies are always dropped here.
          isAvailablePackage = isVs || targetFramework >= new Version(0, 4, 5, 1);

          efVersionedNetPackage.SetPackageId(null);
        }
        else if (efCoreModel.Settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.EntityFrameworkCore2)
        {
          // Providers without a case here, such as the compact SQL Server ones, set no default
          // version for either package, yet the package is still marked available.
          switch (providerName)
          {
            case "System.Data.SqlClient":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("2.2.6");
              efVersionedNetPackage.SetPackageDefaultVersion("2.2.6");
              break;
            }
            case "Microsoft.Data.SQLite":
            case "System.Data.SQLite":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("2.2.6");
              efVersionedNetPackage.SetPackageDefaultVersion("2.2.6");
              break;
            }
            case "Oracle.DataAccess.Client":
            case "Oracle.ManagedDataAccess.Client":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("2.19.90");
              efVersionedNetPackage.SetPackageDefaultVersion("2.1.14");
              break;
            }
            case "MySql.Data.MySqlClient":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("8.0.19");
              efVersionedNetPackage.SetPackageDefaultVersion("2.1.2");
              break;
            }
            case "MySqlConnector":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("2.2.6");
              efVersionedNetPackage.SetPackageDefaultVersion("2.2.6");
              break;
            }
            case "Npgsql":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("2.2.4");
              efVersionedNetPackage.SetPackageDefaultVersion("2.2.4");
              break;
            }
            case "IBM.Data.DB2":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("2.2.0.100");
              efVersionedNetPackage.SetPackageDefaultVersion("2.2.6");
              break;
            }
            case "FirebirdSql.Data.FirebirdClient":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("7.1.1");
              efVersionedNetPackage.SetPackageDefaultVersion("2.2.3");
              break;
            }            
          }

          isAvailablePackage = true;
        }
        else if (efCoreModel.Settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.EntityFrameworkCore3)
        {
          switch (providerName)
          {
            case "System.Data.SqlClient":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("3.1.25");
              efVersionedNetPackage.SetPackageDefaultVersion("3.1.25");
              break;
            }
            case "Microsoft.Data.SQLite":
            case "System.Data.SQLite":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("3.1.25");
              efVersionedNetPackage.SetPackageDefaultVersion("3.1.25");
              break;
            }
            case "Oracle.DataAccess.Client":
            case "Oracle.ManagedDataAccess.Client":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("3.19.130");
              efVersionedNetPackage.SetPackageDefaultVersion("3.1.18");
              break;
            }
            case "MySql.Data.MySqlClient":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("3.1.22");
              efVersionedNetPackage.SetPackageDefaultVersion("3.1.22");
              break;
            }
            case "MySqlConnector":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("3.2.7");
              efVersionedNetPackage.SetPackageDefaultVersion("3.1.19");
              break;
            }
            case "Npgsql":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("3.1.18");
              efVersionedNetPackage.SetPackageDefaultVersion("3.1.18");
              break;
            }
            case "IBM.Data.DB2":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("3.1.0.500");
              efVersionedNetPackage.SetPackageDefaultVersion("3.1.0");
              break;
            }
            case "FirebirdSql.Data.FirebirdClient":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("7.10.1");
              efVersionedNetPackage.SetPackageDefaultVersion("3.1.10");
              break;
            }
          }

          isAvailablePackage = true;
        }
        else if (efCoreModel.Settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.EntityFrameworkCore5)
        {
          switch (providerName)
          {
            case "System.Data.SqlClient":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("5.0.17");
              efVersionedNetPackage.SetPackageDefaultVersion("5.0.17");
              break;
            }
            case "Microsoft.Data.SQLite":
            case "System.Data.SQLite":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("5.0.17");
              efVersionedNetPackage.SetPackageDefaultVersion("5.0.17");
              break;
            }
            case "Oracle.DataAccess.Client":
            case "Oracle.ManagedDataAccess.Client":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("5.21.61");
              efVersionedNetPackage.SetPackageDefaultVersion("5.0.15");
              break;
            }
            case "MySql.Data.MySqlClient":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("5.0.13");
              efVersionedNetPackage.SetPackageDefaultVersion("5.0.13");
              break;
            }
            case "MySqlConnector":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("5.0.4");
              efVersionedNetPackage.SetPackageDefaultVersion("5.0.10");
              break;
            }
            case "Npgsql":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("5.0.10");
              efVersionedNetPackage.SetPackageDefaultVersion("5.0.10");
              break;
            }
            case "IBM.Data.DB2":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("5.0.0.500");
              efVersionedNetPackage.SetPackageDefaultVersion("5.0.2");
              break;
            }
            case "FirebirdSql.Data.FirebirdClient":
            {
              efCoreNetTopologyStandartPackage.SetPackageDefaultVersion("8.5.4");
              efVersionedNetPackage.SetPackageDefaultVersion("5.0.9");
              break;
            }
          }

          isAvailablePackage = true;
        }
        else
        {
          // Any EF Core version past 5 gets no pinned versions. Availability needs isVs or at
          // least Version(0,4,6,0). Only providers missing from the list below mark the main
          // package as prerelease.
          efCoreNetTopologyStandartPackage.SetPackageDefaultVersion(null);
          efVersionedNetPackage.SetPackageDefaultVersion(null);

          isAvailablePackage = isVs || targetFramework >= new Version(0, 4, 6, 0);

          switch (providerName)
          {
            case "System.Data.SqlClient":
            case "Microsoft.Data.SQLite":
            case "System.Data.SQLite":
            case "Oracle.DataAccess.Client":
            case "Oracle.ManagedDataAccess.Client":
            case "MySql.Data.MySqlClient":
            case "MySqlConnector":
            case "Npgsql":
            case "IBM.Data.DB2":
            case "FirebirdSql.Data.FirebirdClient":
              isThirdPartyAvailablePackage = false;
              break;
            default:
              isThirdPartyAvailablePackage = true;
              break;
          }
        }
      }

      // isAvailablePackage serves as the main-package flag of the provider package and, further
      // down, of the proxies package too.
      efCoreNetTopologyStandartPackage.SetIsMainPackage(isAvailablePackage);
      efCoreNetTopologyStandartPackage.SetIsPrerelease(isThirdPartyAvailablePackage);

      if (!string.IsNullOrEmpty(efCoreNetTopologyStandartPackage.GetPackageId()))
        e.Settings.Add(efCoreNetTopologyStandartPackage);

      // Proxies are added only when the model uses lazy-loading proxies and no branch above
      // cleared the id; for example, EF Core 1 models never get them.
      if (efCoreModel.Settings.UseLazyLoadingProxies && !string.IsNullOrEmpty(efVersionedNetPackage.GetPackageId()))
      {
        efVersionedNetPackage.SetIsMainPackage(isAvailablePackage);
        e.Settings.Add(efVersionedNetPackage);
      }

      if (packages != null)
        e.Settings.AddRange(packages);

      // Base-class helpers append their packages next, and UpdateSettings runs last, so the
      // hierarchy id package comes at the end of the list.
      AddConfigurationPackageIfNeed(e, isVs, targetFramework);

      AddValidationPackageIfNeed(e);

      UpdateSettings(e, providerName);

      // The non-short-circuit & evaluates both operands. Next needs NuGet to be registered and the
      // package to be available, and WizardFinished installs only when this flag is true.
      e.CanGoNext = NuGetLoader.IsAvailable(dte) & isAvailablePackage;
    }

    private void WizardFinished(object sender, WizardPageEventArgs e)
    {
      if (!e.CanGoNext)
        return;

      // NuGet availability is checked again here before the install, and the project is targeted
      // by its Name.
      var project = GetActiveProject();

      if (project == null)
        return;

      if (NuGetLoader.IsAvailable(dte))
      {
        var targetProject = project.Name;

        NuGetLoader.InstallPackage(dte, e.Settings, targetProject, null);
      }
    }    

    /// <summary>
    /// Maps a provider invariant name to its EF Core package id. Only SQL Server, SQLite, Npgsql
    /// and MySqlConnector have topology variants. MySql.Data.MySqlClient switches package at EF
    /// Core 3 whatever the topology flag says. Unknown names get the generic relational package.
    /// For example, ("Npgsql", true, any version) returns the Npgsql NetTopologySuite package.
    /// </summary>
    public static string GetThirdPartyNuGetPackageName(string currentInvariantName, bool useNetTopologySuite, EntityFrameworkCoreVersion efVersion)
    {
      switch (currentInvariantName)
      {
        case "System.Data.SqlClient":
          return useNetTopologySuite ? "Microsoft.EntityFrameworkCore.SqlServer.NetTopologySuite" : "Microsoft.EntityFrameworkCore.SqlServer";
        case "System.Data.SqlServerCe.3.5":
          return "EntityFrameworkCore.SqlServerCompact35";
        case "System.Data.SqlServerCe.4.0":
          return "EntityFrameworkCore.SqlServerCompact40";
        case "Microsoft.Data.SQLite":
        case "System.Data.SQLite":
          return useNetTopologySuite ? "Microsoft.EntityFrameworkCore.Sqlite.NetTopologySuite" : "Microsoft.EntityFrameworkCore.SQLite";
        case "Npgsql":
          return useNetTopologySuite ? "Npgsql.EntityFrameworkCore.PostgreSQL.NetTopologySuite" : "NpgSql.EntityFrameworkCore.PostgreSQL";
        case "IBM.Data.DB2":
          return "IBM.EntityFrameworkCore";
        case "MySql.Data.MySqlClient":
          return efVersion >= EntityFrameworkCoreVersion.EntityFrameworkCore3 ? "MySql.EntityFrameworkCore" : "MySql.Data.EntityFrameworkCore";
        case "MySqlConnector":
          return useNetTopologySuite ? "Pomelo.EntityFrameworkCore.MySql.NetTopologySuite" : "Pomelo.EntityFrameworkCore.MySql";
        case "Oracle.ManagedDataAccess.Client":
        case "Oracle.DataAccess.Client":
          return "Oracle.EntityFrameworkCore";
        case "FirebirdSql.Data.FirebirdClient":
          return "FirebirdSql.EntityFrameworkCore.Firebird";
        default:
          return "Microsoft.EntityFrameworkCore.Relational";
      }      
    }
    
    /// <summary>
    /// Only the SQL Server provider, on EF Core 3 or later and with a model that uses hierarchy id,
    /// gets the HierarchyId package. Its version is pinned to 1.2.0 for EF Core 3 and left unset
    /// for later versions.
    /// </summary>
    private void UpdateSettings(WizardPageEventArgs e, string providerName)
    {
      if (providerName == "System.Data.SqlClient")
      {
        var model = (EntityContextModel) e.Data;

        if ((int) model.Settings.EntityFrameworkCoreVersion >= (int) EntityFrameworkCoreVersion.EntityFrameworkCore3
            && model.HasHierarchyId)
        {
          var packages = new NetPackageDescriptor();
          packages.SetPackageId("EntityFrameworkCore.SqlServer.HierarchyId");
          packages.SetIsMainPackage(true);

          if (model.Settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.EntityFrameworkCore3)
          {
            packages.SetPackageDefaultVersion("1.2.0");
          }

          e.Settings.Add(packages);
        }
      }
    }
  }
}
