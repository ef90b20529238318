// Stand-in for the Oracle server (part of stubs/OracleServer): Advanced Queuing as the provider's
// queue components call it - DBMS_AQADM's queue tables and queues (kept in ALL_QUEUE_TABLES and
// ALL_QUEUES, each queue table a table of its messages) and their subscribers (ALL_QUEUE_SUBSCRIBERS),
// DBMS_AQ.ENQUEUE/DEQUEUE (messages in the table's sort order, taken once - on a multi-consumer
// queue once by each subscriber, whose copy is a row of its own - a dequeue waiting up to its wait
// time) and DBMS_AQ.LISTEN, run from the DECLARE blocks the components send, whose local variables
// and record fields become binds; PL/SQL tables (index-by, and the binds of them) are IndexTables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace OracleServer
{
  internal sealed partial class SqlSession
  {
    /// <summary>The queue dictionary, shared by all sessions (SqlEngine creates it with DUAL).</summary>
    internal const string QueueDictionary =
      "CREATE TABLE IF NOT EXISTS ALL_QUEUE_TABLES (OWNER VARCHAR2(128), QUEUE_TABLE VARCHAR2(128), TYPE VARCHAR2(7), OBJECT_TYPE VARCHAR2(261), SORT_ORDER VARCHAR2(22), " +
      "RECIPIENTS VARCHAR2(8), MESSAGE_GROUPING VARCHAR2(13), COMPATIBLE VARCHAR2(6), PRIMARY_INSTANCE NUMBER, SECONDARY_INSTANCE NUMBER, USER_COMMENT VARCHAR2(2000), SECURE VARCHAR2(3));" +
      "CREATE TABLE IF NOT EXISTS ALL_QUEUES (OWNER VARCHAR2(128), NAME VARCHAR2(128), QUEUE_TABLE VARCHAR2(128), QUEUE_TYPE VARCHAR2(20), MAX_RETRIES NUMBER, RETRY_DELAY NUMBER, " +
      "ENQUEUE_ENABLED VARCHAR2(7), DEQUEUE_ENABLED VARCHAR2(7), RETENTION NUMBER, USER_COMMENT VARCHAR2(2000));" +
      "CREATE TABLE IF NOT EXISTS ALL_QUEUE_SUBSCRIBERS (OWNER VARCHAR2(128), QUEUE_NAME VARCHAR2(128), CONSUMER_NAME VARCHAR2(512), ADDRESS VARCHAR2(1024));";

    /// <summary>
    /// DECLARE decls BEGIN ... END; as a plain block: each declared name (and each record field,
    /// name.field.sub) becomes the bind :L__NAME__FIELD__SUB, and an initial value an assignment.
    /// </summary>
    private static string Declared(string block)
    {
      Match m = Regex.Match(block.Trim(), @"^DECLARE\b(.*?)\bBEGIN\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      if (!m.Success) throw new OraException(6550, "line 1, column 1: PLS-00103: unsupported PL/SQL block");
      List<string> names = new List<string>();
      StringBuilder body = new StringBuilder();
      foreach (string decl in SplitDeclarations(m.Groups[1].Value))
      {
        Match d = Regex.Match(decl, @"^(\w+)\s+[\w.$#%]+(?:\s*\([^)]*\))?(?:\s+NOT\s+NULL)?(?:\s*(?::=|\bDEFAULT\b)\s*(.+))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (!d.Success) throw new OraException(6550, "PLS-00103: unsupported declaration: " + decl);
        names.Add(d.Groups[1].Value);
        if (d.Groups[2].Success) body.Append(d.Groups[1].Value).Append(" := ").Append(d.Groups[2].Value).Append(";\n");
      }
      body.Append(m.Groups[2].Value);
      if (names.Count == 0) return "BEGIN " + body;
      Regex local = new Regex(@"(?<![\w$#.:""])(" + string.Join("|", names.ConvertAll(Regex.Escape)) + @")((?:\s*\.\s*\w+)*)(?![\w$#""])", RegexOptions.IgnoreCase);
      StringBuilder sb = new StringBuilder("BEGIN ");
      foreach (string part in Regex.Split(body.ToString(), @"('(?:[^']|'')*')"))
        sb.Append(part.StartsWith("'") ? part : local.Replace(part, x => ":L__" + (x.Groups[1].Value + Regex.Replace(x.Groups[2].Value, @"\s*\.\s*", "__")).ToUpperInvariant()));
      return sb.ToString();
    }

    /// <summary>DIUTIL, AQ$_AGENT and the DBMS_AQADM/DBMS_AQ routines; false for other names.</summary>
    private bool Queueing(string name, List<string> args, Dictionary<string, object> vars, HashSet<string> outputs, out object result)
    {
      result = null;
      switch (name)
      {
        case "DIUTIL.INT_TO_BOOL":
          object flag = Arg(args, 0, vars);
          result = flag == null ? null : (object) (Convert.ToInt64(flag, CultureInfo.InvariantCulture) != 0 ? 1L : 0L);
          return true;
        case "AQ$_AGENT":
          result = new object[] { Text(Arg(args, 0, vars)), Text(Arg(args, 1, vars)) };
          return true;
        case "DBMS_AQADM.CREATE_QUEUE_TABLE":
        {
          string table = Text(Arg(args, 0, vars)), owner = AqOwner(table), payload = Text(Arg(args, 1, vars)) ?? "";
          table = AqName(table);
          Commit();
          if (Aq("SELECT 1 FROM ALL_QUEUE_TABLES WHERE OWNER = @0 AND QUEUE_TABLE = @1", owner, table).Count > 0)
            throw new OraException(24001, "cannot create QUEUE_TABLE, " + owner + "." + table + " already exists");
          bool raw = payload.ToUpperInvariant() == "RAW";
          if (!raw && engine.Type(AqName(payload)) == null) throw new OraException(902, "invalid datatype");
          Aq("CREATE TABLE \"" + table + "\" (Q_NAME VARCHAR2(128), MSGID RAW(16), CORRID VARCHAR2(128), PRIORITY NUMBER, STATE NUMBER, DELAY NUMBER, EXPIRATION NUMBER, ENQ_TIME DATE, " +
            "RETRY_COUNT NUMBER, EXCEPTION_QUEUE VARCHAR2(128), SENDER_NAME VARCHAR2(128), SENDER_ADDRESS VARCHAR2(1024), ORIGINAL_MSGID RAW(16), DELIVERY_MODE NUMBER, USER_DATA RAW(2000), CONSUMER_NAME VARCHAR2(512))");
          Aq("INSERT INTO ALL_QUEUE_TABLES VALUES (@0, @1, @2, @3, @4, @5, @6, @7, @8, @9, @10, @11)", owner, table, raw ? "RAW" : "OBJECT", raw ? null : AqOwner(payload) + "." + AqName(payload),
            Text(Arg(args, 3, vars)) ?? "ENQ_TIME", Flag(Arg(args, 4, vars)) ? "MULTIPLE" : "SINGLE", Flag(Arg(args, 5, vars)) ? "TRANSACTIONAL" : "NONE", Text(Arg(args, 10, vars)) ?? "10.0.0",
            Arg(args, 8, vars) ?? 0L, Arg(args, 9, vars) ?? 0L, Text(Arg(args, 6, vars)), Flag(Arg(args, 12, vars)) ? "YES" : "NO");
          return true;
        }
        case "DBMS_AQADM.DROP_QUEUE_TABLE":
        {
          string table = Text(Arg(args, 0, vars)), owner = AqOwner(table);
          table = AqName(table);
          Commit();
          if (Aq("SELECT 1 FROM ALL_QUEUE_TABLES WHERE OWNER = @0 AND QUEUE_TABLE = @1", owner, table).Count == 0)
            throw new OraException(24002, "QUEUE_TABLE " + owner + "." + table + " does not exist");
          if (!Flag(Arg(args, 1, vars)) && Aq("SELECT 1 FROM ALL_QUEUES WHERE OWNER = @0 AND QUEUE_TABLE = @1", owner, table).Count > 0)
            throw new OraException(24005, "Inappropriate utilities used to perform DDL on AQ table " + owner + "." + table);
          Aq("DELETE FROM ALL_QUEUE_SUBSCRIBERS WHERE OWNER = @0 AND QUEUE_NAME IN (SELECT NAME FROM ALL_QUEUES WHERE OWNER = @0 AND QUEUE_TABLE = @1)", owner, table);
          Aq("DELETE FROM ALL_QUEUES WHERE OWNER = @0 AND QUEUE_TABLE = @1", owner, table);
          Aq("DELETE FROM ALL_QUEUE_TABLES WHERE OWNER = @0 AND QUEUE_TABLE = @1", owner, table);
          Aq("DROP TABLE \"" + table + "\"");
          return true;
        }
        case "DBMS_AQADM.CREATE_QUEUE":
        {
          string queue = Text(Arg(args, 0, vars)), owner = AqOwner(queue), table = AqName(Text(Arg(args, 1, vars)));
          queue = AqName(queue);
          Commit();
          if (Aq("SELECT 1 FROM ALL_QUEUE_TABLES WHERE OWNER = @0 AND QUEUE_TABLE = @1", owner, table).Count == 0)
            throw new OraException(24002, "QUEUE_TABLE " + owner + "." + table + " does not exist");
          if (Aq("SELECT 1 FROM ALL_QUEUES WHERE OWNER = @0 AND NAME = @1", owner, queue).Count > 0)
            throw new OraException(24006, "cannot create QUEUE, " + owner + "." + queue + " already exists");
          object type = Arg(args, 2, vars);
          Aq("INSERT INTO ALL_QUEUES VALUES (@0, @1, @2, @3, @4, @5, 'NO', 'NO', @6, @7)", owner, queue, table, type != null && Convert.ToInt64(type, CultureInfo.InvariantCulture) == 1 ? "EXCEPTION_QUEUE" : "NORMAL_QUEUE",
            Arg(args, 3, vars) ?? 5L, Arg(args, 4, vars) ?? 0L, Arg(args, 5, vars) ?? 0L, Text(Arg(args, 7, vars)));
          return true;
        }
        case "DBMS_AQADM.START_QUEUE":
        case "DBMS_AQADM.STOP_QUEUE":
        {
          string queue = Text(Arg(args, 0, vars)), state = name.EndsWith("START_QUEUE") ? "YES" : "NO";
          QueueRow(queue);
          Commit();
          bool enqueue = args.Count < 2 || Flag(Arg(args, 1, vars)), dequeue = args.Count < 3 || Flag(Arg(args, 2, vars));
          Aq("UPDATE ALL_QUEUES SET ENQUEUE_ENABLED = CASE WHEN @2 THEN @3 ELSE ENQUEUE_ENABLED END, DEQUEUE_ENABLED = CASE WHEN @4 THEN @3 ELSE DEQUEUE_ENABLED END WHERE OWNER = @0 AND NAME = @1",
            AqOwner(queue), AqName(queue), enqueue, state, dequeue);
          return true;
        }
        case "DBMS_AQADM.DROP_QUEUE":
        {
          string queue = Text(Arg(args, 0, vars));
          object[] q = QueueRow(queue);
          if ((string) q[1] == "YES" || (string) q[2] == "YES") throw new OraException(24011, "cannot drop QUEUE, " + AqOwner(queue) + "." + AqName(queue) + " should be stopped first");
          Commit();
          Aq("DELETE FROM \"" + q[0] + "\" WHERE Q_NAME = @0", AqName(queue));
          Aq("DELETE FROM ALL_QUEUES WHERE OWNER = @0 AND NAME = @1", AqOwner(queue), AqName(queue));
          Aq("DELETE FROM ALL_QUEUE_SUBSCRIBERS WHERE OWNER = @0 AND QUEUE_NAME = @1", AqOwner(queue), AqName(queue));
          return true;
        }
        case "DBMS_AQADM.ADD_SUBSCRIBER":
        {
          // (queue, subscriber agent, rule, transformation, queue_to_queue, delivery_mode)
          string queue = Text(Arg(args, 0, vars)), consumer = AqName(Text(((object[]) Arg(args, 1, vars))[0]));
          if ((string) QueueRow(queue)[4] != "MULTIPLE") throw new OraException(24039, "Queue " + AqName(queue) + " not created in queue table for multiple consumers");
          Commit();
          if (Aq("SELECT 1 FROM ALL_QUEUE_SUBSCRIBERS WHERE OWNER = @0 AND QUEUE_NAME = @1 AND CONSUMER_NAME = @2", AqOwner(queue), AqName(queue), consumer).Count > 0)
            throw new OraException(24034, "application " + consumer + " is already a subscriber for queue " + AqOwner(queue) + "." + AqName(queue));
          Aq("INSERT INTO ALL_QUEUE_SUBSCRIBERS VALUES (@0, @1, @2, @3)", AqOwner(queue), AqName(queue), consumer, ((object[]) Arg(args, 1, vars))[1]);
          return true;
        }
        case "DBMS_AQADM.REMOVE_SUBSCRIBER":
        {
          // (queue, subscriber agent): the subscriber and the copies of messages it had not dequeued
          string queue = Text(Arg(args, 0, vars)), consumer = AqName(Text(((object[]) Arg(args, 1, vars))[0]));
          object[] q = QueueRow(queue);
          Commit();
          if (AqChanged("DELETE FROM ALL_QUEUE_SUBSCRIBERS WHERE OWNER = @0 AND QUEUE_NAME = @1 AND CONSUMER_NAME = @2", AqOwner(queue), AqName(queue), consumer) == 0)
            throw new OraException(24035, "AQ agent " + consumer + " is not a subscriber for queue " + AqOwner(queue) + "." + AqName(queue));
          Aq("DELETE FROM \"" + q[0] + "\" WHERE Q_NAME = @0 AND CONSUMER_NAME = @1", AqName(queue), consumer);
          return true;
        }
        case "DBMS_AQADM.QUEUE_SUBSCRIBERS":
        {
          // An index-by table of the subscribers' agents, numbered from 0.
          string queue = Text(Arg(args, 0, vars));
          QueueRow(queue);
          IndexTable subscribers = new IndexTable();
          foreach (object[] row in Aq("SELECT CONSUMER_NAME, ADDRESS FROM ALL_QUEUE_SUBSCRIBERS WHERE OWNER = @0 AND QUEUE_NAME = @1 ORDER BY rowid", AqOwner(queue), AqName(queue)))
            subscribers[subscribers.Count] = row;
          result = subscribers;
          return true;
        }
        case "DBMS_AQ.ENQUEUE":
        {
          // (queue, enqueue options, message properties, payload, out message id)
          string queue = Text(Arg(args, 0, vars));
          object[] q = QueueRow(queue);
          if ((string) q[1] != "YES") throw new OraException(25207, "enqueue failed, queue " + AqOwner(queue) + "." + AqName(queue) + " is disabled from enqueueing");
          object payload = Arg(args, 3, vars);
          if (payload != null && !(payload is byte[])) throw new OraException(25215, "user_data type and queue type do not match");
          object[] sender = Field(args, 2, vars, "SENDER_ID") as object[] ?? new object[2];
          byte[] id = Guid.NewGuid().ToByteArray();
          // A multi-consumer queue keeps a copy for each subscriber; a single-consumer one a row for nobody in particular.
          List<object> consumers = new List<object> { null };
          if ((string) q[4] == "MULTIPLE")
          {
            consumers = Aq("SELECT CONSUMER_NAME FROM ALL_QUEUE_SUBSCRIBERS WHERE OWNER = @0 AND QUEUE_NAME = @1", AqOwner(queue), AqName(queue)).ConvertAll(r => r[0]);
            if (consumers.Count == 0) throw new OraException(24033, "no recipients for message");
          }
          Begin();
          foreach (object consumer in consumers)
            Aq("INSERT INTO \"" + q[0] + "\" VALUES (@0, @1, @2, @3, 0, @4, @5, @6, 0, @7, @8, @9, @10, @11, @12, @13)", AqName(queue), id, Field(args, 2, vars, "CORRELATION"),
              Field(args, 2, vars, "PRIORITY") ?? 1L, Field(args, 2, vars, "DELAY") ?? 0L, Field(args, 2, vars, "EXPIRATION") ?? -1L, FormatDate(DateTime.Now), Field(args, 2, vars, "EXCEPTION_QUEUE"),
              sender[0], sender[1], Field(args, 2, vars, "ORIGINAL_MSGID"), Field(args, 2, vars, "DELIVERY_MODE") ?? 1L, payload, consumer);
          SetArg(args, 4, vars, outputs, id);
          return true;
        }
        case "DBMS_AQ.DEQUEUE":
        {
          // (queue, dequeue options, out message properties, out payload, out message id)
          string queue = Text(Arg(args, 0, vars));
          object[] q = QueueRow(queue);
          if ((string) q[2] != "YES") throw new OraException(25226, "dequeue failed, queue " + AqOwner(queue) + "." + AqName(queue) + " is not enabled for dequeue");
          object wait = Field(args, 1, vars, "WAIT");
          double seconds = wait == null || Convert.ToDouble(wait, CultureInfo.InvariantCulture) < 0 ? 86400000 : Convert.ToDouble(wait, CultureInfo.InvariantCulture);
          bool browse = Convert.ToInt64(Field(args, 1, vars, "DEQUEUE_MODE") ?? 3L, CultureInfo.InvariantCulture) == 1;
          string order = string.Join(", ", Array.ConvertAll(((string) q[3]).Split(','), s => s.Trim().ToUpperInvariant() == "PRIORITY" ? "PRIORITY" : "rowid"));
          // On a multi-consumer queue each subscriber takes its own copy.
          string consumer = Text(Field(args, 1, vars, "CONSUMER_NAME"));
          if ((string) q[4] != "MULTIPLE") consumer = null;
          else if (consumer == null) throw new OraException(25231, "cannot dequeue because CONSUMER_NAME not specified");
          else consumer = AqName(consumer);
          object[] row = null;
          bool found = engine.Messages.Poll(this, seconds, () =>
          {
            // Looked for outside a transaction, so a waiting dequeue holds no lock the enqueuing session needs.
            List<object[]> rows = Aq("SELECT rowid, MSGID, CORRID, PRIORITY, DELAY, EXPIRATION, RETRY_COUNT, EXCEPTION_QUEUE, ENQ_TIME, STATE, SENDER_NAME, SENDER_ADDRESS, ORIGINAL_MSGID, DELIVERY_MODE, USER_DATA " +
              "FROM \"" + q[0] + "\" WHERE Q_NAME = @0 AND STATE = 0 AND (@1 IS NULL OR MSGID = @1) AND (@2 IS NULL OR CORRID LIKE @2) AND (@3 IS NULL OR CONSUMER_NAME = @3) ORDER BY " + order + " LIMIT 1",
              AqName(queue), Field(args, 1, vars, "MSGID"), Field(args, 1, vars, "CORRELATION"), consumer);
            if (rows.Count == 0) return false;
            if (!browse)
            {
              Begin();
              if (AqChanged("DELETE FROM \"" + q[0] + "\" WHERE rowid = @0", rows[0][0]) == 0) return false;
            }
            row = rows[0];
            return true;
          });
          if (!found) throw new OraException(25228, "timeout or end-of-fetch during message dequeue from " + AqOwner(queue) + "." + AqName(queue));
          string props = Regex.Match(args[2], @"^\s*:(\w+)\s*$").Groups[1].Value + "__";
          string[] fields = { "MSGID", "CORRELATION", "PRIORITY", "DELAY", "EXPIRATION", "ATTEMPTS", "EXCEPTION_QUEUE", "ENQUEUE_TIME", "STATE", "SENDER_ID__NAME", "SENDER_ID__ADDRESS", "ORIGINAL_MSGID", "DELIVERY_MODE" };
          for (int i = 1; i < fields.Length; i++) vars[props + fields[i]] = row[i + 1];
          vars[props + "TRANSACTION_GROUP"] = null;
          SetArg(args, 3, vars, outputs, row[14]);
          SetArg(args, 4, vars, outputs, row[1]);
          return true;
        }
        case "DBMS_AQ.LISTEN":
        {
          // (agent list, wait, [listen delivery mode,] out agent[, out message delivery mode]): the first agent
          // of the list whose queue (its address) has a message for it, waiting up to wait seconds (-1: forever).
          IndexTable agents = Arg(args, 0, vars) as IndexTable ?? new IndexTable();
          object wait = Arg(args, 1, vars);
          double seconds = wait == null || Convert.ToDouble(wait, CultureInfo.InvariantCulture) < 0 ? 86400000 : Convert.ToDouble(wait, CultureInfo.InvariantCulture);
          List<object[]> queues = new List<object[]>();
          foreach (object[] agent in agents.Values) queues.Add(QueueRow(Text(agent[1])));
          object[] found = null;
          object mode = null;
          engine.Messages.Poll(this, seconds, () =>
          {
            int i = 0;
            foreach (object[] agent in agents.Values)
            {
              object[] q = queues[i++];
              string consumer = (string) q[4] == "MULTIPLE" ? AqName(Text(agent[0])) : null;
              List<object[]> message = Aq("SELECT DELIVERY_MODE FROM \"" + q[0] + "\" WHERE Q_NAME = @0 AND STATE = 0 AND (@1 IS NULL OR CONSUMER_NAME = @1) LIMIT 1", AqName(Text(agent[1])), consumer);
              if (message.Count > 0) { found = agent; mode = message[0][0]; return true; }
            }
            return false;
          });
          if (found == null) throw new OraException(25254, "time-out in LISTEN while waiting for a message");
          string target = Regex.Match(args[args.Count == 3 ? 2 : 3], @"^\s*:(\w+)\s*$").Groups[1].Value;
          Assign(vars, outputs, target, found);
          Assign(vars, outputs, target + "__NAME", found[0]);
          Assign(vars, outputs, target + "__ADDRESS", found[1]);
          if (args.Count > 3) SetArg(args, 4, vars, outputs, mode);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// The collection forms of a block: table(index) (with .field of an agent record) and
    /// table.COUNT (a local's name__COUNT once DECLARE made it a bind); false for other expressions.
    /// </summary>
    private bool TryElement(string expression, Dictionary<string, object> vars, out object value)
    {
      value = null;
      object table;
      Match count = Regex.Match(expression, @"^\s*:(\w+)__COUNT\s*$", RegexOptions.IgnoreCase);
      if (count.Success && vars.TryGetValue(count.Groups[1].Value, out table) && table is IndexTable) { value = (long) ((IndexTable) table).Count; return true; }
      Match element = Regex.Match(expression, @"^\s*:(\w+)\s*\((.+)\)\s*(?:\.\s*(\w+))?\s*$", RegexOptions.Singleline);
      if (!element.Success || !vars.TryGetValue(element.Groups[1].Value, out table) || !(table is IndexTable)) return false;
      long index = Convert.ToInt64(Evaluate(element.Groups[2].Value, vars), CultureInfo.InvariantCulture);
      if (!((IndexTable) table).TryGetValue(index, out value)) throw new OraException(1403, "no data found");
      if (element.Groups[3].Success) value = ((object[]) value)[element.Groups[3].Value.ToUpperInvariant() == "NAME" ? 0 : 1];
      return true;
    }

    /// <summary>table(index) := value: the element of a PL/SQL table (a bind's or a local's), made when it is not one yet.</summary>
    private void SetElement(Dictionary<string, object> vars, HashSet<string> outputs, string name, string index, object value)
    {
      object table;
      if (!vars.TryGetValue(name, out table) || !(table is IndexTable)) table = new IndexTable();
      ((IndexTable) table)[Convert.ToInt64(Evaluate(index, vars), CultureInfo.InvariantCulture)] = value;
      Assign(vars, outputs, name, table);
    }

    /// <summary>A queue's table, whether it takes enqueues and dequeues, its table's sort order and recipients (SINGLE/MULTIPLE); ORA-24010 when there is none.</summary>
    private object[] QueueRow(string queue)
    {
      List<object[]> rows = Aq("SELECT q.QUEUE_TABLE, q.ENQUEUE_ENABLED, q.DEQUEUE_ENABLED, t.SORT_ORDER, t.RECIPIENTS FROM ALL_QUEUES q JOIN ALL_QUEUE_TABLES t ON t.OWNER = q.OWNER AND t.QUEUE_TABLE = q.QUEUE_TABLE " +
        "WHERE q.OWNER = @0 AND q.NAME = @1", AqOwner(queue), AqName(queue));
      if (rows.Count == 0) throw new OraException(24010, "QUEUE " + AqOwner(queue) + "." + AqName(queue) + " does not exist");
      return rows[0];
    }

    /// <summary>A record field of a record argument (:L__REC): the bind :L__REC__FIELD.</summary>
    private static object Field(List<string> args, int index, Dictionary<string, object> vars, string field)
    {
      object value;
      Match bind = Regex.Match(index < args.Count ? args[index] : "", @"^\s*:(\w+)\s*$");
      return bind.Success && vars.TryGetValue(bind.Groups[1].Value + "__" + field, out value) ? value : null;
    }

    private static bool Flag(object value)
    {
      return value != null && Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
    }

    private static string AqName(string qualified)
    {
      string name = qualified ?? "";
      if (name.LastIndexOf('.') >= 0) name = name.Substring(name.LastIndexOf('.') + 1);
      return OraName(name.Trim());
    }

    private string AqOwner(string qualified)
    {
      int dot = (qualified ?? "").IndexOf('.');
      return dot < 0 ? User.ToUpperInvariant() : qualified.Substring(0, dot).Trim().Trim('"').ToUpperInvariant();
    }

    private void Begin()
    {
      if (!inTransaction) { Exec("BEGIN IMMEDIATE"); inTransaction = true; }
    }

    /// <summary>Runs SQL with @0, @1 ... bound to the values; the rows it returns.</summary>
    private List<object[]> Aq(string sql, params object[] values)
    {
      List<object[]> rows = new List<object[]>();
      using (SqliteCommand cmd = AqCommand(sql, values))
      using (SqliteDataReader reader = cmd.ExecuteReader())
        while (reader.Read())
        {
          object[] row = new object[reader.FieldCount];
          for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
          rows.Add(row);
        }
      return rows;
    }

    private int AqChanged(string sql, params object[] values)
    {
      using (SqliteCommand cmd = AqCommand(sql, values)) return cmd.ExecuteNonQuery();
    }

    private SqliteCommand AqCommand(string sql, object[] values)
    {
      SqliteCommand cmd = conn.CreateCommand();
      cmd.CommandText = sql;
      for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@" + i, values[i] ?? DBNull.Value);
      return cmd;
    }
  }

  /// <summary>A PL/SQL index-by table (a table bind's value, a collection local): its elements by index.</summary>
  internal sealed class IndexTable : SortedDictionary<long, object>
  {
  }
}
