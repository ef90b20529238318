using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Builds the INSERT, UPDATE and DELETE commands of an OracleDataAdapter from its SELECT command,
  /// with ":p1"-style named parameters and double-quoted names.
  /// </summary>
  [ToolboxItem(true)]
  [Designer("Devart.Data.Oracle.Design.OracleCommandBuilderDesigner, Devart.Data.Oracle.Design")]
  public sealed class OracleCommandBuilder : Devart.Common.CommandBuilder
  {
    public OracleCommandBuilder()
    {
      QuotePrefix = "\"";
      QuoteSuffix = "\"";
    }

    public OracleCommandBuilder(OracleDataAdapter adapter) : this()
    {
      DataAdapter = adapter;
    }

    public new OracleDataAdapter DataAdapter
    {
      get { return (OracleDataAdapter)base.DataAdapter; }
      set { base.DataAdapter = value; }
    }

    public new OracleCommand GetInsertCommand()
    {
      return (OracleCommand)base.GetInsertCommand();
    }

    public new OracleCommand GetUpdateCommand()
    {
      return (OracleCommand)base.GetUpdateCommand();
    }

    public new OracleCommand GetDeleteCommand()
    {
      return (OracleCommand)base.GetDeleteCommand();
    }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
    {
      object providerType = row[SchemaTableColumn.ProviderType];
      if (providerType is int && Enum.IsDefined(typeof(OracleDbType), (int)providerType))
        ((OracleParameter)parameter).OracleDbType = (OracleDbType)(int)providerType;
      // An object column's parameter names the column's type (the reader's TypeSchemaName.TypeName).
      if (row.Table.Columns.Contains("TypeName") && row["TypeName"] is string && row["TypeSchemaName"] is string)
        ((OracleParameter)parameter).ObjectTypeName = row["TypeSchemaName"] + "." + row["TypeName"];
    }

    /// <summary>
    /// An object column is left out of the WHERE of the built UPDATE and DELETE (the base compares
    /// no long column): an OracleDataTable that flattens objects holds it null as read, its values
    /// being in the attribute columns, and rebuilds it from them only to write it.
    /// </summary>
    protected override DataTable GetSchemaTable(DbCommand sourceCommand)
    {
      DataTable schema = base.GetSchemaTable(sourceCommand);
      foreach (DataRow row in schema.Rows)
        if (row[SchemaTableColumn.ProviderType] is int && (int)row[SchemaTableColumn.ProviderType] == (int)OracleDbType.Object)
          row[SchemaTableColumn.IsLong] = true;
      return schema;
    }

    protected override string GetParameterName(int parameterOrdinal)
    {
      return "p" + parameterOrdinal.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    protected override string GetParameterName(string parameterName)
    {
      return parameterName;
    }

    protected override string GetParameterPlaceholder(int parameterOrdinal)
    {
      return ":" + GetParameterName(parameterOrdinal);
    }

    /// <summary>Whether the built commands quote table and column names (double quotes) or write them as they are.</summary>
    public void SetQuoteIdentifiers(bool value)
    {
      QuotePrefix = value ? "\"" : string.Empty;
      QuoteSuffix = value ? "\"" : string.Empty;
    }

    private bool batchUpdates;

    /// <summary>Whether the adapter's rows may be sent in batches; the adapter sends them one by one (a DbDataAdapter batches only where the provider's adapter overrides its batch members, and OracleDataAdapter does not).</summary>
    public bool GetBatchUpdates()
    {
      return batchUpdates;
    }

    public void SetBatchUpdates(bool value)
    {
      batchUpdates = value;
    }

    /// <summary>Whether the built INSERT reads the inserted row back (the generated key values among it): RefreshMode's AfterInsert.</summary>
    public bool GetReturnGeneratedKeys()
    {
      return (RefreshMode & Devart.Common.RefreshRowMode.AfterInsert) != 0;
    }

    public void SetReturnGeneratedKeys(bool value)
    {
      RefreshMode = value ? RefreshMode | Devart.Common.RefreshRowMode.AfterInsert : RefreshMode & ~Devart.Common.RefreshRowMode.AfterInsert;
    }

    /// <summary>Whether the built commands quote names (SetQuoteIdentifiers).</summary>
    public bool Quoted
    {
      get { return QuotePrefix.Length != 0; }
      set { SetQuoteIdentifiers(value); }
    }

    public override string QuoteIdentifier(string unquotedIdentifier)
    {
      if (QuotePrefix.Length == 0)
        return unquotedIdentifier;
      return "\"" + unquotedIdentifier.Replace("\"", "\"\"") + "\"";
    }

    public override string UnquoteIdentifier(string quotedIdentifier)
    {
      return OracleUtils.UnQuote(quotedIdentifier);
    }

    // Literals, quoted names and comments are skipped; group 1 is the name of a ":name" placeholder.
    private static readonly Regex placeholders = new Regex(@"'(?:[^']|'')*'|""[^""]*""|--[^\n]*|/\*[\s\S]*?\*/|:([\w$#]+)");

    /// <summary>
    /// Replaces the command's parameters: for a stored procedure ("[schema.][package.]name[:overload]")
    /// with its arguments from ALL_ARGUMENTS, read through the command's open connection (a function's
    /// return value is "RESULT"); for a text command with its ":name" placeholders in order of first use.
    /// </summary>
    public static void DeriveParameters(OracleCommand command)
    {
      if (command == null)
        throw new ArgumentNullException("command");
      command.Parameters.Clear();
      if (command.CommandType != CommandType.StoredProcedure)
      {
        foreach (Match match in placeholders.Matches(command.CommandText))
          if (match.Groups[1].Success && !command.Parameters.Contains(match.Groups[1].Value))
            command.Parameters.Add(match.Groups[1].Value, null);
        return;
      }
      string text = command.CommandText.Trim();
      string overload = null;
      int colon = text.LastIndexOf(':');
      if (colon > text.LastIndexOf('"'))
      {
        overload = text.Substring(colon + 1);
        text = text.Substring(0, colon);
      }
      string[] parts = Regex.Split(text, @"\.(?=(?:[^""]*""[^""]*"")*[^""]*$)");
      for (int i = 0; i < parts.Length; i++)
        parts[i] = parts[i].StartsWith("\"") ? OracleUtils.UnQuote(parts[i]) : parts[i].ToUpperInvariant();
      string[] scopes = { "OWNER = USER AND PACKAGE_NAME IS NULL",
        "(OWNER = USER AND PACKAGE_NAME = :p0 OR OWNER = :p0 AND PACKAGE_NAME IS NULL)",
        "OWNER = :p0 AND PACKAGE_NAME = :p1" };
      OracleCommand describe = new OracleCommand("SELECT OWNER, PACKAGE_NAME, OVERLOAD, ARGUMENT_NAME, DATA_TYPE, IN_OUT, DATA_LENGTH, DATA_PRECISION, DATA_SCALE, TYPE_OWNER, TYPE_NAME FROM ALL_ARGUMENTS WHERE "
        + scopes[Math.Min(parts.Length, 3) - 1] + " AND OBJECT_NAME = :name AND DATA_LEVEL = 0" + (overload != null ? " AND OVERLOAD = :overload" : "")
        + " ORDER BY OWNER, PACKAGE_NAME, OVERLOAD, SEQUENCE", command.Connection, command.Transaction);
      for (int i = 0; i < parts.Length - 1; i++)
        describe.Parameters.Add("p" + i, parts[i]);
      describe.Parameters.Add("name", parts[parts.Length - 1]);
      if (overload != null)
        describe.Parameters.Add("overload", overload);
      using (describe)
      using (OracleDataReader reader = describe.ExecuteReader())
      {
        string first = null;
        while (reader.Read())
        {
          string routine = reader[0] + "." + reader[1] + ":" + reader[2];
          if (first != null && first != routine)
            break;
          first = routine;
          if (reader.IsDBNull(4))
            continue;
          string dataType = reader.GetString(4);
          OracleParameter parameter = new OracleParameter();
          parameter.ParameterName = reader.IsDBNull(3) ? "RESULT" : reader.GetString(3);
          foreach (OracleDbType type in Enum.GetValues(typeof(OracleDbType)))
            if (NameUtil.a(type) == dataType && (dataType != "NUMBER" || type == OracleDbType.Number))
              parameter.OracleDbType = type;
          string direction = reader.GetString(5);
          parameter.Direction = reader.IsDBNull(3) ? ParameterDirection.ReturnValue
            : direction == "IN" ? ParameterDirection.Input : direction == "OUT" ? ParameterDirection.Output : ParameterDirection.InputOutput;
          if (!reader.IsDBNull(6))
            parameter.Size = Convert.ToInt32(reader[6]);
          if (!reader.IsDBNull(7))
            parameter.Precision = Convert.ToByte(reader[7]);
          if (!reader.IsDBNull(8))
            parameter.Scale = Convert.ToByte(reader[8]);
          if (!reader.IsDBNull(10))
            parameter.ObjectTypeName = reader[9] + "." + reader[10];
          command.Parameters.Add(parameter);
        }
      }
    }

    private void RowUpdatingHandler(object sender, OracleRowUpdatingEventArgs e)
    {
      base.RowUpdatingHandler(e);
    }

    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      OracleDataAdapter oracleAdapter = (OracleDataAdapter)adapter;
      if (adapter == base.DataAdapter)
        oracleAdapter.RowUpdating -= RowUpdatingHandler;
      else
        oracleAdapter.RowUpdating += RowUpdatingHandler;
    }
  }
}
