namespace Devart.Data.Oracle {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Text;
    
    using Devart.Common;
    
    /// <summary>
    /// Passed to the progress handler; the handler sets Abort to stop the load.
    /// </summary>
    public class ProgressEventArgs : EventArgs {
        
        private int count;
        
        private bool abort;
        
        /// <summary>
        /// Count is fixed here, since its setter is private.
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
    /// Base for direct-path loaders. The constraint, index, trigger and logging toggles come in
    /// Disable/Enable pairs gated by the same option, so a subclass that calls both ends of a pair
    /// gets either both or neither.
    /// </summary>
    internal abstract class DirectPathLoaderBase {
        
        /// <summary>
        /// Counts Flush calls since the last progress notification, not rows.
        /// </summary>
        private int rowsSinceNotify;

        private OracleLoader owner;

        private OracleConnection connection;

        private OracleLoaderColumnCollection columns;

        private string tableName;
        
        private EventHandlerList eventHandlers;

        public abstract void Initialize();
        
        public abstract void Finish();
        
        public abstract void SetDirectPath(bool value);
        
        protected abstract void OnAborted();
        
        protected abstract bool IsColumnSupported(OracleLoaderColumn column);
        
        public abstract void SetValue(int index, int value, OracleLoaderColumnCollection columnSet);
        
        public abstract void SetValue(int index, double value, OracleLoaderColumnCollection columnSet);
        
        public abstract void SetValue(int index, OracleNumber value, OracleLoaderColumnCollection columnSet);
        
        public abstract void SetValue(int index, string value, OracleLoaderColumnCollection columnSet);

        public abstract void SetValue(int index, DateTime value, OracleLoaderColumnCollection columnSet);
        
        public abstract void SetValue(int index, OracleTimeStamp value, OracleLoaderColumnCollection columnSet);
        
        public abstract void SetObjectValue(int index, object value, OracleLoaderColumnCollection columnSet);

        public abstract void SetObject(int index, ObjectValue value, OracleLoaderColumnCollection columnSet);

        public abstract void SetValueOrNull(int index, object value, OracleLoaderColumnCollection columnSet);

        protected abstract void FlushRows();

        /// <summary>
        /// The owner's connection, columns and table name are read once here, so replacing them on
        /// the owner later is not seen by this instance. An empty table name also throws
        /// ArgumentNullException, not ArgumentException.
        /// </summary>
        protected  DirectPathLoaderBase(OracleLoader owner, EventHandlerList eventHandlers) {

            if ((owner == null)) {
                throw new ArgumentNullException("owner");
            }
            if ((owner.Connection == null)) {
                throw new ArgumentNullException("connection");
            }
            if ((owner.Columns == null)) {
                throw new ArgumentNullException("columns");
            }
            if (string.IsNullOrEmpty(owner.TableName)) {
                throw new ArgumentNullException("tableName");
            }
            this.SetOwner(owner);
            this.SetConnection(owner.Connection);
            this.SetColumns(owner.Columns);
            this.SetTableName(owner.TableName);
            this.SetEventHandlers(eventHandlers);
        }
        
