/*
 * Holds in-memory nodes for completion lists. SyntaxNode stores names, texts, indexes and an
 * optional style array, and implements INode by forwarding to its public members, often under
 * other names: INode.SetDepth writes childIndex, INode.SetPosition writes depth and
 * INode.SetChildIndex writes position. SyntaxNodeList is a SerialItemList whose items are
 * SyntaxNodes parented to the list and whose columns read node texts. RootSyntaxNodeList adds the
 * IRootNodeList marker, which SyntaxParser checks to keep root lists out of its registry.
 */
using System;
using System.Collections;

namespace VelneNo.Syntax
{
	/// <summary>
	/// Marker with no members; any list implementing it counts as a root container.
	/// </summary>
	internal interface IRootNodeList : INodeList, IEnumerable, IList, ICollection
	{
	}

	internal class SyntaxNode : IComparable, INode
	{
		private String key;
		private String displayText;
		private String name;
		private String caption;
		private String description;
		private String tooltip;
		private String hint;
		private int position;
		private int childIndex;
		private int depth;
		private bool isMultiline;
		private INodeList parent;
		private ISyntaxStyle[] children;
		private object tag;

		public SyntaxNode()
		{
			key = string.Empty;
			displayText = string.Empty;
			name = string.Empty;
			caption = string.Empty;
			description = string.Empty;
			tooltip = string.Empty;
			hint = string.Empty;
			position = -1;
			childIndex = -1;
		}

		public SyntaxNode(INodeList A_0)
		{
			key = string.Empty;
			displayText = string.Empty;
			name = string.Empty;
			caption = string.Empty;
			description = string.Empty;
			tooltip = string.Empty;
			hint = string.Empty;
			position = -1;
			childIndex = -1;
			parent = A_0;
		}

		public INodeList get_Parent()
		{
			return parent;
		}

		public void SetParent(INodeList A_0)
		{
			parent = A_0;
		}

		public String GetLabel()
		{
			return name;
		}

		public void set_Name(String A_0)
		{
			name = A_0;
		}

		/// <summary>
		/// Uses caption, or the name when caption is empty. Only a node with a negative childIndex
		/// whose parent's CanEdit is true gets LexerConstants.ay before it and LexerConstants.az
		/// after it. A parent that is not a SerialItemList makes the cast throw
		/// InvalidCastException.
		/// </summary>
		public virtual String GetCaption()
		{
			String result = (caption != string.Empty) ? caption : this.GetLabel();
			if ((childIndex >= 0)
				|| (parent == null)
				|| (!((SerialItemList)parent).CanEdit()))
			{
				return result;
			}
			else
			{
				return String.Concat(LexerConstants.ay, result, LexerConstants.az);
			}
		}

		public virtual void SetCaption(String A_0)
		{
			caption = A_0;
		}

		public String get_Depth()
		{
			return tooltip;
		}

		public void SetTooltip(String A_0)
		{
			tooltip = A_0;
		}

		/// <summary>
		/// Tries the style at childIndex first, when the index is within children and its String()
		/// is not empty; childIndex 1 with three styles uses children[1]. Failing that, a multiline
		/// node gives its signature, then LexerConstants.a0 if the parent is sorted or CRLF if not,
		/// then the description, trimmed, or the signature alone when the description is empty. A
		/// node that is not multiline gives the plain description.
		/// </summary>
		public virtual String GetFullDescription()
		{
			if ((children != null)
				&& (childIndex >= 0)
				&& (childIndex < children.Length))
			{
				String result = children[childIndex].String();
				if (result != string.Empty)
				{
					return result;
				}
			}
			if (isMultiline)
			{
				if ((description != null) && (description != string.Empty))
				{
					return String.Concat(((INode)this).GetFullSignature(), ((parent != null)
						&& ((ISyntaxCollection)parent).IsSorted()) ? LexerConstants.a0 : "\r\n", description).Trim();
				}
				else
				{
					return ((INode)this).GetFullSignature();
				}
			}
			else
			{
				return description;
			}
		}

		public virtual void SetDescription(String A_0)
		{
			description = A_0;
		}

		public int GetPosition()
		{
			return position;
		}

		public void SetPosition(int A_0)
		{
			position = A_0;
		}

		public String get_Children()
		{
			return key;
		}

		public void SetKey(String A_0)
		{
			key = A_0;
		}

		public object GetTag()
		{
			return tag;
		}

		public void SetTag(object A_0)
		{
			tag = A_0;
		}

		/// <summary>
		/// GetDisplayText ignores its flag, so this is always displayText.
		/// </summary>
		public virtual String GetText()
		{
			return this.GetDisplayText(true);
		}

		public virtual void SetDisplayText(String A_0)
		{
			displayText = A_0;
		}

