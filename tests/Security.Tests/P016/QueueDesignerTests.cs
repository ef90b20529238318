using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Devart.DbMonitor;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>The AQ components' designers on a design surface; their verbs run the components against the stand-in.</summary>
  [Collection("Windows")]
  public class QueueDesignerTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public QueueDesignerTests(OracleServerFixture server)
    {
      this.server = server;
    }

    /// <summary>Invokes the verb and closes the message boxes it shows; returns how many it showed.</summary>
    static int Invoke(IDesigner designer, string verb)
    {
      int shown = 0;
      using (Timer timer = new Timer { Interval = 100 })
      {
        timer.Tick += (s, e) =>
        {
          foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Text == "dotConnect for Oracle").ToArray())
          {
            shown++;
            form.Close();
          }
        };
        timer.Start();
        designer.Verbs.Cast<DesignerVerb>().Single(v => v.Text == verb).Invoke();
      }
      return shown;
    }

    [Fact]
    public void DesignersAttachAndTheirVerbsSendTheAdminBlocks()
    {
      MonitorHookTests.Listen(reader =>
      {
        using (DesignSurface surface = new DesignSurface(typeof(Form)))
        {
          IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
          OracleConnection connection = (OracleConnection)host.CreateComponent(typeof(OracleConnection), "oracleConnection1");
          connection.ConnectionString = server.ConnectionString();
          OracleQueueTable table = (OracleQueueTable)host.CreateComponent(typeof(OracleQueueTable), "oracleQueueTable1");
          OracleQueueAdmin admin = (OracleQueueAdmin)host.CreateComponent(typeof(OracleQueueAdmin), "oracleQueueAdmin1");
          OracleQueue queue = (OracleQueue)host.CreateComponent(typeof(OracleQueue), "oracleQueue1");
          Assert.IsType<OracleQueueAdminDesigner>(host.GetDesigner(admin));
          Assert.IsType<OracleQueueDesigner>(host.GetDesigner(queue));
          DesignerSerializationManager serialization = new DesignerSerializationManager(host);
          using (serialization.CreateSession())
            Assert.IsType<OracleQueueSerializer>(serialization.GetSerializer(typeof(OracleQueue), typeof(CodeDomSerializer)));

          // The smart tag's properties reach the component's own.
          OracleQueueTableDesigner tableDesigner = Assert.IsType<OracleQueueTableDesigner>(host.GetDesigner(table));
          OracleQueueTableDesigner.OracleQueueTableActionList tags = (OracleQueueTableDesigner.OracleQueueTableActionList)tableDesigner.ActionLists[0];
          tags.Connection = connection;
          tags.QueueTableName = "msg_qt";
          tags.PayloadTypeName = "raw";
          Assert.Equal("MSG_QT", table.QueueTableName);
          Assert.Equal("RAW", table.Options.PayloadTypeName);

          // Create opens the connection and runs create_queue_table.
          Assert.Equal(0, Invoke(tableDesigner, "Create"));
          Assert.Equal(new[] { Devart.Common.DbMonitorEventType.OpenConnection, Devart.Common.DbMonitorEventType.OpenConnection }, new[] { MonitorHookTests.Read(reader).Kind, MonitorHookTests.Read(reader).Kind });
          Assert.Contains("sys.dbms_aqadm.create_queue_table(", MonitorHookTests.Read(reader).Text);

          // No such queue: the server's error is shown.

          queue.Connection = connection;
          queue.QueueName = "msg_q";
          Assert.Equal(1, Invoke(host.GetDesigner(queue), "Start Queue"));
          Assert.Contains("sys.dbms_aqadm.start_queue(:queue_name, enqueue, dequeue);", MonitorHookTests.Read(reader).Text);
          connection.Close();
        }
      });
    }
  }
}
