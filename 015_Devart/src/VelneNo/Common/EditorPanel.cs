using System;
using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Common
{
	/// <summary>
	/// The control side of an editor part (view, popup, tool window): bounds, visibility, parent.
	/// </summary>
	internal interface EditorPanel
	{
		void Invalidate();

		event EventHandler Click;
		Rectangle Bounds { get; set; }
		bool CanFocus { get; }
		Rectangle ClientRectangle { get; }
		bool Enabled { get; }
		int Height { get; set; }
		bool IsHandleCreated { get; }
		int Left { get; set; }
		Point Location { get; set; }
		Control Parent { get; set; }
		int Top { get; set; }
		bool Visible { get; set; }
		int Width { get; set; }
	}
}
