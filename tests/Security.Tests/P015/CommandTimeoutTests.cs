using System.Data;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>OracleCommand.CommandTimeout: a call running longer is broken off (break marker) with ORA-01013.</summary>
  public class CommandTimeoutTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public CommandTimeoutTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void ACallLongerThanTheTimeoutIsCancelledAndTheSessionGoesOn()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        // The pipe has no message, so the receive would wait its 10 seconds.
        OracleCommand wait = new OracleCommand("BEGIN :r := DBMS_PIPE.RECEIVE_MESSAGE('NOBODY', 10); END;", connection) { CommandTimeout = 1 };
        wait.Parameters.Add("r", OracleDbType.Integer).Direction = ParameterDirection.Output;
        System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
        Assert.Equal(1013, Assert.Throws<OracleException>(() => wait.ExecuteNonQuery()).ErrorCode);
        Assert.InRange(watch.ElapsedMilliseconds, 900, 5000);
        Assert.Equal(1m, new OracleCommand("SELECT 1 FROM DUAL", connection).ExecuteScalar());
      }
    }
  }
}
