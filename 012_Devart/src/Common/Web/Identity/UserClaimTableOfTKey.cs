using System.Collections.Generic;
using System.Security.Claims;

namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// The AspNetUserClaims table: one row per user, claim type and value.
  /// </summary>
  public class UserClaimTable<TIdentityUser, TKey> where TIdentityUser : IdentityUser<TKey>, new()
  {
    public UserClaimTable(DbDataSource dataSource)
    {
      Verify.ArgumentNotNull(dataSource, "dataSource");
      DataSource = dataSource;
    }

    protected DbDataSource DataSource { get; private set; }

    public void Insert(TIdentityUser user, Claim claim)
    {
      DataSource.ExecuteNonQuery("INSERT INTO " + DataSource.TableName("AspNetUserClaims") + " (" + DataSource.Column("UserId") + ", " +
        DataSource.Column("ClaimType") + ", " + DataSource.Column("ClaimValue") + ") VALUES (:userid, :type, :value)",
        "userid", user.Id, "type", claim.Type, "value", claim.Value);
    }

    public void Delete(TIdentityUser user, Claim claim)
    {
      DataSource.ExecuteNonQuery("DELETE FROM " + DataSource.TableName("AspNetUserClaims") + " WHERE " + DataSource.Column("UserId") + " = :userid AND " +
        DataSource.Column("ClaimType") + " = :type AND " + DataSource.Column("ClaimValue") + " = :value",
        "userid", user.Id, "type", claim.Type, "value", claim.Value);
    }

    public List<Claim> SelectByUser(TIdentityUser user)
    {
      List<Claim> claims = new List<Claim>();
      foreach (object[] row in DataSource.ExecuteQuery("SELECT " + DataSource.Column("ClaimType") + ", " + DataSource.Column("ClaimValue") +
        " FROM " + DataSource.TableName("AspNetUserClaims") + " WHERE " + DataSource.Column("UserId") + " = :userid", "userid", user.Id))
        claims.Add(new Claim((string)row[0], (string)row[1]));
      return claims;
    }
  }
}
