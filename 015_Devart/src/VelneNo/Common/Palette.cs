/*
 * Gathers shared character constants and the color scheme used by the renderer's defaults.
 */
using System.Drawing;

namespace VelneNo.Common
{
	internal class Palette
	{
		public const char Space = ' ';

		public const char CarriageReturn = '\r';

		public const char LineFeed = '\n';

		public const char Tab = '\t';

		public const char LetterX = 'x';

		public const string NewLine = "\r\n";

		public const string TabString = "\t";

		public static Color WindowBackground;

		public static Color WindowTextColor;

		public static Color HotTrackColor;

		public static Color WindowFrameColor;

		public static Color SelectionBorderColor;

		public static Color SelectionFillColor;

		public static Color HoverBorderColor;

		public static Color PressedBorderColor;

		public static Color HoverFillColor;

		public static Color LightBackColor;

		public static Color PanelColor;

		public static char[] LineBreakChars;

		/// <summary>
		/// The private constructor keeps the class from being instantiated; every member is static
		/// or const.
		/// </summary>
		private Palette()
		{
		}

		/// <summary>
		/// System colors are read once when the type initializes, so later system color changes do
		/// not reach these fields. The other colors are fixed RGB values with full opacity.
		/// </summary>
		static Palette()
		{
			Palette.WindowBackground = SystemColors.Window;
			Palette.WindowTextColor = SystemColors.WindowText;
			Palette.HotTrackColor = SystemColors.HotTrack;
			Palette.WindowFrameColor = SystemColors.WindowFrame;
			Palette.SelectionBorderColor = System.Drawing.Color.FromArgb(152, 181, 226);
			Palette.SelectionFillColor = System.Drawing.Color.FromArgb(193, 210, 238);
			Palette.HoverBorderColor = System.Drawing.Color.FromArgb(66, 142, 255);
			Palette.PressedBorderColor = System.Drawing.Color.FromArgb(33, 93, 198);
			Palette.HoverFillColor = System.Drawing.Color.FromArgb(214, 223, 247);
			Palette.LightBackColor = System.Drawing.Color.FromArgb(246, 246, 236);
			Palette.PanelColor = System.Drawing.Color.FromArgb(240, 241, 245);
			// LineBreakChars holds carriage return and line feed, for splitting text on either
			// character.
			Palette.LineBreakChars = new char[] { '\r', '\n' };
		}
	}
}
