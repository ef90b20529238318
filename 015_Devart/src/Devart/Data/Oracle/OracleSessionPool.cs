/*
 * Wraps an OCI session pool, defines Oracle-specific token tables, and supplies the column model
 * and shared base logic used to bulk-load rows into one table. OracleSessionPool creates the
 * native pool in its constructor and destroys it in Dispose, and exposes the pool name OCI
 * returns. DirectPathLoaderBase takes its connection, column set and table name from an
 * OracleLoader and leaves value binding and row flushing to subclasses. It builds PL/SQL blocks or
 * ALTER TABLE statements that switch constraints, indexes, triggers and logging off and back on,
 * depending on the owner's option flags. Its Flush counts toward the owner's notify interval and
 * raises a progress event that can abort the load. LoaderColumnSet and LoaderColumn describe the
 * target columns, and OracleSqlTokens adds PL/SQL words and command-line commands, including their
 * short forms, to the shared token tables.
 */
namespace Devart.Data.Oracle {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Text;
    
    using Devart.Common;
    
    /// <summary>
    /// Owns one native OCI session pool for the lifetime of the object. The pool is created in the
    /// constructor and released only by Dispose, so callers must dispose it to destroy the pool.
    /// </summary>
    internal  class OracleSessionPool : IDisposable {
        
        /// <summary>
        /// Supplies the OCI entry points, the environment and the error handles for every native
        /// call this pool makes.
        /// </summary>
        private OciConnection connection;
        
        /// <summary>
        /// Wraps the pool handle in a HandleRef tied to this object, so the wrapper stays reachable
        /// while a native call that receives the handle is running.
        /// </summary>
        private HandleRef handle;
        
        /// <summary>
        /// Holds the pool name as decoded from the buffer OCISessionPoolCreate fills; it is set
        /// once, at the end of the constructor.
        /// </summary>
        private string poolName;
        
        /// <summary>
        /// Allocates a pool handle, creates the pool with the given credentials and session limits,
        /// then sets the timeout and the get mode. The steps must run in this order because both
        /// attribute calls need the pool that OCISessionPoolCreate has just set up. Each native
        /// status is passed to connection.b before the next step begins.
        /// </summary>
        public  OracleSessionPool(OciConnection connection, string connectString, string userName, string password, int minSessions, int maxSessions, int sessionIncrement, int timeout, bool waitForSession) {
            this.connection = connection;
            IntPtr handlePtr;
            // OCIHandleAlloc returns the new handle through handlePtr. The handle has to exist
            // before it can be wrapped and passed to OCISessionPoolCreate.
            this.connection.b(this.connection.m().OCIHandleAlloc(this.connection.n(), out handlePtr, 27u, 0u, 0u));
            this.handle = new HandleRef(this, handlePtr);
            // The connect string, user name and password are all encoded with the connection's
            // encoding. The byte lengths that come back are passed to OCI together with each
            // array.
            System.Text.Encoding encoding = connection.v();
            int connectStringLength;
            byte[] connectStringBytes = Devart.Common.StringUtil.a(encoding, connectString, out connectStringLength);
            int userNameLength;
            byte[] userNameBytes = Devart.Common.StringUtil.a(encoding, userName, out userNameLength);
            int passwordLength;
            byte[] passwordBytes = Devart.Common.StringUtil.a(encoding, password, out passwordLength);
            IntPtr poolNamePtr;
            int poolNameLength;
            // The min, max and increment counts are cast from int to uint without any range check.
            // OCI also returns a pointer and a length for the pool name, which are read at the end
            // of the constructor.
            this.connection.b(this.connection.m().OCISessionPoolCreate(this.connection.n(), this.connection.o(), this.handle, out poolNamePtr, out poolNameLength, connectStringBytes, (uint)connectStringLength, (uint)minSessions, (uint)maxSessions, (uint)sessionIncrement, userNameBytes, (uint)userNameLength, passwordBytes, (uint)passwordLength, 0u));
            // The timeout attribute is set only for positive values. With zero or a negative value
            // the call is skipped and the pool keeps the value OCI gave it at creation.
            if ((timeout > 0)) {
                this.connection.b(this.connection.m().OCIAttrSet(this.handle, 27, ref timeout, 0, 308, this.connection.o()));
            }
            // The get mode is always set: 0 when waitForSession is true and 1 when it is false.
            // For example, waitForSession = false stores 1.
            int getMode = (waitForSession) ? 0 : 1;
            this.connection.b(this.connection.m().OCIAttrSet(this.handle, 27, ref getMode, 0, 309, this.connection.o()));
            // The pool name is decoded with the same encoding that was used for the inputs.
            this.poolName = NameUtil.b(poolNamePtr, poolNameLength, this.connection.v());
        }
        
        /// <summary>
        /// Destroys the pool through OCISessionPoolDestroy with mode 0, and passes the status to
        /// connection.b. The handle allocated in the constructor is not freed here.
        /// </summary>
        public  void Dispose() {
            this.connection.b(this.connection.m().OCISessionPoolDestroy(this.handle, this.connection.o(), 0));
        }
        
        public string PoolName {
            get {
                return this.poolName;
            }
        }
    }
    
    /// <summary>
    /// Gives loader failures their own type; each constructor passes its arguments unchanged to
    /// OracleDependencyException.
    /// </summary>
    internal  class OracleLoaderException : OracleDependencyException {
        
        internal  OracleLoaderException() : 
                base() {
        }
        
        internal  OracleLoaderException(string message) : 
                base(message) {
        }
        
        internal  OracleLoaderException(string message, Exception innerException) : 
                base(message, innerException) {
        }
    }
    
    /// <summary>
    /// Intercepts close requests that pass through the dc handler chain and hands every other code
    /// to the base class.
    /// </summary>
    internal  class CloseReaderHandler : dc {
        
        /// <summary>
        /// The constant's value is equal to the literal that b tests against.
        /// </summary>
        internal const int CloseCode = 101;

