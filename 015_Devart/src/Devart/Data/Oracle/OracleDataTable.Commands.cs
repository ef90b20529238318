using System.ComponentModel;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// The table's Oracle-typed command and connection properties and its row events, which the
  /// designers (OracleDataTableDesigner, OracleDataTableSerializer) and typed data sets read as
  /// properties declared on this class; OracleDataTable.cs holds the rest of the class.
  /// </summary>
  public partial class OracleDataTable
  {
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
      add { AddRowUpdated(value); }
      remove { RemoveRowUpdated(value); }
    }

    public event OracleRowUpdatingEventHandler RowUpdating
    {
      add { AddRowUpdating(value); }
      remove { RemoveRowUpdating(value); }
    }
  }
}
