/*
 * Fixes the generic user-claim table's key type to string, so that it accepts string-keyed users
 * and hands the data source to the base.
 */
using Microsoft.AspNet.Identity;

using Devart.Data.Oracle;

namespace Devart.Common.Web.Identity
{
  public class UserClaimTable<TIdentityUser> : UserClaimTable<TIdentityUser, string>
    where TIdentityUser : IdentityUser<string>, new()
  {
    public UserClaimTable(DbDataSource dataSource) : base(dataSource)
    {
    }
  }
}
