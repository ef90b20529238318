using System;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Synchronization;
using Microsoft.Synchronization.Data;
using Xunit;

namespace Security.Tests.P020
{
	public class ProvisioningScriptTests
	{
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

			// The store the scopes share: sequences first, then the tables and function, the triggers last.
			var store = provisioning.syncConnection;
			store.BeginScriptRecording();
			store.CreateStoreObjects();
			string[] statements = store.Script.Split(new[] { "\n/\n" }, StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal(new[] { "CREATE SEQUENCE \"SCOTT\".\"seq_timestamp\"", "CREATE SEQUENCE \"SCOTT\".\"seq_scopeinfo\"", "CREATE SEQUENCE \"SCOTT\".\"seq_scopetemplate\"",
				"CREATE TABLE \"SCOTT\".\"scope_info\"", "CREATE TABLE \"SCOTT\".\"scope_config\"", "CREATE TABLE \"SCOTT\".\"scope_templates\"", "CREATE TABLE \"SCOTT\".\"scope_parameters\"",
				"CREATE TABLE \"SCOTT\".\"schema_info\"", "INSERT INTO \"SCOTT\".\"schema_info\"", "CREATE OR REPLACE FUNCTION \"SCOTT\".\"get_new_timestamp\"",
				"CREATE OR REPLACE TRIGGER \"SCOTT\".\"ScopeInfoUpdateTrigger\"", "CREATE OR REPLACE TRIGGER \"SCOTT\".\"ScopeInfoInsertTrigger\"", "CREATE OR REPLACE TRIGGER \"SCOTT\".\"ScopeTemplateInsertTrigger\"" },
				Array.ConvertAll(statements, t => t.Substring(0, t.IndexOf('"', t.IndexOf("\".\"") + 3) + 1)));
			Assert.Contains("VALUES (3, 1, NULL)", statements[8]);
			Assert.Contains("SELECT \"seq_scopeinfo\".nextval INTO :new.scope_local_id", statements[11]);
		}
	}
}
