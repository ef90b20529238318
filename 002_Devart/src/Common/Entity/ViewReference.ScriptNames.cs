namespace Devart.Common.Entity
{
	using System.Collections.Generic;

	/// <summary>
	/// The rest of ViewReference: its fields and the names the script writers read.
	/// </summary>
	internal partial class ViewReference
	{
		private string qb;
		private string qc;
		private string qd;

		void INamedReference.SetName(string value)
		{
			qb = value;
		}

		void INamedReference.SetSchemaName(string value)
		{
			qc = value;
		}

		void INamedReference.SetObjectName(string value)
		{
			qd = value;
		}

		/// <summary>
		/// The table the constraint is dropped from: the (schema-qualified) name.
		/// </summary>
		public string GetTableName()
		{
			return qb;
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
