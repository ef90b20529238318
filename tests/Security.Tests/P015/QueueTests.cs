using System;
using Devart.Common;
using Devart.Data.Oracle;
using Devart.DbMonitor;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>
  /// The AQ blocks the stand-in does not serve (subscribers, listen) end in its error there: the
  /// monitor shows the block the component sent and that it reached the server with its binds.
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
      Assert.Equal(DbMonitorEventType.Execute, execute.Kind);
      Assert.Equal(DbMonitorEventType.Error, MonitorHookTests.Read(reader).Kind);
      return execute.Text;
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
