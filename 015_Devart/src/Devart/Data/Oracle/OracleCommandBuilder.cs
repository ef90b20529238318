using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Builds the INSERT, UPDATE and DELETE commands of an OracleDataAdapter from its SELECT command,
  /// with ":p1"-style named parameters and double-quoted names.
  /// </summary>
  [ToolboxItem(true)]
  public sealed class OracleCommandBuilder : DbCommandBuilder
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
