/*
 * Holds a mix of ISyntaxItem entries and ISyntaxBlock groups in a sorted one-column list without a
 * header. Each accessor dispatches on the entry's type: items give Text, Parent().Id() and
 * Rule().Separator(), while blocks give Name and d(). Entries of other types get empty strings or
 * -1. Expanding a selected block supplies its Next() list as children, and IndexOfLabel searches
 * items directly and blocks through their Finish() and Start() lists. ItemType is not overridden,
 * so the base save and load return false for this list.
 */
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Syntax
{
    internal class RootNodeList : SerialItemList, IStreamableList, ISyntaxCollection, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
	{
        /// <summary>
        /// Parent block; while null, Key is empty and GetChildList is null.
        /// </summary>
        private ISyntaxBlock parentList;

        public RootNodeList():base()
        {
			IsSorted2(true);
            ShowHeader(false);
			Caption(LocalizedStrings.InsertSnippetPrefix);
        }

        public RootNodeList(ISyntaxBlock as0):this()
        {
            parentList=as0;
        }

        public override ISyntaxCollection GetChildList()
        {
			if (parentList==null)
			{
				return null;
			}
			return parentList.Next();
        }
        
        public override void OnNodeExpanding(object object0, NodeExpandingEventArgs rectangle1)
        {
            if (rectangle1.Expanding && SelectedIndex() >= 0 && SelectedIndex() < Count)
            {
                // Only a selected block expands; a selected item leaves the event arguments as
                // they were.
                object interface0=this[SelectedIndex()];
                if (interface0 is ISyntaxBlock)
                {
                    rectangle1.Children=((ISyntaxBlock)interface0).Next();
                    rectangle1.CanExpand=rectangle1.Children.Count > 0;
                }
            }
            base.OnNodeExpanding(object0, rectangle1);
        }

        public override string GetNameAt(int number0)
        {
            // Only items have a name; blocks and other entries give an empty string.
            object interface0=this[number0];
            if (!(interface0 is ISyntaxItem))
            {
                return string.Empty;
            }
            return ((ISyntaxItem)interface0).Text();
        }

        public override string GetLabel(int number0)
        {
            object interface0=this[number0];
            // Items are labelled by Parent().Id(), blocks by Name().
            if (interface0 is ISyntaxItem)
            {
                return ((ISyntaxItem)interface0).Parent().Id();
            }
            else if (interface0 is ISyntaxBlock)
            {
                return ((ISyntaxBlock)interface0).Name();
            }
            return string.Empty;
        }
		
        public override string GetName(int number0)
        {
            object interface0=this[number0];
            if (!(interface0 is ISyntaxItem))
            {
                return string.Empty;
            }
            return ((ISyntaxItem)interface0).Rule().Separator();
        }

        public override int GetLevelAt(int number0)
        {
            object interface0=this[number0];
            if (interface0 is ISyntaxItem)
            {
                return ((ISyntaxItem)interface0).Depth();
            }
            else if (interface0 is ISyntaxBlock)
            {
                return ((ISyntaxBlock)interface0).d();
            }
            // -1 for entries that are neither kind, the same as the base default.
            return -1;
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
            // The list is scanned in order and the first match wins. Items are compared by
            // Parent().Body(), with boolean1 true meaning case-sensitive. Blocks are searched
            // through their Finish list, then their Start list.
            foreach (object interface0 in this)
			{
				if (interface0 is ISyntaxItem)
				{
					ISyntaxItem interface1=(ISyntaxItem)interface0;
                    if (string.Compare(string0, interface1.Parent().Body(), !boolean1)==0)
                    {
                        return interface1;
                    }
					// A matched-type item never reaches the block test below.
					continue;
				}
				if (interface0 is ISyntaxBlock)
				{
					ISyntaxBlock interface2=(ISyntaxBlock)interface0;
                    ISyntaxItem interface3=
                        ((IStreamableList)interface2.Finish()).FindIndex(string0, boolean1);
					if (interface3!=null)
					{
						return interface3;
					}
                    interface3=
                        ((IStreamableList)interface2.Start()).FindIndex(string0, boolean1);
					if (interface3!=null)
					{
						return interface3;
					}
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
	}
}
