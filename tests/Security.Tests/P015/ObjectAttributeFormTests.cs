using System;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>
  /// The scalar forms that object attributes and ANYDATA values take inside a pickled image
  /// (DataValueConverter), checked against the server's own byte forms and back.
  /// </summary>
  public class ObjectAttributeFormTests
  {
    [Fact]
    public void NumbersDatesAndTextTakeTheServersFormsAndComeBack()
    {
      Assert.Equal(new byte[] { 0xC2, 0x02, 0x18, 0x2E }, DataValueConverter.ConvertToBytes(123.45m, 2, false, null));
      Assert.Equal(new byte[] { 0x3E, 0x64, 0x66 }, DataValueConverter.ConvertToBytes(-1, 2, false, null));
      Assert.Equal(-1m, DataValueConverter.ConvertFromBytes(new byte[] { 0x3E, 0x64, 0x66 }, 2, false, null));

      var date = new DateTime(2024, 3, 5, 13, 45, 10);
      byte[] dateBytes = DataValueConverter.ConvertToBytes(new OracleDate(date), 12, false, null);
      Assert.Equal(new byte[] { 120, 124, 3, 5, 14, 46, 11 }, dateBytes);
      Assert.Equal(date, DataValueConverter.ConvertFromBytes(dateBytes, 12, false, null));

      var stamp = date.AddTicks(1234567);
      Assert.Equal(stamp, DataValueConverter.ConvertFromBytes(DataValueConverter.ConvertToBytes(stamp, 180, false, null), 180, false, null));

      Assert.Equal(new byte[] { 0, 0xE9 }, DataValueConverter.ConvertToBytes("é", 1, true, null));
      Assert.Equal("é", DataValueConverter.ConvertFromBytes(new byte[] { 0xC3, 0xA9 }, 1, false, null));
      Assert.Throws<NotSupportedException>(() => DataValueConverter.ConvertToBytes(1, 999, false, null));
    }
  }
}
