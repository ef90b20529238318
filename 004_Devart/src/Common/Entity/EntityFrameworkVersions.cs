/*
 * Works out which Entity Framework version the provider should behave as, from the version of the
 * assembly that defines DbProviderManifest. The static constructor runs DetectVersions once,
 * before any member is first used, and fills loadedVersion and selectedVersion. GetLoadedVersion
 * returns the raw assembly version. GetSelectedVersion returns one of the VersionX fields, which
 * other code can compare against. In the 4.0 to 4.2 range, the choice also depends on the file
 * version of the runtime library.
 */
using System;
using System.Data.Entity.Core.Common;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Devart.Common.Entity
{
	internal static class EntityFrameworkVersions
	{
		[SpecialName]
		internal static Version GetSelectedVersion()
		{
			return EntityFrameworkVersions.selectedVersion;
		}

		[SpecialName]
		internal static Version GetLoadedVersion()
		{
			return EntityFrameworkVersions.loadedVersion;
		}

		internal static Version Version1_0 = new Version(1, 0);

		internal static Version Version4_0 = new Version(4, 0);

		internal static Version Version4_0_208 = new Version(4, 0, 0, 208);

		internal static Version Version4_2 = new Version(4, 2);

		internal static Version Version4_5 = new Version(4, 5);

		internal static Version Version6_0 = new Version(6, 0);

		internal static Version Version7_0 = new Version(7, 0);

		internal static Version Version256 = new Version(256, 0);

		private static Version runtime45FileVersion = new Version(4, 0, 30319, 17379);

		private static void DetectVersions()
		{
			Version version = new Version(3, 5);
			Version version2 = new Version(6, 1);
			EntityFrameworkVersions.loadedVersion = typeof(DbProviderManifest).Assembly.GetName().Version;
			if (version <= EntityFrameworkVersions.loadedVersion && EntityFrameworkVersions.loadedVersion < EntityFrameworkVersions.Version4_0)
			{
				EntityFrameworkVersions.selectedVersion = EntityFrameworkVersions.Version1_0;
			}
			else if (EntityFrameworkVersions.Version4_0 <= EntityFrameworkVersions.loadedVersion && EntityFrameworkVersions.loadedVersion < EntityFrameworkVersions.Version4_2)
			{
				// The assembly holding AppDomain supplies the runtime file version. Anything other
				// than exactly one AssemblyFileVersionAttribute stops detection with
				// NotSupportedException.
				object[] customAttributes = typeof(AppDomain).Assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
				if (customAttributes == null || customAttributes.Length != 1)
				{
					throw new NotSupportedException("Entity Framework version detection failed.");
				}
				Version version3 = new Version(((AssemblyFileVersionAttribute)customAttributes[0]).Version);
				if (version3 < EntityFrameworkVersions.Version4_0_208)
				{
					EntityFrameworkVersions.selectedVersion = EntityFrameworkVersions.Version4_0;
				}
				else if (version3 >= EntityFrameworkVersions.runtime45FileVersion)
				{
					EntityFrameworkVersions.selectedVersion = EntityFrameworkVersions.Version4_5;
				}
				else
				{
					EntityFrameworkVersions.selectedVersion = EntityFrameworkVersions.Version4_0_208;
				}
			}
			else if (EntityFrameworkVersions.Version4_2 <= EntityFrameworkVersions.loadedVersion && EntityFrameworkVersions.loadedVersion < EntityFrameworkVersions.Version6_0)
			{
				EntityFrameworkVersions.selectedVersion = EntityFrameworkVersions.Version4_2;
			}
			else if (EntityFrameworkVersions.Version6_0 <= EntityFrameworkVersions.loadedVersion && EntityFrameworkVersions.loadedVersion < version2)
			{
				EntityFrameworkVersions.selectedVersion = EntityFrameworkVersions.Version6_0;
			}
			else
			{
				// Version256 sits above every other version field, so checks of the form "selected
				// is at least X" pass for it.
				EntityFrameworkVersions.selectedVersion = EntityFrameworkVersions.Version256;
			}
		}

		private static Version selectedVersion;

		private static Version loadedVersion;

		/// <summary>
		/// Static field initializers run before this body, so the Version fields DetectVersions
		/// compares against are already set.
		/// </summary>
		static EntityFrameworkVersions()
		{
			EntityFrameworkVersions.DetectVersions();
		}
	}
}
