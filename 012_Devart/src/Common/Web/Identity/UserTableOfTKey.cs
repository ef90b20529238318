using System;
using System.Collections.Generic;

namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// The AspNetUsers table. Deleting a user first deletes the user's roles, claims and logins.
  /// </summary>
  public class UserTable<TIdentityUser, TKey> where TIdentityUser : IdentityUser<TKey>, new()
  {
    private static readonly string[] Columns = { "Id", "UserName", "Email", "EmailConfirmed", "PasswordHash", "SecurityStamp",
      "PhoneNumber", "PhoneNumberConfirmed", "TwoFactorEnabled", "LockoutEndDateUtc", "LockoutEnabled", "AccessFailedCount" };

    public UserTable(DbDataSource dataSource)
    {
      Verify.ArgumentNotNull(dataSource, "dataSource");
      DataSource = dataSource;
    }

    protected DbDataSource DataSource { get; private set; }

    public void Insert(TIdentityUser user)
    {
      string columns = "", values = "";
      for (int i = 0; i < Columns.Length; i++)
      {
        columns += (i > 0 ? ", " : "") + DataSource.Column(Columns[i]);
        values += (i > 0 ? ", :p" : ":p") + i;
      }
      DataSource.ExecuteNonQuery("INSERT INTO " + DataSource.TableName("AspNetUsers") + " (" + columns + ") VALUES (" + values + ")", Parameters(user));
    }

    public void Update(TIdentityUser user)
    {
      string sets = "";
      for (int i = 1; i < Columns.Length; i++)
        sets += (i > 1 ? ", " : "") + DataSource.Column(Columns[i]) + " = :p" + i;
      DataSource.ExecuteNonQuery("UPDATE " + DataSource.TableName("AspNetUsers") + " SET " + sets + " WHERE " + DataSource.Column("Id") + " = :p0", Parameters(user));
    }

    public void Delete(TIdentityUser user)
    {
      foreach (string table in new string[] { "AspNetUserRoles", "AspNetUserClaims", "AspNetUserLogins" })
        DataSource.ExecuteNonQuery("DELETE FROM " + DataSource.TableName(table) + " WHERE " + DataSource.Column("UserId") + " = :userid", "userid", user.Id);
      DataSource.ExecuteNonQuery("DELETE FROM " + DataSource.TableName("AspNetUsers") + " WHERE " + DataSource.Column("Id") + " = :id", "id", user.Id);
    }

    public TIdentityUser SelectByUserId(TKey userId)
    {
      return SelectFirst("Id", userId);
    }

    public TIdentityUser SelectByUserName(string userName)
    {
      return SelectFirst("UserName", userName);
    }

    public TIdentityUser SelectByEmail(string email)
    {
      return SelectFirst("Email", email);
    }

    public List<TIdentityUser> SelectAll()
    {
      return Select(null, null);
    }

    private TIdentityUser SelectFirst(string column, object value)
    {
      List<TIdentityUser> users = Select(column, value);
      return users.Count > 0 ? users[0] : null;
    }

    private List<TIdentityUser> Select(string column, object value)
    {
      string columns = "";
      for (int i = 0; i < Columns.Length; i++)
        columns += (i > 0 ? ", " : "") + DataSource.Column(Columns[i]);
      string sql = "SELECT " + columns + " FROM " + DataSource.TableName("AspNetUsers");
      List<object[]> rows = column == null
        ? DataSource.ExecuteQuery(sql)
        : DataSource.ExecuteQuery(sql + " WHERE " + DataSource.Column(column) + " = :value", "value", value);
      List<TIdentityUser> users = new List<TIdentityUser>(rows.Count);
      foreach (object[] row in rows)
      {
        TIdentityUser user = new TIdentityUser();
        user.Id = DbDataSource.ToKey<TKey>(row[0]);
        user.UserName = (string)row[1];
        user.Email = (string)row[2];
        user.EmailConfirmed = Convert.ToBoolean(row[3]);
        user.PasswordHash = (string)row[4];
        user.SecurityStamp = (string)row[5];
        user.PhoneNumber = (string)row[6];
        user.PhoneNumberConfirmed = Convert.ToBoolean(row[7]);
        user.TwoFactorEnabled = Convert.ToBoolean(row[8]);
        user.LockoutEndDateUtc = row[9] == null ? (DateTime?)null : DateTime.SpecifyKind(Convert.ToDateTime(row[9]), DateTimeKind.Utc);
        user.LockoutEnabled = Convert.ToBoolean(row[10]);
        user.AccessFailedCount = Convert.ToInt32(row[11]);
        users.Add(user);
      }
      return users;
    }

    private static object[] Parameters(TIdentityUser user)
    {
      object[] values = { user.Id, user.UserName, user.Email, user.EmailConfirmed, user.PasswordHash, user.SecurityStamp,
        user.PhoneNumber, user.PhoneNumberConfirmed, user.TwoFactorEnabled, user.LockoutEndDateUtc, user.LockoutEnabled, user.AccessFailedCount };
      object[] parameters = new object[values.Length * 2];
      for (int i = 0; i < values.Length; i++)
      {
        parameters[2 * i] = "p" + i;
        parameters[2 * i + 1] = values[i];
      }
      return parameters;
    }
  }
}
