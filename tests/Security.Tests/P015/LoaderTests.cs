using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>The column rules OracleLoader builds its INSERT and batch size from.</summary>
  public class LoaderTests
  {
    [Fact]
    public void ColumnsKeepSizeAndPrecisionOnlyForTheirTypesAndSerializeThroughTheirConstructor()
    {
      OracleLoaderColumnCollection columns = new OracleLoaderColumnCollection();
      columns.Add("ID", OracleDbType.Number, 10, 6, 0, "");
      columns.Add("HIRED", OracleDbType.Date, 7, 0, 0, "dd.mm.yyyy");
      Assert.Equal(new[] { 0, 6 }, new[] { columns["id"].Size, columns["ID"].Precision });
      Assert.Equal(0, columns[1].Size);
      columns[1].Precision = 5;
      Assert.Equal(0, columns[1].Precision);
      InstanceDescriptor descriptor = (InstanceDescriptor)TypeDescriptor.GetConverter(columns[1]).ConvertTo(columns[1], typeof(InstanceDescriptor));
      OracleLoaderColumn copy = (OracleLoaderColumn)descriptor.Invoke();
      Assert.Equal(new object[] { "HIRED", OracleDbType.Date, "dd.mm.yyyy" }, new object[] { copy.Name, copy.DbType, copy.FormatString });
    }
  }
}
