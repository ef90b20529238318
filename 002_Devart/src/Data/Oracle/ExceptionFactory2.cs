/*
 * Builds a NotSupportedException saying a feature is unsupported by TimesTen and naming the
 * NumericIdentityBehavior option to change. The two-argument form passes a singular subject.
 * Passing isVerb false switches the verb to "are", so message "Sequences" gives "Sequences are not
 * supported…".
 */
using System;

namespace Devart.Data.Oracle
{
  internal static class ExceptionFactory2
  {
    public static Exception CreateNotSupported(string message, Data.Oracle.Entity.Configuration.NumericIdentityBehavior numericIdentityBehavior)
    {
      return CreateNotSupported(message, true, numericIdentityBehavior);
    }

    public static Exception CreateNotSupported(string message, bool isVerb, Data.Oracle.Entity.Configuration.NumericIdentityBehavior numericIdentityBehavior)
    {
      return new NotSupportedException(
        String.Format(
          "{0} {1} not supported by Oracle TimesTen database. If you need to run this DDL script with Oracle TimesTen database, change the Devart.Data.Oracle.Entity.Configuration.OracleEntityProviderConfig.Instance.DatabaseScript.Column.NumericIdentityBehavior option from NumericIdentityBehavior.{2} to another value, supported by Oracle TimesTen database you use."
          ,message, isVerb ? "is" : "are", numericIdentityBehavior));
    }
  }
}
