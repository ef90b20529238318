using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Web.Providers;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P011
{
	// The Oracle site map provider opens its own OracleConnection: its nodes come from the stand-in server.
	public class OracleSiteMapTests : IClassFixture<OracleServerFixture>
	{
		readonly OracleServerFixture server;

		public OracleSiteMapTests(OracleServerFixture server) { this.server = server; }

		[Fact]
		public void NodesComeFromTheServersTable()
		{
			using (var conn = new OracleConnection(server.ConnectionString()))
			{
				conn.Open();
				new OracleCommand("CREATE TABLE aspnet_sitemap (id NUMBER(10) PRIMARY KEY, applicationname VARCHAR2(255) NOT NULL, parentid NUMBER(10), url VARCHAR2(512), title VARCHAR2(256), description VARCHAR2(512), roles VARCHAR2(512))", conn).ExecuteNonQuery();
				new OracleCommand("INSERT INTO aspnet_sitemap VALUES (1, '/shop', NULL, '/default.aspx', 'Home', 'Start', NULL)", conn).ExecuteNonQuery();
				new OracleCommand("INSERT INTO aspnet_sitemap VALUES (2, '/shop', 1, '/admin.aspx', 'Admin', NULL, 'Admins;Staff')", conn).ExecuteNonQuery();
			}
			HttpContext.Current = new HttpContext(new HttpRequest("default.aspx", "http://localhost/default.aspx", ""), new HttpResponse(new StringWriter()));
			try
			{
				var siteMap = new OracleSiteMapProvider();
				siteMap.Initialize("OracleSiteMap", new NameValueCollection { { "connectionString", server.ConnectionString() }, { "applicationName", "/shop" } });
				Assert.Equal("Home", siteMap.RootNode.Title);
				SiteMapNode admin = Assert.Single(siteMap.RootNode.ChildNodes.Cast<SiteMapNode>());
				Assert.Equal(new[] { "Admins", "Staff" }, admin.Roles.Cast<string>());
			}
			finally
			{
				HttpContext.Current = null;
			}
		}
	}
}
