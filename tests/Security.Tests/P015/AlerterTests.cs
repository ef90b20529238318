using System;
using System.Threading;
using Devart.Data.Oracle;
using Devart.DbMonitor;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>The DBMS_ALERT blocks the alerter runs, and its name and timeout rules.</summary>
  public class AlerterTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public AlerterTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void RegisterAndRemoveBuildOneBlockFromTheNameList()
    {
      // The connection is closed, so the execute fails and AlertSql drops that error: the command
      // keeps the block it built.
      OracleCommand command = new OracleCommand { Connection = new OracleConnection("Server=db1;User Id=scott;Password=tiger") };
      AlertSql sql = new AlertSql();
      sql.RegisterAlerts(command, "A, B,,O'K");
      Assert.Equal("BEGIN DBMS_ALERT.REGISTER('A');DBMS_ALERT.REGISTER('B');DBMS_ALERT.REGISTER('O''K');END;", command.CommandText);
      sql.RemoveAlerts(command, false, "A,B");
      Assert.Equal("BEGIN DBMS_ALERT.REMOVE('A');DBMS_ALERT.REMOVE('B');END;", command.CommandText);
      sql.RemoveAlerts(command, true, "");
      Assert.Equal("BEGIN DBMS_ALERT.REMOVEALL; END;", command.CommandText);
    }

    [Fact]
    public void ReservedNamesTimeoutRangeAndAClosedConnectionAreRefused()
    {
      OracleAlerter alerter = new OracleAlerter();
      Assert.Throws<ArgumentException>(() => alerter.AlertName = "ORA$X");
      Assert.Throws<ArgumentOutOfRangeException>(() => alerter.WaitTimeout = OracleAlerter.MaxTimeout + 1);
      alerter.WaitTimeout = -1;
      alerter.AlertName = "ORDERS";
      alerter.Connection = new OracleConnection("Server=db1;User Id=scott;Password=tiger");
      Assert.Throws<ArgumentException>(() => alerter.WaitForAlert());
      Assert.Throws<ArgumentException>(() => alerter.Running = true);
      Assert.False(alerter.Running);
    }
  
    [Fact]
    public void TheWaitSessionRegistersTheAlertsBeforeItWaits()
    {
      // The stand-in has no DBMS_ALERT, so the registration fails there: the monitor shows which
      // statement the background wait sent first, on which session.
      MonitorHookTests.Listen(reader =>
      {
        using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
        {
          connection.Open();
          MonitorHookTests.Read(reader);
          MonitorHookTests.Read(reader);
          OracleAlerter alerter = new OracleAlerter(connection, "ORDERS");
          Exception error = null;
          ManualResetEvent stopped = new ManualResetEvent(false);
          alerter.Error += (sender, e) => error = e.Error;
          alerter.Stopped += (sender, e) => stopped.Set();
          alerter.Running = true;
          Assert.True(stopped.WaitOne(10000));
          Assert.Equal(new[] { MonitorKind.OpenConnection, MonitorKind.OpenConnection }, new[] { MonitorHookTests.Read(reader).Kind, MonitorHookTests.Read(reader).Kind });
          QueryMessage register = MonitorHookTests.Read(reader);
          Assert.Equal("BEGIN DBMS_ALERT.REGISTER('ORDERS');END;", register.Text);
          Assert.IsType<OracleException>(error);
          Assert.False(alerter.Running);
        }
      });
    }
  }
}
