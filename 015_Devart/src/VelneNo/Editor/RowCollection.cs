/*
 * Keeps a sorted list of RangeStyle items, each with a row, column, offset, id and optional
 * extent, and keeps an attached document informed of edits. Most adding methods go through
 * SetElement, which overwrites or inserts, and removals go through MoveItem. Both wrap the change
 * between FindBufferIndex(TokenKind.Update) and EndUpdate and pass the touched rows to
 * SetBufferRange. The toggle methods look up what already sits on a row to choose between the two.
 * Row lookups use the base list's key search, while positionComparer and orderComparer order items
 * by their full position.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using VelneNo.Syntax;
using VelneNo.Common;
using VelneNo.Editor;

namespace VelneNo.Editor
{
	// -----------------------------------------------------------------------------

	internal class RowCollection : SortedItemList, IItemList
	{
		/// <summary>
		/// May be null; then edits change only the list, with no update bracket and no buffer range
		/// calls.
		/// </summary>
		private ITextDocument document;
		/// <summary>
		/// Orders by row, then column, then id (ViewportScroll); SetElement uses it to find an
		/// element to overwrite.
		/// </summary>
		protected IComparer positionComparer;
		/// <summary>
		/// Same order with offset as the last key; UpdateRange re-sorts with it after positions
		/// move.
		/// </summary>
		protected IComparer orderComparer;

		public RowCollection()
			: base()
		{
			positionComparer = new PositionComparer();
			orderComparer = new OrderComparer();
		}

		public RowCollection(ITextDocument document)
			: this()
		{
			this.document = document;
		}

		/// <summary>
		/// Replaces all items with new RangeStyle elements built from each source item's row,
		/// column, offset, id and extent. A document must be attached, because this method calls it
		/// without checking.
		/// </summary>
		public void CopyItemList(IItemList source)
		{
			((IBufferView)document).FindBufferIndex(TokenKind.Update);
			// EndUpdate in finally closes the update opened above even if a cast or Add throws.
			try
			{
				Clear();
				// Each source item is cast to RangeStyle, so a source holding another item type
				// throws InvalidCastException.
				foreach (RangeStyle item in source)
					Add(this.CreateElement(((TokenPosition)item).Row(), item.Column(), item.Offset(), item.ViewportScroll(), item.ViewportWidth()));
				((IBufferView)document).SetBufferRange(0, int.MaxValue);
				ITextDocument doc = document;
				((IBufferView)doc).SetBufferSource(doc.BufferSource() | PaintFlags.Flag8);
			}
			finally
			{
				document.EndUpdate();
			}
		}

		protected virtual RangeStyle CreateElement(int row, int column, int offset, int id, Extent extent)
		{
			return new RangeStyle(row, column, offset, id, extent);
		}

		/// <summary>
		/// Overrides the base factory so inserts made by the base list also produce RangeStyle
		/// items, with id -1 and no extent.
		/// </summary>
		protected internal override TokenPosition CreateItem(int row, int column, int value)
		{
			return this.CreateElement(row, column, value, -1, null);
		}

		/// <summary>
		/// With no search comparer, AdjustRange adjusts items from index 0 and re-sorts with
		/// orderComparer when it reports a change.
		/// </summary>
		protected internal override bool UpdateRange(int startX, int startY, int endX, int endY)
		{
			return this.AdjustRange(startX, startY, endX, endY, null, orderComparer);
		}

		/// <summary>
		/// Both the start point and the end point must lie in bounds; the start column is clamped
		/// to at least 0. The end is the extent's end for a RangeStyle that has one, otherwise
		/// column int.MaxValue on the same row, so an item without extent reaches the end of its
		/// row.
		/// </summary>
		protected internal override bool ItemIntersects(IViewportInfo item, Rectangle bounds)
		{
			Point start = new Point(System.Math.Max(item.ViewportHeight(), 0), item.ViewportWidth());
			Point end = item is RangeStyle && ((RangeStyle)item).ViewportWidth() != null ? ((RangeStyle)item).ViewportWidth().b() : new Point(int.MaxValue, item.ViewportWidth());
			return EdgeList.ContainsPoint(start, bounds) && EdgeList.ContainsPointInclusive(end, bounds, true);
		}

		/// <summary>
		/// A negative column is treated as 0 for clipping but is written back only when the stored
		/// column is non-negative, so row-wide items keep column -1. The row and the extent start
		/// follow the clipped point, and the extent end is clipped on its own with the flag set to
		/// true.
		/// </summary>
		protected override bool AdjustItem(int startX, int startY, int endX, int endY, TokenPosition item)
		{
			bool changed = true;
			RangeStyle range = (RangeStyle)item;
			Point point = new Point(System.Math.Max(range.Column(), 0), item.Row());
			if (EdgeList.ClipPoint(startX, startY, endX, endY, ref point, false))
			{
				if (range.Column() >= 0)
					range.Column(point.X);
				range.Row(point.Y);
				if (range.ViewportWidth != null)
					range.ViewportWidth().a(point);
				changed = true;
			}
			if (range.ViewportWidth != null)
			{
				point = range.ViewportWidth().b();
				if (EdgeList.ClipPoint(startX, startY, endX, endY, ref point, true))
				{
					range.ViewportWidth().b(point);
					changed = true;
				}
			}
			return changed;
		}

		/// <summary>
		/// Removes the item at index; with a document, the given row is passed as both ends of
		/// SetBufferRange inside an update bracket.
		/// </summary>
		protected virtual void MoveItem(int index, int row)
		{
			if (document != null)
			{
				((IBufferView)document).FindBufferIndex(TokenKind.Update);
				try
				{
					RemoveAt(index);

					IBufferView view = (IBufferView)document;
					view.SetBufferSource(view.BufferSource() | PaintFlags.Flag8);
					((IBufferView)document).SetBufferRange(row, row);
				}
				finally
				{
					document.EndUpdate();
				}
			}
			else
			{
				RemoveAt(index);
			}
		}

		/// <summary>
		/// Overwrites the element that positionComparer matches on row, column and id, or inserts
		/// at the index the search returns. Example: SwapItemRange(5, 3, 2) builds row 5, column
		/// -1, id 3, offset 2; an existing match takes offset 2, otherwise the new element is
		/// inserted, and then SetBufferRange(5, 5) runs. With an extent, the range spans from the
		/// extent's start row to its end row.
		/// </summary>
		public void SetElement(Point position, Extent extent, int id, int offset)
		{
			if (document != null)
			{
				((IBufferView)document).FindBufferIndex(TokenKind.Update);
			}
			// The try runs with or without a document; finally checks null again so EndUpdate only
			// pairs with a FindBufferIndex call that actually happened.
			try
			{
				RangeStyle element = this.CreateElement(position.Y, position.X, offset, id, extent);
				int index;
				if (this.FindLeftmost(element, out index, positionComparer))
				{
					((RangeStyle)this.ItemAt(index)).CopyFrom(element);
				}
				else
				{
					Insert(index, element);
				}
				if (document != null)
				{
					if (extent != null)
					{
						((IBufferView)document).SetBufferRange(extent.a().Y, extent.b().Y);
					}
					else
					{
						((IBufferView)document).SetBufferRange(position.Y, position.Y);
					}
					ITextDocument doc = document;
					((IBufferView)doc).SetBufferSource(doc.BufferSource() | PaintFlags.Flag8);
				}
			}
			finally
			{
				if (document != null)
				{
					document.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Returns the id (ViewportScroll) of the leftmost item on row key, or -1 when the row has
		/// none; the list is left unchanged.
		/// </summary>
		public int RemoveItemAt(int key)
		{
			return this.GetItemIdByKey(key);
		}

		int IItemList.ItemIndexOf(int key)
		{
			return RemoveItemAt(key);
		}

		/// <summary>
		/// Clears items, then adds every element whose span covers row: from its own row to its
		/// extent's end row, or just its own row without an extent. Example: an element at row 3
		/// whose extent ends at row 6 is collected for rows 3 to 6. The whole list is scanned.
		/// </summary>
		public int InsertItems(int row, IList items)
		{
			items.Clear();
			foreach (RangeStyle item in this)
			{
				int lastRow;
				if (item.ViewportWidth == null)
				{
					lastRow = ((TokenPosition)item).Row();
				}
				else
				{
					Point end = item.ViewportWidth().b();
					lastRow = end.Y;
				}
				if (row >= ((TokenPosition)item).Row() && row <= lastRow)
					items.Add(item);
			}
			return items.Count;
		}

		public void SwapItemRange(int row, int id, int offset)
		{
			// Column -1 makes a row-wide element, whose column AdjustItem leaves unchanged.
			SetElement(new Point(-1, row), null, id, offset);
		}

		public void ItemFromSource(Extent extent, int id, int offset)
		{
			SetElement(extent.a(), extent, id, offset);
		}

		public void ItemAtPoint(Point position, int id, int offset)
		{
			SetElement(position, null, id, offset);
		}

		/// <summary>
		/// Same as SwapItemRange with id -1.
		/// </summary>
		public void SwapItems(int row, int offset)
		{
			SetElement(new Point(-1, row), null, -1, offset);
		}

		/// <summary>
		/// Removes only the leftmost item on row, if there is one, through MoveItem.
		/// </summary>
		public void ItemIndexOf(int row)
		{
			int index = IndexOfKey(row);
			if (index >= 0)
			{
				this.MoveItem(index, row);
			}
		}

		void IItemList.RemoveItemAt(int row)
		{
			ItemIndexOf(row);
		}

		/// <summary>
		/// If the row has any item, its leftmost one is removed without comparing offsets;
		/// otherwise a row-wide element with id -1 and the given offset is added.
		/// </summary>
		public void ToggleItem(int row, int offset)
		{
			if (IndexOfKey(row) >= 0)
			{
				ItemIndexOf(row);
				return;
			}
			SwapItems(row, offset);
		}

		void IItemList.MoveItem(int row, int offset)
		{
			ToggleItem(row, offset);
		}

		/// <summary>
		/// Walks the run of items on row from the leftmost and removes the first one whose offset
		/// matches, stopping at the first item from another row. With no match it adds a row-wide
		/// element. Example: a row holding offsets 1 and 2, called with offset 2, loses the second;
		/// called with offset 3, it gains a new element.
		/// </summary>
		public void ToggleItemStyle(int row, int id, int offset)
		{
			int first = IndexOfKey(row);
			int index;
			if (first >= 0)
			{
				for (index = first; index < Count; index++)
				{
					if (((TokenPosition)this.ItemAt(index)).Row() != row)
						break;
					if (((TokenPosition)this.ItemAt(index)).Offset() == offset)
					{
						this.MoveItem(index, row);
						return;
					}
				}
			}
			SwapItemRange(row, id, offset);
		}

		void IItemList.MoveItemRange(int row, int id, int offset)
		{
			ToggleItemStyle(row, id, offset);
		}

		/// <summary>
		/// Returns null when the item at index is not a RangeStyle.
		/// </summary>
		public RangeStyle ElementAt(int index)
		{
			return this.ItemAt(index) as RangeStyle;
		}
		/// <summary>
		/// Example: an item at row 2, column 5 sorts before one at row 3, column 0, since 2 - 3 is
		/// negative and columns are not reached.
		/// </summary>
		private class PositionComparer : IComparer
		{
			public virtual int Compare(object x, object y)
			{
				RangeStyle first = (RangeStyle)x;
				RangeStyle second = (RangeStyle)y;
				int result = ((TokenPosition)first).Row() - ((TokenPosition)second).Row();
				if (result == 0)
					result = first.Column() - second.Column();
				if (result == 0)
					result = first.ViewportScroll() - second.ViewportScroll();
				return result;
			}
		}
		/// <summary>
		/// Items equal in row, column and id are then ordered by offset.
		/// </summary>
		private class OrderComparer : PositionComparer, IComparer
		{
			public override int Compare(object x, object y)
			{
				int result = base.Compare(x, y);
				if (result == 0)
					result = ((RangeStyle)x).Offset() - ((RangeStyle)y).Offset();
				return result;
			}
		}
	}
}
