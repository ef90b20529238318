// Stand-in for the Oracle server (part of stubs/OracleServer): runs each statement on SQLite,
// translating the Oracle forms the project's jobs send (DUAL, sequences, schema prefixes, SYSDATE,
// binds, small PL/SQL blocks) and mapping SQLite's errors to the server's ORA- errors. Values cross
// the wire in Oracle's own formats (NUMBER, DATE, TIMESTAMP), encoded here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace OracleServer
{
  /// <summary>An error the server reports as ORA-nnnnn.</summary>
  public sealed class OraException : Exception
  {
    public readonly int Code;
    public OraException(int code, string text) : base("ORA-" + code.ToString("D5") + ": " + text) { Code = code; }
  }

  /// <summary>A described result column: Oracle type code, sizes and name.</summary>
  internal sealed class Column
  {
    public string Name;
    public byte Type;
    public int Length, Precision, Scale;
    public string TypeOwner, TypeName; // an object column's type
  }

  internal sealed class Result
  {
    public Column[] Columns;
    public List<object[]> Rows;
    public long RowCount;
    // A PL/SQL block: its bind names (one per value sent), their values after the run and the
    // names it assigned (out binds); an OPEN ... FOR cursor's value is its Result.
    public List<string> Binds;
    public Dictionary<string, object> Vars;
    public HashSet<string> Outputs;
  }

  /// <summary>The database all sessions share, its users and its sequences.</summary>
  public sealed partial class SqlEngine
  {
    private readonly string connectionString;
    private readonly Dictionary<string, string> users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, long[]> sequences = new Dictionary<string, long[]>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, StoredPackage> packages = new Dictionary<string, StoredPackage>(StringComparer.OrdinalIgnoreCase);
    internal readonly Messaging Messages = new Messaging();

    static SqlEngine() { SQLitePCL.Batteries_V2.Init(); }

    public SqlEngine(string databasePath, IEnumerable<KeyValuePair<string, string>> logins)
    {
      // Unpooled: each session registers its own functions and temporary dictionary views.
      connectionString = new SqliteConnectionStringBuilder { DataSource = databasePath, DefaultTimeout = 10, Pooling = false }.ToString();
      foreach (KeyValuePair<string, string> login in logins) users[login.Key] = login.Value;
      using (SqliteConnection conn = new SqliteConnection(connectionString))
      {
        conn.Open();
        SqliteCommand cmd = conn.CreateCommand();
        cmd.CommandText = "PRAGMA journal_mode=WAL; CREATE TABLE IF NOT EXISTS DUAL (DUMMY VARCHAR2(1)); " +
          "INSERT INTO DUAL SELECT 'X' WHERE NOT EXISTS (SELECT 1 FROM DUAL);" + SqlSession.QueueDictionary;
        cmd.ExecuteNonQuery();
      }
    }

    internal string PasswordOf(string user)
    {
      string password;
      lock (users) return users.TryGetValue(user, out password) ? password : null;
    }

    internal bool IsSchema(string name) { lock (users) return users.ContainsKey(name) || string.Equals(name, "SYS", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "PUBLIC", StringComparison.OrdinalIgnoreCase); }

    internal string[] Users() { lock (users) return new List<string>(users.Keys).ToArray(); }

    internal void AddUser(string user, string password) { lock (users) users[user] = password; }

    internal SqlSession Open(string user) { return new SqlSession(this, connectionString, user); }

    internal long NextVal(string name)
    {
      lock (sequences)
      {
        long[] seq;
        if (!sequences.TryGetValue(name, out seq)) throw new OraException(2289, "sequence does not exist");
        seq[0] = seq[2] == 0 ? seq[0] : seq[0] + seq[1];
        seq[2] = 1;
        return seq[0];
      }
    }

    internal long CurrVal(string name)
    {
      lock (sequences)
      {
        long[] seq;
        if (!sequences.TryGetValue(name, out seq)) throw new OraException(2289, "sequence does not exist");
        if (seq[2] == 0) throw new OraException(8002, "sequence " + name.ToUpperInvariant() + ".CURRVAL is not yet defined in this session");
        return seq[0];
      }
    }

    /// <summary>Entries hold the current value, the increment and whether NEXTVAL ran yet.</summary>
    internal void CreateSequence(string name, long start, long increment)
    {
      lock (sequences)
      {
        if (sequences.ContainsKey(name)) throw new OraException(955, "name is already used by an existing object");
        sequences[name] = new long[] { start, increment, 0 };
      }
    }

    /// <summary>A package specification (its routines) or body; a new specification drops the old body.</summary>
    internal void StorePackage(string owner, string name, bool body, string text)
    {
      lock (packages)
      {
        StoredPackage package;
        if (!packages.TryGetValue(name, out package))
        {
          if (body) throw new OraException(4043, "object " + name + " does not exist");
          packages[name] = package = new StoredPackage { Owner = owner, Name = name };
        }
        if (body) package.Body = text;
        else { package.Spec = text; package.Body = null; package.Routines = SqlSession.ParseRoutines(text); }
      }
    }

    internal void DropPackage(string name, bool body)
    {
      lock (packages)
      {
        StoredPackage package;
        if (!packages.TryGetValue(name, out package)) throw new OraException(4043, "object " + name.ToUpperInvariant() + " does not exist");
        if (body) package.Body = null; else packages.Remove(name);
      }
    }

    internal StoredPackage Package(string name) { lock (packages) { StoredPackage p; return packages.TryGetValue(name, out p) ? p : null; } }

    internal StoredPackage[] Packages() { lock (packages) return new List<StoredPackage>(packages.Values).ToArray(); }

    /// <summary>Each sequence's name, increment and the number NEXTVAL gives next, as ALL_SEQUENCES lists them.</summary>
    internal List<object[]> Sequences()
    {
      List<object[]> list = new List<object[]>();
      lock (sequences)
        foreach (KeyValuePair<string, long[]> seq in sequences)
          list.Add(new object[] { seq.Key, seq.Value[1], seq.Value[2] == 0 ? seq.Value[0] : seq.Value[0] + seq.Value[1] });
      return list;
    }

    internal void DropSequence(string name)
    {
      lock (sequences)
        if (!sequences.Remove(name)) throw new OraException(2289, "sequence does not exist");
    }
  }

  /// <summary>One logged-on session: its own SQLite connection and open transaction.</summary>
  internal sealed partial class SqlSession : IDisposable
  {
    private readonly SqlEngine engine;
    private readonly SqliteConnection conn;
    private bool inTransaction;
    public readonly string User;

    private static readonly Regex NextValRe = new Regex(@"(?:(?:\b\w+|""[^""]+"")\s*\.\s*)?(\b\w+|""[^""]+"")\s*\.\s*(NEXTVAL|CURRVAL)\b", RegexOptions.IgnoreCase);
    private static readonly Regex SysdateRe = new Regex(@"\bSYS(DATE|TIMESTAMP)\b", RegexOptions.IgnoreCase);
    private static readonly Regex PrefixRe = new Regex(@"(""[^""]+""|\b[A-Za-z_][\w$#]*)\s*\.\s*(?=""|[A-Za-z_])");
    private static readonly Regex SizeUnitRe = new Regex(@"\((\s*\d+)\s+(BYTE|CHAR)\s*\)", RegexOptions.IgnoreCase);
    private static readonly Regex MinusRe = new Regex(@"\bMINUS\b", RegexOptions.IgnoreCase);
    private static readonly Regex UserRe2 = new Regex(@"(?<![.\w""])\bUSER\b(?![.\w(""])", RegexOptions.IgnoreCase);
    private static readonly Regex ExtractRe = new Regex(@"\bEXTRACT\s*\(\s*(YEAR|MONTH|DAY)\s+FROM\s+", RegexOptions.IgnoreCase);
    private static readonly Regex RowNumRe = new Regex(@"\bROWNUM\s*(<=|<|=)\s*(\d+)\b", RegexOptions.IgnoreCase);
    private static readonly Regex BindRe = new Regex(@"(?<![:\w]):(\w+)");
    private static readonly Regex RefRe = new Regex(@"\bREF\s*\(\s*(\w+)\s*\)", RegexOptions.IgnoreCase);
    private static readonly Regex SequenceRe = new Regex(@"^CREATE\s+SEQUENCE\s+(?:(?:\w+|""[^""]+"")\s*\.\s*)?(\w+|""[^""]+"")(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    private static readonly Regex UserRe = new Regex(@"^CREATE\s+USER\s+""?(\w+)""?\s+IDENTIFIED\s+BY\s+""?([^""\s]+)""?", RegexOptions.IgnoreCase);

    public SqlSession(SqlEngine engine, string connectionString, string user)
    {
      this.engine = engine;
      User = user;
      conn = new SqliteConnection(connectionString);
      conn.Open();
      conn.CreateFunction("NEXTVAL", (string name) => engine.NextVal(name));
      conn.CreateFunction("CURRVAL", (string name) => engine.CurrVal(name));
      conn.CreateFunction("NVL", (object a, object b) => a ?? b);
      conn.CreateFunction("TO_DATE", (string text, string format) => text == null ? null : FormatDate(ParseDate(text, format)));
      conn.CreateFunction("TO_CHAR", (object value) => value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
      conn.CreateFunction("ORA_USER", () => User.ToUpperInvariant());
      conn.CreateFunction("ORA_NAME", (string name, string create) => name == null || create != null && create.Contains("\"" + name + "\"") ? name : name.ToUpperInvariant());
      // NUMBER sums are exact (decimal); a sum with a fraction travels as the double nearest to it.
      conn.CreateAggregate("SUM", (decimal?) null, (decimal? sum, object value) => value == null || value is DBNull ? sum : (sum ?? 0) + OraValue.ToNumber(value),
        sum => sum == null ? null : sum == decimal.Truncate(sum.Value) && sum >= long.MinValue && sum <= long.MaxValue ? (object) (long) sum.Value : (double) sum.Value);
      conn.CreateFunction("SYS_CONTEXT", (string space, string key) => Regex.IsMatch(key ?? "", "^(CURRENT_SCHEMA|CURRENT_USER|SESSION_USER)$", RegexOptions.IgnoreCase) ? User.ToUpperInvariant() : null);
      conn.CreateFunction("SYS_GUID", () => Guid.NewGuid().ToByteArray());
      conn.CreateFunction("TO_NUMBER", (object value) => value == null ? null : (object) OraValue.Decode(OraValue.Encode(value, 2), 2));
      conn.CreateFunction("DECODE", (object[] args) =>
      {
        // DECODE(expr, search1, result1, ..., [default]); NULL matches NULL.
        for (int i = 1; i + 1 < args.Length; i += 2)
          if (SameValue(args[0], args[i])) return args[i + 1];
        return args.Length % 2 == 0 ? args[args.Length - 1] : null;
      });
      conn.CreateFunction("ORA_TYPE", (string type, long part) => TypePart(type, (int) part));
      conn.CreateFunction("HEXTORAW", (string hex) => HexToRaw(hex));
      conn.CreateFunction("ORA_REF", (string table, long rowid) => Reference(table, rowid));
      conn.CreateFunction("REVERSE", (string text) => { if (text == null) return null; char[] chars = text.ToCharArray(); Array.Reverse(chars); return new string(chars); });
      conn.CreateFunction("ORA_EXTRACT", (string field, object value) => value == null ? null : (object) (long) (field == "YEAR" ? ParseDate(Convert.ToString(value, CultureInfo.InvariantCulture)).Year
        : field == "MONTH" ? ParseDate(Convert.ToString(value, CultureInfo.InvariantCulture)).Month : ParseDate(Convert.ToString(value, CultureInfo.InvariantCulture)).Day));
      Exec(Dictionary);
      using (SqliteCommand cmd = conn.CreateCommand())
      {
        cmd.CommandText = "INSERT INTO temp.ALL_USERS VALUES (@u, 0)";
        SqliteParameter name = cmd.Parameters.Add("@u", SqliteType.Text);
        foreach (string login in engine.Users()) { name.Value = login.ToUpperInvariant(); cmd.ExecuteNonQuery(); }
      }
    }

    /// <summary>
    /// The data dictionary views the provider's metadata queries read, over SQLite's catalog. All
    /// objects belong to the session user; a primary key is named PK_table. A name quoted in its
    /// CREATE text keeps its case, others are upper case (ORA_NAME).
    /// </summary>
    private const string Dictionary =
      "CREATE TEMP VIEW SESSION_PRIVS AS SELECT 'CREATE SESSION' PRIVILEGE;" + // a logged-on session; the stand-in grants nothing else
      "CREATE TEMP TABLE ALL_TAB_PRIVS (GRANTEE VARCHAR2(128), TABLE_SCHEMA VARCHAR2(128), TABLE_NAME VARCHAR2(128), PRIVILEGE VARCHAR2(40));" +
      "CREATE TEMP TABLE ALL_PACKAGE_OBJECTS (OWNER VARCHAR2(128), OBJECT_NAME VARCHAR2(128), OBJECT_TYPE VARCHAR2(23));" + // the engine's objects, refilled when a query names ALL_OBJECTS
      "CREATE TEMP VIEW ALL_OBJECTS AS SELECT ORA_USER() OWNER, ORA_NAME(name, sql) OBJECT_NAME, upper(type) OBJECT_TYPE, 'VALID' STATUS FROM main.sqlite_master " +
      "UNION ALL SELECT OWNER, TYPE_NAME, 'TYPE', 'VALID' FROM temp.ALL_TYPES UNION ALL SELECT OWNER, OBJECT_NAME, OBJECT_TYPE, 'VALID' FROM temp.ALL_PACKAGE_OBJECTS;" +
      "CREATE TEMP VIEW USER_OBJECTS AS SELECT OBJECT_NAME, OBJECT_TYPE, STATUS FROM ALL_OBJECTS;" + // every object compiles in the stand-in
      "CREATE TEMP TABLE ALL_SEQUENCES (SEQUENCE_OWNER VARCHAR2(128), SEQUENCE_NAME VARCHAR2(128), INCREMENT_BY NUMBER, LAST_NUMBER NUMBER);" + // refilled when a query names it
      "CREATE TEMP TABLE ALL_TRIGGERS (OWNER VARCHAR2(128), TRIGGER_NAME VARCHAR2(128), TRIGGER_TYPE VARCHAR2(16), TRIGGERING_EVENT VARCHAR2(227), TABLE_OWNER VARCHAR2(128), TABLE_NAME VARCHAR2(128), STATUS VARCHAR2(8));" +
      "CREATE TEMP VIEW ALL_PROCEDURES AS SELECT OWNER, OBJECT_NAME, NULL PROCEDURE_NAME, OBJECT_TYPE FROM ALL_OBJECTS WHERE OBJECT_TYPE IN ('PROCEDURE', 'FUNCTION', 'PACKAGE') " +
      "UNION SELECT OWNER, PACKAGE_NAME, OBJECT_NAME, 'PACKAGE' FROM temp.ALL_ARGUMENTS WHERE PACKAGE_NAME IS NOT NULL;" + // the arguments are refilled when a query names it
      "CREATE TEMP TABLE ALL_TAB_IDENTITY_COLS (OWNER VARCHAR2(128), TABLE_NAME VARCHAR2(128), COLUMN_NAME VARCHAR2(128), GENERATION_TYPE VARCHAR2(10));" +
      "CREATE TEMP TABLE ALL_USERS (USERNAME VARCHAR2(128), USER_ID NUMBER);" +
      "CREATE TEMP TABLE ALL_TYPES (OWNER VARCHAR2(128), TYPE_NAME VARCHAR2(128), TYPE_OID RAW(16), TYPECODE VARCHAR2(30), ATTRIBUTES NUMBER, INCOMPLETE VARCHAR2(3));" +
      "CREATE TEMP TABLE ALL_COLL_TYPES (OWNER VARCHAR2(128), TYPE_NAME VARCHAR2(128), ELEM_TYPE_OWNER VARCHAR2(128), ELEM_TYPE_NAME VARCHAR2(128));" +
      "CREATE TEMP TABLE ALL_TYPE_ATTRS (OWNER VARCHAR2(128), TYPE_NAME VARCHAR2(128), ATTR_NAME VARCHAR2(128), ATTR_TYPE_OWNER VARCHAR2(128), ATTR_TYPE_NAME VARCHAR2(128), CHARACTER_SET_NAME VARCHAR2(44), ATTR_NO NUMBER);" +
      "CREATE TEMP TABLE ALL_ARGUMENTS (OWNER VARCHAR2(128), OBJECT_NAME VARCHAR2(128), PACKAGE_NAME VARCHAR2(128), OVERLOAD VARCHAR2(40), ARGUMENT_NAME VARCHAR2(128), POSITION NUMBER, SEQUENCE NUMBER, DATA_LEVEL NUMBER, " +
      "DATA_TYPE VARCHAR2(30), DEFAULTED VARCHAR2(1), IN_OUT VARCHAR2(9), DATA_LENGTH NUMBER, DATA_PRECISION NUMBER, DATA_SCALE NUMBER, TYPE_OWNER VARCHAR2(128), TYPE_NAME VARCHAR2(128));" +
      "CREATE TEMP VIEW ALL_TABLES AS SELECT ORA_USER() OWNER, ORA_NAME(name, sql) TABLE_NAME, NULL TABLESPACE_NAME, 'NO' DROPPED FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%' AND name NOT IN ('DUAL', 'ALL_QUEUE_TABLES', 'ALL_QUEUES', 'ALL_QUEUE_SUBSCRIBERS');" +
      "CREATE TEMP VIEW USER_TABLES AS SELECT TABLE_NAME, TABLESPACE_NAME FROM ALL_TABLES;" +
      "CREATE TEMP VIEW ALL_VIEWS AS SELECT ORA_USER() OWNER, ORA_NAME(name, sql) VIEW_NAME, sql TEXT FROM main.sqlite_master WHERE type = 'view';" +
      "CREATE TEMP VIEW USER_VIEWS AS SELECT VIEW_NAME, TEXT FROM ALL_VIEWS;" +
      "CREATE TEMP VIEW ALL_TAB_COLUMNS AS SELECT ORA_USER() OWNER, ORA_NAME(m.name, m.sql) TABLE_NAME, ORA_NAME(p.name, m.sql) COLUMN_NAME, ORA_TYPE(p.type, 0) DATA_TYPE, " +
      "ORA_TYPE(p.type, 1) DATA_LENGTH, ORA_TYPE(p.type, 1) CHAR_LENGTH, ORA_TYPE(p.type, 2) DATA_PRECISION, ORA_TYPE(p.type, 3) DATA_SCALE, CASE WHEN p.\"notnull\" OR p.pk THEN 'N' ELSE 'Y' END NULLABLE, p.cid + 1 COLUMN_ID, p.dflt_value DATA_DEFAULT " +
      "FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type IN ('table', 'view') AND m.name NOT LIKE 'sqlite%' AND m.name NOT IN ('DUAL', 'ALL_QUEUE_TABLES', 'ALL_QUEUES', 'ALL_QUEUE_SUBSCRIBERS');" +
      "CREATE TEMP VIEW USER_TAB_COLUMNS AS SELECT TABLE_NAME, COLUMN_NAME, DATA_TYPE, DATA_LENGTH, DATA_PRECISION, DATA_SCALE, NULLABLE, COLUMN_ID, DATA_DEFAULT FROM ALL_TAB_COLUMNS;" +
      "CREATE TEMP VIEW ALL_CONSTRAINTS AS SELECT DISTINCT ORA_USER() OWNER, 'PK_' || ORA_NAME(m.name, m.sql) CONSTRAINT_NAME, 'P' CONSTRAINT_TYPE, ORA_NAME(m.name, m.sql) TABLE_NAME, 'ENABLED' STATUS, NULL R_OWNER, NULL R_CONSTRAINT_NAME, NULL DELETE_RULE " +
      "FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND p.pk > 0 " +
      "UNION ALL SELECT ORA_USER(), 'FK_' || ORA_NAME(m.name, m.sql) || '_' || ORA_NAME(f.\"from\", m.sql), 'R', ORA_NAME(m.name, m.sql), 'ENABLED', ORA_USER(), 'PK_' || ORA_NAME(f.\"table\", (SELECT x.sql FROM main.sqlite_master x WHERE x.name = f.\"table\" COLLATE NOCASE)), f.on_delete FROM main.sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table' AND f.seq = 0;" +
      "CREATE TEMP VIEW USER_CONSTRAINTS AS SELECT * FROM ALL_CONSTRAINTS;" +
      "CREATE TEMP VIEW ALL_CONS_COLUMNS AS SELECT ORA_USER() OWNER, 'PK_' || ORA_NAME(m.name, m.sql) CONSTRAINT_NAME, ORA_NAME(m.name, m.sql) TABLE_NAME, ORA_NAME(p.name, m.sql) COLUMN_NAME, p.pk POSITION " +
      "FROM main.sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type = 'table' AND p.pk > 0 " +
      "UNION ALL SELECT ORA_USER(), 'FK_' || ORA_NAME(m.name, m.sql) || '_' || (SELECT ORA_NAME(g.\"from\", m.sql) FROM pragma_foreign_key_list(m.name) g WHERE g.id = f.id AND g.seq = 0), ORA_NAME(m.name, m.sql), ORA_NAME(f.\"from\", m.sql), f.seq + 1 FROM main.sqlite_master m JOIN pragma_foreign_key_list(m.name) f WHERE m.type = 'table';" +
      "CREATE TEMP VIEW USER_CONS_COLUMNS AS SELECT * FROM ALL_CONS_COLUMNS;" +
      "CREATE TEMP VIEW ALL_INDEXES AS SELECT ORA_USER() OWNER, CASE WHEN i.origin = 'pk' THEN 'PK_' || ORA_NAME(m.name, m.sql) ELSE ORA_NAME(i.name, (SELECT x.sql FROM main.sqlite_master x WHERE x.name = i.name)) END INDEX_NAME, ORA_USER() TABLE_OWNER, ORA_NAME(m.name, m.sql) TABLE_NAME, CASE WHEN i.\"unique\" THEN 'UNIQUE' ELSE 'NONUNIQUE' END UNIQUENESS, 'NORMAL' INDEX_TYPE " +
      "FROM main.sqlite_master m JOIN pragma_index_list(m.name) i WHERE m.type = 'table';" +
      "CREATE TEMP VIEW USER_INDEXES AS SELECT * FROM ALL_INDEXES;" +
      "CREATE TEMP VIEW ALL_IND_COLUMNS AS SELECT ORA_USER() INDEX_OWNER, CASE WHEN i.origin = 'pk' THEN 'PK_' || ORA_NAME(m.name, m.sql) ELSE ORA_NAME(i.name, (SELECT x.sql FROM main.sqlite_master x WHERE x.name = i.name)) END INDEX_NAME, ORA_USER() TABLE_OWNER, ORA_NAME(m.name, m.sql) TABLE_NAME, ORA_NAME(c.name, m.sql) COLUMN_NAME, c.seqno + 1 COLUMN_POSITION " +
      "FROM main.sqlite_master m JOIN pragma_index_list(m.name) i JOIN pragma_index_info(i.name) c WHERE m.type = 'table';";

    private static bool SameValue(object a, object b)
    {
      if (a == null || b == null) return a == null && b == null;
      if ((a is long || a is double) && (b is long || b is double)) return Convert.ToDouble(a) == Convert.ToDouble(b);
      return string.Equals(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.Ordinal);
    }

    /// <summary>Part of a declared type: 0 the name, 1 the byte length, 2 the precision, 3 the scale.</summary>
    private static object TypePart(string type, int part)
    {
      Match m = Regex.Match(type ?? "", @"^\s*([A-Za-z0-9_ ]*?)\s*(?:\(\s*(\d+)\s*(?:,\s*(-?\d+)\s*)?\))?\s*$");
      string name = m.Success ? m.Groups[1].Value.ToUpperInvariant() : (type ?? "").ToUpperInvariant();
      bool number = name.StartsWith("NUMBER") || name.StartsWith("INT") || name.StartsWith("DEC") || name.StartsWith("NUMERIC");
      switch (part)
      {
        case 0: return number ? "NUMBER" : name;
        case 1: return number ? 22 : name == "DATE" ? 7 : m.Success && m.Groups[2].Success ? (object) long.Parse(m.Groups[2].Value) : null;
        case 2: return number && m.Success && m.Groups[2].Success ? (object) long.Parse(m.Groups[2].Value) : null;
        default: return number && m.Success ? (object) (m.Groups[3].Success ? long.Parse(m.Groups[3].Value) : m.Groups[2].Success ? 0L : (long?) null) : null;
      }
    }

    public void Dispose()
    {
      if (inTransaction) Exec("ROLLBACK");
      engine.Messages.Remove(this, null);
      conn.Dispose();
    }

    public void Commit() { if (inTransaction) { Exec("COMMIT"); inTransaction = false; } EndTransaction(true); }

    public void Rollback() { if (inTransaction) { Exec("ROLLBACK"); inTransaction = false; } EndTransaction(false); }

    /// <summary>
    /// SQLite adds no constraint to a table: the constraint goes into the table's CREATE text in the
    /// schema, which every connection reloads when the schema version changes.
    /// </summary>
    private void AddConstraint(string table, string constraint)
    {
      using (SqliteCommand cmd = conn.CreateCommand())
      {
        cmd.CommandText = "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @t COLLATE NOCASE";
        cmd.Parameters.AddWithValue("@t", table);
        string create = cmd.ExecuteScalar() as string;
        if (create == null) throw new OraException(942, "table or view does not exist");
        int close = create.LastIndexOf(')');
        cmd.CommandText = "PRAGMA schema_version";
        long version = (long)cmd.ExecuteScalar();
        Exec("PRAGMA writable_schema = ON");
        cmd.CommandText = "UPDATE sqlite_master SET sql = @s WHERE type = 'table' AND name = @t COLLATE NOCASE";
        cmd.Parameters.AddWithValue("@s", create.Substring(0, close).TrimEnd() + ",\n  " + constraint.Trim() + "\n)");
        cmd.ExecuteNonQuery();
        Exec("PRAGMA schema_version = " + (version + 1));
        Exec("PRAGMA writable_schema = OFF");
      }
    }

    /// <summary>Takes the foreign key the dictionary calls FK_table_column (its first column) out of the table's CREATE text.</summary>
    private void DropForeignKey(string table, string name)
    {
      using (SqliteCommand cmd = conn.CreateCommand())
      {
        cmd.CommandText = "SELECT \"table\", group_concat(\"from\") FROM pragma_foreign_key_list(@t) WHERE id = " +
          "(SELECT id FROM pragma_foreign_key_list(@t) WHERE seq = 0 AND 'FK_' || upper(@t) || '_' || upper(\"from\") = upper(@n))";
        cmd.Parameters.AddWithValue("@t", table);
        cmd.Parameters.AddWithValue("@n", name);
        string target = null, columns = null;
        using (SqliteDataReader r = cmd.ExecuteReader()) if (r.Read() && !r.IsDBNull(0)) { target = r.GetString(0); columns = r.GetString(1); }
        if (target == null) throw new OraException(2443, "Cannot drop constraint  - nonexistent constraint");
        cmd.CommandText = "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @t COLLATE NOCASE";
        string create = (string)cmd.ExecuteScalar();
        string from = string.Join(@"\s*,\s*", Array.ConvertAll(columns.Split(','), c => @"""?" + Regex.Escape(c) + @"""?"));
        string rewritten = Regex.Replace(create, @",\s*(CONSTRAINT\s+\S+\s+)?FOREIGN\s+KEY\s*\(\s*" + from + @"\s*\)\s*REFERENCES\s+""?" + Regex.Escape(target) + @"""?\s*\([^)]*\)(\s*ON\s+DELETE\s+(CASCADE|SET\s+NULL))?", "", RegexOptions.IgnoreCase);
        cmd.CommandText = "PRAGMA schema_version";
        long version = (long)cmd.ExecuteScalar();
        Exec("PRAGMA writable_schema = ON");
        cmd.CommandText = "UPDATE sqlite_master SET sql = @s WHERE type = 'table' AND name = @t COLLATE NOCASE";
        cmd.Parameters.AddWithValue("@s", rewritten);
        cmd.ExecuteNonQuery();
        Exec("PRAGMA schema_version = " + (version + 1));
        Exec("PRAGMA writable_schema = OFF");
      }
    }

    private void Exec(string sql)
    {
      using (SqliteCommand cmd = conn.CreateCommand()) { cmd.CommandText = sql; cmd.ExecuteNonQuery(); }
    }

    public static bool IsQuery(string sql)
    {
      string word = FirstWord(sql);
      return word == "SELECT" || word == "WITH";
    }

    /// <summary>
    /// Oracle's command type of a statement, which the status block carries (the client counts
    /// rows for DML only): 2 INSERT, 3 SELECT, 6 UPDATE, 7 DELETE, 189 MERGE, 47 PL/SQL, 0 other.
    /// </summary>
    public static byte CommandType(string sql)
    {
      switch (FirstWord(sql))
      {
        case "INSERT": return 2;
        case "SELECT": case "WITH": return 3;
        case "UPDATE": return 6;
        case "DELETE": return 7;
        case "MERGE": return 189;
        case "BEGIN": case "DECLARE": case "CALL": return 47;
        default: return 0;
      }
    }

    /// <summary>An identifier as the dictionary keeps it: a quoted one as written, others in upper case.</summary>
    internal static string OraName(string token)
    {
      return token.StartsWith("\"") ? token.Trim('"') : token.ToUpperInvariant();
    }

    private static string FirstWord(string sql)
    {
      Match m = Regex.Match(sql, @"^[\s(]*(\w+)");
      return m.Success ? m.Groups[1].Value.ToUpperInvariant() : "";
    }

    /// <summary>
    /// Runs one statement once per bind row (at least once). Queries return their rows; other
    /// statements return the number of rows they touched.
    /// </summary>
    public Result Run(string sql, List<object[]> bindRows)
    {
      try
      {
        RefreshTypes();
        return RunCore(sql.Trim(), bindRows);
      }
      catch (SqliteException ex)
      {
        throw MapError(ex.Message);
      }
    }

    private Result RunCore(string sql, List<object[]> bindRows)
    {
      string word = FirstWord(sql);
      if (word == "BEGIN" || word == "DECLARE")
      {
        List<string> occurrences;
        Translate(sql, out occurrences);
        List<string> binds = new List<string>();
        foreach (string n in occurrences) if (!binds.Exists(b => string.Equals(b, n, StringComparison.OrdinalIgnoreCase))) binds.Add(n);
        object[] row = bindRows != null && bindRows.Count > 0 ? bindRows[0] : new object[0];
        if (row.Length == occurrences.Count && row.Length != binds.Count) binds = occurrences;
        Result block = new Result { RowCount = 1, Binds = binds, Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), Outputs = new HashSet<string>(StringComparer.OrdinalIgnoreCase) };
        for (int i = 0; i < binds.Count; i++) block.Vars[binds[i]] = i < row.Length ? row[i] : null;
        bindTypes.Clear();
        for (int i = 0; BindTypes != null && i < binds.Count && i < BindTypes.Length; i++) bindTypes[binds[i]] = BindTypes[i];
        RunBlock(word == "DECLARE" ? Declared(sql) : sql, block.Vars, block.Outputs);
        return block;
      }
      if (word == "CREATE" || word == "DROP")
      {
        string instead = TypeDdl(sql);
        if (instead == "" || instead == null && (PackageDdl(sql) || StoredCodeDdl(sql))) return new Result();
        if (instead != null) sql = instead;
      }
      sql = sql.TrimEnd(';', ' ', '\r', '\n', '\t', '/');
      string upper = sql.ToUpperInvariant();
      if (upper.Contains("ALL_ARGUMENTS") || upper.Contains("ALL_PROCEDURES")) RefreshArguments();
      if (upper.Contains("ALL_OBJECTS") || upper.Contains("USER_OBJECTS") || upper.Contains("ALL_PROCEDURES")) RefreshPackageObjects();
      if (upper.Contains("ALL_SEQUENCES")) RefreshSequences();
      if (upper.Contains("ALL_TRIGGERS")) RefreshTriggers();
      switch (word)
      {
        case "COMMIT": Commit(); return new Result();
        case "ROLLBACK":
          if (Regex.IsMatch(upper, @"^ROLLBACK\s+(WORK\s+)?TO\b")) { if (inTransaction) Exec(Regex.Replace(sql, @"\s+WORK\b", "", RegexOptions.IgnoreCase)); return new Result(); }
          Rollback();
          return new Result();
        case "SAVEPOINT":
          if (!inTransaction) { Exec("BEGIN IMMEDIATE"); inTransaction = true; }
          Exec(sql);
          return new Result();
        case "SET":
          if (Regex.IsMatch(upper, @"^SET\s+TRANSACTION\b")) return new Result();
          break;
        case "GRANT": case "REVOKE": return new Result();
        case "ALTER":
          if (Regex.IsMatch(upper, @"^ALTER\s+(SESSION|SYSTEM|USER)\b")) return new Result();
          Match fk = Regex.Match(sql, @"^ALTER\s+TABLE\s+(?:""?\w+""?\.)?""?(\w+)""?\s+ADD\s+(CONSTRAINT\s+\S+\s+FOREIGN\s+KEY\b.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
          Match dropFk = Regex.Match(sql, @"^ALTER\s+TABLE\s+(?:""?\w+""?\.)?""?(\w+)""?\s+DROP\s+CONSTRAINT\s+""?(FK_\w+)""?\s*$", RegexOptions.IgnoreCase);
          if (dropFk.Success) { Commit(); DropForeignKey(dropFk.Groups[1].Value, dropFk.Groups[2].Value); return new Result(); }
          if (fk.Success) { Commit(); AddConstraint(fk.Groups[1].Value, Regex.Replace(fk.Groups[2].Value, @"\bREFERENCES\s+""?\w+""?\.", "REFERENCES ", RegexOptions.IgnoreCase)); return new Result(); }
          break;
        case "CREATE":
          Match seq = SequenceRe.Match(sql);
          if (seq.Success)
          {
            Commit();
            long start = SequenceOption(seq.Groups[2].Value, "START WITH", 1), step = SequenceOption(seq.Groups[2].Value, "INCREMENT BY", 1);
            engine.CreateSequence(OraName(seq.Groups[1].Value), start, step);
            return new Result();
          }
          Match user = UserRe.Match(sql);
          if (user.Success) { engine.AddUser(user.Groups[1].Value, user.Groups[2].Value); return new Result(); }
          break;
        case "DROP":
          Match drop = Regex.Match(sql, @"^DROP\s+SEQUENCE\s+(?:(?:\w+|""[^""]+"")\s*\.\s*)?(\w+|""[^""]+"")", RegexOptions.IgnoreCase);
          if (drop.Success) { Commit(); engine.DropSequence(OraName(drop.Groups[1].Value)); return new Result(); }
          Match dropTable = Regex.Match(sql, @"^DROP\s+TABLE\s+(?:(?:\w+|""[^""]+"")\s*\.\s*)?(\w+|""[^""]+"")", RegexOptions.IgnoreCase);
          if (dropTable.Success) engine.DropTriggersOn(OraName(dropTable.Groups[1].Value));
          sql = Regex.Replace(sql, @"\s+CASCADE\s+CONSTRAINTS|\s+PURGE", "", RegexOptions.IgnoreCase);
          break;
        case "SELECT":
          sql = Regex.Replace(sql, @"\s+FOR\s+UPDATE(\s+OF\s+.*?)?(\s+(NOWAIT|SKIP\s+LOCKED|WAIT\s+\d+))?$", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
          if (Regex.IsMatch(sql, @"\bCURSOR\s*\(", RegexOptions.IgnoreCase)) return RunWithCursors(sql, bindRows);
          break;
        case "INSERT":
          sql = FireInsertTriggers(sql);
          break;
        case "TRUNCATE":
          sql = Regex.Replace(sql, @"^TRUNCATE\s+TABLE", "DELETE FROM", RegexOptions.IgnoreCase);
          break;
      }
      List<string> names;
      string translated = Translate(sql, out names);
      bool ddl = word == "CREATE" || word == "DROP" || word == "ALTER" || word == "TRUNCATE" || word == "RENAME";
      if (ddl) Commit(); // DDL ends the open transaction, as on the server
      else if (!IsQuery(sql) && !inTransaction) { Exec("BEGIN IMMEDIATE"); inTransaction = true; }
      if (bindRows == null || bindRows.Count == 0) bindRows = new List<object[]> { new object[0] };
      Result result = new Result();
      foreach (object[] row in bindRows)
      {
        using (SqliteCommand cmd = conn.CreateCommand())
        {
          cmd.CommandText = translated;
          for (int i = 0; i < names.Count; i++)
          {
            // Values go by position; with fewer values than placeholders, repeated names share one.
            int index = row.Length == names.Count ? i : DistinctIndex(names, names[i]);
            object value = index < row.Length ? row[index] : null;
            cmd.Parameters.AddWithValue("@p" + i, value ?? DBNull.Value);
          }
          if (IsQuery(sql)) return Read(cmd, sql);
          result.RowCount += Math.Max(0, cmd.ExecuteNonQuery());
        }
      }
      if (ddl) result.RowCount = 0;
      return result;
    }

    private void RefreshSequences()
    {
      Exec("DELETE FROM temp.ALL_SEQUENCES");
      foreach (object[] seq in engine.Sequences()) Insert("INSERT INTO temp.ALL_SEQUENCES VALUES (ORA_USER(), @0, @1, @2)", seq);
    }

    private static int DistinctIndex(List<string> names, string name)
    {
      List<string> seen = new List<string>();
      foreach (string n in names)
      {
        if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) return seen.Count;
        if (!seen.Exists(s => string.Equals(s, n, StringComparison.OrdinalIgnoreCase))) seen.Add(n);
      }
      return seen.Count;
    }

    private static long SequenceOption(string text, string option, long fallback)
    {
      Match m = Regex.Match(text, option.Replace(" ", @"\s+") + @"\s+(-?\d+)", RegexOptions.IgnoreCase);
      return m.Success ? long.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : fallback;
    }

    /// <summary>
    /// Rewrites the Oracle forms outside string literals: NAME.NEXTVAL, SYSDATE, schema prefixes of
    /// known users, MINUS, (n BYTE|CHAR) sizes and :name binds (to positional parameters).
    /// </summary>
    private readonly Dictionary<string, string> rewritten = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Keeps the Oracle text of a rewrite, so a result column shows the name the server gives it.</summary>
    private string Rewrite(string oracle, string sqlite)
    {
      rewritten[sqlite] = Regex.Replace(oracle, @"\s+", "").ToUpperInvariant();
      return sqlite;
    }

    private string Translate(string sql, out List<string> names)
    {
      List<string> found = new List<string>();
      StringBuilder sb = new StringBuilder();
      string[] parts = Regex.Split(RowNum(sql), @"('(?:[^']|'')*')");
      for (int k = 0; k < parts.Length; k++)
      {
        string part = parts[k];
        if (part.StartsWith("'")) { sb.Append(part); continue; }
        // N'text' (a national character literal) is text here.
        if (k + 1 < parts.Length) part = Regex.Replace(part, @"(?<![\w$#""])[Nn]$", "");
        string s = ExtractRe.Replace(part, m => "ORA_EXTRACT('" + m.Groups[1].Value.ToUpperInvariant() + "', ");
        s = NextValRe.Replace(s, m => Rewrite(m.Groups[1].Value + "." + m.Groups[2].Value, m.Groups[2].Value.ToUpperInvariant() + "('" + OraName(m.Groups[1].Value) + "')"));
        s = SysdateRe.Replace(s, m => Rewrite(m.Value, m.Groups[1].Value.ToUpperInvariant() == "DATE" ? "datetime('now','localtime')" : "strftime('%Y-%m-%d %H:%M:%f','now','localtime')"));
        s = PrefixRe.Replace(s, m => engine.IsSchema(m.Groups[1].Value.Trim('"')) ? "" : m.Value);
        s = MinusRe.Replace(s, "EXCEPT");
        s = UserRe2.Replace(s, m => Rewrite(m.Value, "ORA_USER()"));
        s = SizeUnitRe.Replace(s, "($1)");
        s = RefRe.Replace(s, m => RefCall(sql, m.Groups[1].Value));
        s = BindRe.Replace(s, m => { found.Add(m.Groups[1].Value); return "@p" + (found.Count - 1); });
        sb.Append(s);
      }
      names = found;
      return sb.ToString();
    }

    /// <summary>
    /// A query block's WHERE ROWNUM &lt;= n (or &lt; n, = 1) becomes LIMIT at the block's end. ROWNUM
    /// numbers the rows before the block's ORDER BY, so the server returns any n rows sorted; the first
    /// n by the order are such rows.
    /// </summary>
    private static string RowNum(string sql)
    {
      for (Match m; (m = RowNumRe.Match(Masked(sql))).Success; )
      {
        string masked = Masked(sql);
        int start = 0, end = masked.Length, depth = 0;
        for (int i = m.Index - 1; i >= 0 && start == 0; i--)
          if (masked[i] == ')') depth++;
          else if (masked[i] == '(' && depth-- == 0) start = i + 1;
        depth = 0;
        for (int i = m.Index; i < masked.Length && end == masked.Length; i++)
          if (masked[i] == '(') depth++;
          else if (masked[i] == ')' && depth-- == 0) end = i;
        long n = long.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
        n = m.Groups[1].Value == "<=" ? n : m.Groups[1].Value == "<" ? n - 1 : n == 1 ? 1 : 0;
        Match before = Regex.Match(masked.Substring(start, m.Index - start), @"\b(AND|WHERE)\s*$", RegexOptions.IgnoreCase);
        Match after = Regex.Match(masked.Substring(m.Index + m.Length, end - m.Index - m.Length), @"^\s*AND\b", RegexOptions.IgnoreCase);
        string flat = masked.Substring(start, end - start);
        while (flat != (flat = Regex.Replace(flat, @"\([^()]*\)", ""))) { }
        if (!before.Success || Regex.IsMatch(flat, @"\bOR\b", RegexOptions.IgnoreCase)) throw new OraException(904, "\"ROWNUM\": invalid identifier");
        int cut = start + before.Index, cutEnd = m.Index + m.Length;
        if (before.Groups[1].Value.ToUpperInvariant() == "WHERE" && after.Success) { cut = m.Index; cutEnd += after.Length; }
        string tail = sql.Substring(cutEnd, end - cutEnd).TrimEnd();
        sql = sql.Substring(0, cut) + (cut == m.Index ? "" : " ") + tail + " LIMIT " + Math.Max(n, 0) + sql.Substring(end);
      }
      return sql;
    }

    /// <summary>The text with string literals blanked (same length), for finding words and parentheses outside them.</summary>
    private static string Masked(string sql) { return Regex.Replace(sql, @"'(?:[^']|'')*'", m => new string(' ', m.Length)); }

    private static byte[] HexToRaw(string hex)
    {
      if (hex == null) return null;
      if (hex.Length % 2 == 1) hex = "0" + hex;
      byte[] raw = new byte[hex.Length / 2];
      for (int i = 0; i < raw.Length; i++)
        if (!byte.TryParse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out raw[i])) throw new OraException(1465, "invalid hex number");
      return raw;
    }

    private Result Read(SqliteCommand cmd, string sql)
    {
      Result result = new Result { Rows = new List<object[]>() };
      using (SqliteDataReader reader = cmd.ExecuteReader())
      {
        int count = reader.FieldCount;
        string[] declared = new string[count];
        for (int i = 0; i < count; i++)
        {
          try { declared[i] = reader.GetDataTypeName(i); } catch (InvalidOperationException) { declared[i] = ""; }
        }
        // The reader drops sizes ("number" for NUMBER(10,2)): take them from the base table.
        bool[] computed = new bool[count];
        try
        {
          System.Data.DataTable schema = reader.GetSchemaTable();
          for (int i = 0; i < count && i < schema.Rows.Count; i++)
          {
            string table = schema.Rows[i]["BaseTableName"] as string, column = schema.Rows[i]["BaseColumnName"] as string;
            computed[i] = string.IsNullOrEmpty(column);
            if (string.IsNullOrEmpty(table) || string.IsNullOrEmpty(column)) continue;
            using (SqliteCommand info = conn.CreateCommand())
            {
              info.CommandText = "SELECT type FROM pragma_table_info(@t) WHERE name = @c COLLATE NOCASE";
              info.Parameters.AddWithValue("@t", table);
              info.Parameters.AddWithValue("@c", column);
              declared[i] = info.ExecuteScalar() as string ?? declared[i];
            }
          }
        }
        catch (Exception ex) when (ex is InvalidOperationException || ex is SqliteException || ex is ArgumentException)
        {
        }
        while (reader.Read())
        {
          object[] row = new object[count];
          for (int i = 0; i < count; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
          // SQLite adds, subtracts and multiplies in binary floating point: a computed NUMBER keeps
          // the 15 significant digits that are exact in it (11.5 + 8.99 is 20.49, not 20.490000000000002).
          // A RAW column keeps a hex literal written into it as text; Oracle converts it (HEXTORAW).
          for (int i = 0; i < count; i++)
            if (row[i] is string && declared[i] != null && declared[i].StartsWith("RAW", StringComparison.OrdinalIgnoreCase) && Regex.IsMatch((string) row[i], "^([0-9A-Fa-f]{2})+$")) row[i] = HexToRaw((string) row[i]);
          for (int i = 0; i < count; i++)
            if (computed[i] && row[i] is double && !double.IsNaN((double) row[i]) && Math.Abs((double) row[i]) < 7.9e28) row[i] = (double) (decimal) (double) row[i];
          result.Rows.Add(row);
        }
        result.Columns = new Column[count];
        for (int i = 0; i < count; i++)
        {
          string name = reader.GetName(i), oracle;
          if (refColumns.TryGetValue(name, out oracle)) declared[i] = "REF " + oracle;
          if (rewritten.TryGetValue(name, out oracle)) name = oracle;
          if (name == "SYSDATE" || name.StartsWith("TO_DATE(")) declared[i] = "DATE";
          else if (name == "SYSTIMESTAMP") declared[i] = "TIMESTAMP";
          // Unquoted names are upper case on the server; a name quoted in the text keeps its case.
          if (sql.IndexOf("\"" + name + "\"", StringComparison.Ordinal) < 0) name = name.ToUpperInvariant();
          // An object or collection column says its type; a REF column (111) the type it points to.
          Match reference = Regex.Match(declared[i] ?? "", @"^REF\s+(.+)$", RegexOptions.IgnoreCase);
          ObjectType type = engine.Type(reference.Success ? reference.Groups[1].Value : declared[i]);
          result.Columns[i] = type != null ? new Column { Name = name, Type = (byte) (reference.Success ? 111 : 108), TypeOwner = type.Owner, TypeName = type.Name } : Describe(name, declared[i], result.Rows, i);
        }
      }
      result.RowCount = result.Rows.Count;
      return result;
    }

    /// <summary>The Oracle type of a column from its declared type, else from its first value.</summary>
    private static Column Describe(string name, string declared, List<object[]> rows, int index)
    {
      Column c = new Column { Name = name };
      string t = (declared ?? "").ToUpperInvariant();
      Match size = Regex.Match(t, @"\(\s*(\d+)\s*(?:,\s*(-?\d+)\s*)?\)");
      int n = size.Success ? int.Parse(size.Groups[1].Value) : 0;
      // The reader names an expression column "BLOB" when its first value is NULL: other values decide.
      if (t == "BLOB" && rows.Exists(r => r[index] != null && !(r[index] is byte[]))) t = "";
      // LOB and LONG columns say so (their values travel whole, as the client defines them).
      if (t == "BLOB") { c.Type = 113; c.Length = 4000; return c; }
      if (t.StartsWith("CLOB") || t.StartsWith("NCLOB")) { c.Type = 112; c.Length = 4000; return c; }
      if (t == "LONG") { c.Type = 8; c.Length = 0; return c; }
      if (t == "" || t == "INTEGER" || t == "REAL" || t == "TEXT")
      {
        object sample = null;
        foreach (object[] row in rows) if ((sample = row[index]) != null) break;
        t = sample is long || sample is double || t == "INTEGER" || t == "REAL" ? "NUMBER" : sample is byte[] ? "RAW" : "VARCHAR2";
      }
      if (t.StartsWith("NUMBER") || t.StartsWith("INT") || t.StartsWith("DEC") || t.StartsWith("NUMERIC") || t.StartsWith("FLOAT") || t.StartsWith("SMALLINT"))
      {
        c.Type = 2; c.Length = 22;
        if (size.Success) { c.Precision = n; c.Scale = size.Groups[2].Success ? int.Parse(size.Groups[2].Value) : 0; }
        else if (t.StartsWith("INT") || t.StartsWith("SMALLINT")) { c.Precision = 38; c.Scale = 0; }
        else c.Scale = -127;
      }
      else if (t.StartsWith("BINARY_FLOAT")) { c.Type = 100; c.Length = 4; }
      else if (t.StartsWith("BINARY_DOUBLE")) { c.Type = 101; c.Length = 8; }
      else if (t.StartsWith("DATE")) { c.Type = 12; c.Length = 7; }
      else if (t.StartsWith("TIMESTAMP")) { c.Type = 180; c.Length = 11; c.Scale = 6; }
      else if (t.StartsWith("RAW") || t.StartsWith("BLOB") || t.StartsWith("LONG RAW")) { c.Type = 23; c.Length = n > 0 ? n : 2000; }
      else if (t.StartsWith("CHAR") || t.StartsWith("NCHAR")) { c.Type = 96; c.Length = n > 0 ? n : 1; }
      else { c.Type = 1; c.Length = n > 0 ? n : 4000; }
      return c;
    }

    /// <summary>
    /// A small PL/SQL runner: BEGIN ... [EXCEPTION WHEN OTHERS THEN NULL;] END; with nested blocks,
    /// NULL; and EXECUTE IMMEDIATE 'text'; other statements run as SQL (SQL%ROWCOUNT: the last one's rows).
    /// </summary>
    private void RunBlock(string block, Dictionary<string, object> vars, HashSet<string> outputs)
    {
      string body = block.Trim().TrimEnd('/', ' ', '\r', '\n', '\t');
      Match m = Regex.Match(body, @"^BEGIN\b(.*)\bEND\s*;?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      if (!m.Success) throw new OraException(6550, "line 1, column 1: PLS-00103: unsupported PL/SQL block");
      List<string> statements = SplitStatements(m.Groups[1].Value);
      int handler = statements.FindIndex(s => Regex.IsMatch(s, @"^EXCEPTION\b", RegexOptions.IgnoreCase));
      bool swallow = false;
      if (handler >= 0)
      {
        swallow = Regex.IsMatch(string.Join(";", statements.GetRange(handler, statements.Count - handler)), @"^EXCEPTION\s+WHEN\s+OTHERS\s+THEN\s+NULL\s*(;\s*)*$", RegexOptions.IgnoreCase);
        statements = statements.GetRange(0, handler);
      }
      long sqlRowCount = 0;
      try
      {
        foreach (string text in statements)
        {
          string statement = Regex.Replace(text, @"\bSQL\s*%\s*ROWCOUNT\b", sqlRowCount.ToString(CultureInfo.InvariantCulture), RegexOptions.IgnoreCase);
          const RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
          Match exec = Regex.Match(statement, @"^EXECUTE\s+IMMEDIATE\s+'((?:[^']|'')*)'$", options);
          Match assign = Regex.Match(statement, @"^(:\w+|\w+\s*\.\s*\w+)\s*:=\s*(.+)$", options);
          Match ret = Regex.Match(statement, @"^RETURN\b\s*(.*)$", options);
          object called;
          Match into = Regex.Match(statement, @"^SELECT\s+(.*?)\s+INTO\s+(:\w+(?:\s*,\s*:\w+)*)\s+(FROM\b.*)$", options);
          Match open = Regex.Match(statement, @"^OPEN\s+:(\w+)\s+FOR\s+(.+)$", options);
          Match loop = Regex.Match(statement, @"^FOR\s+(\w+)\s+IN\s*\((.*)\)\s*LOOP\b(.*)\bEND\s+LOOP$", options);
          Match range = Regex.Match(statement, @"^FOR\s+:?(\w+)\s+IN\s+(.+?)\s*\.\.\s*(.+?)\s+LOOP\b(.*)\bEND\s+LOOP$", options);
          Match element = Regex.Match(statement, @"^:(\w+)\s*\(([^()]*(?:\([^()]*\))?[^()]*)\)\s*:=\s*(.+)$", options);
          Match ddl = Regex.Match(statement, @"^(?:SYS\s*\.\s*)?DBMS_UTILITY\s*\.\s*EXEC_DDL_STATEMENT\s*\((.*)\)$", options);
          Match returning = Regex.Match(statement, @"^(INSERT\s+INTO\s+((?:(?:""[^""]+""|\w+)\s*\.\s*)?(?:""[^""]+""|\w+)).*?)\s+RETURNING\s+(.+?)\s+INTO\s+(:\w+(?:\s*,\s*:\w+)*)$", options);
          if (Regex.IsMatch(statement, @"^NULL$", RegexOptions.IgnoreCase)) continue;
          if (range.Success)
          {
            // A numeric FOR loop: the body runs once for each number from the first bound to the second.
            long last = Convert.ToInt64(Evaluate(range.Groups[3].Value, vars) ?? 0L, CultureInfo.InvariantCulture);
            for (long i = Convert.ToInt64(Evaluate(range.Groups[2].Value, vars) ?? 0L, CultureInfo.InvariantCulture); i <= last; i++)
            {
              vars[range.Groups[1].Value] = i;
              RunBlock("BEGIN " + range.Groups[4].Value + " END;", vars, outputs);
            }
            continue;
          }
          if (element.Success)
          {
            SetElement(vars, outputs, element.Groups[1].Value, element.Groups[2].Value, TryCall(element.Groups[3].Value, vars, outputs, out called) ? called : Evaluate(element.Groups[3].Value, vars));
            continue;
          }
          if (loop.Success)
          {
            // A cursor FOR loop: the body runs once a row, with record.COLUMN as that row's value.
            Result rows = RunWith(loop.Groups[2].Value, vars);
            foreach (object[] row in rows.Rows)
            {
              string rowBody = Regex.Replace(loop.Groups[3].Value, @"\b" + loop.Groups[1].Value + @"\s*\.\s*(\w+)\b", f =>
              {
                int k = Array.FindIndex(rows.Columns, c => string.Equals(c.Name, f.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                object v = k < 0 ? null : row[k];
                return v == null ? "NULL" : v is string ? "'" + ((string)v).Replace("'", "''") + "'" : Convert.ToString(v, CultureInfo.InvariantCulture);
              }, RegexOptions.IgnoreCase);
              RunBlock("BEGIN " + rowBody + " END;", vars, outputs);
            }
            continue;
          }
          if (ddl.Success) { RunCore(Convert.ToString(Evaluate(ddl.Groups[1].Value, vars), CultureInfo.InvariantCulture), null); continue; }
          if (exec.Success) RunCore(exec.Groups[1].Value.Replace("''", "'"), null);
          else if (FirstWord(statement) == "BEGIN") RunBlock(statement, vars, outputs);
          else if (open.Success) Assign(vars, outputs, open.Groups[1].Value, RunWith(open.Groups[2].Value, vars));
          else if (ret.Success) throw new ReturnSignal(ret.Groups[1].Value.Trim().Length > 0 ? Evaluate(ret.Groups[1].Value, vars) : null);
          else if (assign.Success && !assign.Groups[1].Value.StartsWith(":")) { if (!SetPackageVariable(assign.Groups[1].Value, Evaluate(assign.Groups[2].Value, vars))) throw new OraException(6550, "PLS-00201: identifier '" + assign.Groups[1].Value.ToUpperInvariant() + "' must be declared"); }
          else if (assign.Success && (TryCall(assign.Groups[2].Value, vars, outputs, out called) || TryElement(assign.Groups[2].Value, vars, out called))) Assign(vars, outputs, assign.Groups[1].Value.Substring(1), called);
          else if (assign.Success || into.Success)
          {
            Result r = RunWith(assign.Success ? "SELECT " + assign.Groups[2].Value + " FROM DUAL" : "SELECT " + into.Groups[1].Value + " " + into.Groups[3].Value, vars);
            if (r.Rows.Count == 0) throw new OraException(1403, "no data found");
            string[] targets = assign.Success ? new[] { assign.Groups[1].Value.Substring(1) } : Regex.Split(into.Groups[2].Value.Replace(":", ""), @"\s*,\s*");
            for (int i = 0; i < targets.Length; i++) Assign(vars, outputs, targets[i].Trim(), i < r.Rows[0].Length ? r.Rows[0][i] : null);
          }
          else if (returning.Success)
          {
            // INSERT ... RETURNING exprs INTO targets: the inserted row's values (ROWID is SQLite's rowid).
            sqlRowCount = RunWith(returning.Groups[1].Value, vars).RowCount;
            Result r = RunWith("SELECT " + returning.Groups[3].Value + " FROM " + returning.Groups[2].Value + " WHERE ROWID = last_insert_rowid()", vars);
            string[] targets = Regex.Split(returning.Groups[4].Value.Replace(":", ""), @"\s*,\s*");
            for (int i = 0; i < targets.Length; i++) Assign(vars, outputs, targets[i].Trim(), r.Rows.Count > 0 && i < r.Rows[0].Length ? r.Rows[0][i] : null);
          }
          else if (!TryCall(statement, vars, outputs, out called)) sqlRowCount = RunWith(statement, vars).RowCount;
        }
      }
      catch (Exception ex) when (swallow && (ex is OraException || ex is SqliteException))
      {
      }
    }

    private static void Assign(Dictionary<string, object> vars, HashSet<string> outputs, string name, object value)
    {
      vars[name] = value;
      outputs.Add(name);
    }

    /// <summary>A statement inside a block, its :names bound from the block's variables.</summary>
    private Result RunWith(string statement, Dictionary<string, object> vars)
    {
      List<string> names;
      Translate(statement, out names);
      object[] row = new object[names.Count];
      for (int i = 0; i < row.Length; i++) vars.TryGetValue(names[i], out row[i]);
      return RunCore(statement, new List<object[]> { row });
    }

    /// <summary>Splits on top-level semicolons; a nested BEGIN ... END; stays one statement.</summary>
    private static List<string> SplitStatements(string text)
    {
      List<string> result = new List<string>();
      int depth = 0, start = 0;
      bool quoted = false;
      for (int i = 0; i < text.Length; i++)
      {
        char ch = text[i];
        if (ch == '\'') { quoted = !quoted; continue; }
        if (quoted) continue;
        if (char.IsLetter(ch) && (i == 0 || !char.IsLetterOrDigit(text[i - 1]) && text[i - 1] != '_'))
        {
          Match w = Regex.Match(text.Substring(i), @"^(BEGIN|LOOP|END(\s+LOOP)?)\b", RegexOptions.IgnoreCase);
          if (w.Success) { depth += w.Value.ToUpperInvariant().StartsWith("END") ? -1 : 1; i += w.Length - 1; continue; }
          else if (depth == 0 && Regex.IsMatch(text.Substring(i), @"^EXCEPTION\b", RegexOptions.IgnoreCase) && text.Substring(start, i - start).Trim().Length > 0)
          {
            result.Add(text.Substring(start, i - start).Trim());
            start = i;
          }
        }
        if (ch == ';' && depth == 0)
        {
          string statement = text.Substring(start, i - start).Trim();
          if (statement.Length > 0) result.Add(Regex.IsMatch(statement, @"^BEGIN\b", RegexOptions.IgnoreCase) ? statement + ";" : statement);
          start = i + 1;
        }
      }
      if (text.Substring(start).Trim().Length > 0) result.Add(text.Substring(start).Trim());
      return result;
    }

    /// <summary>SQLite's error texts as the server's errors.</summary>
    private static OraException MapError(string message)
    {
      Match ora = Regex.Match(message, @"ORA-(\d{5}): (.*?)(?:'\.)?$");
      if (ora.Success) return new OraException(int.Parse(ora.Groups[1].Value), ora.Groups[2].Value);
      Match m;
      if (message.Contains("no such table")) return new OraException(942, "table or view does not exist");
      if ((m = Regex.Match(message, @"no such function: (\w+)")).Success) return new OraException(904, "\"" + m.Groups[1].Value.ToUpperInvariant() + "\": invalid identifier");
      if ((m = Regex.Match(message, @"no such column: (\S+)")).Success) return new OraException(904, "\"" + m.Groups[1].Value.ToUpperInvariant() + "\": invalid identifier");
      if (message.Contains("UNIQUE constraint failed") || message.Contains("PRIMARY KEY")) return new OraException(1, "unique constraint violated");
      if ((m = Regex.Match(message, @"NOT NULL constraint failed: (\S+)")).Success) return new OraException(1400, "cannot insert NULL into (" + m.Groups[1].Value.ToUpperInvariant() + ")");
      if (message.Contains("database is locked") || message.Contains("database table is locked")) return new OraException(54, "resource busy and acquire with NOWAIT specified or timeout expired");
      if (message.Contains("already exists")) return new OraException(955, "name is already used by an existing object");
      if (message.Contains("syntax error") || message.Contains("incomplete input")) return new OraException(900, "invalid SQL statement");
      return new OraException(604, "error occurred at recursive SQL level 1: " + message);
    }

    /// <summary>Reads the text by an Oracle date format (YYYY, RR/YY, MM, MON, DD, HH24/HH, MI, SS), or by the fixed forms without one.</summary>
    internal static DateTime ParseDate(string text, string format)
    {
      if (format == null) return ParseDate(text);
      string net = Regex.Replace(format.ToUpperInvariant(), "YYYY|RR|YY|MON|MM|DD|HH24|HH|MI|SS", t =>
        t.Value == "YYYY" ? "yyyy" : t.Value == "RR" || t.Value == "YY" ? "yy" : t.Value == "MON" ? "MMM" : t.Value == "DD" ? "dd" : t.Value == "HH24" || t.Value == "HH" ? "HH" : t.Value == "MI" ? "mm" : t.Value == "SS" ? "ss" : "MM");
      DateTime value;
      if (DateTime.TryParseExact(text.Trim(), net, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out value)) return value;
      throw new OraException(1861, "literal does not match format string");
    }

    internal static DateTime ParseDate(string text)
    {
      DateTime value;
      string[] formats = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "dd-MMM-yy", "dd-MMM-yyyy" };
      if (DateTime.TryParseExact(text.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out value)) return value;
      throw new OraException(1861, "literal does not match format string");
    }

    internal static string FormatDate(DateTime value)
    {
      return value.ToString(value.Ticks % TimeSpan.TicksPerSecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
    }
  }

  /// <summary>Oracle's wire formats for NUMBER, DATE and TIMESTAMP.</summary>
  internal static class OraValue
  {
    /// <summary>Base-100 digits: positive numbers as 193+exponent then digit+1; negative as 62-exponent, 101-digit and a closing 102.</summary>
    public static byte[] EncodeNumber(decimal d)
    {
      if (d == 0) return new byte[] { 0x80 };
      bool negative = d < 0;
      string s = Math.Abs(d).ToString(CultureInfo.InvariantCulture);
      string intPart = s, frac = "";
      int dot = s.IndexOf('.');
      if (dot >= 0) { intPart = s.Substring(0, dot); frac = s.Substring(dot + 1).TrimEnd('0'); }
      intPart = intPart.TrimStart('0');
      if (intPart.Length % 2 == 1) intPart = "0" + intPart;
      if (frac.Length % 2 == 1) frac += "0";
      string digits = intPart + frac;
      int exponent = intPart.Length / 2 - 1;
      List<int> pairs = new List<int>();
      for (int i = 0; i < digits.Length; i += 2) pairs.Add(int.Parse(digits.Substring(i, 2)));
      while (pairs.Count > 0 && pairs[0] == 0) { pairs.RemoveAt(0); exponent--; }
      while (pairs.Count > 0 && pairs[pairs.Count - 1] == 0) pairs.RemoveAt(pairs.Count - 1);
      if (pairs.Count > 20) pairs.RemoveRange(20, pairs.Count - 20);
      List<byte> bytes = new List<byte>();
      bytes.Add((byte) (negative ? 62 - exponent : 193 + exponent));
      foreach (int p in pairs) bytes.Add((byte) (negative ? 101 - p : p + 1));
      if (negative && pairs.Count < 20) bytes.Add(102);
      return bytes.ToArray();
    }

    public static decimal DecodeNumber(byte[] b)
    {
      if (b.Length == 0 || b.Length == 1 && b[0] == 0x80) return 0;
      bool positive = (b[0] & 0x80) != 0;
      int exponent = positive ? b[0] - 193 : 62 - b[0];
      decimal value = 0;
      int count = b.Length - 1;
      if (!positive && b[b.Length - 1] == 102) count--;
      for (int i = 0; i < count; i++)
      {
        int digit = positive ? b[i + 1] - 1 : 101 - b[i + 1];
        value += digit * Pow100(exponent - i);
      }
      return positive ? value : -value;
    }

    private static decimal Pow100(int e)
    {
      decimal r = 1;
      for (; e > 0; e--) r *= 100;
      for (; e < 0; e++) r /= 100;
      return r;
    }

    public static byte[] EncodeDate(DateTime d, bool timestamp)
    {
      byte[] b = new byte[timestamp ? 11 : 7];
      b[0] = (byte) (d.Year / 100 + 100); b[1] = (byte) (d.Year % 100 + 100);
      b[2] = (byte) d.Month; b[3] = (byte) d.Day;
      b[4] = (byte) (d.Hour + 1); b[5] = (byte) (d.Minute + 1); b[6] = (byte) (d.Second + 1);
      if (timestamp)
      {
        int nanos = (int) (d.Ticks % TimeSpan.TicksPerSecond * 100);
        b[7] = (byte) (nanos >> 24); b[8] = (byte) (nanos >> 16); b[9] = (byte) (nanos >> 8); b[10] = (byte) nanos;
      }
      return b;
    }

    public static DateTime DecodeDate(byte[] b)
    {
      DateTime d = new DateTime((b[0] - 100) * 100 + b[1] - 100, b[2], b[3], b[4] - 1, b[5] - 1, b[6] - 1);
      if (b.Length >= 11) d = d.AddTicks((b[7] << 24 | b[8] << 16 | b[9] << 8 | b[10]) / 100);
      return d;
    }

    /// <summary>A SQLite value in the wire format of the described column type.</summary>
    public static byte[] Encode(object value, byte type)
    {
      if (value == null) return null;
      switch (type)
      {
        case 2:
        case 3:
          decimal d;
          if (value is long) d = (long) value;
          else if (value is double) d = ToDecimal((double) value);
          else if (!decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            throw new OraException(1722, "invalid number");
          return EncodeNumber(d);
        case 12:
        case 180:
          return EncodeDate(SqlSession.ParseDate(Convert.ToString(value, CultureInfo.InvariantCulture)), type == 180);
        case 23:
          return value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
        case 100:
        case 101:
          return EncodeBinary(Convert.ToDouble(value, CultureInfo.InvariantCulture), type == 100);
        default:
          byte[] raw = value as byte[];
          return raw != null ? raw : Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
      }
    }

    /// <summary>A SQLite value as the NUMBER it stands for (text that is no number counts 0, as SQLite's own SUM takes it).</summary>
    public static decimal ToNumber(object value)
    {
      decimal d;
      if (value is long) return (long) value;
      if (value is double) return ToDecimal((double) value);
      return decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
    }

    private static decimal ToDecimal(double value)
    {
      try { return decimal.Parse(value.ToString("R", CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture); }
      catch (OverflowException) { throw new OraException(1426, "numeric overflow"); }
    }

    /// <summary>BINARY_FLOAT/DOUBLE: big-endian IEEE bytes, the sign bit set for positive values and all bits inverted for negative ones.</summary>
    public static double DecodeBinary(byte[] value)
    {
      byte[] b = (byte[]) value.Clone();
      if ((b[0] & 0x80) != 0) b[0] &= 0x7f;
      else for (int i = 0; i < b.Length; i++) b[i] = (byte) ~b[i];
      Array.Reverse(b);
      return b.Length == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
    }

    public static byte[] EncodeBinary(double value, bool single)
    {
      byte[] b = single ? BitConverter.GetBytes((float) value) : BitConverter.GetBytes(value);
      Array.Reverse(b);
      if ((b[0] & 0x80) == 0) b[0] |= 0x80;
      else for (int i = 0; i < b.Length; i++) b[i] = (byte) ~b[i];
      return b;
    }

    /// <summary>A bind value from the wire, as the SQLite value it stands for.</summary>
    public static object Decode(byte[] value, byte type)
    {
      if (value == null) return null;
      switch (type)
      {
        case 2:
        case 3:
        case 6:
          decimal d = DecodeNumber(value);
          if (d == decimal.Truncate(d) && d >= long.MinValue && d <= long.MaxValue) return (long) d;
          return (double) d;
        case 12:
        case 180:
        case 181:
        case 231:
          return SqlSession.FormatDate(DecodeDate(value));
        case 100:
        case 101:
          return DecodeBinary(value);
        case 23:
        case 24:
        case 111:
          return value;
        default:
          return Encoding.UTF8.GetString(value);
      }
    }
  }
}
