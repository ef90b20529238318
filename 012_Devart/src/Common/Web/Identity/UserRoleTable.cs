/*
 * Fixes the generic user-role table's key type to string, requiring both user and role types to be
 * string-keyed, and passes the data source to the base table.
 */
using Microsoft.AspNet.Identity;

using Devart.Data.Oracle;

namespace Devart.Common.Web.Identity
{
  public class UserRoleTable<TIdentityUser, TIdentityRole> : UserRoleTable<TIdentityUser, TIdentityRole, string>
    where TIdentityUser : IdentityUser<string>, new()
    where TIdentityRole : IdentityRole<string>, new()
  {
    public UserRoleTable(DbDataSource dataSource) : base(dataSource)
    {
    }
  }
}
