using System;
using System.Linq;
using System.Text;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>The Advanced Queuing jobs against the stand-in's DBMS_AQADM/DBMS_AQ: single- and multi-consumer queues, array enqueue/dequeue, listen.</summary>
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

    /// <summary>A started RAW queue of a new queue table.</summary>
    private static OracleQueueAdmin CreateQueue(OracleConnection connection, string name, bool multipleConsumers)
    {
      OracleQueueTable table = new OracleQueueTable(name + "_qt", connection);
      table.Options.PayloadTypeName = "RAW";
      table.Options.MultipleConsumers = multipleConsumers;
      table.CreateQueueTable();
      OracleQueueAdmin admin = new OracleQueueAdmin(name, name + "_qt", connection);
      admin.CreateQueue();
      admin.StartQueue();
      return admin;
    }

    [Fact]
    public void EachSubscriberOfAMultiConsumerQueueDequeuesAMessageOnce()
    {
      using (OracleConnection sending = new OracleConnection(server.ConnectionString()))
      using (OracleConnection receiving = new OracleConnection(server.ConnectionString()))
      {
        sending.Open();
        receiving.Open();
        OracleQueueAdmin admin = CreateQueue(sending, "multi_q", true);
        admin.AddSubscriber(new OracleQueueAgent("APP1", null));
        admin.AddSubscriber("APP2", null);
        Assert.Equal(new[] { "APP1", "APP2" }, admin.GetSubscribers().Cast<OracleQueueAgent>().Select(a => a.Name));
        RawPayload id = new OracleQueue("multi_q", sending).Enqueue("hello");

        OracleQueue queue = new OracleQueue("multi_q", receiving);
        queue.DequeueOptions.Wait = 1;
        foreach (string consumer in new[] { "APP1", "APP2" })
        {
          queue.DequeueOptions.ConsumerName = consumer;
          QueueMessage message = queue.Dequeue();
          Assert.Equal(new object[] { "hello", id }, new object[] { Encoding.UTF8.GetString(message.BinaryPayload.Value), message.MessageId });
        }
        queue.DequeueOptions.ConsumerName = "APP1";
        DateTime start = DateTime.UtcNow;
        Assert.Equal(25228, Assert.IsType<OracleException>(Record.Exception(() => queue.Dequeue())).Code);
        Assert.True(DateTime.UtcNow - start >= TimeSpan.FromSeconds(0.9));

        admin.RemoveSubscriber(new OracleQueueAgent("APP2", null));
        Assert.Equal(new[] { "APP1" }, admin.GetSubscribers().Cast<OracleQueueAgent>().Select(a => a.Name));
      }
    }

    [Fact]
    public void MessagesEnqueuedInOneArrayCallAreDequeuedTogether()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        CreateQueue(connection, "array_q", false);
        OracleQueue queue = new OracleQueue("array_q", connection);
        RawPayload[] ids = queue.Enqueue(new[] { "one", "two", "three" });
        QueueMessage[] messages = queue.Dequeue(3);
        Assert.Equal(new[] { "one", "two", "three" }, messages.Select(m => Encoding.UTF8.GetString(m.BinaryPayload.Value)));
        Assert.Equal(ids, messages.Select(m => m.MessageId));
        Assert.Empty(queue.Dequeue(3));
      }
    }

    [Fact]
    public void ListenNamesTheAgentWhoseQueueHasAMessageAndTimesOutWithoutOne()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        CreateQueue(connection, "listen_a", false);
        CreateQueue(connection, "listen_b", false);
        new OracleQueue("listen_b", connection).Enqueue("ring");
        AgentList agents = new AgentList();
        agents.Add(new OracleQueueAgent(null, "listen_a"));
        agents.Add(new OracleQueueAgent(null, "listen_b"));
        Assert.Equal("listen_b", OracleQueue.ListenDequeue(agents, 1, connection).Address);

        new OracleQueue("listen_b", connection).Dequeue();
        DateTime start = DateTime.UtcNow;
        Assert.Equal(25254, Assert.IsType<OracleException>(Record.Exception(() => OracleQueue.ListenDequeue(agents, 1, connection))).Code);
        Assert.True(DateTime.UtcNow - start >= TimeSpan.FromSeconds(0.9));
        // No agents: nothing to listen for.
        OracleQueueDeliveryMode mode;
        Assert.Null(OracleQueue.ListenDequeue(new AgentList(), 0, OracleQueueDeliveryMode.Buffered, out mode, connection));
        Assert.Equal(OracleQueueDeliveryMode.Persistent, mode);
      }
    }
  }
}
