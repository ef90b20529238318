using System.Collections.Generic;
using System.Data.Common;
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
    /// "((schemaKey = :s0 AND tableKey IN (:t0,:t1)) OR ...)" over the added tables; "1 = 0" when
    /// none was added. The names are bound by AddParameters.
    /// </summary>
    public virtual string GetTableCondition(string schemaKey, string tableKey)
    {
      if (tables.Count == 0)
        return "1 = 0";
      var condition = new StringBuilder("(");
      int s = 0, t = 0;
      foreach (KeyValuePair<string, List<string>> schema in tables)
      {
        if (condition.Length > 1)
          condition.Append(" OR ");
        condition.Append("(").Append(schemaKey).Append(" = ")
          .Append(schema.Key.Length == 0 ? GetCurrentSchema() : ":s" + s++)
          .Append(" AND ").Append(tableKey).Append(" IN (");
        for (int i = 0; i < schema.Value.Count; i++)
          condition.Append(i == 0 ? ":t" : ",:t").Append(t++);
        condition.Append("))");
      }
      return condition.Append(")").ToString();
    }

    /// <summary>Binds the schema and table names that GetTableCondition's text names.</summary>
    public void AddParameters(DbCommand command)
    {
      int s = 0, t = 0;
      foreach (KeyValuePair<string, List<string>> schema in tables)
      {
        if (schema.Key.Length != 0)
          AddParameter(command, "s" + s++, schema.Key);
        foreach (string name in schema.Value)
          AddParameter(command, "t" + t++, name);
      }
    }

    private static void AddParameter(DbCommand command, string name, string value)
    {
      DbParameter parameter = command.CreateParameter();
      parameter.ParameterName = name;
      parameter.Value = value;
      command.Parameters.Add(parameter);
    }
  }
}
