using System.Data;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>OracleTrace starts the session's SQL trace on the stand-in and lets go of a closed connection.</summary>
  public class TraceTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public TraceTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void EnablesTheSqlTraceAndDisposesAfterTheConnectionClosed()
    {
      OracleConnection connection = new OracleConnection(server.ConnectionString());
      connection.Open();
      OracleTrace trace = new OracleTrace(connection) { TraceOptions = TraceOptions.LogBinds, TraceFileIdentifier = "load" };
      trace.EnableTrace();
      Assert.Equal(TraceFlags.Sql, trace.TraceFlags);
      connection.Close();
      trace.Dispose();
      Assert.Null(trace.Connection);
    }
  }
}
