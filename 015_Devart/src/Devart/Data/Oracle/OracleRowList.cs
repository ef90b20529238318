/*
 * Presents an Oracle collection value as a bindable list of ListBindingItem wrappers over the
 * element values held in cfr. Reads go through a wrapper cache kept by index, and a pending row
 * from AddNew sits after the real rows until it is committed or cancelled. Before any change to
 * the rows, BeginRowEdit tells the owner (a ListBindingItem or a RowSource) and ResolveRowSource
 * reloads cfr from it, so changes land on the owner's current array. Changes are reported through
 * ListChanged, and item properties come from the element schema in typeInfo.cgj.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;

namespace Devart.Data.Oracle
{
	internal partial class OracleRowList : IList, ICollection, IEnumerable, IBindingList, ITypedList, INullable
	{
		/// <summary>
		/// Element values shown by the list; ResolveRowSource replaces this reference from the
		/// owner before each removal or commit.
		/// </summary>
		private ArrayValue cfr;

		private ObjectTypeInfo typeInfo;

		private ListChangedEventHandler listChanged;

		/// <summary>
		/// Pending row from AddNew. Count includes it and it is exposed at index cfr.Count, but it
		/// joins cfr only in CommitNewRow.
		/// </summary>
		private ListBindingItem newItem;

		private IEditableObject owner;

		private PropertyDescriptor ownerProperty;

		/// <summary>
		/// Wrappers stored by row index, kept lined up with cfr; a slot may be null until it is
		/// first read.
		/// </summary>
		private ArrayList itemCache;

		public OracleRowList(ArrayValue rows, ObjectTypeInfo typeInfo, IEditableObject owner, PropertyDescriptor ownerProperty)
		{
			this.cfr = rows;
			this.typeInfo = typeInfo;
			this.owner = owner;
			this.ownerProperty = ownerProperty;
		}

		void ICollection.CopyTo(Array array, int index)
		{
			// With no rows, nothing is copied, not even a pending row.
			if (this.cfr == null)
			{
				return;
			}
			int i = 0;
			ObjectTypeInfo itemType = this.typeInfo.cgj.GetNestedSchema();
			while (i < this.cfr.Count)
			{
				// Builds fresh wrappers here instead of using the cache, so enumeration returns
				// new objects on each call.
				ListBindingItem currentRecord = new ListBindingItem(this.cfr[i], itemType, false, this);
				currentRecord.index = i;
				array.SetValue(currentRecord, index + i);
				i++;
			}
			// The pending row is placed right after the real rows, at index + cfr.Count.
			if (this.newItem != null)
			{
				array.SetValue(this.newItem, index + i);
			}
		}

		int ICollection.Count
		{
			get
			{
				// Returns 0 for a null cfr even when a pending row exists.
				if (this.cfr == null)
				{
					return 0;
				}
				int num = this.cfr.Count;
				if (this.newItem != null)
				{
					num++;
				}
				return num;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return ((ICollection)this.cfr).IsSynchronized;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				return ((ICollection)this.cfr).SyncRoot;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Enumerates a snapshot, so changes to the list during iteration do not affect it.
			ListBindingItem[] array = new ListBindingItem[((ICollection)this).Count];
			((ICollection)this).CopyTo(array, 0);
			return ((IEnumerable)array).GetEnumerator();
		}

		bool System.Collections.IList.IsFixedSize
		{
			get
			{
				return ((IList)this.cfr).IsFixedSize;
			}
		}

		bool System.Collections.IList.IsReadOnly
		{
			get
			{
				return this.cfr.IsReadOnly();
			}
		}

		private ListBindingItem GetCachedItem(int index)
		{
			// Grows the cache with nulls until the index fits and returns null; for example, with
			// 2 entries and index 4, three nulls are added and the count becomes 5.
			if (index >= this.GetItemCache().Count)
			{
				do
				{
					this.itemCache.Add(null);
				}
				while (index >= this.itemCache.Count);
				return null;
			}
			return (ListBindingItem)this.itemCache[index];
		}

		object System.Collections.IList.this[int index]
		{
			get
			{
				if (this.cfr == null)
				{
					return null;
				}
				// The slot one past the last row is the pending row, if there is one.
				if (index == this.cfr.Count && this.newItem != null)
				{
					return this.newItem;
				}
				object current;
				if (index >= this.cfr.Count)
				{
					current = null;
				}
				else
				{
					current = this.cfr[index];
				}
				ListBindingItem currentRecord = this.GetCachedItem(index);
				// Rebuilds the wrapper when there is none or when its wrapped object no longer
				// matches the row by null state or Equals, so stale wrappers are not returned
				// after the rows change.
				if (currentRecord == null || ((current == null) != (currentRecord.wrappedObject == null)) || (current != null && !current.Equals(currentRecord.wrappedObject)))
				{
					this.itemCache[index] = (currentRecord = new ListBindingItem(current, this.typeInfo.cgj.GetNestedSchema(), false, this));
					currentRecord.index = index;
				}
				return currentRecord;
			}
			set
			{
				// At the pending slot, the pending row is replaced first; the value's current
				// value is then still written into the rows at the same index.
				if (index == this.GetRows().Count && this.newItem != null)
				{
					this.newItem = (ListBindingItem)value;
				}
				this.GetRows()[index] = ((ListBindingItem)value).GetCurrentValue();
			}
		}

		int System.Collections.IList.Add(object value)
		{
			// Only null is accepted; it starts a pending row, whose index is Count - 1 because
			// Count already includes it.
			if (value == null)
			{
				((IBindingList)this).AddNew();
				return ((ICollection)this).Count - 1;
			}
			throw new InvalidOperationException();
		}

		void System.Collections.IList.Clear()
		{
			throw new InvalidOperationException();
		}

		bool System.Collections.IList.Contains(object value)
		{
			throw new InvalidOperationException();
		}

		int System.Collections.IList.IndexOf(object value)
		{
			throw new InvalidOperationException();
		}

		void System.Collections.IList.Insert(int index, object value)
		{
			throw new InvalidOperationException();
		}

		void System.Collections.IList.Remove(object value)
		{
			if (value is ListBindingItem)
			{
				// Only wrappers that belong to this list are removed; any other value falls
				// through to the exception.
				if ((object)((ListBindingItem)value).GetInnerList() == (object)this)
				{
					if (this.newItem != null && this.newItem == value)
					{
						this.CancelNewRow();
						return;
					}
					// A committed row is found by its current value, so the first equal element in
					// cfr is the one removed.
					int num = this.cfr.IndexOf(((ListBindingItem)value).GetCurrentValue());
					if (num >= 0)
					{
						((IList)this).RemoveAt(num);
						return;
					}
				}
			}
			throw new InvalidOperationException();
		}

		void System.Collections.IList.RemoveAt(int index)
		{
			// Removing the pending slot cancels the pending row instead of changing cfr.
			if (this.newItem != null && index == this.cfr.Count)
			{
				this.CancelNewRow();
				return;
			}
			this.BeginRowEdit();
			this.ResolveRowSource(DataRowVersion.Default);
			this.cfr.RemoveAt(index);
			// Drops the matching cache entry as well, so later wrappers stay lined up with their
			// shifted rows.
			if (index < this.GetItemCache().Count)
			{
				this.GetItemCache().RemoveAt(index);
			}
			this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, index));
		}

		bool IBindingList.AllowEdit
		{
			get
			{
				return true;
			}
		}

		protected virtual bool CanAddRows()
		{
			// Counts the pending row as well, so AddNew is allowed only while rows plus pending
			// row number fewer than typeInfo.cgi.
			return ((ICollection)this).Count < this.typeInfo.cgi;
		}

		bool IBindingList.AllowNew
		{
			get
			{
				return this.CanAddRows();
			}
		}

		bool IBindingList.AllowRemove
		{
			get
			{
				return true;
			}
		}

		bool IBindingList.IsSorted
		{
			get
			{
				return false;
			}
		}

		ListSortDirection IBindingList.SortDirection
		{
			get
			{
				return ListSortDirection.Ascending;
			}
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get
			{
				return null;
			}
		}

		bool IBindingList.SupportsChangeNotification
		{
			get
			{
				return true;
			}
		}

		bool IBindingList.SupportsSearching
		{
			get
			{
				return false;
			}
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
		}

		object IBindingList.AddNew()
		{
			// Only one pending row is kept; a second AddNew cancels the first.
			if (this.newItem != null)
			{
				this.CancelNewRow();
			}
			ColumnInfo3 column = this.typeInfo.cgj;
			object obj = null;
			// Object elements start as an empty ObjectValue for the nested schema; other element
			// types start as null.
			if (column.GetDbType() == OracleDbType.Object && column.GetNestedSchema() != null)
			{
				obj = new ObjectValue(column.GetNestedSchema());
			}
			this.newItem = new ListBindingItem(obj, column.GetNestedSchema(), true, this);
			// Count now includes the new item, so its index equals cfr.Count; with 3 rows it is 3.
			this.newItem.index = ((ICollection)this).Count - 1;
			this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, ((ICollection)this).Count - 1));
			return this.newItem;
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return -1;
		}

		void IBindingList.RemoveSort()
		{
		}

		bool IBindingList.SupportsSorting
		{
			get
			{
				return false;
			}
		}

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
		}

		event ListChangedEventHandler IBindingList.ListChanged
		{
			add
			{
				this.listChanged = (ListChangedEventHandler)Delegate.Combine(this.listChanged, value);
			}
			remove
			{
				this.listChanged = (ListChangedEventHandler)Delegate.Remove(this.listChanged, value);
			}
		}

		protected void OnListChanged(ListChangedEventArgs e)
		{
			// Exceptions thrown by handlers are swallowed, so a failing subscriber cannot break
			// the change being reported.
			try
			{
				if (this.listChanged != null)
				{
					this.listChanged(this, e);
				}
			}
			catch
			{
			}
		}

		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			PropertyDescriptorCollection propertyDescriptorCollection = new PropertyDescriptorCollection(null);
			OracleRowList.FillItemProperties(propertyDescriptorCollection, this.typeInfo, listAccessors, 0);
			return propertyDescriptorCollection;
		}

		string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
		{
			if (listAccessors == null || listAccessors.Length == 0)
			{
				// Without accessors the list name comes from the type info; otherwise the
				// innermost accessor's name is used.
				return this.typeInfo.d();
			}
			return listAccessors[listAccessors.Length - 1].Name;
		}

		internal static void FillItemProperties(PropertyDescriptorCollection properties, ObjectTypeInfo typeInfo, PropertyDescriptor[] listAccessors, int level)
		{
			// Object elements expose their attributes through the nested schema; every other
			// element type gets at most one value column.
			if (typeInfo.cgj.GetDbType() == OracleDbType.Object)
			{
				ListBindingItem.BuildPropertyDescriptors(properties, typeInfo.cgj.GetNestedSchema(), listAccessors, level);
				return;
			}
			properties.Clear();
			// When accessors go deeper than this level, the collection is left empty.
			if (listAccessors == null || listAccessors.Length == 0 || level >= listAccessors.Length)
			{
				OracleDbType oracleDbType = typeInfo.cgj.GetDbType();
				if (oracleDbType == OracleDbType.Array || oracleDbType == OracleDbType.Table)
				{
					// Nested collection elements get a value column wrapped so that their own
					// nested schema can be bound.
					properties.Add(new NestedPropertyDescriptor(new ValuePropertyDescriptor(NameUtil.c(typeInfo.cgj.GetDbType()), typeInfo.cgj.GetTypeName()), typeInfo.cgj.GetNestedSchema()));
					return;
				}
				properties.Add(new ValuePropertyDescriptor(NameUtil.a(typeInfo.cgj.GetDbType(), false), typeInfo.cgj.GetTypeName()));
			}
		}

		public void CommitNewRow()
		{
			// Only a pending row that reports itself as owned is appended; in every case the
			// pending slot is cleared afterwards.
			if (this.newItem != null && this.newItem.IsNewItemOwned())
			{
				this.BeginRowEdit();
				this.ResolveRowSource(DataRowVersion.Default);
				this.cfr.Add(this.newItem.GetCurrentValue());
				// Pads the cache so that the slot for the new last row exists before it is
				// assigned.
				this.GetCachedItem(this.cfr.Count - 1);
				this.itemCache[this.cfr.Count - 1] = this.newItem;
			}
			this.newItem = null;
		}

		private void CancelNewRow()
		{
			((IEditableObject)this.newItem).CancelEdit();
			this.newItem = null;
		}

		public ListBindingItem GetNewRow()
		{
			return this.newItem;
		}

		public void SetNewRow(ListBindingItem item)
		{
			this.newItem = item;
		}

		public ArrayValue GetRows()
		{
			return this.cfr;
		}

		internal object ResolveRowSource(DataRowVersion version)
		{
			ObjectValue objectValue;
			// When the owner is a ListBindingItem, takes its row value for the version: an
			// ObjectValue gives the result of b for the owner property name, and any other value
			// is used directly if it is an ArrayValue.
			ListBindingItem currentRecord = this.owner as ListBindingItem;
			if (currentRecord != null)
			{
				object obj = currentRecord.GetRowValue(version);
				objectValue = (obj as ObjectValue);
				if (objectValue != null)
				{
					this.cfr = (objectValue.b(this.ownerProperty.Name) as ArrayValue);
				}
				else
				{
					this.cfr = (obj as ArrayValue);
				}
				return this.cfr;
			}
			Devart.Common.RowSource rowSource = this.owner as Devart.Common.RowSource;
			if (rowSource != null)
			{
				// When the owner is a RowSource, reads the column named after the owner property
				// at the given version; any other owner returns null and leaves cfr unchanged.
				return this.cfr = (ArrayValue)rowSource.p()[this.ownerProperty.Name, version];
			}
			return null;
		}

		/// <summary>
		/// Notifies the owner before the rows are changed, so that it can take or record the array
		/// being edited.
		/// </summary>
		internal void BeginRowEdit()
		{
			ListBindingItem currentRecord = this.owner as ListBindingItem;
			if (currentRecord != null)
			{
				currentRecord.UpdateSource();
			}
			Devart.Common.RowSource rowSource = this.owner as Devart.Common.RowSource;
			if (rowSource != null)
			{
				((OracleDataTable)rowSource.p().Table).GetBoundValue(rowSource, this.cfr, this.ownerProperty);
			}
		}

		/// <summary>
		/// Finishes the owner's edit, the counterpart of BeginRowEdit.
		/// </summary>
		internal void EndRowEdit()
		{
			ListBindingItem currentRecord = this.owner as ListBindingItem;
			if (currentRecord != null)
			{
				currentRecord.EndSourceEdit();
			}
			Devart.Common.RowSource rowSource = this.owner as Devart.Common.RowSource;
			if (rowSource != null)
			{
				((IEditableObject)rowSource).EndEdit();
			}
		}

		private ArrayList GetItemCache()
		{
			if (this.itemCache == null)
			{
				this.itemCache = new ArrayList();
			}
			return this.itemCache;
		}

		bool INullable.IsNull
		{
			get
			{
				// Counts as null when there is no array or the array itself is null.
				return this.cfr == null || this.cfr.IsNull;
			}
		}
	}
}