        /// <summary>
        /// For code 101 the sender is cast to OracleConnection and closed, and the method returns
        /// false without calling the base. A sender of any other type makes the cast throw
        /// InvalidCastException. Any other code goes to base.b, and its result is returned
        /// unchanged.
        /// </summary>
        protected  override bool b(int id, object sender, int code, object data) {
            if ((code == 101)) {
                ((OracleConnection)(sender)).Close();
                return false;
            }
            bool result = base.b(id, sender, code, data);
            return result;
        }
    }
    
    /// <summary>
    /// Holds the Oracle token tables that are built once, in the static constructor, from the
    /// shared SqlTokenCodes tables.
    /// </summary>
    internal class OracleSqlTokens {
        
        /// <summary>
        /// Maps symbol text to token codes. It is a copy of SqlTokenCodes.SymbolTokens plus "@" and
        /// "@@".
        /// </summary>
        public static Hashtable SymbolTokens;
        
        /// <summary>
        /// Maps upper-case keyword text to token codes. Several spellings can share one code, as in
        /// "DESC" and "DESCRIBE", which both map to Describe (5016).
        /// </summary>
        public static Hashtable KeywordTokens;

        /// <summary>
        /// Codes 3001 to 3025 are used for SQL and PL/SQL words.
        /// </summary>
        public const int SysDate = 3001;
        
        public const int User = 3002;
        
        public const int SysTimestamp = 3003;
        
        public const int Uid = 3004;
        
        public const int Begin = 3005;
        
        public const int End = 3006;
        
        public const int Declare = 3007;
        
        public const int Procedure = 3008;
        
        public const int Function = 3009;
        
        public const int Package = 3010;
        
        public const int Trigger = 3011;
        
        public const int Replace = 3012;
        
        public const int Body = 3013;
        
        public const int Type = 3014;
        
        public const int Timestamp = 3015;
        
        public const int Java = 3016;
        
        public const int Compile = 3017;
        
        public const int Resolve = 3018;
        
        public const int Force = 3019;
        
        public const int NoForce = 3020;
        
        public const int Table = 3021;
        
        public const int View = 3022;
        
        public const int Editioning = 3023;
        
        public const int Editionable = 3024;
        
        public const int NonEditionable = 3025;
        
        /// <summary>
        /// Codes from 5001 up are used for command-line commands.
        /// </summary>
        public const int ExtraToken1 = 5001;
        
        public const int Accept = 5002;
        
        public const int Append = 5003;
        
        public const int Archive = 5004;
        
        public const int Attribute = 5005;
        
        public const int Break = 5006;
        
        public const int BTitle = 5007;
        
        public const int Change = 5008;

        public const int Clear = 5009;

        public const int Column = 5010;
        
        public const int Compute = 5011;

        public const int Connect = 5012;

        public const int Copy = 5013;
        
        public const int Define = 5014;

        public const int Delete = 5015;

        public const int Describe = 5016;
        
        public const int Disconnect = 5017;

        public const int Edit = 5018;

        public const int Execute = 5019;
        
        public const int Get = 5020;

        public const int Help = 5021;

        public const int Host = 5022;

        public const int Input = 5023;
        
        public const int List = 5024;
        
        public const int Password = 5025;

        public const int Pause = 5026;

        public const int Print = 5027;
        
        public const int Prompt = 5028;

        public const int Exit = 5029;
        
        public const int Recover = 5030;

        public const int Remark = 5031;

        public const int RepFooter = 5032;
        
        public const int RepHeader = 5033;

        public const int Run = 5034;

        public const int Save = 5035;
        
        public const int Set = 5036;

        public const int Show = 5037;
        
        public const int Shutdown = 5038;
        
        public const int Spool = 5039;
        
        public const int Start = 5040;
        
        public const int RunScript = 5041;

        public const int Startup = 5042;

        public const int Store = 5043;

        public const int Timing = 5044;

        public const int TTitle = 5045;
        
        public const int Undefine = 5046;

        public const int Variable = 5047;
        
        public const int ExtraToken2 = 5048;
        
        public const int Whenever = 5048;

