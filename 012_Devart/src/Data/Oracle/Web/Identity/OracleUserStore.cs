/*
 * Builds Oracle user stores in three layers. The first is generic in user, role and key types over
 * the shared UserStore. The second fixes the key to string and also declares the
 * single-type-argument Identity store interfaces, so it fits APIs that expect those forms. The
 * third serves the stock IdentityUser and IdentityRole. Each parameterless constructor reaches a
 * new OracleDataSource made with its parameterless constructor.
 */
using Microsoft.AspNet.Identity;
using Devart.Common.Web.Identity;

namespace Devart.Data.Oracle.Web.Identity
{
  public class OracleUserStore<TIdentityUser, TIdentityRole, TKey> : UserStore<TIdentityUser, TIdentityRole, TKey>
    where TIdentityUser : IdentityUser<TKey>, new()
    where TIdentityRole : IdentityRole<TKey>, new()
  {

    public OracleUserStore() : this(new OracleDataSource()) {
    }

    public OracleUserStore(OracleDataSource dataSource) : base(dataSource) {
    }
  }

  public class OracleUserStore<TIdentityUser, TIdentityRole> : OracleUserStore<TIdentityUser, TIdentityRole, string>,
    IUserStore<TIdentityUser>,
    IUserClaimStore<TIdentityUser>,
    IUserLoginStore<TIdentityUser>,
    IUserPasswordStore<TIdentityUser>,
    IUserRoleStore<TIdentityUser>,
    IUserEmailStore<TIdentityUser>,
    IUserPhoneNumberStore<TIdentityUser>,
    IQueryableUserStore<TIdentityUser>
    where TIdentityUser : IdentityUser<string>, new()
    where TIdentityRole : IdentityRole<string>, new() {
  
    public OracleUserStore() {
    }

    public OracleUserStore(OracleDataSource dataSource) : base(dataSource) {
    }
  }

  public class OracleUserStore : OracleUserStore<IdentityUser, IdentityRole>
  {
    public OracleUserStore() {
    }

    public OracleUserStore(OracleDataSource dataSource) : base(dataSource) {
    }
  }
}
