/*
 * Bundles a membership user with its password, password question, answer and password format, all
 * set through the internal constructor into internal, writable fields.
 */
using System.Web.Security;
using System.Configuration.Provider;

namespace Devart.Common.Web.Providers {
  class UserInfo {
    internal MembershipUser User;
    internal string Password;
    internal string PasswordQuestion;
    internal string PasswordAnswer;
    internal MembershipPasswordFormat PasswordFormat;
    internal UserInfo(MembershipUser user, string password, string passwordQuestion, string passwordAnswer, MembershipPasswordFormat passwordFormat) {
      this.User = user;
      this.Password = password;
      this.PasswordQuestion = passwordQuestion;
      this.PasswordAnswer = passwordAnswer;
      this.PasswordFormat = passwordFormat;
    }
  }
}
