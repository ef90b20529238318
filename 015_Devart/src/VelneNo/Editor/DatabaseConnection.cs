using System.Drawing;

namespace VelneNo.Editor
{
	/// <summary>
	/// The saved layout of the display lines (TextBuffer): word wrap, outlining on or off, its
	/// options and pen colour, put back with a.
	/// </summary>
	internal class DatabaseConnection
	{
		public bool WordWrap;
		public bool Outlining;
		public EditFlags OutlineOptions;
		public Color OutlineColor;

		public DatabaseConnection()
		{
		}

		public DatabaseConnection(TextBuffer source)
		{
			WordWrap = ((IGridState)source).get_IsDirty();
			Outlining = source.IsLayoutValid();
			OutlineOptions = source.LayoutGrid();
			OutlineColor = source.HighlightColor();
		}

		public void a(TextBuffer target)
		{
			((IGridState)target).set_IsDirty(WordWrap);
			target.SetLayoutGrid(OutlineOptions);
			target.SetLayoutValid(Outlining);
			target.SetHighlightColor(OutlineColor);
		}
	}
}
