/*
 * Specializes the generic role to string keys, generating each new role key as the text of a fresh
 * GUID.
 */
using System;

namespace Devart.Common.Web.Identity
{
  public class IdentityRole : IdentityRole<string>
  {
    public IdentityRole(): base()
    {
    }

    public IdentityRole(string name): base(name)
    {
    }

    protected override string CreateKey()
    {
      return Guid.NewGuid().ToString();
    }
  }
}
