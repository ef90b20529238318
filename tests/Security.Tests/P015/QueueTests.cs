using System;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>OracleQueueAdmin reading a queue's properties from the stand-in's dictionary.</summary>
  public class QueueTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public QueueTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void ReadQueuePropertiesFindsAnUnqualifiedQueueOfTheUserWithoutAComment()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        OracleQueueTable table = new OracleQueueTable("props_qt", connection);
        table.Options.PayloadTypeName = "RAW";
        table.CreateQueueTable();
        new OracleQueueAdmin("props_q", "props_qt", connection).CreateQueue();
        OracleQueueAdmin admin = new OracleQueueAdmin("props_q", connection);
        admin.ReadQueueProperties();
        Assert.Equal("PROPS_QT", admin.QueueTableName);
        Assert.Equal(OracleQueueType.Normal, admin.QueueOptions.Mode);
      }
    }
  }
}
