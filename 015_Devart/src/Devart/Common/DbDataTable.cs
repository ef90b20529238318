using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Common
{
  /// <summary>
  /// A DataTable that fills itself through its own select command and connection and writes its
  /// changes back through insert, update and delete commands (built by the provider's command
  /// builder when not given). With CachedUpdates off each row change is written as it is made;
  /// with it on, Commit (or Update) writes them all.
  /// </summary>
  public abstract partial class DbDataTable : DataTable
  {
    private DbConnection connection;
    private DbCommand insertCommand;
    private DbCommand updateCommand;
    private DbCommand deleteCommand;
    private bool adapterStale;
    private object owner;
    private bool suspended;
    private bool filling;
    private bool opened;
    private bool cachedUpdates = true;
    private bool fetchAll = true;
    private bool quoted;
    private bool designTimeVisible = true;
    private DataTableMapping tableMapping = new DataTableMapping();

    protected DbDataTable()
    {
      RowChanged += OnRowChanged;
      RowDeleted += OnRowChanged;
      TableNewRow += OnNewRow;
    }

    protected DbDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      RowChanged += OnRowChanged;
      RowDeleted += OnRowChanged;
      TableNewRow += OnNewRow;
    }

    [DefaultValue(null)]
    public DbConnection Connection
    {
      get { return connection; }
      set
      {
        connection = value;
        foreach (DbCommand command in new DbCommand[] { innerSelect, insertCommand, updateCommand, deleteCommand })
          if (command != null)
            command.Connection = value;
      }
    }

    [DefaultValue(null)]
    public DbCommand SelectCommand
    {
      get { return innerSelect; }
      set { innerSelect = value; ResetAdapter(); }
    }

    [DefaultValue(null)]
    public DbCommand InsertCommand
    {
      get { return insertCommand; }
      set { insertCommand = value; ResetAdapter(); }
    }

    [DefaultValue(null)]
    public DbCommand UpdateCommand
    {
      get { return updateCommand; }
      set { updateCommand = value; ResetAdapter(); }
    }

    [DefaultValue(null)]
    public DbCommand DeleteCommand
    {
      get { return deleteCommand; }
      set { deleteCommand = value; ResetAdapter(); }
    }

    /// <summary>The form or control the table belongs to; see GlobalComponentsCache.</summary>
    [Browsable(false)]
    [DefaultValue(null)]
    public object Owner
    {
      get { return GetOwner(); }
      set { SetOwner(value); }
    }

    [DefaultValue(true)]
    public bool CachedUpdates
    {
      get { return cachedUpdates; }
      set { cachedUpdates = value; }
    }

    /// <summary>Whether Open reads all rows; otherwise the select command's FetchSize rows are read first.</summary>
    [DefaultValue(true)]
    public bool FetchAll
    {
      get { return fetchAll; }
      set { fetchAll = value; }
    }

    /// <summary>Whether the built commands quote the table and column names.</summary>
    [DefaultValue(false)]
    public bool Quoted
    {
      get { return quoted; }
      set { quoted = value; ResetAdapter(); }
    }

    [DefaultValue(true)]
    public bool DesignTimeVisible
    {
      get { return designTimeVisible; }
      set { designTimeVisible = value; }
    }

    [Browsable(false)]
    public DataTableMapping TableMapping
    {
      get { return tableMapping; }
    }

    [Browsable(false)]
    public bool Opened
    {
      get { return opened; }
    }

    public object GetOwner()
    {
      return owner;
    }

    /// <summary>Outside the designer a table with an owner and no DataSet is listed in GlobalComponentsCache.</summary>
    public void SetOwner(object value)
    {
      bool listed = owner != null && DataSet == null && !DesignMode;
      if (listed)
        GlobalComponentsCache.Remove(this);
      owner = value;
      if (owner != null && DataSet == null && !DesignMode)
        GlobalComponentsCache.Add(this);
    }

    protected internal void SetSuspended(bool value)
    {
      suspended = value;
    }

    /// <summary>The properties of the table's rows for binding (see BuildItemProperties).</summary>
    public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
    {
      return BuildItemProperties(listAccessors);
    }

    public DataColumnCollection GetColumns()
    {
      return Columns;
    }

    private void ResetAdapter()
    {
      adapterStale = true;
    }

    /// <summary>The adapter over this table's commands, made on first use and again after a command or setting changed.</summary>
    protected DbDataAdapter GetDataAdapter()
    {
      EnsureOracleAdapter();
      return innerOracleAdapter;
    }

    protected void EnsureOracleAdapter()
    {
      if (innerOracleAdapter != null && !adapterStale)
        return;
      if (innerSelect == null)
        throw new InvalidOperationException("The SelectCommand property has not been set.");
      if (innerSelect.Connection == null)
        innerSelect.Connection = connection;
      adapterStale = false;
      ConfigureAdapter();
    }

    /// <summary>The command builder of the adapter (null until the adapter is made).</summary>
    protected DbCommandBuilder GetCommandBuilder()
    {
      EnsureOracleAdapter();
      return innerCommandBuilder;
    }

    /// <summary>Reads the select command's rows into the table, its schema first.</summary>
    public void Open()
    {
      filling = true;
      try
      {
        Clear();
        FillFromCommand(GetDataAdapter().SelectCommand, startRecord, maxRecords);
        opened = true;
      }
      finally
      {
        filling = false;
      }
    }

    /// <summary>Drops the rows and keeps the schema.</summary>
    public void Close()
    {
      ClearData();
      opened = false;
    }

    /// <summary>Opens the table if it is not open yet; DbDataSet calls it for each table.</summary>
    public void Prepare()
    {
      if (!opened && innerSelect != null)
        Open();
    }

    public void ClearData()
    {
      filling = true;
      try
      {
        Rows.Clear();
      }
      finally
      {
        filling = false;
      }
    }

    /// <summary>Writes the changed rows through the adapter and returns how many it wrote.</summary>
    public int Update()
    {
      filling = true;
      try
      {
        return UpdateObjectRows();
      }
      finally
      {
        filling = false;
      }
    }

    /// <summary>Stops a fetch of the select command's rows that is still running (an Open on another thread); the rows read so far stay.</summary>
    public void CancelFetch()
    {
      if (filling && innerSelect != null)
        innerSelect.Cancel();
    }

    /// <summary>Writes the pending changes of cached updates.</summary>
    public void Commit()
    {
      if (GetChanges() != null)
        Update();
    }

    private void OnRowChanged(object sender, DataRowChangeEventArgs e)
    {
      if (cachedUpdates || filling || suspended || e.Action == DataRowAction.Commit || e.Action == DataRowAction.Rollback || e.Action == DataRowAction.Nothing)
        return;
      filling = true;
      try
      {
        ResetObjectColumns(e.Row);
        InitializeRowObjects(e.Row);
        GetDataAdapter().Update(new DataRow[] { e.Row });
      }
      finally
      {
        filling = false;
      }
    }

    /// <summary>A copy of the table's schema with the same commands, connection and settings (see Cloned).</summary>
    public override DataTable Clone()
    {
      DataTable clone = base.Clone();
      Cloned((DbDataTable)clone);
      return clone;
    }

    /// <summary>Gives clone, a copy of this table, the same commands, connection and settings.</summary>
    public virtual void Cloned(DbDataTable clone)
    {
      clone.connection = connection;
      clone.innerSelect = innerSelect;
      clone.insertCommand = insertCommand;
      clone.updateCommand = updateCommand;
      clone.deleteCommand = deleteCommand;
      clone.cachedUpdates = cachedUpdates;
      clone.fetchAll = fetchAll;
      clone.quoted = quoted;
      clone.owner = owner;
    }

    /// <summary>Copies the name, columns, key and rows of source into target.</summary>
    public static void TableCopy(DataTable source, DbDataTable target)
    {
      target.TableName = source.TableName;
      target.Namespace = source.Namespace;
      target.Prefix = source.Prefix;
      foreach (DataColumn column in source.Columns)
      {
        DataColumn copy = new DataColumn(column.ColumnName, column.DataType, column.Expression, column.ColumnMapping);
        copy.AllowDBNull = column.AllowDBNull;
        copy.AutoIncrement = column.AutoIncrement;
        copy.Caption = column.Caption;
        copy.DefaultValue = column.DefaultValue;
        copy.MaxLength = column.MaxLength;
        copy.ReadOnly = column.ReadOnly;
        copy.Unique = column.Unique;
        target.Columns.Add(copy);
      }
      DataColumn[] key = new DataColumn[source.PrimaryKey.Length];
      for (int i = 0; i < key.Length; i++)
        key[i] = target.Columns[source.PrimaryKey[i].ColumnName];
      target.PrimaryKey = key;
      target.filling = true;
      try
      {
        foreach (DataRow row in source.Rows)
          target.ImportRow(row);
      }
      finally
      {
        target.filling = false;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && owner != null && DataSet == null && !DesignMode)
        GlobalComponentsCache.Remove(this);
      base.Dispose(disposing);
    }
  }
}
