/*
 * Extends DataSet so that its tables are Devart DbDataTable objects, and lets WinForms controls
 * bind to those tables and follow their current row. DbDataSet gives each new table its owner and
 * suspend state, runs prepare, clear and commit over all tables with constraints relaxed, and
 * rebuilds any plain tables that an XML read leaves behind. DataViewManagerListAdapter is the
 * set's list for binding and is created lazily. It forwards to the default view manager but raises
 * its own ListChanged and describes DbDataTable tables with its own descriptors. ControlBinding
 * watches one DbDataTable's list and a control's currency manager, and calls a callback when the
 * current row's key columns change.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using Devart.Data;

namespace Devart.Common
{
	#region DataSet

	/// <summary>
	/// Owner, connection, name and suspend state live here, and each setter pushes its change down
	/// to the DbDataTable members where needed; table-level work is handed to each DbDataTable.
	/// </summary>
	public abstract class DbDataSet : System.Data.DataSet, IListSource, ISupportInitialize
	{
		/// <summary>
		/// Created on the first IListSource.GetList call and reused after that; stays null until
		/// then, so schema changes have no list to reset.
		/// </summary>
		private DataViewManagerListAdapter iListSource;
		/// <summary>
		/// The owner object. It is passed to every DbDataTable and decides whether the set is
		/// registered in GlobalComponentsCache.
		/// </summary>
		private object m_data_source;
		private bool m_bInitializing;
		private CollectionChangeEventHandler collectionChanged;
		private DbConnection m_dbconn;
		/// <summary>
		/// Lock object created lazily by GetSyncRoot.
		/// </summary>
		private object dataSetInitializer;
		/// <summary>
		/// Name used only while the set has no Site; SetFallbackName never stores null here.
		/// </summary>
		private string m_server_name = string.Empty;

		/// <summary>
		/// Both constructors subscribe the same schema and relation handlers, so sets made by Clone
		/// or by deserialization also react to table and relation changes.
		/// </summary>
		public DbDataSet()
		{
			collectionChanged = new CollectionChangeEventHandler(this.SchemaChanged);
			this.Tables.CollectionChanged += collectionChanged;
			this.Relations.CollectionChanged += new CollectionChangeEventHandler(this.RelationsSchemaChanged);
		}

		public DbDataSet(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, bool ConstructSchema)
			: base(info, context, ConstructSchema)
		{
			collectionChanged = new CollectionChangeEventHandler(this.SchemaChanged);
			this.Tables.CollectionChanged += collectionChanged;
			this.Relations.CollectionChanged += new CollectionChangeEventHandler(this.RelationsSchemaChanged);
		}

		/// <summary>
		/// The cache removal uses the same test as SetOwner's registration, so a set that was added
		/// to GlobalComponentsCache is removed from it on dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.Tables.CollectionChanged -= collectionChanged;
			}

			base.Dispose(disposing);

			if (GetOwner() != null && !DesignMode)
				GlobalComponentsCache.Remove(this);
		}

		#region SuppressDataRelationSchema

		/// <summary>
		/// When a relation is added, every unsited column of a sited DbDataTable child or parent
		/// table is added to that table's container. The name joins the table's site name and the
		/// column name: site "orders" with column "id" gives "orders_id". Columns that already have
		/// a site are skipped, so a second relation does not add them again.
		/// </summary>
		private void RelationsSchemaChanged(object sender, CollectionChangeEventArgs e)
		{
			DataRelation rel = e.Element as DataRelation;

			if (e.Action == CollectionChangeAction.Add && rel != null)
			{
				// The child and parent table are checked separately; either may be a plain
				// DataTable or unsited, and is then skipped.
				DbDataTable tbl = rel.ChildTable as DbDataTable;

				if (tbl != null && tbl.Site != null && tbl.Site.Container != null)
				{
					for (int i = 0; i < tbl.GetColumns().Count; i++)
					{
						DataColumn col = tbl.GetColumns()[i];

						if (col != null && col.Site == null)
							tbl.Site.Container.Add(col, tbl.Site.Name + "_" + col.ColumnName);
					}
				}

				tbl = rel.ParentTable as DbDataTable;

				if (tbl != null && tbl.Site != null && tbl.Site.Container != null)
				{
					for (int i = 0; i < tbl.GetColumns().Count; i++)
					{
						DataColumn col = tbl.GetColumns()[i];

						if (col != null && col.Site == null)
							tbl.Site.Container.Add(col, tbl.Site.Name + "_" + col.ColumnName);
					}
				}
			}
		}
        #endregion

        #region IListSource Members

        bool IListSource.ContainsListCollection
        {
            get { return true; }
        }

        IList IListSource.GetList()
        {
            // The adapter wraps DefaultViewManager as it is at the first call; later calls return
            // the same adapter.
            if (iListSource == null)
            {
                iListSource = new DataViewManagerListAdapter(DefaultViewManager);
            }
            return iListSource;
        }
        #endregion

        #region Schema change handling

        /// <summary>
        /// A newly added DbDataTable table takes the set's current owner. Any change to the table
        /// collection then resets bound lists.
        /// </summary>
        private void SchemaChanged(object sender, CollectionChangeEventArgs e)
		{
			// Only additions are handled here, so a table removed from the set keeps the owner it
			// had.
			if (e.Action == CollectionChangeAction.Add)
			{
				DbDataTable table = e.Element as DbDataTable;

				if (table != null)
					table.SetOwner(this.GetOwner());
			}

			// A Reset with index 0 makes bound controls reread the whole table list, and the
			// adapter drops its cached descriptors.
			if (iListSource != null)
				iListSource.RaiseListChanged(sender, new ListChangedEventArgs(ListChangedType.Reset, 0));
		}

		#endregion

		#region Data manipulations methods
		public void PrepareTables()
		{
			// Constraints are off during the loop so a partly prepared table cannot fail a
			// constraint check. Restoring true in finally makes DataSet check all constraints
			// again, which can throw ConstraintException if the data now breaks one.
			bool oldEnforceConstraints = this.EnforceConstraints;
			try
			{
				this.EnforceConstraints = false;

				// Tables are prepared from the last index down to index 0; plain DataTable tables
				// are skipped.
				for (int i = Tables.Count - 1; i >= 0; i--)
				{
					DbDataTable table = Tables[i] as DbDataTable;
					if (table != null)
						table.Prepare();
				}
			}
			finally
			{
				this.EnforceConstraints = oldEnforceConstraints;
			}
		}

		public void ClearTables()
		{
			bool oldEnforceConstraints = this.EnforceConstraints;
			try
			{
				this.EnforceConstraints = false;

				// DbDataTable tables clear through ClearData; any other table uses
				// DataTable.Clear.
				for (int i = 0; i < Tables.Count; i++)
				{
					DataTable table = Tables[i];
					DbDataTable dbtable = table as DbDataTable;
					if (dbtable != null)
						dbtable.ClearData();
					else
						table.Clear();
				}
			}
			finally
			{
				this.EnforceConstraints = oldEnforceConstraints;
			}
		}

		public void CommitTables()
		{
			bool oldEnforceConstraints = this.EnforceConstraints;
			try
			{
				this.EnforceConstraints = false;

				int idx = 0;
				// The count is read once before the loop, so the loop covers the tables that
				// existed when it started.
				int count = Tables.Count;
				while (idx < count)
				{
					DbDataTable table = Tables[idx] as DbDataTable;
					if (table != null)
						table.Commit();
					++idx;
				}
			}
			finally
			{
				this.EnforceConstraints = oldEnforceConstraints;
			}
		}

		#endregion Data manipulation methods

		/// <summary>
		/// DataSet.Clone copies the schema, not the rows. Table i of this set is paired with table
		/// i of the clone, which must also be a DbDataTable or the cast throws. The clone shares
		/// this set's connection object.
		/// </summary>
		override public DataSet Clone()
		{
			// DataSet.Clone builds the new instance through the runtime type, so the cast holds
			// for derived sets, and their constructor hooks up the schema handlers again.
			DbDataSet cln = (DbDataSet)base.Clone();
			for (int i = 0; i < cln.Tables.Count; i++)
			{
				DbDataTable table = Tables[i] as DbDataTable;
				if (table != null)
				{
					// Pairing by index relies on the clone having the same table order as this
					// set.
					table.Cloned((DbDataTable)cln.Tables[i]);
				}
			}

			cln.SetConnection(this.GetConnection());
			return cln;
		}

		/// <summary>
		/// Walks the accessor chain from startIndex and returns the DbDataTable it ends on, with
		/// lastIndex set to the last accessor consumed. Null with -1 means no table could be
		/// resolved. Only the first step starts from a null master, and that accessor must be a
		/// ChildListPropertyDescriptor.
		/// </summary>
		internal DbDataTable ResolveTable(DbDataTable master, PropertyDescriptor[] listAccessors, int startIndex, out int lastIndex)
		{
			// The chain is used up. Example: three accessors with startIndex 3 give lastIndex 2
			// and return the master reached so far.
			if (listAccessors.Length < (startIndex + 1))
			{
				lastIndex = listAccessors.Length - 1;
				return master;
			}

			PropertyDescriptor pd = listAccessors[startIndex];

			if (master == null)
			{
				if (pd is ChildListPropertyDescriptor)
				{
					// The value from GetRelation becomes the master for the next accessor.
					return ResolveTable(((ChildListPropertyDescriptor)pd).GetRelation(), listAccessors, startIndex + 1, out lastIndex);
				}

				// There is not any relation
				lastIndex = -1;
				return null;
			}

			// A NavigationProperty with a relation moves to that relation's child table. Example:
			// [ChildList, Nav with relation, Nav without relation] goes to the relation's table,
			// then the child table, then stops at the third accessor with lastIndex 1.
			if (pd is NavigationProperty && ((NavigationProperty)pd).GetRelation() != null)
			{
				return ResolveTable((DbDataTable)(((NavigationProperty)pd).GetRelation().ChildTable), listAccessors, startIndex + 1, out lastIndex);
			}

			// A NavigationProperty without a relation ends the walk on the current master;
			// lastIndex points at the accessor before it, so the caller passes this accessor and
			// the ones after it to the table.
			if (pd is NavigationProperty)
			{
				lastIndex = startIndex - 1;
				return master;
			}

			// There is not any relation
			lastIndex = -1;
			return null;

		}

		#region ReadXml
		/// <summary>
		/// Each overload calls DataSet.ReadXml with the same arguments, then converts the tables
		/// the read created, and returns the read mode DataSet reported.
		/// </summary>
		public XmlReadMode ReadXmlData(System.IO.Stream stream)
		{
			XmlReadMode result = base.ReadXml(stream);
			FixTablesAfterRead();
			return result;
		}

		public XmlReadMode ReadXmlData(string fileName)
		{
			XmlReadMode result = base.ReadXml(fileName);
			FixTablesAfterRead();
			return result;
		}

		public XmlReadMode ReadXmlData(System.IO.TextReader reader)
		{
			XmlReadMode result = base.ReadXml(reader);
			FixTablesAfterRead();
			return result;
		}

		public XmlReadMode ReadXmlData(System.Xml.XmlReader reader)
		{
			XmlReadMode result = base.ReadXml(reader);
			FixTablesAfterRead();
			return result;
		}

		public XmlReadMode ReadXmlData(System.IO.Stream stream, XmlReadMode mode)
		{
			XmlReadMode result = base.ReadXml(stream, mode);
			FixTablesAfterRead();
			return result;
		}

		public XmlReadMode ReadXmlData(string fileName, XmlReadMode mode)
		{
			XmlReadMode result = base.ReadXml(fileName, mode);
			FixTablesAfterRead();
			return result;
		}

		public XmlReadMode ReadXmlData(System.IO.TextReader reader, XmlReadMode mode)
		{
			XmlReadMode result = base.ReadXml(reader, mode);
			FixTablesAfterRead();
			return result;
		}

		public XmlReadMode ReadXmlData(System.Xml.XmlReader reader, XmlReadMode mode)
		{
			XmlReadMode result = base.ReadXml(reader, mode);
			FixTablesAfterRead();
			return result;
		}

		/// <summary>
		/// Runs after every ReadXmlData overload. When the read left any plain DataTable, every
		/// table is rebuilt through CreateTable so the set holds only DbDataTable tables. When all
		/// tables are already DbDataTable, nothing changes.
		/// </summary>
		private void FixTablesAfterRead()
		{
			// One plain table is enough to trigger the rebuild, and then every table is recreated,
			// including the ones that were already DbDataTable.
			bool fix = false;
			for (int i = 0; i < Tables.Count; i++)
			{
				if (!(Tables[i] is DbDataTable))
				{
					fix = true;
					break;
				}
			}
			if (!fix)
				return;

			DataTable[] tables = new DataTable[Tables.Count];
			DataRelation[] relations = new DataRelation[Relations.Count];
			ArrayList[] constraints = new ArrayList[Tables.Count];
			System.Collections.Generic.Dictionary<UniqueConstraint, bool> uniqueConstraintsPrimaryKeys = new System.Collections.Generic.Dictionary<UniqueConstraint, bool>();

			// Relations come off first and foreign keys next, because DataSet refuses to remove a
			// table or constraint that a relation or foreign key still depends on.
			Relations.CopyTo(relations, 0);
			Relations.Clear();

			for (int i = 0; i < Tables.Count; i++)
			{
				tables[i] = Tables[i];
				constraints[i] = new ArrayList();

				for (int j = 0; j < Tables[i].Constraints.Count; j++)
				{
					if (Tables[i].Constraints[j] is ForeignKeyConstraint)
					{
						constraints[i].Add((ForeignKeyConstraint)Tables[i].Constraints[j]);
						// The j-- keeps the index on the next constraint after RemoveAt shifts the
						// rest down.
						Tables[i].Constraints.RemoveAt(j--);
					}
				}
			}
			for (int i = 0; i < Tables.Count; i++)
			{
				foreach (Constraint constr in Tables[i].Constraints)
				{
					constraints[i].Add(constr);
					if (constr is UniqueConstraint)
					{
						// IsPrimaryKey is read before the constraints are cleared, so the rebuilt
						// constraint can get the same flag.
						uniqueConstraintsPrimaryKeys.Add((UniqueConstraint)constr, ((UniqueConstraint)constr).IsPrimaryKey);
					}
				}
				Tables[i].Constraints.Clear();
			}
			// The old tables are kept in the tables array; only their rows, names and schema are
			// read after this.
			Tables.Clear();

			for (int i = 0; i < tables.Length; i++)
			{
				// CreateTable must return a new DbDataTable; the base version throws, which ends
				// the rebuild after the old tables have already been removed.
				DbDataTable newTable = CreateTable();
				DbDataTable.TableCopy(tables[i], newTable);
				// BeginLoadData turns off notifications, index upkeep and constraints while rows
				// are copied; EndLoadData runs in finally even if an Add throws.
				newTable.BeginLoadData();
				DataTable dt = tables[i];
				try
				{
					foreach (DataRow row in dt.Rows)
					{
						// Rows are added from their current values, so every copied row enters the
						// new table in the Added state.
						newTable.Rows.Add(row.ItemArray);
					}
				}
				finally
				{
					newTable.EndLoadData();
				}
				// Tables are added back in their old order, so index i still stands for the same
				// table in the constraints array.
				Tables.Add(newTable);
			}

			//fix constraints
			for (int i = 0; i < Tables.Count; i++)
			{
				// Unique constraints are rebuilt before foreign keys, because a foreign key needs
				// a matching unique key on its parent columns.
				for (int j = 0; j < constraints[i].Count; j++)
				{
					if (constraints[i][j] is UniqueConstraint)
					{
						UniqueConstraint constr = (UniqueConstraint)constraints[i][j];
						DataColumn[] columns = new DataColumn[constr.Columns.Length];
						for (int k = 0; k < columns.Length; k++)
						{
							// Columns are looked up by name, so TableCopy must keep the column and
							// table names.
							columns[k] = Tables[i].Columns[constr.Columns[k].ColumnName];
						}
						UniqueConstraint newUniqueConstraint = new UniqueConstraint(constr.ConstraintName, columns, uniqueConstraintsPrimaryKeys[constr]);
						foreach (object key in constr.ExtendedProperties.Keys)
						{
							newUniqueConstraint.ExtendedProperties.Add(key, constr.ExtendedProperties[key]);
						}
						Tables[i].Constraints.Add(newUniqueConstraint);
						// Rebuilt unique constraints are removed from the list, which leaves only
						// foreign keys for the next pass.
						constraints[i].RemoveAt(j--);
					}
				}
			}
			for (int i = 0; i < Tables.Count; i++)
			{
				foreach (Constraint constr in constraints[i])
				{
					if (constr is ForeignKeyConstraint)
					{
						ForeignKeyConstraint fkConstr = (ForeignKeyConstraint)constr;
						DataColumn[] columns = new DataColumn[fkConstr.Columns.Length];
						for (int j = 0; j < columns.Length; j++)
						{
							// Tables are looked up by the old table names, so this works only if
							// each rebuilt table kept its name.
							columns[j] = Tables[fkConstr.Table.TableName].Columns[fkConstr.Columns[j].ColumnName];
						}
						DataColumn[] parrentColumns = new DataColumn[fkConstr.RelatedColumns.Length];
						for (int j = 0; j < parrentColumns.Length; j++)
						{
							parrentColumns[j] = Tables[fkConstr.RelatedTable.TableName].Columns[fkConstr.RelatedColumns[j].ColumnName];
						}
						// Rules and extended properties are copied onto the new constraint; the
						// constraint is then added to table i, the table it was taken from.
						ForeignKeyConstraint newForeignKeyConstraint = new ForeignKeyConstraint(fkConstr.ConstraintName, parrentColumns, columns);
						newForeignKeyConstraint.AcceptRejectRule = fkConstr.AcceptRejectRule;
						newForeignKeyConstraint.DeleteRule = fkConstr.DeleteRule;
						newForeignKeyConstraint.UpdateRule = fkConstr.UpdateRule;
						foreach (object key in fkConstr.ExtendedProperties.Keys)
						{
							newForeignKeyConstraint.ExtendedProperties.Add(key, fkConstr.ExtendedProperties[key]);
						}
						Tables[i].Constraints.Add(newForeignKeyConstraint);
					}
				}
			}

			for (int i = 0; i < relations.Length; i++)
			{
				DataColumn[] parrentColumns = new DataColumn[relations[i].ParentColumns.Length];
				for (int j = 0; j < relations[i].ParentColumns.Length; j++)
				{
					parrentColumns[j] = Tables[relations[i].ParentTable.TableName].Columns[relations[i].ParentColumns[j].ColumnName];
				}
				DataColumn[] childColumns = new DataColumn[relations[i].ChildColumns.Length];
				for (int j = 0; j < relations[i].ChildColumns.Length; j++)
				{
					childColumns[j] = Tables[relations[i].ChildTable.TableName].Columns[relations[i].ChildColumns[j].ColumnName];
				}
				// Passing false means the relation does not create its own constraints; the ones
				// restored above are used instead. The Nested flag is copied, which matters for
				// how DataSet writes XML.
				DataRelation newRelation = new DataRelation(relations[i].RelationName,
					parrentColumns, childColumns, false);
				newRelation.Nested = relations[i].Nested;
				Relations.Add(newRelation);
			}
		}

		/// <summary>
		/// Derived sets override this to supply their table type; FixTablesAfterRead depends on it.
		/// </summary>
		public virtual DbDataTable CreateTable()
		{
			throw new Exception();
		}

		#endregion ReadXml

		/// <summary>The set's name, owner and connection as properties, over the accessors below.</summary>
		public string Name
		{
			get { return GetName(); }
			set { SetFallbackName(value); }
		}

		public object Owner
		{
			get { return GetOwner(); }
			set { SetOwner(value); }
		}

		public DbConnection Connection
		{
			get { return GetConnection(); }
			set { SetConnection(value); }
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetName()
		{
			// The Site name takes precedence, then the fallback name, then an empty string.
			if (Site != null)
				return Site.Name;
			if (m_server_name != null)
				return m_server_name;
			return string.Empty;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetFallbackName(string value)
		{
			// While the set is sited, a new name is ignored; a null value is stored as an empty
			// string.
			if (Site == null)
				m_server_name = (value == null) ? string.Empty : value;

		}
		[System.Runtime.CompilerServices.SpecialName]
		public object GetOwner()
		{
			return m_data_source;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetOwner(object value)
		{
            // Tables are updated only when the owner really changes. A table that already has the
            // new owner is not set again.
            if (m_data_source != value)
            {
                for (int i = 0; i < Tables.Count; i++)
                {
                    DbDataTable table = Tables[i] as DbDataTable;
                    if (table != null && table.GetOwner() != value)
                        table.SetOwner(value);
                }
            }
			// The set is removed from GlobalComponentsCache under the old owner and added again
			// under the new one, so setting the same owner removes and re-adds it. Null owners and
			// design mode skip the cache.
			if (m_data_source != null && !DesignMode)
				GlobalComponentsCache.Remove(this);

			m_data_source = value;

			if (m_data_source != null && !DesignMode)
				GlobalComponentsCache.Add(this);
		}
		[System.Runtime.CompilerServices.SpecialName]
		protected internal bool IsSuspended()
		{
			return m_bInitializing;
		}
		[System.Runtime.CompilerServices.SpecialName]
		protected internal void SetSuspended(bool value)
		{
			// New tables added later get the owner through SchemaChanged, but not this flag.
			m_bInitializing = value;

			// The flag cascades so the set and its DbDataTable tables stay suspended together.
			for (int i = 0; i < Tables.Count; i++)
			{
				DbDataTable table = Tables[i] as DbDataTable;

				if (table != null)
					table.SetSuspended(value);
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		public DbConnection GetConnection()
		{
			return m_dbconn;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetConnection(DbConnection value)
		{
			m_dbconn = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public System.Data.SerializationFormat GetRemotingFormat()
		{
			return RemotingFormat;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetRemotingFormat(System.Data.SerializationFormat value)
		{
			RemotingFormat = value;
		}
		protected override bool ShouldSerializeRelations()
		{
			// Relations and tables are written out only when there is at least one of them.
			if (Relations == null)
				return true;
			else
				return (Relations.Count != 0);
		}
		protected override bool ShouldSerializeTables()
		{
			if (Tables == null)
				return true;
			else
				return (Tables.Count != 0);
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal object GetSyncRoot()
		{
			// The lock object is created on first use and then the same object is returned on
			// every call.
			if (dataSetInitializer == null)
				dataSetInitializer = new object();

			return dataSetInitializer;
		}

		#region ISupportInitialize Members

		void ISupportInitialize.BeginInit()
		{
			// The set enters initialization before its tables, and EndInit ends the tables before
			// the set, so the calls nest.
			BeginInit();

			for (int i = 0; i < Tables.Count; i++)
			{
				DbDataTable table = Tables[i] as DbDataTable;
				if (table != null)
					table.BeginInit();
			}
		}

		void ISupportInitialize.EndInit()
		{
			for (int i = 0; i < Tables.Count; i++)
			{
				DbDataTable table = Tables[i] as DbDataTable;
				if (table != null)
					table.EndInit();
			}

			EndInit();
		}

		#endregion
	}
	#endregion

	#region DataViewManagerListAdapter

	/// <summary>
	/// Exposes the default view manager for binding. It forwards every member except ListChanged
	/// and the top-level item properties, which are replaced to describe DbDataTable tables.
	/// </summary>
	internal class DataViewManagerListAdapter : IList, ICollection, IEnumerable, IBindingList, ITypedList
	{
		/// <summary>
		/// Every member except ListChanged and the item properties is passed to the wrapped view
		/// manager.
		/// </summary>
		public DataViewManagerListAdapter(DataViewManager dataViewManager)
		{
			this.dataViewManager = dataViewManager;
		}

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)dataViewManager).GetEnumerator();
		}

		#endregion

		#region ICollection Members

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)dataViewManager).CopyTo(array, index);
		}

		int ICollection.Count
		{
			get { return ((ICollection)dataViewManager).Count; }
		}

		bool ICollection.IsSynchronized
		{
			get { return ((ICollection)dataViewManager).IsSynchronized; }
		}

		object ICollection.SyncRoot
		{
			get { return ((ICollection)dataViewManager).SyncRoot; }
		}

		#endregion

		#region IList Members

		int IList.Add(object value)
		{
			return ((IList)dataViewManager).Add(value);
		}

		void IList.Clear()
		{
			((IList)dataViewManager).Clear();
		}

		bool IList.Contains(object value)
		{
			return ((IList)dataViewManager).Contains(value);
		}

		int IList.IndexOf(object value)
		{
			return ((IList)dataViewManager).IndexOf(value);
		}

		void IList.Insert(int index, object value)
		{
			((IList)dataViewManager).Insert(index, value);
		}

		void IList.Remove(object value)
		{
			((IList)dataViewManager).Remove(value);
		}

		void IList.RemoveAt(int index)
		{
			((IList)dataViewManager).RemoveAt(index);
		}

		bool IList.IsFixedSize
		{
			get { return ((IList)dataViewManager).IsFixedSize; }
		}

		bool IList.IsReadOnly
		{
			get { return ((IList)dataViewManager).IsReadOnly; }
		}

		object IList.this[int index]
		{
			get
			{
				return ((IList)dataViewManager)[index];
			}
			set
			{
				((IList)dataViewManager)[index] = value;
			}
		}

		#endregion

		#region IBindingList Members

		bool IBindingList.AllowEdit
		{
			get { return ((IBindingList)dataViewManager).AllowEdit; }
		}

		bool IBindingList.AllowNew
		{
			get { return ((IBindingList)dataViewManager).AllowNew; }
		}

		bool IBindingList.AllowRemove
		{
			get { return ((IBindingList)dataViewManager).AllowRemove; }
		}

		bool IBindingList.IsSorted
		{
			get { return ((IBindingList)dataViewManager).IsSorted; }
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { return ((IBindingList)dataViewManager).SortDirection; }
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get { return ((IBindingList)dataViewManager).SortProperty; }
		}

		bool IBindingList.SupportsChangeNotification
		{
			get { return ((IBindingList)dataViewManager).SupportsChangeNotification; }
		}

		bool IBindingList.SupportsSearching
		{
			get { return ((IBindingList)dataViewManager).SupportsSearching; }
		}

		bool IBindingList.SupportsSorting
		{
			get { return ((IBindingList)dataViewManager).SupportsSorting; }
		}

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			((IBindingList)dataViewManager).AddIndex(property);
		}

		object IBindingList.AddNew()
		{
			return ((IBindingList)dataViewManager).AddNew();
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			((IBindingList)dataViewManager).ApplySort(property, direction);
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return ((IBindingList)dataViewManager).Find(property, key);
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
			((IBindingList)dataViewManager).RemoveIndex(property);
		}

		void IBindingList.RemoveSort()
		{
			((IBindingList)dataViewManager).RemoveSort();
		}

		/// <summary>
		/// Handlers are kept here and are not attached to the view manager, so they receive only
		/// events sent through RaiseListChanged.
		/// </summary>
		event ListChangedEventHandler IBindingList.ListChanged
		{
			add
			{
				listChanged += value;
			}
			remove
			{
				listChanged -= value;
			}
		}
		#endregion
		internal DataViewManager dataViewManager;
		private ListChangedEventHandler listChanged;

		internal void RaiseListChanged(object sender, ListChangedEventArgs e)
		{
			// The cache is cleared before the handlers check, so even with no subscribers the next
			// GetItemProperties call rebuilds it.
			prop_list = null;
			if (listChanged == null)
				return;
			// An exception thrown by a handler is swallowed, which also stops any handlers after
			// it from being called.
			try
			{
				listChanged(sender, e);
			}
			catch
			{
			}
		}

		private PropertyDescriptorCollection prop_list;

		#region ITypedList Members

		System.ComponentModel.PropertyDescriptorCollection ITypedList.GetItemProperties(System.ComponentModel.PropertyDescriptor[] listAccessors)
		{
			if (listAccessors == null || listAccessors.Length == 0)
			{
				// The top-level list is built once and reused until RaiseListChanged clears it.
				if (prop_list == null)
				{
					PropertyDescriptorCollection props = ((ITypedList)dataViewManager).GetItemProperties(listAccessors);
					prop_list = new PropertyDescriptorCollection(null);

					for (int i = 0; i < props.Count; i++)
					{
						// The view manager's property i is paired with table i, so both must list
						// tables in the same order.
						if (!(dataViewManager.DataSet.Tables[i] is DbDataTable))
						{
							prop_list.Add(props[i]);
						}
						else
						{
							PropertyDescriptor newPDesc = new ChildListPropertyDescriptor(props[i], (DbDataTable)dataViewManager.DataSet.Tables[i]);
							prop_list.Add(newPDesc);
						}
					}
				}
				return prop_list;
			}
			else
			{
				PropertyDescriptorCollection newProps = ((ITypedList)dataViewManager).GetItemProperties(listAccessors);
				// ResolveTable works on the set's own tables, so the view manager's set is
				// expected to be a DbDataSet.
				DbDataTable tbl = ((DbDataSet)dataViewManager.DataSet).ResolveTable(null, listAccessors, 0, out int lastIndex);
				// When no table can be resolved, the view manager's own properties are returned
				// unchanged.
				if (tbl != null)
				{
					PropertyDescriptor[] otherAccessors;
					// Accessors after lastIndex are passed to the resolved table. Example: four
					// accessors with lastIndex 1 copy indexes 2 and 3 into a two-item array; if
					// lastIndex is the last index, null is passed.
					if (lastIndex < listAccessors.Length - 1)//last item in the list
					{
						otherAccessors = new PropertyDescriptor[listAccessors.Length - 1 - lastIndex];
						for (int i = ((lastIndex < 0) ? 0 : lastIndex) + 1; i < listAccessors.Length; i++)
						{
							otherAccessors[i - lastIndex - 1] = listAccessors[i];
						}
					}
					else
					{
						otherAccessors = null;
					}
					return tbl.GetItemProperties(otherAccessors);
				}
				else
					return newProps;
			}
		}

		string ITypedList.GetListName(System.ComponentModel.PropertyDescriptor[] listAccessors)
		{
			return ((ITypedList)dataViewManager).GetListName(listAccessors);
		}

		#endregion
	}
	#endregion

	#region ControlBinding
	/// <summary>
	/// Links a DbDataTable and a control. The table's owner is the key: when the owner is a
	/// Control, its BindingContext gives the currency manager.
	/// </summary>
	internal class ControlBinding : IDisposable
	{
		Control ctrl;
		string[] keyNames;
		IListSource ls;
		/// <summary>
		/// Owner of the bound source, read when it was last attached; Rebind compares it with the
		/// current owner to spot a change.
		/// </summary>
		object lsKeyValue;
		/// <summary>
		/// Key of the row last reported to the callback; the callback fires only when the current
		/// key differs from it.
		/// </summary>
		object lastKeyValue;

		CurrencyManager cm;
		IndexChangedHandler method;

		private ListChangedEventHandler lsChangedHandler;
		private EventHandler cmPositionChanged;
		private EventHandler cmMetadataChanged;

		// Constructor
		public ControlBinding(DbDataTable ms, Control ctrl, IndexChangedHandler method)
		{
			// Position and metadata changes both go to OnCurrencyMgrPositionChanged; current-row
			// changes go to OnControlCurrencyChanged.
			cmPositionChanged = new EventHandler(this.OnCurrencyMgrPositionChanged);
			cmMetadataChanged = new EventHandler(this.OnCurrencyMgrPositionChanged);
			lsChangedHandler = new ListChangedEventHandler(this.OnChanged);

			this.method = method;
			this.ctrl = ctrl;
			SetDataSource(ms);
		}

		// Make sure we remove event handler on Dipose
		void IDisposable.Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Clearing the callback first means a Rebind during detach cannot call it.
			method = null;
			DetachControlCurrencyHandler();
			if (ls != null)
				DetachListChanged(lsChangedHandler);
		}

		~ControlBinding()
		{
			Dispose(false);
		}

		private bool HasContrl()
		{
			// A missing, disposed or unusable control unhooks the currency manager events.
			if (ctrl == null || ctrl.IsDisposed)
			{
				DetachControlCurrencyHandler();
				return false;
			}
			if (!CanUsing())
			{
				DetachControlCurrencyHandler();
				return false;
			}

			return true;
		}

		private void OnCurrencyMgrPositionChanged(object sender, EventArgs e)
		{
		}

		private void DetachControlCurrencyHandler()
		{
			if (cm != null)
			{
				cm.CurrentChanged -= new EventHandler(this.OnControlCurrencyChanged);
				cm.PositionChanged -= cmPositionChanged;
				cm.MetaDataChanged -= cmMetadataChanged;
			}
		}

		private object GetCurrentKeyValue()
		{
			object result = null;
			// No key is produced when there is no current position, no key names, or the current
			// item is not a DataRowView.
			if (cm != null && cm.Position >= 0 && keyNames != null && keyNames.Length > 0)
			{
				DataRowView dbrow = cm.Current as DataRowView;
				if (dbrow != null)
				{
					DataRow row = dbrow.Row;

					// One key column gives the value itself; several give an array. Example: keys
					// "a" and "b" give [row["a"], row["b"]].
					if (keyNames.Length > 1)
						result = new object[keyNames.Length];

					for (int i = 0; i < keyNames.Length; i++)
					{
						if (keyNames.Length > 1)
							((object[])result)[i] = row[keyNames[i]];
						else
							result = row[keyNames[i]];
					}
				}
			}
			return result;
		}

		private bool AreEqual(object ob1, object ob2)
		{
			if (ob1 == null && ob2 == null)
				return true;

			if (ob1 == null || ob2 == null)
				return false;

			// Both values being DBNull counts as equal.
			if (ob1 == DBNull.Value && ob2 == DBNull.Value)
				return true;

			object[] aob1 = ob1 as object[];
			object[] aob2 = ob2 as object[];
			// Arrays are equal when lengths match and each pair of items passes object.Equals, so
			// [1, "x"] equals a different array holding [1, "x"].
			if (aob1 != null && aob2 != null)
			{
				if (aob1.Length != aob2.Length)
					return false;
				for (int i = 0; i < aob1.Length; i++)
				{
					if (!object.Equals(aob1[i], aob2[i]))
						return false;
				}
				return true;
			}

			return ob1.Equals(ob2);
		}

		public void Rebind()
		{
			// When the table's owner has changed since the source was attached, the source is
			// attached again.
			if (ls != null && GetList(ls) != lsKeyValue)
				SetDataSource(ls);
			if (ctrl != null && CanUsing())
			{
				// Handlers are removed before they are added, so repeated Rebind calls do not
				// subscribe twice.
				DetachControlCurrencyHandler();
				cm = GetCurrencyManager();
				if (cm != null)
				{
					cm.CurrentChanged += new EventHandler(this.OnControlCurrencyChanged);
					cm.PositionChanged += cmPositionChanged;
					cm.MetaDataChanged += cmMetadataChanged;
				}
				object value;
				if (method != null)
				{
					value = GetCurrentKeyValue();
					// The callback gets the source and position only when the key changed. A null
					// cm here would throw, which can happen only if a usable source gives no
					// currency manager.
					if (!AreEqual(value, lastKeyValue))
					{
						lastKeyValue = value;
						method(ls, cm.Position);
					}
				}
			}
			else
			{
				// When unusable, the remembered key is cleared, so the next usable Rebind reports
				// the current row even if it has not changed.
				lastKeyValue = null;
				DetachControlCurrencyHandler();
			}
		}

		private void OnControlCurrencyChanged(object sender, EventArgs e)
		{
			HasContrl();
			Rebind();
		}

		private void OnChanged(object sender, ListChangedEventArgs e)
		{
			bool doIt = false;

			switch (e.ListChangedType)
			{
				case ListChangedType.Reset:
				// A reset or a deletion can move the current row, so these always rebind.
				case ListChangedType.ItemDeleted:
					doIt = true;
					break;
				case ListChangedType.ItemAdded:
				case ListChangedType.ItemChanged:
					// An added or changed item matters only at the current position.
					if (cm != null && e.NewIndex == cm.Position)
						doIt = true;
					break;
				case ListChangedType.PropertyDescriptorChanged:
					// A descriptor change rebinds only when its name matches a key column,
					// ignoring case.
					if (e.PropertyDescriptor != null)
						for (int i = 0; i < keyNames.Length; i++)
						{
							if (string.Compare(e.PropertyDescriptor.Name, keyNames[i], true) == 0)
							{
								doIt = true;
								break;
							}
						}
					break;
			}

			if (doIt)
				Rebind();
		}

		[System.Runtime.CompilerServices.SpecialName]
		internal object GetDataSourceKey()
		{
			return lsKeyValue;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string[] GetColumnNames()
		{
			return keyNames;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetColumnNames(string[] value)
		{
			keyNames = value;
			GetCurrentKeyValue();
		}

		private static object GetList(IListSource lists)
		{
			// Only a DbDataTable has an owner; for any other source the key is null.
			DbDataTable ms = lists as DbDataTable;
			if (ms != null)
			{
				return ms.GetOwner();
			}
			return null;
		}

		private bool CanUsing()
		{
			// A currency manager provider is always usable. Otherwise the owner must be a Control
			// that is not disposed; any other owner is not usable.
			if (ls is ICurrencyManagerProvider)
				return true;

			if (ls == null || !(lsKeyValue is Control) || ((Control)lsKeyValue).IsDisposed)
				return false;

			return true;
		}

		private CurrencyManager GetCurrencyManager()
		{
			// A currency manager provider is used first; otherwise the owner control's
			// BindingContext is asked for this source's manager.
			ICurrencyManagerProvider prov = ls as ICurrencyManagerProvider;
			if (prov != null)
				return prov.CurrencyManager;

			if (ls != null && lsKeyValue is Control)
				return (CurrencyManager)((Control)lsKeyValue).BindingContext[ls];

			return null;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetDataSource(IListSource value)
		{
			// The source is attached again when it is a different object, or when it is the same
			// table but its owner changed.
			if (ls != value || (value != null && GetList(value) != lsKeyValue))
			{
				// The old source is detached before ls is replaced, so the handler comes off the
				// list it was added to.
				DetachListChanged(lsChangedHandler);
				ls = value;
				lsKeyValue = null;

				if (value != null)
					lsKeyValue = GetList(value);

				AttachListChanged(lsChangedHandler);
				Rebind();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetControl(object value)
		{
			// Any value that is not a Control sets the control to null, and the binding rebinds
			// only when the control actually changes.
			if (ctrl != (value as Control))
			{
				ctrl = (value as Control);
				Rebind();
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetPosition()
		{
			if (cm != null)
				return cm.Position;

			// -1 means no currency manager has been obtained.
			return -1;
		}

		[System.Runtime.CompilerServices.SpecialName]
		private void AttachListChanged(ListChangedEventHandler handler)
		{
			if (ls == null)
				return;

			// A DbDataTable is watched through the list from its IListSource.GetList, and a
			// DataListSource directly. Other sources get no list notifications.
			DbDataTable table = ls as DbDataTable;
			if (table != null)
			{
				((IBindingList)((IListSource)table).GetList()).ListChanged += handler;
				return;
			}

			DataView view = ls as DataView;
			if (view != null)
			{
				view.ListChanged += handler;
				return;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		private void DetachListChanged(ListChangedEventHandler handler)
		{
			if (ls == null)
				return;

			// This mirrors AttachListChanged, so the handler is removed from the same kind of list
			// it was added to.
			DbDataTable table = ls as DbDataTable;
			if (table != null)
			{
				((IBindingList)((IListSource)table).GetList()).ListChanged -= handler;
				return;
			}

			DataView view = ls as DataView;
			if (view != null)
			{
				view.ListChanged -= handler;
				return;
			}
		}
	}

    #endregion
}
