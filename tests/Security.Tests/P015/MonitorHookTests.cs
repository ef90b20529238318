using System;
using System.Net;
using System.Net.Sockets;
using Devart.Common;
using Devart.Data.Oracle;
using Devart.DbMonitor;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>OracleConnection reports its opens and their errors to the current OracleMonitor.</summary>
  public class MonitorHookTests
  {
    [Fact]
    public void AFailedOpenReachesTheListenerAsOpenThenError()
    {
      TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      OracleMonitor monitor = new OracleMonitor { Host = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port };
      try
      {
        monitor.SetActive(true);
        using (TcpClient client = listener.AcceptTcpClient())
        {
          OracleConnection connection = new OracleConnection("User Id=scott;Password=tiger;Direct=true");
          Assert.Throws<OracleException>(() => connection.Open());
          MonitorReader reader = new MonitorReader(client.GetStream());
          Assert.IsType<ExtendedClientEvent>(reader.ReadEvent());
          QueryMessage open = Assert.IsType<QueryMessage>(reader.ReadEvent());
          Assert.Equal(MonitorKind.OpenConnection, open.Kind);
          Assert.Equal((int)MonitorTracePoint.BeforeEvent, open.Code);
          QueryMessage error = Assert.IsType<QueryMessage>(reader.ReadEvent());
          Assert.Equal(MonitorKind.Error, error.Kind);
          Assert.StartsWith("ORA-12154", error.Text);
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
