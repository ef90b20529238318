using System;

namespace VelneNo.Editor
{
	/// <summary>
	/// Tells the listeners of a popup that it closed: whether its item was accepted, and which.
	/// </summary>
	internal class AlertMessageHandler : EventArgs
	{
		private bool accepted;
		private int index;

		public AlertMessageHandler(bool accepted, int index)
		{
			this.accepted = accepted;
			this.index = index;
		}

		public bool Accepted
		{
			get { return accepted; }
		}

		public int Index
		{
			get { return index; }
		}
	}
}
