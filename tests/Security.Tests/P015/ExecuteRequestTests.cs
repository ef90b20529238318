using System.Collections;
using System.Collections.Generic;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>
  /// The execute call (ExecuteQueryRequest over ExecuteRequestBase) against the stand-in, as
  /// OracleStatement drives it: array-bound DML, describe, fetch into the define buffer, errors.
  /// </summary>
  public class ExecuteRequestTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public ExecuteRequestTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void ArrayInsertCountsRowsAndAFetchFillsTheDefineBufferToTheEnd()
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
        info.Write(); info.Read();
        session.ServerCharsetId = info.GetSessionFlags();
        session.ClientCharsetId = info.GetColumnOffset();
        session.ServerTypeCode = info.GetServerCharsetData()[4];
        session.ServerNCharsetId = 9020;
        session.ProtocolVersion = 8;
        var init = new SessionInitPacket(session, false, 0);
        init.Write(); init.Read();
        var logon = new AuthRequest(OracleServerFixture.User, OracleServerFixture.Password, OracleConnectMode.Default, session);
        logon.SetKeepAlive(true); logon.Write(); logon.Read();
        logon.SetKeepAlive(false); logon.Write(); logon.Read();

        Run(session, "CREATE TABLE EXR (ID NUMBER(10), NAME VARCHAR2(20))", BindKind.Kind0, 1, null, null, null);
        var binds = new BindParameterInfo[2];
        binds[0].Name = ":1"; binds[0].TypeCode = 3; binds[0].BufferSize = 4; binds[0].ValueStride = 4; binds[0].Indicator = -1;
        binds[1].Name = ":2"; binds[1].TypeCode = 1; binds[1].BufferSize = 20; binds[1].CharLength = 20; binds[1].Offset = 100; binds[1].ValueStride = 20; binds[1].Indicator = -1;
        var data = new byte[200];
        data[3] = 7; data[7] = 8;
        var insert = Run(session, "INSERT INTO EXR VALUES (:1, :2)", BindKind.Kind0, 2, binds, data, new Hashtable { { 100, "seven" }, { 120, "eight" } });
        Assert.Equal(2, insert.i());
        Assert.Equal(2, insert.m());   // INSERT's command type, which OracleStatement counts rows by

        var query = Run(session, "SELECT ID, NAME FROM EXR", BindKind.Kind1, 0, null, null, null);
        Assert.True(query.q());
        var columns = query.h();
        Assert.Equal(new[] { "ID", "NAME" }, new[] { columns[0].Name, columns[1].Name });
        for (int i = 0; i < columns.Length; i++)
        {
          columns[i].Offset = i * 400; columns[i].ValueStride = 40; columns[i].BufferSize = 40;
          columns[i].Indicator = 800 + i * 40; columns[i].IndicatorStride = 2;
        }
        var buffer = new byte[1000];
        var values = new Hashtable();
        var fetch = new ExecuteQueryRequest(query.r(), BindKind.Kind1, false, 0x40, null, null, null, null, null, columns, buffer, values, true, 0, session);
        fetch.b(10u); fetch.c(10);
        fetch.x(); fetch.v();
        Assert.Equal(2, fetch.i());
        Assert.True(fetch.k());
        // Each row's NUMBER (length byte, then Oracle's digits: 7 is C1 08) at its stride.
        Assert.Equal(new byte[] { 2, 0xC1, 8, 2, 0xC1, 9 }, new[] { buffer[0], buffer[1], buffer[2], buffer[40], buffer[41], buffer[42] });

        var error = Assert.Throws<OracleException>(() => Run(session, "SELECT * FROM NO_SUCH", BindKind.Kind1, 0, null, null, null));
        Assert.Equal(942, error.ErrorCode);
      }
      finally
      {
        session.LogOff();
      }
    }

    private static ExecuteRequestBase Run(OracleNetSession session, string sql, BindKind kind, uint iterations, BindParameterInfo[] binds, byte[] data, Hashtable values)
    {
      var request = new ExecuteQueryRequest(0, kind, false, 0x21, session.ClientNEncoding.GetBytes(sql), binds, null, data, values, null, null, null, false, 0, session);
      request.b(iterations);
      request.x();
      request.v();
      return request;
    }
  }
}
