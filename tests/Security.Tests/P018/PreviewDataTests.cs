using System.Data;
using System.Linq;
using Devart.Common.Design;
using Devart.Data.Oracle;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P018
{
  // Preview Data of the DataSet Manager and Editor: a table with its own select command reads its
  // rows from the stand-in server when the preview shows it.
  public class PreviewDataTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public PreviewDataTests(OracleServerFixture server) { this.server = server; }

    [Fact]
    public void ThePreviewReadsTheTablesRows()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        using (OracleCommand command = new OracleCommand("CREATE TABLE DEPT (DEPTNO NUMBER(2) PRIMARY KEY, DNAME VARCHAR2(14))", connection))
          command.ExecuteNonQuery();
        using (OracleCommand command = new OracleCommand("INSERT INTO DEPT VALUES (10, 'ACCOUNTING')", connection))
          command.ExecuteNonQuery();
        using (OracleCommand command = new OracleCommand("INSERT INTO DEPT VALUES (20, 'RESEARCH')", connection))
          command.ExecuteNonQuery();

        OracleDataTable dept = new OracleDataTable("SELECT DEPTNO, DNAME FROM DEPT ORDER BY DEPTNO", connection);
        using (DataSetEditorDialog preview = new DataSetEditorDialog(dept, null))
          Assert.Equal(new[] { "ACCOUNTING", "RESEARCH" }, dept.Rows.Cast<DataRow>().Select(r => (string)r["DNAME"]));
      }
    }
  }
}
