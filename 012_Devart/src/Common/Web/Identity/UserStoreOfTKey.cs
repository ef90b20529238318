/*
 * Implements the ASP.NET Identity user stores for a generic key type TKey, covering claims,
 * logins, passwords, roles, email, phone, two-factor, lockout and a queryable user list. The
 * constructor pulls five table helpers from the data source's table factory. The create, update,
 * delete, find, claim, login and role members call those tables synchronously. The password,
 * email, phone, two-factor and lockout members only read or change properties of the passed user
 * object. Within this class, such property changes reach a table only when the user is passed to
 * CreateAsync or UpdateAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Claims;
using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
  public abstract class UserStore<TIdentityUser, TIdentityRole, TKey> : DbStore, 
    IUserClaimStore<TIdentityUser, TKey>, 
    IUserLoginStore<TIdentityUser, TKey>,
    IUserPasswordStore<TIdentityUser, TKey>,
    IUserRoleStore<TIdentityUser, TKey>,
    IUserEmailStore<TIdentityUser, TKey>,
    IUserPhoneNumberStore<TIdentityUser, TKey>,
    IUserTwoFactorStore<TIdentityUser, TKey>,
    IUserLockoutStore<TIdentityUser, TKey>,
    IQueryableUserStore<TIdentityUser, TKey>
    where TIdentityUser : IdentityUser<TKey>, new() 
    where TIdentityRole : IdentityRole<TKey>, new()
  {

    #region private members
    /// <summary>
    /// Set once by the constructor and cleared by Dispose. The table-backed members below
    /// dereference these fields without a null check.
    /// </summary>
    private UserTable<TIdentityUser, TKey> userTable;
    private RoleTable<TIdentityRole, TKey> roleTable;
    private UserClaimTable<TIdentityUser, TKey> userClaimsTable;
    private UserLoginTable<TIdentityUser, TKey> userLoginsTable;
    private UserRoleTable<TIdentityUser, TIdentityRole, TKey> userRolesTable;
    #endregion

    #region constructors
    
    /// <summary>
    /// The three-type-argument factory fixes the key type for every table, so TrySelectUserId hands
    /// back a TKey and user.Id of type TKey goes straight to SelectRoleIdsByUserId.
    /// </summary>
    protected UserStore(DbDataSource dataSource) : base(dataSource) {
      ITableFactory<TIdentityUser, TIdentityRole, TKey> factory = this.DataSource.CreateTableFactory < TIdentityUser, TIdentityRole, TKey>();
      userTable = factory.CreateUserTable();
      roleTable = factory.CreateRoleTable();
      userClaimsTable = factory.CreateUserClaimsTable();
      userLoginsTable = factory.CreateUserLoginTable();
      userRolesTable = factory.CreateUserRoleTable();
    }

    #endregion

    #region user methods
    
    /// <summary>
    /// Inserts at once; a table exception is thrown from this call itself, before any task exists,
    /// rather than through a faulted task.
    /// </summary>
    public Task CreateAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      userTable.Insert(user);
      return Task.FromResult<object>((object)null);
    }

    /// <summary>
    /// Passes the whole user object to the table. This is how values set by the property-only
    /// members below (email, phone, two-factor, lockout counters and dates) are saved for an
    /// existing user.
    /// </summary>
    public Task UpdateAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      userTable.Update(user);
      return Task.FromResult<object>(null);
    }

    /// <summary>
    /// Deletes through the user table only; claim, login and user-role rows are not touched by this
    /// method.
    /// </summary>
    public Task DeleteAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      userTable.Delete(user);
      return Task.FromResult<object>(null);
    }

    /// <summary>
    /// The id goes to SelectByUserId as it is, with no argument check in this method.
    /// </summary>
    public Task<TIdentityUser> FindByIdAsync(TKey userId) 
    {
      TIdentityUser user = userTable.SelectByUserId(userId);
      return Task.FromResult<TIdentityUser>(user);
    }

    public Task<TIdentityUser> FindByNameAsync(string userName) 
    {
      Assert.ArgumentNotNull(userName, "userName");
      TIdentityUser user = userTable.SelectByUserName(userName);
      return Task.FromResult<TIdentityUser>(user);
    }
    #endregion

    #region IUserClaimStore<TIdentityUser, TKey> implementation

    /// <summary>
    /// Each call inserts through the claim table; this method does not check whether the same claim
    /// is already stored.
    /// </summary>
    public Task AddClaimAsync(TIdentityUser user, Claim claim) 
    {
      Assert.ArgumentNotNull(user, "user");
      Assert.ArgumentNotNull(claim, "claim");
      userClaimsTable.Insert(user, claim);
      return Task.FromResult<object>(null);
    }

    public Task RemoveClaimAsync(TIdentityUser user, Claim claim) 
    {
      Assert.ArgumentNotNull(user, "user");
      Assert.ArgumentNotNull(claim, "claim");

      userClaimsTable.Delete(user, claim);
      return Task.FromResult<object>(null);
    }

    /// <summary>
    /// The claim list from the table is returned as the IList result without a copy.
    /// </summary>
    public Task<IList<Claim>> GetClaimsAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      var claims = userClaimsTable.SelectByUser(user);
      return Task.FromResult<IList<Claim>>(claims);
    }

    #endregion

    #region IUserLoginStore<TIdentityUser, TKey> implementation

    /// <summary>
    /// Links the external login to this user through the login table; FindAsync later follows that
    /// link back to the user.
    /// </summary>
    public Task AddLoginAsync(TIdentityUser user, UserLoginInfo login) 
    {
      Assert.ArgumentNotNull(user, "user");
      Assert.ArgumentNotNull(login, "login");

      userLoginsTable.Insert(user, login);
      return Task.FromResult<object>(null);
    }

    public Task RemoveLoginAsync(TIdentityUser user, UserLoginInfo login) 
    {
      Assert.ArgumentNotNull(user, "user");
      Assert.ArgumentNotNull(login, "login");

      userLoginsTable.Delete(user, login);
      return Task.FromResult<object>(null);
    }

    /// <summary>
    /// Two lookups: the login table maps provider and key to a TKey user id, then the user table
    /// loads that user. When no id matches, the result stays null.
    /// </summary>
    public Task<TIdentityUser> FindAsync(UserLoginInfo login) 
    {
      Assert.ArgumentNotNull(login, "login");

      TIdentityUser user = null;
      TKey userId;
      if(userLoginsTable.TrySelectUserId(login, out userId)) {
        user = userTable.SelectByUserId(userId);
      }

      return Task.FromResult<TIdentityUser>(user);
    }

    public Task<IList<UserLoginInfo>> GetLoginsAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");

      var logins = userLoginsTable.SelectByUser(user);
      return Task.FromResult<IList<UserLoginInfo>>(logins);
    }

    #endregion

    #region IUserPasswordStore<TIdentityUser, TKey> implementation

    /// <summary>
    /// True only for a non-null, non-empty hash; "" gives false.
    /// </summary>
    public Task<bool> HasPasswordAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");

      bool result = !String.IsNullOrEmpty(user.PasswordHash);
      return Task.FromResult(result);
    }

    public Task<string> GetPasswordHashAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");

      return Task.FromResult(user.PasswordHash);
    }

    /// <summary>
    /// Only assigns the hash on the object. A null hash is accepted here and makes HasPasswordAsync
    /// return false afterwards.
    /// </summary>
    public Task SetPasswordHashAsync(TIdentityUser user, string passwordHash) 
    {
      Assert.ArgumentNotNull(user, "user");
      user.PasswordHash = passwordHash;
      return Task.FromResult<object>(null);
    }

    #endregion

    #region IUserRoleStore<TIdentityUser, TKey> implementation

    /// <summary>
    /// A role name that SelectByRoleName does not find is skipped silently, with no insert and no
    /// error.
    /// </summary>
    public Task AddToRoleAsync(TIdentityUser user, string roleName) 
    {
      Assert.ArgumentNotNull(user, "user");
      Assert.ArgumentNotNull(roleName, "roleName");

      TIdentityRole role = roleTable.SelectByRoleName(roleName);
      if (role != null)
        userRolesTable.Insert(user, role);

      return Task.FromResult<object>(null);
    }

    /// <summary>
    /// Resolves the user's role ids to names in one SelectNamesById call. A null or empty id list
    /// yields a new empty list instead.
    /// </summary>
    public Task<IList<string>> GetRolesAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");

      List<string> roleNames = null;
      var roleIds = userRolesTable.SelectRoleIdsByUserId(user.Id);
      if (roleIds != null && roleIds.Count > 0)
        roleNames = roleTable.SelectNamesById(roleIds);
      else
        roleNames = new List<string>(0);

      return Task.FromResult<IList<string>>(roleNames);
    }

    /// <summary>
    /// List.Contains compares names ordinally and case-sensitively: with a stored name Admin,
    /// asking for admin returns false. No ids or no names leave the result false.
    /// </summary>
    public Task<bool> IsInRoleAsync(TIdentityUser user, string roleName) 
    {
      Assert.ArgumentNotNull(user, "user");
      Assert.ArgumentNotNull(roleName, "roleName");
      
      bool result = false;
      var roleIds = userRolesTable.SelectRoleIdsByUserId(user.Id);
      if (roleIds != null && roleIds.Count > 0) {
        List<string> roleNames = roleTable.SelectNamesById(roleIds);
        if (roleNames != null && roleNames.Count > 0) 
          result = roleNames.Contains(roleName);
      }

      return Task.FromResult<bool>(result);
    }

    /// <summary>
    /// As in AddToRoleAsync, an unknown role name leaves the user-role table untouched.
    /// </summary>
    public Task RemoveFromRoleAsync(TIdentityUser user, string roleName) 
    {
      Assert.ArgumentNotNull(user, "user");
      Assert.ArgumentNotNull(roleName, "roleName");

      TIdentityRole role = roleTable.SelectByRoleName(roleName);
      if (role != null)
        userRolesTable.Delete(user, role);

      return Task.FromResult<object>(null);
    }

    #endregion
   
    #region IUserEmailStore<TIdentityUser, TKey> implementation

    /// <summary>
    /// The email string is passed to SelectByEmail exactly as given.
    /// </summary>
    public Task<TIdentityUser> FindByEmailAsync(string email) 
    {
      Assert.ArgumentNotNull(email, "email");
      TIdentityUser user = userTable.SelectByEmail(email);
      return Task.FromResult<TIdentityUser>(user);
    }

    public Task<string> GetEmailAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      return Task.FromResult<string>(user.Email);
    }

    /// <summary>
    /// Reads the flag from the object as loaded or last set, without a table call.
    /// </summary>
    public Task<bool> GetEmailConfirmedAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      return Task.FromResult<bool>(user.EmailConfirmed);
    }

    /// <summary>
    /// The argument check covers email as well, unlike SetPasswordHashAsync. EmailConfirmed is not
    /// changed here, so it keeps its earlier value for the new address.
    /// </summary>
    public Task SetEmailAsync(TIdentityUser user, string email) 
    {
      Assert.ArgumentNotNull(user, "user");
      Assert.ArgumentNotNull(email, "email");

      user.Email = email;
      return Task.FromResult<object>(null);
    }

    public Task SetEmailConfirmedAsync(TIdentityUser user, bool confirmed) 
    {
      Assert.ArgumentNotNull(user, "user");
      user.EmailConfirmed = confirmed;
      return Task.FromResult<object>(null);
    }
    
    #endregion
    
    #region IUserPhoneNumberStore<TIdentityUser, TKey> implementation

    public Task<string> GetPhoneNumberAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      return Task.FromResult<string>(user.PhoneNumber);
    }

    public Task<bool> GetPhoneNumberConfirmedAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      return Task.FromResult<bool>(user.PhoneNumberConfirmed);
    }

    /// <summary>
    /// The argument check covers phoneNumber too. PhoneNumberConfirmed keeps its earlier value
    /// after the number changes.
    /// </summary>
    public Task SetPhoneNumberAsync(TIdentityUser user, string phoneNumber) 
    {
      Assert.ArgumentNotNull(user, "user");
      Assert.ArgumentNotNull(phoneNumber, "phoneNumber");

      user.PhoneNumber = phoneNumber;
      return Task.FromResult<object>(null);
    }

    public Task SetPhoneNumberConfirmedAsync(TIdentityUser user, bool confirmed) 
    {
      Assert.ArgumentNotNull(user, "user");
      user.PhoneNumberConfirmed = confirmed;
      return Task.FromResult<object>(null);
    }
    
    #endregion

    #region IUserTwoFactorStore<TIdentityUser, TKey> implementation

    /// <summary>
    /// The two-factor flag is read from and written to the user object only.
    /// </summary>
    public Task<bool> GetTwoFactorEnabledAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      return Task.FromResult<bool>(user.TwoFactorEnabled);
    }

    public Task SetTwoFactorEnabledAsync(TIdentityUser user, bool enabled) 
    {
      Assert.ArgumentNotNull(user, "user");
      user.TwoFactorEnabled = enabled;
      return Task.FromResult<object>(null);
    }

    #endregion

    #region IUserLockoutStore<TIdentityUser, TKey> implementation

    /// <summary>
    /// The counter lives on the user object. IncrementAccessFailedCountAsync and
    /// ResetAccessFailedCountAsync change it in memory only and need an UpdateAsync for the change
    /// to be kept.
    /// </summary>
    public Task<int> GetAccessFailedCountAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      return Task.FromResult<int>(user.AccessFailedCount);
    }

    public Task<bool> GetLockoutEnabledAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      return Task.FromResult<bool>(user.LockoutEnabled);
    }

    /// <summary>
    /// The stored value is tagged as UTC before conversion, so it gets a zero offset instead of
    /// being treated as local time. For example, 10:00 stored with unspecified kind yields 10:00
    /// +00:00. A null end yields default(DateTimeOffset), which equals DateTimeOffset.MinValue.
    /// </summary>
    public Task<DateTimeOffset> GetLockoutEndDateAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      DateTimeOffset result = user.LockoutEndDateUtc.HasValue ? new DateTimeOffset(DateTime.SpecifyKind(user.LockoutEndDateUtc.Value, DateTimeKind.Utc)) : default(DateTimeOffset);
      return Task.FromResult<DateTimeOffset>(result);
    }

    /// <summary>
    /// Returns the incremented value: a count of 2 becomes 3, and 3 is returned.
    /// </summary>
    public Task<int> IncrementAccessFailedCountAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      user.AccessFailedCount = user.AccessFailedCount + 1;
      return Task.FromResult<int>(user.AccessFailedCount);
    }

    public Task ResetAccessFailedCountAsync(TIdentityUser user) 
    {
      Assert.ArgumentNotNull(user, "user");
      user.AccessFailedCount = 0;
      return Task.FromResult<object>(null);
    }

    public Task SetLockoutEnabledAsync(TIdentityUser user, bool enabled) 
    {
      Assert.ArgumentNotNull(user, "user");
      user.LockoutEnabled = enabled;
      return Task.FromResult<object>(null);
    }

    /// <summary>
    /// DateTimeOffset.MinValue clears the end to null, the value that GetLockoutEndDateAsync turns
    /// back into MinValue, so the pair round-trips. Any other value is stored in UTC, so 12:00
    /// +02:00 is kept as 10:00.
    /// </summary>
    public Task SetLockoutEndDateAsync(TIdentityUser user, DateTimeOffset lockoutEnd) 
    {
      Assert.ArgumentNotNull(user, "user");
      user.LockoutEndDateUtc = lockoutEnd == DateTimeOffset.MinValue ? (DateTime?)null : lockoutEnd.UtcDateTime;
      return Task.FromResult<object>(null);
    }

    #endregion
    
    #region IQueryableUserStore<TIdentityUser, TKey> implementation

    /// <summary>
    /// Each read of Users calls SelectAll again and wraps the result with AsQueryable, so repeated
    /// reads repeat the table call.
    /// </summary>
    public IQueryable<TIdentityUser> Users 
    {
      get 
      {
        var users = userTable.SelectAll();
        return users.AsQueryable();
      }
    }

    #endregion
    #region Release table references
    /// <summary>
    /// Only releases the table references. Any later table-backed call reads a null field and
    /// throws NullReferenceException.
    /// </summary>
    protected override void Dispose(bool disposing) {
      userTable = null;
      roleTable = null;
      userClaimsTable = null;
      userLoginsTable = null;
      userRolesTable = null;
    }
    #endregion
    
    /// <summary>
    /// Function for creating the IdentityUser
    /// </summary>
    /// <returns>New instance of inherited from IdentityUser object</returns>
    public TIdentityUser CreateIdentityUser() {
      return new TIdentityUser();
    }    
  }
}
