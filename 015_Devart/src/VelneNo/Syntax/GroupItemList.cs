/*
 * Holds NamespaceNode groups (ISyntaxBlock) as a one-column list without a header. Expanding the
 * selected group supplies that block's Next() list as children. IndexOfLabel searches each block's
 * Finish() list and then its Start() list. Saving and loading go through NamespaceCollection via
 * CreateData and LoadData. SetGroups refills the list and then lets each block take this list
 * through Clone. The owner block supplies Key, GetChildList and fallback images.
 */
using System;
using System.Collections;
using VelneNo.Common;

namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMember("Item")]
    internal class GroupItemList : SerialItemList, ISyntaxBlockList, IStreamableList, ISyntaxCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
        /// <summary>
        /// Parent block; while null, Key is empty and GetChildList is null.
        /// </summary>
        private ISyntaxBlock owner;

        public GroupItemList():base()
        {
            ShowHeader(false);
			Caption(LocalizedStrings.InsertSnippetPrefix);
        }

        public GroupItemList(ISyntaxBlock as0):this()
        {
            owner=as0;
        }
        
        /// <summary>
        /// Passes this list to each block's Next(this).
        /// </summary>
        protected void Clone()
        {
            foreach (ISyntaxBlock interface0 in this)
            {
                interface0.Next(this);
            }
        }

        protected override Type ItemType()
        {
            return typeof(NamespaceCollection);
        }

        public override void OnNodeExpanding(object object0, NodeExpandingEventArgs rectangle1)
        {
            if (rectangle1.Expanding && SelectedIndex() >= 0 && SelectedIndex() < Count)
            {
                // Children come from the selected block; CanExpand is set only when there is at
                // least one child.
                rectangle1.Children=Indexer(SelectedIndex()).Next();
                rectangle1.CanExpand=rectangle1.Children.Count > 0;
            }
            base.OnNodeExpanding(object0, rectangle1);
        }
        
        public ISyntaxBlock Blocks()
        {
            // Blocks() appends a node created with this list; BlockAt inserts a node created
            // without it at position int0.
            ISyntaxBlock interface0=new NamespaceNode(this);
            Add(interface0);
            return interface0;
        }

        public ISyntaxBlock BlockAt(int int0)
        {
            ISyntaxBlock interface0=new NamespaceNode();
            Insert(int0, interface0);
            return interface0;
        }

        public override string GetLabel(int number0)
        {
            return Indexer(number0).Name();
        }

        public override string GetName(int number0)
        {
            return string.Empty;
        }

        public override int GetLevelAt(int number0)
        {
            return Indexer(number0).d();
        }

        public override string SubstringAt(int number0, int number1)
        {
            // Only column 0 has text, the entry key; every other column is empty.
            if (number1!=0)
            {
                return string.Empty;
            }
            return GetKeyAt(number0);
        }

        public override bool IsColumnVisible(int number0)
        {
            return true;
        }
        
        public override ISyntaxCollection GetChildList()
        {
			if (owner==null)
			{
				return null;
			}
			return owner.Next();
        }

        public ISyntaxItem IndexOfLabel(string string0, bool boolean1)
        {
            foreach (ISyntaxBlock interface0 in this)
			{
                // A block's Finish list is searched before its Start list, and the first match in
                // list order wins.
                ISyntaxItem interface1=
                    ((IStreamableList)interface0.Finish()).FindIndex(string0, boolean1);
                if (interface1!=null)
                {
                    return interface1;
                }
                interface1=
                    ((IStreamableList)interface0.Start()).FindIndex(string0, boolean1);
                if (interface1!=null)
                {
                    return interface1;
                }
            }
            return null;
        }
        
        ISyntaxItem IStreamableList.FindIndex(string string0, bool boolean1)
        {
            return IndexOfLabel(string0, boolean1);
        }

        public override int ColumnCount()
        {
            return 1;
        }
		
		public override string Key()
		{
			if (owner==null)
			{
				return string.Empty;
			}
			return owner.Value();
		}

		public ISyntaxBlock Last()
        {
			return owner;
        }
        
        public void Add3(ISyntaxBlock as0)         
        { 
			owner=as0;
        }

		public ISyntaxBlock Indexer(int int0)
        { 
			return this[int0] as ISyntaxBlock;
        }

        public NamespaceNode[] Images()
        {
            NamespaceNode[] arr0=new NamespaceNode[Count];
            // ArrayList.CopyTo into a typed array throws InvalidCastException if any element is
            // not a NamespaceNode.
            CopyTo(arr0);
            return arr0;
        }

        public void SetGroups(NamespaceNode[] arr0)
        {
            // Replaces the whole contents, then runs Clone so the new blocks take this list.
            Clear();
            foreach (NamespaceNode interface0 in arr0)
            {
                Add(interface0);
            }
            Clone();
        }
		
		public override System.Windows.Forms.ImageList GetImages()
		{
			// The list's own images are used first, then the parent list's; with neither, the
			// result is null.
			if (base.GetImages()==null)
			{
				if (GetChildList()==null)
				{
					return null;
				}
				return GetChildList().Images();
			}
			return base.GetImages();
		}
		
		public override void SetImages(System.Windows.Forms.ImageList list0)
		{
			base.SetImages(list0);
		}
		
		public override object CreateData()
		{
			// The serializable wrapper for this list; LoadData expects the same type back and a
			// cast failure throws.
			return new NamespaceCollection(this);
		}
		
		public override void LoadData(object object0)
		{
			((NamespaceCollection)object0).SetList(this);
		}
    }
}
