/*
 * Registers fixed Oracle SQL traits for the data tools: unquoted names are stored in upper case,
 * and double quotes delimit case-sensitive name parts. Parts are separated by dots, schemas are
 * supported in DML, and parameters take a ':' prefix that is not part of their names.
 */
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace Devart.Data.Oracle.Vs.DDEX
{
  internal class OracleDataSourceInformation : AdoDotNetDataSourceInformation
  {
    public OracleDataSourceInformation(DataConnection connection) : base(connection)
    {
      AddProperty("SupportsAnsi92Sql", true);
      AddProperty("SupportsQuotedIdentifierParts", true);
      AddProperty("IdentifierPartsStorageCase", "U");
      AddProperty("QuotedIdentifierPartsCaseSensitive", true);

      AddProperty("IdentifierOpenQuote", "\"");
      AddProperty("IdentifierCloseQuote", "\"");
      AddProperty("ServerSeparator", ".");

      AddProperty("SchemaSupported", true);
      AddProperty("SchemaSupportedInDml", true);

      AddProperty("ParameterPrefix", ":");
      AddProperty("ParameterPrefixInName", false);
    }

    /// <summary>
    /// Every lookup falls through to the base class, which serves the values added in the
    /// constructor.
    /// </summary>
    protected override object RetrieveValue(string propertyName)
    {
      return base.RetrieveValue(propertyName);
    }
  }
}
