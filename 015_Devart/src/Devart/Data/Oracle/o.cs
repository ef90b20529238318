namespace Devart.Data.Oracle {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Text;
    
    using Devart.Common;
    
    /// <summary>
    /// Owns one native session pool. The handle is allocated before the create call because that
    /// call fills it. The pool name is only known once the create call returns.
    /// </summary>
    internal  class OracleSessionPool : IDisposable {
        
        private OciConnection connection;
        
        private HandleRef handle;
        
        private string poolName;
        
        public  OracleSessionPool(OciConnection connection, string connectString, string userName, string password, int minSessions, int maxSessions, int sessionIncrement, int timeout, bool waitForSession) {
            this.connection = connection;
            IntPtr handlePtr;
            this.connection.b(this.connection.m().OCIHandleAlloc(this.connection.n(), out handlePtr, 27u, 0u, 0u));
            this.handle = new HandleRef(this, handlePtr);
            // All three strings are encoded with the connection's encoding, and each byte array is
            // passed with the length returned alongside it.
            System.Text.Encoding encoding = connection.v();
            int connectStringLength;
            byte[] connectStringBytes = Devart.Common.StringUtil.a(encoding, connectString, out connectStringLength);
            int userNameLength;
            byte[] userNameBytes = Devart.Common.StringUtil.a(encoding, userName, out userNameLength);
            int passwordLength;
            byte[] passwordBytes = Devart.Common.StringUtil.a(encoding, password, out passwordLength);
            IntPtr poolNamePtr;
            int poolNameLength;
            // Callers must pass non-negative counts, because the casts to uint turn a value such
            // as -1 into 4294967295.
            this.connection.b(this.connection.m().OCISessionPoolCreate(this.connection.n(), this.connection.o(), this.handle, out poolNamePtr, out poolNameLength, connectStringBytes, (uint)connectStringLength, (uint)minSessions, (uint)maxSessions, (uint)sessionIncrement, userNameBytes, (uint)userNameLength, passwordBytes, (uint)passwordLength, 0u));
            // A timeout of zero or below leaves the pool's own setting untouched; only positive
            // values are written.
            if ((timeout > 0)) {
                this.connection.b(this.connection.m().OCIAttrSet(this.handle, 27, ref timeout, 0, 308, this.connection.o()));
            }
            // waitForSession true maps to 0 and false to 1. Unlike the timeout, this attribute is
            // written for every pool.
            int getMode = (waitForSession) ? 0 : 1;
            this.connection.b(this.connection.m().OCIAttrSet(this.handle, 27, ref getMode, 0, 309, this.connection.o()));
            // The name is read from the pointer and length the create call returned, decoded with
            // the same encoding as the inputs.
            this.poolName = NameUtil.b(poolNamePtr, poolNameLength, this.connection.v());
        }
        
        /// <summary>
        /// Destroys the pool through the handle allocated in the constructor.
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
    
    internal  class CloseReaderHandler : dc {
        
        internal const int CloseCode = 101;

        /// <summary>
        /// For code 101 (CloseCode) the sender is closed and false is returned without reaching the
        /// base handler. The sender must then be an OracleConnection, or the cast throws
        /// InvalidCastException. Every other code goes to the base unchanged.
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
    /// Token codes for script parsing. 3001–3025 are statement keywords and 5001 onward are client
    /// command words.
    /// </summary>
    internal class OracleSqlTokens {
        
        public static Hashtable SymbolTokens;
        
        public static Hashtable KeywordTokens;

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

        static OracleSqlTokens() {
            // Copies are taken so the additions below never change the shared base tables. The
            // Hashtable(IDictionary) constructor uses the default comparer, so lookups in these
            // copies match keys exactly, case included; every key added here is uppercase.
            OracleSqlTokens.SymbolTokens = new System.Collections.Hashtable(Devart.Common.Devart.Data.Oracle197064.SqlTokenCodes.SymbolTokens);
            OracleSqlTokens.KeywordTokens = new System.Collections.Hashtable(Devart.Common.Devart.Data.Oracle197064.SqlTokenCodes.KeywordTokens);
            // Hashtable.Add throws on a duplicate key, so no key added here may already be in the
            // base tables or appear twice. A clash fails this type initializer, and every later
            // use of the class then throws TypeInitializationException.
            OracleSqlTokens.SymbolTokens.Add("@", Start);
            // "@" shares Start (5040) with "STA" and "START", while "@@" gets its own RunScript
            // code.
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
            // Short forms map to the same code as the full word, so the parser need not tell them
            // apart. For example, "DESC" and "DESCRIBE" both give Describe (5016).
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
            OracleSqlTokens.KeywordTokens.Add("WHENEVER", Whenever);
            // EXIT and QUIT share one code.
            OracleSqlTokens.KeywordTokens.Add("EXIT", Exit);
            OracleSqlTokens.KeywordTokens.Add("QUIT", Exit);
        }
    }
    
}
