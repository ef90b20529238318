/*
 * Maintains a list of IViewportInfo items in row order, where ViewportWidth() serves as the row,
 * ViewportHeight() as the column and ViewportScroll() as the id, as the comparers and lookups use
 * them. Searches run FindLeftmost or FindRightmost with one of four comparers, which match an item
 * against a row key, a (column, row) point, another item or an Extent. The set helpers replace a
 * match or insert at the searched index without re-sorting. AdjustRange moves items through the
 * virtual AdjustItem and re-sorts only after a change, and subclasses swap in their own item
 * creation, adjustment and intersection.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using VelneNo.Common;

namespace VelneNo.Editor
{
	// -----------------------------------------------------------------------------

	[System.Reflection.DefaultMember("Item")]
	internal class SortedItemList : EdgeList
	{
		/// <summary>
		/// Compares an item's row with a boxed int key; every row lookup here uses it.
		/// </summary>
		protected IComparer indexComparer;
		/// <summary>
		/// Matches a Point whose X is the column and Y the row.
		/// </summary>
		protected IComparer pointComparer;
		/// <summary>
		/// Full ordering by row, column and id, used to re-sort after UpdateRange.
		/// </summary>
		protected IComparer itemComparer;
		/// <summary>
		/// Classifies an item as before, inside or after an Extent.
		/// </summary>
		protected IComparer spanComparer;

		public SortedItemList()
			: base()
		{
			this.indexComparer = new KeyComparer();
			this.pointComparer = new PointComparer();
			this.itemComparer = new ItemComparer();
			this.spanComparer = new SpanComparer();
		}

		protected internal virtual TokenPosition CreateItem(int row, int column, int value)
		{
			return new TokenPosition(row, column, value);
		}

		/// <summary>
		/// Clips the item's (column, row) point against the edited span, with the clip flag true
		/// for any nonzero column. The column is written back only when Offset is not int.MaxValue,
		/// the row every time; the result is whatever ClipPoint reports.
		/// </summary>
		protected virtual bool AdjustItem(int startX, int startY, int endX, int endY, TokenPosition item)
		{
			Point point = new Point(item.Column(), item.Row());
			if (EdgeList.ClipPoint(startX, startY, endX, endY, ref point, point.X != 0))
			{
				if (item.Offset() != int.MaxValue)
					item.Column(point.X);
				item.Row(point.Y);
				return true;
			}
			return false;
		}

		/// <summary>
		/// With a search comparer, adjustment starts at the leftmost item for row startY so earlier
		/// rows stay untouched; otherwise it starts at 0. Every item from there to the end goes
		/// through AdjustItem, and sortComparer re-sorts only if at least one changed. Returns true
		/// only in that case.
		/// </summary>
		protected virtual bool AdjustRange(int startX, int startY, int endX, int endY, IComparer searchComparer, IComparer sortComparer)
		{
			int start = 0;
			if (searchComparer != null)
				this.FindLeftmost(startY, out start, searchComparer);

			if (start >= 0)
			{
				bool changed = false;
				int index;
				for (index = start; index < Count; index++)
				{
					if (this.AdjustItem(startX, startY, endX, endY, (TokenPosition)this.ItemAt(index)))
						changed = true;
				}

				if (changed)
				{
					if (sortComparer != null)
						Sort(sortComparer);

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// An item with id int.MaxValue spans its row: it intersects only if column 0 of its row is
		/// inside and either bounds are int.MaxValue wide or column int.MaxValue is inside too.
		/// Other items test their single (column, row) point.
		/// </summary>
		protected internal virtual bool ItemIntersects(IViewportInfo item, Rectangle bounds)
		{
			if (item.ViewportScroll() == int.MaxValue)
				return EdgeList.ContainsPoint(new Point(0, item.ViewportWidth()), bounds)
					&& (bounds.Width == int.MaxValue || EdgeList.ContainsPoint(new Point(int.MaxValue, item.ViewportWidth()), bounds));
			return EdgeList.ContainsPoint(new Point(item.ViewportHeight(), item.ViewportWidth()), bounds);
		}

		/// <summary>
		/// Returns the id of the leftmost item on row key, or -1.
		/// </summary>
		protected internal int GetItemIdByKey(int key)
		{
			int index;
			if (this.FindLeftmost(key, out index, indexComparer))
				return this.ItemAt(index).ViewportScroll();
			return -1;
		}

		/// <summary>
		/// The comparer receives the Segment built from start and end as its second argument;
		/// returns the leftmost match's id or -1.
		/// </summary>
		protected internal int GetItemIdAt(Point start, Point end, IComparer comparer)
		{
			Segment segment = new Segment(start, end);
			int index;
			if (this.FindLeftmost(segment, out index, comparer))
				return this.ItemAt(index).ViewportScroll();
			return -1;
		}

		/// <summary>
		/// Clears items and adds the contiguous run that compares equal to the segment, starting at
		/// the leftmost match and stopping at the first item that differs; returns 0 when nothing
		/// matches.
		/// </summary>
		protected internal int CollectItems(Point start, Point end, IList items, IComparer comparer)
		{
			items.Clear();
			Segment segment = new Segment(start, end);
			int first;
			if (this.FindLeftmost(segment, out first, comparer))
			{
				for (int index = first; index < Count; index++)
				{
					if (comparer.Compare(this.ItemAt(index), segment) != 0)
						break;
					items.Add(this.ItemAt(index));
				}
			}

			return items.Count;
		}

		/// <summary>
		/// Replaces the item at the same (column, row); with no match, the searched index is used
		/// as the insertion position.
		/// </summary>
		protected internal void SetItem(IViewportInfo item)
		{
			int index;
			if (this.FindLeftmost(new Point(item.ViewportHeight(), item.ViewportWidth()), out index, pointComparer))
				RemoveAt(index);
			Insert(index, item);
		}

		/// <summary>
		/// Only the leftmost item on row key is replaced, by a new item at column 0 holding value;
		/// other items on that row remain.
		/// </summary>
		protected internal void SetItemById(int key, int value)
		{
			int index;
			if (this.FindLeftmost(key, out index, indexComparer))
				RemoveAt(index);
			Insert(index, this.CreateItem(key, 0, value));
		}

		/// <summary>
		/// Builds the item through the virtual CreateItem, so subclasses insert their own item
		/// type.
		/// </summary>
		protected internal void SetItemAt(int row, int column, int value)
		{
			int index;
			if (this.FindLeftmost(new Point(column, row), out index, pointComparer))
				RemoveAt(index);
			Insert(index, this.CreateItem(row, column, value));
		}

		/// <summary>
		/// Linear search by id; only the first match is removed.
		/// </summary>
		protected internal void RemoveById(int id)
		{
			int index = this.IndexOfId(id);
			if (index >= 0)
				RemoveAt(index);
		}

		/// <summary>
		/// Removes every item on row key, starting from the rightmost and walking back until a
		/// different row appears; going backwards keeps the indices still to visit valid after each
		/// RemoveAt.
		/// </summary>
		protected internal void RemoveAllById(int key)
		{
			int last = 0;
			if (FindRightmost(key, out last, indexComparer))
			{
				int index;
				for (index = last; index >= 0; index--)
				{
					if (this.ItemAt(index).ViewportWidth() != key)
						return;
					RemoveAt(index);
				}
			}
		}

		/// <summary>
		/// Walks back from the index FindRightmost gives for row bounds.Bottom, stops once a row
		/// falls below bounds.Top, and removes each item ItemIntersects accepts. Min with Count - 1
		/// keeps the starting index inside the list.
		/// </summary>
		protected internal virtual bool RemoveIntersecting(Rectangle bounds)
		{
			bool removed = false;
			int last;
			FindRightmost(bounds.Bottom, out last, indexComparer);
			if (last >= 0)
			{
				for (int index = System.Math.Min(last, Count - 1); index >= 0; index--)
				{
					IViewportInfo item = this.ItemAt(index);
					if (item.ViewportWidth() < bounds.Top)
						break;
					if (this.ItemIntersects(item, bounds))
					{
						removed = true;
						RemoveAt(index);
					}
				}
			}
			return removed;
		}

		protected internal virtual bool UpdateRange(int startX, int startY, int endX, int endY)
		{
			return this.AdjustRange(startX, startY, endX, endY, indexComparer, itemComparer);
		}

		/// <summary>
		/// Returns the index of the leftmost item on row key, or -1.
		/// </summary>
		public int IndexOfKey(int key)
		{
			int index;
			if (this.FindLeftmost(key, out index, indexComparer))
			{
				return index;
			}
			return -1;
		}

		/// <summary>
		/// The list is ordered by row, not id, so this is a full linear scan.
		/// </summary>
		public int IndexOfId(int id)
		{
			int index;
			for (index = 0; index < Count; index++)
			{
				if (this.ItemAt(index).ViewportScroll() == id)
					return index;
			}
			return -1;
		}

		/// <summary>
		/// Returns null for an element that is not an IViewportInfo.
		/// </summary>
		public IViewportInfo ItemAt(int index)
		{
			return base[index] as IViewportInfo;
		}

		/// <summary>
		/// Example: row 1, column 9 sorts before row 2, column 0, because rows are compared first.
		/// </summary>
		private class ItemComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				IViewportInfo first = (IViewportInfo)x;
				IViewportInfo second = (IViewportInfo)y;
				int result = first.ViewportWidth() - second.ViewportWidth();
				if (result == 0)
					result = first.ViewportHeight() - second.ViewportHeight();
				if (result == 0)
					result = first.ViewportScroll() - second.ViewportScroll();
				return result;
			}
		}
		/// <summary>
		/// The second argument must be a boxed int row; any other type makes the unboxing cast
		/// throw.
		/// </summary>
		private class KeyComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((IViewportInfo)x).ViewportWidth() - (int)y;
			}
		}
		private class PointComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				IViewportInfo item = (IViewportInfo)x;
				Point point = (Point)y;
				int result = item.ViewportWidth() - point.Y;
				if (result == 0)
					result = item.ViewportHeight() - point.X;
				return result;
			}
		}
		/// <summary>
		/// Returns 0 from the extent start, inclusive, up to its end, exclusive. Example: for an
		/// extent from column 4, row 2 to column 0, row 5, an item at row 2, column 3 gives -1, row
		/// 2, column 4 gives 0, and row 5, column 0 gives 1.
		/// </summary>
		private class SpanComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				IViewportInfo item = (IViewportInfo)x;
				Point start = ((Extent)y).a();
				Point end = ((Extent)y).b();
				if (item.ViewportWidth() < start.Y || item.ViewportWidth() == start.Y && item.ViewportHeight() < start.X)
					return -1;
				if (item.ViewportWidth() > end.Y || item.ViewportWidth() == end.Y && item.ViewportHeight() >= end.X)
					return 1;
				return 0;
			}
		}
	}
}
