using Microsoft.EntityFrameworkCore.Metadata;

namespace Devart.Data.Oracle.Entity.Design
{
  /// <summary>
  /// Reads the table, schema and column names of model items: an "Oracle:" annotation wins over the
  /// "Relational:" one, which wins over the item's own name.
  /// </summary>
  internal class OracleAnnotationProvider : IRelationalAnnotationProvider
  {
    private static string Read(IAnnotatable item, string name)
    {
      return (string)(item["Oracle:" + name] ?? item["Relational:" + name]);
    }

    public string TableName(IEntityType entityType)
    {
      return Read(entityType, "TableName") ?? entityType.Name;
    }

    public string Schema(IEntityType entityType)
    {
      return Read(entityType, "Schema");
    }

    public string ColumnName(IProperty property)
    {
      return Read(property, "ColumnName") ?? property.Name;
    }

    public string ColumnType(IProperty property)
    {
      return Read(property, "ColumnType");
    }
  }
}
