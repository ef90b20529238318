using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Samples;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P024
{
  // The object-type demo as a user drives it against the stand-in Oracle server: Connect, Create
  // (the types TAddress, TPerson, TEmp and the tables EmpObject and EmpTable), Fill (each Person
  // read as an OracleObject, its Address as a nested one), Drop.
  public class ObjectDemoOracleTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public ObjectDemoOracleTests(OracleServerFixture server) { this.server = server; }

    [Fact]
    public void FillShowsThePersonsAttributesAndDropRemovesTheTypes()
    {
      using (MainForm main = new MainForm(server.ConnectionString()))
      {
        ObjectDemoControl demo = DemoBrowser.Start<ObjectDemo, ObjectDemoControl>(main);
        demo.Controls.OfType<Button>().Single(b => b.Text == "Fill").PerformClick();
        Application.DoEvents();
        DataTable rows = (DataTable)demo.Controls.OfType<DataGridView>().Single().DataSource;
        Assert.Equal(new object[] { 2m, "JONES", "USA", "New York", "Street", 418m, "5689676", new DateTime(1965, 7, 19), "MANAGER", new DateTime(1995, 10, 23), 1600m },
          rows.Rows[1].ItemArray);

        main.Controls.OfType<Button>().Single(b => b.Text == "Drop").PerformClick();
      }
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        Assert.Equal(942, Assert.Throws<OracleException>(() => new OracleCommand("SELECT * FROM EmpObject", connection).ExecuteReader()).ErrorCode);
        Assert.Equal(0m, new OracleCommand("SELECT COUNT(*) FROM ALL_TYPES", connection).ExecuteScalar());
      }
    }
  }
}
