/*
 * Declares how a store gets its five table helpers for users, roles, claims, logins and user-role
 * links, all bound to one key type TKey.
 */
namespace Devart.Common.Web.Identity
{
  public interface ITableFactory<TIdentityUser, TIdentityRole, TKey> 
    where TIdentityUser : IdentityUser<TKey>, new() 
    where TIdentityRole : IdentityRole<TKey>, new() {

    UserTable<TIdentityUser, TKey> CreateUserTable();

    RoleTable<TIdentityRole, TKey> CreateRoleTable();

    UserClaimTable<TIdentityUser, TKey> CreateUserClaimsTable();

    UserLoginTable<TIdentityUser, TKey> CreateUserLoginTable();

    UserRoleTable<TIdentityUser, TIdentityRole, TKey> CreateUserRoleTable();
  }
}
