namespace Devart.Common.Entity
{
	/// <summary>
	/// Workaround switches (OracleEntityProviderWorkaroundConfig); all off by default.
	/// </summary>
	internal class SchemaOptions
	{
		private bool ignoreSchemaName;
		private bool ignoreDboSchemaName;
		private bool disableQuoting;
		private bool useInvariantProviderManifestToken;
		public SchemaOptions()
		{
			this.SetIgnoreSchemaName(false);
			this.SetIgnoreDboSchemaName(false);
			this.SetDisableQuoting(false);
			this.SetUseInvariantProviderManifestToken(false);
		}
		public bool GetIgnoreSchemaName()
		{
			return this.ignoreSchemaName;
		}
		public void SetIgnoreSchemaName(bool value)
		{
			this.ignoreSchemaName = value;
		}
		public bool GetIgnoreDboSchemaName()
		{
			return this.ignoreDboSchemaName;
		}
		public void SetIgnoreDboSchemaName(bool value)
		{
			this.ignoreDboSchemaName = value;
		}
		public bool GetDisableQuoting()
		{
			return this.disableQuoting;
		}
		public void SetDisableQuoting(bool value)
		{
			this.disableQuoting = value;
		}
		public bool GetUseInvariantProviderManifestToken()
		{
			return this.useInvariantProviderManifestToken;
		}
		public void SetUseInvariantProviderManifestToken(bool value)
		{
			this.useInvariantProviderManifestToken = value;
		}

		// Switches that only the provider code reads; each is off unless a host turns it on.
		private bool hideVersion;
		public bool HideVersion()
		{
			return this.hideVersion;
		}
		public void SetHideVersion(bool value)
		{
			this.hideVersion = value;
		}
		public bool QuoteIdentifiersWithCase { get; set; }
		public bool QuotedOutput { get; set; }
		public bool UseColumnAliases { get; set; }
		public bool IsCaseSensitive { get; set; }
		public bool GrantTablesPermission { get; set; }
		/// <summary>
		/// The migrations history table keeps the name EntityFrameworkEnvironment.HistoryTablePrefix
		/// instead of the quoted default schema and table name.
		/// </summary>
		public bool UseCustomHistoryTable { get; set; }
	}
}
