using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>
  /// Connecting over 015's own TNS client (OracleConnectionCore) against the stand-in server.
  /// </summary>
  public class DirectConnectionTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public DirectConnectionTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void OpensAndClosesAndAWrongPasswordGetsTheServersLogonError()
    {
      using (var connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        Assert.Equal(System.Data.ConnectionState.Open, connection.State);
        connection.Close();
        Assert.Equal(System.Data.ConnectionState.Closed, connection.State);
      }
      using (var connection = new OracleConnection(server.ConnectionString("wrong")))
      {
        var error = Assert.Throws<OracleException>(() => connection.Open());
        Assert.Equal(1017, error.ErrorCode);
        Assert.Equal(System.Data.ConnectionState.Closed, connection.State);
      }
    }
  }
}
