namespace Devart.Common.Entity
{
	using System.Collections.Generic;

	/// <summary>
	/// The rest of LabelNode: its fields and the names the script writers read.
	/// </summary>
	internal partial class LabelNode
	{
		private string label;
	}
}
