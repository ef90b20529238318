/*
 * Implements the claim, login, password and role stores for users keyed by string, over tables
 * that the constructor builds once from the data source's table factory. Each method checks its
 * arguments and does its table work synchronously, with at most two table calls, before it returns
 * a task. Role methods first turn names into roles or ids through the role table and only then
 * touch the user-role table. Password methods change only the in-memory user object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{  
  public abstract class UserStore<TIdentityUser, TIdentityRole> : DbStore,
    IUserClaimStore<TIdentityUser>, IUserLoginStore<TIdentityUser>, IUserPasswordStore<TIdentityUser>,
    IUserRoleStore<TIdentityUser>, IUserStore<TIdentityUser>
    where TIdentityUser : IdentityUser, new()
    where TIdentityRole : IdentityRole, new()
  {
    /// <summary>
    /// The factory comes from the data source handed to the base class. All five tables are built
    /// here once and shared by every method until Dispose clears them.
    /// </summary>
    protected UserStore(DbDataSource dataSource)
      : base(dataSource)
    {
      var factory = DataSource.CreateTableFactory<TIdentityUser, TIdentityRole>();

      this._userTable = factory.CreateUserTable();
      this._roleTable = factory.CreateRoleTable();
      this._userClaimTable = factory.CreateUserClaimsTable();
      this._userLoginTable = factory.CreateUserLoginTable();
      this._userRoleTable = factory.CreateUserRoleTable();
    }

    /// <summary>
    /// The insert runs before any task exists, so an exception from the table is thrown from this
    /// call itself rather than carried by a faulted task.
    /// </summary>
    public Task CreateAsync(TIdentityUser user)
    {
      Verify.ArgumentNotNull(user, "user");

      this._userTable.Insert(user);

      return Empty();
    }

    /// <summary>
    /// Hands the whole user object to the user table. For an existing user, this is how a hash set
    /// earlier by SetPasswordHashAsync reaches a table.
    /// </summary>
    public Task UpdateAsync(TIdentityUser user)
    {
      Verify.ArgumentNotNull(user, "user");

      this._userTable.Update(user);

      return Empty();
    }

    public Task DeleteAsync(TIdentityUser user)
    {
      Verify.ArgumentNotNull(user, "user");

      this._userTable.Delete(user);

      return Empty();
    }

    public Task<TIdentityUser> FindByIdAsync(string userId)
    {
      Verify.ArgumentNotNull(userId, "userId");

      TIdentityUser identityUser = this._userTable.SelectByUserId(userId);

      return Task.FromResult<TIdentityUser>(identityUser);
    }

    public Task<TIdentityUser> FindByNameAsync(string userName)
    {
      Verify.ArgumentNotNull(userName, "userName");

      TIdentityUser identityUser = this._userTable.SelectByUserName(userName);

      return Task.FromResult<TIdentityUser>(identityUser);
    }

    public Task AddClaimAsync(TIdentityUser user, Claim claim)
    {
      Verify.ArgumentNotNull(user, "user");
      Verify.ArgumentNotNull(claim, "claim");

      this._userClaimTable.Insert(user, claim);

      return Empty();
    }

    public Task RemoveClaimAsync(TIdentityUser user, Claim claim)
    {
      Verify.ArgumentNotNull(user, "user");
      Verify.ArgumentNotNull(claim, "claim");

      this._userClaimTable.Delete(user, claim);

      return Empty();
    }

    /// <summary>
    /// The list from the claim table is returned as the IList result without a copy, so a caller
    /// that edits it edits that same list object.
    /// </summary>
    public Task<IList<Claim>> GetClaimsAsync(TIdentityUser user)
    {
      Verify.ArgumentNotNull(user, "user");

      List<Claim> claims = this._userClaimTable.SelectByUser(user);

      return Task.FromResult<IList<Claim>>(claims);
    }

    public Task AddLoginAsync(TIdentityUser user, UserLoginInfo login)
    {
      Verify.ArgumentNotNull(user, "user");
      Verify.ArgumentNotNull(login, "login");

      this._userLoginTable.Insert(user, login);

      return Empty();

    }

    public Task RemoveLoginAsync(TIdentityUser user, UserLoginInfo login)
    {
      Verify.ArgumentNotNull(user, "user");
      Verify.ArgumentNotNull(login, "login");

      this._userLoginTable.Delete(user, login);

      return Empty();
    }

    /// <summary>
    /// Resolves an external login in two lookups: the login table maps it to a user id, then the
    /// user table loads that user. With no match the result stays default(TIdentityUser), which is
    /// null for these class types.
    /// </summary>
    public Task<TIdentityUser> FindAsync(UserLoginInfo login)
    {
      Verify.ArgumentNotNull(login, "login");

      TIdentityUser identityUser = default(TIdentityUser);

      string userId;

      if (this._userLoginTable.TrySelectUserId(login, out userId))
      {
        identityUser = this._userTable.SelectByUserId(userId);
      }

      return Task.FromResult<TIdentityUser>(identityUser);
    }

    public Task<IList<UserLoginInfo>> GetLoginsAsync(TIdentityUser user)
    {
      Verify.ArgumentNotNull(user, "user");

      List<UserLoginInfo> userLogins = this._userLoginTable.SelectByUser(user);

      return Task.FromResult<IList<UserLoginInfo>>(userLogins);
    }    

    /// <summary>
    /// True only for a non-null, non-empty hash, so an empty string "" counts as no password and
    /// gives false.
    /// </summary>
    public Task<bool> HasPasswordAsync(TIdentityUser user)
    {
      Verify.ArgumentNotNull(user, "user");

      bool hasPassword = !string.IsNullOrEmpty(user.PasswordHash);

      return Task.FromResult<bool>(hasPassword);
    }

    public Task<string> GetPasswordHashAsync(TIdentityUser user)
    {
      Verify.ArgumentNotNull(user, "user");

      return Task.FromResult<string>(user.PasswordHash);
    }

    /// <summary>
    /// Only assigns the property on the passed object and writes nothing. The hash is stored when
    /// the user is later passed to CreateAsync or UpdateAsync.
    /// </summary>
    public Task SetPasswordHashAsync(TIdentityUser user, string passwordHash)
    {
      Verify.ArgumentNotNull(user, "user");

      user.PasswordHash = passwordHash;

      return Empty();
    }

    /// <summary>
    /// An unknown role name is ignored: when SelectByRoleName returns null the method inserts
    /// nothing and signals no failure.
    /// </summary>
    public Task AddToRoleAsync(TIdentityUser user, string roleName)
    {
      Verify.ArgumentNotNull(user, "user");
      Verify.ArgumentNotNull(roleName, "roleName");

      TIdentityRole role = this._roleTable.SelectByRoleName(roleName);

      if (role != null)
      {
        this._userRoleTable.Insert(user, role);
      }

      return Empty();
    }

    /// <summary>
    /// Reads the role ids for user.Id, then resolves them all to names in one SelectNamesById call.
    /// A null or empty id list skips that call and yields a new empty list.
    /// </summary>
    public Task<IList<string>> GetRolesAsync(TIdentityUser user)
    {
      Verify.ArgumentNotNull(user, "user");

      List<string> roleNames = null;

      List<string> roleIds = this._userRoleTable.SelectRoleIdsByUserId(user.Id);

      if (roleIds != null && roleIds.Count > 0)
      {
        roleNames = _roleTable.SelectNamesById(roleIds);
      }
      else
      {
        roleNames = new List<string>(0);
      }

      return Task.FromResult<IList<string>>(roleNames);
    }

    /// <summary>
    /// The names are compared with List.Contains, which uses ordinal, case-sensitive string
    /// equality. With a stored name Admin, asking for admin returns false.
    /// </summary>
    public Task<bool> IsInRoleAsync(TIdentityUser user, string roleName)
    {
      Verify.ArgumentNotNull(user, "user");
      Verify.ArgumentNotNull(roleName, "roleName");

      bool isInRole = false;

      List<string> roleIds = this._userRoleTable.SelectRoleIdsByUserId(user.Id);
      
      if (roleIds != null && roleIds.Count > 0)
      {
        List<string> roleNames = this._roleTable.SelectNamesById(roleIds);

        if (roleNames != null && roleNames.Count > 0)
        {
          isInRole = roleNames.Contains(roleName);
        }
      }

      return Task.FromResult<bool>(isInRole);
    }

    /// <summary>
    /// As in AddToRoleAsync, a role name the role table does not find leaves the user-role table
    /// untouched.
    /// </summary>
    public Task RemoveFromRoleAsync(TIdentityUser user, string roleName)
    {
      Verify.ArgumentNotNull(user, "user");
      Verify.ArgumentNotNull(roleName, "roleName");

      TIdentityRole role = this._roleTable.SelectByRoleName(roleName);

      if (role != null)
      {
        this._userRoleTable.Delete(user, role);
      }

      return Empty();
    }

    /// <summary>
    /// Only drops the table references. After this, any member that reads one of these fields
    /// throws NullReferenceException, so the store must not be used once disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      this._userTable = null;
      this._roleTable = null;
      this._userClaimTable = null;
      this._userLoginTable = null;
      this._userRoleTable = null;
    }

    private UserTable<TIdentityUser> _userTable;
    private RoleTable<TIdentityRole> _roleTable;
    private UserClaimTable<TIdentityUser> _userClaimTable;
    private UserLoginTable<TIdentityUser> _userLoginTable;
    private UserRoleTable<TIdentityUser, TIdentityRole> _userRoleTable;

    /// <summary>
    /// Builds an empty user through the new() constraint. Nothing is stored until it is passed to
    /// CreateAsync.
    /// </summary>
    public TIdentityUser CreateIdentityUser()
    {
      return new TIdentityUser();
    }
  }
}
