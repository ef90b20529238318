using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// Role persistence for any key type; every call runs synchronously against the role table and
  /// returns an already finished task.
  /// </summary>
  public abstract class RoleStore<TIdentityUser, TIdentityRole, TKey> : DbStore, IQueryableRoleStore<TIdentityRole, TKey>
    where TIdentityUser : IdentityUser<TKey>, new()
    where TIdentityRole : IdentityRole<TKey>, new()
  {
    private RoleTable<TIdentityRole, TKey> _table;

    protected RoleStore(DbDataSource dataSource)
      : base(dataSource)
    {
      // The factory is typed by both user and role so the role table built here matches the one
      // the user store builds for the same types.
      this._table = DataSource.CreateTableFactory<TIdentityUser, TIdentityRole, TKey>().CreateRoleTable();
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

    public Task<TIdentityRole> FindByIdAsync(TKey roleId)
    {
      return Task.FromResult<TIdentityRole>(this._table.SelectByRoleId(roleId));
    }

    public Task<TIdentityRole> FindByNameAsync(string roleName)
    {
      Verify.ArgumentNotNull(roleName, "roleName");
      return Task.FromResult<TIdentityRole>(this._table.SelectByRoleName(roleName));
    }

    /// <summary>
    /// Every access loads all roles; LINQ filters on the result run in memory.
    /// </summary>
    public IQueryable<TIdentityRole> Roles
    {
      get { return this._table.SelectAll().AsQueryable(); }
    }

    /// <summary>
    /// Only drops the table reference.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      this._table = null;
    }
  }
}
