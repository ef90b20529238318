namespace Devart.Common.Entity.Migrations
{
  using System.ComponentModel;
  using System.Data.Entity.Infrastructure;

  /// <summary>
  /// Represents DbConnectionInfo base class for Entity Framework Migrations.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class DbConnectionInfoBase : DbConnectionInfo
  {
    /// <summary>
    /// Initializes a new instance of the <c>DbConnectionInfoBase</c> class.
    /// </summary>
    /// <param name="connectionString">The database connection string.</param>
    /// <param name="providerInvariantName">The invariant name of the database provider.</param>
    protected DbConnectionInfoBase(string connectionString, string providerInvariantName)
      : base(connectionString, providerInvariantName)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <c>DbConnectionInfoBase</c> class.
    /// </summary>
    /// <param name="connectionName">The name of the connection string in the configuration file.</param>
    protected DbConnectionInfoBase(string connectionName)
      : base(connectionName)
    {
    }

    /// <summary>
    /// Gets the invariant name of the database provider.
    /// </summary>
    public abstract string GetInvariantName();
  }
}
