using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Design;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P016
{
  /// <summary>The loader's designer on a design surface, its verb reading the table from the stand-in server.</summary>
  [Collection("Windows")]
  public class LoaderDesignerTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public LoaderDesignerTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void CreateColumnsVerbReadsTheTablesColumns()
    {
      using (OracleConnection setup = new OracleConnection(server.ConnectionString()))
      {
        setup.Open();
        new OracleCommand("CREATE TABLE LOAD_DEPT (DEPTNO NUMBER(2), DNAME VARCHAR2(14))", setup).ExecuteNonQuery();
      }
      using (DesignSurface surface = new DesignSurface(typeof(Form)))
      {
        IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
        OracleConnection connection = (OracleConnection)host.CreateComponent(typeof(OracleConnection), "oracleConnection1");
        connection.ConnectionString = server.ConnectionString();
        OracleLoader loader = (OracleLoader)host.CreateComponent(typeof(OracleLoader), "oracleLoader1");
        loader.SetConnection(connection);
        loader.SetTableName("LOAD_DEPT");
        IDesigner designer = host.GetDesigner(loader);
        Assert.IsType<OracleLoaderDesigner>(designer);

        designer.Verbs.Cast<DesignerVerb>().Single(v => v.Text == "Create Columns").Invoke();

        Assert.Equal(new[] { "DEPTNO", "DNAME" }, loader.Columns.Cast<OracleLoaderColumn>().Select(c => c.Name));
        connection.Close();
      }
    }
  }
}
