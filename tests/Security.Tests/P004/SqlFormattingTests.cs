using System;
using System.Text;
using Devart.Common.Entity;
using Devart.Data.Oracle.Entity.Configuration;
using Xunit;

namespace Security.Tests.P004
{
  [Collection("ProviderSettings")]
  public class SqlFormattingTests
  {
    [Fact]
    public void FormattingConfigDrivesLineBreaksAndIndenting()
    {
      var formatting = OracleEntityProviderConfig.Instance.SqlFormatting;
      var text = new StringBuilder();
      var writer = new IndentingWriter(text);
      try
      {
        writer.SetIndentLevel(1);
        writer.Write("SELECT");
        writer.Write("\r\n");
        writer.Write("x");
        formatting.MultilineStatements = false;
        writer.WriteLine();
        writer.Write("y");
        formatting.Disable();
        writer.SetIndentLevel(2);
        writer.Write("\r\n");
        writer.Write("z");
        Assert.Equal("\tSELECT" + Environment.NewLine + "\tx y" + Environment.NewLine + "z", text.ToString());
        Assert.Equal(",", ProviderSettings.SqlFormatting.ListSeparator);
      }
      finally
      {
        formatting.Enable();
        formatting.MultilineStatements = true;
      }
    }
  }
}
