/*
 * Maintains a sorted list of items read through IViewportInfo. ViewportWidth() acts as the row,
 * compared with the caret's Y; ViewportHeight() acts as the column; and ViewportScroll() acts as
 * an integer id. Items with id int.MaxValue are exempt from the per-id replacement, and they are
 * the only ones Navigate visits and Commit removes. Changes are wrapped between
 * owner.FindBufferIndex(TokenKind.Update) and owner.EndUpdate() in a finally block, and they mark
 * the affected rows with SetBufferRange and add PaintFlags.Flag8 to the buffer source. Caret moves
 * use TokenKind.Navigate with Flag16 and Flag19 instead. Several add and remove methods are
 * toggles: they look an item up by id and row, remove it if found and add it otherwise.
 */
namespace VelneNo.Editor
{
using System;
using System.Collections;
using System.Drawing;
internal class EventList : VelneNo.Editor.SortedItemList, IItemList2, IList, ICollection, IEnumerable
{
    private ITextDocument owner;
    public EventList(ITextDocument A_0)
    {
        this.owner = A_0;
    }

    /// <summary>
    /// Moves the caret to the next (A_0 true) or previous id-int.MaxValue item relative to the
    /// caret row, wrapping to the first or last such item when none lies beyond. Example: with such
    /// items on rows 3, 10 and 20 and the caret on row 10, forward goes to 20 and backward to 3;
    /// from row 25, forward wraps to 3. Items on the caret row itself are skipped because the
    /// comparisons are strict.
    /// </summary>
    private void Navigate(bool A_0)
    {
        int num = -1;
        if (A_0)
        {
            for (int i = 0; i < base.Count; i++)
            {
                IViewportInfo item = this.ItemAt(i);
                if (item.ViewportScroll() == int.MaxValue)
                {
                    if (item.ViewportWidth() > this.owner.CaretPosition().Y)
                    {
                        num = i;
                        break;
                    }
                }
            }
            if (num == -1)
            {
                for (int j = 0; j < base.Count; j++)
                {
                    if (this.ItemAt(j).ViewportScroll() == int.MaxValue)
                    {
                        num = j;
                        break;
                    }
                }
            }
        }
        else
        {
            for (int k = base.Count - 1; k >= 0; k--)
            {
                IViewportInfo item2 = this.ItemAt(k);
                if (item2.ViewportScroll() == int.MaxValue)
                {
                    if (item2.ViewportWidth() < this.owner.CaretPosition().Y)
                    {
                        num = k;
                        break;
                    }
                }
            }
            if (num == -1)
            {
                for (int m = base.Count - 1; m >= 0; m--)
                {
                    if (this.ItemAt(m).ViewportScroll() == int.MaxValue)
                    {
                        num = m;
                        break;
                    }
                }
            }
        }
        if ((num >= 0) && (num < base.Count))
        {
            IViewportInfo target = this.ItemAt(num);
            ((IBufferView) this.owner).FindBufferIndex(VelneNo.Syntax.TokenKind.Navigate);
            // The update is begun before the try, so EndUpdate runs only once FindBufferIndex has
            // returned. ExtendCaretTo then receives the column first and the row second.
            try
            {
                IBufferView view = (IBufferView) this.owner;
                view.SetBufferSource(view.BufferSource() | (PaintFlags.Flag16 | PaintFlags.Flag19));
                ((ICaretHost) this.owner).ExtendCaretTo(target.ViewportHeight(), target.ViewportWidth());
            }
            finally
            {
                this.owner.EndUpdate();
            }
        }
    }

