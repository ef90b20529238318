/*
 * Converts colors to and from text: a named color as its name, the empty color as an empty string,
 * and any other color as decimal A:R:G:B.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using System.Xml.Serialization;

namespace VelneNo.Syntax
{
	internal class ColorCodec
	{
		public static string ToText(Color color)
		{
			if (color.IsNamedColor)
			{
				return color.Name;
			}
			else if (color == Color.Empty)
			{
				return string.Empty;
			}
			else
			{
				// Example: Color.FromArgb(128, 255, 0, 0) becomes "128:255:0:0".
				return string.Format("{0}:{1}:{2}:{3}", color.A, color.R, color.G, color.B);
			}
		}

		public static Color FromText(string text)
		{
			if (text == string.Empty)
			{
				return Color.Empty;
			}
			// One part is read as a color name and four as A:R:G:B bytes; any other count gives
			// Color.Empty, and a part outside 0–255 makes byte.Parse throw.
			string[] parts = text.Split(':');
			if (parts.Length == 1)
			{
				return Color.FromName(parts[0]);
			}
			if (parts.Length == 4)
			{
				byte alpha = byte.Parse(parts[0]);
				byte red = byte.Parse(parts[1]);
				byte green = byte.Parse(parts[2]);
				byte blue = byte.Parse(parts[3]);
				return Color.FromArgb((int)alpha, (int)red, (int)green, (int)blue);
			}
			return Color.Empty;
		}
	}
}
