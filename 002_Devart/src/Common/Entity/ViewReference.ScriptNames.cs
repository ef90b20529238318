namespace Devart.Common.Entity
{
	using System.Collections.Generic;

	/// <summary>
	/// The rest of ViewReference: its fields and the names the script writers read.
	/// </summary>
	internal partial class ViewReference
	{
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
		/// The table the constraint is dropped from: the (schema-qualified) name.
		/// </summary>
		public string GetTableName()
		{
			return name;
		}

		/// <summary>
		/// The dropped constraint: the caption given to the action.
		/// </summary>
		public string GetConstraintName()
		{
			return GetCaption();
		}
	}
}
