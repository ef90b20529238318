using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>After which statements a command builder's commands read the row back from the server.</summary>
  [Flags]
  public enum RefreshRowMode
  {
    None = 0,
    AfterInsert = 1,
    AfterUpdate = 2,
    Both = AfterInsert | AfterUpdate
  }

  /// <summary>Where a command builder takes key columns from: nowhere, or the server's metadata.</summary>
  public enum MetadataLocation
  {
    None,
    Server
  }

  /// <summary>
  /// A command builder whose generated statements can be narrowed to given columns. Column lists
  /// are names (quoted or not) separated by ';'. The provider's builder derives from it; the SSIS
  /// destination builds its insert, update and delete commands through it.
  /// </summary>
  public abstract class CommandBuilder : DbCommandBuilder
  {
    private MetadataLocation keyLocation = MetadataLocation.Server;

    /// <summary>Takes key columns as the server's metadata says (Server) or none (None) where no key columns are given.</summary>
    public virtual void SetAllPrimaryKeys(MetadataLocation location)
    {
      keyLocation = location;
      RefreshSchema();
    }

    /// <summary>Whether UPDATE sets every column or only the changed ones.</summary>
    public virtual void SetAllValues(bool value)
    {
      base.SetAllValues = value;
    }

    /// <summary>The columns set by UPDATE and written by INSERT.</summary>
    public virtual void SetSpecificWhereColumns(string columns)
    {
      UpdatingFields = string.Join(";", SplitColumns(columns));
    }

    /// <summary>The columns of the WHERE clause of UPDATE and DELETE.</summary>
    public virtual void SetSpecificKeyColumns(string columns)
    {
      KeyFields = string.Join(";", SplitColumns(columns));
    }

    /// <summary>The columns an INSERT returns; the built insert command then reads them back.</summary>
    public virtual void SetSpecificReturningColumns(string columns)
    {
      RefreshingFields = string.Join(";", SplitColumns(columns));
    }

    /// <summary>After which statements the built commands read the row back.</summary>
    public RefreshRowMode RefreshMode { get; set; }

    /// <summary>
    /// The INSERT command; with returning columns (RefreshingFields, or all the select's columns
    /// where RefreshMode refreshes after inserts and none are given) it ends in RETURNING ... INTO
    /// output parameters.
    /// </summary>
    public new DbCommand GetInsertCommand(bool useColumnsForParameterNames)
    {
      DbCommand command = base.GetInsertCommand(useColumnsForParameterNames);
      string[] returningColumns = SplitColumns(RefreshingFields);
      if (returningColumns.Length == 0 && (RefreshMode & RefreshRowMode.AfterInsert) != 0)
        returningColumns = SelectColumns();
      AddReturning(command, returningColumns);
      return command;
    }

    /// <summary>The UPDATE command; where RefreshMode refreshes after updates it reads back the RefreshingFields (all the select's columns where none are given).</summary>
    public new DbCommand GetUpdateCommand(bool useColumnsForParameterNames)
    {
      DbCommand command = base.GetUpdateCommand(useColumnsForParameterNames);
      if ((RefreshMode & RefreshRowMode.AfterUpdate) == 0)
        return command;
      string[] returningColumns = SplitColumns(RefreshingFields);
      AddReturning(command, returningColumns.Length == 0 ? SelectColumns() : returningColumns);
      return command;
    }

    private string[] SelectColumns()
    {
      DataTable schema = GetSchemaTable(DataAdapter.SelectCommand);
      string[] columns = new string[schema.Rows.Count];
      for (int i = 0; i < columns.Length; i++)
        columns[i] = schema.Rows[i][SchemaTableColumn.BaseColumnName] as string ?? (string)schema.Rows[i][SchemaTableColumn.ColumnName];
      return columns;
    }

    // Appends RETURNING ... INTO with an output parameter a column, which the updated row takes.
    private void AddReturning(DbCommand command, string[] returningColumns)
    {
      if (returningColumns.Length == 0)
        return;
      string[] names = new string[returningColumns.Length];
      string[] placeholders = new string[returningColumns.Length];
      for (int i = 0; i < returningColumns.Length; i++)
      {
        names[i] = QuoteIdentifier(returningColumns[i]);
        DbParameter parameter = command.CreateParameter();
        parameter.ParameterName = "r" + i.ToString(System.Globalization.CultureInfo.InvariantCulture);
        parameter.SourceColumn = returningColumns[i];
        parameter.Direction = System.Data.ParameterDirection.Output;
        placeholders[i] = GetParameterPlaceholder(parameter.ParameterName);
        command.Parameters.Add(parameter);
      }
      command.CommandText += " RETURNING " + string.Join(", ", names) + " INTO " + string.Join(", ", placeholders);
      command.UpdatedRowSource = UpdateRowSource.OutputParameters;
    }

    /// <summary>The placeholder of a named parameter in the provider's SQL (":name" where not overridden).</summary>
    protected virtual string GetParameterPlaceholder(string parameterName)
    {
      return ":" + parameterName;
    }

    protected override DataTable GetSchemaTable(DbCommand sourceCommand)
    {
      DataTable schema = base.GetSchemaTable(sourceCommand);
      if (keyLocation == MetadataLocation.None && KeyFields.Length == 0 && schema.Columns.Contains(SchemaTableColumn.IsKey))
      {
        schema.Columns[SchemaTableColumn.IsKey].ReadOnly = false;
        foreach (DataRow row in schema.Rows)
          row[SchemaTableColumn.IsKey] = false;
      }
      return schema;
    }

    private string[] SplitColumns(string columns)
    {
      string[] names = (columns ?? string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < names.Length; i++)
        names[i] = UnquoteIdentifier(names[i].Trim());
      return names;
    }
  }

  /// <summary>A data adapter of a provider that can put parameter values into the SQL text as literals.</summary>
  public abstract class DbDataAdapterWithParamLiterals : DbDataAdapter
  {
  }
}
