/*
 * Implements the ASP.NET Identity role store by forwarding each create, update, delete and lookup
 * call to a role table built from the data source's table factory. Every operation runs
 * synchronously on that table and then returns a task instead of awaiting anything.
 */
using System.Threading.Tasks;

using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
  public abstract class RoleStore<TIdentityUser, TIdentityRole> : DbStore, IRoleStore<TIdentityRole>
    where TIdentityRole : IdentityRole, new()
    where TIdentityUser : IdentityUser, new()
  {
    protected RoleStore(DbDataSource dataSource)
      : base(dataSource)
    {
      // The factory is typed on both the user and role types, but only its role table is kept.
      var factory = DataSource.CreateTableFactory<TIdentityUser, TIdentityRole>();

      this._table = factory.CreateRoleTable();
    }

    public Task CreateAsync(TIdentityRole role)
    {
      Verify.ArgumentNotNull(role, "role");

      this._table.Insert(role);

      return Empty();
    }

    public Task UpdateAsync(TIdentityRole role)
    {
      Verify.ArgumentNotNull(role, "role");

      this._table.Update(role);

      return Empty();
    }

    public Task DeleteAsync(TIdentityRole role)
    {
      Verify.ArgumentNotNull(role, "role");

      this._table.Delete(role);

      return Empty();
    }

    public Task<TIdentityRole> FindByIdAsync(string roleId)
    {
      Verify.ArgumentNotNull(roleId, "roleId");

      TIdentityRole identityRole = this._table.SelectByRoleId(roleId);

      // The lookup has already run, so its result is wrapped in a completed task.
      return Task.FromResult<TIdentityRole>(identityRole);
    }

    public Task<TIdentityRole> FindByNameAsync(string roleName)
    {
      Verify.ArgumentNotNull(roleName, "roleName");

      TIdentityRole identityRole = this._table.SelectByRoleName(roleName);

      return Task.FromResult<TIdentityRole>(identityRole);
    }

    protected override void Dispose(bool disposing)
    {
      // After this, the store's methods can no longer reach a table.
      this._table = null;
    }

    private RoleTable<TIdentityRole> _table;
    public TIdentityRole CreateIdentityUser()
    {
      // The new() constraint on TIdentityRole is what allows an empty role instance to be built
      // here.
      return new TIdentityRole();
    }
  }
}
