using System;

using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// A user row of the AspNetUsers table. The key is made by CreateKey when the user is created;
  /// the stores read the rest of the fields from and write them to the table.
  /// </summary>
  public abstract class IdentityUser<TKey> : IUser<TKey>
  {
    protected IdentityUser()
    {
      Id = CreateKey();
    }

    protected IdentityUser(string userName) : this()
    {
      UserName = userName;
    }

    protected abstract TKey CreateKey();

    public TKey Id { get; set; }
    public string UserName { get; set; }
    public string Email { get; set; }
    public bool EmailConfirmed { get; set; }
    public string PasswordHash { get; set; }
    public string SecurityStamp { get; set; }
    public string PhoneNumber { get; set; }
    public bool PhoneNumberConfirmed { get; set; }
    public bool TwoFactorEnabled { get; set; }
    public DateTime? LockoutEndDateUtc { get; set; }
    public bool LockoutEnabled { get; set; }
    public int AccessFailedCount { get; set; }
  }
}
