namespace Devart.Common.Web.Providers {
    using System;
    using System.Collections.Specialized;
    using System.Configuration.Provider;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Web;
    using System.Web.Configuration;
    using System.Web.SessionState;

    /// <summary>
    /// Session state store (sessionState mode="Custom") over the aspnet_sessions table: one row per
    /// session id and application, holding the serialized items, the expiry time and the lock.
    /// </summary>
    public abstract class DbSessionStateStore : SessionStateStoreProviderBase {

        private readonly string defaultName;
        private readonly string defaultDescription;
        private readonly DbProviderFactory provider;

        protected string connectionString;
        private string applicationName;
        private TimeSpan timeout = TimeSpan.FromMinutes(20);

        protected DbSessionStateStore(string defaultName, string defaultDescription, DbProviderFactory provider) {
            this.defaultName = defaultName;
            this.defaultDescription = defaultDescription;
            this.provider = provider;
        }

        public string ApplicationName {
            get { return applicationName; }
        }

        /// <summary>
        /// Reads connectionStringName/connectionString and applicationName; the session timeout is
        /// the sessionState section's.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config) {
            if (config == null)
                throw new ArgumentNullException("config");
            if (string.IsNullOrEmpty(name))
                name = defaultName;
            if (string.IsNullOrEmpty(config["description"])) {
                config.Remove("description");
                config.Add("description", defaultDescription);
            }
            base.Initialize(name, config);
            applicationName = ProviderConfigHelper.GetApplicationName(config);
            connectionString = ProviderConfigHelper.GetConnectionString(config);
            ProviderConfigHelper.EnsureNoUnrecognizedAttributes(config);
            SessionStateSection section = WebConfigurationManager.GetSection("system.web/sessionState") as SessionStateSection;
            if (section != null)
                timeout = section.Timeout;
        }

        public override void Dispose() {
        }

        /// <summary>
        /// Expired rows are removed when they are next read, so no expiry callback is raised.
        /// </summary>
        public override bool SetItemExpireCallback(SessionStateItemExpireCallback expireCallback) {
            return false;
        }

        public override void InitializeRequest(HttpContext context) {
        }

        public override void EndRequest(HttpContext context) {
        }

        public override SessionStateStoreData GetItem(HttpContext context, string id, out bool locked, out TimeSpan lockAge, out object lockId, out SessionStateActions actions) {
            return GetSessionStoreItem(false, context, id, out locked, out lockAge, out lockId, out actions);
        }

        public override SessionStateStoreData GetItemExclusive(HttpContext context, string id, out bool locked, out TimeSpan lockAge, out object lockId, out SessionStateActions actions) {
            return GetSessionStoreItem(true, context, id, out locked, out lockAge, out lockId, out actions);
        }

        public override void SetAndReleaseItemExclusive(HttpContext context, string id, SessionStateStoreData item, object lockId, bool newItem) {
            byte[] items = Serialize((SessionStateItemCollection)item.Items);
            DateTime now = DateTime.Now;
            DbConnection conn = OpenConnection();
            try {
                DbCommand cmd;
                if (newItem) {
                    // A stale row under the same id is replaced.
                    cmd = CreateCommand("DELETE FROM aspnet_sessions WHERE sessionid = :sessionid AND applicationname = :applicationname AND expires < :expires", conn);
                    AddKey(cmd, id);
                    cmd.Parameters.Add(CreateParameter("expires", DbType.DateTime, now));
                    cmd.ExecuteNonQuery();
                    cmd = CreateInsert(conn, id, now, item.Timeout, items, SessionStateActions.None);
                }
                else {
                    cmd = CreateCommand("UPDATE aspnet_sessions SET expires = :expires, sessionitems = :sessionitems, locked = :locked " +
                        "WHERE sessionid = :sessionid AND applicationname = :applicationname AND lockid = :lockid", conn);
                    cmd.Parameters.Add(CreateParameter("expires", DbType.DateTime, now.AddMinutes(item.Timeout)));
                    cmd.Parameters.Add(CreateParameter("sessionitems", DbType.Binary, items));
                    cmd.Parameters.Add(CreateParameter("locked", DbType.Int32, 0));
                    AddKey(cmd, id);
                    cmd.Parameters.Add(CreateParameter("lockid", DbType.Int32, lockId));
                }
                cmd.ExecuteNonQuery();
            }
            finally {
                conn.Close();
            }
        }

