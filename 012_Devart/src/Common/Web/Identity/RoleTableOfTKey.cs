using System.Collections.Generic;

namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// The AspNetRoles table. Deleting a role first deletes its user-role rows.
  /// </summary>
  public class RoleTable<TIdentityRole, TKey> where TIdentityRole : IdentityRole<TKey>, new()
  {
    public RoleTable(DbDataSource dataSource)
    {
      Verify.ArgumentNotNull(dataSource, "dataSource");
      DataSource = dataSource;
    }

    protected DbDataSource DataSource { get; private set; }

    public void Insert(TIdentityRole role)
    {
      DataSource.ExecuteNonQuery("INSERT INTO " + DataSource.TableName("AspNetRoles") + " (" + DataSource.Column("Id") + ", " + DataSource.Column("Name") + ") VALUES (:id, :name)",
        "id", role.Id, "name", role.Name);
    }

    public void Update(TIdentityRole role)
    {
      DataSource.ExecuteNonQuery("UPDATE " + DataSource.TableName("AspNetRoles") + " SET " + DataSource.Column("Name") + " = :name WHERE " + DataSource.Column("Id") + " = :id",
        "name", role.Name, "id", role.Id);
    }

    public void Delete(TIdentityRole role)
    {
      DataSource.ExecuteNonQuery("DELETE FROM " + DataSource.TableName("AspNetUserRoles") + " WHERE " + DataSource.Column("RoleId") + " = :id", "id", role.Id);
      DataSource.ExecuteNonQuery("DELETE FROM " + DataSource.TableName("AspNetRoles") + " WHERE " + DataSource.Column("Id") + " = :id", "id", role.Id);
    }

    public TIdentityRole SelectByRoleId(TKey roleId)
    {
      List<TIdentityRole> roles = Select("Id", roleId);
      return roles.Count > 0 ? roles[0] : null;
    }

    public TIdentityRole SelectByRoleName(string roleName)
    {
      List<TIdentityRole> roles = Select("Name", roleName);
      return roles.Count > 0 ? roles[0] : null;
    }

    public List<TIdentityRole> SelectAll()
    {
      return Select(null, null);
    }

    /// <summary>
    /// The names of the roles with the given ids, one query per id; unknown ids are skipped.
    /// </summary>
    public List<string> SelectNamesById(List<TKey> roleIds)
    {
      List<string> names = new List<string>(roleIds.Count);
      foreach (TKey roleId in roleIds)
      {
        TIdentityRole role = SelectByRoleId(roleId);
        if (role != null)
          names.Add(role.Name);
      }
      return names;
    }

    private List<TIdentityRole> Select(string column, object value)
    {
      string sql = "SELECT " + DataSource.Column("Id") + ", " + DataSource.Column("Name") + " FROM " + DataSource.TableName("AspNetRoles");
      List<object[]> rows = column == null
        ? DataSource.ExecuteQuery(sql)
        : DataSource.ExecuteQuery(sql + " WHERE " + DataSource.Column(column) + " = :value", "value", value);
      List<TIdentityRole> roles = new List<TIdentityRole>(rows.Count);
      foreach (object[] row in rows)
      {
        TIdentityRole role = new TIdentityRole();
        role.Id = DbDataSource.ToKey<TKey>(row[0]);
        role.Name = (string)row[1];
        roles.Add(role);
      }
      return roles;
    }
  }
}
