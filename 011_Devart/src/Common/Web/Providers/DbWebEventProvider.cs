namespace Devart.Common.Web.Providers {
    using System;
    using System.Collections.Specialized;
    using System.Data;
    using System.Data.Common;
    using System.Web.Management;

    /// <summary>
    /// Health-monitoring provider that writes each web event as a row of aspnet_webevent_events.
    /// With buffer="true" events are written in batches as the buffer mode flushes them.
    /// </summary>
    public abstract class DbWebEventProvider : BufferedWebEventProvider {

        protected string connectionString;

        /// <summary>
        /// Subclasses supply the connection type; the connection string is set here.
        /// </summary>
        protected abstract DbConnection CreateConnection();

        /// <summary>
        /// Called with the insert command once its parameters are added, for provider-specific
        /// parameter types.
        /// </summary>
        protected virtual void InitializeParams(DbCommand command) {
        }

        /// <summary>
        /// Longer event details are cut to this length.
        /// </summary>
        protected virtual int MaxDetailsLength {
            get { return 4000; }
        }

        public override void Initialize(string name, NameValueCollection config) {
            if (config == null)
                throw new ArgumentNullException("config");
            if (string.IsNullOrEmpty(name))
                name = "DbWebEventProvider";
            connectionString = ProviderConfigHelper.GetConnectionString(config);
            // The base reads and removes buffer, bufferMode and description.
            base.Initialize(name, config);
            ProviderConfigHelper.EnsureNoUnrecognizedAttributes(config);
        }

        public override void ProcessEvent(WebBaseEvent eventRaised) {
            if (UseBuffering)
                base.ProcessEvent(eventRaised);
            else
                WriteEvents(new WebBaseEventCollection(new WebBaseEvent[] { eventRaised }));
        }

        public override void ProcessEventFlush(WebEventBufferFlushInfo flushInfo) {
            WriteEvents(flushInfo.Events);
        }

        public override void Shutdown() {
            Flush();
        }

        private void WriteEvents(WebBaseEventCollection events) {
            DbConnection conn = CreateConnection();
            conn.ConnectionString = connectionString;
            conn.Open();
            try {
                foreach (WebBaseEvent e in events) {
                    DbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "INSERT INTO aspnet_webevent_events (eventid, eventtimeutc, eventtime, eventtype, eventsequence, eventoccurrence, " +
                        "eventcode, eventdetailcode, message, applicationpath, applicationvirtualpath, machinename, requesturl, exceptiontype, details) " +
                        "VALUES (:EventId, :EventTimeUtc, :EventTime, :EventType, :EventSequence, :EventOccurrence, :EventCode, :EventDetailCode, " +
                        ":Message, :ApplicationPath, :ApplicationVirtualPath, :MachineName, :RequestUrl, :ExceptionType, :Details)";
                    WebRequestEvent requestEvent = e as WebRequestEvent;
                    WebBaseErrorEvent errorEvent = e as WebBaseErrorEvent;
                    string details = e.ToString();
                    if (details.Length > MaxDetailsLength)
                        details = details.Substring(0, MaxDetailsLength);
                    AddParameter(cmd, "EventId", DbType.String, e.EventID.ToString("N"));
                    AddParameter(cmd, "EventTimeUtc", DbType.DateTime, e.EventTimeUtc);
                    AddParameter(cmd, "EventTime", DbType.DateTime, e.EventTime);
                    AddParameter(cmd, "EventType", DbType.String, e.GetType().ToString());
                    AddParameter(cmd, "EventSequence", DbType.Int64, e.EventSequence);
                    AddParameter(cmd, "EventOccurrence", DbType.Int64, e.EventOccurrence);
                    AddParameter(cmd, "EventCode", DbType.Int32, e.EventCode);
                    AddParameter(cmd, "EventDetailCode", DbType.Int32, e.EventDetailCode);
                    AddParameter(cmd, "Message", DbType.String, e.Message);
                    AddParameter(cmd, "ApplicationPath", DbType.String, WebBaseEvent.ApplicationInformation.ApplicationPath);
                    AddParameter(cmd, "ApplicationVirtualPath", DbType.String, WebBaseEvent.ApplicationInformation.ApplicationVirtualPath);
                    AddParameter(cmd, "MachineName", DbType.String, WebBaseEvent.ApplicationInformation.MachineName);
                    AddParameter(cmd, "RequestUrl", DbType.String, requestEvent != null ? requestEvent.RequestInformation.RequestUrl : null);
                    AddParameter(cmd, "ExceptionType", DbType.String, errorEvent != null && errorEvent.ErrorException != null ? errorEvent.ErrorException.GetType().ToString() : null);
                    AddParameter(cmd, "Details", DbType.String, details);
                    InitializeParams(cmd);
                    cmd.ExecuteNonQuery();
                }
            }
            finally {
                conn.Close();
            }
        }

        private static void AddParameter(DbCommand cmd, string name, DbType dbType, object value) {
            DbParameter p = cmd.CreateParameter();
            p.ParameterName = name;
            p.DbType = dbType;
            p.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(p);
        }
    }
}
