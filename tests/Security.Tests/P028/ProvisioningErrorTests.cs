using Devart.Data.Oracle;
using Devart.Data.Oracle.Synchronization;
using Microsoft.Synchronization.Data;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P028
{
	// The provisioning classes' own errors, through the Oracle scope classes on the stand-in server.
	public class ProvisioningErrorTests : IClassFixture<OracleServerFixture>
	{
		private readonly OracleServerFixture server;

		public ProvisioningErrorTests(OracleServerFixture server) { this.server = server; }

		[Fact]
		public void MissingTablesScopesAndEmptyScopesAreProvisioningErrors()
		{
			using (var connection = new OracleConnection(server.ConnectionString()))
			{
				connection.Open();
				Assert.Equal("The table 'NO_SUCH' was not found.", Assert.Throws<DbProvisioningException>(() => OracleSyncDescriptionBuilder.GetDescriptionForTable("NO_SUCH", connection)).Message);
				Assert.Throws<DbProvisioningException>(() => new OracleSyncScopeProvisioning(connection, new DbSyncScopeDescription("empty")).Apply());
				Assert.Equal("The database is not provisioned for synchronization.", Assert.Throws<DbProvisioningException>(() => new OracleSyncScopeDeprovisioning(connection).DeprovisionScope("none")).Message);
			}
		}
	}
}
