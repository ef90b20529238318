/*
 * Specializes the generic user to string keys; both constructors defer to the base, and CreateKey
 * supplies a new GUID string as each key.
 */
using System;

using Microsoft.AspNet.Identity;

namespace Devart.Common.Web.Identity
{
  public class IdentityUser : IdentityUser<string>
  {
    public IdentityUser(): base()
    {
    }

    public IdentityUser(string userName): base(userName)
    {
    }

    protected override string CreateKey()
    {
      return Guid.NewGuid().ToString();
    }
  }
}
