using System.Data.Common;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.ModelConfiguration.Conventions;


#pragma warning disable 1591

namespace Devart.Data.Oracle.Entity
{
  /// <summary>
  /// Creates an OracleConnection directly from the connection string.
  /// </summary>
  public class OracleConnectionFactory : IDbConnectionFactory
  {
    /// <summary>
    /// Creates a connection.
    /// </summary>
    /// <param name="connectionString">The connection string to use for the new connection.</param>
    /// <returns>A connection with the given connection string.</returns>
    public DbConnection CreateConnection(string connectionString)
    {
      return new OracleConnection(connectionString);
    }

    /// <summary>
    /// One instance shared within the assembly. The factory holds no state, so sharing it is
    /// harmless.
    /// </summary>
    internal static OracleConnectionFactory SharedFactory = new OracleConnectionFactory();
  }

#pragma warning restore 1591
}
