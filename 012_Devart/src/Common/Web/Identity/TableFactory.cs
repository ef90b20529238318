/*
 * Fixes the table factory's key type to string and forwards the data source to the base factory;
 * unlike the other tables here, the role type must derive from the non-generic IdentityRole.
 */
using Devart.Data.Oracle;

using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
  public class TableFactory<TIdentityUser, TIdentityRole> : TableFactory<TIdentityUser, TIdentityRole, string>
    where TIdentityUser : IdentityUser<string>, new()
    where TIdentityRole : IdentityRole, new()
  {
    public TableFactory(DbDataSource dataSource) : base(dataSource)
    {
    }
  }
}
