using System;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>The item types a DBMS_PIPE message carries and the pipe settings OraclePipe refuses.</summary>
  public class PipeTests
  {
    [Fact]
    public void ItemsTakeTheClrTypeOfTheirPipeTypeAndOtherTypesAreRefused()
    {
      Assert.Equal(12.5m, new OraclePipeMessage("12.5", OracleDbType.Number).Value);
      Assert.Equal("7", new OraclePipeMessage(7, OracleDbType.VarChar).Value);
      Assert.Null(new OraclePipeMessage(DBNull.Value, OracleDbType.Raw).Value);
      Assert.Equal(new byte[] { 1, 2 }, new OraclePipeMessage(new byte[] { 1, 2 }, OracleDbType.Raw).Value);
      Assert.Throws<ArgumentException>(() => new OraclePipeMessage("x", OracleDbType.NChar));
      Assert.Throws<ArgumentException>(() => new OraclePipeMessage(null, OracleDbType.Clob));
      OraclePipeMessageCollection messages = new OraclePipeMessageCollection();
      Assert.Throws<ArgumentException>(() => ((System.Collections.IList)messages).Add("not a message"));
    }

    [Fact]
    public void SettingsOutOfRangeOrReservedKeepTheOldValue()
    {
      OraclePipe pipe = new OraclePipe(new OracleConnection("Server=db1;User Id=scott;Password=tiger"), "P1");
      pipe.MaxMessageSize = 9000;
      Assert.Equal(8192, pipe.MaxMessageSize);
      pipe.PipeName = "ORA$PIPE";
      Assert.Equal("P1", pipe.PipeName);
    }
  }
}
