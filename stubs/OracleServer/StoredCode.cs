// Stand-in for the Oracle server (part of stubs/OracleServer): triggers and standalone procedures
// and functions (CREATE [OR REPLACE] TRIGGER|PROCEDURE|FUNCTION, DROP, ALL_TRIGGERS, ALL_OBJECTS;
// a table's triggers go with it). A BEFORE INSERT ... FOR EACH ROW
// trigger whose body only sets :NEW columns (SELECT expr INTO :NEW.col FROM DUAL; or
// :NEW.col := expr;) runs on each INSERT ... VALUES into its table: the row takes those values.
// Other triggers and the routines are kept and listed, not run.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace OracleServer
{
  /// <summary>A trigger as ALL_TRIGGERS lists it, with the :NEW columns it sets (null: not run).</summary>
  internal sealed class StoredTrigger
  {
    public string Owner, Name, Table, Type, Events;
    public List<KeyValuePair<string, string>> Sets;
  }

  /// <summary>A standalone procedure or function and its type (PROCEDURE, FUNCTION).</summary>
  internal sealed class StoredRoutine
  {
    public string Owner, Name, Type;
  }

  public sealed partial class SqlEngine
  {
    private readonly Dictionary<string, StoredTrigger> triggers = new Dictionary<string, StoredTrigger>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, StoredRoutine> routines = new Dictionary<string, StoredRoutine>(StringComparer.OrdinalIgnoreCase);

    internal void StoreRoutine(StoredRoutine routine, bool replace)
    {
      lock (routines)
      {
        StoredRoutine old;
        if (routines.TryGetValue(routine.Name, out old) && (!replace || old.Type != routine.Type)) throw new OraException(955, "name is already used by an existing object");
        routines[routine.Name] = routine;
      }
    }

    internal void DropRoutine(string type, string name)
    {
      lock (routines)
      {
        StoredRoutine old;
        if (!routines.TryGetValue(name, out old) || old.Type != type) throw new OraException(4043, "object " + name + " does not exist");
        routines.Remove(name);
      }
    }

    internal List<StoredRoutine> Routines() { lock (routines) return new List<StoredRoutine>(routines.Values); }

    internal void StoreTrigger(StoredTrigger trigger, bool replace)
    {
      lock (triggers)
      {
        if (!replace && triggers.ContainsKey(trigger.Name)) throw new OraException(4081, "trigger '" + trigger.Name + "' already exists");
        triggers[trigger.Name] = trigger;
      }
    }

    internal void DropTrigger(string name)
    {
      lock (triggers)
        if (!triggers.Remove(name)) throw new OraException(4080, "trigger '" + name + "' does not exist");
    }

    internal void DropTriggersOn(string table)
    {
      lock (triggers)
        foreach (StoredTrigger t in new List<StoredTrigger>(triggers.Values))
          if (string.Equals(t.Table, table, StringComparison.OrdinalIgnoreCase)) triggers.Remove(t.Name);
    }

    internal List<StoredTrigger> Triggers() { lock (triggers) return new List<StoredTrigger>(triggers.Values); }
  }

  internal sealed partial class SqlSession
  {
    private const string QualifiedName = @"((?:(?:""[^""]+""|\w+)\s*\.\s*)?(""[^""]+""|\w+))";
    private static readonly Regex TriggerRe = new Regex(@"^CREATE\s+(OR\s+REPLACE\s+)?TRIGGER\s+" + QualifiedName + @"\s+(BEFORE|AFTER|INSTEAD\s+OF)\s+(.+?)\s+ON\s+" + QualifiedName +
      @"(\s+REFERENCING\s+(?:(?:NEW|OLD|PARENT)\s+AS\s+\w+\s*)+)?(\s+FOR\s+EACH\s+ROW)?\s*(?:WHEN\s*\(.*?\)\s*)?((?:DECLARE|BEGIN)\b.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    private static readonly Regex InsertRe = new Regex(@"^INSERT\s+INTO\s+" + QualifiedName + @"\s*(?:\(([^()]*)\))?\s*VALUES\s*\((.*)\)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

    /// <summary>CREATE [OR REPLACE] TRIGGER and DROP TRIGGER; false for other statements.</summary>
    private bool StoredCodeDdl(string sql)
    {
      sql = sql.Trim().TrimEnd('/').Trim();
      Match m = TriggerRe.Match(sql);
      if (m.Success)
      {
        Commit();
        string type = m.Groups[4].Value.ToUpperInvariant();
        type = type.StartsWith("INSTEAD") ? "INSTEAD OF" : type + (m.Groups[9].Success ? " EACH ROW" : " STATEMENT");
        string events = Regex.Replace(Regex.Replace(m.Groups[5].Value.ToUpperInvariant(), @"\s+OF\s+.*?(?=\s+OR\s+|$)", ""), @"\s+", " ");
        StoredTrigger trigger = new StoredTrigger
        {
          Owner = User.ToUpperInvariant(), Name = OraName(m.Groups[3].Value), Table = OraName(m.Groups[7].Value), Type = type, Events = events
        };
        if (type == "BEFORE EACH ROW" && events.Contains("INSERT"))
        {
          Match alias = Regex.Match(m.Groups[8].Value, @"\bNEW\s+AS\s+(\w+)", RegexOptions.IgnoreCase);
          trigger.Sets = NewValues(m.Groups[10].Value, alias.Success ? alias.Groups[1].Value : "NEW");
        }
        engine.StoreTrigger(trigger, m.Groups[1].Success);
        return true;
      }
      m = Regex.Match(sql, @"^CREATE\s+(OR\s+REPLACE\s+)?(PROCEDURE|FUNCTION)\s+" + QualifiedName + @"(?=[\s(]).*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      if (m.Success)
      {
        Commit();
        engine.StoreRoutine(new StoredRoutine { Owner = User.ToUpperInvariant(), Name = OraName(m.Groups[4].Value), Type = m.Groups[2].Value.ToUpperInvariant() }, m.Groups[1].Success);
        return true;
      }
      m = Regex.Match(sql, @"^DROP\s+(TRIGGER|PROCEDURE|FUNCTION)\s+" + QualifiedName + @"\s*;?$", RegexOptions.IgnoreCase);
      if (!m.Success) return false;
      Commit();
      if (m.Groups[1].Value.ToUpperInvariant() == "TRIGGER") engine.DropTrigger(OraName(m.Groups[3].Value));
      else engine.DropRoutine(m.Groups[1].Value.ToUpperInvariant(), OraName(m.Groups[3].Value));
      return true;
    }

    /// <summary>The column and expression of each statement of a body that only sets :NEW columns; null for any other body.</summary>
    private static List<KeyValuePair<string, string>> NewValues(string body, string row)
    {
      Match m = Regex.Match(body, @"^BEGIN\b(.*)\bEND\s*;?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      if (!m.Success) return null;
      string column = @":" + row + @"\s*\.\s*(""[^""]+""|\w+)";
      List<KeyValuePair<string, string>> sets = new List<KeyValuePair<string, string>>();
      foreach (string statement in SplitStatements(m.Groups[1].Value))
      {
        Match into = Regex.Match(statement, @"^SELECT\s+(.+?)\s+INTO\s+" + column + @"\s+FROM\s+DUAL$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        Match assign = Regex.Match(statement, @"^" + column + @"\s*:=\s*(.+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (into.Success) sets.Add(new KeyValuePair<string, string>(OraName(into.Groups[2].Value), Regex.Replace(into.Groups[1].Value, column, ":NEW.$1", RegexOptions.IgnoreCase)));
        else if (assign.Success) sets.Add(new KeyValuePair<string, string>(OraName(assign.Groups[1].Value), Regex.Replace(assign.Groups[2].Value, column, ":NEW.$1", RegexOptions.IgnoreCase)));
        else return null;
      }
      return sets;
    }

    /// <summary>
    /// An INSERT ... VALUES into a table with BEFORE INSERT row triggers that set :NEW columns, with
    /// those columns' values in it (a :NEW.col in an expression is the row's value of col).
    /// </summary>
    private string FireInsertTriggers(string sql)
    {
      Match m = InsertRe.Match(sql);
      if (!m.Success) return sql;
      string table = OraName(m.Groups[2].Value);
      List<StoredTrigger> fired = engine.Triggers().FindAll(t => t.Sets != null && string.Equals(t.Table, table, StringComparison.OrdinalIgnoreCase));
      if (fired.Count == 0) return sql;
      List<string> columns = m.Groups[3].Success ? SplitArguments(m.Groups[3].Value) : new List<string>();
      if (!m.Groups[3].Success)
        using (SqliteCommand cmd = conn.CreateCommand())
        {
          cmd.CommandText = "SELECT name FROM pragma_table_info(@t)";
          cmd.Parameters.AddWithValue("@t", table);
          using (SqliteDataReader r = cmd.ExecuteReader()) while (r.Read()) columns.Add("\"" + r.GetString(0) + "\"");
        }
      List<string> values = SplitArguments(m.Groups[4].Value);
      foreach (StoredTrigger trigger in fired)
        foreach (KeyValuePair<string, string> set in trigger.Sets)
        {
          string value = Regex.Replace(set.Value, @":NEW\.(""[^""]+""|\w+)", x =>
          {
            int k = columns.FindIndex(c => string.Equals(OraName(c), OraName(x.Groups[1].Value), StringComparison.OrdinalIgnoreCase));
            return k < 0 || k >= values.Count ? "NULL" : "(" + values[k] + ")";
          }, RegexOptions.IgnoreCase);
          int i = columns.FindIndex(c => string.Equals(OraName(c), set.Key, StringComparison.OrdinalIgnoreCase));
          if (i < 0) { columns.Add("\"" + set.Key + "\""); values.Add(value); }
          // A value that carries binds stays in the text (binds go by position), the trigger's value wins.
          else values[i] = values[i].Contains(":") ? "(CASE WHEN (" + values[i] + ") IS NULL THEN " + value + " ELSE " + value + " END)" : value;
        }
      return "INSERT INTO " + m.Groups[1].Value + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")";
    }

    private void RefreshTriggers()
    {
      Exec("DELETE FROM temp.ALL_TRIGGERS");
      foreach (StoredTrigger t in engine.Triggers())
        Insert("INSERT INTO temp.ALL_TRIGGERS VALUES (@0, @1, @2, @3, @0, @4, 'ENABLED')", t.Owner, t.Name, t.Type, t.Events, t.Table);
    }
  }
}
