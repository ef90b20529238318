using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Data;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Adds tracing information to diagnose the effect and/or performance of applications that access an Oracle database.
  /// </summary>
  [Designer("Devart.Data.Oracle.Design.OracleTraceDesigner, Devart.Data.Oracle.Design")]
  [ToolboxItem(true)]
  [ResourceDescription("OracleTrace_Description")]
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleTraceSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [DesignTimeVisible(true)]
  public partial class OracleTrace : Component
  {
    #region Constants

    /// <summary>Specifies that the server's dump file size setting is left unchanged.</summary>
    public const int DefaultDumpFileSize = 0;

    /// <summary>Specifies that no limits are set for trace files.</summary>
    public const int UnlimitedDumpFileSize = -1;

    private const string TraceFileNameTemplate = "{SID}_ora_{SPID}{_TRACEID}.trc";

    #endregion

    #region Fields

    private OracleConnection connection;
    private bool tracing;
    private PlsqlTraceLevel plsqlTraceLevel;
    private int dumpFileSize;
    private TraceFlags traceFlags;
    private bool serializeConnection;
    private TraceOptions traceOptions = TraceOptions.TimedStatistics;
    private bool timedStatistics = true;
    private string traceFileIdentifier = "";

    #endregion
    #region Constructors, destructors, finalizers, and members override

    /// <summary>
    /// Initializes a new instance of the <b>OracleTrace</b> class.
    /// </summary>
    public OracleTrace()
    {
      serializeConnection = false;
    }

    private bool ShouldSerializeConnection()
    {
      return serializeConnection || Connection != null;
    }

    /// <summary>
    /// Initializes a new instance of the <b>OracleTrace</b> class with connection object to an Oracle database.
    /// </summary>
    /// <param name="connection">The OracleConnection object.</param>
    public OracleTrace(OracleConnection connection)
    {
      Connection = connection;
    }

    /// <summary>
    ///  Stops tracing and releases the unmanaged resources
    /// </summary>
    /// <param name="disposing">
    /// Specifies whether managed objects should be disposed.
    /// </param>
    protected override void Dispose(bool disposing)
    {
      Close();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Stops the SQL trace and detaches this OracleTrace object from the OracleConnection. A closed
    /// session's trace ended with it, so only an open connection is told to stop (Dispose also runs
    /// from the finalizer, after the connection may be gone).
    /// </summary>
    private void Close()
    {
      try
      {
        if ((traceFlags & TraceFlags.Sql) == TraceFlags.Sql && connection != null && connection.State == ConnectionState.Open)
          DisableTrace();
      }
      finally
      {
        Connection = null;
      }
    }

    #endregion
    #region Methods

    /// <summary>
    /// Starts the trace session.
    /// </summary>
    public void EnableTrace()
    {
      CheckConnection();
      if (traceOptions == 0)
        return;

      int traceEvent = 0;
      if ((traceOptions & TraceOptions.LogBinds) != 0)
        traceEvent = 4;
      if ((traceOptions & TraceOptions.LogWaits) != 0)
        traceEvent |= 8;
      if (traceEvent == 0)
        traceEvent = 1;

      if ((traceOptions & TraceOptions.TimedStatistics) != 0)
        SetTimedStatistics(timedStatistics);

      SetTraceFileIdentifier();
      SetMaxDumpFileSize(dumpFileSize);

      new OracleCommand("ALTER SESSION SET EVENTS '10046 trace name context forever, level " + traceEvent.ToString() + "'", connection).ExecuteNonQuery();

      traceFlags |= TraceFlags.Sql;
      tracing = traceFlags == (TraceFlags.Sql | TraceFlags.Plsql);
    }

    /// <summary>
    /// Stops the trace session.
    /// </summary>
    public void DisableTrace()
    {
      CheckConnection();
      new OracleCommand("ALTER SESSION SET EVENTS '10046 trace name context off'", connection).ExecuteNonQuery();
      traceFlags &= ~TraceFlags.Sql;
      tracing = false;
    }

    /// <summary>
    /// Returns the connection's trace file name.
    /// </summary>
    public string GetTraceFileName()
    {
      CheckConnection();

      string spid = string.Empty;
      string traceId = string.Empty;

      OracleCommand cmd = new OracleCommand(
        "SELECT a.spid, a.traceid FROM v$process a, v$session b WHERE a.addr = b.paddr AND b.sid = userenv('sid')", connection);
      using (OracleDataReader reader = cmd.ExecuteReader())
      {
        if (reader.Read())
        {
          spid = reader.GetString(0);
          traceId = reader.GetValue(1) as string;
          if (traceId == null)
            traceId = "";
        }
      }

      cmd.CommandText = "SELECT value FROM v$parameter WHERE name = 'instance_name'";
      string instanceName = (string)cmd.ExecuteScalar();

      cmd.CommandText = "SELECT value FROM v$parameter WHERE name = 'user_dump_dest'";
      string dumpDirectory = (string)cmd.ExecuteScalar();

      string fileNameFormat = OracleTrace.TraceFileNameTemplate.Replace("{SID}", "{0}");
      fileNameFormat = fileNameFormat.Replace("{SPID}", "{1}");
      if (traceId != "")
        fileNameFormat = fileNameFormat.Replace("{_TRACEID}", "_{2}");
      else
        fileNameFormat = fileNameFormat.Replace("{_TRACEID}", "{2}");
      return dumpDirectory + @"\" + string.Format(fileNameFormat, instanceName.ToLower(CultureInfo.InvariantCulture), spid, traceId.ToLower(CultureInfo.InvariantCulture));
    }

    private void SetTimedStatistics(bool enabled)
    {
      CheckConnection();
      string sql;
      if (enabled)
        sql = "ALTER SESSION SET timed_statistics = TRUE";
      else
        sql = "ALTER SESSION SET timed_statistics = FALSE";
      new OracleCommand(sql, connection).ExecuteNonQuery();
    }

    private void SetTraceFileIdentifier()
    {
      CheckConnection();
      if (traceFileIdentifier != null && traceFileIdentifier != string.Empty)
        new OracleCommand("ALTER session SET TRACEFILE_IDENTIFIER = '" + traceFileIdentifier.Replace("'", "''") + "'", connection).ExecuteNonQuery();
    }

    private void SetMaxDumpFileSize(int size)
    {
      if (size != DefaultDumpFileSize)
      {
        CheckConnection();
        string sql;
        if (size == OracleTrace.UnlimitedDumpFileSize)
          sql = "ALTER SESSION SET max_dump_file_size = UNLIMITED";
        else
          sql = "ALTER SESSION SET max_dump_file_size = " + size.ToString();
        new OracleCommand(sql, connection).ExecuteNonQuery();
      }
    }

    #endregion
    #region Properties

    /// <summary>
    /// Gets or sets a value that specifies OracleConnection on which this OracleTrace is acting
    /// </summary>
    public OracleConnection Connection
    {
      get { return connection; }
      set
      {
        if (connection != value)
        {
          if (connection != null)
            connection.Trace = null;

          connection = value;
          if (connection != null)
          {
            connection.Trace = this;
            connection.StateChange += OnConnectionStateChange;
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets a boolean value that specifies whether trace session is active
    /// If there is no connection the exception is raised.
    /// </summary>
    public bool Tracing
    {
      get { return tracing; }
      set
      {
        if (tracing != value)
        {
          if (connection == null)
            throw new Exception("Connection property has not been initialized.");

          if (connection.State != ConnectionState.Open)
          {
            tracing = value;
            return;
          }

          if (value)
            StartTracing();
          else
            StopTracing();
        }
      }
    }

    private void OnConnectionStateChange(object sender, StateChangeEventArgs e)
    {
      if (e.CurrentState == ConnectionState.Open && tracing)
      {
        try
        {
          StartTracing();
        }
        catch
        {
          tracing = false;
        }
      }
    }

    internal void StartTracing()
    {
      EnableTrace();
      EnablePlsqlTrace();
    }

    internal void StopTracing()
    {
      DisableTrace();
      DisablePlsqlTrace();
    }

    /// <summary>
    /// Gets or sets the operations which are traced.
    /// </summary>
    public TraceOptions TraceOptions
    {
      get { return traceOptions; }
      set { traceOptions = value; }
    }

    /// <summary>
    /// Gets or sets the maximum size of trace dump files.
    /// </summary>
    public int DumpFileSize
    {
      get { return dumpFileSize; }
      set { dumpFileSize = value; }
    }

    /// <summary>
    /// Gets or sets the string that is included in the trace file name.
    /// </summary>
    public string TraceFileIdentifier
    {
      get { return traceFileIdentifier; }
      set { traceFileIdentifier = value; }
    }

    /// <summary>
    /// Gets the state of tracing.
    /// </summary>
    public TraceFlags TraceFlags
    {
      get { return traceFlags; }
    }

    /// <summary>
    /// Gets or sets the trace level used for PL/SQL tracing.
    /// </summary>
    public PlsqlTraceLevel PlsqlTraceLevel
    {
      get { return plsqlTraceLevel; }
      set { plsqlTraceLevel = value; }
    }

    private bool ShouldSerializePlsqlTraceLevel()
    {
      return PlsqlTraceLevel != 0;
    }

    private void ResetPlsqlTraceLevel()
    {
      PlsqlTraceLevel = PlsqlTraceLevel.Default;
    }

    /// <summary>
    /// Turns on tracing of PL/SQL code.
    /// </summary>
    public void EnablePlsqlTrace()
    {
      if (plsqlTraceLevel != 0)
      {
        CheckConnection();
        OracleCommand cmd = new OracleCommand("DBMS_TRACE.SET_PLSQL_TRACE", connection);
        cmd.Parameters.Add("trace_level", (int)plsqlTraceLevel);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.ExecuteNonQuery();
        traceFlags |= TraceFlags.Plsql;
        tracing = traceFlags == (TraceFlags.Sql | TraceFlags.Plsql);
      }
    }

    /// <summary>
    /// Turns off PL/SQL tracing for the current session.
    /// </summary>
    public void DisablePlsqlTrace()
    {
      CheckConnection();
      new OracleCommand("DBMS_TRACE.CLEAR_PLSQL_TRACE", connection) { CommandType = CommandType.StoredProcedure }.ExecuteNonQuery();
      traceFlags &= ~TraceFlags.Plsql;
      tracing = false;
    }

    /// <summary>
    /// Pauses a previously set tracing of the PL/SQL code.
    /// </summary>
    public void PausePlsqlTrace()
    {
      CheckConnection();
      new OracleCommand("DBMS_TRACE.pause_plsql_trace", connection) { CommandType = CommandType.StoredProcedure }.ExecuteNonQuery();
    }

    /// <summary>
    /// Resumes a previously set tracing of the PL/SQL code.
    /// </summary>
    public void ResumePlsqlTrace()
    {
      CheckConnection();
      new OracleCommand("DBMS_TRACE.resume_plsql_trace", connection) { CommandType = CommandType.StoredProcedure }.ExecuteNonQuery();
    }

    /// <summary>
    /// Inserts comment into the PL/SQL trace file.
    /// </summary>
    public void CommentPlsqlTrace(string comment)
    {
      CheckConnection();
      OracleCommand cmd = new OracleCommand("DBMS_TRACE.comment_plsql_trace", connection) { CommandType = CommandType.StoredProcedure };
      cmd.Parameters.Add("comment", comment);
      cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Limits the PL/SQL trace to the default size of 8192.
    /// </summary>
    public void SetDefaultPlsqlLimit()
    {
      LimitPlsqlTrace(8192);
    }

    /// <summary>
    /// Limits the amount of PL/SQL trace data to the specified size.
    /// </summary>
    public void LimitPlsqlTrace(int size)
    {
      CheckConnection();
      OracleCommand cmd = new OracleCommand("DBMS_TRACE.limit_plsql_trace", connection) { CommandType = CommandType.StoredProcedure };
      cmd.Parameters.Add("limit", size);
      cmd.ExecuteNonQuery();
    }

    /// <summary>
    ///  Returns the current trace session identifier.
    /// </summary>
    public int GetPlsqlTraceRunNumber()
    {
      CheckConnection();
      OracleCommand cmd = new OracleCommand("DBMS_TRACE.get_plsql_trace_runnumber", connection) { CommandType = CommandType.StoredProcedure };
      var returnValueParameter = new OracleParameter("result", OracleDbType.Integer);
      returnValueParameter.Direction = ParameterDirection.ReturnValue;
      cmd.Parameters.Add(returnValueParameter);

      cmd.ExecuteNonQuery();
      return (int)cmd.Parameters["result"].Value;
    }

    private void CheckConnection()
    {
      if (connection == null)
        throw new Exception("Connection property has not been initialized.");

      if (connection.State != ConnectionState.Open)
        throw new InvalidOperationException("Connection was not opened.");
    }

    #endregion
  }
}
