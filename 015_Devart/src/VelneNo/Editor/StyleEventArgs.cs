using System;
using System.Drawing;

namespace VelneNo.Editor
{
	/// <summary>
	/// One run of styled text read from a formatted document (HTML): the text (a), its fore and
	/// back colour (b, c), its font style (d), and the object it is read into (e).
	/// </summary>
	internal class StyleEventArgs : EventArgs
	{
		public string a;
		public Color b;
		public Color c;
		public FontStyle d;
		public object e;

		public StyleEventArgs(string text, Color foreColor, Color backColor, FontStyle fontStyle, object target)
		{
			a = text;
			b = foreColor;
			c = backColor;
			d = fontStyle;
			e = target;
		}
	}
}
