/*
 * Fixes the generic user-login table's key type to string for string-keyed users, passing the data
 * source directly to the base table.
 */
using Microsoft.AspNet.Identity;

using Devart.Data.Oracle;

namespace Devart.Common.Web.Identity
{
  public class UserLoginTable<TIdentityUser> : UserLoginTable<TIdentityUser, string>
    where TIdentityUser : IdentityUser<string>, new()
  {
    public UserLoginTable(DbDataSource dataSource) : base(dataSource)
    {
    }
  }
}
