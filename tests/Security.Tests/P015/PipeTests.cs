using System;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>The item types a DBMS_PIPE message carries and the pipe settings OraclePipe refuses.</summary>
  public class PipeTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public PipeTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void AMessageSentOnOneSessionIsReceivedItemByItemOnAnother()
    {
      using (OracleConnection sending = new OracleConnection(server.ConnectionString()))
      using (OracleConnection receiving = new OracleConnection(server.ConnectionString()))
      {
        sending.Open();
        receiving.Open();
        OraclePipeMessageCollection items = new OraclePipeMessageCollection();
        items.Add(new OraclePipeMessage(42.5m, OracleDbType.Number));
        items.Add(new OraclePipeMessage("hello", OracleDbType.VarChar));
        items.Add(new OraclePipeMessage(new DateTime(2026, 12, 13, 10, 20, 30), OracleDbType.Date));
        items.Add(new OraclePipeMessage(new byte[] { 1, 2, 3 }, OracleDbType.Raw));
        new OraclePipe(sending, "ORDERS").SendMessages(items);
        OraclePipe pipe = new OraclePipe(receiving, "ORDERS") { ReceiveTimeout = 1 };
        OraclePipeMessageCollection received = pipe.ReceiveMessages();
        Assert.Equal(new object[] { 42.5m, "hello", new DateTime(2026, 12, 13, 10, 20, 30), new byte[] { 1, 2, 3 } },
          new[] { received[0].Value, received[1].Value, received[2].Value, received[3].Value });
        Assert.Equal(OracleDbType.Date, received[2].DataType);
        Assert.Empty(pipe.ReceiveMessages());
      }
    }

    [Fact]
    public void ItemsTakeTheClrTypeOfTheirPipeTypeAndOtherTypesAreRefused()
    {
      Assert.Equal(12.5m, new OraclePipeMessage("12.5", OracleDbType.Number).Value);
      Assert.Equal("7", new OraclePipeMessage(7, OracleDbType.VarChar).Value);
      Assert.Null(new OraclePipeMessage(DBNull.Value, OracleDbType.Raw).Value);
      Assert.Equal(new byte[] { 1, 2 }, new OraclePipeMessage(new byte[] { 1, 2 }, OracleDbType.Raw).Value);
      Assert.Throws<ArgumentException>(() => new OraclePipeMessage("x", OracleDbType.NChar));
      Assert.Throws<ArgumentException>(() => new OraclePipeMessage(null, OracleDbType.Clob));
      OraclePipeMessageCollection messages = new OraclePipeMessageCollection();
      Assert.Throws<ArgumentException>(() => ((System.Collections.IList)messages).Add("not a message"));
    }

    [Fact]
    public void SettingsOutOfRangeOrReservedKeepTheOldValue()
    {
      OraclePipe pipe = new OraclePipe(new OracleConnection("Server=db1;User Id=scott;Password=tiger"), "P1");
      pipe.MaxMessageSize = 9000;
      Assert.Equal(8192, pipe.MaxMessageSize);
      pipe.PipeName = "ORA$PIPE";
      Assert.Equal("P1", pipe.PipeName);
    }
  }
}
