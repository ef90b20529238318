using System;

namespace VelneNo.Editor
{
	/// <summary>
	/// Asks a handler for the editor to print; a handler sets a.
	/// </summary>
	internal class dm : EventArgs
	{
		public ChartModel a;
	}
}
