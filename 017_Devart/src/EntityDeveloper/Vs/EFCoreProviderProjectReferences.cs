/*
 * Builds the list of assembly references that a Visual Studio project needs for an EF Core model,
 * but only when the model's provider is recognised as a Devart provider; for any other provider
 * the list stays empty. GetModelReferences checks the provider and hands off to
 * GetDevartProviderReferences. That method picks a subfolder of the provider's install folder from
 * the project's target framework and the model's EF Core version. It then adds full paths of the
 * provider's EF Core assembly and, for EF Core 3 models with spatial types, its NetTopologySuite
 * assembly, each only if the file exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.Common.Design;
using EntityDeveloper;
using EntityDeveloper.EntityFrameworkCore;
using EnvDTE;

namespace Devart.EntityDeveloper.Vs
{
    internal class EFCoreProviderProjectReferences
    {
        /// <summary>
        /// The model is cast to EntityContextModel for Devart providers, so a model of another type
        /// throws InvalidCastException at that point.
        /// </summary>
        public static ICollection<string> GetModelReferences(ContextModel model, Project modelProject, bool isNetCore)
        {
            var references = new List<string>();

            // get model provider name
            var modelProvider = model.GetProviderName();

            if (ProvidersManager.IsDevartProvider(modelProvider))
            {
                GetDevartProviderReferences(references, modelProvider, modelProject, (EntityContextModel)model, isNetCore);
            }

            return references;
        }

        private static void GetDevartProviderReferences(List<string> references, string modelProvider, Project modelProject, EntityContextModel model, bool isNetCore)
        {
            // get provider path
            string devartProviderPath = ProvidersManager.GetDevartProviderFolder(modelProvider);
            // With no install folder nothing at all is added, not even the plain assembly names
            // below.
            if (string.IsNullOrEmpty(devartProviderPath))
                return;

            EntityModelSettings settings = model.Settings;

            // Projects that are not .NET Core get the base library and the provider by simple
            // assembly name. These are added before any folder check, so they remain even when a
            // later step returns early.
            if (!isNetCore)
            {
                references.Add(@"Devart.Data");
                references.Add(modelProvider);
            }

            string devartProviderEntityPath;
            if ((DesignHelper.GetFrameworkVersion(Convert.ToInt32(modelProject.Properties.Item(@"TargetFramework").Value)) < new Version(0, 4, 6, 1)) ||
                (settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.v1))
            {
                devartProviderEntityPath = Path.Combine(devartProviderPath, @"Entity\EFCore");
            }
            else if (settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.v2)
            {
                devartProviderEntityPath = Path.Combine(devartProviderPath, @"Entity\EFCore2");

                if (isNetCore)
                {
                    // For .NET Core projects on these four providers, the netstandard2.0 subfolder
                    // replaces the plain EFCore2 folder.
                    if ((modelProvider == @"Devart.Data.Oracle") || (modelProvider == @"Devart.Data.MySql") || (modelProvider == @"Devart.Data.PostgreSql") || (modelProvider == @"Devart.Data.SQLite"))
                        devartProviderEntityPath = Path.Combine(devartProviderPath, @"Entity\EFCore2\netstandard2.0");
                }
            }
            else if (settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.v3)
            {
                devartProviderEntityPath = Path.Combine(devartProviderPath, @"Entity\EFCore3");
            }
            else
            {
                // Any EF Core version other than v1, v2 and v3 adds no path-based references.
                return;
            }

            if (!Directory.Exists(devartProviderEntityPath))
                return;

            // add EntityFrameworkCore references (common)
            string modelProvider_EntityFrameworkCore = Path.Combine(devartProviderEntityPath, modelProvider + ".Entity.EFCore.dll");
            // For example, the provider Devart.Data.MySql gives <entity
            // folder>\Devart.Data.MySql.Entity.EFCore.dll, and it is added only if that file is
            // present.
            if (File.Exists(modelProvider_EntityFrameworkCore))
                references.Add(modelProvider_EntityFrameworkCore);

            // add EntityFrameworkCore references (top spatial)
            if (settings.EntityFrameworkCoreVersion == EntityFrameworkCoreVersion.v3)
            {
                // The spatial assembly is considered only for EF Core 3 models that report spatial
                // types, and only for the four providers listed.
                if (model.HasSpatials)
                {
                    if ((modelProvider == @"Devart.Data.Oracle") || (modelProvider == @"Devart.Data.MySql") || (modelProvider == @"Devart.Data.PostgreSql") || (modelProvider == @"Devart.Data.SQLite"))
                    {
                        string modelProvider_Spatial = Path.Combine(devartProviderEntityPath, modelProvider + ".Entity.EFCore.NetTopologySuite.dll");
                        if (File.Exists(modelProvider_Spatial))
                            references.Add(modelProvider_Spatial);
                    }
                }
            }
        }
    }
}
