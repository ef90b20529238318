/*
 * Builds the InvalidOperationException that server-type checks throw, naming the unexpected
 * OracleServerType value in its message.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.Data.Oracle
{
  internal static class ExceptionFactory
  {
    #region Exceptions

    public static Exception CreateUnexpectedServerTypeException(OracleServerType serverType)
    {
      return new InvalidOperationException(String.Format("Unexpected OracleServerType '{0}'.", serverType));
    }

    #endregion
  }
}
