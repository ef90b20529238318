using System.Linq;
using Devart.Data.Oracle;
using Devart.DbMonitor;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>
  /// OraclePackage's calls as the session sends them (the stand-in has no packages, so each call
  /// ends in the server's error; the monitor shows the statement and parameters it got).
  /// </summary>
  public class PackageTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public PackageTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void FunctionsAndVariablesAreCalledInThePackageWithTheResultFirst()
    {
      MonitorHookTests.Listen(reader =>
      {
        using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
        {
          connection.Open();
          MonitorHookTests.Read(reader);
          MonitorHookTests.Read(reader);
          OraclePackage package = new OraclePackage { Connection = connection, PackageName = "EMP_PKG" };
          object[] args = { 41, "x" };
          Assert.Throws<OracleException>(() => package.CallFunctionTyped("ADD_ONE", typeof(int), args));
          QueryMessage call = MonitorHookTests.Read(reader);
          Assert.Equal("EMP_PKG.ADD_ONE", call.Text);
          Assert.Equal(new[] { "RESULT ReturnValue null", "p0 InputOutput 41", "p1 InputOutput x" },
            call.Rows.ConvertAll(row => (row.Name + " " + row.Direction + " " + row.Value).Trim()).ToArray());
          MonitorHookTests.Read(reader);
          Assert.Throws<OracleException>(() => package.GetVariableValue("COUNTER", OracleDbType.Integer));
          Assert.Equal("begin :value := EMP_PKG.COUNTER; end;", MonitorHookTests.Read(reader).Text);
          package.PackageName = null;
          Assert.Throws<System.InvalidOperationException>(() => package.InvokeProcedure("P"));
        }
      });
    }
  }
}
