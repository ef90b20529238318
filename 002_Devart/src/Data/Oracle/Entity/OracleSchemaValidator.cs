/*
 * Adds Oracle checks to the base table validation. After the base checks run, a table's sizing is
 * checked as a sequence name and its reference as a trigger name; names are unquoted with
 * OracleUtils.UnQuote.
 */
#region Using Directives

using Devart.Common.Entity;

#endregion

namespace Devart.Data.Oracle.Entity
{
  internal class OracleSchemaValidator : SchemaValidator
  {
    internal OracleSchemaValidator(OracleOptions options)
      : base(options)
    {
    }

    protected override void ValidateTable(TableEntity table)
    {
      base.ValidateTable(table);
      // A table that is not an OracleTableEntity throws InvalidCastException here, after the base
      // checks have already passed.
      OracleTableEntity oracleTable = (OracleTableEntity)table;
      if (oracleTable.GetSizing() != null)
      {
        ValidateSequence(oracleTable.GetSizing());
      }
      if (oracleTable.GetReference() != null)
      {
        ValidateTrigger(oracleTable.GetReference());
      }
    }

    protected override string UnquoteName(string name)
    {
      return OracleUtils.UnQuote(name);
    }
  }
}
