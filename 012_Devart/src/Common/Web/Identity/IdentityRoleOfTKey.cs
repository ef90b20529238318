using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
  /// <summary>
  /// A role row of the AspNetRoles table; the key is made by CreateKey when the role is created.
  /// </summary>
  public abstract class IdentityRole<TKey> : IRole<TKey>
  {
    protected IdentityRole()
    {
      Id = CreateKey();
    }

    protected IdentityRole(string name) : this()
    {
      Name = name;
    }

    protected abstract TKey CreateKey();

    public TKey Id { get; set; }
    public string Name { get; set; }
  }
}
