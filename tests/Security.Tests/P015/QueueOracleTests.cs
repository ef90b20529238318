using System;
using System.Text;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>The Advanced Queuing job against the stand-in's DBMS_AQADM/DBMS_AQ.</summary>
  public class QueueOracleTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public QueueOracleTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void AMessageEnqueuedOnOneSessionIsDequeuedOnceOnAnother()
    {
      using (OracleConnection sending = new OracleConnection(server.ConnectionString()))
      using (OracleConnection receiving = new OracleConnection(server.ConnectionString()))
      {
        sending.Open();
        receiving.Open();
        OracleQueueTable table = new OracleQueueTable("job_qt", sending);
        table.Options.PayloadTypeName = "RAW";
        table.CreateQueueTable();
        OracleQueueAdmin admin = new OracleQueueAdmin("job_q", "job_qt", sending);
        admin.CreateQueue();
        admin.StartQueue();
        RawPayload id = new OracleQueue("job_q", sending).Enqueue("hello");

        OracleQueue queue = new OracleQueue("job_q", receiving);
        queue.DequeueOptions.Wait = 1;
        QueueMessage message = queue.Dequeue();
        Assert.Equal("hello", Encoding.UTF8.GetString(message.BinaryPayload.Value));
        Assert.Equal(id, message.MessageId);
        Assert.Equal(16, id.Value.Length);
        DateTime start = DateTime.UtcNow;
        Assert.Equal(25228, Assert.IsType<OracleException>(Record.Exception(() => queue.Dequeue())).Code);
        Assert.True(DateTime.UtcNow - start >= TimeSpan.FromSeconds(0.9));
        Assert.Equal(24011, Assert.IsType<OracleException>(Record.Exception(() => admin.DropQueue())).Code);
        admin.StopQueue();
        admin.DropQueue();
        table.DropQueueTable();
        Assert.Equal(24010, Assert.IsType<OracleException>(Record.Exception(() => queue.Dequeue())).Code);
      }
    }
  }
}
