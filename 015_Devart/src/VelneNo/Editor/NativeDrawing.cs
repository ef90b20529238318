using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
	/// <summary>
	/// Non-client drawing of the floating tool windows: whether visual styles are on, and the thin
	/// raised frame drawn over the window border.
	/// </summary>
	internal static class NativeDrawing
	{
		/// <summary>1 while the application draws with visual styles, else 0.</summary>
		public static int a()
		{
			return Application.RenderWithVisualStyles ? 1 : 0;
		}

		/// <summary>Draws a raised edge on all four sides of bounds.</summary>
		public static void a(IntPtr hdc, Rectangle bounds)
		{
			// BDR_RAISED (5) on BF_RECT (15).
			GdiNative.DrawEdge(hdc, ref bounds, 5, 15);
		}
	}
}
