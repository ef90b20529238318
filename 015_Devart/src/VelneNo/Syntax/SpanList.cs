/*
 * Holds ISyntaxRange items ordered by start Location, comparing Y first and X second. ShiftPoints
 * and RemoveInRect find a starting index with FindRightmost and the point key comparer, then walk
 * from there, applying EdgeList.ClipPoint or the containment helpers to each range's start and
 * end. Neither method re-sorts the list; Sort restores start order with the item comparer.
 * FindContaining finds the range that starts at a point or spans it.
 */
namespace VelneNo.Syntax
{
using VelneNo.Common;
using System;
using System.Collections;
using System.Drawing;
internal class SpanList : EdgeList
{
    private IComparer orderComparer = new ItemOrderComparer();
    private IComparer keyComparer = new PointKeyComparer();

    /// <summary>
    /// Passes each visited range's start, with the last flag false, and its end, with the flag
    /// true, through EdgeList.ClipPoint with A_0..A_3. Returns true if anything moved. When no
    /// range starts exactly at (A_0, A_1), the walk begins one range earlier so that a range
    /// opening before that point is also visited.
    /// </summary>
    public virtual bool ShiftPoints(int A_0, int A_1, int A_2, int A_3)
    {
        bool flag = false;
        Point point = new Point(A_0, A_1);
        int num;
        if (!this.FindRightmost(point, out num, this.keyComparer))
        {
            num--;
        }
        for (int i = Math.Max(num, 0); i < base.Count; i++)
        {
            ISyntaxRange range = (ISyntaxRange) this[i];
            point = range.Location;
            // The end is read before Location is assigned and written after it. A range whose
            // Location setter recomputes its end, as TextToken's does, therefore keeps the clipped
            // end.
            Point data = range.Bounds.b();
            // When A_3 is 0, the first range starting on a row past A_1 ends the walk.
            if ((A_3 == 0) && (point.Y > A_1))
            {
                break;
            }
            if (EdgeList.ClipPoint(A_0, A_1, A_2, A_3, ref point, false))
            {
                range.Location = point;
                flag = true;
            }
            if (EdgeList.ClipPoint(A_0, A_1, A_2, A_3, ref data, true))
            {
                range.Bounds.b(data);
                flag = true;
            }
        }
        return flag;
    }

    /// <summary>
    /// Removes ranges whose start passes ContainsPoint and whose end passes ContainsPointInclusive
    /// for A_0. The walk runs backwards from the range found at the bottom-right corner, starting
    /// one further when that search matches, and ends at the first range starting above A_0.Top.
    /// </summary>
    public virtual bool RemoveInRect(Rectangle A_0)
    {
        bool flag = false;
        int num;
        if (this.FindRightmost(new Point(A_0.Right, A_0.Bottom), out num, this.keyComparer))
        {
            num++;
        }
        for (int i = Math.Min(num, base.Count - 1); i >= 0; i--)
        {
            ISyntaxRange range = (ISyntaxRange) this[i];
            if (range.Location.Y < A_0.Top)
            {
                break;
            }
            if (EdgeList.ContainsPoint(range.Location, A_0) && EdgeList.ContainsPointInclusive(range.Bounds.b(), A_0, true))
            {
                this.RemoveAt(i);
                flag = true;
            }
        }
        return flag;
    }

    public override void Sort()
    {
        this.Sort(this.orderComparer);
    }

    /// <summary>
    /// Returns true when the FindRightmost search succeeds. Otherwise, unless A_1 is set, it tests
    /// the range just before: true if A_0 lies between that range's start and end, both inclusive,
    /// in row-then-column order. Example with (X, Y) points: a range from (2, 5) to (10, 5)
    /// contains (4, 5). After that fallback, A_2 is left one lower.
    /// </summary>
    public bool FindContaining(Point A_0, bool A_1, out int A_2)
    {
        bool flag = this.FindRightmost(A_0, out A_2, this.keyComparer);
        if (!A_1 && !flag)
        {
            A_2--;
            if ((A_2 >= 0) && (A_2 < base.Count))
            {
                ISyntaxRange range = this[A_2] as ISyntaxRange;
                Point point = range.Location;
                if ((point.Y < A_0.Y) || ((point.Y == A_0.Y) && (range.Location.X <= A_0.X)))
                {
                    point = range.Bounds.b();
                    if ((point.Y > A_0.Y) || ((point.Y == A_0.Y) && (range.Bounds.b().X >= A_0.X)))
                    {
                        return true;
                    }
                }
            }
        }
        return flag;
    }
    /// <summary>
    /// Both comparers order by Y, then X, using signed differences; this one compares a range's
    /// Location with a bare Point key.
    /// </summary>
    private class PointKeyComparer : IComparer
    {
        public int Compare(object A_0, object A_1)
        {
            Point point = ((ISyntaxRange) A_0).Location;
            Point point2 = (Point) A_1;
            int num = point.Y - point2.Y;
            if (num == 0)
            {
                num = point.X - point2.X;
            }
            return num;
        }
    }
    private class ItemOrderComparer : IComparer
    {
        public int Compare(object A_0, object A_1)
        {
            Point point = ((ISyntaxRange) A_0).Location;
            Point point2 = ((ISyntaxRange) A_1).Location;
            int num = point.Y - point2.Y;
            if (num == 0)
            {
                num = point.X - point2.X;
            }
            return num;
        }
    }
}
}
