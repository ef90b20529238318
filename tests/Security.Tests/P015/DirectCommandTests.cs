using System;
using System.Data;
using System.Linq;
using Devart.Data.Oracle;
using Xunit;

namespace Security.Tests.P015
{
  /// <summary>
  /// Commands through the public classes over the direct client (OracleConnectionCore.Execute,
  /// OracleStatementResult) against the stand-in server: statements with parameters, readers,
  /// transactions, a DataAdapter.
  /// </summary>
  public class DirectCommandTests : IClassFixture<OracleServerFixture>
  {
    private readonly OracleServerFixture server;

    public DirectCommandTests(OracleServerFixture server)
    {
      this.server = server;
    }

    private OracleConnection Open(string table)
    {
      var connection = new OracleConnection(server.ConnectionString());
      connection.Open();
      new OracleCommand("CREATE TABLE " + table + " (ID NUMBER(10), NAME VARCHAR2(20), CREATED DATE, DATA RAW(16))", connection).ExecuteNonQuery();
      return connection;
    }

    [Fact]
    public void NationalCharacterBindsRoundTrip()
    {
      using (OracleConnection connection = Open("T_NCHAR"))
      {
        var insert = new OracleCommand("INSERT INTO T_NCHAR (ID, NAME) VALUES (:id, :name)", connection);
        insert.Parameters.Add(new OracleParameter("id", 1));
        insert.Parameters.Add(new OracleParameter("name", OracleDbType.NVarChar) { Value = "ABC\u00e9" });
        Assert.Equal(1, insert.ExecuteNonQuery());
        var query = new OracleCommand("SELECT NAME FROM T_NCHAR WHERE NAME = :name", connection);
        query.Parameters.Add(new OracleParameter("name", OracleDbType.NChar) { Value = "ABC\u00e9" });
        Assert.Equal("ABC\u00e9", query.ExecuteScalar());
        var block = new OracleCommand("BEGIN :x := :y || 'D'; END;", connection);
        block.Parameters.Add(new OracleParameter("x", OracleDbType.NVarChar, 20, ParameterDirection.Output));
        block.Parameters.Add(new OracleParameter("y", OracleDbType.NClob) { Value = "ABC" });
        block.ExecuteNonQuery();
        Assert.Equal("ABCD", block.Parameters["x"].Value);
      }
    }

