using System;
using System.Data;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// What the provider's components (OracleTrace, OracleAlerter) read off the connection, and the
  /// connection's events to the current OracleMonitor (open before and after, close, errors).
  /// </summary>
  public partial class OracleConnection
  {
    public override void Open()
    {
      OracleMonitor.TraceConnectionOpened(MonitorTracePoint.BeforeEvent, this);
      try
      {
        base.Open();
      }
      catch (Exception e)
      {
        OracleMonitor.TraceException(e, this);
        throw;
      }
      OracleMonitor.TraceConnectionOpened(MonitorTracePoint.AfterEvent, this);
    }

    public override void Close()
    {
      if (State == ConnectionState.Closed)
        return;
      OracleMonitor.TraceConnectionClosed(MonitorTracePoint.BeforeEvent, this);
      base.Close();
      OracleMonitor.TraceConnectionClosed(MonitorTracePoint.AfterEvent, this);
    }

    /// <summary>The OracleTrace attached to this connection (OracleTrace.Connection sets it).</summary>
    internal OracleTrace Trace { get; set; }

    public bool Pooling
    {
      get { return settings.Pooling; }
      set { SetSetting("Pooling", value); }
    }
  }
}
