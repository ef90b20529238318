using System;

namespace VelneNo.Editor
{
	/// <summary>
	/// A click on a link in the text: Link is the link, Handled set by a handler that opened it itself.
	/// </summary>
	internal class LinkClickedEventArgs : EventArgs
	{
		public string Link;
		public bool Handled;

		public LinkClickedEventArgs(string link, bool handled)
		{
			Link = link;
			Handled = handled;
		}
	}
}
