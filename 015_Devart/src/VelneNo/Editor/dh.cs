using System;

namespace VelneNo.Editor
{
	/// <summary>
	/// A click on a link in the text: a is the link, b set by a handler that opened it itself.
	/// </summary>
	internal class dh : EventArgs
	{
		public string a;
		public bool b;

		public dh(string link, bool handled)
		{
			a = link;
			b = handled;
		}
	}
}
