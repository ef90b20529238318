/*
 * Base class for the SSIS pipeline components, built around one runtime connection and a
 * ComponentBase helper supplied by each subclass. ProvideComponentProperties creates the
 * connection slot and the "DesignObject", "Retry Count" and "Retry Interval" custom properties,
 * and Initialize stores the instance in "DesignObject" again so design-time code can reach it.
 * AcquireConnections checks the connection manager's provider and opens the shared connection.
 * AcquireSchemaTable and FailoverCall then use that connection, and ReleaseConnections returns it.
 * Inputs and outputs cannot be inserted or deleted.
 */
using System;
using System.Data;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Common
{
    public abstract class PipelineComponentBase : PipelineComponent
    {
        /// <summary>
        /// Reads "Retry Count" and clamps negative values to 0. In FailoverCall it caps the number
        /// of attempts; with 0 or 1 there is a single attempt.
        /// </summary>
        private int RetryCount
        {
            get
            {
                int value = (Int32)ComponentMetaData.CustomPropertyCollection["Retry Count"].Value;
                if (value >= 0)
                    return value;
                return 0;
            }
        }

        /// <summary>
        /// A value in seconds, clamped at 0; FailoverCall multiplies it by the attempt number so
        /// the wait grows.
        /// </summary>
        private int RetryInterval
        {
            get
            {
                int value = (Int32)ComponentMetaData.CustomPropertyCollection["Retry Interval"].Value;
                if (value >= 0)
                    return value;
                return 0;
            }
        }

        public override void ProvideComponentProperties()
        {
            // Starts from empty metadata so repeated calls do not pile up properties or connection
            // slots. Exactly one runtime connection is then created, which AcquireConnections and
            // ReleaseConnections address as index 0.
            RemoveAllInputsOutputsAndCustomProperties();
            ComponentMetaData.RuntimeConnectionCollection.RemoveAll();

            IDTSRuntimeConnection100 runtimeConnection = ComponentMetaData.RuntimeConnectionCollection.New();
            runtimeConnection.Name = Helper.ComponentName;
            runtimeConnection.Description = Helper.ConnectionTypeName;

            IDTSCustomProperty100 designObject = ComponentMetaData.CustomPropertyCollection.New();
            designObject.Name = "DesignObject";
            designObject.Value = this;
            // The property holds the live component object and is hidden from browsing;
            // ComponentUtils.GetHelper and TablesListConverter read it back.
            designObject.TypeConverter = "NOTBROWSABLE";

            IDTSCustomProperty100 retryCount = ComponentMetaData.CustomPropertyCollection.New();
            retryCount.Name = "Retry Count";
            retryCount.Description = "Number of retries to call operation.";
            retryCount.Value = Helper.DefaultRetryCount;

            IDTSCustomProperty100 retryInterval = ComponentMetaData.CustomPropertyCollection.New();
            retryInterval.Name = "Retry Interval";
            retryInterval.Description = "Waiting second before next retry.";
            retryInterval.Value = Helper.DefaultRetryInterval;
        }

        public override void Initialize()
        {
            base.Initialize();
            // Errors from setting the property, such as the property not existing, are ignored.
            try
            {
                ComponentMetaData.CustomPropertyCollection["DesignObject"].Value = this;
            }
            catch
            {
            }
        }

        public override void AcquireConnections(object transaction)
        {
            if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager != null)
            {
                IDTSConnectionManager100 connManager = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
                Microsoft.SqlServer.Dts.Runtime.ConnectionManager cm = Microsoft.SqlServer.Dts.Runtime.DtsConvert.GetWrapper(connManager);
                // The manager's CreationName must equal the helper's provider name; a mismatch is
                // reported through FireError and then thrown.
                if (cm.CreationName != Helper.ProviderName)
                {
                    ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", cm.CreationName, Helper.ProviderName), "", 0, out cancel);
                    throw new Exception(ComponentBase.FormatMessage("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", cm.CreationName, Helper.ProviderName));
                }

                try
                {
                    // The acquired object is cast with "as" and then opened. Any failure here,
                    // including a null from the cast, is reported and rethrown as a plain
                    // Exception carrying the original message.
                    connection = connManager.AcquireConnection(transaction) as IDbConnection;
                    connection.Open();
                }
                catch (Exception ex)
                {
                    ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("An error occurred with the following error message: \"{0}\"", ex.Message), "", 0, out cancel);
                    throw new Exception(ComponentBase.FormatMessage("An error occurred with the following error message: \"{0}\"", ex.Message));
                }

                isConnected = true;
            }
            else
            {
                ComponentMetaData.FireError(0, ComponentMetaData.Name, ComponentBase.FormatMessage("A connection manager has not been assigned to the {0}.", string.Format("{0}Connection", Helper.EditorCaption)), "", 0, out cancel);
                throw new Exception(ComponentBase.FormatMessage("A connection manager has not been assigned to the {0}.", string.Format("{0}Connection", Helper.EditorCaption)));
            }
        }
        /// <summary>
        /// Releases through the same slot-0 manager, then clears connection and isConnected even
        /// when no manager is assigned.
        /// </summary>
        public override void ReleaseConnections()
        {
            IDTSConnectionManager100 connManager = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
            if (connManager != null)
            {
                connManager.ReleaseConnection(connection);
            }
            connection = null;
            isConnected = false;
        }

        public override void PerformUpgrade(int pipelineVersion)
        {
            // Only stamps the metadata with the CurrentVersion from the class's
            // DtsPipelineComponentAttribute; no properties or columns are migrated.
            int newComponentVersion = ((DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(this.GetType(), typeof(DtsPipelineComponentAttribute), false)).CurrentVersion;
            ComponentMetaData.Version = newComponentVersion;
        }

        /// <summary>
        /// All four insert and delete overrides throw the same HRESULT exception, so the
        /// component's inputs and outputs cannot be changed this way.
        /// </summary>
        public override IDTSInput100 InsertInput(DTSInsertPlacement insertPlacement, int inputID)
        {
            throw new PipelineComponentHResultException(-1071611889);
        }

        public override IDTSOutput100 InsertOutput(DTSInsertPlacement insertPlacement, int outputID)
        {
            throw new PipelineComponentHResultException(-1071611889);
        }

        public override void DeleteInput(int inputID)
        {
            throw new PipelineComponentHResultException(-1071611889);
        }

        public override void DeleteOutput(int outputID)
        {
            throw new PipelineComponentHResultException(-1071611889);
        }

        protected void OnError(string msg, params object[] args)
        {
            // Formats only when arguments are given, so a message with literal braces can be
            // passed with no args; for example, OnError("{0}") reports "{0}" unchanged.
            if (args.Length > 0)
                msg = string.Format(msg, args);
            bool cancel;
            ComponentMetaData.FireError(0, ComponentMetaData.Name, msg, string.Empty, 0, out cancel);
        }

        protected void OnWarning(string msg, params object[] args)
        {
            if (args.Length > 0)
                msg = string.Format(msg, args);
            ComponentMetaData.FireWarning(0, ComponentMetaData.Name, msg, string.Empty, 0);
        }

        /// <summary>
        /// Fills the schema field from a SchemaOnly execution of CommandText. With useCache true
        /// and a schema already loaded, it returns at once even if CommandText differs; useCache
        /// false forces a new query.
        /// </summary>
        protected virtual void AcquireSchemaTable(string CommandText, bool useCache = true)
        {
            if (useCache && schema != null)
                return;

            if (connection == null)
            {
                OnError("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
                throw new InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
            }

            IDbCommand selectCommand = connection.CreateCommand();
            selectCommand.CommandText = CommandText;
            IDataReader reader = null;

            try
            {
                reader = selectCommand.ExecuteReader(CommandBehavior.SchemaOnly);
                schema = reader.GetSchemaTable();
            }
            catch (Exception ex)
            {
                OnError("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message);
                throw new InvalidOperationException(ComponentBase.FormatMessage("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message));
            }
            finally
            {
                // The reader is closed whether reading the schema succeeded or failed.
                if (reader != null && !reader.IsClosed)
                    reader.Close();
            }
        }

        /// <summary>
        /// Runs call on the shared connection, reopening it if needed, and retries only errors that
        /// Helper.IsTransientError accepts; other errors are rethrown at once. After each transient
        /// failure the connection is closed and the loop waits RetryInterval * 1000 * (retries + 1)
        /// ms. Example with Retry Count 3 and Retry Interval 2: failure 1 waits 4000 ms, failure 2
        /// waits 6000 ms, and failure 3 reaches the count and is rethrown, for three calls in all.
        /// </summary>
        protected T FailoverCall<T>(Func<T> call)
        {
            bool failover = false;
            int retries = 0;

            while (true)
            {
                if (failover)
                {
                    failover = false;
                    try
                    {
                        // Close errors are ignored; the next pass reopens the connection.
                        connection.Close();
                    }
                    catch { }

                    System.Threading.Thread.Sleep(RetryInterval * 1000 * (retries + 1));
                }
                try
                {
                    if (connection.State != ConnectionState.Open)
                        connection.Open();
                    return call();
                }
                catch (Exception ex)
                {
                    if (!Helper.IsTransientError(ex))
                        throw;
                    failover = true;
                    retries++;
                    if (retries >= RetryCount)
                        throw;
                }
            }
        }

        /// <summary>
        /// The helper supplied by each subclass gives the names, defaults, provider name and
        /// transient-error test used throughout this class.
        /// </summary>
        internal abstract ComponentBase Helper { get; }

        protected bool cancel;
        protected bool isConnected;
        protected IDbConnection connection;
        /// <summary>
        /// Cache filled by AcquireSchemaTable and reused while useCache is true.
        /// </summary>
        protected DataTable schema;
    }
}
