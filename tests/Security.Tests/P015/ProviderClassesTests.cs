using System;
using System.Data;
using System.Linq;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>The rules under the public provider classes that hold without a server.</summary>
  public class ProviderClassesTests
  {
    [Fact]
    public void ConnectionStringKeysMatchBySynonymAndUnknownKeysFail()
    {
      OracleConnection connection = new OracleConnection("Data Source=db1;uid=scott;PWD=tiger;Direct=true;SID=orcl");
      Assert.Equal("db1", connection.Server);
      Assert.Equal("scott", connection.UserId);
      Assert.Equal("tiger", connection.Password);
      Assert.True(connection.Direct);
      Assert.Equal(1521, connection.Port);
      connection.Port = 1600;
      OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder(connection.ConnectionString);
      Assert.Equal(1600, builder.Port);
      Assert.Equal("orcl", builder.Sid);
      Assert.Throws<ArgumentException>(() => new OracleConnectionStringBuilder("Colour=red"));
      Assert.Throws<ArgumentException>(() => connection.ConnectionString = "Server=x;Bogus=1");
      Assert.Equal("db1", connection.Server);
    }

    [Fact]
    public void OpenChecksServerAndPasswordFirstAndStaysClosed()
    {
      OracleConnection noServer = new OracleConnection("User Id=scott;Password=tiger;Direct=true");
      Assert.Equal(12154, Assert.Throws<OracleException>(() => noServer.Open()).ErrorCode);
      Assert.Equal(ConnectionState.Closed, noServer.State);
      OracleConnection noPassword = new OracleConnection("Server=127.0.0.1;User Id=scott;Direct=true");
      Assert.Equal(1005, Assert.Throws<OracleException>(() => noPassword.Open()).ErrorCode);
      Assert.Throws<InvalidOperationException>(() => new OracleCommand("select 1 from dual", noServer).ExecuteScalar());
    }

    [Fact]
    public void NamesAreQuotedOnlyWhenOracleWouldNotKeepThemAsWritten()
    {
      Assert.Equal("EMP", OracleUtils.QuoteIfNeed("EMP"));
      Assert.Equal("EMP_1$#", OracleUtils.QuoteIfNeed("EMP_1$#"));
      Assert.Equal("\"emp\"", OracleUtils.QuoteIfNeed("emp"));
      Assert.Equal("\"1EMP\"", OracleUtils.QuoteIfNeed("1EMP"));
      Assert.Equal("\"A\"\"B\"", OracleUtils.QuoteIfNeed("A\"B"));
      Assert.Equal("A\"B", OracleUtils.UnQuote("\"A\"\"B\""));
      Assert.Equal("\"emp\"", OracleUtils.QuoteIfNeed("\"emp\""));
    }

    [Fact]
    public void ParametersMatchByNameWithOrWithoutPrefixAndTypeFollowsValueUntilSet()
    {
      OracleCommand command = new OracleCommand("update emp set sal = :sal where empno = :empno");
      command.Parameters.Add("sal", 1000.5m);
      command.Parameters.Add(new OracleParameter(":EMPNO", OracleDbType.Integer));
      Assert.Equal(1, command.Parameters.IndexOf(":empno"));
      Assert.Equal(0, command.Parameters.IndexOf("SAL"));
      Assert.Equal(OracleDbType.Number, command.Parameters["sal"].OracleDbType);
      Assert.Equal(DbType.Decimal, command.Parameters["sal"].DbType);
      command.Parameters["sal"].Value = "text";
      Assert.Equal(OracleDbType.VarChar, command.Parameters["sal"].OracleDbType);
      command.Parameters["sal"].DbType = DbType.Int64;
      command.Parameters["sal"].Value = "text";
      Assert.Equal(OracleDbType.Int64, command.Parameters["sal"].OracleDbType);
      Assert.Throws<IndexOutOfRangeException>(() => command.Parameters["missing"]);
      Assert.Throws<ArgumentException>(() => ((System.Collections.IList)command.Parameters).Add("not a parameter"));
    }

    [Fact]
    public void ComponentsWithAnOwnerAreFoundByOwnerAndName()
    {
      // Any object with a Name can own components; a form is the usual owner.
      using (OracleConnection form = new OracleConnection { Name = "MainForm" })
      {
        OracleConnection connection = new OracleConnection { Name = "connection" };
        connection.Owner = form;
        try
        {
          Assert.Equal("MainForm.connection", Devart.Common.GlobalComponentsCache.GetKeyString(connection));
          Assert.Same(connection, Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.connection"));
          Assert.Contains(connection, Devart.Common.GlobalComponentsCache.GetObjects(typeof(OracleConnection)).Cast<object>());
        }
        finally
        {
          connection.Owner = null;
        }
        Assert.Null(Devart.Common.GlobalComponentsCache.GetObjectByName("MainForm.connection"));
      }
    }
  }
}
