using System.Collections;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
	/// <summary>
	/// The outlining markers of a TextBuffer. A marker whose Start() is false is collapsed: the
	/// lines after its first one, up to its last, are hidden.
	/// </summary>
	internal class IHighlightHost : SegmentTree
	{
		private TextBuffer buffer;

		public IHighlightHost(TextBuffer buffer)
		{
			this.buffer = buffer;
		}

		/// <summary>The buffer, whose LayoutGrid flags tell how markers are shown.</summary>
		public TextBuffer c()
		{
			return this.buffer;
		}

		/// <summary>A marker was collapsed or expanded: the buffer lays its rows out again.</summary>
		public void a(CheckableItem item, bool changed)
		{
			if (changed && this.buffer != null)
				this.buffer.ResetCalculation();
		}

		/// <summary>The number of lines hidden by collapsed markers; nested ones count once.</summary>
		public int e()
		{
			int hidden = 0;
			int lastHidden = -1;
			foreach (ITokenInfo token in this)
			{
				if (token.Start())
					continue;
				Point start = ((Extent)token).a();
				Point end = ((Extent)token).b();
				int from = System.Math.Max(start.Y + 1, lastHidden + 1);
				if (end.Y >= from)
				{
					hidden += end.Y - from + 1;
					lastHidden = end.Y;
				}
			}
			return hidden;
		}

		/// <summary>True when the position lies in the hidden part of a collapsed marker.</summary>
		public bool a(Point position)
		{
			foreach (ITokenInfo token in this)
				if (!token.Start() && this.Hides((Extent)token, position.Y) )
					return true;
			return false;
		}

		/// <summary>True when the line is hidden by a collapsed marker.</summary>
		public bool a(int line)
		{
			return this.a(new Point(0, line));
		}

		private bool Hides(Extent extent, int line)
		{
			return line > extent.a().Y && line <= extent.b().Y;
		}
	}
}
