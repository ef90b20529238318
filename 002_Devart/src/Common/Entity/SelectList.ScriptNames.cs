namespace Devart.Common.Entity
{
	using System.Collections.Generic;

	/// <summary>
	/// The rest of SelectList: its fields and the names the script writers read.
	/// </summary>
	internal partial class SelectList
	{
		private List<string> qf;
		private string qg;
		private string qh;
		private string qi;

		void INamedReference.SetName(string value)
		{
			qg = value;
		}

		void INamedReference.SetSchemaName(string value)
		{
			qh = value;
		}

		string INamedReference.GetObjectName()
		{
			return qi;
		}

		void INamedReference.SetObjectName(string value)
		{
			qi = value;
		}

		public string GetTableName()
		{
			return qg;
		}

		public string GetConstraintName()
		{
			return GetCaption();
		}
	}
}
