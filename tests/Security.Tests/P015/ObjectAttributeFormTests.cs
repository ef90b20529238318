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

    [Fact]
    public void IntervalsTakeTheServersFormsAndComeBack()
    {
      byte[] data = new byte[11];
      var ds = new OracleIntervalDS(1, 2, 3, 4, 500000000);
      DataValueConverter.WriteIntervalDS(data, 0, ds);
      Assert.Equal(new byte[] { 0x80, 0, 0, 1, 62, 63, 64, 0x9D, 0xCD, 0x65, 0x00 }, data);
      Assert.Equal(ds, DataValueConverter.ReadIntervalDS(data, 0));

      var negative = new OracleIntervalDS(TimeSpan.FromHours(-5));
      DataValueConverter.WriteIntervalDS(data, 0, negative);
      Assert.Equal(negative, DataValueConverter.ReadIntervalDS(data, 0));

      var ym = new OracleIntervalYM(2, 3);
      DataValueConverter.WriteIntervalYM(data, 0, ym);
      Assert.Equal(new byte[] { 0x80, 0, 0, 2, 63 }, new ArraySegment<byte>(data, 0, 5));
      Assert.Equal(ym, DataValueConverter.ReadIntervalYM(data, 0));
      Assert.Equal("-1-6", new OracleIntervalYM(-18).ToString());
    }
  }
}
