using System.Linq;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Entity.Design;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.Logging;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P005
{
	public class DatabaseModelFactoryTests : IClassFixture<OracleServerFixture>
	{
		private readonly OracleServerFixture server;
		public DatabaseModelFactoryTests(OracleServerFixture server) { this.server = server; }

		[Fact]
		public void ReadsTheSelectedTablesWithKeysIndexesAndForeignKeys()
		{
			using (var connection = new OracleConnection(server.ConnectionString()))
			{
				connection.Open();
				foreach (string sql in new[] { "CREATE TABLE DEPT (DEPT_ID NUMBER(9) PRIMARY KEY, NAME VARCHAR2(30) NOT NULL)",
					"CREATE TABLE EMP (EMP_ID NUMBER(9) PRIMARY KEY, NAME VARCHAR2(40), DEPT_ID NUMBER(9) REFERENCES DEPT (DEPT_ID))",
					"CREATE INDEX IX_EMP_NAME ON EMP (NAME)", "CREATE TABLE OTHER (ID NUMBER(9) PRIMARY KEY)" })
					new OracleCommand(sql, connection).ExecuteNonQuery();
			}
			var selection = new TableSelectionSet(new[] { "DEPT", "EMP" }, new string[0]);

			IDatabaseModelFactory factory = new OracleDatabaseModelFactory(new LoggerFactory());
			DatabaseModel model = factory.Create(server.ConnectionString(), selection);

			Assert.Equal(new[] { "DEPT", "EMP" }, model.Tables.Select(t => t.Name).OrderBy(n => n));
			TableModel emp = model.Tables.Single(t => t.Name == "EMP");
			Assert.Equal(new[] { "EMP_ID", "NAME", "DEPT_ID" }, emp.Columns.Select(c => c.Name));
			Assert.Equal(1, emp.Columns[0].PrimaryKeyOrdinal);
			Assert.True(emp.Columns[1].IsNullable);
			Assert.Equal("IX_EMP_NAME", emp.Indexes.Single(i => !i.IsUnique).Name);
			ForeignKeyModel fk = emp.ForeignKeys.Single();
			Assert.Equal("DEPT", fk.PrincipalTable.Name);
			Assert.Equal("DEPT_ID", fk.Columns.Single().Column.Name);
		}
	}
}
