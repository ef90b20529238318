/*
 * Keeps Extent spans sorted by start point, row then column, and mirrors them in a tree of
 * SegmentNode objects whose children are the spans each node encloses. Outside a batch, every
 * change rebuilds the tree. Between BeginUpdate and the outermost EndUpdate, additions are
 * appended unsorted and the tree stays stale until Sort reorders the list and rebuilds it. Lookups
 * descend from the root, binary-searching each level's children with a comparer that tests a point
 * or row against each span, and so find the chain of nested spans around a position. Edits shift
 * span endpoints in place through the tree.
 */
using System;
using System.Collections;
using System.Drawing;

namespace VelneNo.Common
{
	internal class SegmentTree : EdgeList
	{
		/// <summary>
		/// Node with no span and index −1; its children are the outermost spans.
		/// </summary>
		private SegmentNode root;

		private IComparer startComparer;

		private IComparer nodeStartComparer;

		private IComparer rangeComparer;

		private IComparer upperYComparer;

		private IComparer lowerYComparer;

		/// <summary>
		/// Depth of BeginUpdate nesting; zero means changes rebuild the tree at once.
		/// </summary>
		private int updateCount;

		/// <summary>
		/// Set when spans were appended in a batch and the list must be sorted before the tree is
		/// valid.
		/// </summary>
		private bool sortPending;

		public SegmentTree()
		{
			root = new SegmentNode(null, -1);
			startComparer = new SegmentStartComparer();
			nodeStartComparer = new NodeStartComparer();
			rangeComparer = new SegmentRangeComparer();
			lowerYComparer = new LowerYComparer();
			upperYComparer = new UpperYComparer();
		}

		/// <summary>
		/// Needs the list sorted by start. A stack holds the open ancestors, and it is popped until
		/// the parent encloses the next span. Example: A, B and C covering columns 0..10, 2..4 and
		/// 5..6 of one row give A under the root, with B and C as A's children, because B does not
		/// enclose C.
		/// </summary>
		protected void RebuildTree()
		{
			root.ClearChildren();
			ArrayList stack = new ArrayList();
			SegmentNode parent = root;
			for (int i = 0; i < Count; i++)
			{
				Extent extent = (Extent)this[i];
				// The node keeps the span's list position at this rebuild; removals depend on it.
				SegmentNode node = new SegmentNode(extent, i);
				while (stack.Count > 0 && !parent.IsClearOf(extent))
				{
					parent = (SegmentNode)stack[stack.Count - 1];
					stack.RemoveAt(stack.Count - 1);
				}
				stack.Add(parent);
				parent.AddChild(node);
				parent = node;
			}
		}

		/// <summary>
		/// Descends while some child matches, ending on the innermost match; −1 when nothing
		/// matches at the top level.
		/// </summary>
		protected int FindIndexAt(Point point, IComparer comparer)
		{
			SegmentNode node = root;
			int result = -1;
			int index;
			while (node.ChildNodes.FindRightmost(point, out index, comparer))
			{
				node = (SegmentNode)node.ChildNodes[index];
				result = node.Index;
			}
			return result;
		}

		protected int FindIndexAtY(int y, IComparer comparer)
		{
			SegmentNode node = root;
			int result = -1;
			int index;
			while (node.ChildNodes.FindRightmost(y, out index, comparer))
			{
				node = (SegmentNode)node.ChildNodes[index];
				result = node.Index;
			}
			return result;
		}

		protected Extent FindSegmentAt(Point point, IComparer comparer)
		{
			SegmentNode node = root;
			Extent result = null;
			int index;
			while (node.ChildNodes.FindRightmost(point, out index, comparer))
			{
				node = (SegmentNode)node.ChildNodes[index];
				result = node.Segment;
			}
			return result;
		}

		protected Extent FindSegmentAtY(int y, IComparer comparer)
		{
			SegmentNode node = root;
			Extent result = null;
			int index;
			while (node.ChildNodes.FindRightmost(y, out index, comparer))
			{
				node = (SegmentNode)node.ChildNodes[index];
				result = node.Segment;
			}
			return result;
		}

