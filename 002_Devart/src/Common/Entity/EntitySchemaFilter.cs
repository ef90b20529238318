/*
 * Collects schema names, each with optional table names, and turns them into an SQL condition on
 * an owner column and a table column for catalog queries. Callers fill SchemaObjects through
 * SetSchemas, AddSchemaObject or AddCurrentSchema and then call BuildFilter. Each fill call marks
 * the filter as no longer frozen. Subclasses supply the current-schema expression and choose the
 * letter case that names get when written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Devart.Common.Entity
{
  internal abstract class EntitySchemaFilter
  {
    protected EntitySchemaFilter()
    {
      // A new filter reports IsFrozen as true until the first SetSchemas or AddSchemaObject call
      // clears the flag.
      Init(true);
    }

    internal abstract string GetCurrentSchema();
    protected Dictionary<string, List<string>> SchemaObjects = new Dictionary<string, List<string>>();
    /// <summary>
    /// When false, BuildFilter writes no owner condition, and each pair of parentheses holds only
    /// the table condition, if there is one.
    /// </summary>
    protected bool IncludeOwnerColumn = true;

    public void SetSchemas(List<string> schemaNames)
    {
      Init(false);

      // Dictionary.Add throws ArgumentException for a name already present, including a name added
      // earlier by AddSchemaObject or one repeated in the list.
      foreach(string s in schemaNames)
        SchemaObjects.Add(s, new List<string>());
    }

    public void AddSchemaObject(string schemaName, string tableName)
    {
      Init(false);

      if (ComponentRegistry.Workarounds.QuotedOutput && EntityFrameworkEnvironment.IsVersion43OrHigher() && tableName == EntityFrameworkEnvironment.HistoryTableName)
        tableName = EntityFrameworkEnvironment.HistoryTablePrefix;

      // Adds the schema on first use and skips a repeated table, so repeated calls leave one entry
      // per table.
      if (!SchemaObjects.Keys.Contains(schemaName))
        SchemaObjects.Add(schemaName, new List<string>());
      List<string> tables = SchemaObjects[schemaName];
      if (!tables.Contains(tableName))
        tables.Add(tableName);
    }

    public void AddCurrentSchema()
    {
      // Adds the marker key rather than replacing earlier schemas. BuildFilter writes this key as
      // the subclass's current-schema expression, not as a quoted literal.
      SetSchemas(new List<string>(){CurrentSchemaMarker});
    }

    public string BuildFilter(string schemaColumn)
    {
      return BuildFilter(schemaColumn, null);
    }

    /// <summary>
    /// Example with OWNER and TABLE_NAME and names left unchanged: HR with EMP and DEPT, plus SCOTT
    /// with no tables, gives ((OWNER = 'HR' AND TABLE_NAME IN ('EMP'&lt;sep&gt;'DEPT'))\n    OR
    /// (OWNER = 'SCOTT')). Here &lt;sep&gt; is GetSeparator(). With no schemas the result is an
    /// empty string.
    /// </summary>
    public virtual string BuildFilter(string schemaColumn, string tableColumn)
    {
      StringBuilder ssql = new StringBuilder();
      bool first = true;
      List<string> lKeys = SchemaObjects.Keys.ToList();
      bool moreOne = lKeys.Count > 1;
      if (moreOne)
        ssql.Append("(");
      foreach (string key in lKeys)
      {

        if (first)
          first = false;
        else
          ssql.Append("\n    OR ");
        ssql.Append("(");
        if (IncludeOwnerColumn)
        {
          if (key == CurrentSchemaMarker)
            ssql.AppendFormat("{0} = {1}", schemaColumn, GetCurrentSchema());
          else
          {
            string upperCaseKey = NormalizeName(key);
            ssql.AppendFormat("{0} = '{1}'", schemaColumn, EscapeLiteral(upperCaseKey));
          }
          if (tableColumn != null && SchemaObjects[key].Count > 0)
            ssql.Append(" AND ");
        }
        // A schema given without tables (SetSchemas, AddCurrentSchema) stands for all of its tables.
        if (tableColumn != null && SchemaObjects[key].Count > 0)
        {
          List<string> tables = SchemaObjects[key];
          if (tables.Count == 1)
          {
            string tableName = tables[0];
            string upperCaseTableName = NormalizeName(tableName);
            ssql.AppendFormat("{0} = '{1}'", tableColumn, EscapeLiteral(upperCaseTableName));
          }
          else
          {
            ssql.AppendFormat("{0} IN (", tableColumn);
            bool firstSchema = true;
            foreach (string table in tables)
            {
              string upperCaseTable = NormalizeName(table);
              if (firstSchema)
                firstSchema = false;
              else
                ssql.Append(ComponentRegistry.ContextSettings.GetSeparator());
              ssql.AppendFormat("'{0}'", EscapeLiteral(upperCaseTable));
            }
            ssql.Append(")");
          }
        }
        ssql.Append(")");
      }
      if (moreOne)
        ssql.Append(")");
      return ssql.ToString();
    }

    protected string NormalizeName(string s)
    {
      // Names are upper-cased if UseUpperCase holds. Otherwise they stay unchanged unless quoted
      // output is on, and then they are lower-cased if UseLowerCase holds, else upper-cased.
      if (UseUpperCase())
        return s.ToUpperInvariant();
      else
        if (!ComponentRegistry.Workarounds.QuotedOutput)
          return s;
        else
          if (UseLowerCase())
            return s.ToLowerInvariant();
          else
            return s.ToUpperInvariant();
    }

    protected static string EscapeLiteral(string s)
    {
      // Doubles single quotes so a name cannot close the SQL literal early; A'B becomes A''B.
      return s == null ? s : s.Replace("'", "''");
    }

    virtual protected bool UseLowerCase()
    {
      return true;
    }

    virtual protected bool UseUpperCase()
    {
      return false;
    }

    public bool IsFrozen()
    {
      return _isInitialized;
    }
    private bool _isInitialized = false;
    private void Init(bool isInitialized)
    {
      _isInitialized = isInitialized;
    }

#region Constants
    public static string CurrentSchemaMarker = "Current SCHEMA {C353AD3D-7207-416E-A4C4-7FE3BEE0E887}";
#endregion
  }
}
