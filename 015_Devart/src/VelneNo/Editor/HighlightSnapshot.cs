using System.Drawing;

namespace VelneNo.Editor
{
	/// <summary>
	/// The saved settings of the current-line highlight (LineHighlight.Snapshot): options and
	/// colours, put back with a.
	/// </summary>
	internal class HighlightSnapshot
	{
		public PrintFlags PrintOptions;
		public Color Background;
		public Color Foreground;
		public Color Border;
		public Color Tint;

		public HighlightSnapshot()
		{
		}

		public HighlightSnapshot(IPanelState source)
		{
			PrintOptions = source.PrintOptions;
			Background = source.Background;
			Foreground = source.Foreground;
			Border = source.Border;
			Tint = source.Tint;
		}

		public void a(IPanelState target)
		{
			target.PrintOptions = PrintOptions;
			target.Background = Background;
			target.Foreground = Foreground;
			target.Border = Border;
			target.Tint = Tint;
		}
	}
}
