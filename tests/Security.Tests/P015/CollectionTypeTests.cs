using System;
using System.Linq;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>VARRAY and nested-table values written through SQL constructors and OracleArray/OracleTable parameters and read back; REF values dereferenced.</summary>
  public class CollectionTypeTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public CollectionTypeTests(OracleServerFixture server)
    {
      this.server = server;
    }

    private static void Execute(OracleConnection connection, params string[] statements)
    {
      foreach (string sql in statements)
        new OracleCommand(sql, connection).ExecuteNonQuery();
    }

    [Fact]
    public void AVarrayAndANestedTableOfObjectsAreWrittenAndReadBackElementByElement()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        Execute(connection,
          "CREATE TYPE TNUMS AS VARRAY(5) OF NUMBER",
          "CREATE TYPE TMEMBER AS OBJECT (NAME VARCHAR2(20), AGE NUMBER)",
          "CREATE TYPE TMEMBERS AS TABLE OF TMEMBER",
          "CREATE TABLE CREWS (ID NUMBER, SCORES TNUMS, MEMBERS TMEMBERS) NESTED TABLE MEMBERS STORE AS CREW_MEMBERS",
          "INSERT INTO CREWS VALUES (1, TNUMS(1, 2.5, NULL), TMEMBERS(TMEMBER('Ann', 30), TMEMBER('Bob', NULL)))");
        OracleArray scores = new OracleArray("TNUMS", connection);
        scores.Add(7);
        OracleTable members = new OracleTable("TMEMBERS", connection);
        OracleObject member = new OracleObject("TMEMBER", connection);
        member["NAME"] = "Cid";
        member["AGE"] = 41;
        members.Add(member);
        OracleCommand insert = new OracleCommand("INSERT INTO CREWS VALUES (2, :scores, :members)", connection);
        insert.Parameters.Add("scores", OracleDbType.Array).Value = scores;
        insert.Parameters.Add("members", OracleDbType.Table).Value = members;
        Assert.Equal(1, insert.ExecuteNonQuery());

        using (OracleDataReader reader = new OracleCommand("SELECT SCORES, MEMBERS FROM CREWS ORDER BY ID", connection).ExecuteReader())
        {
          Assert.Equal(new[] { typeof(OracleArray), typeof(OracleTable) }, new[] { reader.GetFieldType(0), reader.GetFieldType(1) });
          Assert.True(reader.Read());
          Assert.Equal(new object[] { 1m, 2.5m, DBNull.Value }, ((OracleArray)reader.GetValue(0)).Cast<object>());
          Assert.Equal(new object[] { "Ann", 30m, "Bob", DBNull.Value }, ((OracleTable)reader.GetValue(1)).Cast<OracleObject>().SelectMany(m => new[] { m["NAME"], m["AGE"] }));
          Assert.True(reader.Read());
          Assert.Equal(new object[] { 7m }, ((OracleArray)reader.GetValue(0)).Cast<object>());
          Assert.Equal(new object[] { "Cid", 41m }, ((OracleTable)reader.GetValue(1)).Cast<OracleObject>().SelectMany(m => new[] { m["NAME"], m["AGE"] }));
        }
        // A constructor of a type that does not exist is the server's error.
        OracleException error = Assert.Throws<OracleException>(() => Execute(connection, "INSERT INTO CREWS VALUES (3, TNOSUCH(1), NULL)"));
        Assert.Equal(904, error.Code);
      }
    }

    [Fact]
    public void ARefReadFromARowIsDereferencedToItsObject()
    {
      using (OracleConnection connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        Execute(connection,
          "CREATE TYPE TCHIEF AS OBJECT (NAME VARCHAR2(20), AGE NUMBER)",
          "CREATE TABLE CHIEFS OF TCHIEF",
          "CREATE TYPE TUNIT AS OBJECT (TITLE VARCHAR2(20), LEADER REF TCHIEF)",
          "CREATE TABLE UNITS (ID NUMBER, UNIT TUNIT, BOSS REF TCHIEF)",
          "INSERT INTO CHIEFS VALUES ('Ann', 30)",
          "INSERT INTO CHIEFS VALUES ('Bob', 40)",
          "INSERT INTO UNITS VALUES (1, TUNIT('red', (SELECT REF(c) FROM CHIEFS c WHERE c.NAME = 'Ann')), (SELECT REF(c) FROM CHIEFS c WHERE c.NAME = 'Bob'))");
        using (OracleDataReader reader = new OracleCommand("SELECT UNIT, BOSS FROM UNITS", connection).ExecuteReader())
        {
          Assert.Equal(typeof(OracleRef), reader.GetFieldType(1));
          Assert.True(reader.Read());
          OracleObject leader = (OracleObject)((OracleRef)((OracleObject)reader.GetValue(0))["LEADER"]).GetObject();
          OracleObject boss = (OracleObject)((OracleRef)reader.GetValue(1)).GetObject();
          Assert.Equal(new object[] { "Ann", "Bob", 40m }, new[] { leader["NAME"], boss["NAME"], boss["AGE"] });
        }
        // A REF whose row is gone is the server's error.
        Execute(connection, "DELETE FROM CHIEFS WHERE NAME = 'Bob'");
        using (OracleDataReader reader = new OracleCommand("SELECT BOSS FROM UNITS", connection).ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(21700, Assert.Throws<OracleException>(() => ((OracleRef)reader.GetValue(0)).GetObject()).Code);
        }
      }
    }
  }
}
