using System;
using Devart.Data.Oracle;
using Devart.DbMonitor;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>
  /// A queue table, queue, enqueue and dequeue through the AQ components. The payload type msg_t
  /// does not exist, so each block ends in the stand-in's error: the monitor shows the block
  /// the component sent and that it reached the server with its binds.
  /// </summary>
  public class QueueTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public QueueTests(OracleServerFixture server)
    {
      this.server = server;
    }

    /// <summary>Runs a step that the server refuses and returns the statement the monitor saw.</summary>
    internal static string Sent(MonitorReader reader, Action step)
    {
      Assert.IsType<OracleException>(Record.Exception(step));
      QueryMessage execute = MonitorHookTests.Read(reader);
      Assert.Equal(MonitorKind.Execute, execute.Kind);
      Assert.Equal(MonitorKind.Error, MonitorHookTests.Read(reader).Kind);
      return execute.Text;
    }

    [Fact]
    public void CreateStartEnqueueAndDequeueSendTheirDbmsAqBlocks()
    {
      MonitorHookTests.Listen(reader =>
      {
        using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
        {
          connection.Open();
          MonitorHookTests.Read(reader);
          MonitorHookTests.Read(reader);
          OracleQueueTable table = new OracleQueueTable("msg_qt", connection);
          table.Options.PayloadTypeName = "msg_t";
          Assert.Contains("sys.dbms_aqadm.create_queue_table(\n    :queue_table,    :queue_payload_type,", Sent(reader, table.CreateQueueTable));
          OracleQueueAdmin admin = new OracleQueueAdmin("msg_q", "msg_qt", connection);
          Assert.Contains("sys.dbms_aqadm.create_queue(\n    :queue_name,\n    :queue_table,", Sent(reader, () => admin.CreateQueue()));
          Assert.Contains("sys.dbms_aqadm.start_queue(:queue_name, enqueue, dequeue);", Sent(reader, admin.StartQueue));

          // The stand-in says release 10.2, so the delivery mode is set on both sides.
          OracleQueue queue = new OracleQueue("msg_q", connection);
          string enqueue = Sent(reader, () => queue.Enqueue("hello"));
          Assert.Contains("enqueue_options.delivery_mode      := :delivery_mode;", enqueue);
          Assert.Contains("sys.dbms_aq.enqueue(:queue_name, enqueue_options, message_properties, :payload, :msgid);", enqueue);
          Assert.DoesNotContain("sender_id", enqueue);
          // The payload type comes from the dictionary first.
          Assert.Contains("does not exist", Record.Exception(() => queue.Dequeue()).Message);
          Assert.Contains("FROM sys.all_queue_tables", MonitorHookTests.Read(reader).Text);
          queue.PayloadTypeName = "RAW";
          string dequeue = Sent(reader, () => queue.Dequeue());
          Assert.Contains("sys.dbms_aq.dequeue(:queue_name, dequeue_options, message_properties, :payload, :msgid);", dequeue);
          Assert.Contains(":mes_delivery_mode := message_properties.delivery_mode;", dequeue);
        }
      });
    }

    [Fact]
    public void SubscribersAndListenNameTheirAgents()
    {
      MonitorHookTests.Listen(reader =>
      {
        using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
        {
          connection.Open();
          MonitorHookTests.Read(reader);
          MonitorHookTests.Read(reader);
          OracleQueueAdmin admin = new OracleQueueAdmin("msg_q", connection);
          Assert.Contains("queue_to_queue,\n    :delivery_mode);", Sent(reader, () => admin.AddSubscriber(new OracleQueueAgent("APP1", null), null, null, false, OracleQueueDeliveryMode.Buffered)));
          AgentList agents = new AgentList();
          agents.Add(new OracleQueueAgent("APP1"));
          agents.Add(new OracleQueueAgent("APP2", "msg_q"));
          string listen = Sent(reader, () => OracleQueue.ListenDequeue(agents, 0, connection));
          Assert.Contains("agent_list(2) := sys.aq$_agent(:agent_name2, :agent_address2, 0);", listen);
          Assert.Contains("sys.dbms_aq.listen(agent_list, :wait, :listen_delivery_mode, agent, :message_delivery_mode);", listen);
          // No agents: nothing is sent.
          OracleQueueDeliveryMode mode;
          Assert.Null(OracleQueue.ListenDequeue(new AgentList(), 0, OracleQueueDeliveryMode.Buffered, out mode, connection));
          Assert.Equal(OracleQueueDeliveryMode.Persistent, mode);
        }
      });
    }
  }
}
