using System.ComponentModel;
using System.Drawing.Design;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>The package's name editor lists the user's packages on the stand-in.</summary>
  [Collection("Windows")]
  public class PackageNameEditorTests : IClassFixture<OracleServerFixture>
  {
    readonly OracleServerFixture server;

    public PackageNameEditorTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void PackageNameIsPickedFromTheUsersPackages()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE OR REPLACE PACKAGE ED_PKG AS\n  COUNTER NUMBER := 0;\nEND ED_PKG;", connection).ExecuteNonQuery();
        connection.Close();
        OraclePackage package = new OraclePackage { Connection = connection };
        EditorService service = new EditorService(new System.ComponentModel.Design.ServiceContainer()) { Pick = "ED_PKG" };
        UITypeEditor editor = (UITypeEditor)TypeDescriptor.GetProperties(package)["PackageName"].GetEditor(typeof(UITypeEditor));
        package.PackageName = (string)Assert.IsType<OraclePackageNameEditor>(editor).EditValue(new PropertyEditorTests.Context { Instance = package }, service, null);
        Assert.Equal("ED_PKG", package.PackageName);
        Assert.Contains("ED_PKG", service.Offered);
      }
    }
  }
}
