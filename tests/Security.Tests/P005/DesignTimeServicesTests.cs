using System;
using System.Linq;
using Devart.Common.Entity.Design;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Entity;
using Devart.Data.Oracle.Entity.Design;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Scaffolding;
using Microsoft.EntityFrameworkCore.Scaffolding.Internal;
using Microsoft.EntityFrameworkCore.Scaffolding.Metadata;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Security.Tests.P005
{
	public class DesignTimeServicesTests
	{
		/// <summary>A database model factory that hands out a fixed model, standing for the database.</summary>
		private class FixedModelFactory : IDatabaseModelFactory
		{
			public DatabaseModel Model = new DatabaseModel();
			public DatabaseModel Create(string connectionString, TableSelectionSet tableSelectionSet) { return Model; }
		}

		private static ColumnModel Column(TableModel table, string name, string type, bool nullable = false, int? key = null)
		{
			var column = new ColumnModel { Table = table, Name = name, DataType = type, IsNullable = nullable, PrimaryKeyOrdinal = key, Ordinal = table.Columns.Count };
			table.Columns.Add(column);
			return column;
		}

		[Fact]
		public void ToolsFindTheOracleFactories()
		{
			var services = new ServiceCollection().AddSingleton<ILoggerFactory, LoggerFactory>().AddSingleton<CandidateNamingService>();
			new OracleDesignTimeServices().ConfigureDesignTimeServices(services);
			var provider = services.BuildServiceProvider();
			Assert.IsType<OracleDatabaseModelFactory>(provider.GetService<IDatabaseModelFactory>());
			Assert.IsType<OracleScaffoldingModelFactory>(provider.GetService<IScaffoldingModelFactory>());
			Assert.IsType<OracleAnnotationProvider>(provider.GetService<IRelationalAnnotationProvider>());
		}

		[Fact]
		public void ScaffoldedEntitiesGetTheClrTypesOfTheirColumns()
		{
			var dept = new TableModel { SchemaName = "HR", Name = "DEPT" };
			var deptId = Column(dept, "DEPT_ID", "int", key: 1);
			var emp = new TableModel { SchemaName = "HR", Name = "EMP" };
			Column(emp, "EMP_ID", "int64", key: 1);
			Column(emp, "NAME", "varchar2", nullable: true);
			Column(emp, "SALARY", "decimal", nullable: true);
			Column(emp, "ACTIVE", "bool");
			Column(emp, "HIRED", "TIMESTAMP(6) WITH TIME ZONE", nullable: true);
			Column(emp, "PHOTO", "blob", nullable: true);
			Column(emp, "SHAPE", "sdo_geometry", nullable: true);
			var empDept = Column(emp, "DEPT_ID", "int", nullable: true);
			var fk = new ForeignKeyModel { Name = "FK_EMP_DEPT", Table = emp, PrincipalTable = dept };
			fk.Columns.Add(new ForeignKeyColumnModel { Column = empDept, PrincipalColumn = deptId });
			emp.ForeignKeys.Add(fk);
			var database = new FixedModelFactory();
			database.Model.Tables.Add(dept);
			database.Model.Tables.Add(emp);

			IModel model = new OracleScaffoldingModelFactory(new LoggerFactory(), database, new CandidateNamingService()).Create("User Id=hr", new TableSelectionSet());

			Assert.Equal("UseOracle", model.Scaffolding().UseProviderMethodName);
			IEntityType entity = model.FindEntityType("Emp");
			Assert.Equal(new[] { typeof(long), typeof(string), typeof(decimal?), typeof(bool), typeof(DateTimeOffset?), typeof(byte[]), typeof(int?) },
				entity.GetProperties().Select(p => p.ClrType).ToArray());
			Assert.Equal("EmpId", entity.FindPrimaryKey().Single().Name);
			Assert.Equal("Dept", entity.GetForeignKeys().Single().PrincipalEntityType.Name);
			Assert.Equal("EMP", new OracleAnnotationProvider().TableName(entity));
		}

		[Fact]
		public void ColumnsQueryMapsNumbersAndKeepsToTheSelectedTables()
		{
			var connection = new OracleConnection("User Id=hr;Password=hr;Server=127.0.0.1;Direct=true");
			connection.NumberMappings.Add(OracleNumberType.Integer, 1, 4, typeof(short));
			var queries = new OracleSchemaQueries(connection, ProviderCatalog.Default.GetProvider("Oracle"));
			var tables = new OracleSchemaProvider(ProviderCatalog.Default.GetProvider("Oracle"));
			tables.AddTable("HR", "EMP");
			tables.AddTable("HR", "O'NEIL");
			tables.AddTable(null, "DEPT");

			string sql = queries.GetColumnsQuery(ConnectionSchemaInfo.GetInstance(), (sb, schemaKey, tableKey) => sb.Append(" AND ").Append(tables.GetTableCondition(schemaKey, tableKey)));

			Assert.Contains("WHERE TAB.OWNER = SYS_CONTEXT ('USERENV', 'SESSION_USER')\r\nAND TAB.DROPPED != 'YES' AND ((TAB.OWNER = SYS_CONTEXT('USERENV', 'CURRENT_SCHEMA') AND TAB.TABLE_NAME IN (:t0)) OR (TAB.OWNER = :s0 AND TAB.TABLE_NAME IN (:t1,:t2)))", sql);
			// The connection's own mapping (precision 1..4 to Int16) comes before the built-in ones it overlaps.
			Assert.Contains("WHEN DATA_TYPE = 'NUMBER' AND DATA_SCALE = 0 AND DATA_PRECISION BETWEEN 1 AND 4 THEN 'int16'", sql);
			Assert.Contains("WHEN DATA_TYPE = 'NUMBER' AND DATA_SCALE = 0 AND DATA_PRECISION BETWEEN 5 AND 9 THEN 'int'", sql);
			Assert.Contains("DECODE(IDCOL.GENERATION_TYPE, 'ALWAYS', 1, 'BY DEFAULT', 1, 0)", sql);
			Assert.Contains("WHEN DATA_TYPE = 'SDO_GEOMETRY' THEN 'sdo_geometry'", sql);
		}
	}
}
