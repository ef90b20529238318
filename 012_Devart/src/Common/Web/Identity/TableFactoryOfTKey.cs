namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// Makes the tables of one data source for the given user, role and key types.
  /// </summary>
  public class TableFactory<TIdentityUser, TIdentityRole, TKey> : ITableFactory<TIdentityUser, TIdentityRole, TKey>
    where TIdentityUser : IdentityUser<TKey>, new()
    where TIdentityRole : IdentityRole<TKey>, new()
  {
    public TableFactory(DbDataSource dataSource)
    {
      Verify.ArgumentNotNull(dataSource, "dataSource");
      DataSource = dataSource;
    }

    protected DbDataSource DataSource { get; private set; }

    public virtual UserTable<TIdentityUser, TKey> CreateUserTable()
    {
      return new UserTable<TIdentityUser, TKey>(DataSource);
    }

    public virtual RoleTable<TIdentityRole, TKey> CreateRoleTable()
    {
      return new RoleTable<TIdentityRole, TKey>(DataSource);
    }

    public virtual UserClaimTable<TIdentityUser, TKey> CreateUserClaimsTable()
    {
      return new UserClaimTable<TIdentityUser, TKey>(DataSource);
    }

    public virtual UserLoginTable<TIdentityUser, TKey> CreateUserLoginTable()
    {
      return new UserLoginTable<TIdentityUser, TKey>(DataSource);
    }

    public virtual UserRoleTable<TIdentityUser, TIdentityRole, TKey> CreateUserRoleTable()
    {
      return new UserRoleTable<TIdentityUser, TIdentityRole, TKey>(DataSource);
    }
  }
}