        public override void ReleaseItemExclusive(HttpContext context, string id, object lockId) {
            DbConnection conn = OpenConnection();
            try {
                DbCommand cmd = CreateCommand("UPDATE aspnet_sessions SET locked = :locked, expires = :expires " +
                    "WHERE sessionid = :sessionid AND applicationname = :applicationname AND lockid = :lockid", conn);
                cmd.Parameters.Add(CreateParameter("locked", DbType.Int32, 0));
                cmd.Parameters.Add(CreateParameter("expires", DbType.DateTime, DateTime.Now.Add(timeout)));
                AddKey(cmd, id);
                cmd.Parameters.Add(CreateParameter("lockid", DbType.Int32, lockId));
                cmd.ExecuteNonQuery();
            }
            finally {
                conn.Close();
            }
        }

        public override void RemoveItem(HttpContext context, string id, object lockId, SessionStateStoreData item) {
            DbConnection conn = OpenConnection();
            try {
                DbCommand cmd = CreateCommand("DELETE FROM aspnet_sessions WHERE sessionid = :sessionid AND applicationname = :applicationname AND lockid = :lockid", conn);
                AddKey(cmd, id);
                cmd.Parameters.Add(CreateParameter("lockid", DbType.Int32, lockId));
                cmd.ExecuteNonQuery();
            }
            finally {
                conn.Close();
            }
        }

        public override void ResetItemTimeout(HttpContext context, string id) {
            DbConnection conn = OpenConnection();
            try {
                DbCommand cmd = CreateCommand("UPDATE aspnet_sessions SET expires = :expires WHERE sessionid = :sessionid AND applicationname = :applicationname", conn);
                cmd.Parameters.Add(CreateParameter("expires", DbType.DateTime, DateTime.Now.Add(timeout)));
                AddKey(cmd, id);
                cmd.ExecuteNonQuery();
            }
            finally {
                conn.Close();
            }
        }

        public override SessionStateStoreData CreateNewStoreData(HttpContext context, int timeout) {
            return new SessionStateStoreData(new SessionStateItemCollection(), StaticObjects(context), timeout);
        }

        /// <summary>
        /// For cookieless sessions: an empty row flagged InitializeItem, so the first read starts
        /// from fresh data.
        /// </summary>
        public override void CreateUninitializedItem(HttpContext context, string id, int timeout) {
            DbConnection conn = OpenConnection();
            try {
                CreateInsert(conn, id, DateTime.Now, timeout, new byte[0], SessionStateActions.InitializeItem).ExecuteNonQuery();
            }
            finally {
                conn.Close();
            }
        }

        /// <summary>
        /// With lockRecord the row is locked first; a row already locked (by another request, for a
        /// plain read too) comes back with locked true and no data. An expired row is deleted and
        /// reads as missing. Locking a row gives it the next lock id.
        /// </summary>
        private SessionStateStoreData GetSessionStoreItem(bool lockRecord, HttpContext context, string id, out bool locked,
            out TimeSpan lockAge, out object lockId, out SessionStateActions actions) {
            SessionStateStoreData item = null;
            locked = false;
            lockAge = TimeSpan.Zero;
            lockId = null;
            actions = SessionStateActions.None;
            DateTime now = DateTime.Now;
            DbConnection conn = OpenConnection();
            try {
                DbCommand cmd;
                if (lockRecord) {
                    cmd = CreateCommand("UPDATE aspnet_sessions SET locked = :locked, lockdate = :lockdate " +
                        "WHERE sessionid = :sessionid AND applicationname = :applicationname AND locked = :unlocked AND expires > :expires", conn);
                    cmd.Parameters.Add(CreateParameter("locked", DbType.Int32, 1));
                    cmd.Parameters.Add(CreateParameter("lockdate", DbType.DateTime, now));
                    AddKey(cmd, id);
                    cmd.Parameters.Add(CreateParameter("unlocked", DbType.Int32, 0));
                    cmd.Parameters.Add(CreateParameter("expires", DbType.DateTime, now));
                    locked = cmd.ExecuteNonQuery() == 0;
                }

                cmd = CreateCommand("SELECT expires, sessionitems, lockid, lockdate, flags, timeout, locked FROM aspnet_sessions WHERE sessionid = :sessionid AND applicationname = :applicationname", conn);
                AddKey(cmd, id);
                bool found = false, expired = false;
                byte[] items = null;
                int itemTimeout = 0;
                using (IDataReader reader = cmd.ExecuteReader()) {
                    if (reader.Read()) {
                        if (Convert.ToDateTime(reader.GetValue(0)) < now) {
                            locked = false;
                            expired = true;
                        }
                        else {
                            found = true;
                            items = reader.GetValue(1) as byte[];
                            lockId = Convert.ToInt32(reader.GetValue(2));
                            lockAge = reader.IsDBNull(3) ? TimeSpan.Zero : now - Convert.ToDateTime(reader.GetValue(3));
                            actions = (SessionStateActions)Convert.ToInt32(reader.GetValue(4));
                            itemTimeout = Convert.ToInt32(reader.GetValue(5));
                            if (!lockRecord)
                                locked = Convert.ToInt32(reader.GetValue(6)) != 0;
                        }
                    }
                }
                if (expired) {
                    cmd = CreateCommand("DELETE FROM aspnet_sessions WHERE sessionid = :sessionid AND applicationname = :applicationname", conn);
                    AddKey(cmd, id);
                    cmd.ExecuteNonQuery();
                }
                if (!found)
                    locked = false;
                if (found && !locked) {
                    if (lockRecord)
                        lockId = (int)lockId + 1;
                    cmd = CreateCommand("UPDATE aspnet_sessions SET lockid = :lockid, flags = :flags WHERE sessionid = :sessionid AND applicationname = :applicationname", conn);
                    cmd.Parameters.Add(CreateParameter("lockid", DbType.Int32, lockId));
                    cmd.Parameters.Add(CreateParameter("flags", DbType.Int32, 0));
                    AddKey(cmd, id);
                    cmd.ExecuteNonQuery();
                    item = actions == SessionStateActions.InitializeItem
                        ? CreateNewStoreData(context, itemTimeout)
                        : Deserialize(context, items, itemTimeout);
                }
            }
            finally {
                conn.Close();
            }
            return item;
        }

