/*
 * Shared base for connection-based pipeline components. ProvideComponentProperties sets up one
 * runtime connection and three custom properties, including DesignObject, which holds the
 * component instance itself so design-time code can reach it. AcquireConnections checks that the
 * first runtime connection has a manager of the helper's category, opens its IDbConnection and
 * marks the component connected; ReleaseConnections hands the connection back. AcquireSchemaTable
 * caches the schema returned by a command, and FailoverCall reruns a delegate on transient errors,
 * reopening the connection and waiting longer each time. Adding or removing inputs and outputs is
 * refused.
 */
using System;
using System.Data;
using System.Threading;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;

namespace Devart.SSIS.Common
{
  public abstract class PipelineComponentBase : PipelineComponent
  {
    protected bool cancel;
    protected bool isConnected;
    protected IDbConnection connection;
    protected DataTable schema;

    /// <summary>
    /// Supplies the connection name and description, default retry settings, the accepted
    /// connection category, the display name and the transient-error test used below.
    /// </summary>
    internal abstract SsisComponentBase Helper
    {
      get;
    }

    /// <summary>
    /// A negative stored value is treated as 0.
    /// </summary>
    private int RetryCount
    {
      get {
        int count = (int)ComponentMetaData.CustomPropertyCollection["Retry Count"].Value;
        if (count >= 0)
          return count;
        return 0;
      }
    }

    /// <summary>
    /// Seconds between retries, scaled in FailoverCall; a negative stored value becomes 0.
    /// </summary>
    private int RetryInterval
    {
      get {
        int interval = (int)ComponentMetaData.CustomPropertyCollection["Retry Interval"].Value;
        if (interval >= 0)
          return interval;
        return 0;
      }
    }

    /// <summary>
    /// Clears all existing inputs, outputs, custom properties and connections first, so calling it
    /// again resets the component to this layout.
    /// </summary>
    public override void ProvideComponentProperties()
    {
      RemoveAllInputsOutputsAndCustomProperties();
      ComponentMetaData.RuntimeConnectionCollection.RemoveAll();

      IDTSRuntimeConnection100 conn = ComponentMetaData.RuntimeConnectionCollection.New();
      conn.Name = Helper.Description();
      conn.Description = Helper.ContactInfo();

      IDTSCustomProperty100 property = ComponentMetaData.CustomPropertyCollection.New();
      property.Name = "DesignObject";
      property.Value = this;
      // NOTBROWSABLE keeps the property out of the property grid.
      property.TypeConverter = "NOTBROWSABLE";

      property = ComponentMetaData.CustomPropertyCollection.New();
      property.Name = "Retry Count";
      property.Description = "Number of retries to call operation.";
      property.Value = Helper.DefaultRetryCount();

      property = ComponentMetaData.CustomPropertyCollection.New();
      property.Name = "Retry Interval";
      property.Description = "Waiting second before next retry.";
      property.Value = Helper.DefaultRetryInterval();
    }

    /// <summary>
    /// Points DesignObject at this instance; if the property is missing, the exception is ignored.
    /// </summary>
    public override void Initialize()
    {
      base.Initialize();
      try {
        ComponentMetaData.CustomPropertyCollection["DesignObject"].Value = this;
      } catch {
      }
    }

    /// <summary>
    /// Uses only the first runtime connection. Each failure is reported with FireError and then
    /// thrown, so both the package events and the caller see it; when no manager is assigned, the
    /// message names the missing connection as the helper's display name plus "Connection".
    /// </summary>
    public override void AcquireConnections(object transaction)
    {
      if (ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager != null) {
        Microsoft.SqlServer.Dts.Runtime.Wrapper.IDTSConnectionManager100 cm = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
        ConnectionManager manager = DtsConvert.GetWrapper(cm);

        // The manager's creation name must equal the helper's category name exactly.
        if (manager.CreationName != Helper.CategoryName()) {
          ComponentMetaData.FireError(0, ComponentMetaData.Name, SsisComponentBase.FormatMessage("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", manager.CreationName, Helper.CategoryName()), "", 0, out cancel);
          throw new Exception(SsisComponentBase.FormatMessage("Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.", manager.CreationName, Helper.CategoryName()));
        }

        try {
          // A result that is not an IDbConnection becomes null, fails at Open, and is reported
          // through the general error message below.
          connection = cm.AcquireConnection(transaction) as IDbConnection;
          connection.Open();
        } catch (Exception ex) {
          ComponentMetaData.FireError(0, ComponentMetaData.Name, SsisComponentBase.FormatMessage("An error occurred with the following error message: \"{0}\"", ex.Message), "", 0, out cancel);
          throw new Exception(SsisComponentBase.FormatMessage("An error occurred with the following error message: \"{0}\"", ex.Message));
        }

        isConnected = true;
        return;
      }

      ComponentMetaData.FireError(0, ComponentMetaData.Name, SsisComponentBase.FormatMessage("A connection manager has not been assigned to the {0}.", string.Format("{0}Connection", Helper.DisplayName())), "", 0, out cancel);
      throw new Exception(SsisComponentBase.FormatMessage("A connection manager has not been assigned to the {0}.", string.Format("{0}Connection", Helper.DisplayName())));
    }

