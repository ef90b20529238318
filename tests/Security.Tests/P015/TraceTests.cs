using Devart.Common;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>OracleTrace sends the statements that start the session's SQL trace and lets go of a closed connection.</summary>
  public class TraceTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public TraceTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void EnablesTheSqlTraceAtTheBindsLevelAndDisposesAfterTheConnectionClosed()
    {
      MonitorHookTests.Listen(reader =>
      {
        OracleConnection connection = new OracleConnection(server.ConnectionString());
        connection.Open();
        MonitorHookTests.Read(reader);
        MonitorHookTests.Read(reader);
        OracleTrace trace = new OracleTrace(connection) { TraceOptions = TraceOptions.LogBinds, TraceFileIdentifier = "load" };
        trace.EnableTrace();
        Assert.Equal("ALTER session SET TRACEFILE_IDENTIFIER = 'load'", MonitorHookTests.Read(reader).Text);
        Assert.Equal("ALTER SESSION SET EVENTS '10046 trace name context forever, level 4'", MonitorHookTests.Read(reader).Text);
        connection.Close();
        trace.Dispose();
        Assert.Null(trace.Connection);
        Assert.Equal(new[] { DbMonitorEventType.Disconnect, DbMonitorEventType.Disconnect }, new[] { MonitorHookTests.Read(reader).Kind, MonitorHookTests.Read(reader).Kind });

        // The default options also time the statements, and a dump file size is set: both for this session only.
        connection.Open();
        MonitorHookTests.Read(reader);
        MonitorHookTests.Read(reader);
        trace = new OracleTrace(connection) { DumpFileSize = 1024 };
        trace.EnableTrace();
        Assert.Equal("ALTER SESSION SET timed_statistics = TRUE", MonitorHookTests.Read(reader).Text);
        Assert.Equal("ALTER SESSION SET max_dump_file_size = 1024", MonitorHookTests.Read(reader).Text);
        Assert.Equal("ALTER SESSION SET EVENTS '10046 trace name context forever, level 1'", MonitorHookTests.Read(reader).Text);
        connection.Close();
        trace.Dispose();
      });
    }
  }
}
