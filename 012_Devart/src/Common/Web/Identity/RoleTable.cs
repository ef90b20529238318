/*
 * Fixes the generic role table's key type to string, handing the supplied data source unchanged to
 * the base table.
 */
using Microsoft.AspNet.Identity;

using Devart.Data.Oracle;

namespace Devart.Common.Web.Identity
{
  public class RoleTable<TIdentityRole> : RoleTable<TIdentityRole, string>
    where TIdentityRole : IdentityRole<string>, new()
  {
    public RoleTable(DbDataSource dataSource) : base(dataSource)
    {
    }
  }
}
