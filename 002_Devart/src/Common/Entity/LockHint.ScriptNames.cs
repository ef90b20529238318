namespace Devart.Common.Entity
{
	using System.Collections.Generic;

	/// <summary>
	/// The rest of LockHint: its fields and the names the script writers read.
	/// </summary>
	internal partial class LockHint
	{
		private bool isForUpdate;
		private string hintText;

		/// <summary>
		/// The dropped object: the hint text names it.
		/// </summary>
		public string GetObjectName()
		{
			return hintText;
		}
	}
}