        /// <summary>
        /// Runs once, before the first use of the class. Hashtable.Add throws on a key that is
        /// already present, so every word added here must be missing from the copied SqlTokenCodes
        /// tables and listed only once. A duplicate would make the type initializer fail.
        /// </summary>
        static OracleSqlTokens() {
            // The new Hashtable copies the shared entries. The additions below therefore change
            // only these copies and leave the SqlTokenCodes tables as they were.
            OracleSqlTokens.SymbolTokens = new System.Collections.Hashtable(SqlTokenCodes.SymbolTokens);
            OracleSqlTokens.KeywordTokens = new System.Collections.Hashtable(SqlTokenCodes.KeywordTokens);
            // "@" and the keywords "STA" and "START" all map to Start (5040), while "@@" gets its
            // own code, RunScript (5041).
            OracleSqlTokens.SymbolTokens.Add("@", Start);
            OracleSqlTokens.SymbolTokens.Add("@@", RunScript);
            OracleSqlTokens.KeywordTokens.Add("SYSDATE", SysDate);
            OracleSqlTokens.KeywordTokens.Add("USER", User);
            OracleSqlTokens.KeywordTokens.Add("SYSTIMESTAMP", SysTimestamp);
            OracleSqlTokens.KeywordTokens.Add("UID", Uid);
            OracleSqlTokens.KeywordTokens.Add("BEGIN", Begin);
            OracleSqlTokens.KeywordTokens.Add("END", End);
            OracleSqlTokens.KeywordTokens.Add("DECLARE", Declare);
            OracleSqlTokens.KeywordTokens.Add("PROCEDURE", Procedure);
            OracleSqlTokens.KeywordTokens.Add("FUNCTION", Function);
            OracleSqlTokens.KeywordTokens.Add("PACKAGE", Package);
            OracleSqlTokens.KeywordTokens.Add("TRIGGER", Trigger);
            OracleSqlTokens.KeywordTokens.Add("REPLACE", Replace);
            OracleSqlTokens.KeywordTokens.Add("BODY", Body);
            OracleSqlTokens.KeywordTokens.Add("TYPE", Type);
            OracleSqlTokens.KeywordTokens.Add("TIMESTAMP", Timestamp);
            OracleSqlTokens.KeywordTokens.Add("JAVA", Java);
            OracleSqlTokens.KeywordTokens.Add("COMPILE", Compile);
            OracleSqlTokens.KeywordTokens.Add("RESOLVE", Resolve);
            OracleSqlTokens.KeywordTokens.Add("FORCE", Force);
            OracleSqlTokens.KeywordTokens.Add("NOFORCE", NoForce);
            OracleSqlTokens.KeywordTokens.Add("TABLE", Table);
            OracleSqlTokens.KeywordTokens.Add("VIEW", View);
            OracleSqlTokens.KeywordTokens.Add("EDITIONING", Editioning);
            OracleSqlTokens.KeywordTokens.Add("EDITIONABLE", Editionable);
            OracleSqlTokens.KeywordTokens.Add("NONEDITIONABLE", NonEditionable);
            // From here on each command is registered under its short form and its full name, both
            // with one code. For example, "ACC" and "ACCEPT" both give 5002.
            OracleSqlTokens.KeywordTokens.Add("ACC", Accept);
            OracleSqlTokens.KeywordTokens.Add("ACCEPT", Accept);
            OracleSqlTokens.KeywordTokens.Add("A", Append);
            OracleSqlTokens.KeywordTokens.Add("APPEND", Append);
            OracleSqlTokens.KeywordTokens.Add("ARCHIVE", Archive);
            OracleSqlTokens.KeywordTokens.Add("ATTRIBUTE", Attribute);
            OracleSqlTokens.KeywordTokens.Add("BRE", Break);
            OracleSqlTokens.KeywordTokens.Add("BREAK", Break);
            OracleSqlTokens.KeywordTokens.Add("BTI", BTitle);
            OracleSqlTokens.KeywordTokens.Add("BTITLE", BTitle);
            OracleSqlTokens.KeywordTokens.Add("C", Change);
            OracleSqlTokens.KeywordTokens.Add("CHANGE", Change);
            OracleSqlTokens.KeywordTokens.Add("CL", Clear);
            OracleSqlTokens.KeywordTokens.Add("CLEAR", Clear);
            OracleSqlTokens.KeywordTokens.Add("COL", Column);
            OracleSqlTokens.KeywordTokens.Add("COLUMN", Column);
            OracleSqlTokens.KeywordTokens.Add("COMP", Compute);
            OracleSqlTokens.KeywordTokens.Add("COMPUTE", Compute);
            OracleSqlTokens.KeywordTokens.Add("CONN", Connect);
            OracleSqlTokens.KeywordTokens.Add("CONNECT", Connect);
            OracleSqlTokens.KeywordTokens.Add("COPY", Copy);
            OracleSqlTokens.KeywordTokens.Add("DEF", Define);
            OracleSqlTokens.KeywordTokens.Add("DEFINE", Define);
            OracleSqlTokens.KeywordTokens.Add("DEL", Delete);
            OracleSqlTokens.KeywordTokens.Add("DESC", Describe);
            OracleSqlTokens.KeywordTokens.Add("DESCRIBE", Describe);
            OracleSqlTokens.KeywordTokens.Add("DISC", Disconnect);
            OracleSqlTokens.KeywordTokens.Add("DISCONNECT", Disconnect);
            OracleSqlTokens.KeywordTokens.Add("ED", Edit);
            OracleSqlTokens.KeywordTokens.Add("EDIT", Edit);
            OracleSqlTokens.KeywordTokens.Add("EXEC", Execute);
            OracleSqlTokens.KeywordTokens.Add("EXECUTE", Execute);
            OracleSqlTokens.KeywordTokens.Add("GET", Get);
            OracleSqlTokens.KeywordTokens.Add("HELP", Help);
            OracleSqlTokens.KeywordTokens.Add("HO", Host);
            OracleSqlTokens.KeywordTokens.Add("HOST", Host);
            OracleSqlTokens.KeywordTokens.Add("I", Input);
            OracleSqlTokens.KeywordTokens.Add("INPUT", Input);
            OracleSqlTokens.KeywordTokens.Add("L", List);
            OracleSqlTokens.KeywordTokens.Add("LIST", List);
            OracleSqlTokens.KeywordTokens.Add("PASSW", Password);
            OracleSqlTokens.KeywordTokens.Add("PASSWORD", Password);
            OracleSqlTokens.KeywordTokens.Add("PAU", Pause);
            OracleSqlTokens.KeywordTokens.Add("PAUSE", Pause);
            OracleSqlTokens.KeywordTokens.Add("PRI", Print);
            OracleSqlTokens.KeywordTokens.Add("PRINT", Print);
            OracleSqlTokens.KeywordTokens.Add("PRO", Prompt);
            OracleSqlTokens.KeywordTokens.Add("PROMPT", Prompt);
            OracleSqlTokens.KeywordTokens.Add("RECOVER", Recover);
            OracleSqlTokens.KeywordTokens.Add("REM", Remark);
            OracleSqlTokens.KeywordTokens.Add("REMARK", Remark);
            OracleSqlTokens.KeywordTokens.Add("REPF", RepFooter);
            OracleSqlTokens.KeywordTokens.Add("REPFOOTER", RepFooter);
            OracleSqlTokens.KeywordTokens.Add("REPH", RepHeader);
            OracleSqlTokens.KeywordTokens.Add("REPHEADER", RepHeader);
            OracleSqlTokens.KeywordTokens.Add("R", Run);
            OracleSqlTokens.KeywordTokens.Add("RUN", Run);
            OracleSqlTokens.KeywordTokens.Add("SAV", Save);
            OracleSqlTokens.KeywordTokens.Add("SAVE", Save);
            OracleSqlTokens.KeywordTokens.Add("SET", Set);
            OracleSqlTokens.KeywordTokens.Add("SHO", Show);
            OracleSqlTokens.KeywordTokens.Add("SHOW", Show);
            OracleSqlTokens.KeywordTokens.Add("SHUTDOWN", Shutdown);
            OracleSqlTokens.KeywordTokens.Add("SPO", Spool);
            OracleSqlTokens.KeywordTokens.Add("SPOOL", Spool);
            OracleSqlTokens.KeywordTokens.Add("STA", Start);
            OracleSqlTokens.KeywordTokens.Add("START", Start);
            OracleSqlTokens.KeywordTokens.Add("STARTUP", Startup);
            OracleSqlTokens.KeywordTokens.Add("STORE", Store);
            OracleSqlTokens.KeywordTokens.Add("TIMI", Timing);
            OracleSqlTokens.KeywordTokens.Add("TIMING", Timing);
            OracleSqlTokens.KeywordTokens.Add("TTI", TTitle);
            OracleSqlTokens.KeywordTokens.Add("TTITLE", TTitle);
            OracleSqlTokens.KeywordTokens.Add("UNDEF", Undefine);
            OracleSqlTokens.KeywordTokens.Add("UNDEFINE", Undefine);
            OracleSqlTokens.KeywordTokens.Add("VAR", Variable);
            OracleSqlTokens.KeywordTokens.Add("VARIABLE", Variable);
            // Both "EXIT" and "QUIT" map to Exit (5029).
            OracleSqlTokens.KeywordTokens.Add("WHENEVER", Whenever);
            OracleSqlTokens.KeywordTokens.Add("EXIT", Exit);
            OracleSqlTokens.KeywordTokens.Add("QUIT", Exit);
        }
    }
    