    /// <summary>
    /// Adds an item at row A_0, column A_1 with id A_2. An id other than int.MaxValue first removes
    /// any existing item with that id through SetCapacity. Only row A_0 is marked afterwards.
    /// </summary>
    private void AddItem(int A_0, int A_1, int A_2)
    {
        ((IBufferView) this.owner).FindBufferIndex(VelneNo.Syntax.TokenKind.Update);
        try
        {
            if (A_2 != int.MaxValue)
            {
                this.SetCapacity(A_2);
            }
            this.SetItemAt(A_0, A_1, A_2);
            ((IBufferView) this.owner).SetBufferRange(A_0, A_0);
            IBufferView view = (IBufferView) this.owner;
            view.SetBufferSource(view.BufferSource() | PaintFlags.Flag8);
        }
        finally
        {
            this.owner.EndUpdate();
        }
    }

    /// <summary>
    /// Replaces the whole content with CreateItem copies of A_0's rows, columns and ids, skipping
    /// AddItem's per-id replacement. All rows from 0 to int.MaxValue are then marked.
    /// </summary>
    public void AddRange(IItemList2 A_0)
    {
        ((IBufferView) this.owner).FindBufferIndex(VelneNo.Syntax.TokenKind.Update);
        try
        {
            // When the list is not empty, Clear makes its own FindBufferIndex and EndUpdate pair
            // inside this method's pair.
            this.Clear();
            IEnumerator enumerator = A_0.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IViewportInfo current = (IViewportInfo) enumerator.Current;
                this.Add(this.CreateItem(current.ViewportWidth(), current.ViewportHeight(), current.ViewportScroll()));
            }
            ((IBufferView) this.owner).SetBufferRange(0, int.MaxValue);
            ITextDocument doc = this.owner;
            ((IBufferView) doc).SetBufferSource(doc.BufferSource() | PaintFlags.Flag8);
        }
        finally
        {
            this.owner.EndUpdate();
        }
    }

    public int GetCount(int A_0)
    {
        return this.GetItemIdByKey(A_0);
    }

    /// <summary>
    /// Both of these use the inherited spanComparer; CompareBoundsWith collects its results into
    /// A_2 through CollectItems.
    /// </summary>
    public int CompareBounds(Point A_0, Point A_1)
    {
        return base.GetItemIdAt(A_0, A_1, this.spanComparer);
    }

    public int CompareBoundsWith(Point A_0, Point A_1, IList A_2)
    {
        return this.CollectItems(A_0, A_1, A_2, this.spanComparer);
    }

    /// <summary>
    /// Returns null when no item has id A_0.
    /// </summary>
    public IViewportInfo GetEntry(int A_0)
    {
        int index = this.IndexOfId(A_0);
        if (index >= 0)
        {
            return this.ItemAt(index);
        }
        return null;
    }

