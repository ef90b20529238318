using System;
using Devart.Data.Oracle;

namespace Devart.SSIS.Oracle
{
  /// <summary>
  /// Provider members the SSIS classes call and the provider's OracleDataReader/OracleConnection do
  /// not carry yet (by-name GetString, GetDateTimeOffset, GetUserName). Instance members of the
  /// same names take precedence once the provider has them; this file can then go.
  /// </summary>
  internal static class OracleProviderMembers
  {
    public static string GetString(this OracleDataReader reader, string name)
    {
      return reader.GetString(reader.GetOrdinal(name));
    }

    /// <summary>A TIMESTAMP WITH TIME ZONE value; a plain timestamp is taken in the local zone.</summary>
    public static DateTimeOffset GetDateTimeOffset(this OracleDataReader reader, int ordinal)
    {
      object value = reader.GetValue(ordinal);
      if (value is DateTimeOffset)
        return (DateTimeOffset)value;
      return new DateTimeOffset(Convert.ToDateTime(value));
    }

    /// <summary>The schema a connection works in: the user it logged on as.</summary>
    public static string GetUserName(this OracleConnection connection)
    {
      return connection.UserId;
    }
  }
}
