using System.Collections.Generic;

namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// The AspNetUserRoles table: which user is in which role.
  /// </summary>
  public class UserRoleTable<TIdentityUser, TIdentityRole, TKey>
    where TIdentityUser : IdentityUser<TKey>, new()
    where TIdentityRole : IdentityRole<TKey>, new()
  {
    public UserRoleTable(DbDataSource dataSource)
    {
      Verify.ArgumentNotNull(dataSource, "dataSource");
      DataSource = dataSource;
    }

    protected DbDataSource DataSource { get; private set; }

    public void Insert(TIdentityUser user, TIdentityRole role)
    {
      DataSource.ExecuteNonQuery("INSERT INTO " + DataSource.TableName("AspNetUserRoles") + " (" + DataSource.Column("UserId") + ", " +
        DataSource.Column("RoleId") + ") VALUES (:userid, :roleid)", "userid", user.Id, "roleid", role.Id);
    }

    public void Delete(TIdentityUser user, TIdentityRole role)
    {
      DataSource.ExecuteNonQuery("DELETE FROM " + DataSource.TableName("AspNetUserRoles") + " WHERE " + DataSource.Column("UserId") + " = :userid AND " +
        DataSource.Column("RoleId") + " = :roleid", "userid", user.Id, "roleid", role.Id);
    }

    public List<TKey> SelectRoleIdsByUserId(TKey userId)
    {
      List<TKey> roleIds = new List<TKey>();
      foreach (object[] row in DataSource.ExecuteQuery("SELECT " + DataSource.Column("RoleId") + " FROM " + DataSource.TableName("AspNetUserRoles") +
        " WHERE " + DataSource.Column("UserId") + " = :userid", "userid", userId))
        roleIds.Add(DbDataSource.ToKey<TKey>(row[0]));
      return roleIds;
    }
  }
}
