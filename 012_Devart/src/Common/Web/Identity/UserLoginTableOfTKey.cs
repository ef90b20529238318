using System.Collections.Generic;

using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// The AspNetUserLogins table: the external logins (provider and key) of each user.
  /// </summary>
  public class UserLoginTable<TIdentityUser, TKey> where TIdentityUser : IdentityUser<TKey>, new()
  {
    public UserLoginTable(DbDataSource dataSource)
    {
      Verify.ArgumentNotNull(dataSource, "dataSource");
      DataSource = dataSource;
    }

    protected DbDataSource DataSource { get; private set; }

    public void Insert(TIdentityUser user, UserLoginInfo login)
    {
      DataSource.ExecuteNonQuery("INSERT INTO " + DataSource.TableName("AspNetUserLogins") + " (" + DataSource.Column("LoginProvider") + ", " +
        DataSource.Column("ProviderKey") + ", " + DataSource.Column("UserId") + ") VALUES (:provider, :key, :userid)",
        "provider", login.LoginProvider, "key", login.ProviderKey, "userid", user.Id);
    }

    public void Delete(TIdentityUser user, UserLoginInfo login)
    {
      DataSource.ExecuteNonQuery("DELETE FROM " + DataSource.TableName("AspNetUserLogins") + " WHERE " + DataSource.Column("LoginProvider") + " = :provider AND " +
        DataSource.Column("ProviderKey") + " = :key AND " + DataSource.Column("UserId") + " = :userid",
        "provider", login.LoginProvider, "key", login.ProviderKey, "userid", user.Id);
    }

    /// <summary>
    /// The id of the user the login belongs to; false when no user has it.
    /// </summary>
    public bool TrySelectUserId(UserLoginInfo login, out TKey userId)
    {
      List<object[]> rows = DataSource.ExecuteQuery("SELECT " + DataSource.Column("UserId") + " FROM " + DataSource.TableName("AspNetUserLogins") +
        " WHERE " + DataSource.Column("LoginProvider") + " = :provider AND " + DataSource.Column("ProviderKey") + " = :key",
        "provider", login.LoginProvider, "key", login.ProviderKey);
      userId = rows.Count > 0 ? DbDataSource.ToKey<TKey>(rows[0][0]) : default(TKey);
      return rows.Count > 0;
    }

    public List<UserLoginInfo> SelectByUser(TIdentityUser user)
    {
      List<UserLoginInfo> logins = new List<UserLoginInfo>();
      foreach (object[] row in DataSource.ExecuteQuery("SELECT " + DataSource.Column("LoginProvider") + ", " + DataSource.Column("ProviderKey") +
        " FROM " + DataSource.TableName("AspNetUserLogins") + " WHERE " + DataSource.Column("UserId") + " = :userid", "userid", user.Id))
        logins.Add(new UserLoginInfo((string)row[0], (string)row[1]));
      return logins;
    }
  }
}
