using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data.Common;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Represents a table of data that fills and updates itself through its own Oracle commands.
  /// OracleDataTable.cs holds the object-type column handling of this class; it stays out of the
  /// build until the object types (ObjectValue, OracleArray, TableValue) and DbDataTable's
  /// object-column hooks stand.
  /// </summary>
  [Designer("Devart.Data.Oracle.Design.OracleDataTableDesigner, Devart.Data.Oracle.Design")]
  [DesignTimeVisible(true)]
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleDataTableSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [ToolboxItem(true)]
  public class OracleDataTable : DbDataTable
  {
    private static readonly object RowUpdatingEvent = new object();
    private static readonly object RowUpdatedEvent = new object();

    public OracleDataTable()
    {
    }

    public OracleDataTable(string tableName) : this()
    {
      TableName = tableName;
    }

    /// <summary>Restores a serialized table (of a typed data set derived from OracleDataSet).</summary>
    protected OracleDataTable(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }

    public OracleDataTable(OracleCommand command) : this()
    {
      SelectCommand = command;
    }

    public OracleDataTable(OracleCommand command, OracleConnection connection) : this()
    {
      SelectCommand = command;
      Connection = connection;
    }

    public OracleDataTable(string commandText, OracleConnection connection) : this()
    {
      SelectCommand = new OracleCommand(commandText, connection);
      Connection = connection;
    }

    public OracleDataTable(string commandText, string connectionString) : this()
    {
      Connection = new OracleConnection(connectionString);
      SelectCommand = new OracleCommand(commandText, Connection);
    }

    protected override DbDataAdapter CreateDataAdapter()
    {
      OracleDataAdapter adapter = new OracleDataAdapter();
      // Adapter row events are forwarded to this table's own subscribers.
      adapter.RowUpdating += OnRowUpdating;
      adapter.RowUpdated += OnRowUpdated;
      return adapter;
    }

    protected override Devart.Common.DbCommandBuilder CreateCommandBuilder(DbDataAdapter adapter)
    {
      return new OracleCommandBuilder((OracleDataAdapter)adapter);
    }

    private void OnRowUpdating(object sender, OracleRowUpdatingEventArgs args)
    {
      OracleRowUpdatingEventHandler handler = (OracleRowUpdatingEventHandler)Events[RowUpdatingEvent];
      if (handler != null)
        handler(sender, args);
    }

    private void OnRowUpdated(object sender, OracleRowUpdatedEventArgs args)
    {
      OracleRowUpdatedEventHandler handler = (OracleRowUpdatedEventHandler)Events[RowUpdatedEvent];
      if (handler != null)
        handler(sender, args);
    }

    [DefaultValue(null)]
    public new OracleConnection Connection
    {
      get { return (OracleConnection)base.Connection; }
      set { base.Connection = value; }
    }

    [DefaultValue(null)]
    public new OracleCommand SelectCommand
    {
      get { return (OracleCommand)base.SelectCommand; }
      set { base.SelectCommand = value; }
    }

    [DefaultValue(null)]
    public new OracleCommand InsertCommand
    {
      get { return (OracleCommand)base.InsertCommand; }
      set { base.InsertCommand = value; }
    }

    [DefaultValue(null)]
    public new OracleCommand UpdateCommand
    {
      get { return (OracleCommand)base.UpdateCommand; }
      set { base.UpdateCommand = value; }
    }

    [DefaultValue(null)]
    public new OracleCommand DeleteCommand
    {
      get { return (OracleCommand)base.DeleteCommand; }
      set { base.DeleteCommand = value; }
    }

    public event OracleRowUpdatedEventHandler RowUpdated
    {
      add { Events.AddHandler(RowUpdatedEvent, value); }
      remove { Events.RemoveHandler(RowUpdatedEvent, value); }
    }

    public event OracleRowUpdatingEventHandler RowUpdating
    {
      add { Events.AddHandler(RowUpdatingEvent, value); }
      remove { Events.RemoveHandler(RowUpdatingEvent, value); }
    }
  }
}
