using System;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>The DBMS_ALERT blocks the alerter runs, and its name and timeout rules.</summary>
  public class AlerterTests
  {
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
  }
}
