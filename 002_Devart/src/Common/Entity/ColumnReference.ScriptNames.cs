namespace Devart.Common.Entity
{
	using System.Collections.Generic;

	/// <summary>
	/// The rest of ColumnReference: its fields and the names the script writers read.
	/// </summary>
	internal partial class ColumnReference
	{
		private bool isVisible;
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

		void INamedReference.SetObjectName(string value)
		{
			qualifier = value;
		}

		/// <summary>
		/// The dropped table: the (schema-qualified) name.
		/// </summary>
		public string GetTableName()
		{
			return name;
		}
	}
}
