using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Data.Entity.Spatial;


namespace Devart.Common.Entity
{
	/// <summary>
	/// Per-version information of a provider.
	/// </summary>
	internal abstract class ProviderManifestBase
	{
		/// <summary>
		/// Initializes a new instance for the specified version.
		/// </summary>
		/// <param name="version"></param>
		protected ProviderManifestBase(Version version)
		{
			ArgumentGuard.RequireNotNull(version, "version");
			Version = version;
		}

		private string ResolveText(Version version)
		{
			// Runs before either branch, so an unsupported version throws even when the fallback
			// text would be used.
			ValidateVersion(version);
			// When the settings call returns true, the fallback text is used and BuildVersionText
			// is never called.
			if (ProviderSettings.Workarounds().UseInvariantProviderManifestToken())
			{
				return GetFallbackText;
			}
			return BuildVersionText(version);
		}

		/// <summary>
		/// Checks whether ADO.NET Entity Framework is supported for this version.
		/// </summary>
		/// <param name="version"></param>
		protected abstract void ValidateVersion(Version version);

		/// <summary>
		/// Text for the specified version.
		/// </summary>
		/// <param name="version"></param>
		protected abstract string BuildVersionText(Version version);

		/// <summary>
		/// Versions whose major part is at or above this value give an empty VersionString.
		/// </summary>
		internal const int SupportedMajorVersion = 999;

		/// <summary>
		/// The version.
		/// </summary>
		public Version Version { get; private set; }

		private string m_text;

		/// <summary>
		/// Text for this version of the product.
		/// </summary>
		public string Text
		{
			get
			{
				// Resolved lazily once; a null result from ResolveText is not cached and is
				// recomputed on the next read.
				if (m_text == null)
				{
					m_text = ResolveText(Version);
				}
				return m_text;
			}
		}

		/// <summary>
		/// Text used when the provider settings request it.
		/// </summary>
		protected abstract string GetFallbackText { get; }

		/// <summary>
		/// Provider version.
		/// </summary>
		public string VersionString
		{
			get
			{
				// For example, version 11.2 gives "11.2", while 999.0 gives an empty string, which
				// also drops the database line from the script header.
				return Version.Major < SupportedMajorVersion ? Version.ToString() : string.Empty;
			}
		}

		/// <summary>
		/// Creates NotSupportedException for the specified entity framework version. 
		/// </summary>
		protected static NotSupportedException CreateNotSupportedException(string version)
		{
			return new NotSupportedException("ADO.NET Entity Framework is supported for " + version + ".");
		}
	}
}