    /// <summary>
    /// Returns the connection to the manager only when one is still assigned, but clears the local
    /// state in every case, so isConnected is false afterwards.
    /// </summary>
    public override void ReleaseConnections()
    {
      Microsoft.SqlServer.Dts.Runtime.Wrapper.IDTSConnectionManager100 cm = ComponentMetaData.RuntimeConnectionCollection[0].ConnectionManager;
      if (cm != null) {
        cm.ReleaseConnection(connection);
      }
      connection = null;
      isConnected = false;
    }

    /// <summary>
    /// Sets the metadata version to the CurrentVersion of this class's DtsPipelineComponent
    /// attribute; no properties are migrated.
    /// </summary>
    public override void PerformUpgrade(int pipelineVersion)
    {
      DtsPipelineComponentAttribute attribute = (DtsPipelineComponentAttribute)Attribute.GetCustomAttribute(GetType(), typeof(DtsPipelineComponentAttribute), false);
      int currentVersion = attribute.CurrentVersion;
      ComponentMetaData.Version = currentVersion;
    }

    /// <summary>
    /// All four insert and delete overrides throw the same HRESULT, so the input and output layout
    /// cannot be changed from outside.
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

    /// <summary>
    /// Formats only when arguments are given, so a message containing braces passes through
    /// untouched without them.
    /// </summary>
    protected void OnError(string msg, params object[] args)
    {
      if (args.Length > 0)
        msg = string.Format(msg, args);

      bool cancelled;
      ComponentMetaData.FireError(0, ComponentMetaData.Name, msg, string.Empty, 0, out cancelled);
    }

    protected void OnWarning(string msg, params object[] args)
    {
      if (args.Length > 0)
        msg = string.Format(msg, args);

      ComponentMetaData.FireWarning(0, ComponentMetaData.Name, msg, string.Empty, 0);
    }

    /// <summary>
    /// Runs the command with SchemaOnly so no rows are read, and caches the schema table; later
    /// calls return at once unless useCache is false. On failure the cached schema is left as it
    /// was, and the error is reported and thrown.
    /// </summary>
    protected virtual void AcquireSchemaTable(string CommandText, bool useCache = true)
    {
      if (useCache && schema != null)
        return;

      if (connection == null) {
        OnError("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
        throw new InvalidOperationException("An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.");
      }

      IDbCommand command = connection.CreateCommand();
      command.CommandText = CommandText;
      IDataReader reader = null;
      try {
        try {
          reader = command.ExecuteReader(CommandBehavior.SchemaOnly);
          schema = reader.GetSchemaTable();
        } catch (Exception ex) {
          OnError("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message);
          throw new InvalidOperationException(SsisComponentBase.FormatMessage("Failed to get the schema from data source. Detailed error messages are: {0}", ex.Message));
        }
      } finally {
        // The reader is closed whether reading the schema succeeded or not.
        if (reader != null && !reader.IsClosed)
          reader.Close();
      }
    }

    /// <summary>
    /// Runs call on an open connection. A non-transient error is rethrown at once; a transient one
    /// is rethrown once the attempt count reaches RetryCount. After the n-th failure the wait is
    /// RetryInterval*(n+1) seconds: with RetryCount 3 and interval 2 it tries, waits 4 s, tries,
    /// waits 6 s, tries, then throws. With RetryCount 0 or 1 the first transient error is rethrown.
    /// </summary>
    protected T FailoverCall<T>(Func<T> call)
    {
      bool retry = false;
      int attempt = 0;

      while (true) {
        if (retry) {
          retry = false;
          try {
            // Closing first, with errors ignored, makes the next pass reopen the connection before
            // calling again.
            connection.Close();
          } catch {
          }
          Thread.Sleep(RetryInterval * 1000 * (attempt + 1));
        }

        try {
          if (connection.State != ConnectionState.Open)
            connection.Open();
          return call();
        } catch (Exception ex) {
          if (!Helper.IsTransientError(ex))
            throw;

          retry = true;
          attempt++;
          if (attempt >= RetryCount)
            throw;
        }
      }
    }
  }
}
