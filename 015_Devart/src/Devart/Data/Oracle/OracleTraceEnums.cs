using System;

namespace Devart.Data.Oracle
{
  /// <summary>What OracleTrace.EnableTrace asks of event 10046: binds (level 4), waits (level 8), timed statistics.</summary>
  [Flags]
  public enum TraceOptions
  {
    None = 0,
    TimedStatistics = 1,
    LogBinds = 2,
    LogWaits = 4,
  }

  /// <summary>The traces now running on the connection: SQL (event 10046) and PL/SQL (DBMS_TRACE).</summary>
  [Flags]
  public enum TraceFlags
  {
    None = 0,
    Sql = 1,
    Plsql = 2,
  }

  /// <summary>The trace_level handed to DBMS_TRACE.SET_PLSQL_TRACE (its bit constants); Default traces nothing.</summary>
  [Flags]
  public enum PlsqlTraceLevel
  {
    Default = 0,
    AllCalls = 1,
    EnabledCalls = 2,
    AllExceptions = 4,
    EnabledExceptions = 8,
    AllSql = 32,
    EnabledSql = 64,
    AllLines = 128,
    EnabledLines = 256,
  }
}
