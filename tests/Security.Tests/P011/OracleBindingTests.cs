using System.Data;
using System.Data.Common;
using Devart.Data.Oracle;
using Devart.Common.Web.Providers;
using Devart.Data.Oracle.Web.Providers;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P011
{
	// The Oracle profile provider's connections stop at the licence check; how it binds a profile's
	// binary values is tried here on a connection of the test's own, against the stand-in.
	public class OracleBindingTests : IClassFixture<OracleServerFixture>
	{
		readonly OracleServerFixture server;

		public OracleBindingTests(OracleServerFixture server) { this.server = server; }

		class Profiles : OracleProfileProvider
		{
			public void Bind(DbParameter parameter, DbType dbType, object value) { ApplyParameterInfo(parameter, dbType, value); }
		}

		// The user rows that membership, roles and profile share, kept by the Oracle users provider on a
		// connection its owner hands it: Guid ids as RAW, the anonymous flag, case-insensitive names.
		[Fact]
		public void UsersProviderKeepsUserRows()
		{
			using (var conn = new OracleConnection(server.ConnectionString()))
			{
				conn.Open();
				new OracleCommand("CREATE TABLE aspnet_users (userid RAW(16) PRIMARY KEY, applicationname VARCHAR2(255) NOT NULL, username VARCHAR2(255) NOT NULL, lastactivitydate TIMESTAMP, isanonymous NUMBER(1) DEFAULT 0 NOT NULL)", conn).ExecuteNonQuery();
				var users = new OracleUsersProvider(new OracleMembershipProvider(), OracleProviderFactory.Instance, "/shop");
				object id = users.CreateUser(conn, true, "Ann", null, false);
				bool authenticated;
				Assert.Equal(id, users.GetMembershipByUserName(conn, "username", DbType.String, "ann", out authenticated, false));
				Assert.False(authenticated);
				Assert.Equal(id, users.CreateUser(conn, false, "ANN", null, false));
				users.GetMembershipByUserName(conn, "username", DbType.String, "ann", out authenticated, false);
				Assert.True(authenticated);
				Assert.True(users.DeleteUser(conn, "ann", DbUsersProvider.ProviderType.All));
				Assert.Null(users.GetMembershipByUserName(conn, "username", DbType.String, "ann", out authenticated, false));
			}
		}

		[Fact]
		public void ProfileBinaryValuesKeepTheirBytes()
		{
			byte[] names = System.Text.Encoding.Unicode.GetBytes("Theme:S:0:4:");
			using (var conn = new OracleConnection(server.ConnectionString()))
			{
				conn.Open();
				new OracleCommand("CREATE TABLE profile_blob (propertynames BLOB)", conn).ExecuteNonQuery();
				var insert = new OracleCommand("INSERT INTO profile_blob (propertynames) VALUES (:propertynames)", conn);
				var parameter = new OracleParameter { ParameterName = "propertynames" };
				new Profiles().Bind(parameter, DbType.Binary, names);
				insert.Parameters.Add(parameter);
				insert.ExecuteNonQuery();
				Assert.Equal(names, new OracleCommand("SELECT propertynames FROM profile_blob", conn).ExecuteScalar());

				// A Guid with no value goes in as NULL.
				new OracleCommand("CREATE TABLE profile_raw (userid RAW(16))", conn).ExecuteNonQuery();
				var insertId = new OracleCommand("INSERT INTO profile_raw (userid) VALUES (:userid)", conn);
				var id = new OracleParameter { ParameterName = "userid" };
				new Profiles().Bind(id, DbType.Guid, null);
				insertId.Parameters.Add(id);
				insertId.ExecuteNonQuery();
				Assert.Equal(1m, new OracleCommand("SELECT COUNT(*) FROM profile_raw WHERE userid IS NULL", conn).ExecuteScalar());
			}
		}
	}
}
