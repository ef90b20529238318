using System;
using System.Data;

namespace Devart.Common.Design
{
	/// <summary>
	/// What a provider tells the designers about itself and about its database tools add-in
	/// (where to get it, how to find it installed, how it names objects and types).
	/// </summary>
	public abstract class DbToolsProviderHelper
	{
		public abstract string DbToolsProviderGuid { get; }
		public abstract string DownloadDbToolsUrl { get; }
		public abstract string DbToolsDescription { get; }
		/// <summary>Registry key present when the tools are installed.</summary>
		public abstract string DbToolsCondition { get; }
		public abstract string DbToolsHelpUrl { get; }
		/// <summary>Registry key where the user's "don't show again" choice for the download dialog is kept.</summary>
		public abstract string DbToolsDontShowKey { get; }
		public abstract string ProviderFullDescription { get; }
		/// <summary>True where this provider is the one the current IDE's tools serve.</summary>
		public abstract bool EnableInCurrentVs { get; }

		/// <summary>True where the provider ships a Developer edition (the download dialog then names it).</summary>
		public virtual bool ProviderHasDeveloperEdition
		{
			get { return false; }
		}

		/// <summary>True where the provider's tools can add debug info to a stored routine and remove it.</summary>
		public virtual bool SupportDebugInfo
		{
			get { return true; }
		}

		public abstract bool ParseTableName(string name, out string schema, out string dbObject);
		public abstract void SetProviderSpecificType(IDataParameter param, int value);
		public abstract int GetProviderSpecificType(IDataParameter param);
		public abstract string QuoteName(string name);
		public abstract string GetQuotedRoutineName(string commandText);
		/// <summary>The schema that unqualified names resolve in on the open connection.</summary>
		public abstract string GetDefaultSchema(IDbConnection connection);
	}
}
