using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Oracle
{
  public delegate void OracleRowUpdatingEventHandler(object sender, OracleRowUpdatingEventArgs e);
  public delegate void OracleRowUpdatedEventHandler(object sender, OracleRowUpdatedEventArgs e);

  public sealed class OracleRowUpdatingEventArgs : RowUpdatingEventArgs
  {
    public OracleRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping)
    {
    }

    public new OracleCommand Command
    {
      get { return (OracleCommand)base.Command; }
      set { base.Command = value; }
    }
  }

  public sealed class OracleRowUpdatedEventArgs : RowUpdatedEventArgs
  {
    public OracleRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
      : base(row, command, statementType, tableMapping)
    {
    }

    public new OracleCommand Command
    {
      get { return (OracleCommand)base.Command; }
    }
  }

  /// <summary>Fills DataSets from an OracleCommand and writes their changes back with the other three.</summary>
  [ToolboxItem(true)]
  [System.ComponentModel.Design.Serialization.DesignerSerializer("Devart.Data.Oracle.Design.OracleDataAdapterSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [System.ComponentModel.Designer("Devart.Data.Oracle.Design.OracleDataAdapterDesigner, Devart.Data.Oracle.Design")]
  [DefaultEvent("RowUpdated")]
  public class OracleDataAdapter : Devart.Common.DbDataAdapterWithParamLiterals
  {
    private static readonly object RowUpdatingEvent = new object();
    private static readonly object RowUpdatedEvent = new object();

    public OracleDataAdapter()
    {
    }

    public OracleDataAdapter(OracleCommand selectCommand)
    {
      SelectCommand = selectCommand;
    }

    public OracleDataAdapter(string selectCommandText, OracleConnection selectConnection)
      : this(new OracleCommand(selectCommandText, selectConnection))
    {
    }

    public OracleDataAdapter(string selectCommandText, string selectConnectionString)
      : this(selectCommandText, new OracleConnection(selectConnectionString))
    {
    }

    [Editor("Devart.Data.Oracle.Design.OracleCommandEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public new OracleCommand SelectCommand
    {
      get { return (OracleCommand)base.SelectCommand; }
      set { base.SelectCommand = value; }
    }

    [Editor("Devart.Data.Oracle.Design.OracleCommandEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public new OracleCommand InsertCommand
    {
      get { return (OracleCommand)base.InsertCommand; }
      set { base.InsertCommand = value; }
    }

    [Editor("Devart.Data.Oracle.Design.OracleCommandEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public new OracleCommand UpdateCommand
    {
      get { return (OracleCommand)base.UpdateCommand; }
      set { base.UpdateCommand = value; }
    }

    [Editor("Devart.Data.Oracle.Design.OracleCommandEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public new OracleCommand DeleteCommand
    {
      get { return (OracleCommand)base.DeleteCommand; }
      set { base.DeleteCommand = value; }
    }

    public event OracleRowUpdatingEventHandler RowUpdating
    {
      add { Events.AddHandler(RowUpdatingEvent, value); }
      remove { Events.RemoveHandler(RowUpdatingEvent, value); }
    }

    public event OracleRowUpdatedEventHandler RowUpdated
    {
      add { Events.AddHandler(RowUpdatedEvent, value); }
      remove { Events.RemoveHandler(RowUpdatedEvent, value); }
    }

    /// <summary>
    /// Gives table a column for each field of reader that it lacks (as mapping names it; with
    /// MissingSchemaAction Ignore such a field is skipped, with Error it fails), records in
    /// schemaIndexes the column index of each ordinal (-1 for none) and in columnTypes the object
    /// type of each object column by its name. With flatten an object column also gets one
    /// column per attribute, named by the dotted path ("ADDR.CITY"; a nested object's attributes
    /// one level further down).
    /// </summary>
    internal static void GenerateColumns(DataTable table, OracleDataReader reader, DataTableMapping mapping, bool providerSpecific, System.Collections.Hashtable schemaIndexes,
      out System.Collections.Hashtable columnTypes, bool flatten, MissingSchemaAction action)
    {
      columnTypes = new System.Collections.Hashtable();
      for (int i = 0; i < reader.FieldCount; i++)
      {
        string name = mapping.GetColumnMappingBySchemaAction(reader.GetName(i), MissingMappingAction.Passthrough).DataSetColumn;
        int index = table.Columns.IndexOf(name);
        if (index < 0 && action == MissingSchemaAction.Error)
          throw new System.InvalidOperationException(string.Format("Missing the DataColumn '{0}' in the DataTable '{1}' for the SourceColumn '{2}'.", name, table.TableName, reader.GetName(i)));
        if (index < 0 && action != MissingSchemaAction.Ignore)
        {
          table.Columns.Add(name, providerSpecific ? reader.GetProviderSpecificFieldType(i) : reader.GetFieldType(i));
          index = table.Columns.Count - 1;
        }
        schemaIndexes[i] = index;
        ObjectTypeInfo type = reader.GetMetaData(i);
        if (type == null || index < 0)
          continue;
        columnTypes[name] = type;
        if (flatten && type.g() == OracleDbType.Object)
          AddAttributeColumns(table, name + ".", type);
      }
    }

    private static void AddAttributeColumns(DataTable table, string prefix, ObjectTypeInfo type)
    {
      foreach (ColumnInfo3 field in type.e())
      {
        if (field.GetNestedSchema() != null && field.GetDbType() == OracleDbType.Object)
          AddAttributeColumns(table, prefix + field.GetName() + ".", field.GetNestedSchema());
        else if (field.GetNestedSchema() == null && !table.Columns.Contains(prefix + field.GetName()))
          table.Columns.Add(prefix + field.GetName(), NameUtil.a(field.GetDbType(), false));
      }
    }

    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      return new OracleRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      return new OracleRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      OracleRowUpdatingEventHandler handler = (OracleRowUpdatingEventHandler)Events[RowUpdatingEvent];
      if (handler != null && value is OracleRowUpdatingEventArgs)
        handler(this, (OracleRowUpdatingEventArgs)value);
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value)
    {
      OracleRowUpdatedEventHandler handler = (OracleRowUpdatedEventHandler)Events[RowUpdatedEvent];
      if (handler != null && value is OracleRowUpdatedEventArgs)
        handler(this, (OracleRowUpdatedEventArgs)value);
    }
  }
}
