using System;
using System.Net;
using System.Net.Sockets;
using Devart.Common;
using Devart.Data.Oracle;
using Devart.DbMonitor;
using Xunit;

namespace Security.Tests.P015Monitor
{
  /// <summary>OracleMonitor's events reach a loopback listener as ServerConnection frames them.</summary>
  public class OracleMonitorTests
  {
    [Fact]
    public void ListenerReadsClientConnectExecuteAndErrorEvents()
    {
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      OracleMonitor monitor = new OracleMonitor { Host = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port };
      try
      {
        monitor.SetActive(true);
        using (TcpClient client = listener.AcceptTcpClient())
        {
          OracleConnection connection = new OracleConnection("Server=db1;User Id=scott;Password=tiger");
          OracleCommand command = new OracleCommand("select :p from dual", connection);
          command.Parameters.Add(new OracleParameter("p", OracleDbType.Integer) { Value = 7 });
          OracleMonitor.TraceConnectionOpened(MonitorTracePoint.AfterEvent, connection);
          OracleMonitor.TraceCommandText(MonitorTracePoint.BeforeEvent, command, command.CommandText);
          OracleMonitor.TraceException(new InvalidOperationException("ORA-00942"), command);

          MonitorReader reader = new MonitorReader(client.GetStream());
          ExtendedClientEvent started = Assert.IsType<ExtendedClientEvent>(reader.ReadEvent());
          Assert.Equal(MonitorClientEventType.Started, started.EventType);
          Assert.Equal("dotConnect for Oracle", started.Detail);
          QueryMessage open = Assert.IsType<QueryMessage>(reader.ReadEvent());
          Assert.Equal(DbMonitorEventType.OpenConnection, open.Kind);
          Assert.Equal((int)MonitorTracePoint.AfterEvent, open.Code);
          QueryMessage execute = Assert.IsType<QueryMessage>(reader.ReadEvent());
          Assert.Equal(DbMonitorEventType.Execute, execute.Kind);
          Assert.Equal("select :p from dual", execute.Text);
          Assert.Equal(open.ConnectionId, execute.ConnectionId);
          ParameterItem row = Assert.Single(execute.Rows);
          Assert.Equal(new[] { "p", "Integer", "Input", "7" }, new[] { row.Name, row.DbType, row.Direction, row.Value });
          QueryMessage error = Assert.IsType<QueryMessage>(reader.ReadEvent());
          Assert.Equal(DbMonitorEventType.Error, error.Kind);
          Assert.Equal("ORA-00942", error.Text);
          Assert.Equal(open.ConnectionId, error.ConnectionId);

          monitor.SetActive(false);
          Assert.Equal(MonitorClientEventType.Finished, Assert.IsType<ExtendedClientEvent>(reader.ReadEvent()).EventType);
          OracleMonitor.TraceCommandText(MonitorTracePoint.BeforeEvent, command, "not sent");
          Assert.Equal(0, client.GetStream().Read(new byte[1], 0, 1));
        }
      }
      finally
      {
        monitor.Dispose();
        listener.Stop();
      }
    }
  }
}
