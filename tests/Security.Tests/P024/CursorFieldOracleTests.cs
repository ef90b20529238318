using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.Data.Oracle;
using Samples;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P024
{
  // The cursor-field demo as a user drives it against the stand-in Oracle server: Connect, Create
  // (the DEPT/EMP script), Fill (departments with a CURSOR() column of their employees, filled as
  // the child table DeptEmp), edit a department and an employee, Update.
  public class CursorFieldOracleTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public CursorFieldOracleTests(OracleServerFixture server) { this.server = server; }

    private static T Field<T>(object owner, string name)
    {
      return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    [Fact]
    public void FillShowsEachDepartmentsEmployeesAndUpdateWritesBothTables()
    {
      using (MainForm main = new MainForm(server.ConnectionString()))
      {
        main.Show();
        ListBox demos = main.Controls.OfType<ListBox>().Single();
        demos.SelectedIndex = demos.Items.Cast<Demo>().ToList().FindIndex(d => d is CursorFieldDemo);
        main.Controls.OfType<Button>().Single(b => b.Text == "Connect").PerformClick();
        main.Controls.OfType<Button>().Single(b => b.Text == "Create").PerformClick();
        Application.DoEvents();

        CursorFieldDemoControl demo = (CursorFieldDemoControl)main.Controls.OfType<Panel>().Single().Controls[0];
        Field<Button>(demo, "btFill").PerformClick();
        Application.DoEvents();
        DataSet data = Field<DataSet>(demo, "dataSet");
        DataTable dept = data.Tables["Dept"], emp = data.Tables["DeptEmp"];
        Assert.Equal(4, dept.Rows.Count);
        DataRow accounting = dept.Select("DEPTNO = 10").Single();
        DataRow[] staff = accounting.GetChildRows(dept.ChildRelations[0]);
        Assert.NotEmpty(staff);
        Assert.All(staff, e => Assert.Equal(10m, e["DEPTNO"]));
        Assert.Equal(staff.Length, Field<DataGrid>(demo, "detailGrid").BindingContext[data, "Dept.DeptEmp"].Count);
        accounting["LOC"] = "BOSTON";
        staff[0]["SAL"] = 1234m;
        Field<Button>(demo, "btUpdate").PerformClick();
        object empno = staff[0]["EMPNO"];
        using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
        {
          connection.Open();
          Assert.Equal("BOSTON", new OracleCommand("SELECT LOC FROM DEPT WHERE DEPTNO = 10", connection).ExecuteScalar());
          OracleCommand sal = new OracleCommand("SELECT SAL FROM EMP WHERE EMPNO = :e", connection);
          sal.Parameters.Add("e", empno);
          Assert.Equal(1234m, sal.ExecuteScalar());
        }
      }
    }
  }
}
