/*
 * Single shared instance, reached through Instance because the constructor is private, that
 * returns Oracle-specific table, column and index objects from the DbObjectDefaults factory
 * methods.
 */
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class OracleProviderFactory : DbObjectDefaults
  {
    private OracleProviderFactory()
    {
    }

    internal override TableEntity DefaultFactory()
    {
      return new OracleTableEntity();
    }

    internal override ColumnInfo DefaultColumn()
    {
      return new OracleScriptObject();
    }

    internal override SequenceEntity DefaultIndex()
    {
      return new OracleIndexDefinition();
    }

    internal static OracleProviderFactory Instance = new OracleProviderFactory();
  }
}
