using System;
using Devart.Data.Oracle.Web.Identity;
using Security.Tests.P015;
using Xunit;
using Identity = Devart.Common.Web.Identity;

namespace Security.Tests.P012
{
	// The stores as Identity's UserManager/RoleManager (stubs/AspNetIdentity) drive them, through
	// the Oracle data source, against the stand-in Oracle server (a fresh server and database for
	// each test, as the shipped schema is created for each).
	public class OracleIdentityStoresTests : IdentityStoresTests
	{
		OracleServerFixture server;

		protected override Identity.DbDataSource CreateSource()
		{
			server = new OracleServerFixture();
			return new OracleDataSource(server.ConnectionString(), null);
		}

		public override void Dispose() { server.Dispose(); }

		[Fact]
		public void DataSource_ConnectionStringByNameOrText()
		{
			Assert.Equal("Data Source=x", new OracleDataSource("Data Source=x", null).ConnectionString);
			Assert.Throws<ArgumentException>(() => new OracleDataSource("NoSuchConnection", null));
			Assert.Throws<ArgumentException>(() => new OracleDataSource("name=NoSuchConnection", null));
		}
	}
}
