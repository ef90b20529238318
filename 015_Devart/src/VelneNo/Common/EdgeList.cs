/*
 * Adds binary searches to ArrayList for lists already sorted for the given comparer, and static
 * helpers that shift row-and-column positions after an edit and test a point against a row-major
 * range. Every search calls comparer.Compare(element, key), so a comparer can match stored objects
 * against a key of another type. Each search also records its last probed index in searchIndex.
 */
using System;
using System.Collections;
using System.Drawing;

namespace VelneNo.Common
{
	internal class EdgeList : ArrayList
	{
		/// <summary>
		/// Last midpoint probed by any search; unchanged when the list is empty.
		/// </summary>
		public int searchIndex;

		/// <summary>
		/// Lower-bound search: index ends at the first element not less than value, and the result
		/// tells whether any probe compared equal. A null comparer yields false and index 0.
		/// Example: keys [1,3,3,5] with value 3 give index 1 and true; value 4 gives index 3 and
		/// false.
		/// </summary>
		public bool FindInsertIndex(object value, out int index, IComparer comparer)
		{
			index = 0;
			if (comparer == null)
			{
				return false;
			}
			int low = 0;
			int high = Count - 1;
			int mid = low;
			bool found = false;
			while (low <= high)
			{
				// Shift binds after addition, so this is (low + high) / 2.
				mid = low + high >> 1;
				searchIndex = mid;
				int comparison = comparer.Compare(this[mid], value);
				if (comparison < 0)
				{
					low = mid + 1;
				}
				else
				{
					high = mid - 1;
					if (comparison == 0)
					{
						found = true;
					}
				}
			}
			index = low;
			return found;
		}

		/// <summary>
		/// The same search as FindInsertIndex, without the null-comparer guard.
		/// </summary>
		public bool FindLeftmost(object value, out int index, IComparer comparer)
		{
			int low = 0;
			int high = Count - 1;
			int mid = low;
			bool found = false;
			while (low <= high)
			{
				mid = low + high >> 1;
				searchIndex = mid;
				int comparison = comparer.Compare(this[mid], value);
				if (comparison < 0)
				{
					low = mid + 1;
				}
				else
				{
					high = mid - 1;
					if (comparison == 0)
					{
						found = true;
					}
				}
			}
			index = low;
			return found;
		}

		/// <summary>
		/// Equal probes move right, so the last equal probe is the rightmost match. Example: keys
		/// [1,3,3,5] with value 3 give index 2 and true; value 4 gives index 3, the slot after all
		/// smaller keys, and false.
		/// </summary>
		public bool FindRightmost(object value, out int index, IComparer comparer)
		{
			int low = 0;
			int high = Count - 1;
			int mid = low;
			int foundIndex = 0;
			bool found = false;
			while (low <= high)
			{
				mid = low + high >> 1;
				searchIndex = mid;
				int comparison = comparer.Compare(this[mid], value);
				if (comparison > 0)
				{
					high = mid - 1;
				}
				else
				{
					low = mid + 1;
					if (comparison == 0)
					{
						foundIndex = mid;
						found = true;
					}
				}
			}
			index = (found ? foundIndex : low);
			return found;
		}

		public static bool ClipPoint(int editX, int editY, int deltaX, int deltaY, ref Point point, bool endPoint)
		{
			int x = point.X;
			int y = point.Y;
			bool result = EdgeList.ClipCoordinates(editX, editY, deltaX, deltaY, ref x, ref y, endPoint);
			point.X = x;
			point.Y = y;
			return result;
		}

		/// <summary>
		/// Moves a position lying at or after the edit point (editX, editY) by the deltas, clamping
		/// at zero and never adding to an int.MaxValue coordinate; returns whether anything
		/// changed. Example: an edit at (5,2) with deltas (3,0) moves (7,2) to (10,2) and leaves
		/// (7,3); with deltas (−5,1) it moves (7,2) to (2,3).
		/// </summary>
		public static bool ClipCoordinates(int editX, int editY, int deltaX, int deltaY, ref int x, ref int y, bool endPoint)
		{
			int oldX = x;
			int oldY = y;
			// Same-row edit: only row editY moves. A position exactly at editX moves only when
			// deltaX ≥ 0 and endPoint is false; deletions always leave it.
			if (deltaY == 0)
			{
				bool after;
				if (deltaX >= 0)
				{
					after = endPoint;
				}
				else
				{
					after = true;
				}
				if (y == editY && (x >= editX && !after || (x > editX && after == true)))
				{
					if (x != int.MaxValue)
					{
						x = x + deltaX;
					}
					x = Math.Max(x, 0);
				}
			}
			else
			{
				// Row-changing edit: later positions move by deltaY. x changes only on the edit
				// row, or, for a negative deltaY, on the row that becomes the edit row.
				bool after = endPoint;
				if (y > editY || y == editY && (x >= editX && !after || (x > editX && after == true)))
				{
					if (y == editY && deltaY >= 0 || y + deltaY == editY && deltaY < 0)
					{
						if (x != int.MaxValue)
						{
							x = x + deltaX;
						}
						x = Math.Max(x, 0);
					}
					if (y != int.MaxValue)
					{
						y = y + deltaY;
					}
					y = Math.Max(y, 0);
				}
			}
			return x != oldX || y != oldY;
		}

		public static bool ContainsPoint(Point point, Rectangle rect)
		{
			return EdgeList.ContainsPointInclusive(point, rect, false);
		}

		/// <summary>
		/// On the top row x must be at least Left, and on the bottom row below Right; rows between
		/// accept any x. With inclusive, x equal to Right counts only when Right is int.MaxValue.
		/// </summary>
		public static bool ContainsPointInclusive(Point point, Rectangle rect, bool inclusive)
		{
			if (point.Y <= rect.Bottom && point.Y >= rect.Top)
			{
				if (point.Y == rect.Top)
				{
					if (point.Y == rect.Bottom)
					{
						return point.X >= rect.Left && (point.X < rect.Right || inclusive && point.X == rect.Right && point.X == int.MaxValue);
					}
					return point.X >= rect.Left;
				}
				else
				{
					return point.Y != rect.Bottom || (point.X < rect.Right || inclusive && point.X == rect.Right && point.X == int.MaxValue);
				}
			}
			return false;
		}
	}
}
