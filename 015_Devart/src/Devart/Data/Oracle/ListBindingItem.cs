/*
 * Presents a single Oracle value, either an object-type value or a scalar, to data binding as a
 * one-item bindable list, along with property descriptors that read and write its fields.
 * ListBindingItem holds the committed value and, while an edit is in progress, a separate edit
 * value. On EndEdit it resolves the live value by walking up through its owner list or parent
 * object, then writes the edits into it. ValuePropertyDescriptor routes reads and writes either to
 * a ListBindingItem or to a RowSource's DataRow. NestedPropertyDescriptor wraps it so that object,
 * table and array values come back as further bindable wrappers, and ColumnInfo3 supplies the
 * field metadata used to choose between the two descriptor kinds.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;

namespace Devart.Data.Oracle
{
	/// <summary>
	/// An item lives in one of two contexts: owned by a list (ownerList) or nested under a parent
	/// object through one of its properties (parentObject plus parentProperty). Which fields are
	/// set decides how GetRowValue, UpdateSource and EndSourceEdit walk toward the real data
	/// source.
	/// </summary>
	internal class ListBindingItem : IBindingList, IList, ICollection, IEnumerable, ITypedList, IEditableObject, INullable
	{
		/// <summary>
		/// The committed value. GetRowValue overwrites it with the value resolved from the source.
		/// </summary>
		internal object wrappedObject;
		private ObjectTypeInfo typeInfo;
		/// <summary>
		/// The pending value while editing: either an ObjectValue copy made by CreateEditCopy, or a
		/// scalar that replaces the whole value.
		/// </summary>
		private object editValue;
		private IList ownerList;
		private IEditableObject parentObject;
		/// <summary>
		/// Set only by the list-owned constructor. CancelEdit and EndEdit treat new items
		/// separately from edits of existing ones.
		/// </summary>
		private bool isNew;
		private bool isEditing;
		private ListChangedEventHandler listChanged;
		private PropertyDescriptor parentProperty;
		/// <summary>
		/// Cached element that the indexer returns. It is rebuilt when it no longer matches this
		/// item.
		/// </summary>
		private ListBindingItem itemWrapper;
		/// <summary>
		/// Set by BeginEdit so that the edit copy is made lazily, on the first SetPropertyValue
		/// rather than at BeginEdit.
		/// </summary>
		private bool copyPending;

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

		/// <summary>
		/// Position in the owning OracleRowList. CommitEdit uses it to write a replaced scalar back
		/// through the list indexer. The default is -1.
		/// </summary>
		internal int index = -1;

		public ListBindingItem(object value, ObjectTypeInfo typeInfo, bool isNew, IList ownerList)
		{
			this.wrappedObject = value;
			this.typeInfo = typeInfo;
			this.ownerList = ownerList;
			this.isNew = isNew;
			this.parentObject = null;
			this.isEditing = false;
		}

		/// <summary>
		/// Nested item: it has no owner list and is never new. Its source is reached through
		/// parentObject and the field named by parentProperty.
		/// </summary>
		public ListBindingItem(object value, ObjectTypeInfo typeInfo, IEditableObject parentObject, PropertyDescriptor parentProperty)
			: this(value, typeInfo, false, (IList)null)
		{
			this.parentObject = parentObject;
			this.parentProperty = parentProperty;
		}

		#region ICollection Members

		void ICollection.CopyTo(Array array, int arrayIndex)
		{
		}

		/// <summary>
		/// The item is exposed as a list of exactly one element, the wrapper returned by the
		/// indexer.
		/// </summary>
		int ICollection.Count
		{
			get
			{
				return 1;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Enumerates that single element through the indexer, so the cached wrapper is what gets
		/// yielded.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			ArrayList arrayList = new ArrayList();
			arrayList.Add(((IList)this)[0]);
			return arrayList.GetEnumerator();
		}
		#endregion

		#region IBindingList Members

		bool IBindingList.AllowEdit
		{
			get
			{
				return true;
			}
		}

		bool IBindingList.AllowNew
		{
			get
			{
				return false;
			}
		}

		bool IBindingList.AllowRemove
		{
			get
			{
				return false;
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

		object IBindingList.AddNew()
		{
			return null;
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return -1;
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
		}

		void IBindingList.RemoveSort()
		{
		}
		#endregion

		#region IBindingList Events

		/// <summary>
		/// Exceptions from subscribers are swallowed, so a failing handler cannot abort CancelEdit
		/// or EndEdit partway through.
		/// </summary>
		protected void OnListChanged(ListChangedEventArgs e)
		{
			try
			{
				if (this.listChanged != null)
					this.listChanged((object)this, e);
			}
			catch {}
		}

		#endregion

		#region IList Members

		bool IList.IsFixedSize
		{
			get
			{
				return true;
			}
		}

		bool IList.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The position argument is ignored. The getter rebuilds the wrapper if none exists, if it
		/// wraps a different object, or if it is not owned by this item. Because the wrapper's
		/// ownerList is this item, its source synchronization delegates back here.
		/// </summary>
		object IList.this[int position]
		{
			get
			{
				if (this.itemWrapper == null || this.itemWrapper.wrappedObject != this.wrappedObject || this.itemWrapper.ownerList != (object)this)
					this.itemWrapper = new ListBindingItem(this.wrappedObject, this.typeInfo, false, (IList)this);
				return (object)this.itemWrapper;
			}
			set
			{
				// The setter requires a ListBindingItem; any other value fails the cast. It adopts
				// the wrapper's current value, which is its edit value if that wrapper is
				// mid-edit.
				this.itemWrapper = (ListBindingItem)value;
				this.wrappedObject = this.itemWrapper.GetCurrentValue();
			}
		}

		int IList.Add(object value)
		{
			return -1;
		}

		void IList.Clear()
		{
		}

		/// <summary>
		/// Contains answers true and IndexOf answers 0 for any value, consistent with the
		/// single-element view.
		/// </summary>
		bool IList.Contains(object value)
		{
			return true;
		}

		int IList.IndexOf(object value)
		{
			return 0;
		}

		void IList.Insert(int position, object value)
		{
		}

		void IList.Remove(object value)
		{
		}

		void IList.RemoveAt(int position)
		{
		}

		#endregion

		/// <summary>
		/// Follows listAccessors from index level into the schema. Each accessor name selects a
		/// field: arrays and tables hand off to OracleRowList.FillItemProperties, objects recurse
		/// one level deeper, and a scalar field leaves the collection empty. For example, accessors
		/// [A, B], where A is an object field and B a table field, recurse into A's schema and then
		/// call FillItemProperties with level 2. Once level reaches the accessor count, the flat
		/// field list is built instead.
		/// </summary>
		internal static void BuildPropertyDescriptors(PropertyDescriptorCollection properties, ObjectTypeInfo typeInfo, PropertyDescriptor[] listAccessors, int level)
		{
			if (listAccessors != null && listAccessors.Length > 0 && level < listAccessors.Length)
			{
				ColumnInfo3 field = typeInfo.e()[listAccessors[level].Name];
				switch (field.GetDbType())
				{
					case OracleDbType.Array:
					case OracleDbType.Table:
						OracleRowList.FillItemProperties(properties, field.nestedSchema, listAccessors, level + 1);
						break;
					case OracleDbType.Object:
						BuildPropertyDescriptors(properties, field.nestedSchema, listAccessors, level + 1);
						break;
					default:
						properties.Clear();
						break;
				}
			}
			else
				BuildPropertyDescriptors(properties, typeInfo);
		}

		/// <summary>
		/// Adds one descriptor per field, in field order, after clearing the collection. Array,
		/// object and table fields get a NestedPropertyDescriptor so that reading them yields a
		/// bindable wrapper; other fields get a plain ValuePropertyDescriptor.
		/// </summary>
		internal static void BuildPropertyDescriptors(PropertyDescriptorCollection properties, ObjectTypeInfo typeInfo)
		{
			ObjectFieldCollection fields = typeInfo.e();
			properties.Clear();
			for (int i = 0; i < fields.Count; i++)
			{
				PropertyDescriptor descriptor;
				switch (fields[i].GetDbType())
				{
					case OracleDbType.Array:
					case OracleDbType.Object:
					case OracleDbType.Table:
						descriptor = new NestedPropertyDescriptor(new ValuePropertyDescriptor(NameUtil.c(fields[i].GetDbType()), fields[i].GetName()), fields[i].GetNestedSchema());
						break;
					default:
						descriptor = new ValuePropertyDescriptor(NameUtil.a(fields[i].GetDbType(), false), fields[i].GetName());
						break;
				}
				properties.Add(descriptor);
			}
		}

		#region ITypedList Members

		/// <summary>
		/// For an ObjectValue this lists its fields. Any other value gets a single descriptor named
		/// after its runtime type. The value must not be null, because GetType is called on it.
		/// </summary>
		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			PropertyDescriptorCollection propertyDescriptorCollection = new PropertyDescriptorCollection((PropertyDescriptor[])null);
			if (this.wrappedObject is ObjectValue)
				ListBindingItem.BuildPropertyDescriptors(propertyDescriptorCollection, this.typeInfo, listAccessors, 0);
			else
				propertyDescriptorCollection.Add((PropertyDescriptor)new ValuePropertyDescriptor(this.wrappedObject.GetType(), this.wrappedObject.GetType().ToString()));
			return propertyDescriptorCollection;
		}

		string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
		{
			if (this.wrappedObject is ObjectValue)
				return this.typeInfo.d();
			return this.wrappedObject.GetType().ToString();
		}

		#endregion

		#region Source Synchronization

		/// <summary>
		/// Refreshes wrappedObject from the source for the given row version and returns it. For an
		/// OracleRowList owner, the item's position is looked up among the current rows and the
		/// value at the same position in the version's rows is taken; if the item is not found, the
		/// value is left unchanged. A ListBindingItem owner supplies its value directly. A parent
		/// item yields its object's field named by parentProperty, or null if the parent's value is
		/// not an ObjectValue. A RowSource parent reads that column at the version. Anything else
		/// returns null without touching wrappedObject.
		/// </summary>
		internal object GetRowValue(DataRowVersion version)
		{
			if (this.ownerList is OracleRowList)
			{
				OracleRowList ownerTable = (OracleRowList)this.ownerList;
				ArrayValue currentValues = ownerTable.GetRows();
				ArrayValue versionValues = ownerTable.ResolveRowSource(version) as ArrayValue;
				int ownerRecordIndex = currentValues.IndexOf(this.wrappedObject);
				if (ownerRecordIndex >= 0)
					this.wrappedObject = versionValues[ownerRecordIndex];
				return this.wrappedObject;
			}
			if (this.ownerList is ListBindingItem)
			{
				return this.wrappedObject = ((ListBindingItem)this.ownerList).GetRowValue(version);
			}
			if (this.parentObject is ListBindingItem)
			{
				ObjectValue obj = ((ListBindingItem)this.parentObject).GetRowValue(version) as ObjectValue;
				if (obj != null)
				{
					this.wrappedObject = obj.b(obj.e()[this.parentProperty.Name]);
					return this.wrappedObject;
				}
				return null;
			}
			if (this.parentObject is Devart.Common.RowSource)
			{
				return this.wrappedObject = ((Devart.Common.RowSource)this.parentObject).p()[this.parentProperty.Name, version];
			}
			return null;
		}

		/// <summary>
		/// Prepares the source for a change, following the same chain as GetRowValue. It ends
		/// either in OracleRowList.BeginRowEdit or, for a RowSource parent, in the owning
		/// OracleDataTable's GetBoundValue.
		/// </summary>
		internal void UpdateSource()
		{
			if (this.ownerList is OracleRowList)
			{
				((OracleRowList)this.ownerList).BeginRowEdit();
			}
			else
			{
				if (this.ownerList is ListBindingItem)
				{
					((ListBindingItem)this.ownerList).UpdateSource();
				}
				else
				{
					if (this.parentObject is ListBindingItem)
					{
						((ListBindingItem)this.parentObject).UpdateSource();
					}
					else
					{
						if (this.parentObject is Devart.Common.RowSource)
						{
							((OracleDataTable)((Devart.Common.RowSource)this.parentObject).p().Table).GetBoundValue((Devart.Common.RowSource)this.parentObject, this.wrappedObject, this.parentProperty);
						}
					}
				}
			}
		}

		/// <summary>
		/// Finishes the source edit along the same chain, ending in OracleRowList.EndRowEdit or the
		/// RowSource's own EndEdit.
		/// </summary>
		internal void EndSourceEdit()
		{
			if (this.ownerList is OracleRowList)
			{
				((OracleRowList)this.ownerList).EndRowEdit();
			}
			else
			{
				if (this.ownerList is ListBindingItem)
				{
					((ListBindingItem)this.ownerList).EndSourceEdit();
				}
				else
				{
					if (this.parentObject is ListBindingItem)
					{
						((ListBindingItem)this.parentObject).EndSourceEdit();
					}
					else
					{
						if (this.parentObject is Devart.Common.RowSource)
						{
							((IEditableObject)this.parentObject).EndEdit();
						}
					}
				}
			}
		}

		#endregion

		#region IEditableObject Members

		/// <summary>
		/// No copy is taken here. The copy is only marked as pending, and an existing ObjectValue
		/// edit copy is kept, so a repeated BeginEdit does not discard changes already in progress.
		/// </summary>
		void IEditableObject.BeginEdit()
		{
			if (!(this.editValue is ObjectValue))
				this.copyPending = true;
		}

		/// <summary>
		/// Discards the edit value. A new item that is pending in an OracleRowList is removed from
		/// that list's new-row slot, and listeners get ItemChanged with index -1.
		/// </summary>
		void IEditableObject.CancelEdit()
		{
			this.isEditing = false;
			if (this.ownerList is OracleRowList && this.isNew)
				((OracleRowList)this.ownerList).SetNewRow((ListBindingItem)null);
			this.editValue = null;
			this.isNew = false;
			this.copyPending = false;
			this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
		}

		/// <summary>
		/// A new item is committed through its owner list only if it is that list's current new
		/// row. An existing item is written back only if SetPropertyValue actually started an edit;
		/// otherwise nothing is committed.
		/// </summary>
		void IEditableObject.EndEdit()
		{
			if (this.isNew)
			{
				if (this.ownerList is OracleRowList && (object)((OracleRowList)this.ownerList).GetNewRow() == (object)this)
					((OracleRowList)this.ownerList).CommitNewRow();
			}
			else
			{
				if (this.isEditing)
				{
					this.CommitEdit();
					this.isEditing = false;
					this.editValue = null;
					this.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, -1));
				}
			}
			this.copyPending = false;
		}

		#endregion

		#region Edit Value

		/// <summary>
		/// Writes to the edit value during an edit and to the committed value otherwise, mirroring
		/// GetCurrentValue.
		/// </summary>
		public void SetCurrentValue(object value)
		{
			if (this.isEditing)
				this.editValue = value;
			else
				this.wrappedObject = value;
		}

		public object GetCurrentValue()
		{
			if (this.isEditing)
				return this.editValue;
			return this.wrappedObject;
		}

		public IList GetInnerList()
		{
			return this.ownerList;
		}

		internal bool IsNewItemOwned()
		{
			return this.isNew;
		}

		/// <summary>
		/// The first set starts an edit implicitly, even without BeginEdit. A field is written into
		/// the edit value only when that value is an ObjectValue copy; otherwise the incoming value
		/// replaces the edit value as a whole.
		/// </summary>
		internal void SetPropertyValue(ValuePropertyDescriptor property, object value)
		{
			if (!this.isEditing)
				this.isEditing = true;
			if (this.copyPending)
			{
				this.copyPending = false;
				this.CreateEditCopy();
			}
			if (this.editValue is ObjectValue)
				((ObjectValue)this.editValue).b(property.Name, value);
			else
				this.editValue = value;
		}

		/// <summary>
		/// For an ObjectValue, the copy receives only fields without a nested schema. Composite
		/// fields stay whatever a fresh ObjectValue holds. Other values are cloned if they are
		/// ICloneable and shared by reference otherwise.
		/// </summary>
		private void CreateEditCopy()
		{
			ObjectValue source = this.wrappedObject as ObjectValue;
			if (source != null)
			{
				ObjectValue copy = new ObjectValue(this.typeInfo);
				this.editValue = copy;
				ObjectFieldCollection metaAttributes = this.typeInfo.e();
				for (int i = 0; i < metaAttributes.Count; i++)
				{
					ColumnInfo3 metaAttribute = metaAttributes[i];
					if (metaAttribute.nestedSchema == null)
						copy.a(metaAttribute, source.c(metaAttribute));
				}
				return;
			}
			ICloneable cloneable = this.wrappedObject as ICloneable;
			if (cloneable != null)
				this.editValue = cloneable.Clone();
			else
				this.editValue = this.wrappedObject;
		}

		/// <summary>
		/// Calls UpdateSource first so the source is in edit state, then re-resolves wrappedObject
		/// to the live value before copying into it. For object values, only the non-nested fields
		/// of the edit copy are copied into that live object, and the edit value is cast to
		/// ObjectValue for this. A non-object value replaces wrappedObject, cloned where possible,
		/// and is then pushed back through the owning OracleRowList at index.
		/// </summary>
		private void CommitEdit()
		{
			this.UpdateSource();
			// The return value is ignored. This call matters only because it updates
			// wrappedObject.
			this.GetRowValue(DataRowVersion.Default);
			ObjectValue target = this.wrappedObject as ObjectValue;
			if (target != null)
			{
				ObjectValue edited = (ObjectValue)this.editValue;
				ObjectFieldCollection metaAttributes = this.typeInfo.e();
				for (int i = 0; i < metaAttributes.Count; i++)
				{
					ColumnInfo3 metaAttribute = metaAttributes[i];
					if (metaAttribute.nestedSchema == null)
						target.a(metaAttribute, edited.c(metaAttribute));
				}
				return;
			}
			ICloneable cloneable = this.editValue as ICloneable;
			if (cloneable != null)
				this.wrappedObject = cloneable.Clone();
			else
				this.wrappedObject = this.editValue;
			if (this.GetInnerList() is OracleRowList)
			{
				((IList)this.GetInnerList())[this.index] = this;
			}
		}

		/// <summary>
		/// Reads from the current value, so during an edit it sees the edit copy. If f() is true on
		/// the object, DBNull is returned without reading the field. A DBNull field whose property
		/// type is ObjectValue, TableValue or ArrayValue is replaced by an empty value built from
		/// the field's nested schema and stored back, so reading has a side effect and binding
		/// receives an editable nested value. A non-object value is returned whole.
		/// </summary>
		internal object GetPropertyValue(ValuePropertyDescriptor property)
		{
			ObjectValue obj = this.GetCurrentValue() as ObjectValue;
			if (obj != null)
			{
				if (obj.f())
					return DBNull.Value;
				object val = obj.c(property.Name);
				if (val == DBNull.Value)
				{
					if (property.PropertyType == typeof(ObjectValue))
						val = new ObjectValue(obj.e()[property.Name].nestedSchema);
					else if (property.PropertyType == typeof(TableValue))
						val = new TableValue(obj.e()[property.Name].nestedSchema);
					else if (property.PropertyType == typeof(ArrayValue))
						val = new ArrayValue(obj.e()[property.Name].nestedSchema);
					obj.b(property.Name, val);
				}
				return val;
			}
			return this.GetCurrentValue();
		}

		#endregion

		#region INullable Members

		bool INullable.IsNull
		{
			get
			{
				object obj = this.GetCurrentValue();
				// A value counts as null if it is null, DBNull, or an INullable that reports
				// IsNull.
				return (obj == null || obj == DBNull.Value || (obj is INullable && ((INullable)obj).IsNull));
			}
		}

		#endregion
	}

	/// <summary>
	/// Metadata for one field of an object type. A non-null nestedSchema marks a composite field;
	/// the edit copy and commit logic skip such fields.
	/// </summary>
	internal class ColumnInfo3 : MarshalByRefObject
	{
		internal string name;
		internal int position;
		internal int size;
		internal int precision;
		internal int scale;
		internal int flags;
		internal OracleDbType dbType;
		internal ObjectTypeInfo nestedSchema;
		internal OracleValueConverter typeHandler;
		internal short direction;
		internal short rank;
		internal short order;
		internal bool isNullable;
		internal ColumnInfo3() {}

		#region Properties

		public string GetName()
		{
			return this.name;
		}

		public OracleDbType GetDbType()
		{
			return this.dbType;
		}

		public int GetPrecision()
		{
			return this.precision;
		}

		public int GetScale()
		{
			return this.scale;
		}

		public ObjectTypeInfo GetNestedSchema()
		{
			return this.nestedSchema;
		}

		/// <summary>
		/// Composite fields report their nested schema's name; other fields report a name derived
		/// from dbType.
		/// </summary>
		public string GetTypeName()
		{
			if (this.nestedSchema == null)
				return NameUtil.a(this.dbType);
			return this.nestedSchema.d();
		}

		#endregion
	}

	internal class ValuePropertyDescriptor : PropertyDescriptor
	{
		private Type propertyType;
		private string propertyName;
		public ValuePropertyDescriptor(Type type, string name) : base(name, (Attribute[])null)
		{
			this.propertyName = name;
			this.propertyType = type;
		}

		#region PropertyDescriptor Members

		public override bool CanResetValue(object component)
		{
			return false;
		}

		/// <summary>
		/// A RowSource component whose DataRow is null yields null. For a dotted name, only the
		/// part before the first dot selects the column: for "A.B", column A is read. The raw value
		/// is then converted by the row's OracleDataTable, using this descriptor.
		/// </summary>
		public override object GetValue(object component)
		{
			if (component is ListBindingItem)
			{
				return ((ListBindingItem)component).GetPropertyValue(this);
			}
			else if (component is Devart.Common.RowSource)
			{
				Devart.Common.RowSource row = (Devart.Common.RowSource)component;
				DataRow dataRow = row.p();
				if (dataRow == null)
					return null;

				int dotIndex = propertyName.IndexOf('.');
				string columnName;
				if (dotIndex >= 0)
					columnName = propertyName.Substring(0, dotIndex);
				else
					columnName = propertyName;

				object val = dataRow[columnName];
				val = ((OracleDataTable)dataRow.Table).GetPropertyValue(val, this.propertyType, (IEditableObject)row, this);
				return val;
			}
			return null;
		}

		/// <summary>
		/// For a dotted name such as "A.B", column A is resolved through GetBoundValue and field B
		/// is set on it. If the bound value is not an ObjectValue, the write is silently dropped.
		/// An undotted name is written to the row directly.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			if (component is ListBindingItem)
			{
				((ListBindingItem)component).SetPropertyValue(this, value);
			}
			else if (component is Devart.Common.RowSource)
			{
				Devart.Common.RowSource row = (Devart.Common.RowSource)component;
				DataRow dataRow = row.p();
				if (dataRow == null)
					return;

				int dotIndex = propertyName.IndexOf('.');
				if (dotIndex >= 0)
				{
					string columnName = propertyName.Substring(0, dotIndex);
					string fieldName = propertyName.Substring(dotIndex + 1);
					object val = dataRow[columnName];
					if (((OracleDataTable)row.p().Table).GetBoundValue(row, val, this) is ObjectValue valueToObject)
					{
						valueToObject.b(fieldName, value);
					}
				}
				else
				{
					row.a(this.propertyName, value);
				}
			}
		}

		public override void ResetValue(object component)
		{
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override Type PropertyType
		{
			get { return propertyType; }
		}

		public override Type ComponentType
		{
			// The component type is reported as ObjectValue whatever the component actually is.
			get { return typeof(ObjectValue); }
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
		#endregion
	}

	/// <summary>
	/// Wraps another descriptor and turns composite values into bindable wrappers. The component
	/// passed in becomes the wrapper's parent, which routes its edits back through that component.
	/// </summary>
	internal class NestedPropertyDescriptor : PropertyDescriptor
	{
		internal PropertyDescriptor innerDescriptor;
		internal ObjectTypeInfo schema;
		public NestedPropertyDescriptor(PropertyDescriptor inner, ObjectTypeInfo schema) : base(inner.Name, (Attribute[])null)
		{
			this.innerDescriptor = inner;
			this.schema = schema;
		}

		#region PropertyDescriptor Members

		public override bool CanResetValue(object component)
		{
			return this.innerDescriptor.CanResetValue(component);
		}

		/// <summary>
		/// A new wrapper is created on each read. The component must implement IEditableObject,
		/// since it becomes the wrapper's parent. DBNull is mapped to null for binding.
		/// </summary>
		public override object GetValue(object component)
		{
			object value = this.innerDescriptor.GetValue(component);
			if (value is TableValue)
				return new TableTypeDescriptor((TableValue)value, this.schema, (IEditableObject)component, this);
			if (value is ArrayValue)
				return new OracleRowList((ArrayValue)value, this.schema, (IEditableObject)component, this);
			if (value is ObjectValue)
				return new ListBindingItem(value, this.schema, (IEditableObject)component, this);
			if (value == DBNull.Value)
				return null;
			return value;
		}

		/// <summary>
		/// Unwraps the bindable wrappers before passing the value on: list wrappers give their
		/// rows, and an item gives its current value, including uncommitted edits.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			if (value is TableTypeDescriptor)
				this.innerDescriptor.SetValue(component, ((TableTypeDescriptor)value).GetRows());
			else if (value is OracleRowList)
				this.innerDescriptor.SetValue(component, ((OracleRowList)value).GetRows());
			else if (value is ListBindingItem)
				this.innerDescriptor.SetValue(component, ((ListBindingItem)value).GetCurrentValue());
			else
				this.innerDescriptor.SetValue(component, value);
		}

		public override void ResetValue(object component)
		{
			this.innerDescriptor.ResetValue(component);
		}

		public override bool IsReadOnly
		{
			get { return this.innerDescriptor.IsReadOnly; }
		}

		public override Type PropertyType
		{
			// The property type is reported as ListBindingItem even when the value returned is a
			// table descriptor or a row list.
			get { return typeof(ListBindingItem); }
		}

		public override Type ComponentType
		{
			get { return this.innerDescriptor.ComponentType; }
		}

		public override bool ShouldSerializeValue(object component)
		{
			return this.innerDescriptor.ShouldSerializeValue(component);
		}
		#endregion
	}
}
