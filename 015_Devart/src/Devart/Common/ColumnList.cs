/*
 * A typed list of ColumnName items that builds items from raw or quoted strings, carries text
 * positions over when an item is replaced, and reports removals to an owner object. Items enter
 * through the CreateItem overloads, AddItem or InsertItem, which go through CollectionBase's List
 * so its hooks run, while AddRange writes the inner list directly. Removal by RemoveAt, RemoveItem
 * or Clear reaches OnRemove, which tells the owner which index went. AdjustRange is a static
 * helper that derives a position span for one column and appends it to another list.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Devart.Common
{
    [ListBindable(false)]
    internal sealed class ColumnList : CollectionBase
    {
        private IdentifierQuoter quoter;
        private ObjectNameOwner owner;
        private readonly bool quoted;

        public ColumnName this[int index]
        {
            get { return (ColumnName) List[index]; }
            set 
            {
                // When the replaced item's StartPosition is not -1, the new item takes over its
                // start and end positions and is invalidated before it is stored, so it occupies
                // the old item's span.
                ColumnName current = (ColumnName) List[index];
                if (current.StartPosition != -1)
                {
                    value.StartPosition = current.StartPosition;
                    ((ObjectNameBase) value).EndPosition = ((ObjectNameBase) current).EndPosition;
                    value.Invalidate();
                }
                List[index] = value;
            }
        }

        internal ColumnList(IdentifierQuoter quoter, string ownerName, bool quoted)
        {
            // The owner is created with a reference back to this list, and removals are reported
            // to it.
            owner = new ObjectNameOwner(this, ownerName);
            this.quoted = quoted;
            this.quoter = quoter;
        }

        public ColumnName CreateItem(string name)
        {
            ColumnName item = new ColumnName(name);
            this.AddItem(item);
            return item;
        }

        public ColumnName CreateItem(string name, bool quote)
        {
            // Quote wraps the name in the quoter's prefix and suffix, so with "[" and "]" the name
            // col becomes [col].
            ColumnName item = new ColumnName(quote ? this.Quote(name) : name);
            this.AddItem(item);
            return item;
        }

        public ColumnName CreateItem(string name, string tableName, string columnName, string dataTypeName)
        {
            ColumnName item = new ColumnName(name, tableName, columnName, dataTypeName);
            this.AddItem(item);
            return item;
        }

        public ColumnName CreateItem(string name, string tableName, string columnName, string dataTypeName, bool quote)
        {
            // With quote set, each of the four strings is wrapped separately, the data type name
            // included.
            ColumnName item = new ColumnName(quote ? this.Quote(name) : name, quote ? this.Quote(tableName) : tableName, quote ? this.Quote(columnName) : columnName, quote ? this.Quote(dataTypeName) : dataTypeName);
            this.AddItem(item);
            return item;
        }

        public ColumnName CreateItem(string name, string tableName, string columnName, string dataTypeName, string typeDefinition)
        {
            ColumnName item = new ColumnName(name, tableName, columnName, dataTypeName, typeDefinition);
            this.AddItem(item);
            return item;
        }

        public ColumnName CreateItem(string name, string tableName, string columnName, string dataTypeName, string typeDefinition, bool quote)
        {
            ColumnName item = new ColumnName(quote ? this.Quote(name) : name, quote ? this.Quote(tableName) : tableName, quote ? this.Quote(columnName) : columnName, quote ? this.Quote(dataTypeName) : dataTypeName, quote ? this.Quote(typeDefinition) : typeDefinition);
            this.AddItem(item);
            return item;
        }

        public int AddItem(ColumnName column)
        {
            return List.Add(column);
        }

        public void InsertItem(int index, ColumnName column)
        {
            List.Insert(index, column);
        }

        public int IndexOfItem(ColumnName column)
        {
            return List.IndexOf(column);
        }

        public bool ContainsItem(ColumnName column)
        {
            return List.Contains(column);
        }

        internal static void AdjustRange(IList columns, IList schemaTable, int ordinal)
        {
            ObjectNameBase item = new ObjectNameBase();
            int num = columns.Count;
            // Scans from the end for the last item whose IsLast() is true; num stays at Count if
            // none is.
            for (int index = columns.Count - 1; index > -1; --index)
            {
                if (((ObjectNameBase) columns[index]).IsLast())
                {
                    num = index;
                    break;
                }
            }
            // With three columns and none marked last, ordinal 0 spans columns[0].Start to
            // columns[1].Start, while ordinal 2 fails this test and spans columns[1].End to
            // columns[2].End.
            if (ordinal + 1 < num)
            {
                item.StartPosition = ((ObjectNameBase) columns[ordinal]).StartPosition;
                item.EndPosition = ((ObjectNameBase) columns[ordinal + 1]).StartPosition;
            }
            else if (ordinal > 0)
            {
                item.StartPosition = ((ObjectNameBase) columns[ordinal - 1]).EndPosition;
                item.EndPosition = ((ObjectNameBase) columns[ordinal]).EndPosition;
            }
            else
            {
                item.StartPosition = ((ObjectNameBase) columns[ordinal]).StartPosition;
                item.EndPosition = ((ObjectNameBase) columns[ordinal]).EndPosition;
            }
            schemaTable.Add(item);
        }

        public void RemoveItem(ColumnName column)
        {
            // A column not in the list gives index -1, and RemoveAt then throws
            // ArgumentOutOfRangeException.
            this.RemoveAt(this.IndexOfItem(column));
        }

        protected override void OnRemove(int index, object value)
        {
            // CollectionBase calls OnRemove before the item is taken out, so a count of one means
            // the last item is going and the parent is invalidated.
            if (this.Count == 1)
                this.Owner.GetParent().Invalidate();
            this.Owner.OnItemRemoved(index);
        }

        protected override void OnClear()
        {
            // Removing one at a time makes OnRemove run for every item, each at index 0, which the
            // base clear would skip.
            while (this.Count > 0)
                this.RemoveAt(0);
        }

        public void CopyTo(ColumnName[] array, int index)
        {
            base.List.CopyTo(array, index);
        }

        internal void AddRange(ICollection columns)
        {
            // Going through InnerList adds the items without the owner or any CollectionBase hook
            // being told.
            this.InnerList.AddRange(columns);
        }

        private string Quote(string name)
        {
            return this.quoter.GetQuotePrefix() + name + this.quoter.GetQuoteSuffix();
        }

        internal ObjectNameOwner Owner => this.owner;
    }
}
