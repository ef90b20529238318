using System.Data;

namespace Devart.Common
{
  /// <summary>
  /// Base of the provider's data tables (OracleDataTable): a DataTable that callers fill column by
  /// column and row by row, as the entity provider's mapped readers do (MappedDataReaderBase).
  /// </summary>
  public class DbDataTable : DataTable
  {
    public DbDataTable()
    {
    }

    public DbDataTable(string tableName)
      : base(tableName)
    {
    }
  }
}
