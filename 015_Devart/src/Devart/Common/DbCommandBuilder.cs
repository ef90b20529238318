using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  /// <summary>
  /// A command builder whose built commands write only UpdatingFields and find rows by KeyFields
  /// (names separated by ';'; empty for all the select's fields and the key it reports).
  /// </summary>
  public abstract class DbCommandBuilder : System.Data.Common.DbCommandBuilder
  {
    private string keyFields = string.Empty;
    private string updatingFields = string.Empty;
    private string refreshingFields = string.Empty;

    /// <summary>The key fields, separated by ';', that the built commands find rows by.</summary>
    [DefaultValue("")]
    [Editor("Devart.Data.Oracle.Design.OracleCommandBuilderKeyFieldsEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public string KeyFields
    {
      get { return keyFields; }
      set { keyFields = value ?? string.Empty; RefreshSchema(); }
    }

    /// <summary>The fields, separated by ';', that the built commands write.</summary>
    [DefaultValue("")]
    [Editor("Devart.Data.Oracle.Design.OracleCommandBuilderUpdatingFieldsEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public string UpdatingFields
    {
      get { return updatingFields; }
      set { updatingFields = value ?? string.Empty; RefreshSchema(); }
    }

    /// <summary>The fields, separated by ';', that the built INSERT reads back into the row.</summary>
    [DefaultValue("")]
    [Editor("Devart.Data.Oracle.Design.OracleCommandBuilderRefreshingFieldsEditor, Devart.Data.Oracle.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public string RefreshingFields
    {
      get { return refreshingFields; }
      set { refreshingFields = value ?? string.Empty; }
    }

    protected override DataTable GetSchemaTable(DbCommand sourceCommand)
    {
      DataTable schema = base.GetSchemaTable(sourceCommand);
      MarkFields(schema, SchemaTableColumn.IsKey, keyFields, true);
      MarkFields(schema, SchemaTableOptionalColumn.IsReadOnly, updatingFields, false);
      return schema;
    }

    // Sets flag to inList for each row whose column is (or is not) in the ';'-separated fields.
    private static void MarkFields(DataTable schema, string flag, string fields, bool inList)
    {
      string[] names = fields.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
      if (names.Length == 0)
        return;
      if (!schema.Columns.Contains(flag))
        schema.Columns.Add(flag, typeof(bool));
      schema.Columns[flag].ReadOnly = false;
      foreach (DataRow row in schema.Rows)
      {
        object baseName = schema.Columns.Contains(SchemaTableColumn.BaseColumnName) ? row[SchemaTableColumn.BaseColumnName] : DBNull.Value;
        string name = baseName as string ?? (string)row[SchemaTableColumn.ColumnName];
        bool listed = Array.Exists(names, n => string.Equals(n.Trim(), name, StringComparison.OrdinalIgnoreCase));
        row[flag] = listed == inList;
      }
    }
  }
}