    /// <summary>
    /// Carries a progress count to the notify handler and returns the handler's request to stop.
    /// </summary>
    internal class ProgressEventArgs : EventArgs {
        
        private int count;
        
        /// <summary>
        /// The handler sets this field. DirectPathLoaderBase.NotifyProgress reads it right after
        /// the handler returns.
        /// </summary>
        private bool abort;
        
        /// <summary>
        /// Count can be set only here, because its setter is private.
        /// </summary>
        public  ProgressEventArgs(int count) {

            this.Count = count;
        }
        
        public int Count {
            get {
                return this.count;
            }
            private set {
                this.count = value;
            }
        }
        
        /// <summary>
        /// Setting Abort to true makes NotifyProgress call OnAborted and then throw
        /// OperationCanceledException.
        /// </summary>
        public bool Abort {
            get {
                return this.abort;
            }
            set {
                this.abort = value;
            }
        }
    }
    
    /// <summary>
    /// Holds the state and steps shared by loader implementations. Subclasses bind values and write
    /// rows, while this class checks the columns, reports progress and switches table features
    /// according to the owner's options.
    /// </summary>
    internal abstract class DirectPathLoaderBase {
        
        /// <summary>
        /// Counts Flush calls since the last progress event. It is reset to zero only when an event
        /// is raised.
        /// </summary>
        private int rowsSinceNotify;

        private OracleLoader owner;

        private OracleConnection connection;

        private LoaderColumnSet columns;

        private string tableName;
        
        /// <summary>
        /// Stores the handler delegates, which are found by keys that OracleLoader provides.
        /// </summary>
        private EventHandlerList eventHandlers;

        public abstract void Initialize();
        
        public abstract void Finish();
        
        public abstract void SetDirectPath(bool value);
        
        protected abstract void OnAborted();
        
        protected abstract bool IsColumnSupported(LoaderColumn column);
        
        public abstract void SetValue(int index, int value, LoaderColumnSet columnSet);
        
        public abstract void SetValue(int index, double value, LoaderColumnSet columnSet);
        
        public abstract void SetValue(int index, NumberValue value, LoaderColumnSet columnSet);
        
        public abstract void SetValue(int index, string value, LoaderColumnSet columnSet);

        public abstract void SetValue(int index, DateTime value, LoaderColumnSet columnSet);
        
        public abstract void SetValue(int index, OracleTimeStamp value, LoaderColumnSet columnSet);
        
        public abstract void SetObjectValue(int index, object value, LoaderColumnSet columnSet);

        public abstract void SetValueOrNull(int index, object value, LoaderColumnSet columnSet);

        protected abstract void FlushRows();

        /// <summary>
        /// Checks owner, then its connection, columns and table name, in that order, and stops at
        /// the first missing one. Each failure throws ArgumentNullException, even for an empty
        /// table name. The values are copied once, so later changes on the owner are not seen here.
        /// </summary>
        protected  DirectPathLoaderBase(OracleLoader owner, EventHandlerList eventHandlers) {

            if ((owner == null)) {
                throw new ArgumentNullException("owner");
            }
            if ((owner.Connection() == null)) {
                throw new ArgumentNullException("connection");
            }
            if ((owner.Columns() == null)) {
                throw new ArgumentNullException("columns");
            }
            if (string.IsNullOrEmpty(owner.TableName())) {
                throw new ArgumentNullException("tableName");
            }
            this.SetOwner(owner);
            this.SetConnection(owner.Connection());
            this.SetColumns(owner.Columns());
            this.SetTableName(owner.TableName());
            this.SetEventHandlers(eventHandlers);
        }
        
        /// <summary>
        /// Asks the subclass about each column, collects every unsupported one, and throws a single
        /// InvalidOperationException that names them all. With two unsupported columns of one type
        /// the message reads: Table 'T' contains fields 'A' (X), 'B' (X) with a data type that is
        /// not supported by OracleLoader.
        /// </summary>
        public  void ValidateColumns() {
            List<LoaderColumn> unsupported = new List<LoaderColumn>();
            
            foreach (LoaderColumn column in this.Columns()) {
                if (!this.IsColumnSupported(column)) {
                    unsupported.Add(column);
                }
            }
            
            if ((unsupported.Count > 0)) {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                builder.AppendFormat("Table \'{0}\' contains field", this.TableName());
                // The plural "s" is added only when more than one column is unsupported.
                if ((unsupported.Count > 1)) {
                    builder.Append("s");
                }
                List<string> typeNames = new List<string>();
                
                for (int i = 0; (i < unsupported.Count); i = (i + 1)) {

                    LoaderColumn column = unsupported[i];
                    // Columns are separated by commas; no comma follows the last one.
                    builder.AppendFormat(" \'{0}\' ({1})", column.h(), column.DataTypeName);
                    if ((i < (unsupported.Count - 1))) {
                        builder.Append(",");
                    }
                    // Distinct type names are counted, and the count picks the closing phrase: one
                    // type gives the singular, two or more the plural.
                    if (!typeNames.Contains(column.DataTypeName)) {
                        typeNames.Add(column.DataTypeName);
                    }
                }
                
                if ((typeNames.Count == 1)) {
                    builder.Append(" with a data type that is not supported by OracleLoader.");
                }
                else {
                    builder.Append(" with a data types that are not supported by OracleLoader.");
                }
                throw new System.InvalidOperationException(builder.ToString());
            }
        }
        