		/// <summary>
		/// The start is shifted as a start and the end as an end, so an insertion exactly at an
		/// endpoint moves the start but not the end.
		/// </summary>
		protected virtual bool AdjustSegmentEndpoints(Extent extent, int x, int y, int deltaX, int deltaY)
		{
			Point point = extent.a();
			bool result = false;
			if (EdgeList.ClipPoint(x, y, deltaX, deltaY, ref point, false))
			{
				extent.a(point);
				result = true;
			}
			point = extent.b();
			if (EdgeList.ClipPoint(x, y, deltaX, deltaY, ref point, true))
			{
				extent.b(point);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Removes spans lying wholly inside rect. The batch makes each RemoveAt skip its own
		/// rebuild, and EndUpdate(result) sorts only when something was removed and a sort is
		/// pending.
		/// </summary>
		public virtual bool RemoveIntersecting(Rectangle rect)
		{
			bool result = false;
			this.BeginUpdate();
			try
			{
				result = this.root.RemoveSegmentsInRect(rect, this, this.nodeStartComparer);
				if (result)
				{
					this.RebuildTree();
				}
			}
			finally
			{
				EndUpdate(result);
			}
			return result;
		}

		/// <summary>
		/// Shifts endpoints of spans at or after (x, y) through the tree; list order and tree are
		/// not rebuilt.
		/// </summary>
		public virtual bool RemoveIntersectingRange(int x, int y, int deltaX, int deltaY)
		{
			return root.ApplyPointUpdate(x, y, deltaX, deltaY, this, this.nodeStartComparer);
		}

		public override void Clear()
		{
			base.Clear();
			root.ClearChildren();
		}

		public void ReplaceAll(IList list)
		{
			this.BeginUpdate();
			try
			{
				Clear();
				foreach (Extent value in list)
				{
					Add(value);
				}
			}
			finally
			{
				EndUpdateAndSort();
			}
		}

		public override void RemoveAt(int index)
		{
			base.RemoveAt(index);
			if (updateCount == 0)
			{
				this.RebuildTree();
			}
		}

		/// <summary>
		/// Outside a batch, an existing span with the same start (the rightmost one) is removed and
		/// the new extent takes its slot; RemoveAt and Insert each rebuild the tree. Inside a batch
		/// it is appended and a sort is flagged.
		/// </summary>
		public override int Add(object value)
		{
			if (updateCount == 0)
			{
				Extent extent = (Extent)value;
				int result;
				if (FindRightmost(extent, out result, startComparer))
				{
					RemoveAt(result);
				}
				Insert(result, extent);
				return result;
			}
			sortPending = true;
			return base.Add(value);
		}

		/// <summary>
		/// Innermost span whose half-open range [start, end) holds point, or null.
		/// </summary>
		public Extent GetSegmentAt(Point point)
		{
			return FindSegmentAt(point, rangeComparer);
		}

		/// <summary>
		/// Innermost span with start row &lt; y ≤ end row.
		/// </summary>
		public Extent GetSegmentAtYUpper(int y)
		{
			return FindSegmentAtY(y, upperYComparer);
		}

		public Extent GetSegmentAtYLower(int y)
		{
			return FindSegmentAtY(y, lowerYComparer);
		}

		/// <summary>
		/// Returns the innermost span around point only when it starts exactly there.
		/// </summary>
		public Extent GetExactSegment(Point point)
		{
			Extent extent = FindSegmentAt(point, rangeComparer);
			if (extent == null || !extent.a().Equals(point))
			{
				return null;
			}
			return extent;
		}

		public Extent GetExactSegmentAtY(int y)
		{
			Extent extent = FindSegmentAtY(y, lowerYComparer);
			if (extent == null || extent.a().Y != y)
			{
				return null;
			}
			return extent;
		}

		/// <summary>
		/// Indexes along the nesting chain rise from outer to inner, so removing from last to first
		/// keeps the pending indexes valid. Setting sortPending makes the closing EndUpdateAndSort
		/// rebuild the tree.
		/// </summary>
		public void RemoveSegmentsAt(Point point)
		{
			ArrayList indexes = new ArrayList();
			{
				SegmentNode node = this.root;
				int index;
				for (; node.ChildNodes.FindRightmost(point, out index, rangeComparer); node = (SegmentNode)node.ChildNodes[index])
				{
					if (((SegmentNode)node.ChildNodes[index]).Index >= 0)
					{
						indexes.Add(((SegmentNode)node.ChildNodes[index]).Index);
					}
				}
			}
			if (indexes.Count > 0)
			{
				BeginUpdate();
				try
				{
					for (int i = indexes.Count - 1; i >= 0; i -= 1)
					{
						RemoveAt((int)indexes[i]);
					}
				}
				finally
				{
					sortPending = true;
					EndUpdateAndSort();
				}
			}
		}

		public void RemoveSegmentsAtY(int y)
		{
			ArrayList indexes = new ArrayList();
			{
				SegmentNode node = this.root;
				int index;
				for (; node.ChildNodes.FindRightmost(y, out index, lowerYComparer); node = (SegmentNode)node.ChildNodes[index])
				{
					if (((SegmentNode)node.ChildNodes[index]).Index >= 0)
					{
						indexes.Add(((SegmentNode)node.ChildNodes[index]).Index);
					}
				}
			}
			if (indexes.Count > 0)
			{
				BeginUpdate();
				try
				{
					for (int i = indexes.Count - 1; i >= 0; i -= 1)
					{
						RemoveAt((int)indexes[i]);
					}
				}
				finally
				{
					sortPending = true;
					EndUpdateAndSort();
				}
			}
		}

		public int CopyInto(IList list)
		{
			list.Clear();
			foreach (Extent extent in this)
			{
				list.Add(extent);
			}
			return list.Count;
		}

		public IList ToList()
		{
			ArrayList arrayList = new ArrayList();
			CopyInto(arrayList);
			return arrayList;
		}

		/// <summary>
		/// Linear scan: keeps extents whose start and end both fall in [start, end). Example: for
		/// (0,0)..(10,0), a span (2,0)–(10,0) is excluded, since its end equals the range end.
		/// </summary>
		public int CollectWithin(IList list, Point start, Point end)
		{
			list.Clear();
			SegmentNode range = new SegmentNode(new Segment(start, end), 0);
			foreach (Extent extent in this)
			{
				if (rangeComparer.Compare(range, extent.a()) == 0 && rangeComparer.Compare(range, extent.b()) == 0)
				{
					list.Add(extent);
				}
			}
			return list.Count;
		}

		/// <summary>
		/// Collects the whole nesting chain around point, outermost first.
		/// </summary>
		public int CollectAt(IList list, Point point)
		{
			list.Clear();
			SegmentNode node = this.root;
			int index;
			while (node.ChildNodes.FindRightmost(point, out index, rangeComparer))
			{
				node = (SegmentNode)node.ChildNodes[index];
				if (node.Segment != null)
				{
					list.Add(node.Segment);
				}
			}
			return list.Count;
		}

		/// <summary>
		/// Chain of spans covering row y, kept only when they start on row y.
		/// </summary>
		public int CollectAtY(IList list, int y)
		{
			list.Clear();
			SegmentNode node = this.root;
			int index;
			while (node.ChildNodes.FindRightmost(y, out index, lowerYComparer))
			{
				node = (SegmentNode)node.ChildNodes[index];
				if (node.Segment != null)
				{
					if (node.Segment.a().Y == y)
					{
						list.Add(node.Segment);
					}
				}
			}
			return list.Count;
		}

		public int CollectLowerAtY(IList list, int y)
		{
			list.Clear();
			SegmentNode node = this.root;
			int index;
			while (node.ChildNodes.FindRightmost(y, out index, lowerYComparer))
			{
				node = (SegmentNode)node.ChildNodes[index];
				if (node.Segment != null)
				{
					list.Add(node.Segment);
				}
			}
			return list.Count;
		}

		public override void Insert(int index, object value)
		{
			base.Insert(index, value);
			if (updateCount == 0)
			{
				this.RebuildTree();
			}
		}

		public int BeginUpdate()
		{
			updateCount++;
			return updateCount;
		}

		/// <summary>
		/// Only the outermost call can sort; with sort false a pending sort stays flagged and the
		/// tree stale.
		/// </summary>
		public int EndUpdate(bool sort)
		{
			updateCount--;
			if (updateCount == 0)
			{
				if (sort)
				{
					SortIfPending();
				}
			}
			return updateCount;
		}

		public int EndUpdateAndSort()
		{
			return EndUpdate(true);
		}

		public virtual void SortIfPending()
		{
			if (sortPending)
			{
				Sort();
			}
		}

		/// <summary>
		/// Does nothing inside a batch.
		/// </summary>
		public override void Sort()
		{
			if (updateCount == 0)
			{
				sortPending = false;
				Sort(startComparer);
				this.RebuildTree();
			}
		}

		protected SegmentNode RootNode
		{
			get
			{
				return root;
			}
		}

		public int UpdateDepth
		{
			get
			{
				return updateCount;
			}
		}

		private class SegmentStartComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				Extent first = (Extent)x;
				Extent second = (Extent)y;
				Point point = first.a();
				int num = point.Y;
				Point point2 = second.a();
				int result = num - point2.Y;
				if (result == 0)
				{
					Point point3 = first.a();
					result = point3.X - second.a().X;
				}
				return result;
			}
		}

