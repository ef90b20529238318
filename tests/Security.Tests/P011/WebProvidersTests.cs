using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using Devart.Common.Web.Providers;
using Mono.Data.Sqlite;
using Xunit;

namespace Security.Tests.P011
{
	// The database-neutral provider bases as ASP.NET calls them, over the shipped aspnet_* schema,
	// through a System.Data provider that runs here (Mono's SQLite); the Oracle subclasses wait for
	// 015's OracleProviderFactory.
	public class WebProvidersTests : IDisposable
	{
		readonly string file = Path.GetTempFileName();
		readonly string connectionString;

		public WebProvidersTests()
		{
			connectionString = "Data Source=" + file;
			string schema;
			using (Stream s = typeof(DbMembershipProvider).Assembly.GetManifestResourceStream("Devart.Data.Oracle.Web.Providers.aspnet_tables.sql"))
				schema = new StreamReader(s).ReadToEnd();
			using (var conn = new SqliteConnection(connectionString))
			{
				conn.Open();
				foreach (string statement in schema.Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries))
					if (statement.Trim().Length > 0)
						Run(conn, statement);
			}
		}

		public void Dispose() { File.Delete(file); }

		static void Run(DbConnection conn, string sql)
		{
			using (DbCommand cmd = conn.CreateCommand())
			{
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
		}

		static object Read(IDataReader reader, int i, DbType dbType)
		{
			return dbType == DbType.Guid ? new Guid((byte[])reader.GetValue(i)) : reader.GetValue(i);
		}

		class Users : DbUsersProvider
		{
			public Users(ProviderBase owner, string applicationName) : base(owner, SqliteFactory.Instance, applicationName) { }
			protected override object ReadField(IDataReader reader, int i, DbType dbType) { return Read(reader, i, dbType); }
		}

		class Membership : DbMembershipProvider
		{
			public Membership() : base("TestMembershipProvider", "test", SqliteFactory.Instance) { }
			public override DbUsersProvider GetUsersProvider() { return new Users(this, ApplicationName); }
			protected override object ReadField(IDataReader reader, int i, DbType dbType) { return Read(reader, i, dbType); }
		}

		class Sessions : DbSessionStateStore
		{
			public Sessions() : base("TestSessionStateStore", "test", SqliteFactory.Instance) { }
		}

		class SiteMap : DbSiteMapProvider
		{
			protected override DbConnection CreateConnection() { return new SqliteConnection(); }
		}

		NameValueCollection Config(params string[] pairs)
		{
			var config = new NameValueCollection { { "connectionString", connectionString }, { "applicationName", "/shop" } };
			for (int i = 0; i < pairs.Length; i += 2)
				config[pairs[i]] = pairs[i + 1];
			return config;
		}

		Membership CreateMembership(params string[] pairs)
		{
			var provider = new Membership();
			provider.Initialize("AspNetMembership", Config(pairs));
			return provider;
		}

		[Fact]
		public void Membership_CreateValidateChangeResetFindDelete()
		{
			var provider = CreateMembership("minRequiredPasswordLength", "6", "minRequiredNonalphanumericCharacters", "1");
			MembershipCreateStatus status;
			MembershipUser ann = provider.CreateUser("Ann", "secret!1", "ann@example.com", "pet?", "Rex", true, null, out status);
			Assert.Equal(MembershipCreateStatus.Success, status);
			Assert.IsType<Guid>(ann.ProviderUserKey);
			provider.CreateUser("bob", "secret!2", "bob@example.com", "pet?", "Tom", true, null, out status);
			provider.CreateUser("ANN", "secret!3", "x@example.com", "pet?", "Rex", true, null, out status);
			Assert.Equal(MembershipCreateStatus.DuplicateUserName, status);
			provider.CreateUser("cid", "secret!4", "ANN@example.com", "pet?", "Rex", true, null, out status);
			Assert.Equal(MembershipCreateStatus.DuplicateEmail, status);

			Assert.True(provider.ValidateUser("ann", "secret!1"));
			Assert.False(provider.ValidateUser("ann", "wrong!1"));
			Assert.False(provider.ChangePassword("ann", "wrong!1", "better!1"));
			Assert.True(provider.ChangePassword("ann", "secret!1", "better!1"));
			Assert.False(provider.ValidateUser("ann", "secret!1"));
			Assert.True(provider.ValidateUser("ann", "better!1"));

			Assert.Throws<MembershipPasswordException>(() => provider.ResetPassword("ann", "Cat"));
			string reset = provider.ResetPassword("ann", " rex ");
			Assert.True(provider.ValidateUser("ann", reset));

			int total;
			Assert.Equal(new[] { "Ann", "bob" }, Names(provider.GetAllUsers(0, 10, out total)));
			Assert.Equal(2, total);
			Assert.Equal(new[] { "bob" }, Names(provider.GetAllUsers(1, 1, out total)));
			Assert.Equal(new[] { "bob" }, Names(provider.FindUsersByName("B%", 0, 10, out total)));
			Assert.Equal(new[] { "Ann" }, Names(provider.FindUsersByEmail("%ann%", 0, 10, out total)));
			Assert.Equal("bob", provider.GetUserNameByEmail("BOB@example.com"));
			Assert.Equal("Ann", provider.GetUser(ann.ProviderUserKey, false).UserName);

			ann = provider.GetUser("ann", true);
			ann.Email = "ann@example.org";
			ann.Comment = "vip";
			provider.UpdateUser(ann);
			Assert.Equal("ann@example.org|vip", provider.GetUser("ann", false).Email + "|" + provider.GetUser("ann", false).Comment);
			Assert.Equal(2, provider.GetNumberOfUsersOnline());

			Assert.True(provider.DeleteUser("ANN", true));
			Assert.Null(provider.GetUser("ann", false));
			Assert.False(provider.ValidateUser("ann", reset));
			Assert.Equal(1, provider.GetAllUsers(0, 10, out total).Count);
		}

		static string[] Names(MembershipUserCollection users)
		{
			var names = new System.Collections.Generic.List<string>();
			foreach (MembershipUser user in users)
				names.Add(user.UserName);
			return names.ToArray();
		}

		[Fact]
		public void Membership_LocksOutAfterMaxFailuresAndUnlocks()
		{
			var provider = CreateMembership("maxInvalidPasswordAttempts", "3", "requiresQuestionAndAnswer", "false");
			MembershipCreateStatus status;
			provider.CreateUser("ann", "secret!1", "ann@example.com", null, null, true, null, out status);
			Assert.False(provider.ValidateUser("ann", "bad"));
			Assert.False(provider.ValidateUser("ann", "bad"));
			Assert.False(provider.GetUser("ann", false).IsLockedOut);
			Assert.False(provider.ValidateUser("ann", "bad"));
			Assert.True(provider.GetUser("ann", false).IsLockedOut);
			Assert.False(provider.ValidateUser("ann", "secret!1"));
			Assert.True(provider.UnlockUser("ann"));
			Assert.True(provider.ValidateUser("ann", "secret!1"));
		}

		[Fact]
		public void Membership_PasswordRules()
		{
			var provider = CreateMembership("minRequiredPasswordLength", "6", "minRequiredNonalphanumericCharacters", "1",
				"passwordStrengthRegularExpression", "\\d");
			Assert.Equal(MembershipCreateStatus.InvalidPassword, provider.CheckPasswordRules("ann", "s!1", true));
			Assert.Equal(MembershipCreateStatus.InvalidPassword, provider.CheckPasswordRules("ann", "secret1", true));
			Assert.Equal(MembershipCreateStatus.InvalidPassword, provider.CheckPasswordRules("ann", "secret!", true));
			Assert.Equal(MembershipCreateStatus.Success, provider.CheckPasswordRules("ann", "secret!1", true));
			provider.ValidatingPassword += (s, e) => e.Cancel = e.Password.Contains(e.UserName);
			Assert.Equal(MembershipCreateStatus.InvalidPassword, provider.CheckPasswordRules("ann", "ann!12", true));

			MembershipCreateStatus status;
			Assert.Null(provider.CreateUser("bob", "short", "b@example.com", "q", "a", true, null, out status));
			Assert.Equal(MembershipCreateStatus.InvalidPassword, status);
			provider.CreateUser("bob", "secret!1", "b@example.com", "", "a", true, null, out status);
			Assert.Equal(MembershipCreateStatus.InvalidQuestion, status);
			provider.CreateUser("bob", "secret!1", "b@example.com", "q", "a", true, 42, out status);
			Assert.Equal(MembershipCreateStatus.InvalidProviderUserKey, status);

			string hashed = provider.EncodePassword("secret!1", MembershipPasswordFormat.Hashed);
			Assert.NotEqual(hashed, provider.EncodePassword("secret!1", MembershipPasswordFormat.Hashed));
			Assert.True(provider.CheckPassword("secret!1", hashed, MembershipPasswordFormat.Hashed));
			Assert.False(provider.CheckPassword("secret!2", hashed, MembershipPasswordFormat.Hashed));
			Assert.Throws<ProviderException>(() => provider.UnEncodePassword(hashed, MembershipPasswordFormat.Hashed));
		}

		[Fact]
		public void Membership_ConfigurationRules()
		{
			Assert.Throws<ProviderException>(() => CreateMembership("passwordFormat", "Hashed", "enablePasswordRetrieval", "true"));
			Assert.Throws<ProviderException>(() => CreateMembership("minRequiredPasswordLength", "2", "minRequiredNonalphanumericCharacters", "3"));
			Assert.Throws<ProviderException>(() => CreateMembership("passwordFormat", "Plain"));
			Assert.Throws<ProviderException>(() => CreateMembership("maxInvalidPasswordAttempts", "0"));
			Assert.Throws<ProviderException>(() => CreateMembership("passwordStrengthRegularExpression", "(("));
			Assert.Throws<ProviderException>(() => CreateMembership("connectionStringName", "Other"));
			Assert.Throws<ProviderException>(() => CreateMembership("colour", "blue"));
			var provider = CreateMembership("passwordFormat", "Clear", "enablePasswordRetrieval", "true", "requiresQuestionAndAnswer", "false");
			MembershipCreateStatus status;
			provider.CreateUser("ann", "secret!1", "ann@example.com", null, null, true, null, out status);
			Assert.Equal("secret!1", provider.GetPassword("ann", null));
			Assert.Throws<NotSupportedException>(() => CreateMembership().GetPassword("ann", "x"));
		}

		[Fact]
		public void SessionState_ValueSurvivesToNextRequestUnderLock()
		{
			var store = new Sessions();
			store.Initialize("AspNetSessions", Config());
			bool locked;
			TimeSpan lockAge;
			object lockId;
			SessionStateActions actions;

			SessionStateStoreData first = store.CreateNewStoreData(null, 20);
			first.Items["visits"] = 1;
			store.SetAndReleaseItemExclusive(null, "s1", first, null, true);

			SessionStateStoreData second = store.GetItemExclusive(null, "s1", out locked, out lockAge, out lockId, out actions);
			Assert.False(locked);
			Assert.Equal(1, second.Items["visits"]);
			object otherLockId;
			Assert.Null(store.GetItemExclusive(null, "s1", out locked, out lockAge, out otherLockId, out actions));
			Assert.True(locked);
			Assert.Null(store.GetItem(null, "s1", out locked, out lockAge, out otherLockId, out actions));
			Assert.True(locked);
			second.Items["visits"] = 2;
			store.SetAndReleaseItemExclusive(null, "s1", second, lockId, false);

			SessionStateStoreData third = store.GetItem(null, "s1", out locked, out lockAge, out lockId, out actions);
			Assert.False(locked);
			Assert.Equal(2, third.Items["visits"]);
			store.RemoveItem(null, "s1", lockId, third);
			Assert.Null(store.GetItem(null, "s1", out locked, out lockAge, out lockId, out actions));

			store.CreateUninitializedItem(null, "s2", 0);
			Assert.Null(store.GetItem(null, "s2", out locked, out lockAge, out lockId, out actions));
		}

		[Fact]
		public void SiteMap_NodesComeFromTheTable()
		{
			using (var conn = new SqliteConnection(connectionString))
			{
				conn.Open();
				Run(conn, "INSERT INTO aspnet_sitemap (id, applicationname, parentid, url, title, description, roles) VALUES " +
					"(1, '/shop', NULL, '/default.aspx', 'Home', 'Start', NULL), (2, '/shop', 1, '/products.aspx', 'Products', NULL, NULL), " +
					"(3, '/shop', 2, '/admin.aspx', 'Admin', NULL, 'Admins;Staff'), (4, '/other', NULL, '/x.aspx', 'Other', NULL, NULL)");
			}
			// Mono's SiteMapProvider reads the request's user as nodes are added, so this runs inside one.
			HttpContext.Current = new HttpContext(new HttpRequest("default.aspx", "http://localhost/default.aspx", ""), new HttpResponse(new StringWriter()));
			var siteMap = new SiteMap();
			siteMap.Initialize("AspNetSiteMap", Config());
			SiteMapNode root = siteMap.RootNode;
			Assert.Equal("Home", root.Title);
			SiteMapNode products = Assert.Single(root.ChildNodes.Cast<SiteMapNode>());
			Assert.Equal("/products.aspx", products.Url);
			SiteMapNode admin = Assert.Single(products.ChildNodes.Cast<SiteMapNode>());
			Assert.Equal(new[] { "Admins", "Staff" }, admin.Roles.Cast<string>());

			using (var conn = new SqliteConnection(connectionString))
			{
				conn.Open();
				Run(conn, "INSERT INTO aspnet_sitemap (id, applicationname, parentid, url, title) VALUES (5, '/shop', 9, '/lost.aspx', 'Lost')");
			}
			var broken = new SiteMap();
			broken.Initialize("AspNetSiteMap", Config());
			Assert.Throws<ProviderException>(() => broken.RootNode);
			HttpContext.Current = null;
		}
	}

	static class NodeExtensions
	{
		public static System.Collections.Generic.IEnumerable<T> Cast<T>(this System.Collections.IEnumerable items)
		{
			foreach (object item in items)
				yield return (T)item;
		}
	}
}
