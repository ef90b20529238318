/*
 * A tree node for parsed text that holds its own text, an Extent for its bounds, a depth and
 * ModifierFlags. Each node lazily owns three lists: child nodes, tokens and blocks. Each list
 * stays null until the first add, and the Set*Array methods or get_Start set it back to null.
 * Callers keep children sorted with one IComparer. FindChildIndex, FindChild and InsertChild all
 * use that comparer, and RemoveIntersecting and MoveWithin use FindChildIndex to choose where to
 * start walking the tree. Some ISyntaxToken members are implemented explicitly and forward to
 * differently named public methods.
 */
using System;
using System.Collections;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	internal class TextNode : ISyntaxToken
	{
		private ISyntaxToken parent;

		/// <summary>
		/// Starts as a Segment built from four zeros and is replaced only through SetBounds.
		/// </summary>
		private Extent bounds = new Segment(0, 0, 0, 0);

		private string text = string.Empty;

		private int depth = 0;

		/// <summary>
		/// Stays null until the first child is added. HasChildren and ChildCount treat null and
		/// empty alike, but GetChildList returns the null as it is.
		/// </summary>
		private ISyntaxItemList2 children = null;

		private ISyntaxTokenList tokens = null;

		private ISyntaxSpanList blocks = null;

		private ModifierFlags options;

		public TextNode()
		{
		}

		public TextNode(Point location, string text)
		{
			// The location goes to bounds.a(), and b() gets the same row shifted right by the text
			// length.
			bounds.a(location);
			bounds.b(new Point(location.X + text.Length, location.Y));
			this.text = text;
		}

		~TextNode()
		{
			// The finalizer clears and drops the three lists by calling get_Start.
			get_Start();
		}

		public TextNode(Point location, string text, int depth)
			: this(location, text)
		{
			this.depth = depth;
		}

		public TextNode(Point location, string text, int depth, ModifierFlags options)
			: this(location, text, depth)
		{
			this.options = options;
		}

		public override string ToString()
		{
			// An empty text falls back to object.ToString, which gives the type name.
			if (!(text != string.Empty))
			{
				return base.ToString();
			}
			return text;
		}

		/// <summary>
		/// A binary search over the children, ordered by comparer, that compares each child against
		/// value. When it finds a match, it keeps searching to the right, so the last of several
		/// equal children is returned. When nothing matches, index is the insertion point. With
		/// children comparing as 1,3,3,5, the value 3 gives index 2 and true, and the value 4 gives
		/// index 3 and false. The method reads children.Count directly, so the callers here check
		/// HasChildren first.
		/// </summary>
		public bool FindChildIndex(object value, out int index, IComparer comparer)
		{
			int low = 0;
			int high = children.Count - 1;
			int middle = low;
			int foundIndex = 0;
			bool found = false;
			while (low <= high)
			{
				// Addition binds tighter than the shift, so this is (low + high) / 2.
				middle = low + high >> 1;
				int compare = comparer.Compare(children.GetItem(middle), value);
				if (compare > 0)
				{
					high = middle - 1;
					continue;
				}
				low = middle + 1;
				if (compare == 0)
				{
					foundIndex = middle;
					found = true;
				}
			}
			index = (found ? foundIndex : low);
			return found;
		}

		/// <summary>
		/// Removes every token whose Location, and every block or child whose whole extent, falls
		/// inside rect. It recurses into children that only partly overlap. Returns true if this
		/// node itself lost anything.
		/// </summary>
		protected internal bool RemoveIntersecting(Rectangle rect, IComparer comparer)
		{
			bool result = false;
			if (HasTokens())
			{
				// Walks backward so that RemoveAt does not shift items that have not been checked
				// yet.
				for (int i = tokens.Count - 1; i >= 0; i--)
				{
					if (EdgeList.ContainsPoint(tokens.GetItem(i).Location, rect))
					{
						tokens.RemoveAt(i);
						result = true;
					}
				}
			}
			if (HasBlocks())
			{
				for (int i = blocks.Count - 1; i >= 0; i--)
				{
					Extent extent = blocks.GetItem(i).Bounds;
					if (EdgeList.ContainsPoint(extent.a(), rect))
					{
						Point end = extent.b();
						// The end is tested one column left, clamped at 0, so an item ending
						// exactly at the rect's edge still counts as inside.
						if (EdgeList.ContainsPoint(new Point(Math.Max(end.X - 1, 0), extent.b().Y), rect))
						{
							blocks.RemoveAt(i);
							result = true;
						}
					}
				}
			}
			if (HasChildren())
			{
				int index = 0;
				// The search point is the rect's bottom-right corner. A match steps one past it,
				// and the loop below clamps the start to the last child.
				if (FindChildIndex(new Point(rect.Right, rect.Bottom), out index, comparer))
				{
					index++;
				}
				for (int i = Math.Min(index, children.Count - 1); i >= 0; i--)
				{
					ISyntaxToken child = children.GetItem(i);
					Extent extent = child.GetBounds();
					Point end = extent.b();
					// Walking backward, the scan stops at the first child whose b().Y is above
					// rect.Top, and earlier children are not visited.
					if (end.Y < rect.Top)
					{
						break;
					}
					if (EdgeList.ContainsPoint(extent.a(), rect))
					{
						Point childEnd = extent.b();
						if (EdgeList.ContainsPoint(new Point(Math.Max(childEnd.X - 1, 0), extent.b().Y), rect))
						{
							children.RemoveAt(i);
							result = true;
							continue;
						}
					}
					((TextNode)child).RemoveIntersecting(rect, comparer);
				}
			}
			return result;
		}

		/// <summary>
		/// Moves positions around (x, y) by (deltaX, deltaY) through EdgeList.ClipPoint for tokens,
		/// for block and child extents, and recursively inside children. Returns true if any point
		/// changed.
		/// </summary>
		protected internal bool MoveWithin(int x, int y, int deltaX, int deltaY, IComparer comparer)
		{
			bool result = false;
			Point point;
			if (HasTokens())
			{
				foreach (ISyntaxPair item in tokens)
				{
					point = item.Location;
					// When deltaY is 0, tokens after the edited row are skipped by stopping at the
					// first one below it.
					if (deltaY == 0 && point.Y > y)
					{
						break;
					}
					// The last argument is true only for tokens whose key is LexerConstants.x.
					if (EdgeList.ClipPoint(x, y, deltaX, deltaY, ref point, item.Key == LexerConstants.x))
					{
						item.Location = point;
						result = true;
					}
				}
			}
			if (HasBlocks())
			{
				foreach (ISyntaxRange block in blocks)
				{
					Extent extent = block.Bounds;
					point = extent.a();
					if (deltaY == 0 && point.Y > y)
					{
						break;
					}
					// Block starts are clipped with false and block ends with true, and children
					// below are treated the same way.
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
				}
			}
			if (HasChildren())
			{
				point = new Point(x, y);
				int index = default(int);
				if (!FindChildIndex(point, out index, comparer))
				{
					// With no exact match, the scan starts one child earlier, at 0 or above, so a
					// child that starts before the point is also adjusted.
					index--;
				}
				for (int i = Math.Max(index, 0); i < children.Count; i++)
				{
					TextNode child = (TextNode)children.GetItem(i);
					Extent extent = child.GetBounds();
					point = extent.a();
					if (deltaY == 0 && point.Y > y)
					{
						break;
					}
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
					// The recursion also moves the child's own tokens, blocks and children.
					if (child.MoveWithin(x, y, deltaX, deltaY, comparer))
					{
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Clears all three lists and sets them to null. ISyntaxToken.Clear and the finalizer both
		/// use it.
		/// </summary>
		public virtual void get_Start()
		{
			if (children != null)
			{
				children.Clear();
			}
			children = null;
			if (tokens != null)
			{
				tokens.Clear();
			}
			tokens = null;
			if (blocks != null)
			{
				blocks.Clear();
			}
			blocks = null;
		}

		void ISyntaxToken.Clear()
		{
			get_Start();
		}

		public virtual int AddChild(ISyntaxToken child)
		{
			if (children == null)
			{
				children = new NodeCollection();
			}
			// The child's parent is set to this node before it is appended.
			child.SetParent(this);
			return children.Add(child);
		}

		public virtual int InsertChild(ISyntaxToken child, IComparer comparer)
		{
			if (!HasChildren())
			{
				// With no children yet, the child is just appended and its index returned.
				return AddChild(child);
			}
			int index;
			((EdgeList)children).FindRightmost(child, out index, comparer);
			children.Insert(index, child);
			child.SetParent(this);
			return index;
		}

		/// <summary>
		/// Appends a new empty TextNode as a child and returns it. ISyntaxToken.ToString maps to
		/// this method.
		/// </summary>
		public virtual ISyntaxToken get_End()
		{
			if (children == null)
			{
				children = new NodeCollection();
			}
			ISyntaxToken child = new TextNode();
			child.SetParent(this);
			children.Add(child);
			return child;
		}

		ISyntaxToken ISyntaxToken.ToString()
		{
			return get_End();
		}

		/// <summary>
		/// Every item is re-parented to this node, but the list is not re-sorted.
		/// </summary>
		public virtual void AddChildren(ISyntaxItemList2 items)
		{
			if (children == null)
			{
				children = new NodeCollection();
			}
			foreach (ISyntaxToken item in items)
			{
				item.SetParent(this);
				children.Add(item);
			}
		}

		/// <summary>
		/// Tokens and blocks get no parent link, unlike children.
		/// </summary>
		public virtual int AddToken(ISyntaxPair token)
		{
			if (tokens == null)
			{
				tokens = new TokenCollection();
			}
			return tokens.Add(token);
		}

		public virtual ISyntaxPair AddNewToken()
		{
			if (tokens == null)
			{
				tokens = new TokenCollection();
			}
			ISyntaxPair token = new DefaultToken();
			tokens.Add(token);
			return token;
		}

		/// <summary>
		/// The interface's get_Start adds and returns a new DefaultToken instead of clearing the
		/// lists.
		/// </summary>
		ISyntaxPair ISyntaxToken.get_Start()
		{
			return AddNewToken();
		}

		public virtual void AddTokens(ISyntaxTokenList items)
		{
			if (tokens == null)
			{
				tokens = new TokenCollection();
			}
			foreach (ISyntaxPair item in items)
			{
				tokens.Add(item);
			}
		}

		public virtual int AddBlock(ISyntaxRange block)
		{
			if (blocks == null)
			{
				blocks = new BlockCollection();
			}
			return blocks.Add(block);
		}

		public virtual ISyntaxRange AddNewBlock()
		{
			if (blocks == null)
			{
				blocks = new BlockCollection();
			}
			ISyntaxRange block = new TextToken();
			blocks.Add(block);
			return block;
		}

		/// <summary>
		/// The interface's get_End adds and returns a new TextToken block.
		/// </summary>
		ISyntaxRange ISyntaxToken.get_End()
		{
			return AddNewBlock();
		}

		public virtual void AddBlocks(ISyntaxSpanList items)
		{
			if (blocks == null)
			{
				blocks = new BlockCollection();
			}
			foreach (ISyntaxRange item in items)
			{
				blocks.Add(item);
			}
		}

		/// <summary>
		/// Sorts each level of the subtree, which FindChild's binary search and FindChildIndex
		/// need.
		/// </summary>
		public virtual void SortChildren(IComparer comparer)
		{
			if (children != null)
			{
				((NodeCollection)children).Sort(comparer);
				foreach (ISyntaxToken item in children)
				{
					item.SortChildren(comparer);
				}
			}
		}

		public virtual ISyntaxToken FindChildByText(string value)
		{
			if (children != null)
			{
				foreach (ISyntaxToken item in children)
				{
					// A linear scan that returns the first child with exactly this text, or null.
					if (item.GetText() == value)
					{
						return item;
					}
				}
			}
			return null;
		}

		public virtual ISyntaxToken FindChildByDepth(int value)
		{
			if (children != null)
			{
				foreach (ISyntaxToken item in children)
				{
					if (item.GetDepth() == value)
					{
						return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Uses a binary search, so the result is correct only when children are sorted by the same
		/// comparer. A miss gives null.
		/// </summary>
		public virtual ISyntaxToken FindChild(object value, IComparer comparer)
		{
			if (children != null)
			{
				int index = ((NodeCollection)children).BinarySearch(value, comparer);
				if (index < 0)
				{
					return null;
				}
				return children.GetItem(index);
			}
			return null;
		}

		public virtual ISyntaxPair FindToken(string key)
		{
			if (tokens != null)
			{
				foreach (ISyntaxPair item in tokens)
				{
					if (item.Key == key)
					{
						return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Adjusts a character count for the given line: -1 when flag Active is set, otherwise one less
		/// on the first line unless both Hint and Token are set, or on a line holding a v or x token.
		/// </summary>
		public virtual int AdjustLength(int line, int count)
		{
			// Active is read through the virtual GetOptions, while the Hint and Token checks below
			// read the field directly.
			if ((GetOptions() & ModifierFlags.Active) != 0)
			{
				count = -1;
			}
			else if (count > 0)
			{
				if (line == bounds.a().Y)
				{
					if ((options & ModifierFlags.Hint) == 0 || (options & ModifierFlags.Token) == 0)
					{
						count--;
					}
				}
				else if (HasTokens())
				{
					// At most one is subtracted, however many matching tokens sit on the line. For
					// example, 5 becomes 4.
					foreach (ISyntaxPair item in tokens)
					{
						if (item.Key != LexerConstants.v && item.Key != LexerConstants.x)
						{
							continue;
						}
						if (item.Location.Y == line)
						{
							count--;
							break;
						}
					}
				}
			}
			return count;
		}

		public ISyntaxToken GetParent()
		{
			return parent;
		}

		public void SetParent(ISyntaxToken value)
		{
			parent = value;
		}

		/// <summary>
		/// Returns the topmost ancestor, or null when this node has no parent; it never returns
		/// this node itself.
		/// </summary>
		public ISyntaxToken GetRoot()
		{
			ISyntaxToken node = parent;
			while (node != null && node.GetParent() != null)
			{
				node = node.GetParent();
			}
			return node;
		}

		public Extent GetBounds()
		{
			return bounds;
		}

		Extent ISyntaxToken.GetBounds()
		{
			return GetBounds();
		}

		public void SetBounds(Extent value)
		{
			bounds = value;
		}

		public Point GetLocation()
		{
			return bounds.a();
		}

		Point ISyntaxToken.GetLocation()
		{
			return GetLocation();
		}

		/// <summary>
		/// Recomputes b() from the current text length, so call it after SetText to keep the width
		/// in step.
		/// </summary>
		public void SetLocation(Point value)
		{
			bounds.a(value);
			bounds.b(new Point(value.X + text.Length, value.Y));
		}

		public Size GetSize()
		{
			Point end = bounds.b();
			// If a() is (4,2) and b() is (7,2), the size is 3 wide and 0 high.
			return new Size(end.X - bounds.a().X, bounds.b().Y - bounds.a().Y);
		}

		Size ISyntaxToken.GetSize()
		{
			return GetSize();
		}

		public void SetSize(Size value)
		{
			// Sets b() relative to a(); a() does not move.
			bounds.b(new Point(bounds.a().X + value.Width, bounds.a().Y + value.Height));
		}

		public string GetText()
		{
			return text;
		}

		string ISyntaxToken.GetText()
		{
			return GetText();
		}

		public void SetText(string value)
		{
			// Bounds are not updated here.
			text = value;
		}

		public int GetDepth()
		{
			return depth;
		}

		public void SetDepth(int value)
		{
			depth = value;
		}

		/// <summary>
		/// Returns a new array, so editing it does not change the child list; with no list it
		/// returns an empty array.
		/// </summary>
		public ISyntaxToken[] GetChildArray()
		{
			if (children == null)
			{
				return new ISyntaxToken[0];
			}
			ISyntaxToken[] array = new ISyntaxToken[children.Count];
			((NodeCollection)children).CopyTo(array);
			return array;
		}

		public void SetChildArray(ISyntaxToken[] value)
		{
			// A null or empty array drops the list back to null, so HasChildren returns false.
			if (value == null || value.Length == 0)
			{
				if (children != null)
				{
					children.Clear();
				}
				children = null;
				return;
			}
			if (children == null)
			{
				children = new NodeCollection();
			}
			children.Clear();
			// Items are added as given; SetParent is not called here.
			foreach (ISyntaxToken item in value)
			{
				children.Add(item);
			}
		}

		public ISyntaxPair[] GetTokenArray()
		{
			if (tokens == null)
			{
				return new ISyntaxPair[0];
			}
			ISyntaxPair[] array = new ISyntaxPair[tokens.Count];
			((TokenCollection)tokens).CopyTo(array);
			return array;
		}

		public void SetTokenArray(ISyntaxPair[] value)
		{
			if (value == null || value.Length == 0)
			{
				if (tokens != null)
				{
					tokens.Clear();
				}
				tokens = null;
				return;
			}
			if (tokens == null)
			{
				tokens = new TokenCollection();
			}
			tokens.Clear();
			foreach (ISyntaxPair item in value)
			{
				tokens.Add(item);
			}
		}

		public ISyntaxRange[] GetBlockArray()
		{
			if (blocks == null)
			{
				return new ISyntaxRange[0];
			}
			ISyntaxRange[] array = new ISyntaxRange[blocks.Count];
			((BlockCollection)blocks).CopyTo(array);
			return array;
		}

		public void SetBlockArray(ISyntaxRange[] value)
		{
			if (value == null || value.Length == 0)
			{
				if (blocks != null)
				{
					blocks.Clear();
				}
				blocks = null;
				return;
			}
			if (blocks == null)
			{
				blocks = new BlockCollection();
			}
			blocks.Clear();
			foreach (ISyntaxRange item in value)
			{
				blocks.Add(item);
			}
		}

		public ISyntaxItemList2 GetChildList()
		{
			return children;
		}

		public ISyntaxTokenList GetTokenList()
		{
			return tokens;
		}

		public ISyntaxSpanList GetBlockList()
		{
			return blocks;
		}

		public bool HasChildren()
		{
			if (children != null)
			{
				return children.Count > 0;
			}
			return false;
		}

		public bool HasTokens()
		{
			if (tokens != null)
			{
				return tokens.Count > 0;
			}
			return false;
		}

		public bool HasBlocks()
		{
			if (blocks != null)
			{
				return blocks.Count > 0;
			}
			return false;
		}

		public virtual ModifierFlags GetOptions()
		{
			return options;
		}

		public virtual void SetOptions(ModifierFlags value)
		{
			options = value;
		}

		public int ChildCount()
		{
			if (children == null)
			{
				return 0;
			}
			return children.Count;
		}

		public int TokenCount()
		{
			if (tokens == null)
			{
				return 0;
			}
			return tokens.Count;
		}

		public int BlockCount()
		{
			if (blocks == null)
			{
				return 0;
			}
			return blocks.Count;
		}

		/// <summary>
		/// Counts the links up to the root, so a direct child of the root gives 1 and the root
		/// gives 0.
		/// </summary>
		public int CountAncestors()
		{
			int count = 0;
			ISyntaxToken node = parent;
			while (node != null)
			{
				node = node.GetParent();
				count++;
			}
			return count;
		}

		public int IndexInParent()
		{
			// Returns -1 when there is no parent or the parent has no child list.
			if (parent == null || parent.GetChildList() == null)
			{
				return -1;
			}
			return parent.GetChildList().IndexOf(this);
		}
	}
}
