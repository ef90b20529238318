namespace Devart.Common.Entity
{
	using System.Collections.Generic;

	/// <summary>
	/// The rest of AliasNode: its fields and the names the script writers read.
	/// </summary>
	internal partial class AliasNode
	{
		private string alias;

		/// <summary>
		/// The table being reset is named by the column expression the action carries.
		/// </summary>
		public string GetTableName()
		{
			return GetExpression();
		}

		public string GetConstraintName()
		{
			return alias;
		}

		/// <summary>
		/// Renaming an index: the old name is the action's expression, the new one its alias.
		/// </summary>
		public string OldIndexName
		{
			get { return GetExpression(); }
		}

		public string NewIndexName
		{
			get { return alias; }
		}
	}
}
