// Stand-in for ASP.NET Identity 2's store interfaces (Microsoft.AspNet.Identity.Core, not served):
// the user and role contracts and the store interfaces that 012's stores implement.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Microsoft.AspNet.Identity
{
  public interface IUser<out TKey>
  {
    TKey Id { get; }
    string UserName { get; set; }
  }

  public interface IUser : IUser<string>
  {
  }

  public interface IRole<out TKey>
  {
    TKey Id { get; }
    string Name { get; set; }
  }

  public interface IRole : IRole<string>
  {
  }

  public interface IUserStore<TUser, in TKey> : IDisposable where TUser : class, IUser<TKey>
  {
    Task CreateAsync(TUser user);
    Task UpdateAsync(TUser user);
    Task DeleteAsync(TUser user);
    Task<TUser> FindByIdAsync(TKey userId);
    Task<TUser> FindByNameAsync(string userName);
  }

  public interface IUserStore<TUser> : IUserStore<TUser, string> where TUser : class, IUser<string>
  {
  }

  public interface IUserClaimStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
  {
    Task<IList<Claim>> GetClaimsAsync(TUser user);
    Task AddClaimAsync(TUser user, Claim claim);
    Task RemoveClaimAsync(TUser user, Claim claim);
  }

  public interface IUserClaimStore<TUser> : IUserClaimStore<TUser, string>, IUserStore<TUser> where TUser : class, IUser<string>
  {
  }

  public interface IUserLoginStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
  {
    Task AddLoginAsync(TUser user, UserLoginInfo login);
    Task RemoveLoginAsync(TUser user, UserLoginInfo login);
    Task<IList<UserLoginInfo>> GetLoginsAsync(TUser user);
    Task<TUser> FindAsync(UserLoginInfo login);
  }

  public interface IUserLoginStore<TUser> : IUserLoginStore<TUser, string>, IUserStore<TUser> where TUser : class, IUser<string>
  {
  }

  public interface IUserPasswordStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
  {
    Task SetPasswordHashAsync(TUser user, string passwordHash);
    Task<string> GetPasswordHashAsync(TUser user);
    Task<bool> HasPasswordAsync(TUser user);
  }

  public interface IUserPasswordStore<TUser> : IUserPasswordStore<TUser, string>, IUserStore<TUser> where TUser : class, IUser<string>
  {
  }

  public interface IUserRoleStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
  {
    Task AddToRoleAsync(TUser user, string roleName);
    Task RemoveFromRoleAsync(TUser user, string roleName);
    Task<IList<string>> GetRolesAsync(TUser user);
    Task<bool> IsInRoleAsync(TUser user, string roleName);
  }

  public interface IUserRoleStore<TUser> : IUserRoleStore<TUser, string>, IUserStore<TUser> where TUser : class, IUser<string>
  {
  }

  public interface IUserEmailStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
  {
    Task SetEmailAsync(TUser user, string email);
    Task<string> GetEmailAsync(TUser user);
    Task<bool> GetEmailConfirmedAsync(TUser user);
    Task SetEmailConfirmedAsync(TUser user, bool confirmed);
    Task<TUser> FindByEmailAsync(string email);
  }

  public interface IUserEmailStore<TUser> : IUserEmailStore<TUser, string>, IUserStore<TUser> where TUser : class, IUser<string>
  {
  }

  public interface IUserPhoneNumberStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
  {
    Task SetPhoneNumberAsync(TUser user, string phoneNumber);
    Task<string> GetPhoneNumberAsync(TUser user);
    Task<bool> GetPhoneNumberConfirmedAsync(TUser user);
    Task SetPhoneNumberConfirmedAsync(TUser user, bool confirmed);
  }

  public interface IUserPhoneNumberStore<TUser> : IUserPhoneNumberStore<TUser, string>, IUserStore<TUser> where TUser : class, IUser<string>
  {
  }

  public interface IUserTwoFactorStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
  {
    Task SetTwoFactorEnabledAsync(TUser user, bool enabled);
    Task<bool> GetTwoFactorEnabledAsync(TUser user);
  }

  public interface IUserLockoutStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
  {
    Task<DateTimeOffset> GetLockoutEndDateAsync(TUser user);
    Task SetLockoutEndDateAsync(TUser user, DateTimeOffset lockoutEnd);
    Task<int> IncrementAccessFailedCountAsync(TUser user);
    Task ResetAccessFailedCountAsync(TUser user);
    Task<int> GetAccessFailedCountAsync(TUser user);
    Task<bool> GetLockoutEnabledAsync(TUser user);
    Task SetLockoutEnabledAsync(TUser user, bool enabled);
  }

  public interface IQueryableUserStore<TUser, in TKey> : IUserStore<TUser, TKey> where TUser : class, IUser<TKey>
  {
    IQueryable<TUser> Users { get; }
  }

  public interface IQueryableUserStore<TUser> : IQueryableUserStore<TUser, string>, IUserStore<TUser> where TUser : class, IUser<string>
  {
  }

  public interface IRoleStore<TRole, in TKey> : IDisposable where TRole : IRole<TKey>
  {
    Task CreateAsync(TRole role);
    Task UpdateAsync(TRole role);
    Task DeleteAsync(TRole role);
    Task<TRole> FindByIdAsync(TKey roleId);
    Task<TRole> FindByNameAsync(string roleName);
  }

  public interface IRoleStore<TRole> : IRoleStore<TRole, string> where TRole : IRole<string>
  {
  }

  public interface IQueryableRoleStore<TRole, in TKey> : IRoleStore<TRole, TKey> where TRole : IRole<TKey>
  {
    IQueryable<TRole> Roles { get; }
  }

  public interface IQueryableRoleStore<TRole> : IQueryableRoleStore<TRole, string>, IRoleStore<TRole> where TRole : IRole<string>
  {
  }

  /// <summary>An external login: the provider's name and the user's key there.</summary>
  public sealed class UserLoginInfo
  {
    public UserLoginInfo(string loginProvider, string providerKey)
    {
      LoginProvider = loginProvider;
      ProviderKey = providerKey;
    }

    public string LoginProvider { get; set; }
    public string ProviderKey { get; set; }
  }
}
