using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VelneNo.Editor
{
	/// <summary>
	/// The editor control: shows the document, highlights it with the parser that is set, takes
	/// keys and mouse, scrolls, selects and hosts the gutter.
	/// </summary>
	[ToolboxItem(true)]
	internal partial class ChartModel : Control
	{
		public ChartModel()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
		}

		public ChartModel(IContainer container) : this()
		{
			container.Add(this);
		}
	}
}
