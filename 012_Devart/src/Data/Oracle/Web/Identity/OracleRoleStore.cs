/*
 * Layers Oracle role stores from general to fixed. The first is generic in user, role and key
 * types. The second fixes the key to string and also declares the string forms of IRoleStore and
 * IQueryableRoleStore. The third is non-generic, for IdentityUser and IdentityRole. Every
 * parameterless constructor ends in a new OracleDataSource made with its parameterless
 * constructor.
 */
using Microsoft.AspNet.Identity;
using Devart.Common.Web.Identity;

namespace Devart.Data.Oracle.Web.Identity
{
  public class OracleRoleStore<TIdentityUser, TIdentityRole, TKey> : RoleStore<TIdentityUser, TIdentityRole, TKey> 
    where TIdentityUser : IdentityUser<TKey>, new() 
    where TIdentityRole : IdentityRole<TKey>, new() 
  {
    public OracleRoleStore() : this(new OracleDataSource()) {
    }

    public OracleRoleStore(OracleDataSource dataSource) : base(dataSource) {
    }
  }

  public class OracleRoleStore<TIdentityUser, TIdentityRole> : OracleRoleStore<TIdentityUser, TIdentityRole, string>,
    IRoleStore<TIdentityRole>,
    IQueryableRoleStore<TIdentityRole>
    where TIdentityUser : IdentityUser<string>, new()
    where TIdentityRole : IdentityRole<string>, new()
  {
    public OracleRoleStore() : this(new OracleDataSource()) {
    }

    public OracleRoleStore(OracleDataSource dataSource) : base(dataSource) {
    }
  }

  public class OracleRoleStore : OracleRoleStore<IdentityUser, IdentityRole>
  {
    public OracleRoleStore() {
    }

    public OracleRoleStore(OracleDataSource dataSource) : base(dataSource) {
    }
  }
}
