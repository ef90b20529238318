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
  // The cursor-field demo as a user drives it against the stand-in Oracle server: Connect, Create
  // (the DEPT/EMP script), Fill (departments with a CURSOR() column of their employees, filled as
  // the child table DeptEmp), edit a department and an employee, Update.
  public class CursorFieldOracleTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public CursorFieldOracleTests(OracleServerFixture server) { this.server = server; }

    [Fact]
    public void FillShowsEachDepartmentsEmployeesAndUpdateWritesBothTables()
    {
      using (MainForm main = new MainForm(server.ConnectionString()))
      {
        CursorFieldDemoControl demo = DemoBrowser.Start<CursorFieldDemo, CursorFieldDemoControl>(main);
        DemoBrowser.Field<Button>(demo, "btFill").PerformClick();
        Application.DoEvents();
        DataSet data = DemoBrowser.Field<DataSet>(demo, "dataSet");
        DataTable dept = data.Tables["Dept"], emp = data.Tables["DeptEmp"];
        Assert.Equal(4, dept.Rows.Count);
        DataRow accounting = dept.Select("DEPTNO = 10").Single();
        DataRow[] staff = accounting.GetChildRows(dept.ChildRelations[0]);
        Assert.NotEmpty(staff);
        Assert.All(staff, e => Assert.Equal(10m, e["DEPTNO"]));
        Assert.Equal(staff.Length, DemoBrowser.Field<DataGrid>(demo, "detailGrid").BindingContext[data, "Dept.DeptEmp"].Count);
        accounting["LOC"] = "BOSTON";
        staff[0]["SAL"] = 1234m;
        DemoBrowser.Field<Button>(demo, "btUpdate").PerformClick();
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
