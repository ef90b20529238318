// Stand-in for Microsoft.DataWarehouse.Design.IDbSchema (BI designers, not served): the designer's
// view of a provider's schema. It sets the connection, then asks for the collections "Tables",
// "Columns", "UniqueKeys", "UniqueKeyColumns", "ForeignKeys" with its own restriction order and
// reads them under its own column names (SchemaName, TableName, ColumnName, ...).
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.DataWarehouse.Design
{
  public interface IDbSchema : IDisposable
  {
    DbConnection DbConnection { get; set; }
    DataTable GetSchema();
    DataTable GetSchema(string collectionName);
    DataTable GetSchema(string collectionName, string[] restrictionValues);
  }
}
