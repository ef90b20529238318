using System.Collections.Generic;
using Devart.Data.ReportingServices;
using Microsoft.ReportingServices.DataProcessing;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P007
{
	// The extension the Report Server loads by type name, over Oracle (the stand-in server): a
	// report query with parameters, its rows read through the wrappers.
	public class OracleExtensionTests : IClassFixture<OracleServerFixture>
	{
		readonly OracleServerFixture server;

		public OracleExtensionTests(OracleServerFixture server) { this.server = server; }

		[Fact]
		public void RunsAReportQueryWithParametersOnOracle()
		{
			using (IDbConnectionExtension connection = new OracleConnectionExtension())
			{
				connection.ConnectionString = server.ConnectionString();
				connection.Open();
				foreach (string sql in new[] { "CREATE TABLE rs_emp (id NUMBER, name VARCHAR2(20), dept VARCHAR2(5))",
					"INSERT INTO rs_emp VALUES (1, 'Ann', 'A')", "INSERT INTO rs_emp VALUES (2, 'Bob', 'B')", "INSERT INTO rs_emp VALUES (3, 'Cid', 'A')" })
					using (IDbCommand command = connection.CreateCommand())
					{
						command.CommandText = sql;
						command.ExecuteReader(CommandBehavior.SingleResult).Dispose();
					}
				var rows = new List<string>();
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = "SELECT id, name FROM rs_emp WHERE dept = :dept AND id > :min ORDER BY id";
					IDataParameter dept = command.CreateParameter(), min = command.CreateParameter();
					dept.ParameterName = "dept";
					dept.Value = "A";
					min.ParameterName = "min";
					min.Value = 0;
					command.Parameters.Add(dept);
					command.Parameters.Add(min);
					using (IDataReader reader = command.ExecuteReader(CommandBehavior.SingleResult))
					{
						Assert.Equal("NAME", reader.GetName(1));
						Assert.Equal(typeof(string), reader.GetFieldType(1));
						while (reader.Read())
							rows.Add(reader.GetValue(0) + ":" + reader.GetValue(1));
					}
				}
				Assert.Equal(new[] { "1:Ann", "3:Cid" }, rows);
			}
		}

		[Fact]
		public void ListsTheInputArgumentsOfAStoredProcedure()
		{
			using (IDbConnectionExtension connection = new OracleConnectionExtension())
			{
				connection.ConnectionString = server.ConnectionString();
				connection.Open();
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = "CREATE OR REPLACE PACKAGE RPT AS PROCEDURE TOP_SALES(P_REGION IN VARCHAR2, P_LEAST IN NUMBER, P_TOTAL OUT NUMBER); END RPT;";
					command.ExecuteReader(CommandBehavior.SingleResult).Dispose();
				}
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandType = CommandType.StoredProcedure;
					command.CommandText = "RPT.TOP_SALES";
					var names = new List<string>();
					foreach (IDataParameter parameter in ((IDbCommandAnalysis)command).GetParameters())
						names.Add(parameter.ParameterName);
					Assert.Equal(new[] { "P_REGION", "P_LEAST" }, names);
				}
			}
		}
	}
}
