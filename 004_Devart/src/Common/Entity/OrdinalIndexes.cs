/*
 * Stores three integer positions behind get and set methods with no range checks, so any value,
 * other negatives included, is kept exactly as given. Because the constructor starts each index at
 * -1, a -1 read later cannot be told apart from one set to -1 on purpose.
 */
using System.Data.Common;
using System.Data.Entity.Core.Common.CommandTrees;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Holds three ordinal indexes; each is -1 until it is set.
	/// </summary>
	internal class OrdinalIndexes
	{
		private int primaryIndex;

		private int secondaryIndex;

		private int tertiaryIndex;

		public OrdinalIndexes()
		{
			this.SetPrimaryIndex(-1);
			this.SetSecondaryIndex(-1);
			this.SetTertiaryIndex(-1);
		}

		public int GetPrimaryIndex()
		{
			return this.primaryIndex;
		}

		public void SetPrimaryIndex(int value)
		{
			this.primaryIndex = value;
		}

		public int GetSecondaryIndex()
		{
			return this.secondaryIndex;
		}

		public void SetSecondaryIndex(int value)
		{
			this.secondaryIndex = value;
		}

		public int GetTertiaryIndex()
		{
			return this.tertiaryIndex;
		}

		public void SetTertiaryIndex(int value)
		{
			this.tertiaryIndex = value;
		}
	}
}
