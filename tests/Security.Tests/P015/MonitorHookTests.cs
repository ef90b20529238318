using System;
using System.Net;
using System.Net.Sockets;
using Devart.Common;
using Devart.Data.Oracle;
using Devart.DbMonitor;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>OracleConnection and OracleCommand report opens, statements and their errors to the current OracleMonitor.</summary>
  public class MonitorHookTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public MonitorHookTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void AFailedOpenReachesTheListenerAsOpenThenError()
    {
      Listen(reader =>
      {
        OracleConnection connection = new OracleConnection("User Id=scott;Password=tiger;Direct=true");
        Assert.Throws<OracleException>(() => connection.Open());
        QueryMessage open = Assert.IsType<QueryMessage>(reader.ReadEvent());
        Assert.Equal(DbMonitorEventType.OpenConnection, open.Kind);
        Assert.Equal((int)MonitorTracePoint.BeforeEvent, open.Code);
        QueryMessage error = Assert.IsType<QueryMessage>(reader.ReadEvent());
        Assert.Equal(DbMonitorEventType.Error, error.Kind);
        Assert.StartsWith("ORA-12154", error.Text);
      });
    }

    [Fact]
    public void StatementsOnTheServerReachTheListenerWithTheirErrors()
    {
      Listen(reader =>
      {
        using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
        {
          connection.Open();
          Assert.Equal(new[] { DbMonitorEventType.OpenConnection, DbMonitorEventType.OpenConnection }, new[] { Read(reader).Kind, Read(reader).Kind });
          new OracleCommand("SELECT 1 FROM DUAL", connection).ExecuteScalar();
          Assert.Equal("SELECT 1 FROM DUAL", Read(reader).Text);
          Assert.Throws<OracleException>(() => new OracleCommand("SELECT * FROM NO_SUCH_TABLE", connection).ExecuteReader());
          Assert.Equal(DbMonitorEventType.Execute, Read(reader).Kind);
          QueryMessage error = Read(reader);
          Assert.Equal(DbMonitorEventType.Error, error.Kind);
          Assert.Contains("ORA-00942", error.Text);
        }
        Assert.Equal(DbMonitorEventType.Disconnect, Read(reader).Kind);
      });
    }

    internal static QueryMessage Read(MonitorReader reader)
    {
      return Assert.IsType<QueryMessage>(reader.ReadEvent());
    }

    internal static void Listen(Action<MonitorReader> body)
    {
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      // Connections that earlier tests left to the finalizer report their Disconnect when collected: not here.
      GC.Collect();
      GC.WaitForPendingFinalizers();
      OracleMonitor monitor = new OracleMonitor { Host = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port };
      try
      {
        monitor.SetActive(true);
        using (TcpClient client = listener.AcceptTcpClient())
        {
          MonitorReader reader = new MonitorReader(client.GetStream());
          Assert.IsType<ExtendedClientEvent>(reader.ReadEvent());
          body(reader);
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
