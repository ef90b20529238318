using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// How DbDataTable fills, updates and binds its rows, step by step, each step a member that the
  /// provider's table overrides: the adapter (ConfigureAdapter), the reader of the select
  /// (FillFromCommand), the columns (ReadSchema, FetchSchemaTable, FillColumnInfo), the values of
  /// each row (CreateRowValues, CopyFieldValue, IsObjectType/CreateObjectValue), the rows written
  /// (UpdateObjectRows, ResetObjectColumns, InitializeRowObjects, FillEmptyObjects) and the
  /// properties that binding shows (BuildItemProperties, AddColumnProperties, GetBindingType,
  /// CreateNestedValue, ExtractValue), whose rows reach them as RowSource.
  /// </summary>
  public abstract partial class DbDataTable
  {
    protected DbDataAdapterWithParamLiterals innerOracleAdapter;
    protected DbCommandBuilder innerCommandBuilder;
    protected DbCommand innerSelect;
    protected bool innerSetAllValues;
    /// <summary>The reader being read by Fill; null outside it.</summary>
    protected IDataReader innerReader;
    /// <summary>The select's schema table, read once per fill (FetchSchemaTable).</summary>
    protected DataTable schemaTable;
    /// <summary>The column index (int) of each reader ordinal; -1 or no entry for an ordinal with no column.</summary>
    protected Hashtable schemaIndexes;
    /// <summary>The default view's properties of the columns, as the last BuildItemProperties read them.</summary>
    protected PropertyDescriptorCollection metaDataCollection;
    private MissingSchemaAction missingSchemaAction = MissingSchemaAction.AddWithKey;

    /// <summary>What a fill does with a column of the select that the table lacks; AddWithKey also takes keys, uniqueness, read-only and null settings.</summary>
    [DefaultValue(MissingSchemaAction.AddWithKey)]
    public MissingSchemaAction MissingSchemaAction
    {
      get { return missingSchemaAction; }
      set { missingSchemaAction = value; ResetAdapter(); }
    }

    /// <summary>Whether the current fill has mapped the reader's ordinals to columns.</summary>
    protected bool HasSchemaInfo
    {
      get { return schemaIndexes != null; }
    }

    /// <summary>The behavior the select's reader is opened with: KeyInfo when keys are taken.</summary>
    protected CommandBehavior InternalGetCommandBehavior()
    {
      return missingSchemaAction == MissingSchemaAction.AddWithKey ? CommandBehavior.KeyInfo : CommandBehavior.Default;
    }

    /// <summary>Sets the adapter (innerOracleAdapter, made by the provider's override) to this table's commands and settings.</summary>
    protected virtual void ConfigureAdapter()
    {
      innerOracleAdapter.SelectCommand = innerSelect;
      innerOracleAdapter.InsertCommand = insertCommand;
      innerOracleAdapter.UpdateCommand = updateCommand;
      innerOracleAdapter.DeleteCommand = deleteCommand;
      innerOracleAdapter.MissingSchemaAction = missingSchemaAction;
      innerOracleAdapter.ReturnProviderSpecificTypes = returnProviderSpecificTypes;
      if (innerCommandBuilder == null)
        return;
      if (!quoted)
      {
        innerCommandBuilder.QuotePrefix = string.Empty;
        innerCommandBuilder.QuoteSuffix = string.Empty;
      }
      innerCommandBuilder.KeyFields = updatingKeyFields;
      innerCommandBuilder.UpdatingFields = updatingFields;
      innerCommandBuilder.RefreshingFields = refreshingFields;
    }

    /// <summary>A table name qualified by its schema, as the provider writes it.</summary>
    protected abstract string BuildQualifiedName(string table, string schema);

    /// <summary>Reads the rows of command from startRecord, at most maxRecords (0: all); the connection is opened for the read when closed.</summary>
    protected abstract int FillFromCommand(DbCommand command, int startRecord, int maxRecords);

    /// <summary>
    /// Adds the rows of reader (positioned at startRecord) to the table, at most maxRecords (0: all):
    /// the columns first when the table has none (ReadSchema), then the ordinals' columns
    /// (FillColumnInfo), then each row's values (CreateRowValues). Returns the rows added.
    /// </summary>
    protected int Fill(IDataReader reader, int startRecord, int maxRecords)
    {
      bool enforceConstraints = DataSet == null || DataSet.EnforceConstraints;
      innerReader = reader;
      schemaTable = null;
      schemaIndexes = null;
      try
      {
        if (Columns.Count == 0)
          ReadSchema(enforceConstraints);
        FillColumnInfo(enforceConstraints);
        int count = 0;
        BeginLoadData();
        try
        {
          while ((maxRecords <= 0 || count < maxRecords) && reader.Read())
          {
            object[] values = CreateRowValues();
            for (int i = 0; i < values.Length; i++)
              if (values[i] != null && IsObjectType(values[i]))
                values[i] = CreateObjectValue(values[i], Columns[i]);
            LoadDataRow(values, true);
            count++;
          }
        }
        finally
        {
          EndLoadData();
        }
        return count;
      }
      finally
      {
        innerReader = null;
      }
    }

    /// <summary>The select's schema table (GetSchemaTable of the reader being read); null without one.</summary>
    protected abstract DataTable FetchSchemaTable();

    /// <summary>Makes the table's columns: from the select's schema through the adapter.</summary>
    protected abstract void ReadSchema(bool enforceConstraints);

    /// <summary>
    /// Maps each ordinal of the reader to the column the table mapping gives it (schemaIndexes),
    /// unless ReadSchema has mapped them in this fill; with MissingSchemaAction.Error a field
    /// without a column fails.
    /// </summary>
    protected virtual void FillColumnInfo(bool enforceConstraints)
    {
      if (schemaIndexes != null)
        return;
      schemaIndexes = new Hashtable();
      for (int i = 0; i < innerReader.FieldCount; i++)
      {
        DataColumnMapping mapping = TableMapping.GetColumnMappingBySchemaAction(innerReader.GetName(i), MissingMappingAction.Passthrough);
        int index = Columns.IndexOf(mapping.DataSetColumn);
        if (index < 0 && missingSchemaAction == MissingSchemaAction.Error)
          throw new InvalidOperationException(string.Format("Missing the DataColumn '{0}' in the DataTable '{1}' for the SourceColumn '{2}'.", mapping.DataSetColumn, TableName, innerReader.GetName(i)));
        schemaIndexes[i] = index;
      }
    }

    /// <summary>The values of the reader's current row, one per column of the table.</summary>
    protected virtual object[] CreateRowValues()
    {
      object[] values = new object[Columns.Count];
      for (int i = 0; i < innerReader.FieldCount; i++)
      {
        object index = schemaIndexes[i];
        CopyValue(values, index == null ? -1 : (int)index, innerReader, i);
      }
      return values;
    }

    /// <summary>Copies field sourceColumn of the reader into values[targetColumn]; a field with no column (-1) is skipped.</summary>
    protected void CopyValue(object[] values, int targetColumn, IDataReader reader, int sourceColumn)
    {
      if (targetColumn >= 0)
        CopyFieldValue(values, targetColumn, reader, sourceColumn);
    }

    protected abstract void CopyFieldValue(object[] values, int targetColumn, IDataReader reader, int sourceColumn);

    /// <summary>Whether val stands for a value the column makes itself (CreateObjectValue) rather than a value to store.</summary>
    protected virtual bool IsObjectType(object val)
    {
      return false;
    }

    protected virtual object CreateObjectValue(object val, DataColumn column)
    {
      return val;
    }

    /// <summary>Writes the changed rows through the adapter; the added and modified rows' values are made whole first (InitializeRowObjects).</summary>
    public virtual int UpdateObjectRows()
    {
      foreach (DataRow row in Rows)
        if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
          InitializeRowObjects(row);
      return GetDataAdapter().Update(this);
    }

    /// <summary>Sets the values of row that are derived from others back to null before the row is written.</summary>
    protected virtual void ResetObjectColumns(DataRow row)
    {
    }

    /// <summary>Makes the values of an added or modified row that are derived from others (null until then).</summary>
    protected virtual void InitializeRowObjects(DataRow row)
    {
    }

    /// <summary>Gives the empty cells of a new row the values they start with.</summary>
    protected virtual void FillEmptyObjects(DataRow row)
    {
    }

    // DataTable raises TableNewRow (and calls OnTableNewRow) only while the event has a handler.
    private void OnNewRow(object sender, DataTableNewRowEventArgs e)
    {
      FillEmptyObjects(e.Row);
    }

    /// <summary>
    /// The properties of the rows for binding: without accessors one per column (AddColumnProperties;
    /// a column of nested values as a NavigationProperty with no relation, whose accessors a data
    /// set's list hands back to the table) and one per child relation (a NavigationProperty); with
    /// accessors the default view's.
    /// </summary>
    protected virtual PropertyDescriptorCollection BuildItemProperties(PropertyDescriptor[] listAccessors)
    {
      metaDataCollection = ((ITypedList)DefaultView).GetItemProperties(null);
      if (listAccessors != null && listAccessors.Length > 0)
        return ((ITypedList)DefaultView).GetItemProperties(listAccessors);
      PropertyDescriptorCollection columns = new PropertyDescriptorCollection(null);
      foreach (DataColumn column in Columns)
        AddColumnProperties(columns, column);
      PropertyDescriptorCollection properties = new PropertyDescriptorCollection(null);
      foreach (PropertyDescriptor property in columns)
        properties.Add(!(property is ColumnProperty) ? new RowSourceProperty(property) : ((ColumnProperty)property).Nested ? new NavigationProperty(property, null) : property);
      foreach (DataRelation relation in ChildRelations)
        if (metaDataCollection.Find(relation.RelationName, false) != null)
          properties.Add(new NavigationProperty(metaDataCollection.Find(relation.RelationName, false), relation));
      return properties;
    }

    /// <summary>Adds the property (or properties) that binding shows for column.</summary>
    protected virtual void AddColumnProperties(PropertyDescriptorCollection properties, DataColumn column)
    {
      properties.Add(new ColumnProperty(this, column));
    }

    /// <summary>The type that binding shows for values of type: a bindable view's type for a structured value, else type.</summary>
    protected abstract Type GetBindingType(Type type);

    /// <summary>The value binding shows for obj, a value of type read from owner's property parent.</summary>
    protected virtual object CreateNestedValue(object obj, Type type, IEditableObject owner, PropertyDescriptor parent)
    {
      return obj;
    }

    /// <summary>The value to store for view, a value binding gives back for owner's property parent.</summary>
    protected virtual object ExtractValue(object view, Type type, IEditableObject owner, PropertyDescriptor parent)
    {
      return view;
    }

    /// <summary>Brings a bound row back to its stored values, dropping its pending edit.</summary>
    protected virtual void ResetItem(object item)
    {
      RowSource row = RowSource.From(item);
      if (row != null)
        row.GetView().CancelEdit();
    }

    internal void CancelItem(object item)
    {
      ResetItem(item);
    }

    /// <summary>
    /// Stores value, edited through the nested views of row's property descriptor, in row's column
    /// (the part of the descriptor's name before a dot) as a pending edit of the row, and returns
    /// the value the row now holds: a copy where value can be copied, so that the row's original
    /// value stays as it was read.
    /// </summary>
    protected object GetElementValue(RowSource row, object value, PropertyDescriptor descriptor)
    {
      string column = descriptor.Name;
      int dot = column.IndexOf('.');
      if (dot >= 0)
        column = column.Substring(0, dot);
      ((IEditableObject)row).BeginEdit();
      row.p()[column] = value is ICloneable ? ((ICloneable)value).Clone() : value ?? DBNull.Value;
      return row.p()[column];
    }

    /// <summary>A column's property: the row's value, shown as GetBindingType gives its type.</summary>
    private sealed class ColumnProperty : PropertyDescriptor
    {
      private readonly DbDataTable table;
      private readonly DataColumn column;

      public ColumnProperty(DbDataTable table, DataColumn column) : base(column.ColumnName, null)
      {
        this.table = table;
        this.column = column;
      }

      public bool Nested
      {
        get { return table.GetBindingType(column.DataType) != column.DataType; }
      }

      public override object GetValue(object component)
      {
        RowSource row = RowSource.From(component);
        object value = row.p()[column];
        return Nested ? table.CreateNestedValue(value, column.DataType, row, this) : value;
      }

      public override void SetValue(object component, object value)
      {
        RowSource row = RowSource.From(component);
        row.a(column.ColumnName, Nested ? table.ExtractValue(value, column.DataType, row, this) : value);
        OnValueChanged(component, EventArgs.Empty);
      }

      public override bool CanResetValue(object component) { return false; }
      public override void ResetValue(object component) { }
      public override bool ShouldSerializeValue(object component) { return false; }
      public override bool IsReadOnly { get { return column.ReadOnly; } }
      public override Type PropertyType { get { return table.GetBindingType(column.DataType); } }
      public override Type ComponentType { get { return typeof(RowSource); } }
    }

    /// <summary>A property of the provider's that takes the row as a RowSource, as bound lists give it (a DataRowView).</summary>
    private sealed class RowSourceProperty : PropertyDescriptor
    {
      private readonly PropertyDescriptor inner;

      public RowSourceProperty(PropertyDescriptor inner) : base(inner)
      {
        this.inner = inner;
      }

      public override object GetValue(object component) { return inner.GetValue(RowSource.From(component) ?? component); }
      public override void SetValue(object component, object value) { inner.SetValue(RowSource.From(component) ?? component, value); }
      public override bool CanResetValue(object component) { return false; }
      public override void ResetValue(object component) { }
      public override bool ShouldSerializeValue(object component) { return false; }
      public override bool IsReadOnly { get { return inner.IsReadOnly; } }
      public override Type PropertyType { get { return inner.PropertyType; } }
      public override Type ComponentType { get { return typeof(RowSource); } }
    }
  }

  /// <summary>
  /// A row of a DbDataTable as binding handles it: the list's DataRowView, its DataRow (p) and a
  /// column write (a); editing it edits the view.
  /// </summary>
  public class RowSource : IEditableObject
  {
    private readonly DataRowView view;

    public RowSource(DataRowView view)
    {
      this.view = view;
    }

    /// <summary>The row of component, a RowSource or a DataRowView; null for anything else.</summary>
    public static RowSource From(object component)
    {
      DataRowView view = component as DataRowView;
      return view != null ? new RowSource(view) : component as RowSource;
    }

    public DataRowView GetView()
    {
      return view;
    }

    public DataRow p()
    {
      return view.Row;
    }

    public void a(string columnName, object value)
    {
      view[columnName] = value ?? DBNull.Value;
    }

    void IEditableObject.BeginEdit()
    {
      view.BeginEdit();
    }

    void IEditableObject.EndEdit()
    {
      view.EndEdit();
    }

    void IEditableObject.CancelEdit()
    {
      ((DbDataTable)view.Row.Table).CancelItem(this);
    }
  }
}
