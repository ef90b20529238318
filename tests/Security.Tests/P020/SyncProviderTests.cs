using System;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Synchronization;
using Microsoft.Synchronization.Data;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P020
{
	// A provider on a provisioned scope of the stand-in server reads the scope's entry, as a sync
	// session begins.
	public class SyncProviderTests : IClassFixture<OracleServerFixture>
	{
		private readonly OracleServerFixture server;

		public SyncProviderTests(OracleServerFixture server) { this.server = server; }

		[Fact]
		public void TheProviderReadsItsScopesEntry()
		{
			using (var connection = new OracleConnection(server.ConnectionString()))
			{
				connection.Open();
				new OracleCommand("CREATE TABLE ITEMS (ID NUMBER(10) PRIMARY KEY, NAME VARCHAR2(40))", connection).ExecuteNonQuery();
				var scope = new DbSyncScopeDescription("orders");
				scope.Tables.Add(OracleSyncDescriptionBuilder.GetDescriptionForTable("ITEMS", connection));
				new OracleSyncScopeProvisioning(connection, scope).Apply();
				Guid scopeId = new Guid((byte[])new OracleCommand("SELECT scope_id FROM \"scope_info\" WHERE sync_scope_name = 'orders'", connection).ExecuteScalar());

				var provider = new OracleSyncProvider("orders", connection);
				Assert.True(provider.ReadScopeInfo());
				Assert.Equal(scopeId, provider.ScopeId);
				Assert.Equal(0, provider.ScopeTimestamp);
				Assert.Null(provider.ScopeKnowledge);
				Assert.False(new OracleSyncProvider("returns", connection).ReadScopeInfo());
			}
		}
	}
}
