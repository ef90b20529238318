// Stand-in for the Oracle server (part of stubs/OracleServer): the loopback listener and the
// server side of each session - TNS connect/accept, the TTC protocol and data-type exchange, the
// two-step logon (11g verifier, ORA-01017 for a wrong password) and the calls 015's request classes
// send (OALL8 execute/fetch, OFETCH, OCLOSE, commit, rollback, logoff). Statements go to SqlEngine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace OracleServer
{
  /// <summary>Listens on 127.0.0.1 and serves each client connection on its own thread.</summary>
  public sealed class OracleListener : IDisposable
  {
    private readonly TcpListener listener;
    private readonly List<TcpClient> clients = new List<TcpClient>();
    private Thread acceptThread;
    public readonly SqlEngine Engine;
    public TextWriter Log;
    /// <summary>When set, each statement text a client sends is written here as it arrives.</summary>
    public TextWriter StatementLog;

    /// <summary>Port 0 picks a free port; logins are user/password pairs.</summary>
    public OracleListener(int port, string databasePath, params string[] logins)
    {
      List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
      foreach (string login in logins)
      {
        int slash = login.IndexOf('/');
        if (slash > 0) pairs.Add(new KeyValuePair<string, string>(login.Substring(0, slash), login.Substring(slash + 1)));
      }
      Engine = new SqlEngine(databasePath, pairs);
      listener = new TcpListener(IPAddress.Loopback, port);
    }

    public int Port { get { return ((IPEndPoint) listener.LocalEndpoint).Port; } }

    public void Start()
    {
      listener.Start();
      acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "OracleServer accept" };
      acceptThread.Start();
    }

    private void AcceptLoop()
    {
      while (true)
      {
        TcpClient client;
        try { client = listener.AcceptTcpClient(); }
        catch (SocketException) { return; }
        catch (ObjectDisposedException) { return; }
        lock (clients) clients.Add(client);
        new Thread(() => Serve(client)) { IsBackground = true, Name = "OracleServer session" }.Start();
      }
    }

    private void Serve(TcpClient client)
    {
      try
      {
        client.NoDelay = true;
        new ServerSession(Engine, client.GetStream(), Log) { StatementLog = StatementLog }.Run();
      }
      catch (Exception ex)
      {
        if (Log != null && !(ex is EndOfStreamException) && !(ex is IOException) && !(ex is ObjectDisposedException))
          Log.WriteLine("session ended: " + ex);
      }
      finally
      {
        client.Close();
        lock (clients) clients.Remove(client);
      }
    }

    public void Dispose()
    {
      listener.Stop();
      lock (clients)
        foreach (TcpClient client in clients.ToArray()) client.Close();
    }
  }

  internal sealed class Cursor
  {
    public string Sql;
    public Result Result;
    public int Position;
    public bool Described;
  }

  /// <summary>One client connection, from the TNS connect packet to the logoff.</summary>
  internal sealed class ServerSession
  {
    // The combined protocol version the client settles on: version 6 plus the minor version
    // (index 7 of the compile-time capabilities) sent in the protocol reply.
    private const int ProtocolVersion = 8;
    private const ushort ServerCharset = 871; // UTF8
    private const ushort NationalCharset = 2000; // AL16UTF16
    private const int VerifierType = 6949; // 11g: SHA-1 of password and salt
    private const int BindRow = 7, RowHeader = 6, IoVector = 11, Describe = 16, Status = 4, Parameters = 8, EndOfCall = 9;

    private static readonly string Banner = "Oracle stand-in Release 10.2.0.1.0 - Production (on SQLite " + SQLitePCL.raw.sqlite3_libversion().utf8_to_string() + ")";

    private readonly SqlEngine engine;
    private readonly Stream stream;
    private readonly WireReader input;
    private readonly WireWriter output;
    private byte commandType;   // the executed statement's command type, for its status block
    private readonly TextWriter log;
    public TextWriter StatementLog;
    private readonly Dictionary<int, Cursor> cursors = new Dictionary<int, Cursor>();
    private int nextCursor = 1;
    private SqlSession sql;
    private string user;
    private byte[] salt, serverKey, verifierKey;

    public ServerSession(SqlEngine engine, Stream stream, TextWriter log)
    {
      this.engine = engine;
      this.stream = stream;
      this.log = log;
      input = new WireReader(stream);
      output = new WireWriter(stream);
    }

    public void Run()
    {
      try
      {
        Accept();
        while (true)
        {
          input.NextData();
          // One message per packet run; only a piggy-backed call shares it with the next message.
          while (input.HasData && Dispatch() == 17) { }
          input.SkipRest();
        }
      }
      finally
      {
        if (sql != null) sql.Dispose();
      }
    }

    /// <summary>
    /// Reads the connect packet (its connect descriptor may follow in a data packet) and accepts
    /// with no native network services negotiation (both connect flag bytes 0).
    /// </summary>
    private void Accept()
    {
      if (input.ReadPacket() != Tns.Connect) throw new IOException("expected a connect packet");
      string text = Encoding.ASCII.GetString(input.Packet);
      if (text.IndexOf("(DESCRIPTION", StringComparison.OrdinalIgnoreCase) < 0 && text.IndexOf("(CONNECT_DATA", StringComparison.OrdinalIgnoreCase) < 0)
        input.ReadPacket();
      byte[] accept = new byte[16];
      accept[0] = 0x01; accept[1] = 0x3A;                  // version 314
      accept[4] = Tns.Sdu >> 8; accept[5] = Tns.Sdu & 0xff; // SDU
      accept[6] = 0x7f; accept[7] = 0xff;                  // TDU 32767
      accept[8] = 0x01; accept[9] = 0x00;                  // hardware byte order
      accept[12] = 0; accept[13] = 24;                     // accept data offset (none follows)
      output.SendPacket(Tns.Accept, accept);
    }

    private byte Dispatch()
    {
      byte type = input.Byte();
      switch (type)
      {
        case 1: ProtocolExchange(); break;
        case 2: DataTypeExchange(); break;
        case 3: Call(input.Byte()); break;
        case 17: // piggy-backed call (close cursors); no reply of its own
          int code = input.Byte();
          input.Byte();
          if (code == 105)
          {
            input.Byte();
            for (int n = input.UB4(); n > 0; n--) cursors.Remove(input.UB4());
          }
          break;
        default:
          input.SkipRest();
          break;
      }
      return type;
    }

    /// <summary>The client's version list and name in; the server's versions, charset and capabilities out.</summary>
    private void ProtocolExchange()
    {
      while (input.Byte() != 0) { }
      while (input.Byte() != 0) { }
      output.Byte(1);
      output.Byte(6);          // response version: charsets and capabilities follow
      output.Byte(0);
      output.CString("x86_64/Linux 2.4.xx");   // the client reads at most 50 characters here
      output.UB2(ServerCharset);
      output.Byte(1);          // server flags
      output.UB2(0);           // no extra elements
      byte[] fdo = new byte[12];
      fdo[9] = NationalCharset >> 8; fdo[10] = NationalCharset & 0xff;
      output.Byte(0); output.Byte(fdo.Length);
      output.Raw(fdo);
      byte[] compileCaps = { 6, 1, 0, 0, 0, 0, 0, (byte) (ProtocolVersion - 6) };
      output.Byte(compileCaps.Length); output.Raw(compileCaps);
      byte[] runtimeCaps = { 2, 1, 0, 0, 0, 0, 0 };
      output.Byte(runtimeCaps.Length); output.Raw(runtimeCaps);
      output.Flush();
    }

    /// <summary>
    /// The client's charsets, capabilities and type list (bytes ending with a zero type) in; an
    /// empty type list out. From here on all 16-bit values are compressed.
    /// </summary>
    private void DataTypeExchange()
    {
      input.UB2(); input.UB2(); input.Byte();
      input.Bytes(input.Byte());
      input.Bytes(input.Byte());
      while (true)
      {
        int dty = input.Byte();
        if (dty == 0) break;
        if (input.Byte() != 0) { input.Byte(); input.Byte(); }
      }
      output.Byte(2);
      output.Byte(0);
      output.Byte(0);
      output.Flush();
      input.Compressed16 = output.Compressed16 = true;
    }

    private void Call(int function)
    {
      input.Byte(); // sequence number
      try
      {
        switch (function)
        {
          case 118: LogonKey(); return;
          case 115: LogonPassword(); return;
          case 94: Execute(); return;
          case 5: FetchCall(); return;
          case 2: // open a cursor
            input.SkipRest();
            output.Byte(Parameters); output.UB4(NewCursor()); output.Byte(EndOfCall);
            break;
          case 98: DescribeCall(); break;
          case 119: // describe a stored object: there are none
            input.SkipRest();
            throw new OraException(4043, "object does not exist");
          case 59: // server version
            input.SkipRest();
            output.Byte(Parameters);
            output.LengthString(Banner);
            StatusBlock(0, null, 0, 0);
            break;
          case 8: // close a cursor
            cursors.Remove(input.UB4());
            output.Byte(EndOfCall);
            break;
          case 14: Session().Commit(); output.Byte(EndOfCall); break;
          case 15: Session().Rollback(); output.Byte(EndOfCall); break;
          case 9: // logoff: the server commits
            if (sql != null) { sql.Commit(); sql.Dispose(); sql = null; }
            output.Byte(EndOfCall);
            break;
          default:
            input.SkipRest();
            throw new OraException(3115, "unsupported network datatype or representation");
        }
      }
      catch (OraException ex)
      {
        input.SkipRest();
        StatusBlock(ex.Code, ex.Message, 0, 0);
      }
      output.Flush();
    }

    private SqlSession Session()
    {
      if (sql == null) throw new OraException(1012, "not logged on");
      return sql;
    }

    private int NewCursor()
    {
      int id = nextCursor++;
      cursors[id] = new Cursor();
      return id;
    }

    /// <summary>Reads a logon call: user, mode and key/value pairs.</summary>
    private Dictionary<string, byte[]> ReadLogon(out string userName)
    {
      bool hasUser = input.Byte() != 0;
      input.UB4();                 // user length
      input.UB4();                 // mode
      input.Byte();
      int count = input.UB4();
      input.Byte(); input.Byte();
      byte[] userBytes = hasUser ? input.Segment() : null;
      userName = userBytes == null ? "" : Encoding.UTF8.GetString(userBytes);
      Dictionary<string, byte[]> pairs = new Dictionary<string, byte[]>();
      for (int i = 0; i < count && input.HasData; i++)
      {
        string key = input.LengthString();
        byte[] value = input.LengthBytes();
        input.UB4();
        if (key != null) pairs[key] = value;
      }
      input.SkipRest();
      return pairs;
    }

    /// <summary>Step one: the session key encrypted with the user's verifier, and the verifier salt.</summary>
    private void LogonKey()
    {
      Dictionary<string, byte[]> pairs = ReadLogon(out user);
      user = user.Trim('"');
      string password = engine.PasswordOf(user) ?? Guid.NewGuid().ToString();
      salt = Random(10);
      verifierKey = new byte[24];
      using (SHA1 sha = SHA1.Create())
        Buffer.BlockCopy(sha.ComputeHash(Concat(Encoding.UTF8.GetBytes(password), salt)), 0, verifierKey, 0, 20);
      serverKey = Random(48);
      output.Byte(Parameters);
      output.UB2(2);
      Pair("AUTH_SESSKEY", Hex(Aes(verifierKey, serverKey, true)), 0);
      Pair("AUTH_VFR_DATA", Hex(salt), VerifierType);
      StatusBlock(0, null, 0, 0);
      output.Flush();
    }

    /// <summary>
    /// Step two: the client's session key and its password encrypted with the key both sides
    /// derive; a mismatch is ORA-01017.
    /// </summary>
    private void LogonPassword()
    {
      string name;
      Dictionary<string, byte[]> pairs = ReadLogon(out name);
      byte[] clientKeyHex, passwordHex;
      string expected = engine.PasswordOf(user);
      string given = null;
      if (serverKey != null && pairs.TryGetValue("AUTH_SESSKEY", out clientKeyHex) && pairs.TryGetValue("AUTH_PASSWORD", out passwordHex))
      {
        try
        {
          byte[] clientKey = Aes(verifierKey, Unhex(clientKeyHex), false);
          byte[] mix = new byte[24];
          for (int i = 0; i < 24; i++) mix[i] = (byte) (serverKey[16 + i] ^ clientKey[16 + i]);
          byte[] comboKey = new byte[24];
          using (MD5 md5 = MD5.Create())
          {
            Buffer.BlockCopy(md5.ComputeHash(mix, 0, 16), 0, comboKey, 0, 16);
            Buffer.BlockCopy(md5.ComputeHash(mix, 16, 8), 0, comboKey, 16, 8);
          }
          byte[] plain = Aes(comboKey, Unhex(passwordHex), false);
          int pad = plain[plain.Length - 1];
          if (pad < 1 || pad > 16) pad = 0;
          given = Encoding.UTF8.GetString(plain, 16, plain.Length - 16 - pad);
        }
        catch (Exception ex) when (ex is CryptographicException || ex is FormatException || ex is ArgumentException)
        {
          given = null;
        }
      }
      if (expected == null || given != expected)
      {
        StatusBlock(1017, "ORA-01017: invalid username/password; logon denied", 0, 0);
        output.Flush();
        return;
      }
      sql = engine.Open(user);
      NetworkStream network = stream as NetworkStream;
      if (network != null) sql.Interrupted = () => network.DataAvailable;
      output.Byte(Parameters);
      output.UB2(3);
      Pair("AUTH_VERSION_NO", Encoding.ASCII.GetBytes("0"), 0);
      Pair("AUTH_SESSION_ID", Encoding.ASCII.GetBytes(Thread.CurrentThread.ManagedThreadId.ToString()), 0);
      Pair("AUTH_SERIAL_NUM", Encoding.ASCII.GetBytes("1"), 0);
      StatusBlock(0, null, 0, 0);
      output.Flush();
    }

    private void Pair(string key, byte[] value, int flag)
    {
      output.LengthString(key);
      output.LengthBytes(value);
      output.UB4(flag);
    }

    /// <summary>
    /// The execute call (code 94) as ExecuteQueryRequest writes it: options, cursor, SQL length,
    /// bind and define counts, the SQL, thirteen 32-bit settings, the bind and define
    /// descriptions and then one row of values per iteration, each after a byte 7.
    /// </summary>
    private void Execute()
    {
      int options = input.UB4();
      int cursorId = input.UB4();
      input.Byte(); int sqlLength = input.UB4();
      input.Byte(); input.UB4(); input.Byte(); input.Byte(); input.UB4();
      input.UB4(); input.UB4();
      input.Byte(); int bindCount = input.UB4();
      input.Bytes(5);
      input.Byte(); int defineCount = input.UB4();
      byte[] sqlBytes = sqlLength > 0 ? input.Segment() : null;
      int[] settings = new int[13];
      for (int i = 0; i < 13; i++) settings[i] = input.UB4();
      byte[] bindTypes = new byte[bindCount];
      bool[] national = new bool[bindCount]; // form 2 in the national charset: UTF-16 big-endian text
      bool[] repeated = new bool[bindCount]; // flag 128: a name's later occurrence in SQL, sent without a value
      bool[] tables = new bool[bindCount];   // flag 64: a PL/SQL table, sent as its element count and the elements
      for (int i = 0; i < bindCount + defineCount; i++)
      {
        int charset, form, flags;
        byte bindType = ReadBindDescription(out charset, out form, out flags);
        if (i < bindCount) { bindTypes[i] = bindType; national[i] = form == 2 && charset == NationalCharset; repeated[i] = (flags & 128) != 0; tables[i] = (flags & 64) != 0; }
      }
      int valueCount = Array.FindAll(repeated, r => !r).Length;
      // One row of values per iteration; a query sends one row whatever its prefetch count.
      List<object[]> rows = new List<object[]>();
      int expected = bindCount == 0 ? 0 : settings[7] == 1 ? 1 : Math.Max(1, settings[1]);
      while (rows.Count < expected && (input.HasData || rows.Count > 0) && input.Peek() == BindRow)
      {
        input.Byte();
        // With repeated names there are fewer values than placeholders: the engine shares them by name.
        object[] row = new object[valueCount];
        for (int i = 0, k = 0; i < bindCount; i++)
        {
          if (repeated[i]) continue;
          // An object (109): three empty fields, a 16-bit field, the image length, a 16-bit field, the image.
          if (bindTypes[i] == 109) { input.SizedBytes(); input.SizedBytes(); input.SizedBytes(); input.UB2(); int size = input.UB4(); input.UB2(); row[k++] = size > 0 ? input.Segment() : null; continue; }
          if (tables[i])
          {
            IndexTable table = new IndexTable();
            for (int n = input.UB4(), e = 1; e <= n; e++) table[e] = BindValue(input.Segment(), bindTypes[i], national[i]);
            row[k++] = table;
            continue;
          }
          row[k++] = BindValue(input.Segment(), bindTypes[i], national[i]);
        }
        rows.Add(row);
      }
      input.SkipRest();

      Cursor cursor;
      if (cursorId == 0 || !cursors.TryGetValue(cursorId, out cursor))
      {
        cursorId = NewCursor();
        cursor = cursors[cursorId];
      }
      try
      {
        if (sqlBytes != null) { cursor.Sql = Encoding.UTF8.GetString(sqlBytes); cursor.Described = false; }
        if (sqlBytes != null && StatementLog != null) lock (StatementLog) StatementLog.WriteLine(cursor.Sql);
        // A cursor an OPEN ... FOR made has its rows and no SQL: a query to fetch from.
        if (cursor.Sql == null && cursor.Result == null) throw new OraException(1001, "invalid cursor");
        bool query = cursor.Sql == null || SqlSession.IsQuery(cursor.Sql);
        commandType = cursor.Sql == null ? (byte)3 : SqlSession.CommandType(cursor.Sql);
        if ((options & 0x20) != 0)
        {
          Session().BindTypes = bindTypes;
          Result result = sql.Run(cursor.Sql, rows);
          if ((options & 0x100) != 0) sql.Commit();
          if (!query)
          {
            if (result.Outputs != null && result.Outputs.Count > 0) OutBinds(result, bindTypes, national, tables);
            StatusBlock(0, null, result.RowCount, cursorId);
            output.Flush();
            return;
          }
          cursor.Result = result;
          cursor.Position = 0;
        }
        if (cursor.Result == null) throw new OraException(1002, "fetch out of sequence");
        if (!cursor.Described) { DescribeColumns(cursor.Result.Columns); cursor.Described = true; }
        SendRows(cursor, cursorId, settings[1], (options & 0x20) == 0 || settings[1] > 0);
      }
      catch (OraException ex)
      {
        if (ex.Code == 1013) Break();
        StatusBlock(ex.Code, ex.Message, 0, cursorId);
      }
      output.Flush();
    }

    /// <summary>
    /// A call the client broke off: its break marker is read, a break marker goes back, the
    /// client's reset marker is awaited and a reset marker sent; the call's error status follows.
    /// </summary>
    private void Break()
    {
      byte[] breakMarker = { 1, 0, 1 }, resetMarker = { 1, 0, 2 };
      input.ReadPacket();
      output.SendPacket(Tns.Marker, breakMarker);
      while (input.ReadPacket() != Tns.Marker || input.Packet[10] != 2) { }
      output.SendPacket(Tns.Marker, resetMarker);
    }

    /// <summary>One bind description as OracleBindMessage.WriteBind writes it; returns its type, flags, charset id and form.</summary>
    private byte ReadBindDescription(out int charset, out int form, out int flags)
    {
      byte type = input.Byte();
      flags = input.Byte(); input.Byte(); input.Byte();
      input.UB4(); input.UB4(); input.UB4();
      input.SizedBytes();
      input.UB2();
      charset = input.UB4();
      form = input.Byte();
      input.UB4();
      return type;
    }

    /// <summary>The fetch call (code 5): cursor and row count.</summary>
    private void FetchCall()
    {
      int cursorId = input.UB4();
      int count = input.UB4();
      input.SkipRest();
      Cursor cursor;
      if (!cursors.TryGetValue(cursorId, out cursor) || cursor.Result == null)
        StatusBlock(1001, "ORA-01001: invalid cursor", 0, cursorId);
      else
        SendRows(cursor, cursorId, count, true);
      output.Flush();
    }

    /// <summary>
    /// Up to count rows (a header, then each row after a byte 7), then the status: 1403 once the
    /// cursor is exhausted by a fetch, else 0 with the rows fetched so far.
    /// </summary>
    private void SendRows(Cursor cursor, int cursorId, int count, bool fetch)
    {
      List<object[]> rows = cursor.Result.Rows;
      int n = Math.Max(0, Math.Min(count, rows.Count - cursor.Position));
      if (n > 0)
      {
        output.Byte(RowHeader);
        output.Byte(0); output.UB2(0); output.UB4(0); output.UB4(n); output.UB2(0); output.UB4(0); output.UB4(0);
        Column[] columns = cursor.Result.Columns;
        for (int r = 0; r < n; r++)
        {
          object[] row = rows[cursor.Position++];
          output.Byte(BindRow);
          for (int i = 0; i < columns.Length; i++)
          {
            if (columns[i].Type == 102) { CursorValue((Result) row[i]); continue; }
            if (columns[i].Type == 108) { ObjectValue(row[i] as byte[]); continue; }
            try { output.Clr(OraValue.Encode(row[i], columns[i].Type)); }
            catch (OraException) { output.Clr(null); }
          }
        }
      }
      bool done = fetch && cursor.Position >= rows.Count;
      StatusBlock(done ? 1403 : 0, done ? "ORA-01403: no data found" : null, cursor.Position, cursorId);
    }

    /// <summary>
    /// A PL/SQL call's out binds: an I/O vector (tag 11, header like the row header, then a
    /// direction per bind: 16 out, 32 in), then one row (tag 7) with the out values. A REF CURSOR
    /// value is a byte 1, the cursor's description and its id; its rows come by fetch.
    /// </summary>
    private void OutBinds(Result result, byte[] bindTypes, bool[] national, bool[] tables)
    {
      output.Byte(IoVector);
      output.Byte(0); output.UB2(0); output.UB4(0); output.UB4(1); output.UB2(0); output.UB4(0); output.UB4(0);
      for (int i = 0; i < bindTypes.Length; i++) output.Byte(IsOut(result, i) ? 16 : 32);
      output.Byte(BindRow);
      for (int i = 0; i < bindTypes.Length; i++)
      {
        if (!IsOut(result, i)) continue;
        object value = result.Vars[result.Binds[i]];
        Result rows = value as Result;
        if (tables[i])
        {
          // A PL/SQL table: its element count, then the elements in index order.
          IndexTable table = value as IndexTable ?? new IndexTable();
          output.UB4(table.Count);
          foreach (object element in table.Values) output.Clr(OutValue(element, bindTypes[i], national[i]));
        }
        else if (rows != null || bindTypes[i] == 102)
          CursorValue(rows);
        else if (bindTypes[i] == 109)
          ObjectValue(value as byte[]);
        else
          output.Clr(OutValue(value, bindTypes[i], national[i]));
        // A LONG / LONG RAW value read piecewise ends with its indicator and a second 16-bit field.
        if (bindTypes[i] == 8 || bindTypes[i] == 24) { output.UB2(0); output.UB2(0); }
      }
    }

    /// <summary>A bind's value from the wire: national text is UTF-16 big-endian.</summary>
    private static object BindValue(byte[] value, byte type, bool national)
    {
      return national && value != null ? Encoding.BigEndianUnicode.GetString(value) : OraValue.Decode(value, type);
    }

    /// <summary>An out bind's value on the wire, in the bind's type (national text as UTF-16 big-endian).</summary>
    private static byte[] OutValue(object value, byte type, bool national)
    {
      return national && value != null ? Encoding.BigEndianUnicode.GetBytes(Convert.ToString(value)) : OraValue.Encode(value, type);
    }

    /// <summary>A REF CURSOR value (an out bind or a CURSOR() column): a byte 1, the cursor's description and its new id; a cursor never opened (null) has no columns and id 0.</summary>
    private void CursorValue(Result rows)
    {
      int id = 0;
      if (rows != null)
      {
        id = NewCursor();
        cursors[id].Result = rows;
        cursors[id].Described = true;
      }
      output.Byte(1);
      DescribeBody(rows != null ? rows.Columns : new Column[0]);
      output.UB2(id);
    }

    /// <summary>An object value in a row: three empty fields, a 16-bit field, the image length, a 16-bit field, then the image (none for NULL).</summary>
    private void ObjectValue(byte[] image)
    {
      output.UB4(0); output.UB4(0); output.UB4(0);
      output.UB2(0);
      output.UB4(image == null ? 0 : image.Length);
      output.UB2(0);
      if (image != null) output.Clr(image);
    }

    private static bool IsOut(Result result, int index)
    {
      // Every bind of a block that assigned any goes back with its value after the run: the
      // description does not say which ones the client declared out or in-out.
      return index < result.Binds.Count;
    }

    /// <summary>Column descriptions as ExecuteRequest.ReadDescribe and OracleBindMessage.ReadBind read them.</summary>
    private void DescribeColumns(Column[] columns)
    {
      output.Byte(Describe);
      DescribeBody(columns);
    }

    private void DescribeBody(Column[] columns)
    {
      int rowSize = 0;
      foreach (Column c in columns) rowSize += c.Length;
      output.UB4(rowSize);
      ColumnList(columns, true);
      output.UB4(0);
    }

    /// <summary>ExecuteRequest.ReadColumns: the count, a byte when asked for, then each column.</summary>
    private void ColumnList(Column[] columns, bool prefix)
    {
      output.UB2(columns.Length);
      if (prefix && columns.Length > 0) output.Byte(0);
      foreach (Column c in columns)
      {
        bool text = c.Type == 1 || c.Type == 96;
        output.Byte(c.Type == 108 ? 109 : c.Type); // a named type's columns say 109
        output.Byte(0);
        output.Byte(c.Precision);
        output.Compressed(c.Scale);
        output.UB4(c.Length);
        output.UB4(0); output.UB4(0);
        output.UB4(0);                 // no type shape
        output.UB2(0);
        output.UB2(text ? ServerCharset : 0);
        output.Byte(text ? 1 : 0);     // charset form
        output.UB4(c.Length);
        output.Byte(1);                // nullable
        output.Byte(0);
        output.LengthString(c.Name);
        if (c.TypeName != null) { output.LengthString(c.TypeOwner); output.LengthString(c.TypeName); }
        else { output.UB4(0); output.UB4(0); }  // no schema, no type name
      }
    }

    /// <summary>
    /// The describe call (code 98, ExecuteRequest): the columns of a cursor's query, running it
    /// when it has not run yet (a query changes nothing); the tag 8, the list, then the tag 9.
    /// </summary>
    private void DescribeCall()
    {
      input.Byte();
      int cursorId = input.UB4();
      input.SkipRest();
      Cursor cursor;
      if (!cursors.TryGetValue(cursorId, out cursor) || cursor.Sql == null && cursor.Result == null) throw new OraException(1001, "invalid cursor");
      Result result = cursor.Result;
      if (result == null)
      {
        if (!SqlSession.IsQuery(cursor.Sql)) throw new OraException(24333, "zero iteration count");
        result = Session().Run(cursor.Sql, null);
      }
      output.Byte(Parameters);
      ColumnList(result.Columns, false);
      output.Byte(EndOfCall);
    }

    /// <summary>
    /// The status reply (tag 4) as ServerResponse reads it: row count, error code, two array
    /// error fields, the cursor id, the error offset, flags, an empty row id, counters, the
    /// version-6 lists (all empty) and, for an error, its message.
    /// </summary>
    private void StatusBlock(int code, string message, long rowCount, int cursorId)
    {
      output.Byte(Status);
      output.UB4(rowCount);
      output.UB2(code);
      output.UB2(0); output.UB2(0);
      output.UB2(cursorId);
      output.Compressed(0);            // error offset
      output.Byte(commandType); output.Byte(0);
      commandType = 0;
      output.Compressed(0); output.Compressed(0);
      output.Byte(0); output.Byte(0);
      output.UB4(0); output.UB2(0); output.Byte(0); output.UB4(0); output.UB2(0); // row id
      output.UB4(0);
      output.Byte(0); output.Byte(0);
      output.UB2(0);
      output.UB4(0);
      output.UB4(0);                   // no error token
      output.UB2(0); output.UB2(0);    // no error positions, no row numbers
      output.UB4(0);                   // no per-row errors
      if (code != 0)
      {
        string text = message.StartsWith("ORA-") ? message : "ORA-" + code.ToString("D5") + ": " + message;
        output.Clr(Encoding.UTF8.GetBytes(text + "\n"));
      }
    }

    private static byte[] Random(int count)
    {
      byte[] b = new byte[count];
      using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
      return b;
    }

    private static byte[] Concat(byte[] a, byte[] b)
    {
      byte[] r = new byte[a.Length + b.Length];
      Buffer.BlockCopy(a, 0, r, 0, a.Length);
      Buffer.BlockCopy(b, 0, r, a.Length, b.Length);
      return r;
    }

    /// <summary>AES-CBC with a zero IV and no padding (the key length picks AES-192 or -256).</summary>
    private static byte[] Aes(byte[] key, byte[] data, bool encrypt)
    {
      using (Aes aes = System.Security.Cryptography.Aes.Create())
      {
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.None;
        aes.Key = key;
        aes.IV = new byte[16];
        using (ICryptoTransform t = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
          return t.TransformFinalBlock(data, 0, data.Length);
      }
    }

    private static byte[] Hex(byte[] data)
    {
      StringBuilder sb = new StringBuilder();
      foreach (byte b in data) sb.Append(b.ToString("X2"));
      return Encoding.ASCII.GetBytes(sb.ToString());
    }

    private static byte[] Unhex(byte[] hex)
    {
      string s = Encoding.ASCII.GetString(hex);
      byte[] r = new byte[s.Length / 2];
      for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
      return r;
    }
  }
}
