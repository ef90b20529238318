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
	}
}
