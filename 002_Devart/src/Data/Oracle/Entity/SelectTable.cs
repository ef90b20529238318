namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// A table (or view, or procedure) named by owner and name, with the columns a grant or filter
  /// covers (empty or null when it covers all).
  /// </summary>
  internal class SelectTable
  {
    public SelectTable(string schema, string name, string columns)
    {
      Schema = schema;
      Name = name;
      Columns = columns;
    }

    public string Schema { get; private set; }

    public string Name { get; private set; }

    public string Columns { get; private set; }
  }
}
