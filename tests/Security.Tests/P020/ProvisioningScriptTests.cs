using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Synchronization;
using Microsoft.Synchronization.Data;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P020
{
	public class ProvisioningScriptTests : IClassFixture<OracleServerFixture>
	{
		private readonly OracleServerFixture server;

		public ProvisioningScriptTests(OracleServerFixture server) { this.server = server; }

		private static DbSyncScopeDescription OrdersScope()
		{
			var table = new DbSyncTableDescription("ORDERS");
			table.Columns.Add(new DbSyncColumnDescription { UnquotedName = "ID", Type = "NUMBER", Size = "10", IsPrimaryKey = true });
			table.Columns.Add(new DbSyncColumnDescription { UnquotedName = "REGION", Type = "VARCHAR2", Size = "20", IsNullable = true });
			table.Columns.Add(new DbSyncColumnDescription { UnquotedName = "NAME", Type = "NVARCHAR2", Size = "50", IsNullable = true });
			var scope = new DbSyncScopeDescription("orders");
			scope.Tables.Add(table);
			return scope;
		}

		[Fact]
		public void ScopeTablesGetTrackingTableTriggersAndProcedures()
		{
			var provisioning = new OracleSyncScopeProvisioning(new OracleConnection("User Id=scott;Password=tiger;Server=127.0.0.1;Direct=true"), OrdersScope());
			var orders = provisioning.Tables[0];
			orders.FilterColumns.Add(orders.Columns["[REGION]"]);
			orders.FilterClause = "base.\"REGION\" = 'EU'";

			string script = orders.Script();
			Assert.Contains("CREATE TABLE \"SCOTT\".\"ORDERS_tracking\" (\n  \"ID\" NUMBER(10)  NOT NULL,\n  \"REGION\" VARCHAR2(20)  NULL,", script);
			Assert.Contains("AFTER INSERT ON \"ORDERS\"", script);
			Assert.Contains("WHERE \"ID\" = :newrow.\"ID\";", script);
			Assert.Contains("\"REGION\" = :newrow.\"REGION\"", script);
			Assert.Contains("WHERE \"ID\" = :oldrow.\"ID\";", script);
			Assert.Contains("CREATE OR REPLACE FUNCTION \"SCOTT\".\"ORDERS_selectchanges\"", script);
			Assert.Contains("WHERE (base.\"REGION\" = 'EU' OR side.sync_row_is_tombstone = 1)", script);
			Assert.Contains("CREATE OR REPLACE PROCEDURE \"SCOTT\".\"ORDERS_deletemetadata\" (\n  p_ID IN NUMBER,", script);
			Assert.Contains("SELECT \"SCOTT\".\"seq_timestamp\".nextval INTO ts FROM dual;", script);
			Assert.DoesNotContain("{", script);
			// Without a database to look in, every object counts as missing: 15 statements, the base table first.
			Assert.StartsWith("CREATE TABLE \"ORDERS\" (", script);
			Assert.Equal(15, script.Split(new[] { "\n/\n" }, StringSplitOptions.None).Length - 1);
		}

		private static string[] Column(OracleConnection connection, string query)
		{
			var values = new List<string>();
			using (OracleDataReader reader = new OracleCommand(query, connection).ExecuteReader())
				while (reader.Read()) values.Add(Convert.ToString(reader.GetValue(0)));
			return values.ToArray();
		}

		// A scope of two tables of the database, as an application provisions it: scripted, applied,
		// then deprovisioned.
		[Fact]
		public void ScopeOfTwoTablesIsScriptedAppliedAndDeprovisioned()
		{
			using (var connection = new OracleConnection(server.ConnectionString()))
			{
				connection.Open();
				foreach (string sql in new[] { "CREATE TABLE CUST (ID NUMBER(10) PRIMARY KEY, NAME VARCHAR2(40))", "CREATE TABLE ORD (ID NUMBER(10) PRIMARY KEY, CUST_ID NUMBER(10), TOTAL NUMBER(10,2))",
					"INSERT INTO CUST VALUES (1, 'Smith')", "INSERT INTO CUST VALUES (2, 'Jones')", "INSERT INTO ORD VALUES (10, 1, 12.5)" })
					new OracleCommand(sql, connection).ExecuteNonQuery();
				var scope = new DbSyncScopeDescription("sales");
				scope.Tables.Add(OracleSyncDescriptionBuilder.GetDescriptionForTable("CUST", connection));
				scope.Tables.Add(OracleSyncDescriptionBuilder.GetDescriptionForTable("ORD", connection));
				var provisioning = new OracleSyncScopeProvisioning(connection, scope);

				// The store the scopes share (sequences, tables, function, triggers), the scope's entry, then each table's objects.
				string[] statements = provisioning.Script().Split(new[] { "\n/\n" }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).Where(t => t.Length > 0).ToArray();
				Assert.Equal(new[] { "CREATE SEQUENCE \"SCOTT\".\"seq_timestamp\"", "CREATE SEQUENCE \"SCOTT\".\"seq_scopeinfo\"", "CREATE SEQUENCE \"SCOTT\".\"seq_scopetemplate\"",
					"CREATE TABLE \"SCOTT\".\"scope_info\"", "CREATE TABLE \"SCOTT\".\"scope_config\"", "CREATE TABLE \"SCOTT\".\"scope_templates\"", "CREATE TABLE \"SCOTT\".\"scope_parameters\"",
					"CREATE TABLE \"SCOTT\".\"schema_info\"", "INSERT INTO \"SCOTT\".\"schema_info\"", "CREATE OR REPLACE FUNCTION \"SCOTT\".\"get_new_timestamp\"",
					"CREATE OR REPLACE TRIGGER \"SCOTT\".\"ScopeInfoUpdateTrigger\"", "CREATE OR REPLACE TRIGGER \"SCOTT\".\"ScopeInfoInsertTrigger\"", "CREATE OR REPLACE TRIGGER \"SCOTT\".\"ScopeTemplateInsertTrigger\"",
					"INSERT INTO \"SCOTT\".\"scope_config\"", "INSERT INTO \"SCOTT\".\"scope_info\"", "CREATE TABLE \"SCOTT\".\"CUST_tracking\"" },
					statements.Take(16).Select(t => t.Substring(0, t.IndexOf('"', t.IndexOf("\".\"") + 3) + 1)));
				Assert.Equal(42, statements.Length);
				Assert.StartsWith("UPDATE \"SCOTT\".\"scope_config\" SET scope_status = 'C'", statements.Last());

				Assert.False(provisioning.ScopeExists("sales"));
				provisioning.Apply();
				Assert.True(provisioning.ScopeExists("sales"));
				Assert.Equal(new[] { "CUST_tracking", "ORD_tracking" }, Column(connection, "SELECT TABLE_NAME FROM ALL_TABLES WHERE TABLE_NAME LIKE '%tracking' ORDER BY 1"));
				Assert.Equal(new[] { "CUST_delete_trigger", "CUST_insert_trigger", "CUST_update_trigger" }, Column(connection, "SELECT TRIGGER_NAME FROM ALL_TRIGGERS WHERE TABLE_NAME = 'CUST' ORDER BY 1"));
				Assert.Equal(new[] { "FUNCTION CUST_selectchanges", "FUNCTION CUST_selectrow", "PROCEDURE CUST_delete", "PROCEDURE CUST_deletemetadata", "PROCEDURE CUST_insert",
					"PROCEDURE CUST_insertmetadata", "PROCEDURE CUST_update", "PROCEDURE CUST_updatemetadata" },
					Column(connection, "SELECT OBJECT_TYPE || ' ' || OBJECT_NAME FROM ALL_OBJECTS WHERE OBJECT_NAME LIKE 'CUST%' AND OBJECT_TYPE IN ('PROCEDURE', 'FUNCTION') ORDER BY 1"));
				// The scope's entry takes its local id from the scope-info trigger; the tracking tables hold the rows there were.
				Assert.Equal(new[] { "sales 1 0" }, Column(connection, "SELECT sync_scope_name || ' ' || scope_local_id || ' ' || scope_timestamp FROM \"scope_info\""));
				Assert.Equal(new[] { "2", "1" }, new[] { Column(connection, "SELECT COUNT(*) FROM \"CUST_tracking\"")[0], Column(connection, "SELECT COUNT(*) FROM \"ORD_tracking\"")[0] });
				Assert.Equal(new[] { "CUST", "ORD" }, OracleSyncDescriptionBuilder.GetDescriptionForScope("sales", connection).Tables.Select(t => t.LocalName));

				new OracleSyncScopeDeprovisioning(connection).DeprovisionScope("sales");
				Assert.False(provisioning.ScopeExists("sales"));
				Assert.Empty(Column(connection, "SELECT TABLE_NAME FROM ALL_TABLES WHERE TABLE_NAME LIKE '%tracking'"));
				Assert.Empty(Column(connection, "SELECT TRIGGER_NAME FROM ALL_TRIGGERS WHERE TABLE_NAME IN ('CUST', 'ORD')"));
				Assert.Equal(new[] { "get_new_timestamp" }, Column(connection, "SELECT OBJECT_NAME FROM ALL_OBJECTS WHERE OBJECT_TYPE IN ('PROCEDURE', 'FUNCTION')"));
				Assert.Equal(new[] { "CUST", "ORD" }, Column(connection, "SELECT TABLE_NAME FROM ALL_TABLES WHERE TABLE_NAME IN ('CUST', 'ORD') ORDER BY 1"));
			}
		}
	}
}
