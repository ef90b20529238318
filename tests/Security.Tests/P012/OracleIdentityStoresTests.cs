using Devart.Data.Oracle.Web.Identity;
using Security.Tests.P015;
using Identity = Devart.Common.Web.Identity;

namespace Security.Tests.P012
{
	// The same jobs through the Oracle data source, against the stand-in Oracle server (a fresh
	// server and database for each test, as the shipped schema is created for each).
	public class OracleIdentityStoresTests : IdentityStoresTests
	{
		OracleServerFixture server;

		protected override Identity.DbDataSource CreateSource()
		{
			server = new OracleServerFixture();
			return new OracleDataSource(server.ConnectionString(), null);
		}

		public override void Dispose() { server.Dispose(); }
	}
}
