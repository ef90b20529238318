/*
 * Keeps a list of extents ordered by position and offers positional queries, clipping, removal and
 * wrap-around navigation over it. Lookups go through FindRightmost with PointComparer against a
 * point, and Sort uses ItemComparer. Navigation considers only MarkedSpans that are active, have a
 * non-empty OpenTag and are the first span carrying that tag.
 */
using VelneNo.Common;
using System;
using System.Collections;
using System.Drawing;

namespace VelneNo.Syntax
{
	internal class SpanCollection : EdgeList
	{
		/// <summary>
		/// Orders by the point a() returns, comparing the row (Y) first and the column (X) only on
		/// a tie.
		/// </summary>
		private class ItemComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				Point point = ((Extent)x).a();
				Point point2 = ((Extent)y).a();
				int num = point.Y - point2.Y;
				if (num == 0)
				{
					num = point.X - point2.X;
				}
				return num;
			}
		}
		/// <summary>
		/// Same ordering as ItemComparer, but the right-hand operand is a bare Point, which allows
		/// searching by position.
		/// </summary>
		private class PointComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				Point point = ((Extent)x).a();
				Point point2 = (Point)y;
				int num = point.Y - point2.Y;
				if (num == 0)
				{
					num = point.X - point2.X;
				}
				return num;
			}
		}
		private IComparer itemComparer;
		private IComparer pointComparer;
		public SpanCollection()
		{
			itemComparer = new ItemComparer();
			pointComparer = new PointComparer();
		}
		/// <summary>
		/// Returns false for an empty list. Otherwise it returns true when row is above the first
		/// item's a().Y or below the last item's b().Y. Example: with those Y values at 3 and 8,
		/// rows 2 and 9 give true and row 5 gives false.
		/// </summary>
		public bool IntersectsRow(int row)
		{
			bool result;
			if (base.Count != 0)
			{
				Point point = ((Extent)this[0]).a();
				if (point.Y <= row)
				{
					result = (((Extent)this[base.Count - 1]).b().Y < row);
				}
				else
				{
					result = true;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}
		public bool IntersectsRectangle(Rectangle rect)
		{
			return IntersectsRow(rect.Top) || IntersectsRow(rect.Bottom);
		}
		public virtual bool ClipToRegion(int x, int y, int deltaX, int deltaY, bool inclusive)
		{
			bool flag = false;
			Point value = new Point(x, y);
			int index;
			// When no exact match is found, the scan starts one slot earlier, clamped to 0, so a
			// span beginning just before (x, y) is also checked.
			if (!FindRightmost(value, out index, pointComparer))
			{
				index--;
			}
			for (int num = Math.Max(index, 0); num < base.Count; num++)
			{
				MarkedSpan span = (MarkedSpan)this[num];
				value = span.Start;
				Point point = span.End;
				// With no row shift, spans beyond row y are left unchanged, so the scan stops at
				// the first one found.
				if (deltaY == 0 && value.Y > y)
				{
					break;
				}
				Point point2 = span.Start;
				// A collapsed span (start equals end) moves its end along with its start and stays
				// collapsed.
				bool flag2 = point2.Equals(span.End);
				// The start and end receive opposite flags: the start's flag is true only for a
				// non-inclusive clip of an active span with a non-empty OpenTag, and the end's
				// flag is the negation of that.
				if (EdgeList.ClipPoint(x, y, deltaX, deltaY, ref value, !inclusive && span.OpenTag != string.Empty && span.IsActive))
				{
					span.Start = value;
					if (flag2)
					{
						span.End = value;
					}
					flag = true;
				}
				if (!flag2)
				{
					if (EdgeList.ClipPoint(x, y, deltaX, deltaY, ref point, inclusive || span.OpenTag == string.Empty || !span.IsActive))
					{
						span.End = point;
						flag = true;
					}
				}
			}
			return flag;
		}
		/// <summary>
		/// Searches at the bottom-right corner and steps one past an exact hit, then walks
		/// backward, so RemoveAt never shifts an index that has yet to be visited.
		/// </summary>
		public virtual bool RemoveInRectangle(Rectangle rect)
		{
			bool flag = false;
			int index;
			if (FindRightmost(new Point(rect.Right, rect.Bottom), out index, pointComparer))
			{
				index++;
			}
			// For an empty list this starts at -1 and does no work.
			for (int num = Math.Min(index, base.Count - 1); num >= 0; num--)
			{
				Extent extent = (Extent)this[num];
				Point point = extent.a();
				// Earlier items cannot start inside rect once a() is above its top row.
				if (point.Y < rect.Top)
				{
					break;
				}
				if (EdgeList.ContainsPoint(extent.a(), rect) && (EdgeList.ContainsPointInclusive(extent.b(), rect, true) || extent.b().Equals(new Point(rect.Right, rect.Bottom))))
				{
					RemoveAt(num);
					flag = true;
				}
			}
			return flag;
		}
		public int FindFirstActive()
		{
			for (int i = 0; i < base.Count; i++)
			{
				MarkedSpan span = (MarkedSpan)this[i];
				if (span.OpenTag != string.Empty && span.IsActive)
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Searches forward, then wraps from 0, and returns index itself when nothing qualifies.
		/// Example: with tags [A, B, A, C] and index 3, the forward pass finds nothing and the wrap
		/// returns 0 (the first A).
		/// </summary>
		public int FindNextDistinct(int index)
		{
			MarkedSpan span = (MarkedSpan)this[index];
			for (int i = index + 1; i < base.Count; i++)
			{
				MarkedSpan other = (MarkedSpan)this[i];
				if (other.OpenTag != string.Empty && other.OpenTag != span.OpenTag && other.IsActive && IsFirstOccurrence(i))
				{
					return i;
				}
			}
			for (int j = 0; j < index; j++)
			{
				MarkedSpan other = (MarkedSpan)this[j];
				if (other.OpenTag != string.Empty && other.IsActive && other.OpenTag != span.OpenTag && IsFirstOccurrence(j))
				{
					return j;
				}
			}
			return index;
		}
		/// <summary>
		/// Mirror of FindNextDistinct: searches backward first, then wraps from the end.
		/// </summary>
		public int FindPreviousDistinct(int index)
		{
			MarkedSpan span = (MarkedSpan)this[index];
			for (int num = index - 1; num >= 0; num--)
			{
				MarkedSpan other = (MarkedSpan)this[num];
				if (other.OpenTag != string.Empty && other.OpenTag != span.OpenTag && other.IsActive && IsFirstOccurrence(num))
				{
					return num;
				}
			}
			for (int i = base.Count - 1; i > index; i--)
			{
				MarkedSpan other = (MarkedSpan)this[i];
				if (other.OpenTag != string.Empty && other.IsActive && other.OpenTag != span.OpenTag && IsFirstOccurrence(i))
				{
					return i;
				}
			}
			return index;
		}
		/// <summary>
		/// Returns false when item is not in the list.
		/// </summary>
		public bool IsFirstOccurrenceOf(Extent item)
		{
			int num = IndexOf(item);
			return num >= 0 && IsFirstOccurrence(num);
		}
		/// <summary>
		/// Linear scan of all earlier spans, comparing OpenTag by value, so each call costs
		/// O(index).
		/// </summary>
		public bool IsFirstOccurrence(int index)
		{
			MarkedSpan span = (MarkedSpan)this[index];
			for (int num = index - 1; num >= 0; num--)
			{
				string text = ((MarkedSpan)this[num]).OpenTag;
				if (text == span.OpenTag)
				{
					return false;
				}
			}
			return true;
		}
		public bool HitTestPoint(Point point, bool exact, out int index)
		{
			bool flag = FindRightmost(point, out index, pointComparer);
			// In non-exact mode a miss tries the preceding item and returns true when its a()..b()
			// range contains point, both ends inclusive. Example: a()=(5,2), b()=(3,4) and point
			// (0,3) give true, with index left on that item.
			if (!exact && !flag)
			{
				index--;
				if (index >= 0 && index < base.Count)
				{
					Extent extent = this[index] as Extent;
					Point start = extent.a();
					Point end = extent.b();
					bool startsBefore = start.Y < point.Y || (start.Y == point.Y && start.X <= point.X);
					bool endsAfter = end.Y > point.Y || (end.Y == point.Y && end.X >= point.X);
					if (startsBefore && endsAfter)
					{
						return true;
					}
				}
			}
			return flag;
		}
		public override void Sort()
		{
			Sort(itemComparer);
		}
	}
}