    [Fact]
    public void StatementsBindParametersByNamePositionAndArrayAndReadTypedValues()
    {
      using (OracleConnection connection = Open("T_STMT"))
      {
        var insert = new OracleCommand("INSERT INTO T_STMT VALUES (:id, :name, :created, :data)", connection);
        insert.Parameters.Add(new OracleParameter("id", 1));
        insert.Parameters.Add(new OracleParameter("name", "one"));
        insert.Parameters.Add(new OracleParameter("created", new DateTime(2020, 1, 2, 3, 4, 5)));
        insert.Parameters.Add(new OracleParameter("data", new byte[] { 1, 2, 3 }));
        Assert.Equal(1, insert.ExecuteNonQuery());

        var array = new OracleCommand("INSERT INTO T_STMT (ID, NAME) VALUES (:id, :name)", connection);
        array.Parameters.Add(new OracleParameter("id", new object[] { 2, 3 }));
        array.Parameters.Add(new OracleParameter("name", new object[] { "two", null }));
        Assert.Equal(2, array.ExecuteArray(2));
        Assert.Equal(2, new OracleCommand("UPDATE T_STMT SET NAME = UPPER(NAME) WHERE ID < 3", connection).ExecuteNonQuery());

        var query = new OracleCommand("SELECT ID, NAME, CREATED, DATA FROM T_STMT ORDER BY ID", connection) { FetchSize = 2 };
        using (OracleDataReader empty = new OracleCommand("SELECT ID FROM T_STMT WHERE ID < 0", connection).ExecuteReader())
          Assert.False(empty.HasRows);
        using (OracleDataReader reader = query.ExecuteReader())
        {
          Assert.True(reader.HasRows);
          Assert.Equal(new[] { "ID", "NAME", "CREATED", "DATA" }, new[] { reader.GetName(0), reader.GetName(1), reader.GetName(2), reader.GetName(3) });
          Assert.True(reader.Read());
          Assert.Equal(1, reader.GetInt32(0));
          Assert.Equal("ONE", reader.GetString(1));
          Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), reader.GetDateTime(2));
          Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])reader.GetValue(3));
          Assert.True(reader.Read());
          Assert.True(reader.IsDBNull(2));
          Assert.True(reader.Read());   // the third row comes with the second fetch
          Assert.True(reader.IsDBNull(1));
          Assert.False(reader.Read());
        }

        var comment = new OracleCommand("SELECT NAME FROM T_STMT\n-- read by the nightly job\tat 02:30\nWHERE ID = :id", connection);
        comment.Parameters.Add(new OracleParameter("id", 2));
        Assert.Equal("TWO", comment.ExecuteScalar());
        var positional = new OracleCommand("SELECT NAME FROM T_STMT WHERE ID = :anything", connection) { PassParametersByName = false };
        positional.Parameters.Add(new OracleParameter("p1", 2));
        Assert.Equal("TWO", positional.ExecuteScalar());
        Assert.Equal(3m, new OracleCommand("SELECT COUNT(*) FROM T_STMT", connection).ExecuteScalar());
      }
    }

    [Fact]
    public void LobColumnsComeBackWhole()
    {
      using (var connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TABLE T_LOB (C CLOB, B BLOB)", connection).ExecuteNonQuery();
        var insert = new OracleCommand("INSERT INTO T_LOB VALUES (:c, :b)", connection);
        insert.Parameters.Add(new OracleParameter("c", OracleDbType.Clob) { Value = new string('x', 10000) });
        insert.Parameters.Add(new OracleParameter("b", OracleDbType.Blob) { Value = new byte[20000] });
        insert.ExecuteNonQuery();
        using (OracleDataReader reader = new OracleCommand("SELECT C, B FROM T_LOB", connection).ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(new[] { OracleDbType.Clob, OracleDbType.Blob }, new[] { reader.GetOracleDbType(0), reader.GetOracleDbType(1) });
          Assert.Equal(10000, reader.GetString(0).Length);
          Assert.Equal(20000, ((byte[])reader.GetValue(1)).Length);
        }
      }
    }

    [Fact]
    public void NumberMappingsOfTheConnectionSetTheTypesNumbersAreReadAs()
    {
      using (var connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        connection.NumberMappings.Add(OracleNumberType.Number, 1, typeof(bool));
        connection.NumberMappings.Add(OracleNumberType.Number, 2, 9, typeof(int));
        new OracleCommand("CREATE TABLE T_NUM (FLAG NUMBER(1), QTY NUMBER(5), PRICE NUMBER(10,2))", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO T_NUM VALUES (1, 42, 9.5)", connection).ExecuteNonQuery();
        using (OracleDataReader reader = new OracleCommand("SELECT FLAG, QTY, PRICE FROM T_NUM", connection).ExecuteReader())
        {
          Assert.Equal(new[] { typeof(bool), typeof(int), typeof(decimal) }, new[] { reader.GetFieldType(0), reader.GetFieldType(1), reader.GetFieldType(2) });
          Assert.True(reader.Read());
          Assert.Equal(new object[] { true, 42, 9.5m }, new[] { reader.GetValue(0), reader.GetValue(1), reader.GetValue(2) });
        }
      }
    }

    [Fact]
    public void OutParametersAndRefCursorsComeBackAndServerErrorsAreOracleExceptions()
    {
      using (OracleConnection connection = Open("T_OUT"))
      {
        new OracleCommand("INSERT INTO T_OUT (ID, NAME) VALUES (7, 'seven')", connection).ExecuteNonQuery();
        var block = new OracleCommand("BEGIN SELECT NAME INTO :name FROM T_OUT WHERE ID = :id; END;", connection);
        var name = new OracleParameter("name", OracleDbType.VarChar, 20, ParameterDirection.Output);
        block.Parameters.Add(name);
        block.Parameters.Add(new OracleParameter("id", 7));
        block.ExecuteNonQuery();
        Assert.Equal("seven", name.Value);
        var open = new OracleCommand("BEGIN OPEN :c FOR SELECT ID FROM T_OUT; END;", connection);
        open.Parameters.Add(new OracleParameter("c", OracleDbType.Cursor) { Direction = ParameterDirection.Output });
        using (OracleDataReader cursor = open.ExecuteReader())
        {
          Assert.True(cursor.Read());
          Assert.Equal(7, cursor.GetInt32(0));
        }

        var error = Assert.Throws<OracleException>(() => new OracleCommand("SELECT * FROM NO_SUCH_TABLE", connection).ExecuteReader());
        Assert.Equal(942, error.ErrorCode);
        Assert.Equal(1m, new OracleCommand("SELECT COUNT(*) FROM T_OUT", connection).ExecuteScalar());
      }
    }

    [Fact]
    public void RefCursorOutParametersAreOracleCursorsAndANullCursorIsDBNull()
    {
      using (OracleConnection connection = Open("T_CUR"))
      {
        new OracleCommand("INSERT INTO T_CUR (ID, NAME) VALUES (1, 'one')", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO T_CUR (ID, NAME) VALUES (2, 'two')", connection).ExecuteNonQuery();
        new OracleCommand(@"CREATE OR REPLACE PACKAGE CUR_PKG AS
  PROCEDURE GET_BOTH(P_ID IN NUMBER, P_ALL OUT SYS_REFCURSOR, P_ONE OUT SYS_REFCURSOR, P_NONE OUT SYS_REFCURSOR);
END CUR_PKG;", connection).ExecuteNonQuery();
        new OracleCommand(@"CREATE OR REPLACE PACKAGE BODY CUR_PKG AS
  PROCEDURE GET_BOTH(P_ID IN NUMBER, P_ALL OUT SYS_REFCURSOR, P_ONE OUT SYS_REFCURSOR, P_NONE OUT SYS_REFCURSOR) IS
  BEGIN
    OPEN P_ALL FOR SELECT ID, NAME FROM T_CUR ORDER BY ID;
    OPEN P_ONE FOR SELECT NAME FROM T_CUR WHERE ID = P_ID;
  END;
END CUR_PKG;", connection).ExecuteNonQuery();
        var call = new OracleCommand("CUR_PKG.GET_BOTH", connection) { CommandType = CommandType.StoredProcedure };
        call.Parameters.Add(new OracleParameter("P_ID", 2));
        foreach (string name in new[] { "P_ALL", "P_ONE", "P_NONE" })
          call.Parameters.Add(new OracleParameter(name, OracleDbType.Cursor) { Direction = ParameterDirection.Output });
        call.ExecuteNonQuery();

        Assert.Equal(DBNull.Value, call.Parameters["P_NONE"].Value);
        // The second cursor is read first: each value reads its own cursor.
        using (OracleDataReader one = ((OracleCursor)call.Parameters["P_ONE"].Value).GetDataReader())
        {
          Assert.True(one.Read());
          Assert.Equal("two", one.GetString(0));
          Assert.False(one.Read());
        }
        using (OracleDataReader all = ((OracleCursor)call.Parameters["P_ALL"].Value).GetDataReader())
        {
          Assert.True(all.Read());
          Assert.Equal(1, all.GetInt32(0));
          Assert.True(all.Read());
          Assert.Equal("two", all.GetString(1));
          Assert.False(all.Read());
        }
      }
    }

    [Fact]
    public void TransactionsRollBackAndCommitWhileOtherStatementsCommitAsTheyRun()
    {
      using (OracleConnection connection = Open("T_TX"))
      {
        new OracleCommand("INSERT INTO T_TX (ID) VALUES (1)", connection).ExecuteNonQuery();
        OracleTransaction transaction = connection.BeginTransaction();
        new OracleCommand("DELETE FROM T_TX", connection).ExecuteNonQuery();
        transaction.Rollback();
        Assert.Equal(1m, new OracleCommand("SELECT COUNT(*) FROM T_TX", connection).ExecuteScalar());

        transaction = connection.BeginTransaction();
        new OracleCommand("INSERT INTO T_TX (ID) VALUES (2)", connection).ExecuteNonQuery();
        transaction.Commit();
      }
      using (var other = new OracleConnection(server.ConnectionString()))
      {
        other.Open();
        Assert.Equal(2m, new OracleCommand("SELECT COUNT(*) FROM T_TX", other).ExecuteScalar());
      }
    }

    [Fact]
    public void DataAdapterFillsATableAndTheCommandBuilderWritesItsChangesBack()
    {
      using (var connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TABLE T_FILL (ID NUMBER(10) PRIMARY KEY, NAME VARCHAR2(20))", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO T_FILL VALUES (1, 'a')", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO T_FILL VALUES (2, 'b')", connection).ExecuteNonQuery();
        var adapter = new OracleDataAdapter("SELECT ID, NAME FROM T_FILL ORDER BY ID", connection);
        new OracleCommandBuilder(adapter);
        var table = new DataTable();
        Assert.Equal(2, adapter.Fill(table));
        Assert.Equal(typeof(decimal), table.Columns["ID"].DataType);
        table.Rows[0]["NAME"] = "changed";
        table.Rows[1].Delete();
        table.Rows.Add(3, "added");
        Assert.Equal(3, adapter.Update(table));

        var read = new DataTable();
        adapter.Fill(read);
        Assert.Equal(new object[] { 1m, "changed", 3m, "added" }, new[] { read.Rows[0][0], read.Rows[0][1], read.Rows[1][0], read.Rows[1][1] });
      }
    }

    [Fact]
    public void OracleDataTableOpensAndWritesItsChangesBack()
    {
      using (var connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TABLE T_ODT (ID NUMBER(10) PRIMARY KEY, NAME VARCHAR2(20))", connection).ExecuteNonQuery();
        new OracleCommand("INSERT INTO T_ODT VALUES (1, 'a')", connection).ExecuteNonQuery();
        var table = new OracleDataTable("SELECT ID, NAME FROM T_ODT", connection);
        table.Open();
        Assert.Equal("a", Assert.Single(table.Rows.Cast<DataRow>())["NAME"]);
        table.Rows[0]["NAME"] = "b";
        table.Rows.Add(2, "c");
        Assert.Equal(2, table.Update());
        Assert.Equal("b,c", string.Join(",", new OracleCommand("SELECT NAME FROM T_ODT ORDER BY ID", connection).ExecuteScalar(), new OracleCommand("SELECT NAME FROM T_ODT WHERE ID = 2", connection).ExecuteScalar()));
      }
      // A table on a closed connection opens it for the read and closes it again, also when the select fails.
      using (var closed = new OracleConnection(server.ConnectionString()))
      {
        Assert.Throws<OracleException>(() => new OracleDataTable("SELECT ID, NAME FROM T_ODT_MISSING", closed).Open());
        Assert.Equal(ConnectionState.Closed, closed.State);
      }
    }

    [Fact]
    public void ScriptRunsItsStatementsAndSlashEndedBlocksInOrder()
    {
      using (var connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleScript("CREATE TABLE T_SCRIPT (A NUMBER);\nINSERT INTO T_SCRIPT VALUES (1);\nBEGIN\n  INSERT INTO T_SCRIPT VALUES (2);\nEND;\n/\nUPDATE T_SCRIPT SET A = A * 10;\n", connection).Execute();
        Assert.Equal(30m, new OracleCommand("SELECT SUM(A) FROM T_SCRIPT", connection).ExecuteScalar());
        // NUMBER arithmetic is decimal: no binary floating-point remainders.
        new OracleScript("INSERT INTO T_SCRIPT VALUES (11.5);\nINSERT INTO T_SCRIPT VALUES (8.99);\n", connection).Execute();
        Assert.Equal(20.49m, new OracleCommand("SELECT SUM(A) FROM T_SCRIPT WHERE A NOT IN (10, 20)", connection).ExecuteScalar());
        using (OracleDataReader reader = new OracleCommand("SELECT 11.5 + 8.99, 0.1 * 3 FROM DUAL", connection).ExecuteReader())
        {
          Assert.True(reader.Read());
          Assert.Equal(new object[] { 20.49m, 0.3m }, new[] { reader[0], reader[1] });
        }
      }
    }

    [Fact]
    public void SchemaCollectionsComeFromTheDataDictionaryByRestriction()
    {
      using (var connection = new OracleConnection(server.ConnectionString()))
      {
        connection.Open();
        new OracleCommand("CREATE TABLE T_SCHEMA (ID NUMBER(5) PRIMARY KEY, NAME VARCHAR2(30) NOT NULL)", connection).ExecuteNonQuery();
        Assert.Single(connection.GetSchema("Tables", new[] { null, "T_SCHEMA" }).Rows);
        Assert.Empty(connection.GetSchema("Tables", new[] { null, "NO_SUCH" }).Rows);
        DataTable columns = connection.GetSchema("Columns", new[] { OracleServerFixture.User.ToUpperInvariant(), "T_SCHEMA" });
        Assert.Equal(new object[] { "ID", "NAME" }, new[] { columns.Rows[0]["Name"], columns.Rows[1]["Name"] });
        Assert.Equal(new object[] { "VARCHAR2", 30, "N" }, new[] { columns.Rows[1]["DataType"], Convert.ToInt32(columns.Rows[1]["Length"]), columns.Rows[1]["Nullable"] });
        Assert.Equal("ID", ((DataRow)Assert.Single(connection.GetSchema("PrimaryKeyColumns", new[] { null, "T_SCHEMA" }).Rows))["Name"]);
        Assert.Equal("Yes", ((DataRow)Assert.Single(connection.GetSchema("Indexes", new[] { null, null, null, "T_SCHEMA" }).Rows))["IsUnique"]);

        // A foreign key's columns with the columns they reference; sequences; package routines.
        new OracleCommand("CREATE TABLE T_SCHEMA_REF (ID NUMBER(5) PRIMARY KEY, PARENT NUMBER(5) REFERENCES T_SCHEMA (ID))", connection).ExecuteNonQuery();
        DataRow key = (DataRow)Assert.Single(connection.GetSchema("FullForeignKeyColumns", new[] { "SCOTT", "T_SCHEMA_REF" }).Rows);
        Assert.Equal("PARENT T_SCHEMA ID", key["Name"] + " " + key["ReferencedTable"] + " " + key["ReferencedColumn"]);
        new OracleCommand("CREATE SEQUENCE T_SCHEMA_SEQ START WITH 5", connection).ExecuteNonQuery();
        Assert.Equal(5m, Convert.ToDecimal(((DataRow)Assert.Single(connection.GetSchema("Sequences", new[] { "SCOTT", "T_SCHEMA_SEQ" }).Rows))["LastNumber"]));
        new OracleCommand("CREATE PACKAGE T_SCHEMA_PKG AS PROCEDURE RUN_IT(X NUMBER); FUNCTION GET_IT RETURN NUMBER; END;", connection).ExecuteNonQuery();
        DataTable routines = connection.GetSchema("Procedures", new[] { "SCOTT", "T_SCHEMA_PKG" });
        Assert.Equal(new[] { "GET_IT", "RUN_IT" }, routines.Rows.Cast<DataRow>().Select(r => (string)r["Name"]).OrderBy(n => n));
        Assert.Throws<ArgumentException>(() => connection.GetSchema("Clusters"));
      }
    }
  }
}
