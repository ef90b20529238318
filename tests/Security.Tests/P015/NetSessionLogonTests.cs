using System.Collections.Generic;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>
  /// The direct client's TNS/TTC path against the stand-in, driven in the order
  /// OracleConnectionCore.Connect/Open use (that class is not in the build yet; then
  /// DirectConnectionTests.cs.pending takes over through OracleConnection).
  /// </summary>
  public class NetSessionLogonTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public NetSessionLogonTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void LogsOnAndAWrongPasswordGetsTheServersLogonError()
    {
      Logon(OracleServerFixture.Password);
      var error = Assert.Throws<OracleException>(() => Logon("wrong"));
      Assert.Equal(1017, error.ErrorCode);
    }

    private void Logon(string password)
    {
      var session = new OracleNetSession();
      session.ClientNCharsetId = 1000;
      var address = new ConnectionDetails { Part1 = "TCP", Part2 = "127.0.0.1", Part3 = server.Port.ToString(), Part4 = "", Part5 = "orcl", Part6 = "", Part7 = "" };
      session.ResetPacketHeader();
      session.ConnectWithFailover(new List<ConnectionDetails> { address }, null, null, false);
      try
      {
        session.ApplyPacketHeader(new byte[] { 0, 2, 1, 1 });
        var info = new ServerInfoResponse(session);
        info.Write();
        info.Read();
        Assert.Equal(6, info.GetResponseVersion());
        session.ServerCharsetId = info.GetSessionFlags();
        session.ClientCharsetId = info.GetColumnOffset();
        session.ServerTypeCode = info.GetServerCharsetData()[4];
        Assert.Equal(2, info.GetServerCharsetData()[7]);
        session.ServerNCharsetId = 9020;   // Connect's id for minor version 2
        session.ProtocolVersion = 8;
        var init = new SessionInitPacket(session, false, 0);
        init.Write();
        init.Read();
        var logon = new AuthRequest(OracleServerFixture.User, password, OracleConnectMode.Default, session);
        logon.SetKeepAlive(true);
        logon.Write();
        logon.Read();
        logon.SetKeepAlive(false);
        logon.Write();
        logon.Read();
      }
      finally
      {
        session.LogOff();
      }
    }
  }
}
