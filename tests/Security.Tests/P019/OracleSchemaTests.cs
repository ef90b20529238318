using System;
using System.Data;
using System.Linq;
using Devart.Data.Oracle;
using Devart.Data.Oracle.AnalysisServices;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P019
{
	/// <summary>The designer's schema (OracleSchema) over the provider's OracleConnection, against the stand-in server.</summary>
	public class OracleSchemaTests : IClassFixture<OracleServerFixture>
	{
		private readonly OracleServerFixture server;

		public OracleSchemaTests(OracleServerFixture server)
		{
			this.server = server;
		}

		[Fact]
		public void TablesColumnsAndKeysComeUnderTheDesignersNames()
		{
			using (var connection = new OracleConnection(server.ConnectionString()))
			{
				connection.Open();
				foreach (string ddl in new[] {
					"CREATE TABLE AS_DEPT (DEPTNO NUMBER(2) PRIMARY KEY, DNAME VARCHAR2(14))",
					"CREATE TABLE AS_EMP (EMPNO NUMBER(4) PRIMARY KEY, ENAME VARCHAR2(10), DEPTNO NUMBER(2) REFERENCES AS_DEPT (DEPTNO))",
					"CREATE UNIQUE INDEX AS_EMP_ENAME ON AS_EMP (ENAME)",
					"CREATE VIEW AS_EMP_V AS SELECT EMPNO, ENAME FROM AS_EMP" })
					new OracleCommand(ddl, connection).ExecuteNonQuery();
				var schema = new OracleSchema { DbConnection = connection };

				// Unrestricted: the user's tables and views.
				DataTable tables = schema.GetSchema("Tables");
				Assert.Equal(new[] { "AS_DEPT TABLE", "AS_EMP TABLE", "AS_EMP_V VIEW" }, Rows(tables, "TableName", "TableType").Where(r => r.StartsWith("AS_")).OrderBy(r => r));
				Assert.All(tables.Rows.Cast<DataRow>(), r => Assert.Equal("SCOTT", r["SchemaName"]));
				Assert.Equal(new[] { "AS_EMP TABLE", "AS_EMP_V VIEW" }, Rows(schema.GetSchema("Tables", new[] { "SCOTT", "AS_EMP%" }), "TableName", "TableType").OrderBy(r => r));

				DataTable columns = schema.GetSchema("Columns", new[] { "SCOTT", "AS_EMP", null });
				Assert.Equal(new[] { "AS_EMP EMPNO NUMBER 1", "AS_EMP ENAME VARCHAR2 2", "AS_EMP DEPTNO NUMBER 3" }, Rows(columns, "TableName", "ColumnName", "NativeDataType", "Ordinal"));
				Assert.Equal(new[] { "ENAME" }, Rows(schema.GetSchema("Columns", new[] { "SCOTT", "AS_EMP_V", "ENAME" }), "ColumnName"));

				// Unique keys are the table's indexes, named under Index as in their columns; their columns by index.
				Assert.Equal(new[] { "AS_EMP AS_EMP_ENAME", "AS_EMP PK_AS_EMP" }, Rows(schema.GetSchema("UniqueKeys", new[] { "SCOTT", null, "AS_EMP" }), "TableName", "Index").OrderBy(r => r));
				Assert.Equal(new[] { "AS_EMP_ENAME ENAME" }, Rows(schema.GetSchema("UniqueKeyColumns", new[] { "SCOTT", "AS_EMP_ENAME", "AS_EMP" }), "Index", "ColumnName"));

				DataTable keys = schema.GetSchema("ForeignKeys", new[] { "SCOTT", "AS_EMP" });
				Assert.Equal(new[] { "SCOTT FK_AS_EMP_DEPTNO AS_EMP AS_DEPT PK_AS_DEPT" }, Rows(keys, "SchemaName", "ForeignKeyName", "TableName", "ReferencedTableName", "ReferencedColumnName"));
				Assert.Empty(schema.GetSchema("ForeignKeys", new[] { "SCOTT", "AS_DEPT" }).Rows);

				Assert.Throws<Exception>(() => schema.GetSchema("Columns", new[] { "SCOTT" }));
			}
		}

		private static string[] Rows(DataTable table, params string[] columns)
		{
			return table.Rows.Cast<DataRow>().Select(r => string.Join(" ", columns.Select(c => Convert.ToString(r[c])))).ToArray();
		}

		[Fact]
		public void NoConnectionIsAnError()
		{
			Assert.Throws<InvalidOperationException>(() => new OracleSchema().GetSchema("Tables"));
		}
	}
}
