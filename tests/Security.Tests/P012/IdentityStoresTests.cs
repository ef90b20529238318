using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security.Claims;
using Microsoft.AspNet.Identity;
using Xunit;
using Identity = Devart.Common.Web.Identity;

namespace Security.Tests.P012
{
	// The jobs, for any data source that holds the shipped schema.
	public abstract class IdentityStoresTests : IDisposable
	{
		readonly Identity.DbDataSource source;
		readonly UserManager<Identity.IdentityUser> users;
		readonly RoleManager<Identity.IdentityRole> roles;

		protected abstract Identity.DbDataSource CreateSource();

		public abstract void Dispose();

		class UserStore : Identity.UserStore<Identity.IdentityUser, Identity.IdentityRole, string>, IUserStore<Identity.IdentityUser>
		{
			public UserStore(Identity.DbDataSource source) : base(source) { }
		}

		class RoleStore : Identity.RoleStore<Identity.IdentityUser, Identity.IdentityRole, string>
		{
			public RoleStore(Identity.DbDataSource source) : base(source) { }
		}

		protected IdentityStoresTests()
		{
			source = CreateSource();
			string schema;
			using (Stream s = typeof(Identity.DbDataSource).Assembly.GetManifestResourceStream("Devart.Data.Oracle.Web.Identity.IdentityTables.sql"))
				schema = new StreamReader(s).ReadToEnd();
			using (DbConnection conn = source.CreateConnection())
			{
				conn.ConnectionString = source.ConnectionString;
				conn.Open();
				foreach (string statement in schema.Split(new[] { ";\n" }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (statement.Trim().Length == 0)
						continue;
					DbCommand cmd = conn.CreateCommand();
					cmd.CommandText = statement;
					cmd.ExecuteNonQuery();
				}
			}
			users = new UserManager<Identity.IdentityUser>(new UserStore(source));
			roles = new RoleManager<Identity.IdentityRole>(new RoleStore(source));
		}

		Identity.IdentityUser Create(string name, string email)
		{
			var user = new Identity.IdentityUser(name) { Email = email };
			Assert.True(users.CreateAsync(user, "P@ssw0rd").Result.Succeeded);
			return user;
		}

		[Fact]
		public void Users_CreateFindUpdateDelete()
		{
			Identity.IdentityUser ann = Create("ann", "ann@example.com");
			Create("bob", "bob@example.com");
			Assert.False(users.CreateAsync(new Identity.IdentityUser("ann"), "x").Result.Succeeded);

			Assert.Equal("ann", users.FindByIdAsync(ann.Id).Result.UserName);
			Assert.Equal(ann.Id, users.FindByNameAsync("ann").Result.Id);
			Assert.Equal(ann.Id, users.FindByEmailAsync("ann@example.com").Result.Id);
			Assert.Null(users.FindByNameAsync("cid").Result);

			ann.Email = "ann@example.org";
			ann.UserName = "anna";
			Assert.True(users.UpdateAsync(ann).Result.Succeeded);
			Assert.Equal("ann@example.org", users.FindByNameAsync("anna").Result.Email);
			Assert.Null(users.FindByNameAsync("ann").Result);
			Assert.Equal(new[] { "anna", "bob" }, new UserStore(source).Users.Select(u => u.UserName).OrderBy(n => n).ToArray());

			Assert.True(users.DeleteAsync(ann).Result.Succeeded);
			Assert.Null(users.FindByIdAsync(ann.Id).Result);
			Assert.NotNull(users.FindByNameAsync("bob").Result);
		}

		[Fact]
		public void Users_PasswordStampConfirmationTwoFactorAndLockoutFieldsPersist()
		{
			Identity.IdentityUser ann = Create("ann", "ann@example.com");
			Assert.True(users.CheckPasswordAsync(users.FindByNameAsync("ann").Result, "P@ssw0rd").Result);
			Assert.False(users.CheckPasswordAsync(users.FindByNameAsync("ann").Result, "wrong").Result);
			Assert.False(users.ChangePasswordAsync(ann.Id, "wrong", "N3w!").Result.Succeeded);
			Assert.True(users.ChangePasswordAsync(ann.Id, "P@ssw0rd", "N3w!").Result.Succeeded);
			Assert.True(users.CheckPasswordAsync(users.FindByIdAsync(ann.Id).Result, "N3w!").Result);

			ann = users.FindByIdAsync(ann.Id).Result;
			ann.SecurityStamp = "stamp-1";
			ann.EmailConfirmed = true;
			ann.PhoneNumber = "+1 555 0100";
			ann.PhoneNumberConfirmed = true;
			ann.TwoFactorEnabled = true;
			ann.LockoutEnabled = true;
			users.UpdateAsync(ann).Wait();
			Identity.IdentityUser read = users.FindByIdAsync(ann.Id).Result;
			Assert.Equal(new object[] { "stamp-1", true, "+1 555 0100", true, true, true, 0, null },
				new object[] { read.SecurityStamp, read.EmailConfirmed, read.PhoneNumber, read.PhoneNumberConfirmed, read.TwoFactorEnabled,
					read.LockoutEnabled, read.AccessFailedCount, read.LockoutEndDateUtc });

			users.MaxFailedAccessAttemptsBeforeLockout = 2;
			users.AccessFailedAsync(ann.Id).Wait();
			Assert.Equal(1, users.FindByIdAsync(ann.Id).Result.AccessFailedCount);
			Assert.False(users.IsLockedOutAsync(ann.Id).Result);
			users.AccessFailedAsync(ann.Id).Wait();
			read = users.FindByIdAsync(ann.Id).Result;
			Assert.Equal(0, read.AccessFailedCount);
			Assert.True(read.LockoutEndDateUtc > DateTime.UtcNow);
			Assert.True(users.IsLockedOutAsync(ann.Id).Result);
		}

		[Fact]
		public void ClaimsAndLogins_AddListRemove()
		{
			Identity.IdentityUser ann = Create("ann", "ann@example.com");
			Identity.IdentityUser bob = Create("bob", "bob@example.com");
			users.AddClaimAsync(ann.Id, new Claim("dept", "sales")).Wait();
			users.AddClaimAsync(ann.Id, new Claim("level", "2")).Wait();
			users.AddClaimAsync(bob.Id, new Claim("dept", "it")).Wait();
			Assert.Equal(new[] { "dept=sales", "level=2" }, users.GetClaimsAsync(ann.Id).Result.Select(c => c.Type + "=" + c.Value).OrderBy(c => c).ToArray());
			users.RemoveClaimAsync(ann.Id, new Claim("dept", "sales")).Wait();
			Assert.Equal("level", users.GetClaimsAsync(ann.Id).Result.Single().Type);

			var google = new UserLoginInfo("Google", "g-123");
			Assert.True(users.AddLoginAsync(ann.Id, google).Result.Succeeded);
			Assert.False(users.AddLoginAsync(bob.Id, google).Result.Succeeded);
			users.AddLoginAsync(ann.Id, new UserLoginInfo("GitHub", "gh-9")).Wait();
			Assert.Equal(ann.Id, users.FindAsync(new UserLoginInfo("Google", "g-123")).Result.Id);
			Assert.Equal(2, users.GetLoginsAsync(ann.Id).Result.Count);
			users.RemoveLoginAsync(ann.Id, google).Wait();
			Assert.Null(users.FindAsync(google).Result);
			Assert.Equal("GitHub", users.GetLoginsAsync(ann.Id).Result.Single().LoginProvider);

			users.DeleteAsync(ann).Wait();
			var store = new UserStore(source);
			Assert.Empty(store.GetClaimsAsync(ann).Result);
			Assert.Empty(store.GetLoginsAsync(ann).Result);
			Assert.Equal("it", users.GetClaimsAsync(bob.Id).Result.Single().Value);
		}

		[Fact]
		public void Roles_CreateAddListRemove()
		{
			Identity.IdentityUser ann = Create("ann", "ann@example.com");
			Assert.True(roles.CreateAsync(new Identity.IdentityRole("Admins")).Result.Succeeded);
			Assert.True(roles.CreateAsync(new Identity.IdentityRole("Staff")).Result.Succeeded);
			Assert.False(roles.CreateAsync(new Identity.IdentityRole("Admins")).Result.Succeeded);
			Identity.IdentityRole staff = roles.FindByNameAsync("Staff").Result;
			Assert.Equal("Staff", roles.FindByIdAsync(staff.Id).Result.Name);
			Assert.Equal(2, roles.Roles.Count());

			Assert.True(users.AddToRoleAsync(ann.Id, "Admins").Result.Succeeded);
			Assert.False(users.AddToRoleAsync(ann.Id, "Admins").Result.Succeeded);
			users.AddToRoleAsync(ann.Id, "Staff").Wait();
			users.AddToRoleAsync(ann.Id, "Nobody").Wait();
			Assert.Equal(new[] { "Admins", "Staff" }, users.GetRolesAsync(ann.Id).Result.OrderBy(r => r).ToArray());
			Assert.True(users.IsInRoleAsync(ann.Id, "Staff").Result);
			Assert.False(users.IsInRoleAsync(ann.Id, "staff").Result);

			roles.DeleteAsync(staff).Wait();
			Assert.Equal(new[] { "Admins" }, users.GetRolesAsync(ann.Id).Result.ToArray());
			new UserStore(source).RemoveFromRoleAsync(ann, "Admins").Wait();
			Assert.Empty(users.GetRolesAsync(ann.Id).Result);
		}
	}
}
