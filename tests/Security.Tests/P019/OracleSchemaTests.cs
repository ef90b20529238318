using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Data.Oracle.AnalysisServices;
using Xunit;

namespace Security.Tests.P019
{
	public class OracleSchemaTests
	{
		/// <summary>A connection that serves schema collections under the provider's column names and records the restrictions asked for.</summary>
		private class SchemaConnection : DbConnection
		{
			public readonly List<string> Asked = new List<string>();
			public override DataTable GetSchema(string collectionName, string[] restrictionValues)
			{
				Asked.Add(collectionName + ":" + (restrictionValues == null ? "null" : string.Join(",", Array.ConvertAll(restrictionValues, r => r ?? "-"))));
				var t = new DataTable(collectionName);
				string[] columns;
				switch (collectionName)
				{
					case "ssistables": columns = new[] { "Schema", "Name", "TableType" }; break;
					case "Columns": columns = new[] { "Schema", "Table", "Name", "DataType", "Position", "Length" }; break;
					case "Indexes": case "IndexColumns": columns = new[] { "Schema", "Table", "Name" }; break;
					case "ForeignKeys": columns = new[] { "Schema", "Name", "Table", "ReferencedTable", "ReferencedKey" }; break;
					default: columns = new[] { "X" }; break;
				}
				foreach (string c in columns) t.Columns.Add(c);
				if (collectionName == "ssistables")
				{
					t.Rows.Add("HR", "EMP", "User");
					t.Rows.Add("HR", "EMP_V", "view");
				}
				return t;
			}
			public override string ConnectionString { get; set; }
			public override string Database { get { return ""; } }
			public override string DataSource { get { return ""; } }
			public override string ServerVersion { get { return ""; } }
			public override ConnectionState State { get { return ConnectionState.Open; } }
			public override void ChangeDatabase(string databaseName) { }
			public override void Close() { }
			public override void Open() { }
			protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException(); }
			protected override DbCommand CreateDbCommand() { throw new NotSupportedException(); }
		}

		[Fact]
		public void CollectionsComeUnderTheDesignersNamesAndRestrictionOrder()
		{
			var connection = new SchemaConnection();
			var schema = new OracleSchema { DbConnection = connection };

			DataTable tables = schema.GetSchema("Tables", new[] { "HR", "EMP" });
			Assert.Equal("SchemaName", tables.Columns[0].ColumnName);
			Assert.Equal("TableName", tables.Columns[1].ColumnName);
			Assert.Equal(new object[] { "TABLE", "VIEW" }, new[] { tables.Rows[0]["TableType"], tables.Rows[1]["TableType"] });

			DataTable columns = schema.GetSchema("Columns", new[] { "HR", "EMP", null });
			Assert.Equal(new[] { "SchemaName", "TableName", "ColumnName", "NativeDataType", "Ordinal", "DataSize" }, Names(columns));

			DataTable keys = schema.GetSchema("UniqueKeys", new[] { "HR", "PK_EMP", "EMP" });
			Assert.Equal("ColumnName", keys.Columns[2].ColumnName);
			DataTable fks = schema.GetSchema("ForeignKeys", new[] { null, "HR", "DEPT", null, "HR", "EMP" });
			Assert.Equal(new[] { "SchemaName", "ForeignKeyName", "TableName", "ReferencedTableName", "ReferencedColumnName" }, Names(fks));
			Assert.Null(schema.GetSchema("ForeignKeyColumns", new[] { "HR" }));

			Assert.Equal(new[] { "ssistables:-,HR,EMP,-", "Columns:-,HR,EMP,-", "Indexes:-,HR,EMP,-,PK_EMP", "ForeignKeys:-,HR,DEPT,-,HR,EMP" }, connection.Asked.ToArray());
			Assert.Throws<Exception>(() => schema.GetSchema("Columns", new[] { "HR" }));
		}

		private static string[] Names(DataTable t)
		{
			var names = new string[t.Columns.Count];
			for (int i = 0; i < names.Length; i++) names[i] = t.Columns[i].ColumnName;
			return names;
		}

		[Fact]
		public void NoConnectionIsAnError()
		{
			Assert.Throws<InvalidOperationException>(() => new OracleSchema().GetSchema("Tables"));
		}
	}
}
