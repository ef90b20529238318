namespace Devart.Common.Entity
{
	using System.Collections.Generic;

	/// <summary>
	/// The rest of SelectList: its fields and the names the script writers read.
	/// </summary>
	internal partial class SelectList
	{
		private List<string> columns;
		private string name;
		private string schema;
		private string qualifier;

		void INamedReference.SetName(string value)
		{
			name = value;
		}

		void INamedReference.SetSchemaName(string value)
		{
			schema = value;
		}

		string INamedReference.GetObjectName()
		{
			return qualifier;
		}

		void INamedReference.SetObjectName(string value)
		{
			qualifier = value;
		}

		public string GetTableName()
		{
			return name;
		}

		public string GetConstraintName()
		{
			return GetCaption();
		}
	}
}
