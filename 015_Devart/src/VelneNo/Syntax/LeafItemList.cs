/*
 * Holds Snippet entries (ISyntaxItem) as a sorted one-column list without a header. For each
 * entry, the key is Parent().Id(), the name is Text(), the value is Rule().Separator() and the
 * level is Depth(). IndexOfLabel instead matches Parent().Body(). Saving and loading go through
 * SnippetCollection, and the parent block supplies Key, GetChildList and fallback images.
 */
using System;
using VelneNo.Common;

namespace VelneNo.Syntax
{
    [System.Reflection.DefaultMember("Item")]
	internal class LeafItemList : SerialItemList, ISyntaxItemList, IStreamableList, ISyntaxCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
        /// <summary>
        /// Parent block; while null, Key is empty and GetChildList is null.
        /// </summary>
        private ISyntaxBlock parentList;

        public LeafItemList():base()
        {
			// Sets the flag that ISyntaxCollection.IsReadOnly reports through IsSorted3.
			IsSorted2(true);
			ShowHeader(false);
			Caption(LocalizedStrings.InsertSnippetPrefix);
		}

        public LeafItemList(ISyntaxBlock as0):this()
        {
            parentList = as0;
        }

        protected override Type ItemType()
        {
            return typeof(SnippetCollection);
        }
		
		public ISyntaxItem Root()
		{
			ISyntaxItem interface0=new Snippet(this);
            Add(interface0);
			return interface0;
		}

		public ISyntaxItem NodeAt(int int0)
		{
			// Inserts at position int0 a new snippet that belongs to this list.
			ISyntaxItem interface0=new Snippet(this);
            Insert(int0, interface0);
			return interface0;
		}

        public override ISyntaxCollection GetChildList()
        {
			if (parentList==null)
			{
				return null;
			}
			return parentList.Next();
        }

        public override string GetNameAt(int number0)
        {
            return GetItemAt(number0).Text();
        }
		
        public override string GetKeyAt(int number0)
        {
            return GetItemAt(number0).Parent().Id();
        }

        public override string GetValueAt(int number0)
        {
            return GetItemAt(number0).Rule().Separator();
        }

        public override int GetLevelAt(int number0)
        {
            return GetItemAt(number0).Depth();
        }

        public override string SubstringAt(int number0, int number1)
        {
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

        public ISyntaxItem IndexOfLabel(string string0, bool boolean1)
        {
            foreach (ISyntaxItem interface0 in this)
			{
                // The third argument is ignoreCase, so boolean1 true means a case-sensitive match;
                // the comparison is against Body, not the Id key that the base FindIndex uses.
                if (string.Compare(string0, interface0.Parent().Body(), !boolean1)==0)
                {
                    return interface0;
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
        
        public ISyntaxItem GetItemAt(int int0)
        {
            // Non-ISyntaxItem entries give null, which the accessors above dereference.
            return this[int0] as ISyntaxItem;
        }

        ISyntaxItem ISyntaxItemList.Indexer(int number0)
        {
            return GetItemAt(number0);
        }

        public override string Key()
        {
			if (parentList==null)
			{
				return string.Empty;
			}
			return parentList.Value();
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
			return new SnippetCollection(this);
		}
		
		public override void LoadData(object object0)
		{
			((SnippetCollection)object0).SetList(this);
		}
    }
}