        private DbCommand CreateInsert(DbConnection conn, string id, DateTime now, int minutes, byte[] items, SessionStateActions flags) {
            DbCommand cmd = CreateCommand("INSERT INTO aspnet_sessions (sessionid, applicationname, created, expires, lockdate, lockid, timeout, locked, sessionitems, flags) " +
                "VALUES (:sessionid, :applicationname, :created, :expires, :lockdate, :lockid, :timeout, :locked, :sessionitems, :flags)", conn);
            AddKey(cmd, id);
            cmd.Parameters.Add(CreateParameter("created", DbType.DateTime, now));
            cmd.Parameters.Add(CreateParameter("expires", DbType.DateTime, now.AddMinutes(minutes)));
            cmd.Parameters.Add(CreateParameter("lockdate", DbType.DateTime, now));
            cmd.Parameters.Add(CreateParameter("lockid", DbType.Int32, 0));
            cmd.Parameters.Add(CreateParameter("timeout", DbType.Int32, minutes));
            cmd.Parameters.Add(CreateParameter("locked", DbType.Int32, 0));
            cmd.Parameters.Add(CreateParameter("sessionitems", DbType.Binary, items));
            cmd.Parameters.Add(CreateParameter("flags", DbType.Int32, (int)flags));
            return cmd;
        }

        internal static byte[] Serialize(SessionStateItemCollection items) {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            if (items != null)
                items.Serialize(writer);
            writer.Flush();
            return stream.ToArray();
        }

        internal static SessionStateStoreData Deserialize(HttpContext context, byte[] serializedItems, int timeout) {
            SessionStateItemCollection items = new SessionStateItemCollection();
            if (serializedItems != null && serializedItems.Length > 0)
                items = SessionStateItemCollection.Deserialize(new BinaryReader(new MemoryStream(serializedItems)));
            return new SessionStateStoreData(items, StaticObjects(context), timeout);
        }

        private static HttpStaticObjectsCollection StaticObjects(HttpContext context) {
            return context == null ? new HttpStaticObjectsCollection() : SessionStateUtility.GetSessionStaticObjects(context);
        }

        private void AddKey(DbCommand cmd, string id) {
            cmd.Parameters.Add(CreateParameter("sessionid", DbType.String, id));
            cmd.Parameters.Add(CreateParameter("applicationname", DbType.String, applicationName));
        }

        private DbConnection OpenConnection() {
            DbConnection conn = provider.CreateConnection();
            conn.ConnectionString = connectionString;
            conn.Open();
            return conn;
        }

        private DbCommand CreateCommand(string commandText, DbConnection conn) {
            DbCommand cmd = provider.CreateCommand();
            cmd.Connection = conn;
            cmd.CommandText = commandText.Replace(":", GetParameterPlaceHolder());
            return cmd;
        }

        private DbParameter CreateParameter(string name, DbType dbType, object value) {
            DbParameter param = provider.CreateParameter();
            param.ParameterName = FormatParameterName(name);
            ApplyParameterInfo(param, dbType, value);
            return param;
        }

        protected virtual void ApplyParameterInfo(DbParameter parameter, DbType dbType, object value) {
            parameter.DbType = dbType;
            parameter.Value = value;
        }

        protected virtual string GetParameterPlaceHolder() {
            return ":";
        }

        protected virtual string FormatParameterName(string name) {
            return name;
        }
    }
}
