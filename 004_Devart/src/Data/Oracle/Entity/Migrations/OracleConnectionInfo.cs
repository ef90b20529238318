using Devart.Common.Entity.Migrations;

namespace Devart.Data.Oracle.Entity.Migrations
{
  /// <summary>
  /// Represents a database connection configuration.
  /// </summary>
  public sealed class OracleConnectionInfo : DbConnectionInfoBase
  {
    /// <summary>
    /// GetInvariantName and InvariantName both return this constant, so the instance and static
    /// views of the provider name cannot disagree.
    /// </summary>
    private const string _providerInvariantName = "Devart.Data.Oracle";

    /// <summary>
    /// Constructors are private so instances come only from GetConnection or CreateConnection.
    /// </summary>
    private OracleConnectionInfo(string connectionString, string providerInvariantName)
      : base(connectionString, providerInvariantName)
    {
    }

    private OracleConnectionInfo(string connectionName)
      : base(connectionName)
    {
    }

    /// <summary>
    /// Returns the connection configuration.
    /// </summary>
    ///<param name="connectionName">A name or connection string of a database.</param> 
    /// <returns>The connection configuration.</returns>
    public static OracleConnectionInfo GetConnection(string connectionName)
    {
      // The single-argument base constructor receives the name as given; no provider name is
      // supplied here.
      return new OracleConnectionInfo(connectionName);
    }

    /// <summary>
    /// Returns a connection with the specified string.
    /// </summary>
    ///<param name="connectionString">The connection string to the database.</param>
    /// <returns>The connection configuration.</returns>
    public static OracleConnectionInfo CreateConnection(string connectionString)
    {
      // Only this path passes the provider name explicitly, so a raw connection string is always
      // bound to the Oracle provider rather than resolved through configuration.
      return new OracleConnectionInfo(connectionString, _providerInvariantName);
    }

    /// <summary>
    /// Returns the provider name that corresponds to the current provider.
    /// </summary>
    /// <returns>The provider name.</returns>
    public override string GetInvariantName()
    {
      return _providerInvariantName;
    }

    /// <summary>
    /// Gets the provider name that corresponds to the current provider.
    /// </summary>
    public static string InvariantName
    {
      get { return _providerInvariantName; }
    }
  }
}
