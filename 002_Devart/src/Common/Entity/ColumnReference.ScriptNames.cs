namespace Devart.Common.Entity
{
	using System.Collections.Generic;

	/// <summary>
	/// The rest of ColumnReference: its fields and the names the script writers read.
	/// </summary>
	internal partial class ColumnReference
	{
		private bool pv;
		private string pw;
		private string px;
		private string py;

		void INamedReference.SetName(string value)
		{
			pw = value;
		}

		void INamedReference.SetSchemaName(string value)
		{
			px = value;
		}

		void INamedReference.SetObjectName(string value)
		{
			py = value;
		}

		/// <summary>
		/// The dropped table: the (schema-qualified) name.
		/// </summary>
		public string GetTableName()
		{
			return pw;
		}
	}
}
