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

      // The designer saves a parameter through the constructor its converter names, precision and scale with it.
      foreach (bool nullMapping in new[] { false, true })
      {
        OracleParameter amount = new OracleParameter("amount", OracleDbType.Number) { Precision = 10, Scale = 2, SourceColumnNullMapping = nullMapping };
        var descriptor = (System.ComponentModel.Design.Serialization.InstanceDescriptor)System.ComponentModel.TypeDescriptor.GetConverter(amount)
          .ConvertTo(amount, typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor));
        OracleParameter saved = (OracleParameter)descriptor.Invoke();
        Assert.Equal(new object[] { "amount", OracleDbType.Number, (byte)10, (byte)2, nullMapping },
          new object[] { saved.ParameterName, saved.OracleDbType, saved.Precision, saved.Scale, saved.SourceColumnNullMapping });
      }
    }

    [Fact]
    public void ComponentsWithAnOwnerAreFoundByOwnerAndName()
    {
      // Any object with a Name can own components; a form is the usual owner.
      using (OracleConnection form = new OracleConnection { Name = "OwnerForm" })
      {
        OracleConnection connection = new OracleConnection { Name = "connection" };
        connection.Owner = form;
        try
        {
          Assert.Equal("OwnerForm.connection", Devart.Common.GlobalComponentsCache.GetKeyString(connection));
          Assert.Same(connection, Devart.Common.GlobalComponentsCache.GetObjectByName("OwnerForm.connection"));
          Assert.Contains(connection, Devart.Common.GlobalComponentsCache.GetObjects(typeof(OracleConnection)).Cast<object>());
        }
        finally
        {
          connection.Owner = null;
        }
        Assert.Null(Devart.Common.GlobalComponentsCache.GetObjectByName("OwnerForm.connection"));
      }
    }

    [Fact]
    public void NumbersTravelInOraclesBase100Format()
    {
      byte[] buffer = new byte[22];
      foreach (object[] c in new object[][] {
        new object[] { 0m, "80" }, new object[] { 1m, "C102" }, new object[] { 100m, "C202" },
        new object[] { 123.45m, "C202182E" }, new object[] { -123.45m, "3D644E3866" }, new object[] { 0.001m, "BF0B" } })
      {
        int length = OracleNumber2.FromDecimal((decimal)c[0], buffer, 0);
        Assert.Equal((string)c[1], BitConverter.ToString(buffer, 0, length).Replace("-", ""));
        Assert.Equal((decimal)c[0], OracleNumber2.ToDecimal(buffer, 0, length));
      }
      int sign;
      int size = OracleNumber2.a(1234567890123UL, buffer, 0, false);
      Assert.Equal(1234567890123UL, OracleNumber2.a(buffer, 0, size, out sign));
      Assert.Equal(-1, sign);
      Assert.Equal(-1234567890123d, OracleNumber2.a(buffer, 0, size));
      Assert.True(OracleNumber.NotEqual(OracleNumber.BuildFromInvariantString("2.5"), OracleNumber.FromInt(2)));
    }

    [Fact]
    public void RowIdsPrintAsBlockRowFileOrAsBase64Symbols()
    {
      // block 0x1234, row 5, file 4, each field byte-swapped as PacketReader.ReadDescriptor keeps it
      var raw = new IdFormatter.RawGuid { Low = OracleHelper.SwapUInt32Bytes(0x1234), Sequence = OracleHelper.SwapUInt16Bytes(5), Mid = OracleHelper.SwapUInt16Bytes(4) };
      var status = new IdFormatter.GuidStruct { Low = raw.Low, Sequence = raw.Sequence, Mid = raw.Mid };
      Assert.Equal("00001234.0005.0004", IdFormatter.FormatRawGuid(raw));
      Assert.Equal("00001234.0005.0004", IdFormatter.FormatGuid(status));
      // an extended one (object 73196, file 4, block 151, row 0) as 6, 3, 6 and 3 base64 symbols
      raw = new IdFormatter.RawGuid { High = OracleHelper.SwapUInt32Bytes(73196), Mid = OracleHelper.SwapUInt16Bytes(4), Low = OracleHelper.SwapUInt32Bytes(151) };
      status = new IdFormatter.GuidStruct { High = raw.High, Mid = raw.Mid, Low = raw.Low };
      Assert.Equal("AAAR3sAAEAAAACXAAA", IdFormatter.FormatRawGuid(raw));
      Assert.Equal("AAAR3sAAEAAAACXAAA", IdFormatter.FormatGuid(status));
    }

    private sealed class Script : Devart.Common.DbScript
    {
    }

    [Fact]
    public void ScriptsSplitAtSemicolonsAndSlashLinesAndKeepBlocksWhole()
    {
      Script script = new Script();
      script.ScriptText = "CREATE TABLE t (a VARCHAR2(10)); -- done;\n" +
        "INSERT INTO t VALUES ('x;y');\n/* ; */\n" +
        "CREATE OR REPLACE PROCEDURE p IS\nBEGIN\n  NULL;\nEND;\n/\n" +
        "SELECT a / 2 FROM t\n/\n";
      Devart.Common.SqlStatementCollection statements = script.Statements;
      Assert.Equal(4, statements.Count);
      Assert.Equal("CREATE TABLE t (a VARCHAR2(10))", statements[0].GetText());
      Assert.Equal("INSERT INTO t VALUES ('x;y')", statements[1].GetText());
      Assert.Equal("CREATE OR REPLACE PROCEDURE p IS\nBEGIN\n  NULL;\nEND;", statements[2].GetText());
      Assert.Equal(4, statements[2].GetLine());
      Assert.Equal("SELECT a / 2 FROM t", statements[3].GetText());
      script.ScriptText = "SELECT 1 FROM dual";
      Assert.Throws<InvalidOperationException>(() => statements[0].GetText());
    }
  }
}
