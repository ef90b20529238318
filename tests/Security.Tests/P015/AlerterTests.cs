using System;
using System.Threading;
using Devart.Data.Oracle;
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
    public void AnAlertSignaledOnOneSessionReachesTheRunningAlerterOfAnotherAtCommit()
    {
      using (OracleConnection receiving = new OracleConnection(server.ConnectionString()))
      using (OracleConnection signaling = new OracleConnection(server.ConnectionString()))
      {
        receiving.Open();
        signaling.Open();
        OracleAlerter alerter = new OracleAlerter(receiving, "ORDERS") { WaitTimeout = 5 };
        System.Collections.Concurrent.BlockingCollection<string> received = new System.Collections.Concurrent.BlockingCollection<string>();
        ManualResetEvent stopped = new ManualResetEvent(false);
        Exception error = null;
        alerter.MessageReceived += (sender, e) => received.Add(e.AlertName + ":" + e.Message);
        alerter.Error += (sender, e) => error = e.Error;
        alerter.Stopped += (sender, e) => stopped.Set();
        alerter.Running = true;
        string message = null;
        // The wait session registers on its own thread: signal until it hears one. A ping taken before
        // "order 7" was signaled may still be on its way; none can follow it (the last message wins).
        for (int i = 0; i < 50 && !received.TryTake(out message, 200); i++)
          new OracleAlerter(signaling, "ORDERS").SignalAlerts("ping");
        new OracleAlerter(signaling, "ORDERS").SignalAlerts("order 7");
        do Assert.True(received.TryTake(out message, 5000)); while (message == "ORDERS:ping");
        Assert.Equal("ORDERS:order 7", message);
        OracleTransaction transaction = signaling.BeginTransaction();
        new OracleAlerter(signaling, "ORDERS").SignalAlerts("order 8");
        // Nothing but a late ping (its handler may run after order 7's) comes before the commit.
        while (received.TryTake(out message, 700)) Assert.Equal("ORDERS:ping", message);
        transaction.Commit();
        Assert.True(received.TryTake(out message, 5000));
        Assert.Equal("ORDERS:order 8", message);
        alerter.Running = false;
        Assert.True(stopped.WaitOne(10000));
        Assert.Null(error);
        // Stopped is raised before the wait thread clears the running flags.
        for (int i = 0; i < 100 && alerter.Running; i++)
          Thread.Sleep(50);
        Assert.False(alerter.Running);
        OracleAlerter once = new OracleAlerter(signaling, "ORDERS") { WaitTimeout = 1 };
        Assert.Null(once.WaitForAlert());
      }
    }
  }
}
