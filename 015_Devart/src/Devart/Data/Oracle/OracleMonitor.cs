using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Devart.Common;

namespace Devart.Data.Oracle
{
    [Designer("Devart.Data.Oracle.Design.OracleMonitorDesigner, Devart.Data.Oracle.Design")]
    [ResourceDescription("DbMonitor_Description")]
    [ToolboxItem(true)]
    public class OracleMonitor : DbMonitorBase
    {
        /// <summary>
        /// Held through a WeakReference, so this static slot alone does not keep a monitor alive.
        /// Because the slot is static, at most one monitor is current in the application domain.
        /// </summary>
        private static WeakReference currentMonitor;
        [SpecialName]
        internal static OracleMonitor GetCurrent()
        {
            return (OracleMonitor)currentMonitor?.Target;
        }

        [SpecialName]
        internal static void SetCurrent(OracleMonitor value)
        {
            currentMonitor = value == null ? null : new WeakReference(value);
        }
        /// <summary>
        /// Gets a value indicating whether the monitor is currently active.
        /// </summary>
        /// <value>True if the monitor is currently active; otherwise, false.</value> 
        [SpecialName]
        public override bool IsActive()
        {
            // Reference comparison: only the instance stored in the slot reports itself active.
            return (object)GetCurrent() == (object)this;
        }

        /// <summary>
        /// Sets a value indicating whether the monitor is currently active.
        /// </summary>
        /// <value>True if the monitor is currently active; otherwise, false.</value> 
        [SpecialName]
        public override void SetActive(bool value)
        {
            // Acts only when the requested state differs from the current one, so repeated calls
            // do nothing. ApplyActive runs before the slot changes; if it throws, the slot keeps
            // its previous monitor.
            if ((object)GetCurrent() == (object)this != value)
            {
                this.ApplyActive(value);
                // Deactivating clears the slot rather than restoring an earlier monitor.
                SetCurrent((!value ? null : this));
            }
        }

        /// <summary>
        /// Gets the name of the database access provider to use when 
        /// a data source only distinctly identifies an access provider.
        /// </summary>
        [SpecialName]
        protected override string GetProviderName()
        {
            return "dotConnect for Oracle";
        }

        ///  <summary>
        /// Prepares parameter values to be traced.
        ///  </summary>
        protected override void GetParameterInfo(IDbDataParameter parameter, out string parameterName, out string typeName, out string valueText, out string directionText)
        {
            // The base fills every output first, and only typeName is replaced afterwards.
            base.GetParameterInfo(parameter, out parameterName, out typeName, out valueText, out directionText);
            // The parameter must be an OracleParameter; otherwise the cast throws
            // InvalidCastException.
            OracleParameter oracleParameter = (OracleParameter)parameter;
            // Reports the Oracle-specific type name in place of the one the base produced.
            typeName = oracleParameter.OracleDbType.ToString();
        }

        /// <summary>
        /// Traces a single value.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="value"></param>
        internal static void TraceEvent(MonitorTracePoint point, object value)
        {
            // Each trace helper resolves the current monitor at call time and passes whatever
            // GetCurrent returns, including when none is active, to the matching MetaDataProvider
            // method.
            MetaDataProvider.TraceEvent((MetaDataProvider)GetCurrent(), point, value);
        }

        /// <summary>
        /// Traces a text query with its parameters and affected rows number.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="command"></param>
        /// <param name="text"></param>
        /// <param name="rowsAffected"></param>
        internal static void TraceCommand(MonitorTracePoint point, IDbCommand command, string text, int rowsAffected)
        {
            MetaDataProvider.TraceCommand((MetaDataProvider)GetCurrent(), point, command, text, rowsAffected);
        }

        /// <summary>
        /// Traces a text query with its parameters.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="command"></param>
        /// <param name="text"></param>
        internal static void TraceCommandText(MonitorTracePoint point, IDbCommand command, string text)
        {
            MetaDataProvider.TraceCommandText((MetaDataProvider)GetCurrent(), point, command, text);
        }

