namespace Devart.Common.Entity
{
	/// <summary>
	/// Schema generation switches; all off by default.
	/// </summary>
	internal class SchemaOptions
	{
		private bool includeKeys;
		private bool includeIndexes;
		private bool includeRelations;
		private bool includeDefaults;
		public SchemaOptions()
		{
			this.SetIncludeKeys(false);
			this.SetIncludeIndexes(false);
			this.SetIncludeRelations(false);
			this.SetIncludeDefaults(false);
		}
		public bool GetIncludeKeys()
		{
			return this.includeKeys;
		}
		public void SetIncludeKeys(bool value)
		{
			this.includeKeys = value;
		}
		public bool GetIncludeIndexes()
		{
			return this.includeIndexes;
		}
		public void SetIncludeIndexes(bool value)
		{
			this.includeIndexes = value;
		}
		public bool GetIncludeRelations()
		{
			return this.includeRelations;
		}
		public void SetIncludeRelations(bool value)
		{
			this.includeRelations = value;
		}
		public bool GetIncludeDefaults()
		{
			return this.includeDefaults;
		}
		public void SetIncludeDefaults(bool value)
		{
			this.includeDefaults = value;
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
