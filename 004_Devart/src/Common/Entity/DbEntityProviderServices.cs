using System.Data.Common;
using System.Data.Entity.Core.Common;

namespace Devart.Common.Entity
{
  /// <summary>
  /// Represents the base Entity Framework provider services class.
  /// </summary>
  /// <remarks>
  /// <para>
  ///   <b>DbEntityProviderServices</b> is a provider-specific class, which allows ADO.NET Entity Framework to work with a database.
  /// </para>
  /// </remarks>
  public abstract class DbEntityProviderServices : DbProviderServices
  {
    /// <summary>
    /// Constructs a <b>DbEntityProviderServices</b> instance.
    /// </summary>
    protected DbEntityProviderServices() : base()
    {
    }

    /// <summary>
    /// The cast throws if the manifest returned for the token is not a ProviderManifestBase2.
    /// </summary>
    internal ProviderManifestBase2 GetManifestByToken(string manifestToken)
    {
      return (ProviderManifestBase2)GetDbProviderManifest(manifestToken);
    }
    /// <summary>
    /// Resolves the manifest token from the connection first, then looks up the manifest by that
    /// token.
    /// </summary>
    internal ProviderManifestBase2 GetManifestByConnection(DbConnection sqlConnection)
    {
      return GetManifestByToken(GetDbProviderManifestToken(sqlConnection));
    }

    /// <summary>
    /// Returns a copy of the specified connection.
    /// </summary>
    /// <remarks>
    /// The copy is created using the <see cref="System.ICloneable.Clone"/> method if the specified connection implements the <see cref="System.ICloneable"/> interface.
    /// Otherwise, the base <see cref="DbProviderServices.CloneDbConnection(DbConnection)"/> method is used to create the connection copy.
    /// </remarks>
    /// <param name="connection">The <see cref="DbConnection"/> to be cloned.</param>
    /// <returns>A copy of the specified connection.</returns>
    public override DbConnection CloneDbConnection(DbConnection connection)
    {
      // A connection that implements ICloneable is copied through its own Clone; only other
      // connections fall back to the base implementation.
      System.ICloneable cloneable = connection as System.ICloneable;
      if (cloneable != null)
        return (DbConnection)cloneable.Clone();
      else
        return base.CloneDbConnection(connection);
    }

    /// <summary>
    /// Returns a copy of the specified connection.
    /// </summary>
    /// <remarks>
    /// The copy is created using the <see cref="System.ICloneable.Clone"/> method if the specified connection implements the <see cref="System.ICloneable"/> interface.
    /// Otherwise, the base <see cref="DbProviderServices.CloneDbConnection(DbConnection,DbProviderFactory)"/> method is used to create the connection copy.
    /// </remarks>
    /// <param name="connection">The <see cref="DbConnection"/> to be cloned.</param>
    /// <param name="factory">The specified <see cref="DbProviderFactory"/>.</param>
    /// <returns>A copy of the specified connection.</returns>
    public override DbConnection CloneDbConnection(DbConnection connection, DbProviderFactory factory)
    {
      // When Clone is used, factory is ignored; it reaches only the base fallback.
      System.ICloneable cloneable = connection as System.ICloneable;
      if (cloneable != null)
        return (DbConnection)cloneable.Clone();
      else
        return base.CloneDbConnection(connection, factory);
    }
  }
}