        /// <summary>
        /// Traces an exception.
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="sender"></param>
        internal static void TraceException(Exception exception, object sender)
        {
            MetaDataProvider.TraceException((MetaDataProvider)GetCurrent(), exception, sender);
        }

        /// <summary>
        /// Traces a connection event.
        /// </summary>
        /// <param name="point">ID of the trace message.</param>
        /// <param name="connection">The connection that invokes the method.</param>
        internal static void TraceConnectionOpened(MonitorTracePoint point, IDbConnection connection)
        {
            MetaDataProvider.TraceConnectionOpened((MetaDataProvider)GetCurrent(), point, connection);
        }

        /// <summary>
        /// Traces a connection event.
        /// </summary>
        /// <param name="point">ID of the trace message.</param>
        /// <param name="connection">The connection that invokes the method.</param>
        internal static void TraceConnectionClosed(MonitorTracePoint point, IDbConnection connection)
        {
            MetaDataProvider.TraceConnectionClosed((MetaDataProvider)GetCurrent(), point, connection);
        }

        /// <summary>
        /// Traces a connection event.
        /// </summary>
        /// <param name="point">ID of the trace message.</param>
        /// <param name="connection">The connection that invokes the method.</param>
        internal static void TraceConnectionDisposed(MonitorTracePoint point, IDbConnection connection)
        {
            MetaDataProvider.TraceConnectionDisposed((MetaDataProvider)GetCurrent(), point, connection);
        }

        /// <summary>
        /// Traces a connection event.
        /// </summary>
        /// <param name="point">ID of the trace message.</param>
        /// <param name="connection">The connection that invokes the method.</param>
        internal static void TraceConnectionChanged(MonitorTracePoint point, IDbConnection connection)
        {
            MetaDataProvider.TraceConnectionChanged((MetaDataProvider)GetCurrent(), point, connection);
        }

        /// <summary>
        /// Traces a connection event.
        /// </summary>
        /// <param name="point">ID of the trace message.</param>
        /// <param name="connection">The connection that invokes the method.</param>
        internal static void TraceConnectionStarted(MonitorTracePoint point, IDbConnection connection)
        {
            MetaDataProvider.TraceConnectionStarted((MetaDataProvider)GetCurrent(), point, connection);
        }

        /// <summary>
        /// Traces a connection event.
        /// </summary>
        /// <param name="point">ID of the trace message.</param>
        /// <param name="connection">The connection that invokes the method.</param>
        internal static void TraceConnection(MonitorTracePoint point, IDbConnection connection)
        {
            MetaDataProvider.TraceConnection((MetaDataProvider)GetCurrent(), point, connection);
        }

        /// <summary>
        /// Traces the startup of the database.
        /// </summary>
        /// <param name="point">ID of the trace message.</param>
        /// <param name="connection">The connection that invokes the method.</param>
        internal static void TraceStartupDatabase(MonitorTracePoint point, OracleConnection connection)
        {
            // Startup and shutdown have no dedicated trace method. They go through TraceEvent with
            // a fixed description and the connection as the value.
            MetaDataProvider.TraceEvent((MetaDataProvider)GetCurrent(), point, "Startup database", (object)connection);
        }

        /// <summary>
        /// Traces the shutdown of the database.
        /// </summary>
        /// <param name="point">ID of the trace message.</param>
        /// <param name="connection">The connection that invokes the method.</param>
        internal static void TraceShutdownDatabase(MonitorTracePoint point, OracleConnection connection)
        {
            MetaDataProvider.TraceEvent((MetaDataProvider)GetCurrent(), point, "Shutdown database", (object)connection);
        }

        [SpecialName]
        protected override bool HasExtendedTracing()
        {
            // Returns true for every instance.
            return true;
        }
    }
}