        /// <summary>
        /// Stores a null by passing null to SetValueOrNull.
        /// </summary>
        public  void SetNull(int index, LoaderColumnSet columnSet) {
            this.SetValueOrNull(index, null, columnSet);
        }
        
        /// <summary>
        /// Writes the buffered rows first, then counts one step toward the next progress event. If
        /// the handler aborts, the rows have already been flushed.
        /// </summary>
        public  void Flush() {
            this.FlushRows();
            this.NotifyProgress();
        }
        
        /// <summary>
        /// Does nothing when the owner's NotifyAfter is zero or negative. With NotifyAfter = 3 and
        /// a handler registered, the third Flush raises the event with Count 3 and resets the
        /// counter. If no handler is registered, the counter keeps growing, and the next Flush
        /// after one is added reports the whole sum.
        /// </summary>
        private  void NotifyProgress() {
            if ((this.Owner().NotifyAfter() > 0)) {
                this.rowsSinceNotify = (this.rowsSinceNotify + 1);
                if (((this.rowsSinceNotify >= this.Owner().NotifyAfter())
                            && (this.NotifyHandler() != null))) {
                    ProgressEventArgs args = new ProgressEventArgs(this.rowsSinceNotify);
                    // The counter is reset before the handler runs, so a handler that throws still
                    // leaves it at zero.
                    this.rowsSinceNotify = 0;
                    this.NotifyHandler().Invoke(this.Owner(), args);
                    // OnAborted runs before the exception, so the subclass can clean up first.
                    if (args.Abort) {
                        this.OnAborted();
                        throw new System.OperationCanceledException("OracleLoader operation aborted.");
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns null when no progress handler has been added.
        /// </summary>
        private  LoadNotifyHandler NotifyHandler() {
            return ((LoadNotifyHandler)(this.EventHandlers()[OracleLoader.NotifyEventKey()]));
        }
        
        /// <summary>
        /// Constraints are switched unless OracleLoaderOptions.j is set. The method is virtual, so
        /// a subclass can replace this rule.
        /// </summary>
        protected  virtual void DisableConstraints() {
            if (!this.HasOption(OracleLoaderOptions.j)) {
                this.ToggleConstraints(true);
            }
        }
        
        protected  virtual void EnableConstraints() {
            if (!this.HasOption(OracleLoaderOptions.j)) {
                this.ToggleConstraints(false);
            }
        }
        
        /// <summary>
        /// Builds and runs one PL/SQL block that loops over the selected constraints and runs ALTER
        /// TABLE ... DISABLE or ENABLE CONSTRAINT on each through DBMS_UTILITY.EXEC_DDL_STATEMENT.
        /// Only constraints that are in the opposite state are selected.
        /// </summary>
        private  void ToggleConstraints(bool disable) {
            using (OracleCommand2 command = this.Connection().v()) {
                // A name like "S.T" splits into schema S and table T. A name with one part leaves
                // schema null, so the owner filters are left out. Empty parts are dropped, so
                // "S..T" also yields two parts.
                string[] parts = this.TableName().Split(new char[] { '.', }, StringSplitOptions.RemoveEmptyEntries);
                string table = NameUtil.d(parts[0]);
                string schema = default(string);
                if ((parts.Length == 2)) {
                    schema = table;
                    table = NameUtil.d(parts[1]);
                }
                System.Text.StringBuilder sql = new System.Text.StringBuilder(1024);
                sql.Append("BEGIN\n");
                sql.Append("  FOR c IN\n");
                sql.Append("  (");
                // The foreign-key query is left out only when both h and i are set. With neither
                // set, all of the table's foreign keys are selected. With only i set, keys that
                // reference the table itself are excluded. With only h set, only those
                // self-references are kept.
                if ((!this.HasOption(OracleLoaderOptions.h) 
                            || !this.HasOption(OracleLoaderOptions.i))) {
                    sql.Append("SELECT c.owner, c.table_name, c.constraint_name, c.constraint_type\n");
                    sql.Append("   FROM user_constraints c, user_constraints r\n");
                    sql.Append("   WHERE c.constraint_type = \'R\'\n");
                    if (!string.IsNullOrEmpty(schema)) {
                        sql.Append(("   AND c.r_owner = \'" + (EscapeLiteral(schema) + "\'\n")));
                    }
                    sql.Append("   AND r.owner = c.r_owner\n");
                    sql.Append("   AND c.r_constraint_name = r.constraint_name\n");
                    sql.Append(("   AND c.table_name = \'" + (EscapeLiteral(table) + "\'\n")));
                    if ((!this.HasOption(OracleLoaderOptions.h) 
                                && this.HasOption(OracleLoaderOptions.i))) {
                        sql.Append(("   AND r.table_name <> \'" + (EscapeLiteral(table) + "\'\n")));
                    }
                    else if ((this.HasOption(OracleLoaderOptions.h) 
                                && !this.HasOption(OracleLoaderOptions.i))) {
                        sql.Append(("   AND r.table_name = \'" + (EscapeLiteral(table) + "\'\n")));
                    }
                    // Disabling picks constraints that are currently ENABLED, and enabling picks
                    // those that are DISABLED, so the same constraint is never switched twice.
                    if (disable) {
                        sql.Append("   AND c.status = \'ENABLED\'\n");
                    }
                    else {
                        sql.Append("   AND c.status = \'DISABLED\'\n");
                    }
                    // UNION ALL is added only when the primary-key query below follows it.
                    if (!this.HasOption(OracleLoaderOptions.g)) {
                        sql.Append("   UNION ALL\n");
                    }
                }
                // Unless option g is set, the table's own primary key is added to the list.
                if (!this.HasOption(OracleLoaderOptions.g)) {
                    sql.Append("   SELECT c.owner, c.table_name, c.constraint_name, c.constraint_type\n");
                    sql.Append("   FROM user_constraints c\n");
                    sql.Append("   WHERE c.constraint_type = \'P\'\n");
                    if (!string.IsNullOrEmpty(schema)) {
                        sql.Append(("   AND c.owner = \'" + (EscapeLiteral(schema) + "\'\n")));
                    }
                    sql.Append(("   AND c.table_name = \'" + (EscapeLiteral(table) + "\'\n")));
                }
                // Column 4 is constraint_type. Since 'R' sorts after 'P', DESC handles foreign
                // keys before the primary key when disabling, and ASC handles the primary key
                // first when enabling.
                if (disable) {
                    sql.Append("   ORDER BY 4 DESC)\n");
                }
                else {
                    sql.Append("   ORDER BY 4 ASC)\n");
                }
                sql.Append("  LOOP\n");
                // Owner, table and constraint names are quoted inside the generated DDL, so their
                // case is kept exactly as stored in the dictionary.
                sql.Append("    DBMS_UTILITY.EXEC_DDL_STATEMENT(\'ALTER TABLE \"\' || c.owner || \'\".\"\' || c.table_name || \'\" ");
                if (disable) {
                    sql.Append("DISABLE CONSTRAINT");
                }
                else {
                    sql.Append("ENABLE CONSTRAINT");
                }
                sql.Append(" \"\' || c.constraint_name || \'\"\');\n");
                sql.Append("  END LOOP;\n");
                sql.Append("END;");
                command.CommandText = sql.ToString();
                try {
                    command.ExecuteNonQuery();
                }
                catch (OracleException ex) {
                    // A registered error handler gets the OracleException with both positions set
                    // to -1. If it sets IsHandled, the failure is swallowed and the method
                    // returns. Otherwise the exception is rethrown with its original stack trace.
                    if ((this.ErrorEvent() != null)) {
                        OracleErrorEventArgs args = new OracleErrorEventArgs(ex, -1, -1);
                        this.ErrorEvent().Invoke(this.Owner(), args);
                        if (args.IsHandled) {
                            return;
                        }
                    }
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Indexes are switched only when OracleLoaderOptions.e is set.
        /// </summary>
        protected  void DisableIndexes() {
            if (this.HasOption(OracleLoaderOptions.e)) {
                this.ToggleIndexes(true);
            }
        }
        
        protected  void EnableIndexes() {
            if (this.HasOption(OracleLoaderOptions.e)) {
                this.ToggleIndexes(false);
            }
        }
        
        /// <summary>
        /// Runs a PL/SQL cursor loop that marks each index on the table UNUSABLE or REBUILDs it.
        /// Error handling matches ToggleConstraints.
        /// </summary>
        private  void ToggleIndexes(bool disable) {
            using (OracleCommand2 command = this.Connection().v()) {
                string schema;
                string table;
                this.SplitTableName(out schema, out table);
                System.Text.StringBuilder sql = new System.Text.StringBuilder(1024);
                sql.Append("DECLARE\n");
                sql.Append("  CURSOR table_indexes IS\n");
                // With a schema the query reads SYS.ALL_INDEXES filtered by TABLE_OWNER. Without
                // one it reads USER_INDEXES, which holds only the current user's indexes.
                sql.Append("    SELECT * FROM ");
                if (!string.IsNullOrEmpty(schema)) {
                    sql.Append("SYS.ALL_INDEXES\n");
                }
                else {
                    sql.Append("USER_INDEXES\n");
                }
                sql.Append("     WHERE");
                if (!string.IsNullOrEmpty(schema)) {
                    sql.Append((" TABLE_OWNER = \'" + (EscapeLiteral(schema) + "\' AND")));
                }
                sql.Append((" TABLE_NAME = \'" + (EscapeLiteral(table) + "\';\n")));
                sql.Append("  cursor_record table_indexes% ROWTYPE;\n");
                sql.Append("  sql_command  VARCHAR2(1024);\n");
                sql.Append("BEGIN\n");
                sql.Append("  OPEN table_indexes;\n");
                sql.Append("  LOOP\n");
                sql.Append("    FETCH table_indexes INTO cursor_record;\n");
                sql.Append("    EXIT WHEN NOT table_indexes%FOUND;\n");
                sql.Append("    sql_command:= \'ALTER INDEX \'");
                // The index name is qualified with its owner only when a schema was given.
                // Otherwise ALTER INDEX resolves it in the current schema.
                if (!string.IsNullOrEmpty(schema)) {
                    sql.Append(" || cursor_record.OWNER || \'.\'");
                }
                sql.Append(" || cursor_record.INDEX_NAME || \' ");
                if (disable) {
                    sql.Append("UNUSABLE\';\n");
                }
                else {
                    sql.Append("REBUILD\';\n");
                }
                sql.Append("    EXECUTE IMMEDIATE sql_command;\n");
                sql.Append("  END LOOP;\n");
                sql.Append("  CLOSE table_indexes;\n");
                sql.Append("END;\n");
                command.CommandText = sql.ToString();
                try {
                    command.ExecuteNonQuery();
                }
                catch (OracleException ex) {
                    if (this.ErrorEvent() != null) {
                        OracleErrorEventArgs args = new OracleErrorEventArgs(ex, -1, -1);
                        this.ErrorEvent().Invoke(this.Owner(), args);
                        if (args.IsHandled) {
                            return;
                        }
                    }
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Doubles each single quote so the value can sit inside a SQL string literal, for example
        /// O'B becomes O''B. Null returns null.
        /// </summary>
        private static string EscapeLiteral(string value) {
            return (value == null) ? null : value.Replace("\'", "\'\'");
        }
        
        /// <summary>
        /// Splits the table name the same way as ToggleConstraints does: the first part becomes the
        /// schema only when exactly two parts remain.
        /// </summary>
        protected  void SplitTableName(out string schema, out string table) {
            string[] parts = this.TableName().Split(new char[] { '.', }, StringSplitOptions.RemoveEmptyEntries);
            table = NameUtil.d(parts[0]);
            schema = null;
            if ((parts.Length == 2)) {
                schema = table;
                table = NameUtil.d(parts[1]);
            }
        }
        
        /// <summary>
        /// Triggers are switched only when OracleLoaderOptions.f is set.
        /// </summary>
        protected  void DisableTriggers() {
            if (this.HasOption(OracleLoaderOptions.f)) {
                this.ToggleTriggers(true);
            }
        }
        
        protected  void EnableTriggers() {
            if (this.HasOption(OracleLoaderOptions.f)) {
                this.ToggleTriggers(false);
            }
        }
        
        /// <summary>
        /// Runs ALTER TABLE name DISABLE or ENABLE ALL TRIGGERS. Error handling matches
        /// ToggleConstraints.
        /// </summary>
        private  void ToggleTriggers(bool disable) {
            using (OracleCommand2 command = this.Connection().v()) {
                System.Text.StringBuilder sql = new System.Text.StringBuilder(128);
                sql.Append("ALTER TABLE ");
                // The table name is inserted exactly as the owner supplied it, without being split
                // or escaped.
                sql.Append(this.TableName());
                if (disable) {
                    sql.Append(" DISABLE");
                }
                else {
                    sql.Append(" ENABLE");
                }
                sql.Append(" ALL TRIGGERS");
                command.CommandText = sql.ToString();
                try {
                    command.ExecuteNonQuery();
                }
                catch (OracleException ex) {
                    if (this.ErrorEvent() != null) {
                        OracleErrorEventArgs args = new OracleErrorEventArgs(ex, -1, -1);
                        this.ErrorEvent().Invoke(this.Owner(), args);
                        if (args.IsHandled) {
                            return;
                        }
                    }
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Logging is switched only when OracleLoaderOptions.d is set.
        /// </summary>
        protected  void DisableLogging() {
            if (this.HasOption(OracleLoaderOptions.d)) {
                this.ToggleLogging(true);
            }
        }
        
        protected  void EnableLogging() {
            if (this.HasOption(OracleLoaderOptions.d)) {
                this.ToggleLogging(false);
            }
        }
        
        /// <summary>
        /// Runs ALTER TABLE name NOLOGGING or LOGGING, with the table name used as given. Error
        /// handling matches ToggleConstraints.
        /// </summary>
        private  void ToggleLogging(bool disable) {
            using (OracleCommand2 command = this.Connection().v()) {
                System.Text.StringBuilder sql = new System.Text.StringBuilder(128);
                sql.Append("ALTER TABLE ");
                sql.Append(this.TableName());
                if (disable) {
                    sql.Append(" NOLOGGING");
                }
                else {
                    sql.Append(" LOGGING");
                }
                command.CommandText = sql.ToString();
                try {
                    command.ExecuteNonQuery();
                }
                catch (OracleException ex) {
                    if (this.ErrorEvent() != null) {
                        OracleErrorEventArgs args = new OracleErrorEventArgs(ex, -1, -1);
                        this.ErrorEvent().Invoke(this.Owner(), args);
                        if (args.IsHandled) {
                            return;
                        }
                    }
                    throw;
                }
            }
        }
        
        protected  OracleLoader Owner() {
            return this.owner;
        }
        
        private  void SetOwner(OracleLoader value) {
            this.owner = value;
        }
        
        protected  OracleConnection Connection() {
            return this.connection;
        }
        
        private  void SetConnection(OracleConnection value) {
            this.connection = value;
        }
        
        protected  LoaderColumnSet Columns() {
            return this.columns;
        }
        
        private  void SetColumns(LoaderColumnSet value) {
            this.columns = value;
        }
        
        protected  string TableName() {
            return this.tableName;
        }
        
        private  void SetTableName(string value) {
            this.tableName = value;
        }
        
        protected  int RowCount() {
            return this.Owner().w();
        }
        
        /// <summary>
        /// A null batch size on the owner is returned as 0.
        /// </summary>
        protected  int BatchSize() {
            return this.Owner().BatchSize().GetValueOrDefault();
        }
        
        protected  void SetBatchSize(int value) {
            this.Owner().SetBatchSize(value);
        }
        
        protected  EventHandlerList EventHandlers() {
            return this.eventHandlers;
        }
        
        private  void SetEventHandlers(EventHandlerList value) {
            this.eventHandlers = value;
        }
        
        /// <summary>
        /// Returns the handler stored under OracleLoader.LoadCompletedEventKey, or null if none is
        /// registered. The Toggle methods pass each OracleException to it.
        /// </summary>
        protected  LoadCompletedHandler ErrorEvent() {
            return ((LoadCompletedHandler)(this.EventHandlers()[OracleLoader.LoadCompletedEventKey()]));
        }
        
        /// <summary>
        /// True only when every bit of option is set in the owner's Options, so a combined value
        /// needs all of its bits.
        /// </summary>
        protected  bool HasOption(OracleLoaderOptions option) {
            return ((this.Owner().Options() & option) 
                        == option);
        }
    }
    
    /// <summary>
    /// Holds a list of loader columns and an optional type description, which is parsed from
    /// ColumnList and cached.
    /// </summary>
    [ListBindableAttribute(false)]
    internal  class LoaderColumnSet : LoaderColumnCollectionBase {
        
        internal IntPtr nativeHandle;

        internal int elementCount;

        internal int index;

        internal HandleRef handleRef;
        
        private string columnList;
        
        private ObjectTypeInfo objectType;
        
        /// <summary>
        /// Changing the text clears the cached ObjectTypeInfo, so the next ParseColumns call parses
        /// it again. Setting the same text keeps the cache.
        /// </summary>
        internal string ColumnList {
            get {
                return this.columnList;
            }
            set {
                if ((this.columnList != value)) {
                    this.columnList = value;
                    this.objectType = null;
                }
            }
        }
        
        /// <summary>
        /// Returns the cached result if there is one. Otherwise it parses a non-empty ColumnList
        /// and caches the result. A null or empty list with nothing cached returns null.
        /// </summary>
        internal  ObjectTypeInfo ParseColumns(OracleConnection connection) {
            if ((this.objectType != null)) {
                return this.objectType;
            }
            if (((this.columnList != null) 
                        && (this.columnList != ""))) {
                this.objectType = ObjectTypeInfo.a(this.columnList, connection);
            }
            return this.objectType;
        }
        
        /// <summary>
        /// Casts the stored item to LoaderColumn, so an item of another type makes the getter throw
        /// InvalidCastException.
        /// </summary>
        public LoaderColumn this[int position] {
            get {
                return ((LoaderColumn)(this.List[position]));
            }
            set {
                this.List[position] = value;
            }
        }
        
        public LoaderColumn this[string name] {
            get {
                return ((LoaderColumn)(this.c(name)));
            }
            set {
                base.a(name, value);
            }
        }
        
        /// <summary>
        /// The shorter overloads fill in 0 for size, precision and scale and "" for the format,
        /// then call the full overload.
        /// </summary>
        public  int Add(string name, OracleDbType dbType) {
            return this.Add(name, dbType, 0, 0, 0, "");
        }
        
        public  int Add(string name, OracleDbType dbType, int size) {
            return this.Add(name, dbType, size, 0, 0, "");
        }
        
        public  int Add(string name, OracleDbType dbType, int precision, int scale) {
            return this.Add(name, dbType, 0, precision, scale, "");
        }
        
        /// <summary>
        /// Builds the column and returns whatever a(column) returns. A null format throws in the
        /// LoaderColumn constructor before anything is added.
        /// </summary>
        public  int Add(string name, OracleDbType dbType, int size, int precision, int scale, string format) {
            LoaderColumn column = new LoaderColumn(name, dbType, size, precision, scale, format);
            return this.a(column);
        }
    }

    /// <summary>
    /// Describes one target column: its Oracle type, format string and a lazily created nested
    /// column set. The overridden members i, a, j and b make size and precision depend on the type.
    /// </summary>
    [TypeConverterAttribute(typeof(ParameterDescriptorConverter))]
    internal  class LoaderColumn : LoaderColumnBase {
        
        private LoaderColumnSet nestedColumns;

        internal int position;

        private int ordinal;

        /// <summary>
        /// New columns default to VarChar with an empty format string.
        /// </summary>
        private OracleDbType dbType = OracleDbType.VarChar;

        private string formatString = string.Empty;
        
        public  LoaderColumn() : 
                base() {
        }
        
        public  LoaderColumn(string name, OracleDbType dbType) : 
                this(name, dbType, 0) {
        }
        
        public  LoaderColumn(string name, OracleDbType dbType, int size) : 
                this(name, dbType, size, 0, 0) {
        }
        
        public  LoaderColumn(string name, OracleDbType dbType, int size, int precision, int scale) : 
                this(name, dbType, size, precision, scale, string.Empty) {
        }
        
        /// <summary>
        /// The base class receives all four values, then size and precision are passed again
        /// through d and e. A null format throws ArgumentNullException after the base constructor
        /// has already run.
        /// </summary>
        public  LoaderColumn(string name, OracleDbType dbType, int size, int precision, int scale, string format) : 
                base(name, size, precision, scale) {

            this.dbType = OracleDbType.VarChar;
            this.formatString = string.Empty;
            if ((format == null)) {
                throw new ArgumentNullException();
            }
            this.d(size);
            this.dbType = dbType;
            this.e(precision);
            this.formatString = format;
        }
        
        /// <summary>
        /// Never returns null. The first read creates an empty LoaderColumnSet and keeps it.
        /// </summary>
        internal LoaderColumnSet NestedColumns {
            get {
                if ((this.nestedColumns != null)) {
                    return this.nestedColumns;
                }
                this.nestedColumns = new LoaderColumnSet();
                return this.nestedColumns;
            }
        }
        
        public OracleDbType DbType {
            get {
                return this.dbType;
            }
            set {
                this.dbType = value;
            }
        }
        
        /// <summary>
        /// Returns the base value only for Blob, Char, Clob, Raw and VarChar; every other type
        /// reports 0. For example, a Number column gives 0 whatever was stored.
        /// </summary>
        public  override int i() {
            switch (this.dbType) {
                case OracleDbType.Blob:
                case OracleDbType.Char:
                case OracleDbType.Clob:
                case OracleDbType.Raw:
                case OracleDbType.VarChar:
                    return base.i();
            }
            return 0;
        }
        
        /// <summary>
        /// Passes the value to base.d only for the same five types. For any other type the call is
        /// ignored.
        /// </summary>
        public  override void a(int value) {
            switch (this.dbType) {
                case OracleDbType.Blob:
                case OracleDbType.Char:
                case OracleDbType.Clob:
                case OracleDbType.Raw:
                case OracleDbType.VarChar:
                    base.d(value);
                    break;
            }
        }
        
        public  override int j() {
            return base.j();
        }
        
        /// <summary>
        /// Stores the value through base.e only for Double, Integer and Number, and ignores it for
        /// other types.
        /// </summary>
        public  override void b(int value) {
            if (((this.dbType == OracleDbType.Double) 
                        || ((this.dbType == OracleDbType.Integer) 
                        || (this.dbType == OracleDbType.Number)))) {
                base.e(value);
            }
        }
        
        public string FormatString {
            get {
                return this.formatString;
            }
            set {
                if ((this.formatString == null)) {
                    throw new System.ArgumentNullException();
                }
                this.formatString = value;
            }
        }
        
        /// <summary>
        /// Stored as the nested set's ColumnList. Setting a new name therefore clears that set's
        /// cached ObjectTypeInfo, and reading the name creates the nested set if it does not exist
        /// yet.
        /// </summary>
        public string DataTypeName {
            get {
                return this.NestedColumns.ColumnList;
            }
            set {
                this.NestedColumns.ColumnList = value;
            }
        }
        
        internal int Ordinal {
            get {
                return this.ordinal;
            }
            set {
                this.ordinal = value;
            }
        }
    }
}
