// Stand-in for ASP.NET Identity 2's UserManager, RoleManager, IdentityResult and PasswordHasher
// (Microsoft.AspNet.Identity.Core, not served): only what is needed to drive 012's stores the way
// Identity drives them (hash on create, duplicate checks, lookups, claims, logins, roles, lockout).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
  public class IdentityResult
  {
    public IdentityResult(params string[] errors)
    {
      Errors = errors ?? new string[0];
      Succeeded = Errors.Count() == 0;
    }

    public bool Succeeded { get; private set; }
    public IEnumerable<string> Errors { get; private set; }
    public static IdentityResult Success { get { return new IdentityResult(); } }
    public static IdentityResult Failed(params string[] errors) { return new IdentityResult(errors); }
  }

  /// <summary>PBKDF2 (HMAC-SHA1, 1000 rounds, 16-byte salt, 32-byte key): Base64(0 + salt + key).</summary>
  public class PasswordHasher
  {
    public virtual string HashPassword(string password)
    {
      using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, 16, 1000))
      {
        byte[] result = new byte[49];
        Buffer.BlockCopy(kdf.Salt, 0, result, 1, 16);
        Buffer.BlockCopy(kdf.GetBytes(32), 0, result, 17, 32);
        return Convert.ToBase64String(result);
      }
    }

    public virtual bool VerifyHashedPassword(string hashedPassword, string providedPassword)
    {
      if (hashedPassword == null || providedPassword == null)
        return false;
      byte[] stored = Convert.FromBase64String(hashedPassword);
      if (stored.Length != 49 || stored[0] != 0)
        return false;
      byte[] salt = new byte[16];
      Buffer.BlockCopy(stored, 1, salt, 0, 16);
      using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(providedPassword, salt, 1000))
        return kdf.GetBytes(32).SequenceEqual(stored.Skip(17));
    }
  }

  public class UserManager<TUser, TKey> : IDisposable where TUser : class, IUser<TKey> where TKey : IEquatable<TKey>
  {
    public UserManager(IUserStore<TUser, TKey> store)
    {
      Store = store ?? throw new ArgumentNullException("store");
      PasswordHasher = new PasswordHasher();
      MaxFailedAccessAttemptsBeforeLockout = 5;
      DefaultAccountLockoutTimeSpan = TimeSpan.FromMinutes(5);
    }

    protected internal IUserStore<TUser, TKey> Store { get; set; }
    public PasswordHasher PasswordHasher { get; set; }
    public int MaxFailedAccessAttemptsBeforeLockout { get; set; }
    public TimeSpan DefaultAccountLockoutTimeSpan { get; set; }

    private T Get<T>() where T : class
    {
      T store = Store as T;
      if (store == null)
        throw new NotSupportedException("Store does not implement " + typeof(T).Name + ".");
      return store;
    }

    public virtual async Task<IdentityResult> CreateAsync(TUser user, string password)
    {
      await Get<IUserPasswordStore<TUser, TKey>>().SetPasswordHashAsync(user, PasswordHasher.HashPassword(password));
      return await CreateAsync(user);
    }

    public virtual async Task<IdentityResult> CreateAsync(TUser user)
    {
      if (string.IsNullOrWhiteSpace(user.UserName))
        return IdentityResult.Failed("Name cannot be null or empty.");
      if (await Store.FindByNameAsync(user.UserName) != null)
        return IdentityResult.Failed("Name " + user.UserName + " is already taken.");
      await Store.CreateAsync(user);
      return IdentityResult.Success;
    }

    public virtual async Task<IdentityResult> UpdateAsync(TUser user)
    {
      TUser owner = await Store.FindByNameAsync(user.UserName);
      if (owner != null && !owner.Id.Equals(user.Id))
        return IdentityResult.Failed("Name " + user.UserName + " is already taken.");
      await Store.UpdateAsync(user);
      return IdentityResult.Success;
    }

    public virtual async Task<IdentityResult> DeleteAsync(TUser user)
    {
      await Store.DeleteAsync(user);
      return IdentityResult.Success;
    }

    public virtual Task<TUser> FindByIdAsync(TKey userId) { return Store.FindByIdAsync(userId); }
    public virtual Task<TUser> FindByNameAsync(string userName) { return Store.FindByNameAsync(userName); }
    public virtual Task<TUser> FindByEmailAsync(string email) { return Get<IUserEmailStore<TUser, TKey>>().FindByEmailAsync(email); }
    public virtual Task<TUser> FindAsync(UserLoginInfo login) { return Get<IUserLoginStore<TUser, TKey>>().FindAsync(login); }

    public virtual async Task<bool> CheckPasswordAsync(TUser user, string password)
    {
      return user != null && PasswordHasher.VerifyHashedPassword(await Get<IUserPasswordStore<TUser, TKey>>().GetPasswordHashAsync(user), password);
    }

    public virtual async Task<IdentityResult> ChangePasswordAsync(TKey userId, string currentPassword, string newPassword)
    {
      TUser user = await FindUser(userId);
      if (!await CheckPasswordAsync(user, currentPassword))
        return IdentityResult.Failed("Incorrect password.");
      await Get<IUserPasswordStore<TUser, TKey>>().SetPasswordHashAsync(user, PasswordHasher.HashPassword(newPassword));
      return await UpdateAsync(user);
    }

    public virtual async Task<IdentityResult> AddClaimAsync(TKey userId, Claim claim)
    {
      await Get<IUserClaimStore<TUser, TKey>>().AddClaimAsync(await FindUser(userId), claim);
      return IdentityResult.Success;
    }

    public virtual async Task<IdentityResult> RemoveClaimAsync(TKey userId, Claim claim)
    {
      await Get<IUserClaimStore<TUser, TKey>>().RemoveClaimAsync(await FindUser(userId), claim);
      return IdentityResult.Success;
    }

    public virtual async Task<IList<Claim>> GetClaimsAsync(TKey userId)
    {
      return await Get<IUserClaimStore<TUser, TKey>>().GetClaimsAsync(await FindUser(userId));
    }

    public virtual async Task<IdentityResult> AddLoginAsync(TKey userId, UserLoginInfo login)
    {
      TUser owner = await FindAsync(login);
      if (owner != null)
        return IdentityResult.Failed("A user with that external login already exists.");
      await Get<IUserLoginStore<TUser, TKey>>().AddLoginAsync(await FindUser(userId), login);
      return IdentityResult.Success;
    }

    public virtual async Task<IdentityResult> RemoveLoginAsync(TKey userId, UserLoginInfo login)
    {
      await Get<IUserLoginStore<TUser, TKey>>().RemoveLoginAsync(await FindUser(userId), login);
      return IdentityResult.Success;
    }

    public virtual async Task<IList<UserLoginInfo>> GetLoginsAsync(TKey userId)
    {
      return await Get<IUserLoginStore<TUser, TKey>>().GetLoginsAsync(await FindUser(userId));
    }

    public virtual async Task<IdentityResult> AddToRoleAsync(TKey userId, string role)
    {
      TUser user = await FindUser(userId);
      IUserRoleStore<TUser, TKey> store = Get<IUserRoleStore<TUser, TKey>>();
      if (await store.IsInRoleAsync(user, role))
        return IdentityResult.Failed("User already in role.");
      await store.AddToRoleAsync(user, role);
      return IdentityResult.Success;
    }

    public virtual async Task<IList<string>> GetRolesAsync(TKey userId)
    {
      return await Get<IUserRoleStore<TUser, TKey>>().GetRolesAsync(await FindUser(userId));
    }

    public virtual async Task<bool> IsInRoleAsync(TKey userId, string role)
    {
      return await Get<IUserRoleStore<TUser, TKey>>().IsInRoleAsync(await FindUser(userId), role);
    }

    /// <summary>Counts a failed sign-in; at the limit the user is locked out and the count restarts.</summary>
    public virtual async Task<IdentityResult> AccessFailedAsync(TKey userId)
    {
      IUserLockoutStore<TUser, TKey> store = Get<IUserLockoutStore<TUser, TKey>>();
      TUser user = await FindUser(userId);
      if (await store.IncrementAccessFailedCountAsync(user) >= MaxFailedAccessAttemptsBeforeLockout)
      {
        await store.SetLockoutEndDateAsync(user, DateTimeOffset.UtcNow.Add(DefaultAccountLockoutTimeSpan));
        await store.ResetAccessFailedCountAsync(user);
      }
      return await UpdateAsync(user);
    }

    public virtual async Task<bool> IsLockedOutAsync(TKey userId)
    {
      IUserLockoutStore<TUser, TKey> store = Get<IUserLockoutStore<TUser, TKey>>();
      TUser user = await FindUser(userId);
      return await store.GetLockoutEnabledAsync(user) && await store.GetLockoutEndDateAsync(user) >= DateTimeOffset.UtcNow;
    }

    private async Task<TUser> FindUser(TKey userId)
    {
      TUser user = await FindByIdAsync(userId);
      if (user == null)
        throw new InvalidOperationException("UserId not found.");
      return user;
    }

    public void Dispose()
    {
      Store.Dispose();
    }
  }

  public class UserManager<TUser> : UserManager<TUser, string> where TUser : class, IUser<string>
  {
    public UserManager(IUserStore<TUser> store) : base(store)
    {
    }
  }

  public class RoleManager<TRole, TKey> : IDisposable where TRole : class, IRole<TKey> where TKey : IEquatable<TKey>
  {
    public RoleManager(IRoleStore<TRole, TKey> store)
    {
      Store = store ?? throw new ArgumentNullException("store");
    }

    protected IRoleStore<TRole, TKey> Store { get; private set; }

    public IQueryable<TRole> Roles
    {
      get
      {
        IQueryableRoleStore<TRole, TKey> store = Store as IQueryableRoleStore<TRole, TKey>;
        if (store == null)
          throw new NotSupportedException("Store does not implement IQueryableRoleStore.");
        return store.Roles;
      }
    }

    public virtual async Task<IdentityResult> CreateAsync(TRole role)
    {
      if (await RoleExistsAsync(role.Name))
        return IdentityResult.Failed("Name " + role.Name + " is already taken.");
      await Store.CreateAsync(role);
      return IdentityResult.Success;
    }

    public virtual async Task<IdentityResult> DeleteAsync(TRole role)
    {
      await Store.DeleteAsync(role);
      return IdentityResult.Success;
    }

    public virtual Task<TRole> FindByIdAsync(TKey roleId) { return Store.FindByIdAsync(roleId); }
    public virtual Task<TRole> FindByNameAsync(string roleName) { return Store.FindByNameAsync(roleName); }

    public virtual async Task<bool> RoleExistsAsync(string roleName)
    {
      return await Store.FindByNameAsync(roleName) != null;
    }

    public void Dispose()
    {
      Store.Dispose();
    }
  }

  public class RoleManager<TRole> : RoleManager<TRole, string> where TRole : class, IRole<string>
  {
    public RoleManager(IRoleStore<TRole, string> store) : base(store)
    {
    }
  }
}
