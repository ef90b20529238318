// Stand-in for the Oracle server (part of stubs/OracleServer): the stored PL/SQL the provider's
// components call - the DBMS_ALERT and DBMS_PIPE packages (alerts delivered at commit, pipes shared
// by all sessions, waits with a timeout in seconds), user packages (CREATE PACKAGE [BODY], their
// arguments in ALL_ARGUMENTS, package variables per session, calls of their procedures and
// functions, whose bodies run statement by statement through the SQL engine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace OracleServer
{
  /// <summary>Alerts and pipes shared by the sessions of one engine.</summary>
  internal sealed class Messaging
  {
    private readonly object gate = new object();
    private readonly List<SqlSession> sessions = new List<SqlSession>();
    private readonly Dictionary<string, Queue<List<object[]>>> pipes = new Dictionary<string, Queue<List<object[]>>>(StringComparer.OrdinalIgnoreCase);

    public void Register(SqlSession session, string name)
    {
      lock (gate) { session.Registered.Add(name); if (!sessions.Contains(session)) sessions.Add(session); }
    }

    public void Remove(SqlSession session, string name)
    {
      lock (gate)
      {
        if (name == null) session.Registered.Clear(); else session.Registered.Remove(name);
        if (name == null) session.Signaled.Clear(); else session.Signaled.Remove(name);
        if (session.Registered.Count == 0) sessions.Remove(session);
      }
    }

    /// <summary>A committed transaction's signals reach every session registered for them (the last message wins).</summary>
    public void Deliver(List<KeyValuePair<string, string>> signals)
    {
      lock (gate)
      {
        foreach (KeyValuePair<string, string> signal in signals)
          foreach (SqlSession s in sessions)
            if (s.Registered.Contains(signal.Key)) s.Signaled[signal.Key] = signal.Value;
        Monitor.PulseAll(gate);
      }
    }

    /// <summary>Waits for one of the named alerts (null: any registered one); status 0 with its name and message, or 1 on timeout.</summary>
    public int Wait(SqlSession session, string only, double seconds, out string name, out string message)
    {
      DateTime end = DateTime.UtcNow.AddSeconds(Math.Min(seconds, 86400000));
      lock (gate)
      {
        if (session.Registered.Count == 0 || only != null && !session.Registered.Contains(only))
          throw new OraException(20000, "ORU-10024: there are no alerts registered");
        while (true)
        {
          foreach (KeyValuePair<string, string> s in session.Signaled)
            if (only == null || string.Equals(s.Key, only, StringComparison.OrdinalIgnoreCase))
            {
              name = s.Key; message = s.Value;
              session.Signaled.Remove(s.Key);
              return 0;
            }
          double left = (end - DateTime.UtcNow).TotalMilliseconds;
          if (left <= 0) { name = message = null; return 1; }
          Pause(session, left);
        }
      }
    }

    /// <summary>Waits (gate held) up to the time left, a short slice at a time: a break from the client cancels the call (ORA-01013).</summary>
    private void Pause(SqlSession session, double left)
    {
      if (session.Interrupted != null && session.Interrupted()) throw new OraException(1013, "user requested cancel of current operation");
      Monitor.Wait(gate, (int) Math.Min(left, 200));
    }

    /// <summary>Checks ready until it holds or the timeout in seconds passes (false then).</summary>
    public bool Poll(SqlSession session, double seconds, Func<bool> ready)
    {
      DateTime end = DateTime.UtcNow.AddSeconds(Math.Min(seconds, 86400000));
      lock (gate)
        while (true)
        {
          if (ready()) return true;
          double left = (end - DateTime.UtcNow).TotalMilliseconds;
          if (left <= 0) return false;
          Pause(session, left);
        }
    }

    public void Send(string pipe, List<object[]> items)
    {
      lock (gate)
      {
        Queue<List<object[]>> queue;
        if (!pipes.TryGetValue(pipe, out queue)) pipes[pipe] = queue = new Queue<List<object[]>>();
        queue.Enqueue(items);
        Monitor.PulseAll(gate);
      }
    }

    /// <summary>The pipe's next message, or null when none came within the timeout.</summary>
    public List<object[]> Receive(SqlSession session, string pipe, double seconds)
    {
      DateTime end = DateTime.UtcNow.AddSeconds(Math.Min(seconds, 86400000));
      lock (gate)
      {
        while (true)
        {
          Queue<List<object[]>> queue;
          if (pipes.TryGetValue(pipe, out queue) && queue.Count > 0) return queue.Dequeue();
          double left = (end - DateTime.UtcNow).TotalMilliseconds;
          if (left <= 0) return null;
          Pause(session, left);
        }
      }
    }
  }

  /// <summary>A stored package: its specification and body texts and the routines the specification declares.</summary>
  internal sealed class StoredPackage
  {
    public string Owner, Name, Spec, Body;
    public List<Routine> Routines = new List<Routine>();
  }

  internal sealed class Routine
  {
    public string Name, ReturnType;
    public List<string[]> Parameters = new List<string[]>(); // name, IN|OUT|IN/OUT, type, default
  }

  /// <summary>RETURN inside a routine: ends it with the value.</summary>
  internal sealed class ReturnSignal : Exception
  {
    public readonly object Value;
    public ReturnSignal(object value) { Value = value; }
  }

  internal sealed partial class SqlSession
  {
    public readonly HashSet<string> Registered = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, string> Signaled = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private readonly List<KeyValuePair<string, string>> signals = new List<KeyValuePair<string, string>>();
    private readonly List<object[]> packBuffer = new List<object[]>();  // item type code, value
    private List<object[]> unpackBuffer = new List<object[]>();
    private readonly Dictionary<string, Dictionary<string, object>> packageState = new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);
    // True when the client sent something during the call (a break).
    public Func<bool> Interrupted;
    // The wire types of the running block's binds (by name), as the client described them.
    public byte[] BindTypes;
    private readonly Dictionary<string, byte> bindTypes = new Dictionary<string, byte>(StringComparer.OrdinalIgnoreCase);

    private static readonly Regex CallRe = new Regex(@"^([A-Za-z_][\w$#]*(?:\s*\.\s*[A-Za-z_][\w$#]*){0,2})\s*(?:\((.*)\))?$", RegexOptions.Singleline);
    private static readonly Regex PackageRe = new Regex(@"^CREATE\s+(?:OR\s+REPLACE\s+)?PACKAGE\s+(BODY\s+)?(?:""?\w+""?\.)?""?(\w+)""?\s+(?:IS|AS)\b(.*?)(?:\bEND\s*(?:\w+)?\s*;?\s*/?\s*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

    /// <summary>Alerts signaled in the transaction go out when it commits, and are dropped when it rolls back.</summary>
    private void EndTransaction(bool commit)
    {
      if (commit && signals.Count > 0) engine.Messages.Deliver(new List<KeyValuePair<string, string>>(signals));
      signals.Clear();
    }

    /// <summary>CREATE [OR REPLACE] PACKAGE [BODY] and DROP PACKAGE [BODY]; false for other statements.</summary>
    private bool PackageDdl(string sql)
    {
      Match m = PackageRe.Match(sql);
      if (m.Success)
      {
        Commit();
        engine.StorePackage(User.ToUpperInvariant(), m.Groups[2].Value.ToUpperInvariant(), m.Groups[1].Success, m.Groups[3].Value);
        lock (packageState) packageState.Remove(m.Groups[2].Value);
        return true;
      }
      m = Regex.Match(sql, @"^DROP\s+PACKAGE\s+(BODY\s+)?(?:\w+\.)?""?(\w+)""?\s*;?$", RegexOptions.IgnoreCase);
      if (!m.Success) return false;
      Commit();
      engine.DropPackage(m.Groups[2].Value, m.Groups[1].Success);
      packageState.Remove(m.Groups[2].Value);
      return true;
    }

    /// <summary>The routines a package specification declares, with their parameters.</summary>
    internal static List<Routine> ParseRoutines(string spec)
    {
      List<Routine> routines = new List<Routine>();
      foreach (string decl in SplitDeclarations(spec))
      {
        Match m = Regex.Match(decl, @"^(PROCEDURE|FUNCTION)\s+""?(\w+)""?\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (!m.Success) continue;
        Routine r = new Routine { Name = m.Groups[2].Value.ToUpperInvariant() };
        string rest = m.Groups[3].Value.Trim();
        if (rest.StartsWith("("))
        {
          int close = Closing(rest, 0);
          foreach (string p in SplitArguments(rest.Substring(1, close - 1)))
          {
            Match pm = Regex.Match(p.Trim(), @"^""?(\w+)""?\s+(IN\s+OUT\b|OUT\b|IN\b)?\s*(?:NOCOPY\s+)?(.+?)(?:\s*(?::=|\bDEFAULT\b)\s*(.+))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!pm.Success) continue;
            string mode = Regex.Replace(pm.Groups[2].Value.ToUpperInvariant().Trim(), @"\s+", "/");
            r.Parameters.Add(new[] { pm.Groups[1].Value.ToUpperInvariant(), mode == "" ? "IN" : mode, pm.Groups[3].Value.Trim(), pm.Groups[4].Success ? pm.Groups[4].Value : null });
          }
          rest = rest.Substring(close + 1);
        }
        Match ret = Regex.Match(rest, @"^\s*RETURN\s+(.+?)\s*(?:\b(?:IS|AS)\b.*)?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (m.Groups[1].Value.ToUpperInvariant() == "FUNCTION" && ret.Success) r.ReturnType = ret.Groups[1].Value;
        routines.Add(r);
      }
      return routines;
    }

    /// <summary>A declared PL/SQL type as ALL_ARGUMENTS names it: (data type, length, precision, scale).</summary>
    private object[] ArgumentType(string type)
    {
      Match col = Regex.Match(type, @"^(?:\w+\.)?(\w+)\.(\w+)%TYPE$", RegexOptions.IgnoreCase);
      if (col.Success)
        using (Microsoft.Data.Sqlite.SqliteCommand cmd = conn.CreateCommand())
        {
          cmd.CommandText = "SELECT type FROM pragma_table_info(@t) WHERE name = @c COLLATE NOCASE";
          cmd.Parameters.AddWithValue("@t", col.Groups[1].Value);
          cmd.Parameters.AddWithValue("@c", col.Groups[2].Value);
          type = cmd.ExecuteScalar() as string ?? "VARCHAR2";
        }
      string upper = type.ToUpperInvariant().Trim();
      if (upper == "SYS_REFCURSOR" || upper.EndsWith("REF CURSOR")) return new object[] { "REF CURSOR", null, null, null };
      if (upper == "INTEGER" || upper == "PLS_INTEGER" || upper == "BINARY_INTEGER") return new object[] { "NUMBER", 22, 38, 0 };
      return new object[] { TypePart(upper, 0), TypePart(upper, 1), TypePart(upper, 2), TypePart(upper, 3) };
    }

    /// <summary>
    /// Fills this session's rows of ALL_OBJECTS that the engine keeps: PACKAGE, and PACKAGE BODY once
    /// it has one; standalone PROCEDURE and FUNCTION; TRIGGER.
    /// </summary>
    private void RefreshPackageObjects()
    {
      Exec("DELETE FROM temp.ALL_PACKAGE_OBJECTS");
      List<string[]> objects = new List<string[]>();
      foreach (StoredPackage package in engine.Packages())
        foreach (string type in package.Body != null ? new[] { "PACKAGE", "PACKAGE BODY" } : new[] { "PACKAGE" })
          objects.Add(new[] { package.Owner.ToUpperInvariant(), package.Name.ToUpperInvariant(), type });
      foreach (StoredRoutine routine in engine.Routines()) objects.Add(new[] { routine.Owner, routine.Name, routine.Type });
      foreach (StoredTrigger trigger in engine.Triggers()) objects.Add(new[] { trigger.Owner, trigger.Name, "TRIGGER" });
      using (Microsoft.Data.Sqlite.SqliteCommand cmd = conn.CreateCommand())
      {
        cmd.CommandText = "INSERT INTO temp.ALL_PACKAGE_OBJECTS VALUES (@o, @n, @t)";
        foreach (string[] o in objects)
        {
          cmd.Parameters.Clear();
          cmd.Parameters.AddWithValue("@o", o[0]);
          cmd.Parameters.AddWithValue("@n", o[1]);
          cmd.Parameters.AddWithValue("@t", o[2]);
          cmd.ExecuteNonQuery();
        }
      }
    }

    /// <summary>Fills this session's ALL_ARGUMENTS from the stored packages: the return value at position 0, a routine without arguments as one row with no data type.</summary>
    private void RefreshArguments()
    {
      Exec("DELETE FROM temp.ALL_ARGUMENTS");
      foreach (StoredPackage package in engine.Packages())
      {
        Dictionary<string, int> count = new Dictionary<string, int>();
        foreach (Routine r in package.Routines) count[r.Name] = count.ContainsKey(r.Name) ? count[r.Name] + 1 : 1;
        Dictionary<string, int> seen = new Dictionary<string, int>();
        foreach (Routine r in package.Routines)
        {
          seen[r.Name] = seen.ContainsKey(r.Name) ? seen[r.Name] + 1 : 1;
          string overload = count[r.Name] > 1 ? seen[r.Name].ToString(CultureInfo.InvariantCulture) : null;
          List<object[]> rows = new List<object[]>();
          if (r.ReturnType != null) rows.Add(new object[] { null, "OUT", ArgumentType(r.ReturnType), null });
          foreach (string[] p in r.Parameters) rows.Add(new object[] { p[0], p[1], ArgumentType(p[2]), p[3] });
          if (rows.Count == 0) rows.Add(new object[] { null, "IN", new object[4], null });
          for (int i = 0; i < rows.Count; i++)
            using (Microsoft.Data.Sqlite.SqliteCommand cmd = conn.CreateCommand())
            {
              object[] type = (object[]) rows[i][2];
              cmd.CommandText = "INSERT INTO temp.ALL_ARGUMENTS VALUES (@o, @n, @p, @ov, @a, @pos, @seq, 0, @t, @d, @io, @l, @pr, @s, NULL, NULL)";
              object[] values = { package.Owner, r.Name, package.Name, overload, rows[i][0], r.ReturnType != null ? i : i + 1, i + 1, type[0], rows[i][3] != null ? "Y" : "N", rows[i][1], type[1], type[2], type[3] };
              string[] names = { "@o", "@n", "@p", "@ov", "@a", "@pos", "@seq", "@t", "@d", "@io", "@l", "@pr", "@s" };
              for (int k = 0; k < names.Length; k++) cmd.Parameters.AddWithValue(names[k], values[k] ?? DBNull.Value);
              cmd.ExecuteNonQuery();
            }
        }
      }
    }

    /// <summary>
    /// A call statement or function expression: a DBMS_ALERT/DBMS_PIPE routine, a package's
    /// routine or variable. False when the name is none of these (the statement is SQL).
    /// </summary>
    private bool TryCall(string text, Dictionary<string, object> vars, HashSet<string> outputs, out object result)
    {
      result = null;
      Match m = CallRe.Match(text.Trim());
      if (!m.Success) return false;
      List<string> parts = new List<string>(Regex.Split(m.Groups[1].Value, @"\s*\.\s*"));
      if (parts.Count == 3 && engine.IsSchema(parts[0]) || parts.Count > 1 && parts[0].ToUpperInvariant() == "SYS") parts.RemoveAt(0);
      List<string> args = m.Groups[2].Success ? SplitArguments(m.Groups[2].Value) : new List<string>();
      string name = string.Join(".", parts).ToUpperInvariant();
      switch (name)
      {
        case "DBMS_ALERT.REGISTER": engine.Messages.Register(this, Text(Arg(args, 0, vars))); return true;
        case "DBMS_ALERT.REMOVE": engine.Messages.Remove(this, Text(Arg(args, 0, vars))); return true;
        case "DBMS_ALERT.REMOVEALL": engine.Messages.Remove(this, null); return true;
        case "DBMS_ALERT.SIGNAL": signals.Add(new KeyValuePair<string, string>(Text(Arg(args, 0, vars)).ToUpperInvariant(), Text(Arg(args, 1, vars)))); return true;
        case "DBMS_ALERT.WAITANY":
        case "DBMS_ALERT.WAITONE":
        {
          bool any = name.EndsWith("ANY");
          string alert, message;
          int status = engine.Messages.Wait(this, any ? null : Text(Arg(args, 0, vars)), args.Count > 3 ? Convert.ToDouble(Arg(args, 3, vars), CultureInfo.InvariantCulture) : 86400000, out alert, out message);
          if (any) SetArg(args, 0, vars, outputs, alert);
          SetArg(args, 1, vars, outputs, message);
          SetArg(args, 2, vars, outputs, (long) status);
          return true;
        }
        case "DBMS_PIPE.PACK_MESSAGE":
        case "DBMS_PIPE.PACK_MESSAGE_RAW":
        case "DBMS_PIPE.PACK_MESSAGE_ROWID":
        {
          object value = Arg(args, 0, vars);
          byte type;
          string bind = Regex.Match(args.Count > 0 ? args[0].Trim() : "", @"^:(\w+)$").Groups[1].Value;
          bindTypes.TryGetValue(bind, out type);
          int code = name.EndsWith("RAW") ? 23 : name.EndsWith("ROWID") ? 11 : type == 12 || type == 180 ? 12 : value is long || value is double ? 6 : value is byte[] ? 23 : 9;
          packBuffer.Add(new object[] { code, value });
          return true;
        }
        case "DBMS_PIPE.SEND_MESSAGE":
          engine.Messages.Send(Text(Arg(args, 0, vars)), new List<object[]>(packBuffer));
          packBuffer.Clear();
          result = 0L;
          return true;
        case "DBMS_PIPE.RECEIVE_MESSAGE":
        {
          List<object[]> message = engine.Messages.Receive(this, Text(Arg(args, 0, vars)), args.Count > 1 ? Convert.ToDouble(Arg(args, 1, vars), CultureInfo.InvariantCulture) : 86400000);
          if (message != null) unpackBuffer = message;
          result = message != null ? 0L : 1L;
          return true;
        }
        case "DBMS_PIPE.NEXT_ITEM_TYPE":
          result = unpackBuffer.Count > 0 ? Convert.ToInt64(unpackBuffer[0][0]) : 0L;
          return true;
        case "DBMS_PIPE.UNPACK_MESSAGE":
        case "DBMS_PIPE.UNPACK_MESSAGE_RAW":
        case "DBMS_PIPE.UNPACK_MESSAGE_ROWID":
          if (unpackBuffer.Count == 0) throw new OraException(6556, "the pipe is empty, cannot fulfill the unpack_message request");
          SetArg(args, 0, vars, outputs, unpackBuffer[0][1]);
          unpackBuffer.RemoveAt(0);
          return true;
        case "DBMS_PICKLER.GET_TYPE_SHAPE":
        {
          // (owner, name, out type id, out record length, out shape, out extra): 0 when the type is there.
          ObjectType type = engine.Type(Text(Arg(args, 1, vars)));
          if (type == null || !string.Equals(type.Owner, Text(Arg(args, 0, vars)), StringComparison.OrdinalIgnoreCase)) { result = 1L; return true; }
          SetArg(args, 2, vars, outputs, type.Oid);
          SetArg(args, 3, vars, outputs, 0L);
          SetArg(args, 4, vars, outputs, Shape(type));
          SetArg(args, 5, vars, outputs, null);
          result = 0L;
          return true;
        }
        case "UTL_REF.SELECT_OBJECT":
          SetArg(args, 1, vars, outputs, Dereference(Arg(args, 0, vars) as byte[]));
          return true;
        case "DBMS_PIPE.RESET_BUFFER":
          packBuffer.Clear();
          return true;
      }
      if (Queueing(name, args, vars, outputs, out result)) return true;
      if (parts.Count != 2) return false;
      StoredPackage package = engine.Package(parts[0]);
      if (package == null) return false;
      Dictionary<string, object> state = PackageState(package);
      string member = parts[1].ToUpperInvariant();
      if (!m.Groups[2].Success && state.ContainsKey(member)) { result = state[member]; return true; }
      Routine routine = package.Routines.Find(r => r.Name == member && r.Parameters.Count >= args.Count);
      if (routine == null) throw new OraException(6550, "line 1, column 7: PLS-00302: component '" + member + "' must be declared");
      result = Invoke(package, routine, args, vars, outputs);
      return true;
    }

    /// <summary>Assigns to a package variable (PKG.NAME := value); false for any other target.</summary>
    private bool SetPackageVariable(string target, object value)
    {
      string[] parts = Regex.Split(target.Trim(), @"\s*\.\s*");
      if (parts.Length != 2) return false;
      StoredPackage package = engine.Package(parts[0]);
      if (package == null) return false;
      Dictionary<string, object> state = PackageState(package);
      if (!state.ContainsKey(parts[1].ToUpperInvariant())) throw new OraException(6550, "PLS-00302: component '" + parts[1].ToUpperInvariant() + "' must be declared");
      state[parts[1].ToUpperInvariant()] = value;
      return true;
    }

    /// <summary>The session's copy of a package's variables, set up by their declarations on first use.</summary>
    private Dictionary<string, object> PackageState(StoredPackage package)
    {
      Dictionary<string, object> state;
      if (packageState.TryGetValue(package.Name, out state)) return state;
      state = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
      packageState[package.Name] = state;
      Declare(package.Spec, state);
      if (package.Body != null) Declare(package.Body, state);
      return state;
    }

    /// <summary>Variable declarations (name [CONSTANT] type [:= expr]) of a declaration section; routines, types, cursors and pragmas are skipped.</summary>
    private void Declare(string section, Dictionary<string, object> vars)
    {
      foreach (string decl in SplitDeclarations(section))
      {
        if (Regex.IsMatch(decl, @"^(PROCEDURE|FUNCTION|TYPE|SUBTYPE|CURSOR|PRAGMA)\b", RegexOptions.IgnoreCase)) continue;
        Match m = Regex.Match(decl, @"^""?(\w+)""?\s+(?:CONSTANT\s+)?[\w.%]+(?:\s*\([^)]*\))?(?:\s+NOT\s+NULL)?(?:\s*(?::=|\bDEFAULT\b)\s*(.+))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (!m.Success) continue;
        vars[m.Groups[1].Value.ToUpperInvariant()] = m.Groups[2].Success ? Evaluate(m.Groups[2].Value, vars) : null;
      }
    }

    /// <summary>An expression's value: a call, else SELECT expr FROM DUAL with the variables bound.</summary>
    private object Evaluate(string expression, Dictionary<string, object> vars)
    {
      object value;
      if (TryCall(expression, vars, new HashSet<string>(), out value) || TryElement(expression, vars, out value)) return value;
      // A cursor variable (RETURN c) is its opened cursor, not a value SQLite can select.
      Match name = Regex.Match(BindLocals(expression, vars), @"^\s*:(\w+)\s*$");
      if (name.Success && vars.TryGetValue(name.Groups[1].Value, out value) && value is Result) return value;
      Result r = RunWith("SELECT " + BindLocals(expression, vars) + " FROM DUAL", vars);
      return r.Rows.Count > 0 ? r.Rows[0][0] : null;
    }

    /// <summary>
    /// Runs a package routine: its parameters from the arguments (positional or name =&gt; value,
    /// else their defaults), its declarations, then its block with every local name bound;
    /// OUT and IN OUT values go back to the caller's bind variables.
    /// </summary>
    private object Invoke(StoredPackage package, Routine routine, List<string> args, Dictionary<string, object> callerVars, HashSet<string> callerOutputs)
    {
      string source = package.Body == null ? null : RoutineSource(package.Body, routine);
      if (source == null) throw new OraException(4067, "not executed, package body \"" + package.Owner + "." + package.Name + "\" does not exist");
      Dictionary<string, object> state = PackageState(package);
      Dictionary<string, object> vars = new Dictionary<string, object>(state, StringComparer.OrdinalIgnoreCase);
      string[] targets = new string[routine.Parameters.Count];
      for (int i = 0; i < routine.Parameters.Count; i++)
      {
        string[] p = routine.Parameters[i];
        int index = args.FindIndex(a => Regex.IsMatch(a, @"^\s*" + p[0] + @"\s*=>", RegexOptions.IgnoreCase));
        string arg = index >= 0 ? Regex.Replace(args[index], @"^\s*\w+\s*=>\s*", "") : i < args.Count && !args[i].Contains("=>") ? args[i] : null;
        vars[p[0]] = arg != null && p[1] != "OUT" ? Evaluate(arg, callerVars) : arg == null && p[3] != null ? Evaluate(p[3], callerVars) : null;
        Match bind = Regex.Match(arg ?? "", @"^\s*:(\w+)\s*$");
        if (p[1] != "IN" && bind.Success) targets[i] = bind.Groups[1].Value;
      }
      Match parts = Regex.Match(source, @"\b(?:IS|AS)\b(.*?)\b(BEGIN\b.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      Declare(parts.Groups[1].Value, vars);
      string block = Regex.Replace(parts.Groups[2].Value.Trim(), @"\bEND\s*\w*\s*;?\s*$", "END;", RegexOptions.IgnoreCase);
      object result = null;
      try { RunBlock(BindLocals(block, vars), vars, new HashSet<string>(StringComparer.OrdinalIgnoreCase)); }
      catch (ReturnSignal ret) { result = ret.Value; }
      foreach (string key in new List<string>(state.Keys))
        if (!routine.Parameters.Exists(p => p[0] == key)) state[key] = vars[key];
      for (int i = 0; i < targets.Length; i++)
        if (targets[i] != null) Assign(callerVars, callerOutputs, targets[i], vars[routine.Parameters[i][0]]);
      return result;
    }

    /// <summary>The text of a routine in a package body, from PROCEDURE/FUNCTION name to its END; (first one with as many parameters).</summary>
    private string RoutineSource(string body, Routine routine)
    {
      foreach (string decl in SplitDeclarations(body))
      {
        Match m = Regex.Match(decl, @"^(?:PROCEDURE|FUNCTION)\s+""?" + routine.Name + @"""?\b", RegexOptions.IgnoreCase);
        if (m.Success && ParseRoutines(decl)[0].Parameters.Count == routine.Parameters.Count) return decl;
      }
      return null;
    }

    /// <summary>Writes :name for each local name (outside string literals and not qualified), so the block's statements bind them.</summary>
    private static string BindLocals(string text, Dictionary<string, object> vars)
    {
      if (vars.Count == 0) return text;
      List<string> names = new List<string>(vars.Keys);
      names.Sort((a, b) => b.Length.CompareTo(a.Length));
      Regex local = new Regex(@"(?<![\w$#.:""])(" + string.Join("|", names.ConvertAll(Regex.Escape)) + @")(?![\w$#""]|\s*\.|\s*=>)", RegexOptions.IgnoreCase);
      StringBuilder sb = new StringBuilder();
      foreach (string part in Regex.Split(text, @"('(?:[^']|'')*')"))
        sb.Append(part.StartsWith("'") ? part : local.Replace(part, ":$1"));
      return sb.ToString();
    }

    private object Arg(List<string> args, int index, Dictionary<string, object> vars)
    {
      if (index >= args.Count) return null;
      Match bind = Regex.Match(args[index], @"^\s*:(\w+)\s*$");
      object value;
      if (bind.Success) return vars.TryGetValue(bind.Groups[1].Value, out value) ? value : null;
      return Evaluate(args[index], vars);
    }

    private void SetArg(List<string> args, int index, Dictionary<string, object> vars, HashSet<string> outputs, object value)
    {
      // A bind, or an element of a table bind (:ids(1)).
      Match bind = Regex.Match(index < args.Count ? args[index] : "", @"^\s*:(\w+)\s*(?:\((.+)\))?\s*$", RegexOptions.Singleline);
      if (!bind.Success) throw new OraException(6550, "PLS-00363: expression cannot be used as an assignment target");
      if (bind.Groups[2].Success) SetElement(vars, outputs, bind.Groups[1].Value, bind.Groups[2].Value, value);
      else Assign(vars, outputs, bind.Groups[1].Value, value);
    }

    private static string Text(object value)
    {
      return value == null ? null : value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>Index of the parenthesis closing the one at open.</summary>
    private static int Closing(string text, int open)
    {
      int depth = 0;
      bool quoted = false;
      for (int i = open; i < text.Length; i++)
      {
        if (text[i] == '\'') quoted = !quoted;
        else if (quoted) continue;
        else if (text[i] == '(') depth++;
        else if (text[i] == ')' && --depth == 0) return i;
      }
      throw new OraException(6550, "PLS-00103: Encountered the symbol \"end-of-file\"");
    }

    /// <summary>Splits an argument list on top-level commas.</summary>
    private static List<string> SplitArguments(string text)
    {
      List<string> result = new List<string>();
      int depth = 0, start = 0;
      bool quoted = false;
      for (int i = 0; i < text.Length; i++)
      {
        char ch = text[i];
        if (ch == '\'') quoted = !quoted;
        else if (quoted) continue;
        else if (ch == '(') depth++;
        else if (ch == ')') depth--;
        else if (ch == ',' && depth == 0) { result.Add(text.Substring(start, i - start).Trim()); start = i + 1; }
      }
      if (text.Trim().Length > 0) result.Add(text.Substring(start).Trim());
      return result;
    }

    /// <summary>
    /// Splits a declaration section on top-level semicolons; a routine with a body (IS/AS ...
    /// BEGIN ... END;) stays one piece.
    /// </summary>
    private static List<string> SplitDeclarations(string text)
    {
      List<string> result = new List<string>();
      int depth = 0, start = 0;
      bool quoted = false, routine = false, opened = false;
      for (int i = 0; i < text.Length; i++)
      {
        char ch = text[i];
        if (ch == '\'') { quoted = !quoted; continue; }
        if (quoted) continue;
        if (char.IsLetter(ch) && (i == 0 || !char.IsLetterOrDigit(text[i - 1]) && text[i - 1] != '_'))
        {
          Match w = Regex.Match(text.Substring(i, Math.Min(40, text.Length - i)), @"^(BEGIN|END(?!\s+(IF|LOOP|CASE)\b)|IS|AS|PROCEDURE|FUNCTION)\b", RegexOptions.IgnoreCase);
          string word = w.Success ? w.Groups[1].Value.ToUpperInvariant() : "";
          if (word == "PROCEDURE" || word == "FUNCTION") { if (depth == 0 && !routine) routine = true; }
          else if ((word == "IS" || word == "AS") && routine && depth == 0) opened = true;
          else if (word == "BEGIN") depth++;
          else if (word == "END") depth--;
        }
        if (ch == ';' && depth == 0)
        {
          // A routine with a body ends at the semicolon after its END; a declaration at its own semicolon.
          string piece = text.Substring(start, i - start).Trim();
          if (opened && !Regex.IsMatch(piece, @"\bEND\b\s*\w*\s*$", RegexOptions.IgnoreCase)) continue;
          if (piece.Length > 0) result.Add(piece);
          start = i + 1;
          routine = opened = false;
        }
      }
      if (text.Substring(start).Trim().Length > 0) result.Add(text.Substring(start).Trim());
      return result;
    }
  }
}
