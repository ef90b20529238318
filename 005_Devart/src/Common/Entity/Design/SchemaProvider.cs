using System.Collections.Generic;
using System.Text;

namespace Devart.Common.Entity.Design
{
  /// <summary>
  /// Collects the tables a model factory has selected and writes the SQL condition that limits a
  /// catalog query to them; a provider tells how its current schema is written.
  /// </summary>
  internal abstract class SchemaProvider
  {
    private readonly SortedDictionary<string, List<string>> tables = new SortedDictionary<string, List<string>>();

    /// <summary>The SQL expression that gives the session's current schema.</summary>
    public abstract string GetCurrentSchema();

    /// <summary>Adds a selected table; a null or empty schema stands for the current schema.</summary>
    public void AddTable(string schema, string name)
    {
      string key = schema ?? string.Empty;
      List<string> names;
      if (!tables.TryGetValue(key, out names))
        tables.Add(key, names = new List<string>());
      if (!names.Contains(name))
        names.Add(name);
    }

    /// <summary>
    /// "((schemaKey = 'HR' AND tableKey IN ('EMP','DEPT')) OR ...)" over the added tables; "1 = 0"
    /// when none was added.
    /// </summary>
    public virtual string GetTableCondition(string schemaKey, string tableKey)
    {
      if (tables.Count == 0)
        return "1 = 0";
      var condition = new StringBuilder("(");
      foreach (KeyValuePair<string, List<string>> schema in tables)
      {
        if (condition.Length > 1)
          condition.Append(" OR ");
        condition.Append("(").Append(schemaKey).Append(" = ")
          .Append(schema.Key.Length == 0 ? GetCurrentSchema() : Literal(schema.Key))
          .Append(" AND ").Append(tableKey).Append(" IN (");
        for (int i = 0; i < schema.Value.Count; i++)
          condition.Append(i == 0 ? "" : ",").Append(Literal(schema.Value[i]));
        condition.Append("))");
      }
      return condition.Append(")").ToString();
    }

    protected static string Literal(string value)
    {
      return "'" + value.Replace("'", "''") + "'";
    }
  }
}
