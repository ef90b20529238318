/*
 * Oracle schema filter that takes its current-schema expression and name case from the server type
 * and keeps each generated IN list within 1000 items. BuildFilter uses the base output when every
 * schema has at most 1000 tables. Otherwise it rebuilds the filter, splitting each schema's tables
 * into chunks of 1000 that are joined by OR, with each chunk repeating the owner condition.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Metadata.Edm;
using System.Linq;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Entity.Configuration;
using Devart.Common.Entity;

namespace Devart.Data.Oracle.Entity
{
  internal class UserSchemaFilter : EntitySchemaFilter
  {
    /// <summary>
    /// Largest number of literals written into one IN list; a schema with exactly 1000 tables still
    /// takes the base path.
    /// </summary>
    private const int MAX_ITEM_IN_IN = 1000;
    private string _currentSchemaFunction;
    private bool _needConvertToUpperCase;

    public UserSchemaFilter(OracleServerVersionBase config)
    {
      // Oracle reads the session's current schema through SYS_CONTEXT and keeps name case.
      // TimesTen uses USER and upper-cases names. Any other server type throws
      // InvalidOperationException.
      if (config.ServerType == OracleServerType.Oracle)
      {
        _currentSchemaFunction = $"SYS_CONTEXT('USERENV', 'CURRENT_SCHEMA')";
        _needConvertToUpperCase = false;
      }
      else if (config.ServerType == OracleServerType.TimesTen)
      {
        _currentSchemaFunction = "USER";
        _needConvertToUpperCase = true;
      }
      else
        throw ExceptionFactory.CreateUnexpectedServerTypeException(config.ServerType);
    }

    public override string BuildFilter(string schemaColumn, string tableColumn)
    {
      if (SchemaObjects.Values.All(l => l.Count <= MAX_ITEM_IN_IN))
        return base.BuildFilter(schemaColumn, tableColumn);
      else 
      {
        StringBuilder ssql = new StringBuilder();
        bool first = true;
        List<string> lKeys = SchemaObjects.Keys.ToList();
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
          if (tableColumn != null)
          {
            // ToList copies the list, so removing chunks below leaves SchemaObjects unchanged and
            // the filter can be built again.
            List<string> tables = SchemaObjects[key].ToList();
            bool first2 = true;
            while (tables.Count > 0)
            {
              // Takes at most 1000 names and removes as many; 2500 tables give chunks of 1000,
              // 1000 and 500.
              var subList = tables.Take(MAX_ITEM_IN_IN).ToList();
              tables.RemoveRange(0, Math.Min(MAX_ITEM_IN_IN, tables.Count));
              if (first2)
                first2 = false;
              else
              {
                // Each later chunk repeats the owner condition after OR. Inside the group AND
                // binds tighter than OR, so 2500 HR tables give (OWNER = 'HR' AND T IN (1000) OR
                // OWNER = 'HR' AND T IN (1000) OR OWNER = 'HR' AND T IN (500)).
                ssql.Append("\n    OR ");
                // ORA/MsSQL doesn't allow to put ( tab IN('a', 'b')) in a set with > 1000 tables
                if (IncludeOwnerColumn)
                {
                  if (key == CurrentSchemaMarker)
                    ssql.AppendFormat("{0} = {1}", schemaColumn, GetCurrentSchema());
                  else
                  {
                    string upperCaseKey = NormalizeName(key);
                    ssql.AppendFormat("{0} = '{1}'", schemaColumn, EscapeLiteral(upperCaseKey));
                  }
                  if (tableColumn != null)
                    ssql.Append(" AND ");
                }
              }
              AppendIn(tableColumn, ssql, subList);
            }
          }
          ssql.Append(")");
        }
        ssql.Append(")");
        return ssql.ToString();
      }
    }

    /// <summary>
    /// A chunk with one name becomes an equality test, as in the base class; longer chunks become
    /// IN lists separated by GetSeparator().
    /// </summary>
    private void AppendIn(string tableColumn, StringBuilder ssql, List<string> tables)
    {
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

    internal override string GetCurrentSchema()
    {
      return _currentSchemaFunction;
    }
   
    /// <summary>
    /// With these overrides, NormalizeName upper-cases names on TimesTen, and on Oracle only when
    /// quoted output is on; otherwise names keep their case.
    /// </summary>
    protected override bool UseUpperCase()
    {
      return _needConvertToUpperCase;
    }

    protected override bool UseLowerCase()
    {
      return false;
    }
  }
}
