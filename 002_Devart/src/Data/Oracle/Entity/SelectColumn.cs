namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// A column named by owner, table and name, with the store-generated pattern ("Identity",
  /// "Computed") that the model gives it.
  /// </summary>
  internal class SelectColumn
  {
    public SelectColumn(string schema, string table, string name, string alias)
    {
      Schema = schema;
      Table = table;
      Name = name;
      Alias = alias;
    }

    public string Schema { get; private set; }

    public string Table { get; private set; }

    public string Name { get; private set; }

    public string Alias { get; private set; }
  }
}
