namespace Devart.Common.Entity
{
	using System.Collections.Generic;

	/// <summary>
	/// The rest of NegatedPredicate: its fields and the names the script writers read.
	/// </summary>
	internal partial class NegatedPredicate
	{
		private bool isNegated;

		public string GetSequenceName()
		{
			return GetSource();
		}
	}
}
