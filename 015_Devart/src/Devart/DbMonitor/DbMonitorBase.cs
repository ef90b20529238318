using System;
using System.ComponentModel;
using System.Data;
using System.Threading;
using Devart.DbMonitor;

namespace Devart.Common
{
    /// <summary>
    /// Turns the provider's trace calls into DbMonitor events and sends them through a
    /// ServerConnection to the listener at Host:Port.
    /// </summary>
    public abstract class MetaDataProvider : Component
    {
        private readonly ServerConnection server = new ServerConnection();
        private int lastObjectId;

        public string Host
        {
            get { return server.Host; }
            set { server.Host = value; }
        }

        public int Port
        {
            get { return server.Port; }
            set { server.Port = value; }
        }

        protected abstract string GetProviderName();

        protected virtual bool HasExtendedTracing() => false;

        protected virtual void GetParameterInfo(IDbDataParameter parameter, out string parameterName, out string typeName, out string valueText, out string directionText)
        {
            parameterName = parameter.ParameterName;
            typeName = parameter.DbType.ToString();
            valueText = parameter.Value == null || parameter.Value is DBNull ? "null" : parameter.Value.ToString();
            directionText = parameter.Direction.ToString();
        }

        /// <summary>
        /// Connects and announces this client when activated; announces its end and disconnects when not.
        /// </summary>
        protected void ApplyActive(bool value)
        {
            if (value && !server.Connect())
                return;
            ClientEvent clientEvent = HasExtendedTracing() ? new ExtendedClientEvent { Detail = GetProviderName() } : new ClientEvent();
            clientEvent.EventType = value ? MonitorClientEventType.Started : MonitorClientEventType.Finished;
            clientEvent.ClientName = AppDomain.CurrentDomain.FriendlyName;
            Send(clientEvent);
            if (!value)
                server.Disconnect();
        }

        private void Send(MonitorEvent monitorEvent)
        {
            if (server.IsConnected || server.Connect())
                lock (server)
                    server.Transmit(monitorEvent);
        }

        private QueryMessage Send(DbMonitorEventType kind, MonitorTracePoint point, string text, IDbConnection connection, IDbCommand command)
        {
            QueryMessage message = new QueryMessage();
            message.Code = (int)point;
            message.ObjectId = Interlocked.Increment(ref lastObjectId);
            message.ConnectionId = connection == null ? 0 : connection.GetHashCode();
            message.Kind = kind;
            message.Text = text;
            message.Database = connection?.Database;
            if (command != null)
                foreach (IDbDataParameter parameter in command.Parameters)
                {
                    ParameterItem row = new ParameterItem();
                    GetParameterInfo(parameter, out row.Name, out row.DbType, out row.Value, out row.Direction);
                    message.Rows.Add(row);
                }
            Send(message);
            return message;
        }

        internal static void TraceEvent(MetaDataProvider provider, MonitorTracePoint point, object value)
        {
            provider?.Send(DbMonitorEventType.Custom, point, Convert.ToString(value), null, null);
        }

        internal static void TraceEvent(MetaDataProvider provider, MonitorTracePoint point, string description, object value)
        {
            provider?.Send(DbMonitorEventType.Custom, point, description, value as IDbConnection, null);
        }

        internal static void TraceCommand(MetaDataProvider provider, MonitorTracePoint point, IDbCommand command, string text, int rowsAffected)
        {
            QueryMessage query = provider?.Send(DbMonitorEventType.Execute, point, text, command.Connection, command);
            if (query != null && point == MonitorTracePoint.AfterEvent)
                provider.Send(new ResultMessage { ParentId = query.ObjectId, ConnectionId = query.ConnectionId, Text = rowsAffected + " row(s) affected" });
        }

        internal static void TraceCommandText(MetaDataProvider provider, MonitorTracePoint point, IDbCommand command, string text)
        {
            provider?.Send(DbMonitorEventType.Execute, point, text, command.Connection, command);
        }

        internal static void TraceException(MetaDataProvider provider, Exception exception, object sender)
        {
            provider?.Send(DbMonitorEventType.Error, MonitorTracePoint.AfterEvent, exception.Message, sender as IDbConnection ?? (sender as IDbCommand)?.Connection, sender as IDbCommand);
        }

        internal static void TraceConnectionOpened(MetaDataProvider provider, MonitorTracePoint point, IDbConnection connection)
        {
            provider?.Send(DbMonitorEventType.OpenConnection, point, "Open connection", connection, null);
        }

        internal static void TraceConnectionClosed(MetaDataProvider provider, MonitorTracePoint point, IDbConnection connection)
        {
            provider?.Send(DbMonitorEventType.Disconnect, point, "Close connection", connection, null);
        }

        internal static void TraceConnectionDisposed(MetaDataProvider provider, MonitorTracePoint point, IDbConnection connection)
        {
            provider?.Send(DbMonitorEventType.Disconnect, point, "Dispose connection", connection, null);
        }

        internal static void TraceConnectionChanged(MetaDataProvider provider, MonitorTracePoint point, IDbConnection connection)
        {
            provider?.Send(DbMonitorEventType.Custom, point, "Change connection", connection, null);
        }

        internal static void TraceConnectionStarted(MetaDataProvider provider, MonitorTracePoint point, IDbConnection connection)
        {
            provider?.Send(DbMonitorEventType.OpenConnection, point, "Start connection", connection, null);
        }

        internal static void TraceConnection(MetaDataProvider provider, MonitorTracePoint point, IDbConnection connection)
        {
            provider?.Send(DbMonitorEventType.OpenConnection, point, "Connection", connection, null);
        }
    }

    /// <summary>
    /// Monitor component: only an active monitor sends; IsActive/SetActive are its Active state.
    /// </summary>
    public abstract class DbMonitorBase : MetaDataProvider
    {
        public abstract bool IsActive();

        public abstract void SetActive(bool value);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                SetActive(false);
            base.Dispose(disposing);
        }
    }
}
