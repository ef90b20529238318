using System;
using System.Collections.Generic;
using Devart.Data.ReportingServices;
using Microsoft.ReportingServices.DataProcessing;
using Mono.Data.Sqlite;
using Xunit;

namespace Security.Tests.P007
{
	// The Report Server's calls on a data extension, made through the wrappers over a System.Data
	// provider that runs here (Mono's SQLite).
	public class DataExtensionTests : IDisposable
	{
		readonly IDbConnectionExtension connection = new DbConnectionWrapper(new SqliteConnection());

		public DataExtensionTests()
		{
			connection.ConnectionString = "Data Source=:memory:";
			connection.IntegratedSecurity = true;
			connection.Open();
			Run("CREATE TABLE emp (id INTEGER, name TEXT, dept TEXT); INSERT INTO emp VALUES (1, 'Ann', 'A'), (2, 'Bob', 'B'), (3, 'Cid', 'A')");
		}

		public void Dispose() { connection.Dispose(); }

		void Run(string sql, IDbTransaction transaction = null)
		{
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = sql;
				if (transaction != null)
					command.Transaction = transaction;
				command.ExecuteReader(CommandBehavior.SingleResult).Dispose();
			}
		}

		List<string> Names(string where)
		{
			var rows = new List<string>();
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT id, name FROM emp " + where + " ORDER BY id";
				foreach (IDataParameter found in ((IDbCommandAnalysis)command).GetParameters())
				{
					IDataParameter p = command.CreateParameter();
					p.ParameterName = found.ParameterName;
					p.Value = found.ParameterName == "@dept" ? "A" : (object)2;
					command.Parameters.Add(p);
				}
				using (IDataReader reader = command.ExecuteReader(CommandBehavior.SingleResult))
				{
					Assert.Equal(2, reader.FieldCount);
					Assert.Equal("name", reader.GetName(reader.GetOrdinal("name")));
					while (reader.Read())
						rows.Add(reader.GetValue(0) + ":" + reader.GetValue(1));
				}
			}
			return rows;
		}

		[Fact]
		public void RunsAReportQueryWithParametersAndReadsItsRows()
		{
			Assert.Equal(new[] { "1:Ann", "3:Cid" }, Names("WHERE dept = @dept"));
			Assert.Equal(new[] { "3:Cid" }, Names("WHERE dept = @dept AND id > @min"));
		}

		[Fact]
		public void CommandsJoinTheServersTransaction()
		{
			IDbTransaction transaction = connection.BeginTransaction();
			Run("DELETE FROM emp WHERE dept = 'A'", transaction);
			transaction.Rollback();
			Assert.Equal(3, Names("").Count);
			transaction = connection.BeginTransaction();
			Run("DELETE FROM emp WHERE dept = 'A'", transaction);
			transaction.Commit();
			Assert.Equal(new[] { "2:Bob" }, Names(""));
		}

		[Fact]
		public void SchemaOnlyGivesColumnsWithoutRows()
		{
			using (IDbCommand command = connection.CreateCommand())
			{
				command.CommandText = "SELECT id, name FROM emp";
				using (IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly))
				{
					Assert.Equal(2, reader.FieldCount);
					Assert.Equal(typeof(string), reader.GetFieldType(1));
					Assert.False(reader.Read());
				}
			}
		}
	}
}
