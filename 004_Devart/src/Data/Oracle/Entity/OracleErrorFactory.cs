using System;

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Exceptions the entity provider throws for Oracle-specific conditions.
  /// </summary>
  internal static class OracleErrorFactory
  {
    public static NotSupportedException NotSupported(OracleServerType serverType)
    {
      return new NotSupportedException("Server type " + serverType + " is not supported.");
    }
  }
}