		private class NodeStartComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				Point point = ((SegmentNode)x).Segment.a();
				Point point2 = (Point)y;
				int num = point.Y - point2.Y;
				if (num == 0)
				{
					num = point.X - point2.X;
				}
				return num;
			}
		}

		protected class SegmentNode
		{
			private EdgeList children;

			private Extent segment;

			private int index;

			public SegmentNode(Extent segment, int index)
			{
				this.index = index;
				this.segment = segment;
				children = new EdgeList();
			}

			public void ClearChildren()
			{
				foreach (SegmentNode child in children)
				{
					child.ClearChildren();
				}
				children.Clear();
			}

			/// <summary>
			/// True when this span starts strictly before extent and ends at or after its end, so
			/// it can be extent's parent; the root encloses everything.
			/// </summary>
			public bool IsClearOf(Extent extent)
			{
				if (segment != null)
				{
					Point start = segment.a();
					Point otherStart = extent.a();
					if (start.Y > otherStart.Y || start.Y == otherStart.Y && start.X >= otherStart.X)
					{
						return false;
					}
					Point end = segment.b();
					Point otherEnd = extent.b();
					if (end.Y > otherEnd.Y)
					{
						return true;
					}
					if (end.Y == otherEnd.Y)
					{
						return end.X >= otherEnd.X;
					}
					return false;
				}
				return true;
			}

			public int AddChild(SegmentNode node)
			{
				return children.Add(node);
			}

			/// <summary>
			/// Starts at the rightmost child starting at point, or else steps back to the last
			/// child starting before it, which may still contain the point. For a same-row edit the
			/// walk stops at the first child starting on a later row.
			/// </summary>
			public virtual bool ApplyPointUpdate(int x, int y, int deltaX, int deltaY, SegmentTree owner, IComparer comparer)
			{
				bool result = false;
				Point point = new Point(x, y);
				int start;
				if (!children.FindRightmost(point, out start, comparer))
				{
					start--;
				}
				for (int i = Math.Max(start, 0); i < children.Count; i++)
				{
					SegmentNode node = (SegmentNode)children[i];
					point = node.Segment.a();
					if (deltaY == 0 && point.Y > y)
					{
						break;
					}
					if (owner.AdjustSegmentEndpoints(node.Segment, x, y, deltaX, deltaY))
					{
						result = true;
					}
					if (node.ApplyPointUpdate(x, y, deltaX, deltaY, owner, comparer))
					{
						result = true;
					}
				}
				return result;
			}

			/// <summary>
			/// Walks backward from the first child starting after rect's bottom-right corner (or
			/// the last child), stopping at one whose end row is above rect. A child whose start
			/// and last covered column (end X − 1, at least 0) lie in rect is removed; otherwise
			/// its children are searched. Going backward keeps owner removals in falling index
			/// order.
			/// </summary>
			public virtual bool RemoveSegmentsInRect(Rectangle rect, SegmentTree owner, IComparer comparer)
			{
				bool result = false;
				int start;
				if (children.FindRightmost(new Point(rect.Right, rect.Bottom), out start, comparer))
				{
					start++;
				}
				for (int i = Math.Min(start, children.Count - 1); i >= 0; i--)
				{
					SegmentNode node = (SegmentNode)children[i];
					Extent extent = node.Segment;
					Point point = extent.b();
					if (point.Y < rect.Top)
					{
						break;
					}
					if (EdgeList.ContainsPoint(extent.a(), rect))
					{
						Point point2 = extent.b();
						if (EdgeList.ContainsPoint(new Point(Math.Max(point2.X - 1, 0), extent.b().Y), rect))
						{
							if (node.Index < owner.Count)
							{
								owner.RemoveAt(node.Index);
							}
							children.RemoveAt(i);
							result = true;
							continue;
						}
					}
					if (node.RemoveSegmentsInRect(rect, owner, comparer))
					{
						result = true;
					}
				}
				return result;
			}

			public EdgeList ChildNodes
			{
				get
				{
					return children;
				}
			}

			public Extent Segment
			{
				get
				{
					return segment;
				}
			}

			public int Index
			{
				get
				{
					return index;
				}
			}
		}

		/// <summary>
		/// Zero when the point lies in [start, end), 1 when it is before the start, −1 when at or
		/// after the end.
		/// </summary>
		private class SegmentRangeComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				SegmentNode node = (SegmentNode)x;
				Point point = node.Segment.a();
				Point point2 = node.Segment.b();
				Point point3 = (Point)y;
				if (point3.Y > point.Y || point3.Y == point.Y && point3.X >= point.X)
				{
					if (point3.Y >= point2.Y && (point3.Y != point2.Y || point3.X >= point2.X))
					{
						return -1;
					}
					return 0;
				}
				return 1;
			}
		}

		/// <summary>
		/// Zero when start row &lt; y ≤ end row, 1 when y ≤ start row, −1 when y &gt; end row.
		/// </summary>
		private class UpperYComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				SegmentNode node = (SegmentNode)x;
				Point point = node.Segment.a();
				Point point2 = node.Segment.b();
				int num = (int)y;
				if (num > point.Y)
				{
					if (num > point2.Y)
					{
						return -1;
					}
					return 0;
				}
				return 1;
			}
		}

		/// <summary>
		/// Like UpperYComparer, but y equal to the start row also gives zero.
		/// </summary>
		private class LowerYComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				SegmentNode node = (SegmentNode)x;
				Point point = node.Segment.a();
				Point point2 = node.Segment.b();
				int num = (int)y;
				if (num >= point.Y)
				{
					if (num > point2.Y)
					{
						return -1;
					}
					return 0;
				}
				return 1;
			}
		}
	}
}
