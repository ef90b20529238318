/*
 * Write-only color settings for the background, foreground, selection and line colors.
 */
using System.Drawing;

namespace VelneNo.Editor
{
	internal interface IColorScheme
	{
		void set_BackColor(Color value);

		void set_ForeColor(Color value);

		void set_SelectionColor(Color value);

		void set_LineColor(Color value);
	}
}
