using System;

namespace VelneNo.Editor
{
	/// <summary>
	/// Asks a handler for the editor to print; a handler sets Editor.
	/// </summary>
	internal class PrintRequestEventArgs : EventArgs
	{
		public ChartModel Editor;
	}
}
