using System;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Synchronization;
using Devart.Data.Synchronization;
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
				var store = new OracleSyncScopeProvisioning(connection).syncConnection;
				store.CreateObject(SyncObjectType.ScopeInfo);
				// The entry as provisioning writes it (the stand-in server keeps a hex literal in a RAW
				// column as text, so the id goes in as a RAW bind).
				Guid scopeId = Guid.NewGuid();
				using (var insert = new OracleCommand("INSERT INTO \"SCOTT\".\"scope_info\" (scope_id, sync_scope_name, scope_timestamp) VALUES (:id, :name, 42)", connection))
				{
					insert.Parameters.Add("id", OracleDbType.Raw).Value = scopeId.ToByteArray();
					insert.Parameters.Add("name", OracleDbType.VarChar).Value = "orders";
					insert.ExecuteNonQuery();
				}

				var provider = new OracleSyncProvider("orders", connection);
				Assert.True(provider.ReadScopeInfo());
				Assert.Equal(scopeId, provider.ScopeId);
				Assert.Equal(42, provider.ScopeTimestamp);
				Assert.Null(provider.ScopeKnowledge);
				Assert.False(new OracleSyncProvider("returns", connection).ReadScopeInfo());
			}
		}
	}
}
