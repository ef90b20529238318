/*
 * Runs one SQL statement over an Oracle network session. SetCommandText scans the text with
 * NextToken to find the statement kind, bind placeholders, an optimizer hint and a RETURNING
 * clause, then stores the encoded text; BindParameters and StoreBindings attach the bind and
 * column buffers. ExecuteStatement builds or reuses a cached request and runs it through Execute
 * and RunExecute, on a worker thread when a timeout is set, then records counts, warnings and the
 * server function code. FetchRows does the same for further rows through RunFetch. Each round trip
 * holds a lock on the shared session object, and Close releases the cursor and returns the
 * statement to its initial state.
 */
namespace Devart.Data.Oracle
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Derives from StringValue and overrides its statement operations. An instance holds at most
    /// one server cursor at a time, kept in dee.
    /// </summary>
    internal class OracleStatement : StringValue
    {
        /// <summary>
        /// Maps a server function code (the def field) to a ResultSetInfo. The static constructor
        /// at the end of the class fills it once, and GetServerFunction reads it.
        /// </summary>
        private static ResultSetInfo[] ServerFunctions;

        /// <summary>
        /// The connection the statement was created with, cast from IConnectionInfo, and that
        /// connection's network session. The session object is also the lock taken around every
        /// round trip, cursor handover and column query.
        /// </summary>
        private readonly OracleConnectionCore ddv;
        private readonly OracleNetSession ddu;
        // The cursor, the server function code of its statement, its state and statement kind.
        private CursorHandle dee;
        private ushort def;
        private RowDescriptor w;
        private BindKind dec;
        /// <summary>
        /// Set by SetCommandText when an INSERT, UPDATE or DELETE has a RETURNING clause and the
        /// protocol version is 8 or later. Older protocols instead switch the kind to Kind8 and
        /// wrap the text in a block. Passed to every request built from this statement.
        /// </summary>
        private bool ded;
        // The SQL as sent (r, encoded in dek), its optimizer hint, bind names (ddx: key and
        // spelling), bind occurrences (ddy: name index, first occurrence) and first-occurrence map.
        private string r;
        private byte[] dek;
        private string deg;
        private List<KeyValuePair<string, string>> ddx;
        private List<KeyValuePair<int, bool>> ddy;
        private int[] ddz;
        // Binds (one per occurrence) with their buffer and value table; columns likewise.
        private BindParameterInfo[] ddi;
        private byte[] ddj;
        private Hashtable ddk;
        private BindParameterInfo[] ddw;
        private byte[] dea;
        private Hashtable deb;
        /// <summary>
        /// Command timeout in seconds, set by SetTimeout. Above 0 it makes Execute and FetchRows
        /// run the call on a worker thread and wait at most this long before calling StartSession.
        /// </summary>
        private int ddp;
        /// <summary>
        /// Passed unchanged to every request this class builds. In RunFetch, a value of 0 together
        /// with request.q() selects the path that sends a ProtocolSetupMessage instead of calling
        /// request.x().
        /// </summary>
        private int ddq;
        /// <summary>
        /// The last request built. ExecuteStatement and FetchRows reset its fields and reuse it
        /// instead of allocating a new request for each call.
        /// </summary>
        private ExecuteRequestBase v;
        // Results of the last call: update count, batch counts, last row id, row id bytes, the
        // warning it raised, end of fetch.
        private int s;
        private long[] t;
        private int dej;
        private IdFormatter.GuidStruct deh;
        private byte[] dei;
        private bool ddm;
        private string ddn;
        private bool ddo;
        // Status flags of the last reply and the implicit results it returned.
        private byte u;
        private List<ExecuteRequestBase.ImplicitResult> x;
        /// <summary>
        /// Hex digits indexed by a 4-bit value. EscapeNationalString uses them to spell each
        /// non-ASCII character as four hex digits.
        /// </summary>
        private readonly char[] y;

        public OracleStatement(IConnectionInfo connection)
            : base(connection)
        {
            // Cursor id 0 means no server cursor is open. HasNoCursor and ExecuteStatement test
            // for 0, and RunExecute records the SQL text and function code only for a nonzero id.
            this.dee = new CursorHandle(0);
            this.y = new char[]
            {
                '0',
                '1',
                '2',
                '3',
                '4',
                '5',
                '6',
                '7',
                '8',
                '9',
                'A',
                'B',
                'C',
                'D',
                'E',
                'F'
            };
            // The cast throws InvalidCastException unless the connection is an
            // OracleConnectionCore. The session is captured once and used for the lifetime of the
            // statement.
            this.ddv = (OracleConnectionCore)connection;
            this.ddu = this.ddv.NetSession;
            // Kind0 marks a statement with no parsed text. SetCommandText moves it to Kind1 and
            // ExecuteStatement to Kind2.
            this.w = RowDescriptor.Kind0;
        }

        /// <summary>
        /// Wraps a cursor that already exists on the server, such as an implicit result, so it can
        /// be fetched without SetCommandText.
        /// </summary>
        internal OracleStatement(IConnectionInfo connection, short cursor, ushort functionCode, RowDescriptor state)
            : this(connection)
        {
            // The id is stored as given, and nothing here contacts the server. GetImplicitResults
            // passes function code 3 and state Kind2, so GetColumns can query the columns and
            // FetchRows accepts the statement without an execute.
            this.dee = new CursorHandle(cursor);
            this.def = functionCode;
            this.w = state;
            // The cursor holds a query's rows, fetched as a query's are.
            this.dec = BindKind.Kind1;
        }

        /// <summary>
        /// Releases the server cursor through the connection, passing the protocol test and the
        /// timeout. The finally block resets the statement even if the release throws. After Close
        /// the bind tables are null, so BindParameters fails with ORA-01036 until SetCommandText
        /// runs again.
        /// </summary>
        public override void Close()
        {
            try
            {
                this.ddv.ReleaseCursor(this.dee, this.UseQueryRequest(), this.ddp);
            }
            finally
            {
                this.ddi = null;
                this.ddx = null;
                this.ddy = null;
                this.ddz = null;
                this.ddw = null;
                this.w = RowDescriptor.Kind0;
                this.dee = new CursorHandle(0);
            }
        }

        /// <summary>
        /// Leaves all state as it is: the parsed text, the bind tables and the cursor carry over to
        /// the next ExecuteStatement.
        /// </summary>
        public override void Reset()
        {
        }

        private int NextToken(StringBuilder text, int position, int end, ref int tokenStart)
        {
            // These flags track whether the scan is inside a line comment, a block comment, a
            // hint, a single-quoted literal or a double-quoted identifier. They are local, so each
            // call assumes that position is outside all of them.
            tokenStart = -1;
            bool lineComment = false;
            bool blockComment = false;
            bool hintComment = false;
            bool quote = false;
            bool dquote = false;
            for (; position < end; position++)
            {
                char ch = text[position];
                switch (ch)
                {
                    // Only LF ends a "--" comment, so with CRLF line endings the LF still closes
                    // it.
                    case '\n':
                        lineComment = false;
                        break;
                    // A second '-' starts a line comment unless the scan is already inside a block
                    // comment or a quote. A lone '-' is not a token.
                    case '-':
                        if (!(blockComment || quote || dquote))
                            if (position + 1 < end && text[position + 1] == '-')
                                lineComment = true;
                        break;
                    case '/':
                        if (!(lineComment || quote || dquote))
                            if (position + 1 < end && text[position + 1] == '*')
                            {
                                blockComment = true;
                                if (position + 2 < end && text[position + 2] == '+')
                                {
                                    hintComment = true;
                                    tokenStart = position;
                                }
                                else
                                    hintComment = false;
                            }
                        break;
                    // A double-quoted identifier is returned from its opening quote to just past
                    // the closing one. There is no escape for an embedded double quote, so the
                    // next '"' ends it.
                    case '"':
                        if (!(lineComment || blockComment || quote))
                        {
                            dquote = !dquote;
                            if (dquote)
                                tokenStart = position;
                            else
                                return ++position;
                        }
                        break;
                    // A doubled quote inside a literal is stepped over as one escaped quote. So
                    // 'it''s' is returned as a single 7-character token instead of ending at the
                    // second quote.
                    case '\'':
                        if (!(lineComment || blockComment || dquote))
                        {
                            if (quote && position + 1 < end && text[position + 1] == '\'')
                            {
                                position++;
                            }
                            else
                            {
                                quote = !quote;
                                if (quote)
                                    tokenStart = position;
                                else
                                    return ++position;
                            }
                        }
                        break;
                    case '*':
                        if (!(lineComment || quote || dquote) && blockComment)
                            if (position + 1 < end && text[position + 1] == '/')
                            {
                                blockComment = false;
                                if (hintComment)
                                {
                                    position += 2;
                                    return position;
                                }
                            }
                        break;
                    // Bind names are not recognized inside comments or quotes, nor at all when the
                    // kind is Kind5 (set for CREATE). After the colon, the name is either a
                    // double-quoted run up to the next '"' or a run of letters, digits, '_', '#'
                    // and '$'.
                    case ':':
                        if (dec != BindKind.Kind5 && !(lineComment || blockComment || quote || dquote))
                        {
                            tokenStart = position++;
                            bool escaped = false;
                            if (position < end && text[position] == '"')
                            {
                                escaped = true;
                                position++;
                            }
                            while (position < end)
                            {
                                ch = text[position];
                                if (escaped)
                                {
                                    if (ch == '"')
                                    {
                                        position++;
                                        break;
                                    }

                                    position++;
                                }
                                else if (('0' <= ch && ch <= '9')
                                     || ('A' <= ch && ch <= 'Z') || ('a' <= ch && ch <= 'z') || ch == '_' || ch == '#' || ch == '$')
                                    position++;
                                else
                                    break;
                            }

                            // A colon with no name after it, as in the assignment ":=", does not
                            // end the scan.
                            if (position > tokenStart + 1)
                                return position;
                        }

                        break;
                    default:
                        // Words may start with a digit, '_' or '$' as well as a letter. They are
                        // returned only for kinds Kind0, Kind2, Kind3 and Kind4. SetCommandText
                        // needs them to find the leading keyword and, for UPDATE, DELETE and
                        // INSERT, a later RETURNING.
                        if (!(lineComment || blockComment || quote || dquote))
                            if (dec == BindKind.Kind0 || dec == BindKind.Kind4 || dec == BindKind.Kind2 || dec == BindKind.Kind3)
                                if ('0' <= ch && ch <= '9' || ('A' <= ch && ch <= 'Z') || ('a' <= ch && ch <= 'z') || ch == '_' || ch == '$')
                                {
                                    tokenStart = position;
                                    while (position < end)
                                    {
                                        ch = text[position];
                                        if (!(('0' <= ch && ch <= '9') || ('A' <= ch && ch <= 'Z') || ('a' <= ch && ch <= 'z') || ch == '_' || ch == '$'))
                                            break;
                                        position++;
                                    }

                                    if (position > tokenStart)
                                        return position;
                                }

                        break;
                }
            }

            // Reached at the end of the text, including inside an unterminated quote or comment;
            // any partial token is dropped.
            tokenStart = -1;
            return position;
        }

        /// <summary>
        /// Rewrites the N-prefixed literal that starts at start and spans length characters (prefix
        /// plus quotes) into a U literal. Each character of code 128 or above becomes a backslash
        /// and four hex digits; ASCII characters, including the quotes, are copied. Example: N'é'
        /// (length 4) becomes U'\00E9', since é is 0x00E9 and each of its four nibbles indexes y. A
        /// start below 0 does nothing.
        /// </summary>
        private void EscapeNationalString(StringBuilder sb, int start, int length)
        {
            if (start < 0)
                return;
            // Sized for the worst case: the leading U plus five characters for each of the
            // remaining length - 1 input characters.
            char[] buff = new char[length * 5 + 1];
            if (sb[start] == 'N' || sb[start] == 'n')
                buff[0] = 'U';
            else
                buff[0] = 'U';
            int index = 1;
            for (int i = start + 1; i < start + length; i++)
            {
                ushort ordchar = sb[i];
                if (ordchar < 128)
                {
                    buff[index] = (char)ordchar;
                    index++;
                }
                else
                {
                    buff[index] = '\\'; index++;
                    buff[index] = y[ordchar >> 12]; index++;
                    buff[index] = y[(ordchar >> 8) & 0xF]; index++;
                    buff[index] = y[(ordchar >> 4) & 0xF]; index++;
                    buff[index] = y[ordchar & 0xF]; index++;
                }
            }

            if (index > 0)
            {
                // The literal is replaced in place in the StringBuilder whose text becomes the SQL
                // that is sent. The caller's sql string is left as it was.
                sb.Remove(start, length);
                sb.Insert(start, buff, 0, index);
            }
        }

        /// <summary>
        /// Parses sql once and rebuilds all per-text state. It clears earlier binds and columns,
        /// sets state Kind1, finds the statement kind from the first keyword, records every bind
        /// occurrence, escapes N literals when the session calls for it, and encodes the final text
        /// with the session's client national encoding. Example: "UPDATE t SET a=:x WHERE b=:x"
        /// gives kind Kind2, ddx [(X, :X)], ddy [(0,true),(0,false)] and ddz [0].
        /// </summary>
        public override void SetCommandText(string sql)
        {
            base.SetCommandText(sql);
            this.ddw = null;
            this.ddi = null;
            // These fresh lists are what lets BindParameters run; Close sets them back to null.
            this.ddx = new List<KeyValuePair<string, string>>();
            this.ddy = new List<KeyValuePair<int, bool>>();
            this.w = RowDescriptor.Kind1;
            this.dec = BindKind.Kind0;
            this.ded = false;
            this.deg = null;
            // original is a string taken from the text before any escaping. Bind names and
            // keywords are cut from it, while text itself may be rewritten.
            int position = 0;
            int tokenStart = -1;
            StringBuilder text = new StringBuilder(sql);
            string original = text.ToString();
            int length = sql != null ? sql.Length : 0;
            // word holds the last keyword or bind spelling. Until a keyword matches, the loop
            // keeps testing each word token, so leading comments, hints or parentheses before the
            // keyword do not hide it.
            string word = "";
            bool hasReturning = false;
            bool kindFound = false;
            bool afterNationalPrefix = false;
            bool isMerge = false;
            while (position < length)
            {
                position = this.NextToken(text, position, length, ref tokenStart);
                // No tokens remain; the rest of the text holds only comments, whitespace or
                // characters that form no token.
                if (tokenStart == -1)
                    break;
                char chFirst = text[tokenStart];
                switch (chFirst)
                {
                    case ':':
                        if (!(this.dec == BindKind.Kind5 || position <= tokenStart))
                        {
                            string name;
                            // A quoted bind keeps its case, and its spelling keeps the quotes:
                            // :"Ab" gives name Ab and spelling :"Ab". An unquoted :ab gives name
                            // AB and spelling :AB.
                            if (text[tokenStart + 1] == '"' && text[position - 1] == '"')
                            {
                                name = original.Substring(tokenStart + 2, position - tokenStart - 3);
                                word = ":" + original.Substring(tokenStart + 1, position - tokenStart - 1);
                            }
                            else
                            {
                                name = original.Substring(tokenStart + 1, position - tokenStart - 1);
                                name = name.ToUpper(CultureInfo.InvariantCulture);
                                word = ":" + name;
                            }

                            // Linear search by exact name. So :X and :"X" share one entry, while
                            // :"x" is a separate name.
                            int index = -1;
                            for (int i = 0; i < this.ddx.Count; ++i)
                            {
                                if (this.ddx[i].Key == name)
                                {
                                    index = i;
                                    break;
                                }
                            }

                            // A new name gets both a ddx entry and a first occurrence (true). A
                            // repeated name adds another occurrence (false), except in kinds Kind8
                            // (BEGIN, or RETURNING on older protocols) and Kind9 (DECLARE, CALL),
                            // where each name is recorded once. MERGE is also Kind9 but still
                            // counts repeats. Example: "BEGIN p(:a, :a); END;" yields one
                            // occurrence, while an UPDATE or MERGE that repeats :a yields two.
                            if (index == -1)
                            {
                                this.ddy.Add(new KeyValuePair<int, bool>(this.ddx.Count, true));
                                this.ddx.Add(new KeyValuePair<string, string>(name, word));
                            }
                            else if (isMerge || this.dec != BindKind.Kind8 && this.dec != BindKind.Kind9)
                                this.ddy.Add(new KeyValuePair<int, bool>(index, false));
                        }

                        break;
                    case '\'':
                        // A literal is escaped only after a one-character N token, only when
                        // IsNCharUtf16 is set, and only when ServerNCharsetId is at least 10000.
                        // tokenStart - 1 points at the N, and the length covers the N plus the
                        // whole quoted literal.
                        if (afterNationalPrefix && this.ddu.IsNCharUtf16 && this.ddu.ServerNCharsetId >= 10000)
                            this.EscapeNationalString(text, tokenStart - 1, position - tokenStart + 1);
                        break;
                    default:
                        // Keyword tests run only until one keyword matches. After that, word
                        // tokens are ignored here and only binds and literals matter.
                        if (!kindFound)
                        {
                            bool check = false;
                            // The first matching word decides the kind. SELECT and WITH give
                            // Kind1, INSERT Kind4, UPDATE Kind2, DELETE Kind3, and BEGIN Kind8.
                            // DECLARE, CALL and MERGE give Kind9, CREATE Kind5, DROP Kind6, and
                            // ALTER, GRANT and REVOKE Kind7; AUDIT, NOAUDIT and EXPLAIN keep
                            // Kind0. Only INSERT, UPDATE and DELETE set check, which triggers the
                            // RETURNING scan below.
                            switch (chFirst)
                            {
                                case 'A':
                                case 'a':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "ALTER")
                                    {
                                        this.dec = BindKind.Kind7; kindFound = true;
                                    }
                                    else if (word == "AUDIT")
                                    {
                                        this.dec = BindKind.Kind0; kindFound = true;
                                    }
                                    break;
                                case 'B':
                                case 'b':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "BEGIN")
                                    {
                                        this.dec = BindKind.Kind8; kindFound = true;
                                    }

                                    break;
                                case 'C':
                                case 'c':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "CREATE")
                                    {
                                        this.dec = BindKind.Kind5; kindFound = true;
                                    }
                                    else if (word == "CALL")
                                    {
                                        this.dec = BindKind.Kind9; kindFound = true;
                                    }

                                    break;
                                case 'D':
                                case 'd':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "DECLARE")
                                    {
                                        this.dec = BindKind.Kind9; kindFound = true;
                                    }
                                    else if (word == "DELETE")
                                    {
                                        this.dec = BindKind.Kind3; kindFound = true; check = true;
                                    }
                                    else if (word == "DROP")
                                    {
                                        this.dec = BindKind.Kind6; kindFound = true;
                                    }

                                    break;
                                case 'E':
                                case 'e':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "EXPLAIN")
                                    {
                                        this.dec = BindKind.Kind0; kindFound = true;
                                    }

                                    break;
                                case 'G':
                                case 'g':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "GRANT")
                                    {
                                        this.dec = BindKind.Kind7; kindFound = true;
                                    }

                                    break;
                                case 'I':
                                case 'i':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "INSERT")
                                    {
                                        this.dec = BindKind.Kind4; kindFound = true; check = true;
                                    }

                                    break;
                                case 'M':
                                case 'm':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "MERGE")
                                    {
                                        // MERGE shares Kind9 with DECLARE and CALL. isMerge makes
                                        // it count repeated binds as separate occurrences, as
                                        // plain DML does.
                                        this.dec = BindKind.Kind9; kindFound = true; isMerge = true;
                                    }

                                    break;
                                case 'N':
                                case 'n':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "NOAUDIT")
                                    {
                                        this.dec = BindKind.Kind0; kindFound = true;
                                    }

                                    break;
                                case 'R':
                                case 'r':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "REVOKE")
                                    {
                                        this.dec = BindKind.Kind7; kindFound = true;
                                    }

                                    break;
                                case 'S':
                                case 's':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "SELECT")
                                    {
                                        this.dec = BindKind.Kind1; kindFound = true;
                                    }

                                    break;
                                case 'U':
                                case 'u':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "UPDATE")
                                    {
                                        this.dec = BindKind.Kind2; kindFound = true; check = true;
                                    }
                                    break;
                                case 'W':
                                case 'w':
                                    word = original.Substring(tokenStart, position - tokenStart).ToUpper(CultureInfo.InvariantCulture);
                                    if (word == "WITH")
                                    {
                                        this.dec = BindKind.Kind1; kindFound = true;
                                    }

                                    break;
                            }

                            // Looks ahead from just after the keyword through the rest of the text
                            // for a RETURNING word and for an optimizer hint. This scan runs once
                            // and does not move position, so the main loop still visits the same
                            // tokens afterwards.
                            if (check && !hasReturning)
                            {
                                int start = position;
                                while (true)
                                {
                                    start = this.NextToken(text, start, length, ref tokenStart);
                                    if (tokenStart != -1)
                                    {
                                        chFirst = text[tokenStart];
                                        // On protocols below 8 the statement becomes Kind8 and is
                                        // later wrapped in a begin/end block. On protocol 8 and
                                        // later the kind stays and ded is set instead. The scan
                                        // stops at RETURNING, so a hint after it is not recorded.
                                        if ((chFirst == 'R' || chFirst == 'r') && (word = original.Substring(tokenStart, start - tokenStart)).ToUpper(CultureInfo.InvariantCulture) == "RETURNING")
                                        {
                                            if (!this.SupportsV8Protocol())
                                                this.dec = BindKind.Kind8;
                                            else
                                                this.ded = true;
                                            hasReturning = true;
                                            break;
                                        }

                                        if (chFirst == '/' && start - tokenStart > 5 && (text[tokenStart + 1] == '*' && text[tokenStart + 2] == '+'))
                                            this.deg = original.Substring(tokenStart, start - tokenStart);
                                    }
                                    else
                                        break;
                                }
                            }
                        }

                        break;
                }

                // afterNationalPrefix is true only right after a token of exactly one character
                // that is N or n, and any longer token clears it. So "N'x'" triggers escaping, but
                // a word such as "IN" followed by a literal does not.
                if (position - tokenStart == 1)
                {
                    if (chFirst == 'N' || chFirst == 'n')
                        afterNationalPrefix = true;
                    else if (chFirst != '\'')
                        afterNationalPrefix = false;
                }
                else
                    afterNationalPrefix = false;
            }

            // On older protocols, DML with RETURNING is wrapped as "begin <sql>; end;" with CRLF
            // turned into LF. Example: "DELETE FROM t WHERE a=:a RETURNING b INTO :b" is sent as
            // "begin DELETE FROM t WHERE a=:a RETURNING b INTO :b; end;".
            if (!this.SupportsV8Protocol() && hasReturning)
                this.r = "begin " + text.Replace("\r\n", "\n") + "; end;";
            else
                this.r = text.ToString();
            // ExecuteStatement sends dek whenever the open cursor's stored SqlText differs from r,
            // and on every pass for Kind1. So the encoded text goes out again after any change of
            // r.
            this.dek = this.ddu.ClientNEncoding.GetBytes(this.r);
            // For each distinct name, in ddx order, ddz holds the index in ddy of its first
            // occurrence. Example: ":a, :b, :a" in an UPDATE gives ddy [(0,T),(1,T),(0,F)] and ddz
            // [0, 1].
            this.ddz = new int[this.ddx.Count];
            int firstIndex = 0;
            for (int occurrence = 0; occurrence < this.ddy.Count; ++occurrence)
            {
                if (this.ddy[occurrence].Value)
                {
                    this.ddz[firstIndex] = occurrence;
                    ++firstIndex;
                }
            }
        }

        /// <summary>
        /// Matches each supplied parameter to the parsed names and fills ddi with one slot per bind
        /// occurrence, in the order of ddy. Throws ORA-01036 if SetCommandText has not run, if a name is
        /// not in the SQL, or if fewer occurrences are covered than exist. Null parameters leave
        /// ddi null.
        /// </summary>
        public override void BindParameters(BindParameterInfo[] parameters, byte[] buffer, Hashtable map)
        {
            // The buffer and value table are stored before validation, so they replace the earlier
            // ones even when ORA-01036 is thrown below.
            this.ddi = null;
            this.ddj = buffer;
            this.ddk = map;
            if (this.ddx == null || this.ddy == null)
                throw new OracleException(1036, ErrorMessages.GetString("ORA01036"));
            if (parameters != null)
            {
                int boundCount = 0;
                this.ddi = new BindParameterInfo[this.ddy.Count];
                for (int parameterIndex = 0; parameterIndex < parameters.Length; ++parameterIndex)
                {
                    BindParameterInfo parameter = parameters[parameterIndex];
                    string name = parameter.Name;
                    // Names are normalised the same way as in SetCommandText: the leading colon is
                    // dropped, a quoted name keeps its case, and others are uppercased.
                    if (name.Length >= 1 && name[0] == ':')
                        name = name.Substring(1);
                    if (name.Length >= 2 && name[0] == '"' && name[name.Length - 1] == '"')
                        name = name.Substring(1, name.Length - 2);
                    else
                        name = name.ToUpper(CultureInfo.InvariantCulture);
                    int nameIndex = -1;
                    for (int index = 0; index < this.ddx.Count; ++index)
                    {
                        if (this.ddx[index].Key == name)
                        {
                            nameIndex = index;
                            break;
                        }
                    }

                    if (nameIndex == -1)
                        throw new OracleException(1036, ErrorMessages.GetString("ORA01036"));
                    // Every occurrence of the name receives the parameter's SQL spelling. The
                    // first occurrence's slot holds the parameter, and later ones only have
                    // TypeCode cleared. Example: one parameter "x" for "a=:x AND b=:x" covers both
                    // occurrences, so boundCount is 2, matching ddi.Length 2.
                    for (int index = 0; index < this.ddy.Count; ++index)
                    {
                        if (this.ddy[index].Key == nameIndex)
                        {
                            parameter.Name = this.ddx[this.ddy[index].Key].Value;
                            if (this.ddy[index].Value)
                                this.ddi[index] = parameter;
                            else
                                this.ddi[index].TypeCode = 0;
                            ++boundCount;
                        }
                    }
                }

                // boundCount is counted per occurrence covered, so leaving any name unbound
                // throws. Passing the same name twice also adds to the count twice.
                if (boundCount < this.ddi.Length)
                    throw new OracleException(1036, ErrorMessages.GetString("ORA01036"));
            }
        }

        /// <summary>
        /// Keeps the caller's column descriptors, buffer and value table, which ExecuteStatement
        /// and FetchRows pass to each request. GetColumns later overwrites ddw, setting it to null
        /// unless the function code is 3.
        /// </summary>
        public override void StoreBindings(BindParameterInfo[] columns, byte[] buffer, Hashtable map)
        {
            this.ddw = columns;
            this.dea = buffer;
            this.deb = map;
        }

        /// <summary>
        /// Returns column descriptors only when the server function code is 3, querying the server
        /// if needed; otherwise it clears ddw and returns null. During the round trips the session
        /// is locked and its timeout set to this statement's, then the old timeout is restored in
        /// finally.
        /// </summary>
        public override BindParameterInfo[] GetColumns()
        {
            if (this.def == 3)
            {
                lock (this.ddu)
                {
                    int savedTimeout = this.ddu.CurrentTimeout;
                    try
                    {
                        this.ddu.CommandTimeout = this.ddp;
                        // When ServerNCharsetId is below 8000, names are fetched in pages. Each
                        // ServerNamesRequest starts at cursorPosition (first 1) and returns the
                        // next position, and 0 ends the loop. Each page is appended to ddw, which
                        // this call rebuilds from null. Example: pages of 3 and 2 names give a ddw
                        // of 5 in order.
                        if (this.ddu.ServerNCharsetId < 8000)
                        {
                            this.ddw = null;
                            ushort cursorPosition = 1;
                            do
                            {
                                ServerNamesRequest request = new ServerNamesRequest(this.dee.Id, "", cursorPosition, this.ddu);
                                request.Write();
                                request.Read();
                                BindParameterInfo[] names = request.GetNames();
                                if (this.ddw == null)
                                {
                                    this.ddw = names;
                                }
                                else
                                {
                                    BindParameterInfo[] merged = new BindParameterInfo[this.ddw.Length + names.Length];
                                    int index = 0;
                                    for (; index < this.ddw.Length; ++index)
                                        merged[index] = this.ddw[index];
                                    int target = this.ddw.Length;
                                    for (int nameIndex = 0; nameIndex < names.Length; ++nameIndex)
                                    {
                                        merged[target] = names[nameIndex];
                                        ++target;
                                    }

                                    this.ddw = merged;
                                }

                                cursorPosition = request.GetCursorPosition();
                            }
                            while (cursorPosition != 0);
                        }
                        else
                        {
                            // Otherwise the columns come from an ExecuteRequest carrying no binds,
                            // sent only when none are known yet. Descriptors from StoreBindings or
                            // an earlier execute are reused.
                            if (this.ddw == null)
                            {
                                ExecuteRequest request = new ExecuteRequest(this.dee.Id, null, this.ddu);
                                request.Write();
                                request.Read();
                                this.ddw = request.Columns;
                            }
                        }
                    }
                    finally
                    {
                        this.ddu.CommandTimeout = savedTimeout;
                    }
                }
            }
            else
                this.ddw = null;
            return this.ddw;
        }

        /// <summary>
        /// Protocol version 8 or later selects ExecuteQueryRequest for executes and query fetches,
        /// uses ded for RETURNING instead of a wrapping block, and enables the passes loop in
        /// ExecuteStatement.
        /// </summary>
        private bool SupportsV8Protocol()
        {
            return this.ddu.ProtocolVersion >= 8;
        }

        /// <summary>
        /// Returns exactly the protocol test, so callers that check both this and
        /// SupportsV8Protocol get the same answer.
        /// </summary>
        private bool UseQueryRequest()
        {
            return this.SupportsV8Protocol();
        }

        /// <summary>
        /// Runs one execute round trip under the session lock and catches every exception. The
        /// exception is stored with request.a(exception), and Execute reads it back through
        /// request.s(), which lets this method run on a worker thread. If request.x() fails,
        /// request.z() runs before the exception is passed on. The second phase, request.v(), picks
        /// up query columns and implicit results, and the finally block records the cursor id, SQL
        /// text and function code.
        /// </summary>
        private void RunExecute(ExecuteRequestBase request)
        {
            request.a((Exception)null);
            lock (this.ddu)
            {
                try
                {
                    try
                    {
                        // Pending cursor closes on the connection are flushed first, only for an
                        // ExecuteQueryRequest, so they go out on the same locked session ahead of
                        // this request.
                        if (request is ExecuteQueryRequest)
                            this.ddv.FlushCursorCloses();
                        request.x();
                    }
                    catch
                    {
                        request.z();
                        throw;
                    }

                    try
                    {
                        request.v();
                        // Column descriptors come from the reply only for Kind1 statements whose
                        // request reports q() true, and only when none are stored yet. Descriptors
                        // set by StoreBindings are kept.
                        if (this.dec == BindKind.Kind1 && (request.q() && this.ddw == null))
                            this.ddw = request.h();
                        this.x = request.t();
                    }
                    catch (OracleException)
                    {
                        // A server error marks the cursor invalid. The exception still reaches the
                        // outer catch and is stored for Execute.
                        this.dee.IsInvalid = true;
                        throw;
                    }
                    finally
                    {
                        // Runs on success and failure alike. Recording SqlText lets the next
                        // ExecuteStatement skip sending the statement text while r is unchanged. A
                        // returned id of 0 leaves the stored text and function code as they were.
                        this.dee.Id = request.r();
                        if (this.dee.Id != 0)
                        {
                            this.dee.SqlText = this.r;
                            this.def = request.m();
                        }
                    }
                }
                catch (Exception exception)
                {
                    request.a(exception);
                }
            }
        }

        /// <summary>
        /// Sets the iteration count on the request, runs RunExecute with the session timeout
        /// adjusted, then rethrows on the calling thread any exception RunExecute stored. With a
        /// timeout (ddp above 0), the session's own timeout is set to 0 and the call runs on a new
        /// thread. If it has not finished after ddp seconds, StartSession(ddp) is called and the
        /// wait continues without limit. Example: ddp 30 waits 30000 ms before StartSession.
        /// </summary>
        private void Execute(ExecuteRequestBase request, int iterations)
        {
            request.b((uint)iterations);
            Thread worker = new Thread(() => this.RunExecute(request));
            int savedTimeout = this.ddu.CurrentTimeout;
            try
            {
                if (this.ddp > 0)
                {
                    this.ddu.CommandTimeout = 0;
                    worker.Start();
                    if (!worker.Join(this.ddp * 1000))
                    {
                        this.ddu.StartSession(this.ddp);
                        worker.Join();
                    }
                }
                else
                {
                    this.ddu.CommandTimeout = this.ddp;
                    this.RunExecute(request);
                }
            }
            finally
            {
                // The timeout read from CurrentTimeout before the call is restored even if
                // starting or joining the thread throws.
                this.ddu.CommandTimeout = savedTimeout;
            }

            if (request.s() != null)
                throw request.s();
        }

        /// <summary>
        /// Executes the parsed text with the bound parameters for the given number of array rows
        /// and returns the opposite of request.k(). Protocol 8 or later uses ExecuteQueryRequest,
        /// possibly in several passes; older protocols use ExecuteRequestBase on a cursor from a
        /// handshake. Afterwards the server function code decides which counts are kept, warnings
        /// are set, and the state becomes Kind2, which FetchRows requires.
        /// </summary>
        public override bool ExecuteStatement(int iterations, BindModes mode)
        {
            this.ddm = false;
            this.ddn = "";
            uint flags = 0;
            // Mode bits map to request flag bits: 32 to 256, 1048576 to 16384, and 128 to 524288
            // unless the recorded hint contains APPEND_VALUES in any case. Example: mode 160 with
            // no hint gives flags 256 | 524288.
            if (((int)mode & 32) > 0)
                flags = 256U;
            if (((int)mode & 1048576) > 0)
                flags |= 16384U;
            if (((int)mode & 128) > 0 && (this.deg == null || this.deg.ToUpper(CultureInfo.InvariantCulture).IndexOf("APPEND_VALUES") < 0))
                flags |= 524288U;
            // Zero iterations are treated as one row.
            if (iterations == 0)
                iterations = 1;
            bool onlyOraCmd = !this.SupportsV8Protocol();
            ExecuteRequestBase request = this.v;
            // UseQueryRequest repeats the protocol test, so this branch is taken for every
            // statement kind on protocol 8 or later, and the else branch only on older protocols.
            if (!onlyOraCmd && (this.dec != BindKind.Kind1 || this.UseQueryRequest()))
            {
                // With no open cursor, the connection's pending cursor is taken over under the
                // session lock. RunExecute later stores whatever id the reply carries.
                if (this.dee.Id == 0)
                {
                    lock (this.ddu)
                        this.dee = this.ddv.TakePendingCursor();
                }

                int passes;
                // Kind8 and Kind9 run one pass per iteration, one row each. Kind1 runs one pass
                // with an iteration count of 0, and every other kind sends all rows in one pass.
                // Example: a BEGIN block with iterations 3 makes three passes of 1.
                if (this.dec == BindKind.Kind8 || this.dec == BindKind.Kind9)
                {
                    passes = iterations;
                    iterations = 1;
                }
                else if (this.dec == BindKind.Kind1)
                {
                    passes = 1;
                    iterations = 0;
                }
                else
                    passes = 1;
                // offset and rowOffset are read back from the request after each pass and handed
                // to the next, so each pass continues where the previous one stopped.
                int offset = 0;
                int rowOffset = 0;
                for (int pass = 0; pass < passes; ++pass)
                {
                    byte[] statementBytes = null;
                    uint passFlags = flags | 32U;
                    // Flag 32 is set on every pass. Statement text (flag 1) is sent on every pass
                    // for Kind1, and otherwise only when the cursor's stored SqlText differs from
                    // r.
                    if (this.dec == BindKind.Kind1 || this.dee.SqlText != this.r)
                    {
                        passFlags |= 1U;
                        statementBytes = this.dek;
                    }

                    // A cached ExecuteQueryRequest is reset field by field for this pass. Any
                    // other cached request is replaced by a new ExecuteQueryRequest.
                    if (!(request is ExecuteQueryRequest))
                    {
                        this.v = new ExecuteQueryRequest(this.dee.Id, this.dec, this.ded, passFlags, statementBytes, this.ddi, this.ddz, this.ddj, this.ddk, (BindParameterInfo[])null, this.dea, this.deb, false, this.ddq, this.ddu);
                        request = this.v;
                    }
                    else
                    {
                        request.a(passFlags);
                        request.a(statementBytes);
                        request.a((List<CursorHandle>)null);
                        request.a(this.ddi);
                        request.b((BindParameterInfo[])null);
                        request.b(this.ddj);
                        request.a(this.ddk);
                        request.c(this.dea);
                        request.b(this.deb);
                        request.a(false);
                        request.b(false);
                    }

                    request.a(offset);
                    request.b(rowOffset);
                    this.Execute(request, iterations);
                    offset = request.c();
                    rowOffset = request.d();
                }
            }
            else
            {
                // In this branch onlyOraCmd is true, so after the connection's pending cursor is
                // cleared, a HandshakeRequest obtains a cursor id under the session lock whenever
                // none is open.
                this.ddv.ClearPendingCursor();
                if (this.dee.Id == 0 && this.dec == BindKind.Kind1 | onlyOraCmd)
                {
                    lock (this.ddu)
                    {
                        HandshakeRequest handshake = new HandshakeRequest(this.ddu);
                        handshake.Write();
                        handshake.Read();
                        this.dee.Id = handshake.GetResult();
                    }
                }

                byte[] statementBytes = null;
                // Statement text is sent only when the cursor's stored SqlText differs from r. So
                // repeated executions of the same text on one cursor send only the binds.
                if (this.dee.SqlText != this.r)
                {
                    flags |= 1U;
                    statementBytes = this.dek;
                }

                uint requestFlags = flags | 32U;
                // Queries run with more than one iteration also set flag 64, the flag FetchRows
                // uses on its own requests.
                if (this.dec == BindKind.Kind1 && iterations > 1)
                    requestFlags |= 64U;
                // A cached request of any subclass is reused with its fields reset, including both
                // offsets to 0. A new request is an ExecuteRequestBase that also carries the
                // column descriptors.
                if (request == null)
                {
                    this.v = new ExecuteRequestBase(this.dee.Id, this.dec, this.ded, requestFlags, statementBytes, this.ddi, this.ddz, this.ddj, this.ddk, this.ddw, this.dea, this.deb, false, this.ddq, this.ddu);
                    request = this.v;
                }
                else
                {
                    request.a(requestFlags);
                    request.a(statementBytes);
                    request.a((List<CursorHandle>)null);
                    request.a(this.ddi);
                    request.b(this.ddw);
                    request.b(this.ddj);
                    request.a(this.ddk);
                    request.c(this.dea);
                    request.b(this.deb);
                    request.a(false);
                    request.b(false);
                    request.a(0);
                    request.b(0);
                }

                this.Execute(request, iterations);
            }

            this.ddm = false;
            this.ddn = "";
            // The function code recorded by RunExecute decides what is kept. Codes 2, 6, 7 and 189
            // take the update count and batch counts from the request. Code 3 takes dej from
            // request.i() when iterations is above 0 and clears the counts; for Kind1 on protocol
            // 8, iterations was set to 0. The listed codes from 24 to 192 leave the counts as they
            // were and may set warning 24439, and any other code clears them.
            ResultSetInfo function = this.GetServerFunction();
            switch (function)
            {
                case ResultSetInfo.Code2:
                case ResultSetInfo.Code6:
                case ResultSetInfo.Code7:
                case ResultSetInfo.Code189:
                    this.s = request.i();
                    this.t = request.j();
                    break;
                case ResultSetInfo.Code3:
                    if (iterations > 0)
                        this.dej = request.i();
                    this.s = -1;
                    this.t = null;
                    break;
                case ResultSetInfo.Code24:
                case ResultSetInfo.Code25:
                case ResultSetInfo.Code21:
                case ResultSetInfo.Code59:
                case ResultSetInfo.Code60:
                case ResultSetInfo.Code77:
                case ResultSetInfo.Code80:
                case ResultSetInfo.Code81:
                case ResultSetInfo.Code82:
                case ResultSetInfo.Code91:
                case ResultSetInfo.Code92:
                case ResultSetInfo.Code94:
                case ResultSetInfo.Code95:
                case ResultSetInfo.Code97:
                case ResultSetInfo.Code98:
                case ResultSetInfo.Code192:
                    // The warning flag and code 24439 are set only when the normalized server
                    // version compares at or above "10" as a string.
                    if (string.Compare(OracleUtils.NormalizeServerVersion(this.GetConnection().ServerVersion()), "10") >= 0)
                    {
                        this.ddm = true;
                        this.ddn = "24439";
                    }

                    break;
                default:
                    this.s = -1;
                    this.t = null;
                    break;
            }

            // A code of 24344 reported by the request sets the warning with the ORA-24344 message
            // text, whatever the function code.
            if (request.p() == 24344)
            {
                this.ddm = true;
                this.ddn = ErrorMessages.GetString("ORA24344");
            }

            // The reply's status flags and both forms of the row id are kept. GetServerVersionText
            // formats dei when it has bytes and deh otherwise.
            this.u = request.l();
            this.deh = request.n();
            this.dei = request.o();
            this.w = RowDescriptor.Kind2;
            return !request.k();
        }

        /// <summary>
        /// Performs one fetch round trip under the session lock, storing any exception in the
        /// request as RunExecute does. Afterwards it records request.i() in dej and request.k() in
        /// ddo.
        /// </summary>
        private void RunFetch(ExecuteRequestBase request)
        {
            request.a((Exception)null);
            lock (this.ddu)
            {
                try
                {
                    if (request.q() && this.ddq == 0)
                    {
                        // The reply's rows go to the defines set for this fetch; x() counts them
                        // otherwise.
                        request.Prepare();
                        // The message names the cursor and carries request.i() with function code
                        // 5. request.v() follows on both paths.
                        ProtocolSetupMessage message = new ProtocolSetupMessage(this.dee.Id, request.i(), this.ddu);
                        message.SetFunctionCode(5);
                        message.Write();
                    }
                    else
                        request.x();
                    request.v();
                    this.dej = request.i();
                    this.ddo = request.k();
                }
                catch (Exception exception)
                {
                    request.a(exception);
                }
            }
        }

        /// <summary>
        /// Fetches up to rowCount more rows from the cursor into the column buffers and returns the
        /// opposite of request.k(). The state must be at least Kind2, which ExecuteStatement and
        /// the cursor-wrapping constructor set; otherwise ORA-24338 is thrown. The request carries
        /// flag 64, no statement text and no binds, and runs with the same worker-thread timeout
        /// handling as Execute.
        /// </summary>
        public override bool FetchRows(int rowCount)
        {
            if (this.w < RowDescriptor.Kind2)
                throw new OracleException(24338, ErrorMessages.GetString("ORA24338"));
            ExecuteRequestBase request = this.v;
            // On first use, the request type follows the execute rule: ExecuteQueryRequest for
            // Kind1 on protocol 8 or later, ExecuteRequestBase otherwise. A cached request, even
            // one left by ExecuteStatement, is reset for fetching, with offsets 0.
            if (request == null)
            {
                if (this.dec == BindKind.Kind1 && this.UseQueryRequest())
                    this.v = new ExecuteQueryRequest(this.dee.Id, this.dec, this.ded, 64U, (byte[])null, (BindParameterInfo[])null, (int[])null, this.ddj, this.ddk, this.ddw, this.dea, this.deb, true, this.ddq, this.ddu);
                else
                    this.v = new ExecuteRequestBase(this.dee.Id, this.dec, this.ded, 64U, (byte[])null, (BindParameterInfo[])null, (int[])null, this.ddj, this.ddk, this.ddw, this.dea, this.deb, true, this.ddq, this.ddu);
                request = this.v;
            }
            else
            {
                request.a(64U);
                request.a((byte[])null);
                request.a((List<CursorHandle>)null);
                request.a((BindParameterInfo[])null);
                request.b(this.ddw);
                request.b(this.ddj);
                request.a(this.ddk);
                request.c(this.dea);
                request.b(this.deb);
                request.a(true);
                request.a(0);
                request.b(0);
            }

            // Both the iteration count and the row count on the request are set to rowCount.
            request.b((uint)rowCount);
            request.c(rowCount);
            int savedTimeout = this.ddu.CurrentTimeout;
            try
            {
                // With ddp above 0, the fetch runs on a worker thread that gets ddp seconds before
                // StartSession is called, and the wait then continues without limit.
                if (this.ddp > 0)
                {
                    this.ddu.CommandTimeout = 0;
                    Thread worker = new Thread(() => this.RunFetch(request));
                    worker.Start();
                    if (!worker.Join(this.ddp * 1000))
                    {
                        this.ddu.StartSession(this.ddp);
                        worker.Join();
                    }
                }
                else
                {
                    this.ddu.CommandTimeout = this.ddp;
                    this.RunFetch(request);
                }
            }
            finally
            {
                this.ddu.CommandTimeout = savedTimeout;
            }

            // An exception stored by RunFetch is rethrown here, on the calling thread, after the
            // timeout has been restored.
            if (request.s() != null)
                throw request.s();
            return !request.k();
        }

        /// <summary>
        /// Clamps an error offset that points past the command text to the text's last index.
        /// Example: a 20-character text with offset 25 gives 19; empty text leaves the offset
        /// unchanged.
        /// </summary>
        public override void AdjustErrorOffset(OracleException error)
        {
            if (this.GetCommandText().Length > 0 && error.ErrorOffset > this.GetCommandText().Length - 1)
                error.ErrorOffset = this.GetCommandText().Length - 1;
        }

        /// <summary>
        /// True until a cursor id is obtained, and again after Close resets the handle.
        /// </summary>
        public override bool HasNoCursor()
        {
            return this.dee.Id == 0;
        }

        /// <summary>
        /// Holds what ExecuteStatement set: the request's count for codes 2, 6, 7 and 189, and -1
        /// for code 3 and unlisted codes. It is unchanged for the codes that may set warning 24439,
        /// and 0 before any execute.
        /// </summary>
        public override int GetUpdateCount()
        {
            return this.s;
        }

        /// <summary>
        /// Null whenever ExecuteStatement set the update count to -1; otherwise the batch counts
        /// from the same request.
        /// </summary>
        public override long[] GetBatchCounts()
        {
            return this.t;
        }

        /// <summary>
        /// The fetch size is not kept: this returns 0, and SetFetchSize ignores its argument.
        /// </summary>
        public override int GetFetchSize()
        {
            return 0;
        }

        public override void SetFetchSize(int size)
        {
        }

        public override RowDescriptor GetState()
        {
            return this.w;
        }

        public override BindKind GetStatementKind()
        {
            return this.dec;
        }

        public override ResultSetInfo GetServerFunction()
        {
            // Codes beyond the table map to ResultSetInfo.Code0.
            if (this.def >= OracleStatement.ServerFunctions.Length)
                return ResultSetInfo.Code0;
            return OracleStatement.ServerFunctions[this.def];
        }

        /// <summary>
        /// dej is set by ExecuteStatement for function code 3 with iterations above 0, and by every
        /// fetch from request.i().
        /// </summary>
        public override int GetLastRowId()
        {
            return this.dej;
        }

        /// <summary>
        /// Formats the row id bytes from the last execute when there are any, otherwise the GUID
        /// structure from the same reply.
        /// </summary>
        public override string GetServerVersionText()
        {
            if (this.dei != null && this.dei.Length != 0)
                return IdFormatter.FormatPrefixed(this.dei, this.dei.Length);
            return IdFormatter.FormatGuid(this.deh);
        }

        /// <summary>The bind names in order of first use, as the SQL spells them (":NAME"), for binding by position.</summary>
        /// <summary>The command's timeout in seconds (0: none): a call running longer is broken off.</summary>
        internal void SetTimeout(int seconds)
        {
            this.ddp = seconds;
        }

        /// <summary>
        /// Returns each distinct bind's SQL spelling in ddx order, or an empty array before
        /// SetCommandText or after Close. Example: "a=:x, b=:"Y", c=:x" gives [:X, :"Y"].
        /// </summary>
        internal string[] GetBindNames()
        {
            string[] names = new string[this.ddx == null ? 0 : this.ddx.Count];
            for (int index = 0; index < names.Length; ++index)
                names[index] = this.ddx[index].Value;
            return names;
        }

        /// <summary>
        /// The server cursor id, 0 when none is open.
        /// </summary>
        public short GetCursorHandle()
        {
            return this.dee.Id;
        }

        /// <summary>
        /// Two statements are equal when their cursor ids match, so any two without a cursor (id 0)
        /// are equal. Other objects fall back to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is OracleStatement statement))
                return base.Equals(obj);
            return statement.GetCursorHandle() == this.GetCursorHandle();
        }

        /// <summary>
        /// Derived from the cursor id alone, matching Equals. The hash changes whenever the id
        /// does, as after Close or an execute that opens a cursor.
        /// </summary>
        public override int GetHashCode()
        {
            return this.GetCursorHandle().GetHashCode();
        }

        /// <summary>
        /// Wraps each implicit result recorded by the last execute in a new OracleStatement on the
        /// same connection. Each entry's a value becomes the cursor id and its b value the column
        /// list. Function code 3 and state Kind2 let the result be fetched directly. Returns null
        /// when the last execute recorded none.
        /// </summary>
        public override StringValue[] GetImplicitResults()
        {
            if (this.x == null)
                return null;
            StringValue[] results = new StringValue[this.x.Count];
            for (int index = 0; index < this.x.Count; ++index)
            {
                OracleStatement statement = new OracleStatement(this.GetConnection(), this.x[index].a, 3, RowDescriptor.Kind2)
                {
                    ddw = this.x[index].b
                };
                results[index] = statement;
            }

            return results;
        }

        /// <summary>
        /// Runs once, before the class is first used, so GetServerFunction can index the table from
        /// the start.
        /// </summary>
        static OracleStatement()
        {
            // Indexed by the function code in def. Every code not listed maps to ResultSetInfo.Code0.
            OracleStatement.ServerFunctions = new ResultSetInfo[]
            {
                ResultSetInfo.Code0,
                ResultSetInfo.Code1,
                ResultSetInfo.Code2,
                ResultSetInfo.Code3,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code6,
                ResultSetInfo.Code7,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code12,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code17,
                ResultSetInfo.Code18,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code24,
                ResultSetInfo.Code25,
                ResultSetInfo.Code26,
                ResultSetInfo.Code0,
                ResultSetInfo.Code28,
                ResultSetInfo.Code29,
                ResultSetInfo.Code30,
                ResultSetInfo.Code31,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code44,
                ResultSetInfo.Code45,
                ResultSetInfo.Code46,
                ResultSetInfo.Code47,
                ResultSetInfo.Code48,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code51,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code55,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code59,
                ResultSetInfo.Code60,
                ResultSetInfo.Code0,
                ResultSetInfo.Code62,
                ResultSetInfo.Code63,
                ResultSetInfo.Code64,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code77,
                ResultSetInfo.Code0,
                ResultSetInfo.Code79,
                ResultSetInfo.Code80,
                ResultSetInfo.Code81,
                ResultSetInfo.Code82,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code85,
                ResultSetInfo.Code86,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code91,
                ResultSetInfo.Code92,
                ResultSetInfo.Code0,
                ResultSetInfo.Code94,
                ResultSetInfo.Code95,
                ResultSetInfo.Code0,
                ResultSetInfo.Code97,
                ResultSetInfo.Code98,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code170,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code189,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code192,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0,
                ResultSetInfo.Code0
            };
        }
    }
}
