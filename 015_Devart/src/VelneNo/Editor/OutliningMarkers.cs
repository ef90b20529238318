using System.Collections;
using System.Drawing;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// The outlining markers of a TextBuffer. A marker whose Start() is false is collapsed: the
	/// lines after its first one, up to its last, are hidden.
	/// </summary>
	internal class OutliningMarkers : SegmentTree
	{
		private TextBuffer buffer;

		public OutliningMarkers(TextBuffer buffer)
		{
			this.buffer = buffer;
		}

		/// <summary>The buffer, whose LayoutGrid flags tell how markers are shown.</summary>
		public TextBuffer Buffer()
		{
			return this.buffer;
		}

		/// <summary>A marker was collapsed or expanded: the buffer lays its rows out again.</summary>
		public void OnMarkerToggled(CheckableItem item, bool changed)
		{
			if (changed && this.buffer != null)
				this.buffer.ResetCalculation();
		}

		/// <summary>The collapsed markers.</summary>
		public IList CollapsedMarkers()
		{
			ArrayList list = new ArrayList();
			foreach (ITokenInfo token in this)
				if (!token.Start())
					list.Add(token);
			return list;
		}

		/// <summary>The line ranges hidden by collapsed markers, merged, in line order.</summary>
		private ArrayList HiddenRanges()
		{
			ArrayList ranges = new ArrayList();
			foreach (ITokenInfo token in this.CollapsedMarkers())
			{
				int from = ((Extent)token).a().Y + 1, to = ((Extent)token).b().Y;
				if (to < from)
					continue;
				int i = 0;
				while (i < ranges.Count && ((Point)ranges[i]).X <= from)
					i++;
				ranges.Insert(i, new Point(from, to));
			}
			for (int i = ranges.Count - 1; i > 0; i--)
			{
				Point prev = (Point)ranges[i - 1], cur = (Point)ranges[i];
				if (cur.X <= prev.Y + 1)
				{
					ranges[i - 1] = new Point(prev.X, System.Math.Max(prev.Y, cur.Y));
					ranges.RemoveAt(i);
				}
			}
			return ranges;
		}

		/// <summary>The number of lines hidden by collapsed markers; nested ones count once.</summary>
		public int HiddenLineCount()
		{
			int hidden = 0;
			foreach (Point range in this.HiddenRanges())
				hidden += range.Y - range.X + 1;
			return hidden;
		}

		/// <summary>Real line to visible row: the hidden lines above it are taken off.</summary>
		public int LineToRow(int line)
		{
			int row = line;
			foreach (Point range in this.HiddenRanges())
			{
				if (range.X > line)
					break;
				row -= System.Math.Min(line, range.Y) - range.X + 1;
			}
			return row;
		}

		/// <summary>Visible row to real line: the hidden lines up to it are added back.</summary>
		public int RowToLine(int row)
		{
			int line = row;
			foreach (Point range in this.HiddenRanges())
				if (range.X <= line)
					line += range.Y - range.X + 1;
			return line;
		}

		/// <summary>The collapsed marker that hides the position, or null.</summary>
		public ITokenInfo HidingMarker(Point position)
		{
			foreach (ITokenInfo token in this.CollapsedMarkers())
				if (this.Hides((Extent)token, position.Y))
					return token;
			return null;
		}

		/// <summary>True when the position lies in the hidden part of a collapsed marker.</summary>
		public bool IsHidden(Point position)
		{
			return this.HidingMarker(position) != null;
		}

		/// <summary>True when the line is hidden by a collapsed marker.</summary>
		public bool IsLineHidden(int line)
		{
			return this.IsHidden(new Point(0, line));
		}

		/// <summary>A hidden line moves up to the first line of the outermost collapsed marker.</summary>
		public void MoveToVisibleLine(ref int line)
		{
			ITokenInfo token;
			while ((token = this.HidingMarker(new Point(0, line))) != null)
				line = ((Extent)token).a().Y;
		}

		/// <summary>Fills the list with the collapsed markers that begin on the line.</summary>
		public int CollapsedMarkersAt(int line, IList list)
		{
			list.Clear();
			foreach (ITokenInfo token in this.CollapsedMarkers())
				if (((Extent)token).a().Y == line)
					list.Add(token);
			return list.Count;
		}

		/// <summary>Real point to visible point; a hidden point goes to its marker's start.</summary>
		public void ToVisiblePoint(ref Point point)
		{
			ITokenInfo token;
			while ((token = this.HidingMarker(point)) != null)
				point = ((Extent)token).a();
			point.Y = this.LineToRow(point.Y);
		}

		/// <summary>Visible point to real point.</summary>
		public void ToRealPoint(ref Point point, bool atStart)
		{
			point.Y = this.RowToLine(point.Y);
		}

		private bool Hides(Extent extent, int line)
		{
			return line > extent.a().Y && line <= extent.b().Y;
		}
	}
}
