using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// Base of a bulk loader component (OracleLoader): a connection, the target table (CommandText)
  /// and its columns. A load runs Open, then per row the column values and NextRow, then EndLoad;
  /// Open opens the connection when it is closed (EndLoad closes it again) and reads the table's
  /// columns when none are defined.
  /// </summary>
  public abstract class LoaderBase : Component
  {
    /// <summary>Event key of the progress handler (raised every NotifyAfter rows).</summary>
    protected static readonly object EventAmtMajorResyncRows = new object();
    /// <summary>Event key of the error handler of a load.</summary>
    protected static readonly object EventLoadCompleted = new object();

    protected DbConnection _connection;
    protected LoaderColumnCollectionBase _columns;
    protected bool dataLoaded;
    private string commandText = string.Empty;
    private bool openedConnection;
    private int bufferSize = int.MaxValue;

    protected LoaderBase(string connectionString, DbConnection connection)
    {
      _columns = CreateColumnCollection();
      _connection = connection;
      if (connection == null && !string.IsNullOrEmpty(connectionString))
      {
        _connection = CreateConnection();
        _connection.ConnectionString = connectionString;
      }
    }

    protected abstract DbConnection CreateConnection();

    protected abstract LoaderColumnCollectionBase CreateColumnCollection();

    protected abstract LoaderColumnBase CreateColumn(string columnName, Type type);

    /// <summary>Reads the target table's columns into Columns.</summary>
    public abstract void CreateColumns();

    /// <summary>Queues the row whose values were set and starts the next one.</summary>
    public abstract void NextRow();

    /// <summary>Sends the queued rows and commits them (failed = false), or drops them.</summary>
    public abstract void EndLoad(bool failed);

    public abstract void SetParameterValue(int columnIndex, object value);

    protected abstract string QuoteIdentifier(string identifier);

    protected abstract string UnquoteIdentifier(string identifier);

    public DbConnection Connection
    {
      get { return _connection; }
    }

    protected void SetConnection(DbConnection value)
    {
      if (dataLoaded)
        throw new InvalidOperationException("The connection cannot be changed while data is being loaded.");
      _connection = value;
    }

    public LoaderColumnCollectionBase Columns
    {
      get { return _columns; }
    }

    protected string CommandText
    {
      get { return commandText; }
    }

    protected void SetCommandText(string value)
    {
      if (dataLoaded)
        throw new InvalidOperationException("The table name cannot be changed while data is being loaded.");
      commandText = value ?? string.Empty;
    }

    /// <summary>
    /// Bytes of row data the loader may hold before it sends a batch; the batch size is this divided
    /// by the size of one row, at most 65534 rows.
    /// </summary>
    [DefaultValue(int.MaxValue)]
    public int BufferSize
    {
      get { return bufferSize; }
      set
      {
        if (value <= 0)
          throw new ArgumentOutOfRangeException("BufferSize");
        bufferSize = value;
      }
    }

    public void Open()
    {
      CheckProperties();
      CheckConnection();
      if (_connection.State != ConnectionState.Open)
      {
        _connection.Open();
        openedConnection = true;
      }
      if (_columns.Count == 0)
        CreateColumns();
    }

    /// <summary>Commits the rows loaded so far; the connection Open opened is closed.</summary>
    public void EndLoad()
    {
      try
      {
        EndLoad(false);
      }
      finally
      {
        if (openedConnection)
        {
          openedConnection = false;
          _connection.Close();
        }
      }
    }

    protected void CheckProperties()
    {
      if (string.IsNullOrEmpty(commandText))
        throw new InvalidOperationException("TableName property has not been initialized.");
    }

    protected void CheckConnection()
    {
      if (_connection == null)
        throw new InvalidOperationException("Connection property has not been initialized.");
    }

    protected int GetColumnIndex(string columnName)
    {
      int index = _columns.IndexOf(UnquoteIdentifier(columnName));
      if (index < 0)
        throw new ArgumentException("Column '" + columnName + "' is not defined.", "columnName");
      return index;
    }
  }

  /// <summary>A column of a loader: its name, size, precision and scale.</summary>
  public abstract class LoaderColumnBase
  {
    private string name = string.Empty;
    private int size;
    private int precision;
    private int scale;

    protected LoaderColumnBase()
    {
    }

    protected LoaderColumnBase(string name, int size, int precision, int scale)
    {
      SetColumnName(name);
      this.size = size;
      this.precision = precision;
      this.scale = scale;
    }

    public string Name
    {
      get { return name; }
    }

    internal void SetColumnName(string value)
    {
      name = value ?? string.Empty;
    }

    /// <summary>Bytes or characters of the column; a derived column may only keep it for some types.</summary>
    public virtual int Size
    {
      get { return size; }
      set { size = value; }
    }

    public virtual int Precision
    {
      get { return precision; }
      set { precision = value; }
    }

    public int Scale
    {
      get { return scale; }
    }

    internal void SetMaxSize(int value)
    {
      size = value;
    }

    internal void SetPrecision(int value)
    {
      precision = value;
    }

    internal void SetScale(int value)
    {
      scale = value;
    }

    public override string ToString()
    {
      return name;
    }
  }

  /// <summary>The columns of a loader, found by position or by name (case-insensitive).</summary>
  public abstract class LoaderColumnCollectionBase : CollectionBase
  {
    public int IndexOf(string name)
    {
      for (int i = 0; i < List.Count; i++)
      {
        if (string.Equals(((LoaderColumnBase)List[i]).Name, name, StringComparison.OrdinalIgnoreCase))
          return i;
      }
      return -1;
    }

    protected LoaderColumnBase Find(string name)
    {
      int index = IndexOf(name);
      return index < 0 ? null : (LoaderColumnBase)List[index];
    }

    protected void Replace(string name, LoaderColumnBase value)
    {
      int index = IndexOf(name);
      if (index < 0)
        throw new ArgumentException("Column '" + name + "' is not defined.", "name");
      List[index] = value;
    }

    public int Add(LoaderColumnBase column)
    {
      return List.Add(column);
    }

    protected override void OnValidate(object value)
    {
      if (!(value is LoaderColumnBase))
        throw new ArgumentException("The value is not a loader column.", "value");
    }
  }
}