        /// <summary>
        /// Every column is checked before throwing, so one exception lists all unsupported columns.
        /// </summary>
        public  void ValidateColumns() {
            List<OracleLoaderColumn> unsupported = new List<OracleLoaderColumn>();
            
            foreach (OracleLoaderColumn column in this.Columns()) {
                if (!this.IsColumnSupported(column)) {
                    unsupported.Add(column);
                }
            }
            
            if ((unsupported.Count > 0)) {
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                // With one bad column the message reads "Table 'T' contains field 'A' (X) with a
                // data type that is not supported by OracleLoader."
                builder.AppendFormat("Table \'{0}\' contains field", this.TableName());
                if ((unsupported.Count > 1)) {
                    builder.Append("s");
                }
                // Distinct type names, not the column count, choose the wording at the end, so two
                // columns of one type still get the singular form.
                List<string> typeNames = new List<string>();
                
                for (int i = 0; (i < unsupported.Count); i = (i + 1)) {

                    OracleLoaderColumn column = unsupported[i];
                    builder.AppendFormat(" \'{0}\' ({1})", column.Name, column.DataTypeName);
                    if ((i < (unsupported.Count - 1))) {
                        builder.Append(",");
                    }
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
        
        public  void SetNull(int index, OracleLoaderColumnCollection columnSet) {
            this.SetValueOrNull(index, null, columnSet);
        }
        
        /// <summary>
        /// Rows are sent before progress is reported, so a load canceled from the handler still
        /// leaves this flush's rows sent.
        /// </summary>
        public  void Flush() {
            this.FlushRows();
            this.NotifyProgress();
        }
        
        /// <summary>
        /// Does nothing when NotifyAfter is zero or negative. With NotifyAfter 3, the handler runs
        /// on the 3rd and 6th Flush, each time with Count 3.
        /// </summary>
        private  void NotifyProgress() {
            if ((this.Owner().NotifyAfter > 0)) {
                this.rowsSinceNotify = (this.rowsSinceNotify + 1);
                // With no handler registered the counter keeps growing. The first handler call
                // afterwards reports the whole count, for example 7 rather than 3.
                if (((this.rowsSinceNotify >= this.Owner().NotifyAfter)
                            && (this.NotifyHandler() != null))) {
                    ProgressEventArgs args = new ProgressEventArgs(this.rowsSinceNotify);
                    // The reset happens before the handler runs, so a handler that throws still
                    // restarts the count.
                    this.rowsSinceNotify = 0;
                    this.NotifyHandler().Invoke(this.Owner(), args);
                    if (args.Abort) {
                        // OnAborted runs first. If it throws, that exception propagates instead of
                        // the OperationCanceledException.
                        this.OnAborted();
                        throw new System.OperationCanceledException("OracleLoader operation aborted.");
                    }
                }
            }
        }
        
        /// <summary>
        /// Null when no handler is registered under the key.
        /// </summary>
        private  LoadNotifyHandler NotifyHandler() {
            return ((LoadNotifyHandler)(this.EventHandlers()[OracleLoader.NotifyEventKey]));
        }
        
        /// <summary>
        /// Runs unless option j is set. This is the reverse of the other toggles, which run only
        /// when their option is set.
        /// </summary>
        protected  virtual void DisableConstraints() {
            if (!this.HasOption(OracleLoaderOptions.KeepConstraints)) {
                this.ToggleConstraints(true);
            }
        }
        
        protected  virtual void EnableConstraints() {
            if (!this.HasOption(OracleLoaderOptions.KeepConstraints)) {
                this.ToggleConstraints(false);
            }
        }
        
        /// <summary>
        /// Builds one PL/SQL block that loops over the matching constraints and alters each through
        /// DBMS_UTILITY.EXEC_DDL_STATEMENT.
        /// </summary>
        private  void ToggleConstraints(bool disable) {
            using (OracleCommand command = this.Connection().CreateCommand()) {
                // "HR.EMP" gives schema "HR" and table "EMP", each passed through StoredName. Only
                // a two-part name sets a schema.
                string[] parts = this.TableName().Split(new char[] { '.', }, StringSplitOptions.RemoveEmptyEntries);
                string table = StoredName(parts[0]);
                string schema = default(string);
                if ((parts.Length == 2)) {
                    schema = table;
                    table = StoredName(parts[1]);
                }
                System.Text.StringBuilder sql = new System.Text.StringBuilder(1024);
                sql.Append("BEGIN\n");
                sql.Append("  FOR c IN\n");
                sql.Append("  (");
                // Foreign-key part. With both KeepForeignKeys and KeepSelfReferencingForeignKeys set it is skipped. With neither set, every
                // foreign key of the table is taken. With only KeepSelfReferencingForeignKeys set, it takes keys pointing at
                // other tables; with only KeepForeignKeys set, keys pointing back at the table itself.
                if ((!this.HasOption(OracleLoaderOptions.KeepForeignKeys) 
                            || !this.HasOption(OracleLoaderOptions.KeepSelfReferencingForeignKeys))) {
                    sql.Append("SELECT c.owner, c.table_name, c.constraint_name, c.constraint_type\n");
                    // r is the referenced constraint, joined so the filters below can test which
                    // table a key points at.
                    sql.Append("   FROM user_constraints c, user_constraints r\n");
                    sql.Append("   WHERE c.constraint_type = \'R\'\n");
                    if (!string.IsNullOrEmpty(schema)) {
                        sql.Append(("   AND c.r_owner = \'" + (EscapeLiteral(schema) + "\'\n")));
                    }
                    sql.Append("   AND r.owner = c.r_owner\n");
                    sql.Append("   AND c.r_constraint_name = r.constraint_name\n");
                    sql.Append(("   AND c.table_name = \'" + (EscapeLiteral(table) + "\'\n")));
                    if ((!this.HasOption(OracleLoaderOptions.KeepForeignKeys) 
                                && this.HasOption(OracleLoaderOptions.KeepSelfReferencingForeignKeys))) {
                        sql.Append(("   AND r.table_name <> \'" + (EscapeLiteral(table) + "\'\n")));
                    }
                    else if ((this.HasOption(OracleLoaderOptions.KeepForeignKeys) 
                                && !this.HasOption(OracleLoaderOptions.KeepSelfReferencingForeignKeys))) {
                        sql.Append(("   AND r.table_name = \'" + (EscapeLiteral(table) + "\'\n")));
                    }
                    // Foreign keys are picked only while in the opposite state, so a second
                    // disable finds none to alter.
                    if (disable) {
                        sql.Append("   AND c.status = \'ENABLED\'\n");
                    }
                    else {
                        sql.Append("   AND c.status = \'DISABLED\'\n");
                    }
                    // UNION ALL is added only when the primary-key part follows.
                    if (!this.HasOption(OracleLoaderOptions.KeepPrimaryKeys)) {
                        sql.Append("   UNION ALL\n");
                    }
                }
                // Primary-key part, skipped when KeepPrimaryKeys is set.
                if (!this.HasOption(OracleLoaderOptions.KeepPrimaryKeys)) {
                    sql.Append("   SELECT c.owner, c.table_name, c.constraint_name, c.constraint_type\n");
                    sql.Append("   FROM user_constraints c\n");
                    sql.Append("   WHERE c.constraint_type = \'P\'\n");
                    if (!string.IsNullOrEmpty(schema)) {
                        sql.Append(("   AND c.owner = \'" + (EscapeLiteral(schema) + "\'\n")));
                    }
                    sql.Append(("   AND c.table_name = \'" + (EscapeLiteral(table) + "\'\n")));
                }
                // constraint_type is column 4, and 'R' sorts after 'P'. Disabling therefore takes
                // foreign keys before the primary key, and enabling restores the primary key
                // first, so each foreign key is handled while the key it may reference is enabled.
                if (disable) {
                    sql.Append("   ORDER BY 4 DESC)\n");
                }
                else {
                    sql.Append("   ORDER BY 4 ASC)\n");
                }
                sql.Append("  LOOP\n");
                // Owner, table and constraint names are wrapped in double quotes, so they are used
                // exactly as stored in the dictionary, case included.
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
                    if ((this.ErrorEvent() != null)) {
                        OracleLoaderErrorEventArgs args = new OracleLoaderErrorEventArgs(ex, -1, -1);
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
        /// Runs only when option e is set.
        /// </summary>
        protected  void DisableIndexes() {
            if (this.HasOption(OracleLoaderOptions.DisableIndexes)) {
                this.ToggleIndexes(true);
            }
        }
        
        protected  void EnableIndexes() {
            if (this.HasOption(OracleLoaderOptions.DisableIndexes)) {
                this.ToggleIndexes(false);
            }
        }
        
        /// <summary>
        /// Marks each index of the table UNUSABLE to disable it and REBUILDs it to enable it.
        /// Errors are handled as in ToggleConstraints.
        /// </summary>
        private  void ToggleIndexes(bool disable) {
            using (OracleCommand command = this.Connection().CreateCommand()) {
                string schema;
                string table;
                this.SplitTableName(out schema, out table);
                System.Text.StringBuilder sql = new System.Text.StringBuilder(1024);
                sql.Append("DECLARE\n");
                sql.Append("  CURSOR table_indexes IS\n");
                sql.Append("    SELECT * FROM ");
                // With a schema, the query reads SYS.ALL_INDEXES filtered by owner and qualifies
                // each index with its owner. Without one, it reads USER_INDEXES, which lists only
                // the session user's indexes, and uses the bare index name.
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
                        OracleLoaderErrorEventArgs args = new OracleLoaderErrorEventArgs(ex, -1, -1);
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
        /// Doubles single quotes so a name fits inside a SQL string literal; O'NEIL becomes
        /// O''NEIL. Null stays null.
        /// </summary>
        /// <summary>A name part as the dictionary stores it: a quoted part as written, an unquoted one in upper case.</summary>
        private static string StoredName(string part) {
            return OracleUtils.UnQuote(NameUtil.NormalizeName(part));
        }
        
        private static string EscapeLiteral(string value) {
            return (value == null) ? null : value.Replace("\'", "\'\'");
        }
        
        /// <summary>
        /// Splits the name the same way as ToggleConstraints, but schema is null rather than empty
        /// for a one-part name.
        /// </summary>
        protected  void SplitTableName(out string schema, out string table) {
            string[] parts = this.TableName().Split(new char[] { '.', }, StringSplitOptions.RemoveEmptyEntries);
            table = StoredName(parts[0]);
            schema = null;
            if ((parts.Length == 2)) {
                schema = table;
                table = StoredName(parts[1]);
            }
        }
        
        /// <summary>
        /// Runs only when option f is set.
        /// </summary>
        protected  void DisableTriggers() {
            if (this.HasOption(OracleLoaderOptions.DisableTriggers)) {
                this.ToggleTriggers(true);
            }
        }
        
        protected  void EnableTriggers() {
            if (this.HasOption(OracleLoaderOptions.DisableTriggers)) {
                this.ToggleTriggers(false);
            }
        }
        
        /// <summary>
        /// Uses the table name exactly as the caller gave it, quoting and case included, unlike the
        /// split and escaped form used for constraints and indexes.
        /// </summary>
        private  void ToggleTriggers(bool disable) {
            using (OracleCommand command = this.Connection().CreateCommand()) {
                System.Text.StringBuilder sql = new System.Text.StringBuilder(128);
                sql.Append("ALTER TABLE ");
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
                        OracleLoaderErrorEventArgs args = new OracleLoaderErrorEventArgs(ex, -1, -1);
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
        /// Runs only when option d is set.
        /// </summary>
        protected  void DisableLogging() {
            if (this.HasOption(OracleLoaderOptions.NoLogging)) {
                this.ToggleLogging(true);
            }
        }
        
        protected  void EnableLogging() {
            if (this.HasOption(OracleLoaderOptions.NoLogging)) {
                this.ToggleLogging(false);
            }
        }
        
        /// <summary>
        /// As in ToggleTriggers, the table name goes into the statement as given.
        /// </summary>
        private  void ToggleLogging(bool disable) {
            using (OracleCommand command = this.Connection().CreateCommand()) {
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
                        OracleLoaderErrorEventArgs args = new OracleLoaderErrorEventArgs(ex, -1, -1);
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
        
        protected  OracleLoaderColumnCollection Columns() {
            return this.columns;
        }
        
        private  void SetColumns(OracleLoaderColumnCollection value) {
            this.columns = value;
        }
        
        protected  string TableName() {
            return this.tableName;
        }
        
        private  void SetTableName(string value) {
            this.tableName = value;
        }
        
        protected  int RowCount() {
            return this.Owner().BufferSize;
        }
        
        /// <summary>
        /// A null batch size reads as 0.
        /// </summary>
        protected  int BatchSize() {
            return this.Owner().BatchSize.GetValueOrDefault();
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
        
        protected  OracleLoaderErrorEventHandler ErrorEvent() {
            return ((OracleLoaderErrorEventHandler)(this.EventHandlers()[OracleLoader.LoadCompletedEventKey]));
        }
        
        /// <summary>
        /// True only when every bit of option is set in the owner's options; an option value of 0
        /// always matches.
        /// </summary>
        protected  bool HasOption(OracleLoaderOptions option) {
            return ((this.Owner().Options & option) 
                        == option);
        }
    }
    
    [ListBindableAttribute(false)]
    public class OracleLoaderColumnCollection : LoaderColumnCollectionBase {
        
        internal IntPtr nativeHandle;

        internal int elementCount;

        internal int index;

        internal HandleRef handleRef;
        
        private string columnList;
        
        private ObjectTypeInfo objectType;
        
        /// <summary>
        /// Changing the list drops the cached parse, so the next ParseColumns call rebuilds it.
        /// Assigning the same value keeps the cache.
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
        /// Returns the cached result when there is one. A null or empty list yields null, and
        /// because null is never cached the check repeats on each call.
        /// </summary>
        internal  ObjectTypeInfo ParseColumns(OracleConnection connection) {
            if ((this.objectType != null)) {
                return this.objectType;
            }
            if (((this.columnList != null) 
                        && (this.columnList != ""))) {
                string owner;
                string name;
                IdentifierHelper.SplitQualifiedName(this.columnList, out owner, out name, true);
                this.objectType = ObjectTypeInfo.Create(owner, name, connection.GetInternalConnection());
            }
            return this.objectType;
        }
        
        public OracleLoaderColumn this[int position] {
            get {
                return ((OracleLoaderColumn)(this.List[position]));
            }
            set {
                this.List[position] = value;
            }
        }
        
        public OracleLoaderColumn this[string name] {
            get {
                return ((OracleLoaderColumn)(this.Find(name)));
            }
            set {
                base.Replace(name, value);
            }
        }
        
        /// <summary>
        /// These overloads pass 0 for unset size, precision and scale and an empty format.
        /// OracleLoaderColumn accepts an empty format but throws on null.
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
        
        public  int Add(string name, OracleDbType dbType, int size, int precision, int scale, string format) {
            OracleLoaderColumn column = new OracleLoaderColumn(name, dbType, size, precision, scale, format);
            return base.Add(column);
        }
    }

    [TypeConverterAttribute(typeof(ParameterDescriptorConverter))]
    public class OracleLoaderColumn : LoaderColumnBase {
        
        private OracleLoaderColumnCollection nestedColumns;

        internal int position;

        private int ordinal;

        private OracleDbType dbType = OracleDbType.VarChar;

        private string formatString = string.Empty;
        
        public  OracleLoaderColumn() : 
                base() {
        }
        
        public  OracleLoaderColumn(string name, OracleDbType dbType) : 
                this(name, dbType, 0) {
        }
        
        public  OracleLoaderColumn(string name, OracleDbType dbType, int size) : 
                this(name, dbType, size, 0, 0) {
        }
        
        public  OracleLoaderColumn(string name, OracleDbType dbType, int size, int precision, int scale) : 
                this(name, dbType, size, precision, scale, string.Empty) {
        }
        
        /// <summary>
        /// OracleLoaderColumn does not override d or e, so size and precision are stored here whatever
        /// the type. The type filters in a and b apply only to later changes.
        /// </summary>
        public  OracleLoaderColumn(string name, OracleDbType dbType, int size, int precision, int scale, string format) : 
                base(name, size, precision, scale) {

            this.dbType = OracleDbType.VarChar;
            this.formatString = string.Empty;
            // A null format throws ArgumentNullException with no parameter name; an empty string
            // is accepted.
            if ((format == null)) {
                throw new ArgumentNullException();
            }
            this.SetMaxSize(size);
            this.dbType = dbType;
            this.SetPrecision(precision);
            this.formatString = format;
        }
        
        /// <summary>
        /// Created on first read, so this never returns null. Reading DataTypeName also creates it.
        /// </summary>
        internal OracleLoaderColumnCollection NestedColumns {
            get {
                if ((this.nestedColumns != null)) {
                    return this.nestedColumns;
                }
                this.nestedColumns = new OracleLoaderColumnCollection();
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
        /// Returns the base value only for Blob, Char, Clob, Raw and VarChar. Any other type
        /// reports 0, even if a value was stored.
        /// </summary>
        /// <summary>Kept only for the sized types (BLOB, CHAR, CLOB, RAW, VARCHAR2); 0 for the others.</summary>
        public override int Size {
            get {
                switch (this.dbType) {
                    case OracleDbType.Blob:
                    case OracleDbType.Char:
                    case OracleDbType.Clob:
                    case OracleDbType.Raw:
                    case OracleDbType.VarChar:
                        return base.Size;
                }
                return 0;
            }
            set {
                switch (this.dbType) {
                    case OracleDbType.Blob:
                    case OracleDbType.Char:
                    case OracleDbType.Clob:
                    case OracleDbType.Raw:
                    case OracleDbType.VarChar:
                        base.SetMaxSize(value);
                        break;
                }
            }
        }
        
        /// <summary>Set only for the numeric types (BINARY_DOUBLE, INTEGER, NUMBER).</summary>
        public override int Precision {
            get {
                return base.Precision;
            }
            set {
                if (((this.dbType == OracleDbType.Double) 
                            || ((this.dbType == OracleDbType.Integer) 
                            || (this.dbType == OracleDbType.Number)))) {
                    base.SetPrecision(value);
                }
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
        /// Stored as the nested set's ColumnList, so assigning it clears that set's cached parse
        /// result.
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
