using System.Linq;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>OraclePackage's calls of a stored package's function, procedure and variable, as the stand-in runs the package body.</summary>
  public class PackageTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public PackageTests(OracleServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void APackagesFunctionProcedureAndVariableAreCalledWithTheirParameters()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TABLE PKG_EMP (EMPNO NUMBER(4) PRIMARY KEY, SAL NUMBER(7,2), DEPTNO NUMBER(2))", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO PKG_EMP VALUES (1, 1000, 10)", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO PKG_EMP VALUES (2, 2000, 10)", connection).ExecuteNonQuery();
        new OracleCommand(@"CREATE OR REPLACE PACKAGE EMP_PKG AS
  COUNTER NUMBER := 0;
  FUNCTION ADD_ONE(P_VALUE IN NUMBER, P_NOTE IN OUT VARCHAR2) RETURN NUMBER;
  PROCEDURE RAISE_SAL(P_DEPTNO IN PKG_EMP.DEPTNO%TYPE, P_PCT IN NUMBER, P_TOTAL OUT NUMBER);
END EMP_PKG;", connection).ExecuteNonQuery();
        new OracleCommand(@"CREATE OR REPLACE PACKAGE BODY EMP_PKG AS
  FUNCTION ADD_ONE(P_VALUE IN NUMBER, P_NOTE IN OUT VARCHAR2) RETURN NUMBER IS
  BEGIN
    COUNTER := COUNTER + 1;
    P_NOTE := UPPER(P_NOTE);
    RETURN P_VALUE + 1;
  END ADD_ONE;
  PROCEDURE RAISE_SAL(P_DEPTNO IN PKG_EMP.DEPTNO%TYPE, P_PCT IN NUMBER, P_TOTAL OUT NUMBER) IS
    V_FACTOR NUMBER := P_PCT / 100.0;
  BEGIN
    UPDATE PKG_EMP SET SAL = SAL + SAL * V_FACTOR WHERE DEPTNO = P_DEPTNO;
    SELECT SUM(SAL) INTO P_TOTAL FROM PKG_EMP WHERE DEPTNO = P_DEPTNO;
  END;
END EMP_PKG;", connection).ExecuteNonQuery();
        OraclePackage package = new OraclePackage { Connection = connection, PackageName = "EMP_PKG" };
        object[] args = { 41, "x" };
        Assert.Equal(42, package.CallFunctionTyped("ADD_ONE", typeof(int), args));
        Assert.Equal("X", args[1]);
        Assert.Equal(1, package.GetVariableValue("COUNTER", OracleDbType.Integer));
        package.SetVariableValue("COUNTER", 10);
        Assert.Equal(10, package.GetVariableValue("COUNTER", OracleDbType.Integer));
        Assert.Equal(new[] { "P_DEPTNO Number Input", "P_PCT Number Input", "P_TOTAL Number Output" },
          package.GetProcedureParameters("RAISE_SAL").Cast<OracleParameter>().Select(p => p.ParameterName + " " + p.OracleDbType + " " + p.Direction).ToArray());
        object[] raise = { 10, 10, null };
        package.InvokeProcedure("RAISE_SAL", raise);
        Assert.Equal("3300", raise[2]); // a null argument binds as VARCHAR2
        Assert.Equal(1100m, new OracleCommand("SELECT SAL FROM PKG_EMP WHERE EMPNO = 1", connection).ExecuteScalar());
        Assert.Throws<OracleException>(() => package.InvokeProcedure("NO_SUCH"));
      }
    }
  }
}
