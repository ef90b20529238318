using System;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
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

    /// <summary>The INSERT command; with returning columns it ends in RETURNING ... INTO output parameters.</summary>
    public new DbCommand GetInsertCommand(bool useColumnsForParameterNames)
    {
      DbCommand command = base.GetInsertCommand(useColumnsForParameterNames);
      string[] returningColumns = SplitColumns(RefreshingFields);
      if (returningColumns.Length == 0)
        return command;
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
      return command;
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