		public virtual ISyntaxStyle[] GetChildren()
		{
			return children;
		}

		public virtual void SetChildren(ISyntaxStyle[] A_0)
		{
			children = A_0;
		}

		/// <summary>
		/// Returns a new array, so changes to it leave the node alone; copying throws if an element
		/// is not a TypeDeclaration. Returns null when no children are set.
		/// </summary>
		public TypeDeclaration[] GetChildArray()
		{
			if (children != null)
			{
				TypeDeclaration[] result = new TypeDeclaration[children.Length];
				children.CopyTo(result, 0);
				return result;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Stores the caller's array itself, so later changes to it show through GetChildren.
		/// </summary>
		public void SetChildArray(TypeDeclaration[] A_0)
		{
			children = A_0;
		}

		public int GetDepth()
		{
			return depth;
		}

		public void SetDepth(int A_0)
		{
			depth = A_0;
		}

		public bool GetIsMultiline()
		{
			return isMultiline;
		}

		public void SetIsMultiline(bool A_0)
		{
			isMultiline = A_0;
		}

		public String GetHint()
		{
			return hint;
		}

		public void SetHint(String A_0)
		{
			hint = A_0;
		}

		public int GetChildIndex()
		{
			return childIndex;
		}

		public void SetChildIndex(int A_0)
		{
			childIndex = A_0;
		}

		public virtual String GetDisplayText(bool A_0)
		{
			return displayText;
		}

		/// <summary>
		/// Each explicit INode member below forwards to a public member with a different name;
		/// INode.GetTag returns childIndex, INode.GetFullDescription returns tag and INode.GetLabel
		/// returns the full description.
		/// </summary>
		int INode.GetChildArray()
		{
			return this.GetPosition();
		}

		void INode.SetChildIndex(int A_0)
		{
			this.SetPosition(A_0);
		}

		String INode.GetCaption()
		{
			return this.get_Children();
		}

		void INode.SetValue(object A_0)
		{
			this.SetTag(A_0);
		}

		String INode.GetPosition()
		{
			return this.GetText();
		}

		ISyntaxStyle[] INode.get_Children()
		{
			return this.GetChildren();
		}

		int INode.get_Depth()
		{
			return this.GetDepth();
		}

		void INode.SetPosition(int A_0)
		{
			this.SetDepth(A_0);
		}

		bool INode.GetText()
		{
			return this.GetIsMultiline();
		}

		void INode.GetDisplayText(bool A_0)
		{
			this.SetIsMultiline(A_0);
		}

		String INode.GetChildren()
		{
			return this.GetHint();
		}

		int INode.GetTag()
		{
			return this.GetChildIndex();
		}

		void INode.SetDepth(int A_0)
		{
			this.SetChildIndex(A_0);
		}

		object INode.GetFullDescription()
		{
			return this.GetTag();
		}

		String INode.GetTooltip()
		{
			return this.get_Depth();
		}

		public virtual String GetFullSignature()
		{
			return this.GetCaption();
		}

		String INode.GetLabel()
		{
			return this.GetFullDescription();
		}

		/// <summary>
		/// Reset is a no-op on a plain node; nodes with parameters rebuild their display texts.
		/// </summary>
		public virtual void Reset()
		{
		}

		String INode.get_Name()
		{
			return this.GetLabel();
		}

		String INode.GetTextWithOptions(bool A_0)
		{
			return this.GetDisplayText(A_0);
		}

		public virtual String GetText2()
		{
			return hint;
		}

		/// <summary>
		/// Compares names ignoring case; anything that is not an INode, null included, throws
		/// ArgumentException.
		/// </summary>
		public virtual int CompareTo(Object A_0)
		{
			if (A_0 is INode)
			{
				return String.Compare(name, ((INode)A_0).get_Name(), true);
			}
			else
			{
				throw new ArgumentException();
			}
		}
	}

	/// <summary>
	/// IsColumnVisible reads readOnly for column 0, showHeader for 1 and allowEdit for 3, and
	/// column 2 always shows; canInsert decides whether GetNameAt returns labels.
	/// </summary>
	internal class SyntaxNodeList : SerialItemList, INodeList, ISyntaxCollection, IList, ICollection, IEnumerable
	{
		private bool canInsert;
		private bool readOnly;
		private bool showHeader;
		private bool allowEdit;

		public SyntaxNodeList()
		{
			canInsert = true;
			readOnly = true;
			showHeader = true;
			base.AllowEdit(true);
		}

		protected override Type ItemType()
		{
			return typeof(ListMemberOptions);
		}

		public override String GetKeyAt(int A_0)
		{
			return this.GetNodeAt(A_0).get_Name();
		}

		public override String GetValueAt(int A_0)
		{
			return this.GetNodeAt(A_0).get_Name();
		}

		public override int GetLevelAt(int A_0)
		{
			return this.GetNodeAt(A_0).GetChildArray();
		}

		public override String GetNameAt(int A_0)
		{
			if (canInsert)
			{
				return this.GetNodeAt(A_0).GetLabel();
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Throws InvalidCastException if the item at the index is not an INode.
		/// </summary>
		public INode GetNodeAt(int A_0)
		{
			return (INode)(((IList)this)[A_0]);
		}

		INode INodeList.ItemType()
		{
			return new SyntaxNode((INodeList)this);
		}

		/// <summary>
		/// Creates a SyntaxNode whose parent is this list and appends it; SyntaxParser.CreateNode
		/// reaches this through INodeList.CanEdit.
		/// </summary>
		public INode AddNode()
		{
			INode result = ((INodeList)this).ItemType();
			((IList)this).Add(result);
			return result;
		}

		INode INodeList.CanEdit()
		{
			return this.AddNode();
		}

		public virtual INode InsertNode(int A_0)
		{
			INode result = ((INodeList)this).ItemType();
			((IList)this).Insert(A_0, result);
			return result;
		}

		INode INodeList.GetAt(int A_0)
		{
			return this.InsertNode(A_0);
		}

		public override object CreateData()
		{
			return new ListMemberOptions(this);
		}

		public override void LoadData(Object A_0)
		{
			((ListMemberOptions)A_0).SetList(this);
		}

		/// <summary>
		/// Column 0 is the caption, 1 the tooltip and 2 the full signature; 3 uses
		/// INode.GetPosition, which is the display text on SyntaxNode, and 4 uses INode.GetLabel,
		/// which is the full description; other columns are empty.
		/// </summary>
		public override String SubstringAt(int A_0, int A_1)
		{
			switch (A_1)
			{
				case 0:
					return this.GetNodeAt(A_0).GetCaption();
				case 1:
					return this.GetNodeAt(A_0).GetTooltip();
				case 2:
					return this.GetNodeAt(A_0).GetFullSignature();
				case 3:
					return this.GetNodeAt(A_0).GetPosition();
				case 4:
					return this.GetNodeAt(A_0).GetLabel();
				default:
					return string.Empty;
			}
		}

		public override bool IsColumnVisible(int A_0)
		{
			switch (A_0)
			{
				case 0:
					return readOnly;
				case 1:
					return showHeader;
				case 2:
					return true;
				case 3:
					return allowEdit;
				default:
					return false;
			}
		}

		public virtual void GetValues()
		{
			this.SetCanInsert(true);
		}

		public virtual void GetLevels()
		{
			this.AllowEdit(false);
		}

		/// <summary>
		/// Leaves the items in place and only sets readOnly to true.
		/// </summary>
		public virtual void Clear()
		{
			this.IsReadOnly(true);
		}

		public virtual void GetNames()
		{
			this.ShowHeader(true);
		}

		public override int ColumnCount()
		{
			return 4;
		}

		public bool GetReadOnly()
		{
			return readOnly;
		}

		public void IsReadOnly(bool A_0)
		{
			readOnly = A_0;
		}

		public bool SelectedIndex()
		{
			return showHeader;
		}

		public void ShowHeader(bool A_0)
		{
			showHeader = A_0;
		}

		public bool GetCanMove()
		{
			return allowEdit;
		}

		public void AllowEdit(bool A_0)
		{
			allowEdit = A_0;
		}

		public bool GetCanInsert()
		{
			return canInsert;
		}

		public void SetCanInsert(bool A_0)
		{
			canInsert = A_0;
		}

		public INode GetNodeByIndex(int A_0)
		{
			return this.GetNodeAt(A_0);
		}

		/// <summary>
		/// INodeList.SetCanInsert sets readOnly, and IsSorted2 sets canInsert.
		/// </summary>
		void INodeList.SetCanInsert(bool A_0)
		{
			this.IsReadOnly(A_0);
		}

		void INodeList.IsSorted2(bool A_0)
		{
			this.SetCanInsert(A_0);
		}

		INode INodeList.GetLevelAt(int A_0)
		{
			return this.GetNodeByIndex(A_0);
		}
	}

	/// <summary>
	/// The IRootNodeList marker keeps SyntaxParser from registering this list's nodes or passing
	/// them a true flag through GetDisplayText. CanEdit follows IsSorted, which decides whether
	/// SyntaxNode.GetCaption wraps the captions of this list's nodes.
	/// </summary>
	internal class RootSyntaxNodeList : SyntaxNodeList, IRootNodeList, INodeList, ISyntaxCollection, IList, ICollection, IEnumerable
	{
		protected internal override bool CanEdit()
		{
			return ((ISyntaxCollection)this).IsSorted();
		}

		public RootSyntaxNodeList()
		{
		}
	}
}