    /// <summary>
    /// Scans linearly for the first IStringSettings item whose Title() equals A_0 under ordinal,
    /// case-sensitive comparison. Other item types are ignored, and null means no match.
    /// </summary>
    public IViewportInfo FindByName(string A_0)
    {
        IEnumerator enumerator = this.GetEnumerator();
        while (enumerator.MoveNext())
        {
            IViewportInfo current = (IViewportInfo) enumerator.Current;
            if ((current is IStringSettings) && (((IStringSettings) current).Title() == A_0))
            {
                return current;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds at row A_0, column 0, with id A_1.
    /// </summary>
    public void FindRange(int A_0, int A_1)
    {
        this.AddItem(A_0, 0, A_1);
    }

    void IItemList2.SwapItems(int A_0, int A_1)
    {
        this.FindRange(A_0, A_1);
    }

    /// <summary>
    /// Point.Y is the row and Point.X is the column.
    /// </summary>
    public void InsertAtPoint(Point A_0, int A_1)
    {
        this.AddItem(A_0.Y, A_0.X, A_1);
    }

    /// <summary>
    /// Takes the same steps as AddItem, but stores a Bookmark carrying the three strings through
    /// SetItem.
    /// </summary>
    public void InsertNamed(Point A_0, int A_1, string A_2, string A_3, string A_4)
    {
        ((IBufferView) this.owner).FindBufferIndex(VelneNo.Syntax.TokenKind.Update);
        try
        {
            if (A_1 != int.MaxValue)
            {
                this.SetCapacity(A_1);
            }
            this.SetItem(new Bookmark(A_0.Y, A_0.X, A_1, A_2, A_3, A_4));
            ((IBufferView) this.owner).SetBufferRange(A_0.Y, A_0.Y);
            ITextDocument doc = this.owner;
            ((IBufferView) doc).SetBufferSource(doc.BufferSource() | PaintFlags.Flag8);
        }
        finally
        {
            this.owner.EndUpdate();
        }
    }

    /// <summary>
    /// Named items keep their strings through InsertNamed at ViewportOrigin(); all others are added
    /// from row, column and id.
    /// </summary>
    public void Add2(IViewportInfo A_0)
    {
        if (A_0 is IStringSettings)
        {
            IStringSettings settings = (IStringSettings) A_0;
            this.InsertNamed(settings.ViewportOrigin(), settings.ViewportScroll(), settings.Title(), settings.Subtitle(), settings.Footer());
        }
        else
        {
            this.AddItem(A_0.ViewportWidth(), A_0.ViewportHeight(), A_0.ViewportScroll());
        }
    }

    /// <summary>
    /// Returns the index of the item with id A_0 on row A_1, or -1. An ordinary id is looked up
    /// directly and rejected if its row differs. For id int.MaxValue, the scan starts at
    /// IndexOfKey(A_1) and moves forward along that row until an id-int.MaxValue item appears.
    /// Example: with id 5 stored on row 7, (5, 7) gives its index and (5, 8) gives -1.
    /// </summary>
    public int SwapItems(int A_0, int A_1)
    {
        int num;
        if (A_0 == int.MaxValue)
        {
            num = this.IndexOfKey(A_1);
            // The loop ends at a row mismatch or at the end of the list, and the check below turns
            // either case into -1.
            while ((num >= 0) && (num < base.Count))
            {
                if (this.ItemAt(num).ViewportWidth() != A_1)
                {
                    break;
                }
                if (this.ItemAt(num).ViewportScroll() == A_0)
                {
                    break;
                }
                num++;
            }
        }
        else
        {
            num = this.IndexOfId(A_0);
        }
        if ((num >= 0) && (num < base.Count))
        {
            if (this.ItemAt(num).ViewportWidth() == A_1)
            {
                return num;
            }
        }
        return -1;
    }

    int IItemList2.FindRange(int A_0, int A_1)
    {
        return this.SwapItems(A_0, A_1);
    }

    /// <summary>
    /// Reports X as the column and Y as the row; when the id is absent it reports (0, 0) and
    /// returns false.
    /// </summary>
    public bool TryGetPoint(int A_0, out Point A_1)
    {
        int index = this.IndexOfId(A_0);
        if (index >= 0)
        {
            IViewportInfo item = this.ItemAt(index);
            A_1 = new Point(item.ViewportHeight(), item.ViewportWidth());
            return true;
        }
        A_1 = new Point(0, 0);
        return false;
    }

    /// <summary>
    /// Acts as a toggle: it removes the item with id A_1 on row A_0.Y if one exists, and otherwise
    /// adds it at A_0.
    /// </summary>
    public void RemoveAtPoint(Point A_0, int A_1)
    {
        int num = this.SwapItems(A_1, A_0.Y);
        if (num >= 0)
        {
            this.Select(num);
        }
        else
        {
            this.AddItem(A_0.Y, A_0.X, A_1);
        }
    }

    /// <summary>
    /// Toggles on row A_0 with id A_1; an item created here gets column 0.
    /// </summary>
    public void MoveItem(int A_0, int A_1)
    {
        int num = this.SwapItems(A_1, A_0);
        if (num >= 0)
        {
            this.Select(num);
        }
        else
        {
            this.FindRange(A_0, A_1);
        }
    }

    /// <summary>
    /// Toggles the item with id A_0 at the caret position.
    /// </summary>
    public void RemoveAt2(int A_0)
    {
        this.RemoveAtPoint(this.owner.CaretPosition(), A_0);
    }

    /// <summary>
    /// Toggles an id-int.MaxValue item on the caret row at column 0.
    /// </summary>
    public void Reset()
    {
        this.MoveItem(this.owner.CaretPosition().Y, int.MaxValue);
    }

    /// <summary>
    /// Named items go through RemoveNamed and others through RemoveAtPoint at ViewportOrigin();
    /// both are toggles.
    /// </summary>
    public void Remove2(IViewportInfo A_0)
    {
        if (A_0 is IStringSettings)
        {
            IStringSettings settings = (IStringSettings) A_0;
            this.RemoveNamed(settings.ViewportOrigin(), settings.ViewportScroll(), settings.Title(), settings.Subtitle(), settings.Footer());
        }
        else
        {
            this.RemoveAtPoint(A_0.ViewportOrigin(), A_0.ViewportScroll());
        }
    }

    /// <summary>
    /// Toggles, re-creating a missing item as a Bookmark with the given strings.
    /// </summary>
    public void RemoveNamed(Point A_0, int A_1, string A_2, string A_3, string A_4)
    {
        int num = this.SwapItems(A_1, A_0.Y);
        if (num >= 0)
        {
            this.Select(num);
        }
        else
        {
            this.InsertNamed(A_0, A_1, A_2, A_3, A_4);
        }
    }

    /// <summary>
    /// Removes the item with id A_0 if there is one; AddItem and InsertNamed call this to replace
    /// an existing id.
    /// </summary>
    public void SetCapacity(int A_0)
    {
        int index = this.IndexOfId(A_0);
        if (index >= 0)
        {
            this.Select(index);
        }
    }

    /// <summary>
    /// Walks backwards along row A_0 from the index FindRightmost reports and removes the first
    /// item with id A_1. It stops at the first item on another row and does nothing when the row
    /// search fails.
    /// </summary>
    public void SetRange(int A_0, int A_1)
    {
        int num;
        if (this.FindRightmost(A_0, out num, this.indexComparer))
        {
            for (int i = num; i >= 0; i--)
            {
                if (this.ItemAt(i).ViewportWidth() != A_0)
                {
                    return;
                }
                if (this.ItemAt(i).ViewportScroll() == A_1)
                {
                    this.Select(i);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Negative indexes are ignored. The row is read before RemoveAt because the item is no longer
    /// reachable afterwards.
    /// </summary>
    public void Select(int A_0)
    {
        if (A_0 >= 0)
        {
            ((IBufferView) this.owner).FindBufferIndex(VelneNo.Syntax.TokenKind.Update);
            try
            {
                int num = this.ItemAt(A_0).ViewportWidth();
                this.RemoveAt(A_0);
                IBufferView view = (IBufferView) this.owner;
                view.SetBufferSource(view.BufferSource() | PaintFlags.Flag8);
                ((IBufferView) this.owner).SetBufferRange(num, num);
            }
            finally
            {
                this.owner.EndUpdate();
            }
        }
    }

    /// <summary>
    /// An empty list is cleared with no owner calls; otherwise all rows are marked. The return
    /// inside try still runs finally, so the trailing base.Clear is reached only for an empty list.
    /// </summary>
    public override void Clear()
    {
        if (this.Count > 0)
        {
            ((IBufferView) this.owner).FindBufferIndex(VelneNo.Syntax.TokenKind.Update);
            try
            {
                base.Clear();
                ((IBufferView) this.owner).SetBufferRange(0, int.MaxValue);
                IBufferView view = (IBufferView) this.owner;
                view.SetBufferSource(view.BufferSource() | PaintFlags.Flag8);
                return;
            }
            finally
            {
                this.owner.EndUpdate();
            }
        }
        base.Clear();
    }

    /// <summary>
    /// Removes items on row A_0 while walking backwards from the index FindRightmost reports,
    /// stopping at the first item on another row. Walking backwards keeps unvisited indexes valid
    /// after each RemoveAt. The owner is not called when the search fails.
    /// </summary>
    public void RemoveAllAt(int A_0)
    {
        int num;
        if (this.FindRightmost(A_0, out num, this.indexComparer))
        {
            ((IBufferView) this.owner).FindBufferIndex(VelneNo.Syntax.TokenKind.Update);
            try
            {
                for (int i = num; i >= 0; i--)
                {
                    if (this.ItemAt(i).ViewportWidth() != A_0)
                    {
                        break;
                    }
                    this.RemoveAt(i);
                }
                ITextDocument doc = this.owner;
                ((IBufferView) doc).SetBufferSource(doc.BufferSource() | PaintFlags.Flag8);
                ((IBufferView) this.owner).SetBufferRange(A_0, A_0);
            }
            finally
            {
                this.owner.EndUpdate();
            }
        }
    }

    void IItemList2.Select(int A_0)
    {
        this.RemoveAllAt(A_0);
    }

    public void Clear2()
    {
        this.Clear();
    }

    /// <summary>
    /// Removes every item with id int.MaxValue and marks each one's row. Iterating from the end
    /// keeps a removal from skipping the next item.
    /// </summary>
    public void Commit()
    {
        ((IBufferView) this.owner).FindBufferIndex(VelneNo.Syntax.TokenKind.Update);
        try
        {
            for (int i = this.Count - 1; i >= 0; i--)
            {
                IViewportInfo item = this.ItemAt(i);
                if (item.ViewportScroll() == int.MaxValue)
                {
                    ((IBufferView) this.owner).SetBufferRange(item.ViewportWidth(), item.ViewportWidth());
                    this.Remove(item);
                }
            }
            IBufferView view = (IBufferView) this.owner;
            view.SetBufferSource(view.BufferSource() | PaintFlags.Flag8);
        }
        finally
        {
            this.owner.EndUpdate();
        }
    }

    /// <summary>
    /// Returns one more than the largest Offset() among the items, which are cast to TokenPosition,
    /// so any other item type throws InvalidCastException. An empty list gives 0. Example: offsets
    /// 2 and 5 give 6.
    /// </summary>
    public int GetHashCode2()
    {
        int val = -1;
        IEnumerator enumerator = this.GetEnumerator();
        while (enumerator.MoveNext())
        {
            VelneNo.Editor.TokenPosition current = (VelneNo.Editor.TokenPosition)enumerator.Current;
            if (current.Offset() > val)
            {
                val = current.Offset();
            }
        }
        return (val + 1);
    }

    /// <summary>
    /// Moves the caret the same way Navigate does; an unknown id does nothing.
    /// </summary>
    public void GotoItem(int A_0)
    {
        int index = this.IndexOfId(A_0);
        if (index >= 0)
        {
            IViewportInfo item = this.ItemAt(index);
            ((IBufferView) this.owner).FindBufferIndex(VelneNo.Syntax.TokenKind.Navigate);
            try
            {
                ITextDocument doc = this.owner;
                ((IBufferView) doc).SetBufferSource(doc.BufferSource() | (PaintFlags.Flag16 | PaintFlags.Flag19));
                ((ICaretHost) this.owner).ExtendCaretTo(item.ViewportHeight(), item.ViewportWidth());
            }
            finally
            {
                this.owner.EndUpdate();
            }
        }
    }

    /// <summary>
    /// Moves the caret backwards from the caret row.
    /// </summary>
    public void Refresh()
    {
        this.Navigate(false);
    }

    /// <summary>
    /// Moves the caret forwards from the caret row.
    /// </summary>
    public void Sort2()
    {
        this.Navigate(true);
    }
}
}
