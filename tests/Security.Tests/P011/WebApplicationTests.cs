using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Hosting;
using Devart.Data.Oracle;
using Devart.Data.Oracle.Web.Providers;
using Security.Tests.P015;
using Xunit;

namespace Security.Tests.P011
{
	// ASP.NET's host object in the application's domain (a top-level type: it loads there without xunit).
	public class AspNetHost : MarshalByRefObject
	{
		class Request : SimpleWorkerRequest
		{
			public int Status;
			public Request(string page, TextWriter output) : base(page, "", output) { }
			public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
		}

		public string Get(string page, out int status)
		{
			var output = new StringWriter();
			var request = new Request(page, output);
			HttpRuntime.ProcessRequest(request);
			status = request.Status;
			return output.ToString();
		}
	}

	// The small web application in WebApp (the README's web.config, three pages) run by Mono's ASP.NET
	// against the stand-in Oracle server. xsp4 4.2 does not start on Mono 6.8 (its Server class needs
	// Mono.Security.Protocol.Tls, which Mono.Security no longer holds), so the pages go through
	// HttpRuntime.ProcessRequest in the application's own domain, as a web server's worker hands them on.
	public class WebApplicationTests : IClassFixture<OracleServerFixture>
	{
		readonly OracleServerFixture server;

		public WebApplicationTests(OracleServerFixture server) { this.server = server; }

		static string Source([CallerFilePath] string file = null) { return Path.Combine(Path.GetDirectoryName(file), "WebApp"); }

		[Fact]
		public void PagesRunTheProvidersOfWebConfig()
		{
			using (var conn = new OracleConnection(server.ConnectionString()))
			{
				conn.Open();
				string schema;
				using (Stream s = typeof(OracleSiteMapProvider).Assembly.GetManifestResourceStream("Devart.Data.Oracle.Web.Providers.aspnet_tables.sql"))
					schema = new StreamReader(s).ReadToEnd();
				foreach (string statement in (schema + "\n" +
					"INSERT INTO aspnet_sitemap (id, applicationname, parentid, url, title) VALUES (1, '/', NULL, '/SiteMap.aspx', 'Home');\n" +
					"INSERT INTO aspnet_sitemap (id, applicationname, parentid, url, title) VALUES (2, '/', 1, '/Products.aspx', 'Products');\n").Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries))
					if (statement.Trim().Length > 0)
						new OracleCommand(statement, conn).ExecuteNonQuery();
			}
			string site = Path.Combine(Path.GetTempPath(), "p011-web-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(site, "bin"));
			try
			{
				foreach (string file in Directory.GetFiles(Source()))
					File.WriteAllText(Path.Combine(site, Path.GetFileName(file)), File.ReadAllText(file).Replace("{port}", server.Port.ToString()));
				foreach (Type type in new[] { typeof(OracleSiteMapProvider), typeof(OracleConnection), typeof(AspNetHost) })
					File.Copy(type.Assembly.Location, Path.Combine(site, "bin", Path.GetFileName(type.Assembly.Location)));
				var host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", site);
				int status;

				// The site map nodes come from the database.
				Assert.Equal("OracleSiteMapProvider: Home / Products /Products.aspx", host.Get("SiteMap.aspx", out status).Trim());
				Assert.Equal(200, status);

				// The Oracle providers load from their type names and stop at the licence check of 015's factory.
				string[] lines = host.Get("Providers.aspx", out status).Trim().Split('\n');
				Assert.Equal(3, lines.Length);
				Assert.StartsWith("OracleMembershipProvider: System.ComponentModel.LicenseException", lines[0]);
				Assert.StartsWith("OracleRoleProvider: System.ComponentModel.LicenseException", lines[1]);
				Assert.StartsWith("OracleProfileProvider: System.ComponentModel.LicenseException", lines[2]);

				// The session module gets the page's session from the Oracle store: the request stops there.
				string page = host.Get("Session.aspx", out status);
				Assert.Equal(500, status);
				Assert.Contains("System.ComponentModel.LicenseException", page);
				Assert.Contains("DbSessionStateStore.GetItemExclusive", page);
			}
			finally
			{
				try { Directory.Delete(site, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
			}
		}
	}
}
