/*
 * Fixes the generic user table's key type to string for string-keyed users, forwarding the data
 * source to the base table.
 */
using Microsoft.AspNet.Identity;

using Devart.Data.Oracle;

namespace Devart.Common.Web.Identity
{
  public class UserTable<TIdentityUser> : UserTable<TIdentityUser, string> where TIdentityUser : IdentityUser<string>, new()
  {
    public UserTable(DbDataSource dataSource) : base(dataSource)
    {
    }
  }
}
